/*
 * Drives the in-app purchase flow from a debug screen. Start brings the system up and, only when
 * no SystemManager exists yet, runs app init, user creation and login in order, each request
 * ending before the next. OnGUI buttons and a small state machine in LateUpdate fetch the product
 * list, register its identifiers with PurchasingManager and pick a current product. A purchase
 * sends a server purchase request, then a store purchase with the returned payload, then a finish
 * request carrying the store receipt; on success it confirms the pending purchase. Each step
 * appends to debugMessage, which is shown as a label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Caltenex.WebNetwork;
using brivovio;

public class TestPayment : MonoBehaviour
{
	/// <summary>
	/// 商品データ
	/// </summary>
	public class ProductData
	{
		/// <summary>
		/// getStoneProductData fills id, prodcutName, numOfPayments, identifier and productDetail;
		/// the other fields keep their defaults there.
		/// </summary>
		public int id;					// 内部商品ID
		public int uid;					// 商品ユニークID
		public int lid;					// 商品論理ID
		public string prodcutName;		// 商品名
		public string productDetail;	// 商品詳細
		public int paymentItemCategory;	// タイプ
		public int numOfPayments;		// 金額
		public int productSet;			// アイテム番号
		public List<ProductSet> productSetList;
		public int itemNum;				// アイテム数
		public string identifier;		// 商品ID
	}
	public class ProductSet
	{
		public int category;					// カテゴリー番号
		public int item;					// アイテム番号
		public int amount;					// アイテム数
	}


	ApiAppInit _apiAppInit;
	ApiUserCreate _apiUserCreate;
	ApiPaymentAge _apiPaymentAge;
	ApiUserLogin _apiUserLogin;

	[SerializeField]
	GUISkin _guiSkin;

	/// <summary>
	/// LateUpdate state 2 sets this to the first product of the fetched list. The purchase button
	/// and the purchase response both read it, so a list must be fetched before buying.
	/// </summary>
	ProductData _currenProductData;

	/// <summary>
	/// 課金-商品リスト取得通信
	/// </summary>
	ApiPaymentList _apiPaymentList;
	/// <summary>
	/// 商品情報リスト
	/// </summary>
	List<NwoProductData> _paymentProduct_list;
	List<NwoConsumedItemProductData> _consumedProduct_list;

	ApiPaymentAndroidPurchase _apiPaymentAndroidPurchase;
	ApiPaymentAndroidFinish _apiPaymentAndroidFinish;
	ApiPaymentIosFinish _apiPaymentIosFinish;

	/// <summary>
	/// This is true from getPaymentList until commPaymentListRes runs with any result, and
	/// LateUpdate state 2 waits on it.
	/// </summary>
	bool _comm1 = false;

// test
	string _productID;
	string debugMessage = "16:20";
	/// <summary>
	/// LateUpdate step values: 1 fetches the list, 2 waits for it and picks a product, 3 logs any
	/// stored receipt, and 0 idles. Starting at 3 makes the first frame report whatever receipt
	/// PurchasingManager already holds.
	/// </summary>
	int state = 3;

	IEnumerator Start()
	{
		if (!SystemManager.InstanceExist())
		{
			SystemManager.CreateInstance();
			// Polls once per frame until SystemManager reports it is initialized; only then do the
			// requests start.
			while (!SystemManager.Instance.IsInitialize())
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			// 初期化
			yield return SendAppInit();
			// UUID登録
			yield return SendCreateUser();
			// ユーザーログイン
			yield return SendUserLogin();
		}
		yield return TBUnityUtility.WaitForEndOfFrame;
	}

	// 初期化
	IEnumerator SendAppInit()
	{
		_apiAppInit = new ApiAppInit();
		yield return _apiAppInit.Connecting<ApiAppInit>(ResponseAppInit);
	}
	void ResponseAppInit(ApiAppInit res)
	{
		switch (res.Result)
		{
			case ApiAppInit.RESULT_CODE.SUCCESS:
				// On success the server's URLs and resource version are copied into GlobalData.
				// Any other result leaves GlobalData unchanged.
				GlobalData.url = res._response.respace.url;
				GlobalData.res_url = res._response.respace.res_url;
				GlobalData.notice_url = res._response.respace.notice_url;
				GlobalData.agreement_url = res._response.respace.agreement_url;
				GlobalData.twitter_url = res._response.respace.twitter_url;
				GlobalData.res_version = res._response.respace.res_version;
				GlobalData.banner_url = res._response.respace.banner_url;
				break;
			default:
				break;
		}
		_apiAppInit = null;
	}

	// UUID取得
	IEnumerator SendCreateUser()
	{
		string uuid = SaveData.GetString("uuid", string.Empty);
		if (string.Empty != uuid)
		{
			yield break;//ループから抜ける、発生条件：初回起動以外の場合
		}
		// The fresh GUID is held in UserInfoManger, but only ResponseUserCreate writes it to
		// SaveData, and only on success. After a failed creation, the next start makes a new GUID.
		uuid = System.Guid.NewGuid().ToString();
		UserInfoManger.Instance.SetUUID(uuid);
		_apiUserCreate = new ApiUserCreate();
		_apiUserCreate.SetRequest(uuid);
		yield return _apiUserCreate.Connecting<ApiUserCreate>(ResponseUserCreate);
		// 生年月日同意設定
		_apiPaymentAge = new ApiPaymentAge();
		// After user creation, a fixed birth date is sent as the age agreement.
		_apiPaymentAge.SetRequest(1970, 1, 1);
		yield return _apiPaymentAge.Connecting<ApiPaymentAge>(ResponsePaymentAge);
	}
	void ResponseUserCreate(ApiUserCreate res)
	{
		switch (res.Result)
		{
			case ApiUserCreate.RESULT_CODE.SUCCESS:
				SaveData.SetString("uuid", UserInfoManger.Instance.GetUUID());
				SaveData.Save();
				break;
			default:
				break;
		}
		_apiUserCreate = null;
	}
	void ResponsePaymentAge(ApiPaymentAge res)
	{
		switch (res.Result)
		{
			case ApiPaymentAge.RESULT_CODE.SUCCESS:
				break;
			default:
				break;
		}
		_apiPaymentAge = null;
	}

	// ユーザーログイン情報取得通信
	IEnumerator SendUserLogin()
	{
		_apiUserLogin = new ApiUserLogin();
		yield return _apiUserLogin.Connecting<ApiUserLogin>(ResponseUserLogin);
	}
	void ResponseUserLogin(ApiUserLogin res)
	{
		switch (res.Result)
		{
			case ApiUserLogin.RESULT_CODE.SUCCESS:
				break;
			default:
				break;
		}
		_apiUserLogin = null;
	}






#region テスト






	void LateUpdate()
	{
		switch (state)
		{
		case 1:
			getPaymentList();
			state = 2;
			break;

		case 2:
			// This runs once _comm1 is false. The first entry of the converted list becomes the
			// product that the purchase button buys.
			if (!_comm1)
			{
				List<ProductData> dataList =  getStoneProductData();
				_currenProductData = dataList[0];
				state = 3;
			}
			break;

		case 3:
			string rec = PurchasingManager.Instance.getReceipt();
			if (rec != null && 0 < rec.Length)
				debLog("購入途中 receipt=" + rec);
			else
				debLog("購入途中 なし" );
			
			state = 0;
			break;
		}
	}

	void OnGUI()
	{
		if (GUI.Button(new Rect(20f, 20f, 180, 40f), "商品リスト取得"))
		{
			getPaymentList();
			// Jumps straight to state 2, because the list request has already been sent here.
			state = 2;
		}
		if (GUI.Button(new Rect(20f, 70f, 180, 40f), "購入処理"))
		{
			debugMessage = string.Empty;
			// Starts the full server-backed purchase: the current product's id goes to the server
			// now, and its identifier goes to the store later.
			commPaymentAndroidPurchase(_currenProductData.id);
		}

		if (GUI.Button(new Rect(20f, 120f, 180, 40f), "Google購入前"))
		{
			_productID = "sky_payment_02";
			// Buys directly from the store with no payload. stoneBuyProductOK2 only logs the
			// receipt and sends no finish request.
			PurchasingManager.Instance.BuyProduct(
				_productID, string.Empty,
				new EventDelegate.Callback(stoneBuyProductOK2),
				new EventDelegate.Callback(stoneBuyProductNG)
			);
		}
		if (GUI.Button(new Rect(20f, 170f, 180, 40f), "Google購入後"))
		{
			_productID = "sky_payment_02";
			// Confirms the pending purchase for the same identifier by hand, the step that
			// stonePendingPurchase performs after a successful finish request.
			PurchasingManager.Instance.ConfirmPendingPurchase(
				_productID
			);
		}


		if (GUI.Button(new Rect(300f, 20f, 180, 40f), "クリヤー"))
		{
			debugMessage = string.Empty;
		}

		// 購入処理
		if (GUI.Button(new Rect(300f, 70f, 180, 40f), "レシート"))
		{
			string rec = PurchasingManager.Instance.getReceipt();
			if (rec != null && 0 < rec.Length)
				debLog("購入途中 receipt=" + rec);
			else
				debLog("購入途中 なし" );
			
		}

		// All debLog output accumulates here until the clear button empties it.
		GUI.Label(new Rect(20f, 220f, 600f, 500), debugMessage);
	}

	private void getPaymentList()
	{
		debLog("getPaymentList 通信開始");

		ConnectingAnime.Instance.Play(true);
		_apiPaymentList = new ApiPaymentList();
		// The request runs as a TaskWorker task, and commPaymentListRes receives its result.
		TaskWorker.Instance.AddTask(_apiPaymentList.Connecting<ApiPaymentList>(commPaymentListRes));

		// Clearing the list and raising _comm1 makes state 2 wait for this response instead of
		// reading an old list.
		_paymentProduct_list = null;
		_comm1 = true;
	}

	// 課金-商品リスト取得通信のレスポンス
	void commPaymentListRes(ApiPaymentList res)
	{
		debLog("commPaymentListRes 通信終了 res " + res.Result);

		ConnectingAnime.Instance.Stop();
		switch (res.Result)
		{
			case ApiPaymentList.RESULT_CODE.SUCCESS:
				_paymentProduct_list = res._response.respace.product_list;
				// The store starts with the listed products, as the game's login starts it.
				bool added = false;
				for ( int n = 0; n < _paymentProduct_list.Count; ++n)
				{
					int id = _paymentProduct_list[n].id;	// 商品ID
					string name = _paymentProduct_list[n].name;	// 商品名
					string identifier = _paymentProduct_list[n].identifier_in_pf;// プラットフォーム
					// added becomes true if any SetProuct call returns true. For example, three
					// products returning false, true, false give true, so InitPurchasing runs once
					// after the loop.
					added |= PurchasingManager.Instance.SetProuct(identifier);
					int retail = _paymentProduct_list[n].retail_price;	// 金額
					int from = _paymentProduct_list[n].active_from;	// 販売開始日時
					int to = _paymentProduct_list[n].active_to;		// 販売終了日時
					List<NwoContentData> content = _paymentProduct_list[n].content_list;	// コンテンツ情報リスト
					debLog("n=" + n + ", id=" + id + ", name=" + name + ", identifier=" + identifier + ", retail_price=" + retail + ", active_from=" + from + ", active_to=" + to + ", content_list=" + content.Count);
					if (null != content && 0 < content.Count)
					{
						for ( int i = 0; i < content.Count; ++i)
						{
							debLog(  "content_list "+ i + ", id=" + content[i].id + ", content_type=" + content[i].content_type + ", content_id=" + content[i].content_id + ", amount=" + content[i].amount + ", sales_price=" + content[i].sales_price);
						}
					}
				}
				if (added)
				{
					PurchasingManager.Instance.InitPurchasing();
				}
				// _comm1 is cleared on success and on failure alike, which lets state 2 move on.
				_comm1 = false;	// 通信完了
				break;

			default:
				_comm1 = false;	// 通信完了
				ErrorDialog dialog = new ErrorDialog(this, "通信に失敗しました。 error=" + res.Result, res._response.message_id, (int)res._response.control_code);
				break;
		}
		_apiPaymentList = null;
	}


	// 購入リストのデータを返す
	public List<ProductData> getStoneProductData()
	{
		// Returns null for a missing or empty list; otherwise it returns one ProductData per
		// product, in list order.
		if (null != _paymentProduct_list && 0 < _paymentProduct_list.Count)
		{
			List<ProductData> list = new List<ProductData>();
			for ( int n = 0; n < _paymentProduct_list.Count; ++n)
			{
				ProductData data = new ProductData();
				data.id = _paymentProduct_list[n].id;	// 商品ID
				data.prodcutName = _paymentProduct_list[n].name;	// 商品名
				data.numOfPayments = _paymentProduct_list[n].retail_price;	// 金額
				data.identifier = _paymentProduct_list[n].identifier_in_pf;
				data.productDetail = _paymentProduct_list[n].comment;
				list.Add(data);
			}
			return list;
		}
		return null;
	}





	/// <summary>
	/// 購入通信
	/// </summary>
	/// <param name="platformProductId"></param>
	private void commPaymentAndroidPurchase(int platformProductId)
	{
		debLog("commPaymentAndroidPurchase 通信開始");
		ConnectingAnime.Instance.Play(true);
		_apiPaymentAndroidPurchase = new ApiPaymentAndroidPurchase();
		// Sends the internal product id from the fetched list; the server's reply carries the
		// payload for the store purchase.
		_apiPaymentAndroidPurchase.SetRequest(platformProductId);
		TaskWorker.Instance.AddTask(_apiPaymentAndroidPurchase.Connecting<ApiPaymentAndroidPurchase>(commPaymentAndroidPurchaseRes));
	}
	/// <summary>
	/// 購入通信のレスポンス
	/// </summary>
	void commPaymentAndroidPurchaseRes(ApiPaymentAndroidPurchase res)
	{
		debLog("commPaymentAndroidPurchaseRes 通信終了 res " + res.Result);

		ConnectingAnime.Instance.Stop();
		switch (res.Result)
		{
			case ApiPaymentAndroidPurchase.RESULT_CODE.SUCCESS:
				// On success the store purchase starts with the current product's store identifier
				// and the payload from the server.
				stoneBuyProductStart(_currenProductData.identifier, res._response.respace.payload );
				break;

			default:
				ErrorDialog dialog = new ErrorDialog(this, "通信に失敗しました。 error=" + res.Result, res._response.message_id, (int)res._response.control_code);
				break;
		}
		_apiPaymentAndroidPurchase = null;
	}









	/// <summary>
	/// 購入処理開始
	/// </summary>
	void stoneBuyProductStart(string productID, string payload)
	{
		debLog("stoneBuyProductStart productID=" + productID + ", payload=" + payload);

		// Stored so that stonePendingPurchase confirms this identifier after the finish request
		// succeeds; the Google buttons also overwrite it.
		_productID =productID;

		PurchasingManager.Instance.BuyProduct(
			productID, payload,
			new EventDelegate.Callback(stoneBuyProductOK),
			new EventDelegate.Callback(stoneBuyProductNG)
		);
	}

	void stoneBuyProductOK()
	{
		string rec = PurchasingManager.Instance.getReceipt();
		debLog("stoneBuyProductOK receipt=" + rec);
		// The receipt from the store is sent to the server as the finish request.
		commPaymentAndroidFinish(rec);
	}
	void stoneBuyProductOK2()
	{
		string rec = PurchasingManager.Instance.getReceipt();
		debLog("stoneBuyProductOK receipt=" + rec);
	}
	void stoneBuyProductNG()
	{
		string rec = PurchasingManager.Instance.getReceipt();	// 前回未処理
		debLog("stoneBuyProductNG receipt=" + rec);
	}




	/// <summary>
	/// 購入完了通信
	/// </summary>
	/// <param name="receipt"></param>
	private void commPaymentAndroidFinish(string receipt)
	{
		debLog("commPaymentAndroidFinish 通信開始 receipt=" + receipt);

		ConnectingAnime.Instance.Play(true);
		_apiPaymentAndroidFinish = new ApiPaymentAndroidFinish();
		_apiPaymentAndroidFinish.SetRequest(receipt);
		TaskWorker.Instance.AddTask(_apiPaymentAndroidFinish.Connecting<ApiPaymentAndroidFinish>(commPaymentAndroidFinishRes));
	}
	/// <summary>
	/// 購入完了通信のレスポンス
	/// </summary>
	void commPaymentAndroidFinishRes(ApiPaymentAndroidFinish res)
	{
		debLog("commPaymentAndroidFinishRes 通信終了 res " + res.Result);

		ConnectingAnime.Instance.Stop();
		switch (res.Result)
		{
			// Only success confirms the pending purchase and clears the stored receipt. After a
			// failure the receipt stays, so the レシート button and state 3 can still show it.
			case ApiPaymentAndroidFinish.RESULT_CODE.SUCCESS:
				// ペンディング解除
				stonePendingPurchase();
				// 成功ダイアログ生成
				stonPurchaseDialog();
				// kpi
				uint cash = res._response.respace.cashpoint.free_cash_point;		// 無料石数
				uint freeCash = res._response.respace.cashpoint.paid_cash_point;		// 購入石数
				setStoneKpi(freeCash, cash);
				// ユーザーデータ更新
				PurchasingManager.Instance.clearReceipt();	// クリヤー
				UserInfoManger.Instance.SetFreeDiamond(cash);
				UserInfoManger.Instance.SetPaymentDiamond(freeCash);
				break;

			default:
				ErrorDialog dialog = new ErrorDialog(this, "通信に失敗しました。 error=" + res.Result, res._response.message_id, (int)res._response.control_code);
				break;
		}
		_apiPaymentAndroidFinish = null;
	}
	void stonePendingPurchase()
	{
		// Confirms whichever identifier _productID holds at call time.
		PurchasingManager.Instance.ConfirmPendingPurchase(_productID);
	}
	void stonPurchaseDialog()
	{
	}

	void setStoneKpi(uint cash, uint freeCash)
	{
		debLog("setStoneKpi cash=" + cash + ", freeCash=" + freeCash);
	}


	void debLog(string log)
	{
		// Each entry starts on a new line, so after a clear debugMessage begins with a blank line.
		debugMessage += "\n" + log;
	}


	class ErrorDialog
	{
		public ErrorDialog(TestPayment flow, string errorMessage, int messageCode, int controllCode)
		{
		}
	}







#endregion
}
