// The shop flow (FlowID.Shop) that drives UI.ShopPanel.
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;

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

		private enum STATE
		{
			LOAD,		// the two product lists are on their way
			MAIN,		// browsing; a dialog or request may be running (_busy)
			END,
		}

		/// <summary>
		/// Set by the factory before Init.
		/// </summary>
		public bool ap;

		private STATE _state;
		private ShopPanel _shopPanel;
		private int _loading;
		private bool _busy;
		private List<NwoProductData> _paymentProductList;
		private List<NwoConsumedItemProductData> _shopProductList;
		private ProductData _currentProductData;
		private bool _currentStone;

		/// <summary>
		/// A dialog waiting to open; retried each frame while another dialog is still closing.
		/// </summary>
		private System.Func<bool> _dialogReq;

		/// <summary>
		/// The reply of the first failed call, shown once loading ends.
		/// </summary>
		private ushort _errorMessageId;
		private string _errorResultCode;
		private long _errorControlCode;

		public ShopFlow()
		{
		}

		public override bool Init()
		{
			_state = STATE.LOAD;
			_busy = true;
			_paymentProductList = null;
			_shopProductList = null;
			_currentProductData = null;
			_dialogReq = null;
			_errorResultCode = null;

			_shopPanel = TBsingleton<OutGameManager>.Instance.GetPanelInstance<ShopPanel>(OutGameManager.PanelID.ShopMain);
			if (TBsingleton<OutGameManager>.Instance.IsHide(OutGameManager.PanelID.CommonHeader))
			{
				TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.CommonHeader);
			}
			_shopPanel.panelOpen(this, ap);
			_shopPanel.setControll(false);

			TBsingleton<ConnectingAnime>.Instance.Play(true);
			_loading = 2;
			TBsingleton<TaskWorker>.Instance.AddTask(new ApiPaymentList().Connecting<ApiPaymentList>(commPaymentListRes), false);
			TBsingleton<TaskWorker>.Instance.AddTask(new ApiShopList().Connecting<ApiShopList>(commShopListRes), false);
			return true;
		}

		public override void Update(float deltaTime)
		{
			if (_dialogReq != null && _dialogReq())
			{
				_dialogReq = null;
			}

			if (_state == STATE.MAIN && !_busy && _shopPanel.ready && SystemManager.downBackKey)
			{
				returnHome();
			}
		}

		public override void Free()
		{
			_shopPanel.panelExit();
		}

		public override void ExecFinalize()
		{
		}

		/// <summary>
		/// The stone products, or null when there are none.
		/// </summary>
		public List<ProductData> getStoneProductData()
		{
			if (_paymentProductList == null || _paymentProductList.Count == 0)
			{
				return null;
			}
			List<ProductData> list = new List<ProductData>();
			foreach (NwoProductData p in _paymentProductList)
			{
				ProductData data = new ProductData();
				data.id = p.id;
				data.prodcutName = p.name;
				data.numOfPayments = p.retail_price;
				data.identifier = p.identifier_in_pf;
				data.productDetail = p.comment;
				list.Add(data);
			}
			return list;
		}

		/// <summary>
		/// The item products, or null when there are none.
		/// </summary>
		public List<ProductData> getItemProductData()
		{
			if (_shopProductList == null || _shopProductList.Count == 0)
			{
				return null;
			}
			List<ProductData> list = new List<ProductData>();
			foreach (NwoConsumedItemProductData p in _shopProductList)
			{
				ProductData data = new ProductData();
				data.lid = p.lid;
				data.uid = p.uid;
				data.paymentItemCategory = p.paymentItemCategory;
				data.numOfPayments = p.numOfPayments;
				data.prodcutName = OutGameMessage.getMsgData(p.prodcutName);
				data.productDetail = OutGameMessage.getMsgData(p.productDetail);
				data.productSetList = new List<ProductSet>();
				foreach (NwoProductSetData s in p.product_set_list)
				{
					ProductSet set = new ProductSet();
					set.category = s.category;
					set.item = s.item;
					set.amount = s.amount;
					data.productSetList.Add(set);
				}
				list.Add(data);
			}
			return list;
		}

		/// <summary>
		/// A tab was chosen; true makes the panel redraw.
		/// </summary>
		public bool setPanelMode(UI.ShopPanel.PANEL mode)
		{
			return !_busy;
		}

		public void returnHome()
		{
			if (_state == STATE.END)
			{
				return;
			}
			_state = STATE.END;
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
			ReturnFlow();
		}

		/// <summary>
		/// The legal notice for shops (特定商取引法).
		/// </summary>
		public void lButton()
		{
			openWebDialog(295, GlobalData.legally_url);
		}

		/// <summary>
		/// The notice under the payment services law (資金決済法).
		/// </summary>
		public void rButton()
		{
			openWebDialog(296, GlobalData.settlement_url);
		}

		private void openWebDialog(int titleId, string url)
		{
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
			lockControl();
			_dialogReq = () => TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateWebDialogOk(OutGameMessage.getMsgData(titleId), url, OutGameMessage.getMsgData(87), unlockControl);
		}

		#region 商品リスト
		private void commPaymentListRes(ApiPaymentList res)
		{
			if (res.Result == ApiPaymentList.RESULT_CODE.SUCCESS)
			{
				_paymentProductList = res._response.respace.product_list;
				_shopPanel.receivePaymentList();
			}
			else
			{
				keepError(res._response);
			}
			loaded();
		}

		private void commShopListRes(ApiShopList res)
		{
			if (res.Result == ApiShopList.RESULT_CODE.SUCCESS)
			{
				_shopProductList = res._response.respace.product_list;
				_shopPanel.panelDrawReq();
			}
			else
			{
				keepError(res._response);
			}
			loaded();
		}

		private void keepError(ApiCore.ResponseCore response)
		{
			if (_errorResultCode == null)
			{
				_errorMessageId = response.message_id;
				_errorResultCode = response.result_code;
				_errorControlCode = response.control_code;
			}
		}

		private void loaded()
		{
			if (0 < --_loading)
			{
				return;
			}
			TBsingleton<ConnectingAnime>.Instance.Stop();
			_state = STATE.MAIN;
			_busy = false;
			if (_errorResultCode != null)
			{
				errorDialog(_errorMessageId, _errorResultCode, _errorControlCode);
			}
			else if (PurchasingManager.Instance.getReceipt() != null)
			{
				// A purchase paid but never finished (the app stopped, or the finish call failed).
				lockControl();
				commPaymentFinish();
			}
		}
		#endregion

		#region アイテム購入
		/// <summary>
		/// An item product's buy button (stone is false for the shokon button); the price and the
		/// stone use follow the product's payment category (3 stones), as the server charges it.
		/// </summary>
		public void itemPurchaseChekck(ProductData productData, bool stone)
		{
			if (_busy)
			{
				return;
			}
			_currentProductData = productData;
			_currentStone = productData.paymentItemCategory == 3;
			lockControl();
			string price = OutGameMessage.getMsgData(_currentStone ? 2304 : 2318) + " " + OutGameMessage.getMsgData(336, productData.numOfPayments);
			_dialogReq = () => TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogYesNo(
				OutGameMessage.getMsgData(311),
				productData.prodcutName + "\n" + price,
				MessageManager.Instance.GetMessage(1),
				MessageManager.Instance.GetMessage(2),
				itemPurchaseYes,
				unlockControl);
		}

		private void itemPurchaseYes()
		{
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.setAnimEndCallback(commShopPurchase);
		}

		private void commShopPurchase()
		{
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			ApiShopPurchase api = new ApiShopPurchase().SetRequest(_currentProductData.lid);
			TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiShopPurchase>(commShopPurchaseRes), false);
		}

		private void commShopPurchaseRes(ApiShopPurchase res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			if (res.Result != ApiShopPurchase.RESULT_CODE.SUCCESS)
			{
				errorDialog(res._response.message_id, res._response.result_code, res._response.control_code);
				return;
			}

			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			user.SetUserData(res._response.respace.user_info);
			TBsingleton<OutGameManager>.Instance.InitRecovery();
			user.SetItemList(res._response.respace.item_list);
			user.SetFreeDiamond(res._response.respace.cashpoint.free_cash_point);
			user.SetPaymentDiamond(res._response.respace.cashpoint.paid_cash_point);
			if (_currentStone)
			{
				Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.StoneUse, "Stone", _currentProductData.numOfPayments);
			}

			_dialogReq = () => TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(
				OutGameMessage.getMsgData(311),
				_currentProductData.prodcutName,
				OutGameMessage.getMsgData(318),
				redraw);
		}
		#endregion

		#region 石購入
		/// <summary>
		/// A stone product's buy button.
		/// </summary>
		public void stonPurchaseQuDialog(ProductData productData)
		{
			if (_busy)
			{
				return;
			}
			_currentProductData = productData;
			lockControl();
			_dialogReq = () => TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogYesNo(
				OutGameMessage.getMsgData(311),
				productData.prodcutName + "\n" + OutGameMessage.getMsgData(305, productData.numOfPayments),
				MessageManager.Instance.GetMessage(1),
				MessageManager.Instance.GetMessage(2),
				stonePurchaseYes,
				unlockControl);
		}

		private void stonePurchaseYes()
		{
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.setAnimEndCallback(commPaymentPurchase);
		}

		/// <summary>
		/// Asks the server for a payload, which the store purchase carries into its receipt.
		/// </summary>
		private void commPaymentPurchase()
		{
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			ApiPaymentAndroidPurchase api = new ApiPaymentAndroidPurchase().SetRequest(_currentProductData.id);
			TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiPaymentAndroidPurchase>(commPaymentPurchaseRes), false);
		}

		private void commPaymentPurchaseRes(ApiPaymentAndroidPurchase res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			if (res.Result != ApiPaymentAndroidPurchase.RESULT_CODE.SUCCESS)
			{
				errorDialog(res._response.message_id, res._response.result_code, res._response.control_code);
				return;
			}
			if (!PurchasingManager.Instance.BuyProduct(_currentProductData.identifier, res._response.respace.payload, stoneBuyProductOK, stoneBuyProductNG))
			{
				purchaseFailedDialog();
			}
		}

		private void stoneBuyProductOK()
		{
			commPaymentFinish();
		}

		private void stoneBuyProductNG()
		{
			if (PurchasingManager.Instance.getReceipt() != null)
			{
				// The store delivered another, unfinished purchase: finish that one.
				commPaymentFinish();
				return;
			}
			purchaseFailedDialog();
		}

		private void purchaseFailedDialog()
		{
			string reason = PurchasingManager.Instance.getPurchaseFailureReason().ToString();
			_dialogReq = () => TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(
				OutGameMessage.getMsgData(311),
				ApiCore.GetNetworkErrorMessage(4719, reason),
				MessageManager.Instance.GetMessage(87),
				unlockControl);
		}

		/// <summary>
		/// Sends the store receipt; the server checks it and adds the stones.
		/// </summary>
		private void commPaymentFinish()
		{
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			ApiPaymentAndroidFinish api = new ApiPaymentAndroidFinish().SetRequest(PurchasingManager.Instance.getReceipt());
			TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiPaymentAndroidFinish>(commPaymentFinishRes), false);
		}

		private void commPaymentFinishRes(ApiPaymentAndroidFinish res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			switch (res.Result)
			{
				case ApiPaymentAndroidFinish.RESULT_CODE.SUCCESS:
					break;
				case ApiPaymentAndroidFinish.RESULT_CODE.ERROR_ILLEGAL_RECEIPT:
				case ApiPaymentAndroidFinish.RESULT_CODE.ERROR_PAYLOAD_MISMATCH:
				case ApiPaymentAndroidFinish.RESULT_CODE.ERROR_USED_RECEIPT:
					// The server will never take this receipt: close it at the store too.
					PurchasingManager.Instance.ConfirmPendingPurchase(PurchasingManager.Instance.getProductID());
					PurchasingManager.Instance.clearReceipt();
					errorDialog(res._response.message_id, res._response.result_code, res._response.control_code);
					return;
				default:
					errorDialog(res._response.message_id, res._response.result_code, res._response.control_code);
					return;
			}

			PurchasingManager.Instance.ConfirmPendingPurchase(PurchasingManager.Instance.getProductID());
			PurchasingManager.Instance.clearReceipt();
			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			uint paid = res._response.respace.cashpoint.paid_cash_point;
			Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.CashStoneAdd, "Stone", (int)(paid - user.GetUserData().paymentDiamond));
			user.SetFreeDiamond(res._response.respace.cashpoint.free_cash_point);
			user.SetPaymentDiamond(paid);

			_dialogReq = () => TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(
				OutGameMessage.getMsgData(311),
				_currentProductData != null ? _currentProductData.prodcutName : string.Empty,
				OutGameMessage.getMsgData(318),
				redraw);
		}
		#endregion

		#region 共通
		private void lockControl()
		{
			_busy = true;
			_shopPanel.setControll(false);
		}

		private void unlockControl()
		{
			_busy = false;
			_shopPanel.setControll(true);
		}

		/// <summary>
		/// Redraws the lists (owned counts changed); the redraw gives the controls back.
		/// </summary>
		private void redraw()
		{
			_busy = false;
			_shopPanel.panelDrawReq();
		}

		/// <summary>
		/// The error dialog of a failed call; its control code says where to go after it.
		/// </summary>
		private void errorDialog(ushort messageId, string resultCode, long controlCode)
		{
			_busy = true;
			_shopPanel.setControll(false);
			_dialogReq = () => TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialog(
				UIDialogManager.DialogType.Button_Ok,
				MessageManager.Instance.GetMessage(4715),
				ApiCore.GetNetworkErrorMessage(messageId, resultCode),
				() => errorDialogClose(controlCode));
		}

		private void errorDialogClose(long controlCode)
		{
			FlowNetwork.ErrorClose(controlCode, unlockControl, returnHome, () => _state = STATE.END);
		}
		#endregion
	}
}
