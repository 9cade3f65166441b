/*
 * Asks the server for the player's item list. The constructor sets the item list path and fills
 * the request with the app version, resource version and uuid. getDictionary validates and packs
 * these three fields. SetResponse deserializes the reply into _response, whose respace holds
 * item_list, while the error setters store a bare Response with a code and message id. Result
 * converts that code to a RESULT_CODE, and Reflection updates the server time only on SUCCESS.
 */
using System;
using System.Collections.Generic;



namespace Caltenex.WebNetwork {
    public class ApiItemList : ApiCore {
        /// <summary>
        /// Each error code is this base plus an offset; for example, ERROR_NETWORK = 6010000 + 9998
        /// = 6019998.
        /// </summary>
        private const int API_Code = 6010000;

        public enum RESULT_CODE
        {
				SUCCESS								= 0,
				ERROR_VALIDATION					= ApiItemList.API_Code + 9001,
				ERROR_APP_VERSION					= ApiItemList.API_Code + 9002,
				ERROR_RES_VERSION					= ApiItemList.API_Code + 9003,
				ERROR_AUTH							= ApiItemList.API_Code + 9004,
				ERROR_MAINTENANCE					= ApiItemList.API_Code + 9005,
				ERROR_MOVED_ACCOUNT					= ApiItemList.API_Code + 9006,
				ERROR_TIMEOUT						= ApiItemList.API_Code + 8999,
				ERROR_NETWORK						= ApiItemList.API_Code + 9998,
				/// <summary>
				/// No error code specific to this call exists; only the shared offsets appear.
				/// </summary>
				ERROR_UNKNOWN						= ApiItemList.API_Code + 9999
        }

        public ApiItemList.Request request;
        public ApiItemList.Response _response;

        [Serializable]
        public class Request : RequestCore {
                public string app_version;
                public string res_version;
                public string uuid;

                public Request () {		}
                /// <summary>
                /// Throws on the first null field, so no dictionary comes back from a partly filled
                /// request.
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
                            /// Null on synthetic error responses, so check Result before reading
                            /// it.
                            /// </summary>
                            public List<NwoItemData> item_list;


				public Respace () {		}
		}
				
				
        public ApiItemList () 
        {
                // Built once, at construction, from the current GlobalData.url.
                api_url = GlobalData.url + "/api/item/list";
                request = new ApiItemList.Request();
                request.app_version = brivovio.TBversion.GetAppVersion();
                request.res_version = GlobalData.res_version;
                request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
				// Initialize is handed the request only after all three fields are set.
				Initialize(request);
        }

        protected override void Reflection () {
                // Error results skip the server-time update.
                if(this.Result == RESULT_CODE.SUCCESS){
                        LocalTimeUtility.SetSeerverTime(_response.server_time);
                }
        }
		
		
		protected override void SetUnknownError(){
				_response = new ApiItemList.Response();
				// Stored as the decimal string "6019999", the form that Result reads back.
				_response.result_code = ((int)ApiItemList.RESULT_CODE.ERROR_UNKNOWN).ToString();
				_response.control_code = 0;
				// The unknown case uses message_id 4716, while timeout and network share 7618.
				_response.message_id = 4716;
		}

		
		protected override void SetTimeOutError(){
				_response = new ApiItemList.Response();
				_response.result_code = ((int)ApiItemList.RESULT_CODE.ERROR_TIMEOUT).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}
		
		
		protected override void SetNetworkError(){
				_response = new ApiItemList.Response();
				_response.result_code = ((int)ApiItemList.RESULT_CODE.ERROR_NETWORK).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}

        public ApiItemList.RESULT_CODE Result {
                get {
                        // Throws NullReferenceException while _response is null, so read it only
                        // after SetResponse or an error setter has run.
                        return (ApiItemList.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code);
                }
        }

        protected override void SetResponse( byte[] byte_array ) {
                _response = Deserialize<Response>( byte_array );
        }


}
}
