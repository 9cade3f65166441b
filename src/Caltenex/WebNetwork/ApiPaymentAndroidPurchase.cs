using UnityEngine;
using System;
using Caltenex.WebNetwork;
using brivovio;

namespace Caltenex.WebNetwork{
	public class ApiPaymentAndroidPurchase : ApiCore
	{
		/// <summary>
		/// Base of the nonzero codes below: common errors use offsets 8999 and 9001 to 9999
		/// (17030000 + 9004 = 17039004 for ERROR_AUTH), and this endpoint's own errors use 1 to 3.
		/// </summary>
		private const int API_Code = 17030000;

		///所有レスポンスコードをまとめたEnum
		// SUCCESS=0とそれ以外で成功と失敗を判定。
		// SUCCESS以外はエラーメッセージを表示させるようにする。
		// ApiMessageCodeにエラーコードを入れ、AllResponseMessageを確認
		public enum RESULT_CODE
		{
			/*共通エラー*/
			SUCCESS						=0,			//成功
			ERROR_VALIDATION			=17039001,	//バリデーションエラー
			ERROR_APP_VERSION			=17039002,	//アプリバージョン不一致
			ERROR_RES_VERSION			=17039003,	//リソースバージョン不一致
			ERROR_AUTH					=17039004,	//端末認証エラー
			ERROR_MAINTENANCE			=17039005,	//メンテナンス中
			ERROR_MOVED_ACCOUNT			=17039006,	//アカウント移行
			ERROR_TIMEOUT				=17038999,	//タイムアウトエラー
			ERROR_NETWORK				=17039998,	//ネットワークエラー
			ERROR_UNKNOWN				=17039999,	//不明なエラー
			/*固有エラー*/
			ERROR_PRODUCT				=17030001,	//プロダクトが見つからない
			ERROR_PAYING_LIMIT_OVER		=17030002,	//課金額上限エラー
			ERROR_CASHPOINT_OVER		=17030003,	//所持石数上限エラー
		}

		// リクエスト用の入れ物
		// public　で可視可
		// const 定数で不変
		// [SerializeField] させるとプロパティにシリアライズしたフィールドを表示される
		public ApiPaymentAndroidPurchase.Request request = null;
		[SerializeField] public ApiPaymentAndroidPurchase.Response _response;

		// コンストラクター
		// API URLをセットしてリクエストにAppVersionをセット
		public ApiPaymentAndroidPurchase(){

			api_url = (GlobalData.url + "/api/payment/androidpurchase");

			request = new ApiPaymentAndroidPurchase.Request();
			request.app_version = TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = UserInfoManger.Instance.GetUUID();
			Initialize(request);
		}
		/// <summary>
		/// The parameterless constructor runs first, so the id is written after Initialize, onto
		/// the same object the request field holds.
		/// </summary>
		public ApiPaymentAndroidPurchase(int platform_product_id) : this()
		{
			request.platform_product_id = platform_product_id;
		}

		/// <summary>
		/// Returns this so it can be chained after construction; a second call overwrites the
		/// earlier id.
		/// </summary>
		public ApiPaymentAndroidPurchase SetRequest(int platform_product_id)
		{
			request.platform_product_id = platform_product_id;
			return this;
		}

		// クラス固有な処理を記入
		protected override void Reflection()
		{
			// Only SUCCESS forwards server_time; the error setters never assign server_time and
			// never produce SUCCESS.
			if(Result == ApiPaymentAndroidPurchase.RESULT_CODE.SUCCESS) {
				LocalTimeUtility.SetSeerverTime(_response.server_time);
			}
		}
		
		/* エラーレスポンス対策 */
		protected override void SetUnknownError() {
			_response = new ApiPaymentAndroidPurchase.Response();
			_response.result_code = ((int)ApiPaymentAndroidPurchase.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError() {
			_response = new ApiPaymentAndroidPurchase.Response();
			_response.result_code = ((int)ApiPaymentAndroidPurchase.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		protected override void SetNetworkError() {
			_response = new ApiPaymentAndroidPurchase.Response();
			_response.result_code = ((int)ApiPaymentAndroidPurchase.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		// レスポンスのリザルトコード
		public ApiPaymentAndroidPurchase.RESULT_CODE Result {
			// Turns the result_code string into a number with ApiCore.ResultCodeString and casts
			// it to the enum. _response must already be set by SetResponse or an error setter. A
			// number missing from the enum still casts, as an unnamed value.
			get { return (ApiPaymentAndroidPurchase.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code); }
		}
		
		// レスポンスを受け取った時の処理
		protected override void SetResponse(byte [] byte_array)
		{
			// レスポンスをデシリアライズして取得
			_response = Deserialize<ApiPaymentAndroidPurchase.Response>(byte_array);
		}
		
		#region Request Response
		
		// リクエスト用の型 中身がなくてもRequestCoreを継承させておくと良い
		[Serializable]
		public class Request : ApiCore.RequestCore
		{
			public string app_version;
			public string res_version;
			public string uuid;
			public int platform_product_id;
			public Request() { }

			public override System.Collections.Generic.Dictionary<string,object> getDictionary(){
				var dic = new System.Collections.Generic.Dictionary<string,object>();

				if (app_version == null) throw new System.ArgumentNullException("app_version");
				if (res_version == null) throw new System.ArgumentNullException("res_version");
				if (uuid == null) throw new System.ArgumentNullException("uuid");
				// 0 is the int default, so an id that was never set is rejected here; a nonzero id
				// must be supplied before getDictionary runs.
				if (platform_product_id == 0) throw new System.ArgumentNullException("platform_product_id");

				dic.Add("app_version",app_version);
				dic.Add("res_version",res_version);
				dic.Add("uuid", uuid);
				dic.Add("platform_product_id", platform_product_id);
				return dic;
			}
		}
		
		// レスポンス用の型
		// ResponseCoreを継承して使用。
		// NWORLD.IF.json.jsonに型を作成するのがおすすめ
		[Serializable]
		public class Response : ApiCore.ResponseCore
		{
			/// <summary>
			/// The error setters never assign respace, so it stays null on locally built error
			/// responses.
			/// </summary>
			public Respace respace;
		}
		
		[Serializable]
		public class Respace {
		    public string payload;
		}
		
		#endregion Request Response

	}
}
