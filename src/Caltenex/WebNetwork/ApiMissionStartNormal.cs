/*
 * Builds the request for the mission start_normal call, which also carries mission_type and
 * difficulty, and decodes the reply into a Response that adds an item list. The parameterless
 * constructor stores the version and uuid fields and calls Initialize. The four-argument
 * constructor or SetRequest must then supply the party, mission type, mission and difficulty,
 * because getDictionary throws on their defaults. _response comes from SetResponse or from one of
 * the three error setters. Result and Reflection both read that field.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// ア イ テ ム 討 伐・ 使 役 バ ト ル 開 始
	/// </summary>
	public class ApiMissionStartNormal  : ApiCore
	{
		private const int API_Code = 9020000;
		public Request request;
		public Response _response;
		
		//////////////////////////////////////////////////
		/// Constructor
		//////////////////////////////////////////////////
		/// <summary>
		/// インスタンス化すると、リクエストパケットに必要な情報が登録される。
		/// </summary>
		public ApiMissionStartNormal()
		{
			api_url = GlobalData.url + "/api/mission/start_normal";
			request = new ApiMissionStartNormal.Request();
			request.app_version = brivovio.TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
			Initialize(request);
		}
		
		/// <summary>
		/// Runs the parameterless constructor first, so the mission-specific values land on a
		/// request that has already been passed to Initialize.
		/// </summary>
		public ApiMissionStartNormal(int party_id,int mission_type,ulong mission_id,int difficulty) : this()
		{
			request.party_id = party_id;
			request.mission_type = mission_type;
			request.mission_id = mission_id;
			request.difficulty = difficulty;
		}
		
		/// <summary>
		/// Writes all four values onto the existing request and returns this for chaining. Any
		/// value left unset keeps its failing default.
		/// </summary>
		public ApiMissionStartNormal SetRequest(int party_id,int mission_type,ulong mission_id,int difficulty)
		{
			request.party_id = party_id;
			request.mission_type = mission_type;
			request.mission_id = mission_id;
			request.difficulty = difficulty;
			return this;
		}

		/// <summary>
		/// リフレクション（サーバからのレスポンスをクライアントに反映する処理）
		/// </summary>
		protected override void Reflection()
		{
			// The server clock is updated only when the decoded code equals SUCCESS. Every error
			// code, local or from the server, leaves it unchanged.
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
			// A failure built without any server data: the code is stored as a string, e.g.
			// "9029999", control_code is 0, and message_id is 4716 here but 7618 for timeout and
			// network.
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
		/// Depends on _response being non-null. An unlisted numeric code still casts to RESULT_CODE
		/// without error.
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
            public int party_id = -1;
            /// <summary>
            /// All four -1 or 0 defaults fail validation, so forgetting any one of them makes
            /// getDictionary throw an ArgumentOutOfRangeException naming that field.
            /// </summary>
            public int mission_type = -1;
            public ulong mission_id = 0;
            public int difficulty = -1;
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
				// Only negative values are rejected, so zero is accepted for mission_type and
				// difficulty.
				if (mission_type < 0)
					throw new System.ArgumentOutOfRangeException("mission_type");
				// Because mission_id is unsigned, this rejects only zero.
				if (mission_id <= 0)
					throw new System.ArgumentOutOfRangeException("mission_id");
				if (difficulty < 0)
					throw new System.ArgumentOutOfRangeException("difficulty");
					
				param.Add("app_version",app_version);
				param.Add("res_version",res_version);
				param.Add("uuid",uuid);
				param.Add("party_id",party_id);
				param.Add("mission_type",mission_type);
				param.Add("mission_id",mission_id);
				param.Add("difficulty",difficulty);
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
            /// <summary>
            /// Only this call's reply carries an item list next to the result data.
            /// </summary>
            public System.Collections.Generic.List<NwoItemData> item_list;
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
			/// The shared codes follow prefix 902 with 9001–9006, 9998 and 9999, and timeout is
			/// 9028999. ERROR_AP_LACK is the only code specific to this call.
			/// </summary>
			ERROR_VALIDATION = 9029001,
			ERROR_APP_VERSION = 9029002,
			ERROR_RES_VERSION = 9029003,
			ERROR_AUTH = 9029004,
			ERROR_MAINTENANCE = 9029005,
			ERROR_MOVED_ACCOUNT = 9029006,
			ERROR_TIMEOUT = 9028999,
			ERROR_NETWORK = 9029998,
			ERROR_UNKNOWN = 9029999,
			ERROR_AP_LACK = 9020001
		}
	}
}
