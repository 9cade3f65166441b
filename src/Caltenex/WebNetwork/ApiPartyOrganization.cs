/*
 * Sends a party's new member list to the party organization call and decodes the returned party
 * list. The unit ids arrive as a List<ulong> and are flattened into one comma-separated string
 * before they are stored on the request. The parameterless constructor fills the version and uuid
 * fields and calls Initialize. The two-argument constructor or SetRequest then sets the party and
 * its units. _response is set by SetResponse or by an error setter, and Reflection uses it to sync
 * the server clock on SUCCESS.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// 編 成 更 新
	/// </summary>
	public class ApiPartyOrganization  : ApiCore
	{
		private const int API_Code = 8020000;
		public Request request;
		public Response _response;
		
		//////////////////////////////////////////////////
		/// Constructor
		//////////////////////////////////////////////////
		/// <summary>
		/// インスタンス化すると、リクエストパケットに必要な情報が登録される。
		/// </summary>
		public ApiPartyOrganization()
		{
			api_url = GlobalData.url + "/api/party/organization";
			request = new ApiPartyOrganization.Request();
			request.app_version = brivovio.TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
			Initialize(request);
		}

		public ApiPartyOrganization(int party_id,System.Collections.Generic.List<ulong> unit_ids) : this()
		{
			request.party_id = party_id;
			// Each id is converted to text and joined with commas, so {101, 205, 7} becomes
			// "101,205,7" and an empty list becomes "". A null list throws NullReferenceException
			// at ConvertAll.
			request.unit_ids = string.Join(",",unit_ids.ConvertAll<string>((ulong x) => { return x.ToString(); }).ToArray());
		}
		
		/// <summary>
		/// Uses the same join as the constructor and returns this. Calling it again replaces both
		/// the party and the unit string.
		/// </summary>
		public ApiPartyOrganization SetRequest(int party_id,System.Collections.Generic.List<ulong> unit_ids)
		{
			request.party_id = party_id;
			request.unit_ids = string.Join(",",unit_ids.ConvertAll<string>((ulong x) => { return x.ToString(); }).ToArray());
			return this;
		}

		/// <summary>
		/// リフレクション（サーバからのレスポンスをクライアントに反映する処理）
		/// </summary>
		protected override void Reflection()
		{
			// Result dereferences _response, so this relies on it having been set.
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
			// The code is stored as the string "8029999", with control_code 0 and message_id 4716.
			// Timeout and network use 7618.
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
		/// Unlisted server codes still cast to RESULT_CODE, but they compare unequal to every named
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
		[System.SerializableAttribute]
		public class Request:RequestCore
		{
            public string app_version;
            public string res_version;
            public string uuid;
            /// <summary>
            /// party_id and unit_ids are not validated. An unset party goes out as 0, and an unset
            /// unit_ids as a null value in the dictionary.
            /// </summary>
            public int party_id;
            public string unit_ids;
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
					
				param.Add("app_version",app_version);
				param.Add("res_version",res_version);
				param.Add("uuid",uuid);
				param.Add("party_id",party_id);
				param.Add("unit_ids",unit_ids);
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
            /// The reply carries the party list rather than user data.
            /// </summary>
            public System.Collections.Generic.List<NwoPartyData> party_list;
        }


		//--------------------------------------------------------------------------------
		// Enum
		//--------------------------------------------------------------------------------
		public enum RESULT_CODE
		{
			/// <summary>
			/// 編成パーティ成功
			/// </summary>
			SUCCESS = 0,
			/// <summary>
			/// The shared codes follow prefix 802 with 9001–9006, 9998 and 9999, and timeout is
			/// 8028999. The two codes specific to this call sit just above 8020000.
			/// </summary>
			ERROR_VALIDATION = 8029001,
			ERROR_APP_VERSION = 8029002,
			ERROR_RES_VERSION = 8029003,
			ERROR_AUTH = 8029004,
			ERROR_MAINTENANCE = 8029005,
			ERROR_MOVED_ACCOUNT = 8029006,
			ERROR_TIMEOUT = 8028999,
			ERROR_NETWORK = 8029998,
			ERROR_UNKNOWN = 8029999,
			ERROR_ORGANIZATION = 8020001,
			ERROR_PARTY_LIST_NOT_FOUND = 8020002
		}
	}
}
