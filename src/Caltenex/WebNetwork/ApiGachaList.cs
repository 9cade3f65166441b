/*
 * Fetches the gacha list from the server. The constructor points the call at the list path and
 * fills the request with the app version, resource version and uuid; this call takes no other
 * parameters. getDictionary validates and packs those three fields. SetResponse deserializes the
 * reply into _response, whose respace carries gacha_list, while the error setters substitute a
 * Response that holds only a code and a message id. Result turns the stored code string into a
 * RESULT_CODE, and Reflection updates the server time only when that code is SUCCESS.
 */
using System;
using System.Collections.Generic;



namespace Caltenex.WebNetwork {
    public class ApiGachaList : ApiCore {
        /// <summary>
        /// Error codes are this base plus an offset; for example, ERROR_AUTH = 14010000 + 9004 =
        /// 14019004.
        /// </summary>
        private const int API_Code = 14010000;

        public enum RESULT_CODE
        {
				SUCCESS								= 0,
				ERROR_VALIDATION					= ApiGachaList.API_Code + 9001,
				ERROR_APP_VERSION					= ApiGachaList.API_Code + 9002,
				ERROR_RES_VERSION					= ApiGachaList.API_Code + 9003,
				ERROR_AUTH							= ApiGachaList.API_Code + 9004,
				ERROR_MAINTENANCE					= ApiGachaList.API_Code + 9005,
				ERROR_MOVED_ACCOUNT					= ApiGachaList.API_Code + 9006,
				ERROR_TIMEOUT						= ApiGachaList.API_Code + 8999,
				ERROR_NETWORK						= ApiGachaList.API_Code + 9998,
				ERROR_UNKNOWN						= ApiGachaList.API_Code + 9999,
				/// <summary>
				/// The only error specific to this call, 14010001; the rest use the offsets shared
				/// by the other calls.
				/// </summary>
				ERROR_GACHA_LIST_NOT_FOUND			= ApiGachaList.API_Code + 1
        }

        public ApiGachaList.Request request;
        public ApiGachaList.Response _response;

        [Serializable]
        public class Request : RequestCore {
                public string app_version;
                public string res_version;
                public string uuid;

                public Request () {		}
                /// <summary>
                /// A null in any of the three fields throws before a dictionary is built.
                /// </summary>
                public override Dictionary<string, object> getDictionary(){
					   Dictionary<string, object> dic = new Dictionary<string, object>();
                       if(app_version == null)
                       {
                               throw new ArgumentNullException( "app_version" );
                       }
                       if(res_version == null)
                       {
                               throw new ArgumentNullException( "res_version" );
                       }
                       if(uuid == null)
                       {
                               throw new ArgumentNullException( "uuid" );
                       }
                       dic.Add( "app_version", app_version );
                       dic.Add( "res_version", res_version );
                       dic.Add( "uuid", uuid );
                       return dic;
                }
        }


        [Serializable]
        public class Response : ResponseCore {
                public Respace respace;

                public Response () {		}
        }
				
				
        [Serializable]
		public class Respace {
                            /// <summary>
                            /// Left null on the synthetic error responses, so check Result before
                            /// reading it.
                            /// </summary>
                            public List<NwoGachaData> gacha_list;


				public Respace () {		}
		}
				
				
        public ApiGachaList () 
        {
                // Concatenated once, at construction, from the current GlobalData.url.
                api_url = GlobalData.url + "/api/gacha/list";
                request = new ApiGachaList.Request();
                request.app_version = brivovio.TBversion.GetAppVersion();
                request.res_version = GlobalData.res_version;
                request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
				// Initialize receives the request after all three fields are set; this class adds
				// no parameters beyond them.
				Initialize(request);
        }

        protected override void Reflection () {
                // An error result skips the server-time update.
                if(this.Result == RESULT_CODE.SUCCESS){
                        LocalTimeUtility.SetSeerverTime(_response.server_time);
                }
        }
		
		
		protected override void SetUnknownError(){
				_response = new ApiGachaList.Response();
				// Stores the code as a decimal string, here "14019999", in the same form Result
				// reads back.
				_response.result_code = ((int)ApiGachaList.RESULT_CODE.ERROR_UNKNOWN).ToString();
				_response.control_code = 0;
				_response.message_id = 4716;
		}

		
		protected override void SetTimeOutError(){
				_response = new ApiGachaList.Response();
				_response.result_code = ((int)ApiGachaList.RESULT_CODE.ERROR_TIMEOUT).ToString();
				_response.control_code = 0;
				// Shared with the network case below, while the unknown error uses 4716.
				_response.message_id = 7618;
		}
		
		
		protected override void SetNetworkError(){
				_response = new ApiGachaList.Response();
				_response.result_code = ((int)ApiGachaList.RESULT_CODE.ERROR_NETWORK).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}

        public ApiGachaList.RESULT_CODE Result {
                get {
                        // Throws NullReferenceException while _response is null, so read it only
                        // after SetResponse or an error setter has run.
                        return (ApiGachaList.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code);
                }
        }

        protected override void SetResponse( byte[] byte_array ) {
                _response = Deserialize<Response>( byte_array );
        }


}
}
