/*
 * Builds and validates the request for the mission start_event call and turns either the server's
 * reply or a locally made failure into a typed Response, whose code is read through Result. The
 * parameterless constructor fills the version and uuid fields and passes the request to
 * Initialize. The other constructor, or SetRequest, then adds the party and the mission. _response
 * is set by SetResponse from the received bytes or by one of the three error setters. Reflection
 * reads Result, so it needs one of those to have run first.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// ア イ テ ム 討 伐・ 使 役 バ ト ル 開 始 イ ベ ント
	/// </summary>
	public class ApiMissionStartEvent  : ApiCore
	{
		private const int API_Code = 9050000;
		public Request request;
		public Response _response;
		
		//////////////////////////////////////////////////
		/// Constructor
		//////////////////////////////////////////////////
		/// <summary>
		/// インスタンス化すると、リクエストパケットに必要な情報が登録される。
		/// </summary>
		public ApiMissionStartEvent()
		{
			api_url = GlobalData.url + "/api/mission/start_event";
			request = new ApiMissionStartEvent.Request();
			request.app_version = brivovio.TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
			Initialize(request);
		}
		
		/// <summary>
		/// Chains to the parameterless constructor first, so the shared fields and Initialize are
		/// done before party_id and mission_id are written into the same request object.
		/// </summary>
		public ApiMissionStartEvent(int party_id,ulong mission_id) : this()
		{
			request.party_id = party_id;
			request.mission_id = mission_id;
		}
		
		/// <summary>
		/// Overwrites both values on the existing request and returns this so calls can be chained.
		/// A second call replaces the first call's values.
		/// </summary>
		public ApiMissionStartEvent SetRequest(int party_id,ulong mission_id)
		{
			request.party_id = party_id;
			request.mission_id = mission_id;
			return this;
		}

		/// <summary>
		/// リフレクション（サーバからのレスポンスをクライアントに反映する処理）
		/// </summary>
		protected override void Reflection()
		{
			// Result dereferences _response, so a null _response throws here. The server clock is
			// synced only on SUCCESS.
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
			// result_code holds the enum value as a decimal string, so ERROR_UNKNOWN becomes
			// "9059999" and Result maps it back to the same member. The timeout and network
			// setters share message_id 7618, while this one uses 4716.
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
		/// Casts whatever number ResultCodeString returns for the stored string. A server code
		/// missing from the enum still casts; it just matches no named member.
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
            /// These defaults are set so that the checks in getDictionary fail, so a request whose
            /// party or mission was never supplied throws instead of being sent.
            /// </summary>
            public int party_id = -1;
            public ulong mission_id = 0;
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
				if (party_id < 0)
					throw new System.ArgumentOutOfRangeException("party_id");
				// mission_id is unsigned, so this test only rejects zero.
				if (mission_id <= 0)
					throw new System.ArgumentOutOfRangeException("mission_id");
					
				param.Add("app_version",app_version);
				param.Add("res_version",res_version);
				param.Add("uuid",uuid);
				param.Add("party_id",party_id);
				param.Add("mission_id",mission_id);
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
            /// 戦 闘 結 果 I D
            /// </summary>
        	public ulong result_id;
            /// <summary>
            /// テキスト ID
            /// </summary>
        	public int word_id;
            /// <summary>
            /// 獲 得 経 過 時 間
            /// </summary>
        	public int add_time;
            public NwoUserData user_info;
        }


		//--------------------------------------------------------------------------------
		// Enum
		//--------------------------------------------------------------------------------
		public enum RESULT_CODE
		{
			/// <summary>
			/// 討 伐・ 使 役バ ト ル 開 始 成 功
			/// </summary>
			SUCCESS = 0,
			/// <summary>
			/// The shared errors use prefix 905 with 9001–9006, 9998 or 9999, and timeout is
			/// 9058999. Errors specific to this call follow 9050000.
			/// </summary>
			ERROR_VALIDATION = 9059001,
			ERROR_APP_VERSION = 9059002,
			ERROR_RES_VERSION = 9059003,
			ERROR_AUTH = 9059004,
			ERROR_MAINTENANCE = 9059005,
			ERROR_MOVED_ACCOUNT = 9059006,
			ERROR_TIMEOUT = 9058999,
			ERROR_NETWORK = 9059998,
			ERROR_UNKNOWN = 9059999,
			ERROR_START_MISSION = 9050001,
			ERROR_COST_SHORTAGE = 9050002,
			ERROR_EXPIRED_MISSION = 9050003
		}
	}
}
