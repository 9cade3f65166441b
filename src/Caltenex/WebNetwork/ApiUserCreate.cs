/*
 * Builds and interprets the user creation request. Unlike the other requests in this namespace,
 * the parameterless constructor leaves uuid unset. It must come from the string constructor or
 * SetRequest, or getDictionary throws ArgumentNullException("uuid"). The response adds no fields
 * to ResponseCore. Result turns result_code into RESULT_CODE, Reflection sets the local server
 * time only on SUCCESS, and the three error overrides create a local Response carrying this
 * class's timeout, network or unknown code.
 */
using brivovio;
using System.Collections.Generic;
using System;

namespace Caltenex.WebNetwork
{
	public class ApiUserCreate : ApiCore
	{
		/// <summary>
		/// Codes are 2010000 plus an offset, e.g. ERROR_MAINTENANCE = 2019005; only SUCCESS is 0.
		/// </summary>
		private const int API_Code = 2010000;
		public Request request;
		public Response _response;
        
        #region リクエスト
		public enum RESULT_CODE : int 
		{
			SUCCESS = 0,								//成功
			ERROR_VALIDATION = API_Code + 9001, 		//プロトコルエラー
			ERROR_APP_VERSION = API_Code + 9002, 		//クライアントバージョンエラー
			ERROR_RES_VERSION = API_Code + 9003, 		//クライアントバージョンエラー
			ERROR_AUTH = API_Code + 9004, 				//認証エラー
			ERROR_MAINTENANCE = API_Code + 9005, 		//メンテナンス中
			ERROR_MOVED_ACCOUNT = API_Code + 9006, 		//引きつぎ済み

			//通信
			ERROR_TIMEOUT = API_Code + 8999,	
			ERROR_NETWORK = API_Code + 9998,

			//想定外
			ERROR_UNKNOWN = API_Code + 9999, 			
		}

		
        [Serializable]
        public class Request : ApiCore.RequestCore
        {
			public string app_version;
			public string res_version;
			public string uuid;

			public Request(){}

            public override Dictionary<string, object> getDictionary()
            {
				var retval = new Dictionary<string, object>();

				// 文字列はNULLチェック、他はデフォルト値
				// それぞれ[提供リソース/備考]列を参照して設定してください

				if (this.app_version == null)		throw new ArgumentNullException("app_version");
				// The version strings are filled by the constructor, so in practice the uuid check
				// is the one a caller can trip.
				if (this.res_version == null)		throw new ArgumentNullException("res_version");
				if (this.uuid == null)		throw new ArgumentNullException("uuid");

				retval.Add("app_version",app_version);
				retval.Add("res_version",res_version);
				retval.Add("uuid",uuid);
				return retval;
            }
        }
        #endregion

        #region レスポンス
        [Serializable]
        public new class Response : ApiCore.ResponseCore
        {
        }
        #endregion
        
		public ApiUserCreate (){
			api_url	= GlobalData.url + "/api/user/create";  // <= API URL
			request	= new ApiUserCreate.Request();

			request.app_version	= TBversion.GetAppVersion();					//アプリバージョン(クライアント側で決定)
			request.res_version	= GlobalData.res_version;						//リソースバージョン(クライアント側で決定)

			Initialize(request);
		}

		/// <summary>
        ///コンストラクタ
		/// </summary>
		/// <param name='uuid'>
		/// UUID
		/// </param>
        public ApiUserCreate (string uuid) : this()
        {
            // Runs after this() has called Initialize(request); getDictionary reads request.uuid
            // when it runs, so this is the value it checks.
            request.uuid = uuid;
        }
        /// <summary>
		///リクエスト設定(再設定)
		/// </summary>
		/// <param name='uuid'>
		/// UUID
		/// </param>
        public ApiUserCreate SetRequest(string uuid)
        {
            request.uuid = uuid;
			return this;
        }

		/// <summary>
		///サーバー時間と時間を合わせる
		/// </summary>
        protected override void Reflection()
        {
            // ユーザー登録が成功したらサーバー時間を設定
            if(Result == ApiUserCreate.RESULT_CODE.SUCCESS)
            {
                // Only on SUCCESS; for any error code, including the locally created ones, the
                // local clock is left as it was.
                LocalTimeUtility.SetSeerverTime(_response.server_time);
            }
        }

		protected override void SetUnknownError()
		{
			_response = new ApiUserCreate.Response();
			_response.result_code = ((int)ApiUserCreate.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 4716;
					
		}
		protected override void SetTimeOutError()
		{
			_response = new ApiUserCreate.Response();
			// Stores "2018999", which Result reads back as ERROR_TIMEOUT.
			_response.result_code = ((int)ApiUserCreate.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiUserCreate.Response();
			_response.result_code = ((int)ApiUserCreate.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get {
                return (ApiUserCreate.RESULT_CODE)(ResultCodeString(_response.result_code));
            }
		}

        protected override void SetResponse(byte[] byte_array)
        {
            _response	= Deserialize<Response>(byte_array);
        }
    }
}
