/*
 * Sends one unit's care result (unit_id, is_break, dirt_value, dirt_data, and optionally
 * is_tutorial) to the nursing care call and decodes the reply into user, unit, item and thank-time
 * data. The parameterless constructor fills the version and uuid fields and calls Initialize. Then
 * the four-argument constructor or SetRequest supplies the care values, and SetTutorialFlag can
 * add the tutorial flag in the same chain. _response is set by SetResponse or by an error setter,
 * and Result and Reflection read it from there.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// 個 体 毎 快 適 度 更新対応
	/// </summary>
	public class ApiNursingCare  : ApiCore
	{
		private const int API_Code = 7010000;
		public Request request;
		public Response _response;
		
		//////////////////////////////////////////////////
		/// Constructor
		//////////////////////////////////////////////////
		/// <summary>
		/// インスタンス化すると、リクエストパケットに必要な情報が登録される。
		/// </summary>
		public ApiNursingCare()
		{
			api_url = GlobalData.url + "/api/nursing/care";
			request = new ApiNursingCare.Request();
			request.app_version = brivovio.TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
			Initialize(request);
		}

		/// <summary>
		/// Chains to the parameterless constructor, so the shared fields are filled before the care
		/// values. is_tutorial stays 0 unless SetTutorialFlag is called.
		/// </summary>
		public ApiNursingCare(ulong unit_id, int is_break, int dirt_value, string dirt_data) : this()
		{
			request.unit_id = unit_id;
			request.is_break = is_break;
			request.dirt_value = dirt_value;
			request.dirt_data = dirt_data;
		}
		
		public ApiNursingCare SetRequest(ulong unit_id, int is_break, int dirt_value, string dirt_data)
		{
			request.unit_id = unit_id;
			request.is_break = is_break;
			request.dirt_value = dirt_value;
			request.dirt_data = dirt_data;
			return this;
		}

		/// <summary>
		/// Returns this, so it can follow SetRequest, e.g. new ApiNursingCare().SetRequest(id, 0,
		/// 5, data).SetTutorialFlag(1).
		/// </summary>
		public ApiNursingCare SetTutorialFlag( int is_tutorial )
		{
			request.is_tutorial = is_tutorial;
			return this;
		}

		/// <summary>
		/// リフレクション（サーバからのレスポンスをクライアントに反映する処理）
		/// </summary>
		protected override void Reflection()
		{
			// A null _response makes Result throw. The clock is synced only on SUCCESS.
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
			// Stores the code as a string ("7019999" for ERROR_UNKNOWN) with control_code 0 and
			// message_id 4716. Timeout and network use 7618.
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
		/// The stored string goes through ResultCodeString and is cast. Unlisted codes cast to
		/// unnamed values.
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
            public string app_version;
            public string res_version;
            public string uuid;
            public ulong unit_id;
            public int is_break;
            public int is_tutorial = 0;
            public int dirt_value;
            /// <summary>
            /// Defaults to an empty string rather than null and is never checked, so a request
            /// without dirt data sends "".
            /// </summary>
            public string dirt_data = string.Empty;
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
				// unit_id is the only care value that is validated. Zero, which is also its
				// default, throws. is_break and dirt_value go out as any int, including negatives.
				if (unit_id == 0)
					throw new System.ArgumentOutOfRangeException("unit_id");
					
				param.Add("app_version",app_version);
				param.Add("res_version",res_version);
				param.Add("uuid",uuid);
				param.Add("is_break",is_break);
				// The tutorial flag is always sent, as 0 unless SetTutorialFlag changed it.
				param.Add("is_tutorial",is_tutorial);
				param.Add("unit_id",unit_id);
				param.Add("dirt_value",dirt_value);
				param.Add("dirt_data",dirt_data);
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
            /// <summary>
            /// 成 功 失 敗 フ ラ グ
            /// </summary>
        	public int success;
            /// <summary>
            /// 獲 得 交 流 経 験 値
            /// </summary>
        	public int tie_exp;
            public NwoUserData user_info;
            public System.Collections.Generic.List<NwoUnitData> unit_list;
            public System.Collections.Generic.List<NwoItemData> item_list;
            public NwoThankTimeData thank_time;
        }


		//--------------------------------------------------------------------------------
		// Enum
		//--------------------------------------------------------------------------------
		public enum RESULT_CODE
		{
			/// <summary>
			/// 個 体 快 適 度 更新成功
			/// </summary>
			SUCCESS = 0,
			/// <summary>
			/// The shared codes follow prefix 701 with 9001–9006, 9998 and 9999, and timeout is
			/// 7018999. Codes specific to this call count up from 7020000.
			/// </summary>
			ERROR_VALIDATION = 7019001,
			ERROR_APP_VERSION = 7019002,
			ERROR_RES_VERSION = 7019003,
			ERROR_AUTH = 7019004,
			ERROR_MAINTENANCE = 7019005,
			ERROR_MOVED_ACCOUNT = 7019006,
			ERROR_TIMEOUT = 7018999,
			ERROR_NETWORK = 7019998,
			ERROR_UNKNOWN = 7019999,
			ERROR_UNIT_NOT_FOUND = 7020000,
			ERROR_AP_LACK = 7020001,
			ERROR_UNIT_CARE = 7020002,
			ERROR_USER_INFO = 7020003,
			ERROR_UNIT_LIST = 7020004
		}
	}
}
