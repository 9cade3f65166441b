/*
 * Sends one receipt string to the payment androidfinish call and decodes the cashpoint data that
 * comes back. The parameterless constructor fills the version and uuid fields and calls
 * Initialize. The receipt constructor or SetRequest then adds the receipt, which getDictionary
 * requires to be non-null. _response is set by SetResponse or by an error setter, and Reflection
 * syncs the server clock from it only on SUCCESS.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// Android 決済 確 定・ 閉 塞 処理
	/// </summary>
	public class ApiPaymentAndroidFinish  : ApiCore
	{
		private const int API_Code = 17040000;
		public Request request;
		public Response _response;
		
		//////////////////////////////////////////////////
		/// Constructor
		//////////////////////////////////////////////////
		/// <summary>
		/// インスタンス化すると、リクエストパケットに必要な情報が登録される。
		/// </summary>
		public ApiPaymentAndroidFinish()
		{
			api_url = GlobalData.url + "/api/payment/androidfinish";
			request = new ApiPaymentAndroidFinish.Request();
			request.app_version = brivovio.TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
			Initialize(request);
		}

		/// <summary>
		/// Chains to this(), so the receipt is added after the shared fields and Initialize.
		/// </summary>
		public ApiPaymentAndroidFinish(string receipt) : this()
		{
			request.receipt = receipt;
		}
		
		/// <summary>
		/// Replaces the receipt on the existing request and returns this for chaining.
		/// </summary>
		public ApiPaymentAndroidFinish SetRequest(string receipt)
		{
			request.receipt = receipt;
			return this;
		}

		/// <summary>
		/// リフレクション（サーバからのレスポンスをクライアントに反映する処理）
		/// </summary>
		protected override void Reflection()
		{
			// Result reads _response, so that field must be assigned before this runs.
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
			// The code is stored as "17049999", with control_code 0 and message_id 4716. The
			// timeout and network setters use 7618.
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
		/// A code the enum does not list still casts without error and matches no named member.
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
            public string receipt;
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
				// Only null is rejected. An empty receipt string passes and is sent as it is.
				if (receipt == null)
					throw new System.ArgumentNullException("receipt");
					
				param.Add("app_version",app_version);
				param.Add("res_version",res_version);
				param.Add("uuid",uuid);
				param.Add("receipt",receipt);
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
            /// The reply's only data is the cashpoint object.
            /// </summary>
            public NwoCashpointData cashpoint;
        }


		//--------------------------------------------------------------------------------
		// Enum
		//--------------------------------------------------------------------------------
		public enum RESULT_CODE
		{
			/// <summary>
			/// Android デバイス決済検証・閉塞承認成功
			/// </summary>
			SUCCESS = 0,
			/// <summary>
			/// The shared codes follow prefix 1704 with 9001–9006, 9998 and 9999, and timeout is
			/// 17048999. The three receipt errors follow 17040000.
			/// </summary>
			ERROR_VALIDATION = 17049001,
			ERROR_APP_VERSION = 17049002,
			ERROR_RES_VERSION = 17049003,
			ERROR_AUTH = 17049004,
			ERROR_MAINTENANCE = 17049005,
			ERROR_MOVED_ACCOUNT = 17049006,
			ERROR_TIMEOUT = 17048999,
			ERROR_NETWORK = 17049998,
			ERROR_UNKNOWN = 17049999,
			ERROR_ILLEGAL_RECEIPT = 17040001,
			ERROR_PAYLOAD_MISMATCH = 17040002,
			ERROR_USED_RECEIPT = 17040003
		}
	}
}
