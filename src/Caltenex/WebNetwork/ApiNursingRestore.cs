/*
 * Asks the nursing restore call to restore a single unit and decodes the reply into updated user,
 * unit and item lists. The parameterless constructor stores the version and uuid fields and calls
 * Initialize. The unit_id constructor or SetRequest then names the unit. _response is set by
 * SetResponse or by one of the error setters, and Reflection syncs the server clock from it only
 * when Result is SUCCESS.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// 個 体 毎 の 縁 側 へ の 復帰 対 応
	/// </summary>
	public class ApiNursingRestore  : ApiCore
	{
		private const int API_Code = 7020000;
		public Request request;
		public Response _response;
		
		//////////////////////////////////////////////////
		/// Constructor
		//////////////////////////////////////////////////
		/// <summary>
		/// インスタンス化すると、リクエストパケットに必要な情報が登録される。
		/// </summary>
		public ApiNursingRestore()
		{
			api_url = GlobalData.url + "/api/nursing/restore";
			request = new ApiNursingRestore.Request();
			request.app_version = brivovio.TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
			Initialize(request);
		}

		/// <summary>
		/// The common fields and Initialize run first through this(), and unit_id is written
		/// afterwards.
		/// </summary>
		public ApiNursingRestore(ulong unit_id) : this()
		{
			request.unit_id = unit_id;
		}
		
		/// <summary>
		/// Replaces unit_id on the existing request and returns this for chaining.
		/// </summary>
		public ApiNursingRestore SetRequest(ulong unit_id)
		{
			request.unit_id = unit_id;
			return this;
		}

		/// <summary>
		/// リフレクション（サーバからのレスポンスをクライアントに反映する処理）
		/// </summary>
		protected override void Reflection()
		{
			// Needs _response to be assigned already, because Result reads it.
			if (Result == RESULT_CODE.SUCCESS)
			{
                LocalTimeUtility.SetSeerverTime(_response.server_time);
				//サーバの時刻を同期
			}
		}
		
		//*********************************************************
		// エラー
		//*********************************************************
		//未定義エラー
		protected override void SetUnknownError()
		{
			// The failure's code goes in as a decimal string, e.g. "7029999", so Result can decode
			// it the same way as a server reply.
			_response = new Response();
			_response.result_code = ((int)RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		//通信のタイムアウトエラー
		protected override void SetTimeOutError()
		{
			_response = new Response();
			_response.result_code = ((int)RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		//通信のネットワークエラー
		protected override void SetNetworkError()
		{
			_response = new Response();
			_response.result_code = ((int)RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		/// <summary>
		/// Any numeric code casts, even one the enum does not list. Such a value equals no named
		/// member.
		/// </summary>
		public RESULT_CODE Result{
			get{return (RESULT_CODE)ResultCodeString(_response.result_code);}
		}
		
		protected override void SetResponse(byte[] byte_array)
		{
			_response = Deserialize<Response>(byte_array);
		}
		//*********************************************************
		//*********************************************************
		
		//--------------------------------------------------------------------------------
		// データ
		//--------------------------------------------------------------------------------
		public class Request:RequestCore
		{
            public string app_version = null;
            public string res_version = null;
            public string uuid = null;
            /// <summary>
            /// getDictionary never checks unit_id, so if no unit was given the request is still
            /// sent with 0.
            /// </summary>
            public ulong unit_id = 0;
            public Request():base(){}
            
			public override System.Collections.Generic.Dictionary<string, object>getDictionary()
			{
				Dictionary<string, object> param = new Dictionary<string, object>();
				if (app_version == null)
					throw new System.ArgumentNullException("app_version");
				if (res_version == null)
					throw new System.ArgumentNullException("res_version");
				if (uuid == null)
					throw new System.ArgumentNullException("uuid");
					
				// Only the three shared strings are checked. Null in any of them throws
				// ArgumentNullException before any key is added.
				param.Add("app_version",app_version);
				param.Add("res_version",res_version);
				param.Add("uuid",uuid);
				param.Add("unit_id",unit_id);
				return param;
			}
			
		}

		[System.SerializableAttribute]
		public class Response:ResponseCore{
            public Respace respace;
        }
        
        [System.SerializableAttribute]
        public class Respace
        {
            public NwoUserData user_info;
            public System.Collections.Generic.List<NwoUnitData> unit_list;
            public System.Collections.Generic.List<NwoItemData> item_list;
        }


		//--------------------------------------------------------------------------------
		// Enum
		//--------------------------------------------------------------------------------
		public enum RESULT_CODE
		{
			/// <summary>
			/// 個 体復 帰 成 功
			/// </summary>
			SUCCESS = 0,
			/// <summary>
			/// The shared codes follow prefix 702 with 9001–9006, 9998 and 9999, and timeout is
			/// 7028999. Codes specific to this call run from 7030000 to 7030005.
			/// </summary>
			ERROR_VALIDATION = 7029001,
			ERROR_APP_VERSION = 7029002,
			ERROR_RES_VERSION = 7029003,
			ERROR_AUTH = 7029004,
			ERROR_MAINTENANCE = 7029005,
			ERROR_MOVED_ACCOUNT = 7029006,
			ERROR_TIMEOUT = 7028999,
			ERROR_NETWORK = 7029998,
			ERROR_UNKNOWN = 7029999,
			ERROR_UNIT_NOT_FOUND = 7030000,
			ERROR_COPY_BRUSH_LACK = 7030001,
			ERROR_UNIT_RESTORE = 7030002,
			ERROR_USER_INFO = 7030003,
			ERROR_UNIT_LIST = 7030004,
			ERROR_ITEM_LIST = 7030005
		}
	}
}
