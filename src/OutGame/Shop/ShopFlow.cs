// Stands in for the missing shop flow (FlowID.Shop) that drives UI.ShopPanel; bare for now.
using System.Collections.Generic;
using brivovio;

namespace OutGame.Shop
{
	/// <summary>
	/// The shop: stones bought with money, items bought with stones or shokon.
	/// </summary>
	public class ShopFlow : TBflow
	{
		/// <summary>
		/// One product row of the shop or of the AP recovery list.
		/// </summary>
		public class ProductData
		{
			public int id;					// 内部商品ID
			public int uid;					// 商品ユニークID
			public int lid;					// 商品論理ID
			public string prodcutName;		// 商品名
			public string productDetail;	// 商品詳細
			public int paymentItemCategory;	// タイプ
			public int numOfPayments;		// 金額
			public int productSet;			// アイテム番号
			public List<ProductSet> productSetList;
			public long itemNum;			// アイテム数
			public string identifier;		// 商品ID
		}

		public class ProductSet
		{
			public int category;			// カテゴリー番号
			public int item;				// アイテム番号
			public int amount;				// アイテム数
		}

		/// <summary>
		/// Set by the factory before Init.
		/// </summary>
		public bool ap;

		public ShopFlow()
		{
		}

		public override bool Init()
		{
			return true;
		}

		public override void Update(float deltaTime)
		{
		}

		public override void Free()
		{
		}

		public override void ExecFinalize()
		{
		}

		/// <summary>
		/// The stone products, or null when there are none.
		/// </summary>
		public List<ProductData> getStoneProductData()
		{
			return null;
		}

		/// <summary>
		/// The item products, or null when there are none.
		/// </summary>
		public List<ProductData> getItemProductData()
		{
			return null;
		}

		/// <summary>
		/// A tab was chosen; true makes the panel redraw.
		/// </summary>
		public bool setPanelMode(UI.ShopPanel.PANEL mode)
		{
			return true;
		}

		/// <summary>
		/// A stone product's buy button.
		/// </summary>
		public void stonPurchaseQuDialog(ProductData productData)
		{
		}

		/// <summary>
		/// An item product's buy button; stone is false for the shokon button.
		/// </summary>
		public void itemPurchaseChekck(ProductData productData, bool stone)
		{
		}

		public void returnHome()
		{
			ReturnFlow();
		}

		public void lButton()
		{
		}

		public void rButton()
		{
		}
	}
}
