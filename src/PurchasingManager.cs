using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class PurchasingManager : brivovio.TBsingleton<PurchasingManager>, IStoreListener {
	
	private string _productID;
	private string _receipt;
	private PurchaseFailureReason failRes;
	protected EventDelegate.Callback _userCallbackOK;
	protected EventDelegate.Callback _userCallbackNG;

	[SerializeField]
	private List<string> _productInfos;

	private IStoreController _controller;
	private IExtensionProvider _extensions;

	public PurchasingManager() {
	}

	public bool initialized { get; private set; }

	/// <summary>
	/// The list exists only after CreateInstance, and products must be added before InitPurchasing.
	/// False when the product is already in the list.
	/// </summary>
	public bool SetProuct(string productId) {
		if( _productInfos.Contains( productId ) ) return false;
		_productInfos.Add(productId);
		return true;
	}

	public static PurchasingManager CreateInstance()
	{
		PurchasingManager instance = PurchasingManager.Instance;
		instance.Initialize();
		return instance;
	}
	
	private void Initialize() {
		_productInfos = new List<string>();
		initialized = true;
	}

	public void InitPurchasing()
	{
		var builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );
		for( int i=0; i<_productInfos.Count; i++ ) {
			var prod = _productInfos[i];
			// Every product is consumable, and the same id is used on Google Play.
			builder.AddProduct( prod, ProductType.Consumable, new IDs() {{ prod, GooglePlay.Name }}  );
		}
		UnityPurchasing.Initialize( this, builder );
	}

	// 購入開始
	public bool BuyProduct(string productID, string payload,
						   EventDelegate.Callback callbackOK = null, EventDelegate.Callback callbackNG = null)
	{
		// False when no purchase was started (store not initialized, product unknown or not for
		// sale); then no callback will come.
		if( _controller == null ) return false;

		_productID = productID;

		try
		{
			var product = _controller.products.WithID(productID);
			
			if ( product != null && product.availableToPurchase ) 
			{
				// A payload is sent only when longer than one character.
				if( payload != null && 1 < payload.Length ) {
					_controller.InitiatePurchase(product, payload );
				}
				else {
					_controller.InitiatePurchase(product);
				}
				// Callbacks are replaced only when a purchase starts, so a failed lookup keeps the
				// previous ones.
				_userCallbackOK = callbackOK;
				_userCallbackNG = callbackNG;
				return true;
			}
		}
		catch (System.Exception)
		{
		}

		return false;
	}

	// 消化中状態を消去する
	public void ConfirmPendingPurchase(string productID)
	{
		// Requires OnInitialized to have run; _controller is null before that.
		var product = _controller.products.WithID(productID);
		if ( product != null )
		{
			_controller.ConfirmPendingPurchase(product);
		}
	}

	// AppleOnly: 過去に購入したアプリがFreeになった場合,購入実行して情報を取得する
	public void Restore( System.Action<bool> callback )
	{
		// Fetch the Apple store-specific subsystem.
		var apple = _extensions.GetExtension<IAppleExtensions>();
		// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
		// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
		apple.RestoreTransactions(callback);
	}

	// 検査完了
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		_controller = controller;
		_extensions = extensions;
		
		// 購入可否
		foreach(var item in _controller.products.all) {
		}
	}

	// 失敗
	public void OnInitializeFailed (InitializationFailureReason error) {
		switch (error)
		{
		case InitializationFailureReason.AppNotKnown:	// Something has gone wrong in the application's configuration. Check the log for details.
			break;
		case InitializationFailureReason.PurchasingUnavailable:	// Unity IAP is disabled in the client. Check that the code and product ids are correct and that the Google Play Store is properly configured.
			break;
		case InitializationFailureReason.NoProductsAvailable:		// Unity IAP has found no products available to purchase and will not be able to function in the client. Check that the code and product ids are correct and that the Google Play Store is properly configured.
			break;
		}
	}

	// 購入完了処理
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Only the product last requested, with a receipt, counts as success; any other delivery,
		// such as a redelivered earlier purchase, records its receipt but fires the NG callback.
		if( string.Equals( args.purchasedProduct.definition.id, _productID, System.StringComparison.Ordinal ) &&
			args.purchasedProduct.hasReceipt )
		{
			_productID = args.purchasedProduct.definition.id;
			_receipt = args.purchasedProduct.receipt;
			
			if( _userCallbackOK != null ) _userCallbackOK();		// 成功コールバック実行
		}
		else
		{
			if( args.purchasedProduct.hasReceipt )
			{
				_productID = args.purchasedProduct.definition.id;
				_receipt = args.purchasedProduct.receipt;
			}
			if( _userCallbackNG != null ) _userCallbackNG();		// 失敗コールバック実行
		}
		// Always Pending, so the store keeps redelivering each purchase until
		// ConfirmPendingPurchase is called for it.
		return PurchaseProcessingResult.Pending;
	}

	public string getReceipt()
	{
		return _receipt; 
	}

	public string getProductID()
	{
		return _productID;
	}

	public void clearReceipt()
	{
		_receipt = null;
	}

	/// Failuer
	public void OnPurchaseFailed (Product i, PurchaseFailureReason p)
	{
		failRes = p;
		switch (failRes) {
		case PurchaseFailureReason.PurchasingUnavailable:
			break;
		case PurchaseFailureReason.ExistingPurchasePending:	// A purchase for the product is already in progress.
			break;
		case PurchaseFailureReason.ProductUnavailable:		// The product wasn't available for purchase at the time when the purchase was made.
			break;
		case PurchaseFailureReason.SignatureInvalid:
			break;
		case PurchaseFailureReason.UserCancelled:
			break;
		case PurchaseFailureReason.PaymentDeclined:			//Small warning - there are different possible Purchase Failure Reasons, depending on what the user has 
													//Selected, that are declined, not possible, or fail.
			break;
		case PurchaseFailureReason.Unknown:					// An unknown error occurred during a purchase.
			break;
		}

		// 失敗コールバック実行
		if( _userCallbackNG != null ) _userCallbackNG();
	}

	public PurchaseFailureReason getPurchaseFailureReason()
	{
		return failRes;
	}

}
