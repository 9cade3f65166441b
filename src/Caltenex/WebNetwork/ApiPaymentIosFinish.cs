/*
 * Wraps the payment iosfinish endpoint, which sends a receipt string and receives cashpoint data.
 * Construction fills the shared version and uuid fields and calls Initialize. The receipt is then
 * set through the string constructor or the chainable SetRequest, and getDictionary checks every
 * field for null before it produces the request body. A response comes either from Deserialize in
 * SetResponse or from one of the three error setters. Result and Reflection both read it
 * afterwards.
 */
using UnityEngine;
using System;
using Caltenex.WebNetwork;
using brivovio;

namespace Caltenex.WebNetwork{
	public class ApiPaymentIosFinish : ApiCore
	{
		/// <summary>
		/// Codes are built from this base: ERROR_RECEIPT = 17050000 + 3 = 17050003 and
		/// ERROR_TIMEOUT = 17050000 + 8999 = 17058999.
		/// </summary>
		private const int API_Code = 17050000;

		///所有レスポンスコードをまとめたEnum
		// SUCCESS=0とそれ以外で成功と失敗を判定。
		// SUCCESS以外はエラーメッセージを表示させるようにする。
		// ApiMessageCodeにエラーコードを入れ、AllResponseMessageを確認
		public enum RESULT_CODE
		{
			/*共通エラー*/
			SUCCESS						=0,			//成功
			ERROR_VALIDATION			=17059001,	//バリデーションエラー
			ERROR_APP_VERSION			=17059002,	//アプリバージョン不一致
			ERROR_RES_VERSION			=17059003,	//リソースバージョン不一致
			ERROR_AUTH					=17059004,	//端末認証エラー
			ERROR_MAINTENANCE			=17059005,	//メンテナンス中
			ERROR_MOVED_ACCOUNT			=17059006,	//アカウント移行
			ERROR_TIMEOUT				=17058999,	//タイムアウトエラー
			ERROR_NETWORK				=17059998,	//ネットワークエラー
			ERROR_UNKNOWN				=17059999,	//不明なエラー
			/*固有エラー*/
			ERROR_SERVER_RES			=17050001,	//apple検証サーバの応答が不正なJSON
			ERROR_SERVER_RES_STATUS		=17050002,	//apple検証サーバからのレスポンスに記載のステータスコードが3(領収書検証失敗)
			ERROR_RECEIPT				=17050003,	//購入時の領収書と送信された領収書の不一致
		}

		// リクエスト用の入れ物
		// public　で可視可
		// const 定数で不変
		// [SerializeField] させるとプロパティにシリアライズしたフィールドを表示される
		public ApiPaymentIosFinish.Request request = null;
		[SerializeField] public ApiPaymentIosFinish.Response _response;

		// コンストラクター
		// API URLをセットしてリクエストにAppVersionをセット
		public ApiPaymentIosFinish(){

			api_url = (GlobalData.url + "/api/payment/iosfinish");

			request = new ApiPaymentIosFinish.Request();
			request.app_version = TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = UserInfoManger.Instance.GetUUID();
			Initialize(request);
		}

		/// <summary>
		/// Chains to the parameterless constructor, so the receipt is assigned only after
		/// Initialize has already received the request object.
		/// </summary>
		public ApiPaymentIosFinish(string receipt) : this()
		{
			request.receipt = receipt;
		}

		/// <summary>
		/// Same effect as the string constructor, for an instance that already exists; it returns
		/// this for chaining.
		/// </summary>
		public ApiPaymentIosFinish SetRequest(string receipt)
		{
			request.receipt = receipt;
			return this;
		}

		// クラス固有な処理を記入
		protected override void Reflection()
		{
			if(Result == ApiPaymentIosFinish.RESULT_CODE.SUCCESS) {
				LocalTimeUtility.SetSeerverTime(_response.server_time);
			}
		}
		
		/* エラーレスポンス対策 */
		protected override void SetUnknownError() {
			_response = new ApiPaymentIosFinish.Response();
			// The enum value is stored as decimal text, here "17059999", so Result can parse it
			// back the same way it parses a deserialized code.
			_response.result_code = ((int)ApiPaymentIosFinish.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError() {
			_response = new ApiPaymentIosFinish.Response();
			_response.result_code = ((int)ApiPaymentIosFinish.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			// Timeout and network failures share this message_id, while the unknown-error setter
			// uses a different one.
			_response.message_id = 7618;
		}
		
		protected override void SetNetworkError() {
			_response = new ApiPaymentIosFinish.Response();
			_response.result_code = ((int)ApiPaymentIosFinish.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		// レスポンスのリザルトコード
		public ApiPaymentIosFinish.RESULT_CODE Result {
			// Reads _response, so it can be called only once SetResponse or an error setter has
			// assigned it.
			get { return (ApiPaymentIosFinish.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code); }
		}
		
		// レスポンスを受け取った時の処理
		protected override void SetResponse(byte [] byte_array)
		{
			// レスポンスをデシリアライズして取得
			_response = Deserialize<ApiPaymentIosFinish.Response>(byte_array);
		}
		
		#region Request Response
		
		// リクエスト用の型 中身がなくてもRequestCoreを継承させておくと良い
		[Serializable]
		public class Request : ApiCore.RequestCore
		{
			public string app_version;
			public string res_version;
			public string uuid;
			public string receipt;
			public Request() { }

			public override System.Collections.Generic.Dictionary<string,object> getDictionary(){
				var dic = new System.Collections.Generic.Dictionary<string,object>();

				if (app_version == null) throw new System.ArgumentNullException("app_version");
				if (res_version == null) throw new System.ArgumentNullException("res_version");
				if (uuid == null) throw new System.ArgumentNullException("uuid");
				// A receipt that was never set makes getDictionary throw before any entry is
				// added; an empty string still passes.
				if (receipt == null) throw new System.ArgumentNullException("receipt");

				dic.Add("app_version",app_version);
				dic.Add("res_version",res_version);
				dic.Add("uuid", uuid);
				dic.Add("receipt", receipt);
				return dic;
			}
		}
		
		// レスポンス用の型
		// ResponseCoreを継承して使用。
		// NWORLD.IF.json.jsonに型を作成するのがおすすめ
		[Serializable]
		public class Response : ApiCore.ResponseCore
		{
			public Respace respace;
		}
		
		[Serializable]
		public class Respace {
		    /// <summary>
		    /// Filled only from a deserialized response; error responses built locally leave
		    /// respace null.
		    /// </summary>
		    public NwoCashpointData cashpoint;
		}
		
		#endregion Request Response

	}
}
