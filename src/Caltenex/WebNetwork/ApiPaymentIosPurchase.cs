/*
 * Wraps the payment iospurchase endpoint, whose request carries only a platform product id on top
 * of the shared version and uuid fields. The parameterless constructor prepares the request and
 * calls Initialize; the int constructor or SetRequest then adds the id. getDictionary refuses an
 * id of 0 and any null string. The Response type adds nothing to ResponseCore, so callers inspect
 * only Result, and Reflection stores server_time on success.
 */
using UnityEngine;
using System;
using Caltenex.WebNetwork;
using brivovio;

namespace Caltenex.WebNetwork{
	public class ApiPaymentIosPurchase : ApiCore
	{
		/// <summary>
		/// Base for the codes below: for example ERROR_CASHPOINT_OVER = 17060000 + 3 = 17060003 and
		/// ERROR_UNKNOWN = 17060000 + 9999 = 17069999.
		/// </summary>
		private const int API_Code = 17060000;

		///所有レスポンスコードをまとめたEnum
		// SUCCESS=0とそれ以外で成功と失敗を判定。
		// SUCCESS以外はエラーメッセージを表示させるようにする。
		// ApiMessageCodeにエラーコードを入れ、AllResponseMessageを確認
		public enum RESULT_CODE
		{
			/*共通エラー*/
			SUCCESS						=0,			//成功
			ERROR_VALIDATION			=17069001,	//バリデーションエラー
			ERROR_APP_VERSION			=17069002,	//アプリバージョン不一致
			ERROR_RES_VERSION			=17069003,	//リソースバージョン不一致
			ERROR_AUTH					=17069004,	//端末認証エラー
			ERROR_MAINTENANCE			=17069005,	//メンテナンス中
			ERROR_MOVED_ACCOUNT			=17069006,	//アカウント移行
			ERROR_TIMEOUT				=17068999,	//タイムアウトエラー
			ERROR_NETWORK				=17069998,	//ネットワークエラー
			ERROR_UNKNOWN				=17069999,	//不明なエラー
			/*固有エラー*/
			ERROR_PRODUCT				=17060001,	//プロダクトが見つからない
			ERROR_PAYING_LIMITE_OVER	=17060002,	//課金額上限エラー
			ERROR_CASHPOINT_OVER		=17060003,	//所持石数上限エラー

		}

		// リクエスト用の入れ物
		// public　で可視可
		// const 定数で不変
		// [SerializeField] させるとプロパティにシリアライズしたフィールドを表示される
		public ApiPaymentIosPurchase.Request request = null;
		[SerializeField] public ApiPaymentIosPurchase.Response _response;

		// コンストラクター
		// API URLをセットしてリクエストにAppVersionをセット
		public ApiPaymentIosPurchase(){

			api_url = (GlobalData.url + "/api/payment/iospurchase");

			request = new ApiPaymentIosPurchase.Request();
			request.app_version = TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = UserInfoManger.Instance.GetUUID();
			Initialize(request);
		}
		/// <summary>
		/// The id is assigned after this() has finished, including its Initialize call, on the same
		/// request instance that the field references.
		/// </summary>
		public ApiPaymentIosPurchase(int platform_product_id) : this()
		{
			request.platform_product_id = platform_product_id;
		}

		/// <summary>
		/// Returns this, so it can be used inline; a repeated call replaces the id.
		/// </summary>
		public ApiPaymentIosPurchase SetRequest(int platform_product_id)
		{
			request.platform_product_id = platform_product_id;
			return this;
		}

		// クラス固有な処理を記入
		protected override void Reflection()
		{
			// Compares against SUCCESS (0); every error code, including those from the local error
			// setters, skips the server time update.
			if(Result == ApiPaymentIosPurchase.RESULT_CODE.SUCCESS) {
				LocalTimeUtility.SetSeerverTime(_response.server_time);
			}
		}
		
		/* エラーレスポンス対策 */
		protected override void SetUnknownError() {
			_response = new ApiPaymentIosPurchase.Response();
			_response.result_code = ((int)ApiPaymentIosPurchase.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError() {
			_response = new ApiPaymentIosPurchase.Response();
			// The result code is written as text, for example "17068999", because result_code
			// holds the string form that the server sends.
			_response.result_code = ((int)ApiPaymentIosPurchase.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		protected override void SetNetworkError() {
			_response = new ApiPaymentIosPurchase.Response();
			// Uses the same message_id as the timeout setter; only the unknown-error setter uses a
			// different value.
			_response.result_code = ((int)ApiPaymentIosPurchase.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		// レスポンスのリザルトコード
		public ApiPaymentIosPurchase.RESULT_CODE Result {
			// Parses _response.result_code through ApiCore.ResultCodeString and casts the number
			// to the enum; _response must be assigned first.
			get { return (ApiPaymentIosPurchase.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code); }
		}
		
		// レスポンスを受け取った時の処理
		protected override void SetResponse(byte [] byte_array)
		{
			// レスポンスをデシリアライズして取得
			_response = Deserialize<ApiPaymentIosPurchase.Response>(byte_array);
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
				// 0 is the value of an id that was never set, so it throws here; any nonzero id,
				// negative included, passes.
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
		}

		#endregion Request Response

	}
}
