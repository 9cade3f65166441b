/*
 * Builds and interprets the request that changes the user's name. The parameterless constructor
 * sets the endpoint URL, fills app_version, res_version and uuid, and passes the request to
 * Initialize; the name comes from the string constructor or SetRequest. Request.getDictionary
 * turns the fields into a key/value map, Result maps the response's result_code string to
 * RESULT_CODE, and Reflection updates server time only on SUCCESS. The SetUnknownError,
 * SetTimeOutError and SetNetworkError overrides build a local Response holding this class's own
 * code, so Result reports client-side failures like server ones.
 */
using brivovio;
using System.Collections.Generic;
using System;

namespace Caltenex.WebNetwork
{
	public class ApiUserChangeName : ApiCore
	{
		/// <summary>
		/// Offset for every code except SUCCESS: ERROR_AUTH is 2030000 + 9004 = 2039004, and
		/// ERROR_SET_NAME is 2030001.
		/// </summary>
		private const int API_Code = 2030000;
		public Request request;
		public Response _response;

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

			//各API
			ERROR_SET_NAME = API_Code + 1,						//ユーザー名を設定できなかった
			ERROR_USER_INFO_NOT_FOUND = API_Code + 2,			//ユーザー情報が見つからなかった
			ERROR_ERROR_DISABLED_WORD = API_Code + 3,			//不適切ワードのため、ユーザー名の変更失敗
		}

        
        #region リクエスト
		
        [Serializable]
        public class Request : ApiCore.RequestCore
        {
			// 各API毎に変更
			public string app_version;
			public string res_version;
			public string uuid;
			public string name;			//ユーザー名

			public Request(){}

            /// <summary>
            /// Throws ArgumentNullException naming the first null field in checking order; a
            /// request made with the parameterless constructor and never given a name fails on
            /// name.
            /// </summary>
            public override Dictionary<string, object> getDictionary()
            {
				var retval = new Dictionary<string, object>();

				// 文字列はNULLチェック、他はデフォルト値
				// それぞれ[提供リソース/備考]列を参照して設定してください

				if (this.app_version == null)	throw new ArgumentNullException("app_version");
				if (this.res_version == null)	throw new ArgumentNullException("res_version");
				if (this.uuid == null)			throw new ArgumentNullException("uuid");
				if (this.name == null)			throw new ArgumentNullException("name");

				retval.Add("app_version",app_version);
				retval.Add("res_version",res_version);
				retval.Add("uuid",uuid);
				retval.Add("name",name);
				return retval;
            }
        }
        #endregion

        #region レスポンス
        [Serializable]
        public new class Response : ApiCore.ResponseCore
        {
            public Respace respace;
        }

        [Serializable]
        public class Respace
        {
			public NwoUserData						user_info;				//ユーザー情報
        }
        #endregion
        
		public ApiUserChangeName ()
		{
			api_url	= GlobalData.url + "/api/user/change_name";  // <= API URL
			request	= new ApiUserChangeName.Request();

			request.app_version	= TBversion.GetAppVersion();					//アプリバージョン(クライアント側で決定)
			request.res_version	= GlobalData.res_version;						//リソースバージョン(クライアント側で決定)
			request.uuid = UserInfoManger.Instance.GetUUID();

			Initialize(request);
		}

		/// <summary>
		///コンストラクタ
		/// </summary>
		/// <param name='name'>
		/// ユーザー名
		/// </param>
		public ApiUserChangeName(string name):this()
		{
            // Set after this() has already called Initialize(request); getDictionary reads the
            // field when it runs, so it sees this name as long as it runs after this line.
            request.name = name;
		}
        /// <summary>
		///リクエスト設定(再設定)
		/// </summary>
		/// <param name='name'>
		/// ユーザー名
		/// </param>
        public ApiUserChangeName SetRequest(string name)
        {
            request.name = name;
			return this;
        }

		/// <summary>
		///サーバー時間と時間を合わせる
		/// </summary>
        protected override void Reflection()
        {
            // ユーザー名を変更できたらサーバー時間を設定
            if(Result == ApiUserChangeName.RESULT_CODE.SUCCESS)
            {
                LocalTimeUtility.SetSeerverTime(_response.server_time);
            }
        }

		protected override void SetUnknownError()
		{
			_response = new ApiUserChangeName.Response();
			// The enum value is stored as its decimal string, "2039999", so Result converts it
			// back through ResultCodeString exactly like a server reply.
			_response.result_code = ((int)ApiUserChangeName.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 4716;
					
		}
		protected override void SetTimeOutError()
		{
			_response = new ApiUserChangeName.Response();
			_response.result_code = ((int)ApiUserChangeName.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiUserChangeName.Response();
			_response.result_code = ((int)ApiUserChangeName.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get {
                // Reads _response, so it throws NullReferenceException if neither SetResponse nor
                // one of the Set...Error methods has run yet.
                return (ApiUserChangeName.RESULT_CODE)(ResultCodeString(_response.result_code));
            }
		}

        protected override void SetResponse(byte[] byte_array)
        {
            _response	= Deserialize<Response>(byte_array);
        }
    }
}
