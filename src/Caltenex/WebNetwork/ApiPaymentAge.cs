/*
 * Sends a birth date as year, month and day to the payment age call and decodes the updated user
 * info. The parameterless constructor stores the version and uuid fields and calls Initialize.
 * Then the three-argument constructor or SetRequest fills in the date. _response is set by
 * SetResponse or by one of the error setters, and Result and Reflection read it.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// 年 齢 認 証
	/// </summary>
	public class ApiPaymentAge  : ApiCore
	{
		private const int API_Code = 17010000;
		public Request request;
		public Response _response;
		
		//////////////////////////////////////////////////
		/// Constructor
		//////////////////////////////////////////////////
		/// <summary>
		/// インスタンス化すると、リクエストパケットに必要な情報が登録される。
		/// </summary>
		public ApiPaymentAge()
		{
			api_url = GlobalData.url + "/api/payment/age";
			request = new ApiPaymentAge.Request();
			request.app_version = brivovio.TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
			Initialize(request);
		}

		/// <summary>
		/// Runs this() first, so the date fields are written after Initialize has received the
		/// request.
		/// </summary>
		public ApiPaymentAge(int year,int month,int day) : this()
		{
			request.year = year;
			request.month = month;
			request.day = day;
		}
		
		/// <summary>
		/// Overwrites all three date parts and returns this for chaining.
		/// </summary>
		public ApiPaymentAge SetRequest(int year,int month,int day)
		{
			request.year = year;
			request.month = month;
			request.day = day;
			return this;
		}

		/// <summary>
		/// リフレクション（サーバからのレスポンスをクライアントに反映する処理）
		/// </summary>
		protected override void Reflection()
		{
			// The server clock is synced only on SUCCESS. A null _response throws inside Result.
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
			// The code is stored as the decimal string "17019999", which Result maps back to
			// ERROR_UNKNOWN.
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
		/// Casts the number decoded from the string. Codes missing from the enum become unnamed
		/// values.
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
            /// Each part starts at 0, which getDictionary rejects, so the date must be set before
            /// sending.
            /// </summary>
            public int year;
            public int month;
            public int day;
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
				// Only zero is rejected. Negative values or a month of 13 still go out; for
				// example year 1990, month 13, day 40 passes these checks.
				if (year == 0)
					throw new System.ArgumentOutOfRangeException("year");
				if (month == 0)
					throw new System.ArgumentOutOfRangeException("month");
				if (day == 0)
					throw new System.ArgumentOutOfRangeException("day");
					
				param.Add("app_version",app_version);
				param.Add("res_version",res_version);
				param.Add("uuid",uuid);
				param.Add("year",year);
				param.Add("month",month);
				param.Add("day",day);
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
            /// Only the user info comes back.
            /// </summary>
            public NwoUserData user_info;
        }


		//--------------------------------------------------------------------------------
		// Enum
		//--------------------------------------------------------------------------------
		public enum RESULT_CODE
		{
			/// <summary>
			/// 年齢認証成功
			/// </summary>
			SUCCESS = 0,
			/// <summary>
			/// The shared codes follow prefix 1701 with 9001–9006, 9998 and 9999, and timeout is
			/// 17018999. ERROR_ENTRY is the only code specific to this call.
			/// </summary>
			ERROR_VALIDATION = 17019001,
			ERROR_APP_VERSION = 17019002,
			ERROR_RES_VERSION = 17019003,
			ERROR_AUTH = 17019004,
			ERROR_MAINTENANCE = 17019005,
			ERROR_MOVED_ACCOUNT = 17019006,
			ERROR_TIMEOUT = 17018999,
			ERROR_NETWORK = 17019998,
			ERROR_UNKNOWN = 17019999,
			ERROR_ENTRY = 17010001
		}
	}
}
