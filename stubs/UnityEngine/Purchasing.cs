// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initialises with the products it was given; every purchase fails as not paid unless a test sets StandInStore.payNextPurchase.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0 }

    public enum PurchaseProcessingResult { Pending = 1 }

    public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0, ExistingPurchasePending = 1, ProductUnavailable = 2, SignatureInvalid = 3,
        UserCancelled = 4, PaymentDeclined = 5, Unknown = 7
    }

    // Stand-in only: a test's own switch to make the next purchase pay.
    public static class StandInStore
    {
        public static bool payNextPurchase;
        public static readonly List<string> confirmed = new List<string>();
        // The product ids the store was last initialised with.
        public static readonly List<string> products = new List<string>();
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; private set; }
        /// <summary>
        /// This is always true here, whereas in Unity it depends on the store's product metadata.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly List<Product> list;
        internal ProductCollection(List<Product> list) { this.list = list; }
        public Product WithID(string id) { return list.Find(p => p.definition.id == id); }
        public Product[] all { get { return list.ToArray(); } }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// Instance ignores the modules it is given, and AddProduct keeps only the id, dropping the
        /// product type and store ids that Unity passes on to the stores.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension { }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.products.Clear();
            StandInStore.products.AddRange(builder.products.ConvertAll(d => d.id));
            var store = new StandInController(listener, builder.products);
            // The listener hears OnInitialized at once, inside Initialize, and never a failure. In
            // Unity the store answers asynchronously and may report an InitializationFailureReason
            // instead.
            listener.OnInitialized(store, store);
        }
    }

    internal class StandInController : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; private set; }

        internal StandInController(IStoreListener listener, List<ProductDefinition> defs)
        {
            this.listener = listener;
            products = new ProductCollection(defs.ConvertAll(d => new Product(d)));
        }

        public void InitiatePurchase(Product product) { InitiatePurchase(product, ""); }
        public void InitiatePurchase(Product product, string payload)
        {
            if (product == null) return;
            // As a store, it answers on a later frame.
            if (!StandInStore.payNextPurchase)
            {
                StandInPlayer.nextFrame.Enqueue(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            StandInStore.payNextPurchase = false;
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = JsonUtility.ToJson(new Receipt { Store = GooglePlay.Name, TransactionID = product.transactionID, ProductId = product.definition.id, Payload = payload ?? "" });
            // The PurchaseProcessingResult that ProcessPurchase returns is ignored here, while
            // Unity acts on it. Only ConfirmPendingPurchase adds to StandInStore.confirmed.
            StandInPlayer.nextFrame.Enqueue(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null) StandInStore.confirmed.Add(product.transactionID ?? product.definition.id);
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }
        public void RestoreTransactions(Action<bool> callback) { callback?.Invoke(true); }

        [Serializable]
        class Receipt { public string Store; public string TransactionID; public string ProductId; public string Payload; }
    }
}
