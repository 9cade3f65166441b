/*
 * Builds and interprets the request for one unit's voice list. The parameterless constructor sets
 * the endpoint, version strings and uuid and calls Initialize; unit_lid comes from the int
 * constructor or SetRequest. getDictionary null-checks the three strings and adds unit_lid
 * unchecked. The reply's respace.voice_list holds NwoVoiceData entries. Result, Reflection and the
 * three error overrides follow the same pattern as the user APIs, with codes based on 13010000.
 */
using brivovio;
using System.Collections.Generic;
using System;

namespace Caltenex.WebNetwork
{
	public class ApiVoiceList : ApiCore
	{
		/// <summary>
		/// Eight digits where the user APIs use seven: ERROR_NETWORK here is 13010000 + 9998 =
		/// 13019998.
		/// </summary>
		private const int API_Code = 13010000;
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
			/// <summary>
			/// An int, so it is never null and is sent as 0 if neither the int constructor nor
			/// SetRequest assigned it.
			/// </summary>
			public int unit_lid;

			public Request(){}

            public override Dictionary<string, object> getDictionary()
            {
				var retval = new Dictionary<string, object>();

				// 文字列はNULLチェック、他はデフォルト値
				// それぞれ[提供リソース/備考]列を参照して設定してください

				if (this.app_version == null)		throw new ArgumentNullException("app_version");
				if (this.res_version == null)		throw new ArgumentNullException("res_version");
				if (this.uuid == null)		throw new ArgumentNullException("uuid");

				retval.Add("app_version",app_version);
				retval.Add("res_version",res_version);
				retval.Add("uuid",uuid);
				// Added after the string checks with no check of its own, boxed as an object in
				// the map.
				retval.Add("unit_lid",unit_lid);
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
			public List<NwoVoiceData> voice_list;			//ユニットにつく台詞リスト
        }
        #endregion
        
		public ApiVoiceList (){
			api_url	= GlobalData.url + "/api/voice/list";  // <= API URL
			request	= new ApiVoiceList.Request();

			request.app_version	= TBversion.GetAppVersion();					//アプリバージョン(クライアント側で決定)
			request.res_version	= GlobalData.res_version;						//リソースバージョン(クライアント側で決定)
			request.uuid = UserInfoManger.Instance.GetUUID();

			Initialize(request);
		}

		/// <summary>
		///コンストラクタ
		/// </summary>
		/// <param name='unit_lid'>
		/// ユニットLID
		/// </param>
		public ApiVoiceList (int unit_lid) : this()
		{
			request.unit_lid = unit_lid;
		}
        /// <summary>
		///リクエスト設定(再設定)
		/// </summary>
		/// <param name='unit_lid'>
		/// ユニットLID
		/// </param>
        public ApiVoiceList SetRequest(int unit_lid)
        {
            request.unit_lid = unit_lid;
			// Returns this so the call can be chained straight after construction, replacing any
			// earlier unit_lid.
			return this;
        }

		/// <summary>
		///サーバー時間と時間を合わせる
		/// </summary>
        protected override void Reflection()
        {
            // 成功したらサーバー時間を設定
            if(Result == ApiVoiceList.RESULT_CODE.SUCCESS)
            {
                // server_time is inherited from ResponseCore and applied only when Result is
                // SUCCESS.
                LocalTimeUtility.SetSeerverTime(_response.server_time);
            }
        }

		protected override void SetUnknownError()
		{
			_response = new ApiVoiceList.Response();
			_response.result_code = ((int)ApiVoiceList.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 4716;
					
		}
		protected override void SetTimeOutError()
		{
			_response = new ApiVoiceList.Response();
			// Timeout and network failures get distinct result codes, 13018999 and 13019998, but
			// share this message_id.
			_response.result_code = ((int)ApiVoiceList.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiVoiceList.Response();
			_response.result_code = ((int)ApiVoiceList.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get {
                return (ApiVoiceList.RESULT_CODE)(ResultCodeString(_response.result_code));
            }
		}

        protected override void SetResponse(byte[] byte_array)
        {
            _response	= Deserialize<Response>(byte_array);
        }
    }
}
