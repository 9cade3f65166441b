/*
 * Requests the data shown on the home screen. The constructor sets the home info path and fills
 * the request with the app version, resource version and uuid. getDictionary rejects nulls and
 * packs them. SetResponse deserializes the reply into _response, where respace holds flags,
 * counts, event banners and shop sale data. On failure an error setter stores a bare Response
 * carrying a code and message id instead. Result exposes the code as a RESULT_CODE, which
 * Reflection checks before updating the server time.
 */
using System;
using System.Collections.Generic;



namespace Caltenex.WebNetwork {
    public class ApiHomeInfo : ApiCore {
        /// <summary>
        /// Base of this call's codes, so ERROR_MAINTENANCE = 3010000 + 9005 = 3019005 and
        /// ERROR_UNKNOWN = 3019999.
        /// </summary>
        private const int API_Code = 3010000;

        public enum RESULT_CODE
        {
				SUCCESS								= 0,
				ERROR_VALIDATION					= ApiHomeInfo.API_Code + 9001,
				ERROR_APP_VERSION					= ApiHomeInfo.API_Code + 9002,
				ERROR_RES_VERSION					= ApiHomeInfo.API_Code + 9003,
				ERROR_AUTH							= ApiHomeInfo.API_Code + 9004,
				ERROR_MAINTENANCE					= ApiHomeInfo.API_Code + 9005,
				ERROR_MOVED_ACCOUNT					= ApiHomeInfo.API_Code + 9006,
				ERROR_TIMEOUT						= ApiHomeInfo.API_Code + 8999,
				ERROR_NETWORK						= ApiHomeInfo.API_Code + 9998,
				/// <summary>
				/// Only the shared offsets appear here; this call defines no error of its own.
				/// </summary>
				ERROR_UNKNOWN						= ApiHomeInfo.API_Code + 9999
        }

        public ApiHomeInfo.Request request;
        public ApiHomeInfo.Response _response;

        [Serializable]
        public class Request : RequestCore {
                public string app_version;
                public string res_version;
                public string uuid;

                public Request () {		}
                /// <summary>
                /// Each null check throws before anything is added, so a partly filled request
                /// never produces a dictionary.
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
                            public int first_login;
                            /// <summary>
                            /// present_num, beginner_num and beginner_all_received are unsigned, so
                            /// they never carry negative values.
                            /// </summary>
                            public uint present_num;
                            public uint beginner_num;
                            public uint beginner_all_received;
                            /// <summary>
                            /// respace and all its fields stay null on the synthetic error
                            /// responses.
                            /// </summary>
                            public List<NwoEventBanner> event_banner;
                            public NwoShopSaleData shop_sale;


				public Respace () {		}
		}
				
				
        public ApiHomeInfo () 
        {
                // The URL is fixed at construction from the current GlobalData.url.
                api_url = GlobalData.url + "/api/home/info";
                request = new ApiHomeInfo.Request();
                request.app_version = brivovio.TBversion.GetAppVersion();
                request.res_version = GlobalData.res_version;
                // The uuid is read once from the UserInfoManger singleton; this class has no
                // SetRequest to change it later.
                request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
				Initialize(request);
        }

        protected override void Reflection () {
                // Only a SUCCESS result hands server_time to LocalTimeUtility.
                if(this.Result == RESULT_CODE.SUCCESS){
                        LocalTimeUtility.SetSeerverTime(_response.server_time);
                }
        }
		
		
		protected override void SetUnknownError(){
				// A fresh Response leaves respace null.
				_response = new ApiHomeInfo.Response();
				// Written as a decimal string, here "3019999", which Result converts back through
				// ApiCore.ResultCodeString.
				_response.result_code = ((int)ApiHomeInfo.RESULT_CODE.ERROR_UNKNOWN).ToString();
				_response.control_code = 0;
				_response.message_id = 4716;
		}

		
		protected override void SetTimeOutError(){
				_response = new ApiHomeInfo.Response();
				// Timeout uses the same message_id as the network case, while the unknown case
				// uses 4716.
				_response.result_code = ((int)ApiHomeInfo.RESULT_CODE.ERROR_TIMEOUT).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}
		
		
		protected override void SetNetworkError(){
				_response = new ApiHomeInfo.Response();
				_response.result_code = ((int)ApiHomeInfo.RESULT_CODE.ERROR_NETWORK).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}

        public ApiHomeInfo.RESULT_CODE Result {
                get {
                        // Throws NullReferenceException while _response is null, so read it only
                        // after a reply or an error setter has filled it.
                        return (ApiHomeInfo.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code);
                }
        }

        protected override void SetResponse( byte[] byte_array ) {
                _response = Deserialize<Response>( byte_array );
        }


}
}
