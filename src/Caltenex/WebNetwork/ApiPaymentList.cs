/*
 * Requests the payment product list. The request has no caller-supplied fields, so only the
 * parameterless constructor exists; it fills app_version, res_version and uuid and calls
 * Initialize. getDictionary adds a fixed platform entry beside those three fields. A deserialized
 * or locally built response is then read through Result, and Reflection stores server_time on
 * success.
 */
using UnityEngine;
using System;
using Caltenex.WebNetwork;
using brivovio;

namespace Caltenex.WebNetwork{
	public class ApiPaymentList : ApiCore
	{
		/// <summary>
		/// Codes below derive from this base: ERROR_AGE = 17020000 + 1 = 17020001, ERROR_VALIDATION
		/// = 17020000 + 9001 = 17029001.
		/// </summary>
		private const int API_Code = 17020000;

		///所有レスポンスコードをまとめたEnum
		// SUCCESS=0とそれ以外で成功と失敗を判定。
		// SUCCESS以外はエラーメッセージを表示させるようにする。
		// ApiMessageCodeにエラーコードを入れ、AllResponseMessageを確認
		public enum RESULT_CODE
		{
			/*共通エラー*/
			SUCCESS						=0,			//成功
			ERROR_VALIDATION			=17029001,	//バリデーションエラー
			ERROR_APP_VERSION			=17029002,	//アプリバージョン不一致
			ERROR_RES_VERSION			=17029003,	//リソースバージョン不一致
			ERROR_AUTH					=17029004,	//端末認証エラー
			ERROR_MAINTENANCE			=17029005,	//メンテナンス中
			ERROR_MOVED_ACCOUNT			=17029006,	//アカウント移行
			ERROR_TIMEOUT				=17028999,	//タイムアウトエラー
			ERROR_NETWORK				=17029998,	//ネットワークエラー
			ERROR_UNKNOWN				=17029999,	//不明なエラー
			/*固有エラー*/
			ERROR_AGE					=17020001,	//18歳未満は購入出来ません
		}

		// リクエスト用の入れ物
		// public　で可視可
		// const 定数で不変
		// [SerializeField] させるとプロパティにシリアライズしたフィールドを表示される
		public ApiPaymentList.Request request = null;
		[SerializeField] public ApiPaymentList.Response _response;

		// コンストラクター
		// API URLをセットしてリクエストにAppVersionをセット
		public ApiPaymentList(){

			api_url = (GlobalData.url + "/api/payment/list");

			request = new ApiPaymentList.Request();
			request.app_version = TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = UserInfoManger.Instance.GetUUID();
			Initialize(request);
		}

		// クラス固有な処理を記入
		protected override void Reflection()
		{
			// Runs the time update only for SUCCESS; every error path, including the local
			// setters, leaves LocalTimeUtility uncalled here.
			if(Result == ApiPaymentList.RESULT_CODE.SUCCESS) {
				LocalTimeUtility.SetSeerverTime(_response.server_time);
			}
		}
		
		/* エラーレスポンス対策 */
		protected override void SetUnknownError() {
			_response = new ApiPaymentList.Response();
			// Stores "17029999", the decimal text of ERROR_UNKNOWN, so Result parses it like a
			// server code.
			_response.result_code = ((int)ApiPaymentList.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError() {
			_response = new ApiPaymentList.Response();
			_response.result_code = ((int)ApiPaymentList.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		protected override void SetNetworkError() {
			_response = new ApiPaymentList.Response();
			_response.result_code = ((int)ApiPaymentList.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		// レスポンスのリザルトコード
		public ApiPaymentList.RESULT_CODE Result {
			// Needs _response to be assigned first by SetResponse or one of the error setters.
			get { return (ApiPaymentList.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code); }
		}
		
		// レスポンスを受け取った時の処理
		protected override void SetResponse(byte [] byte_array)
		{
			// レスポンスをデシリアライズして取得
			_response = Deserialize<ApiPaymentList.Response>(byte_array);
		}
		
		#region Request Response
		
		// リクエスト用の型 中身がなくてもRequestCoreを継承させておくと良い
		[Serializable]
		public class Request : ApiCore.RequestCore
		{
			public string app_version;
			public string res_version;
			public string uuid;

			public override System.Collections.Generic.Dictionary<string,object> getDictionary(){
				var dic = new System.Collections.Generic.Dictionary<string,object>();

				// Each null check throws before anything is added, so a request body is never
				// built with missing version or uuid values.
				if (app_version == null) throw new System.ArgumentNullException("app_version");
				if (res_version == null) throw new System.ArgumentNullException("res_version");
				if (uuid == null) throw new System.ArgumentNullException("uuid");

				dic.Add("app_version",app_version);
				dic.Add("res_version",res_version);
				dic.Add("uuid", uuid);				
				// platform is a constant in this request: it is always sent as 1, and no field or
				// setter changes it.
				dic.Add("platform", 1);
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
		    /// Present only on deserialized responses; the locally built error responses leave
		    /// respace null.
		    /// </summary>
		    public System.Collections.Generic.List<NwoProductData> product_list;
		}
		
		#endregion Request Response

	}
}
