/*
 * Sends a receipt request for one know_id and returns the updated list and cash point data. The
 * parameterless constructor fills the request with the app version, resource version and uuid and
 * sets the receipt_know path under mission. know_id is added through the second constructor or
 * SetRequest. getDictionary rejects nulls and a zero know_id before packing the fields.
 * SetResponse or an error setter fills _response, Result reads its code, and Reflection updates
 * the server time only on success.
 */
using System;
using System.Collections.Generic;



namespace Caltenex.WebNetwork {
    public class ApiKnowReceipt : ApiCore {
        /// <summary>
        /// Base of the codes: ERROR_VALIDATION = 9040000 + 9001 = 9049001 and ERROR_TIMEOUT =
        /// 9040000 + 8999 = 9048999.
        /// </summary>
        private const int API_Code = 9040000;

        public enum RESULT_CODE
        {
				SUCCESS								= 0,
				ERROR_VALIDATION					= ApiKnowReceipt.API_Code + 9001,
				ERROR_APP_VERSION					= ApiKnowReceipt.API_Code + 9002,
				ERROR_RES_VERSION					= ApiKnowReceipt.API_Code + 9003,
				ERROR_AUTH							= ApiKnowReceipt.API_Code + 9004,
				ERROR_MAINTENANCE					= ApiKnowReceipt.API_Code + 9005,
				ERROR_MOVED_ACCOUNT					= ApiKnowReceipt.API_Code + 9006,
				ERROR_TIMEOUT						= ApiKnowReceipt.API_Code + 8999,
				ERROR_NETWORK						= ApiKnowReceipt.API_Code + 9998,
				ERROR_UNKNOWN						= ApiKnowReceipt.API_Code + 9999
        }

        public ApiKnowReceipt.Request request;
        public ApiKnowReceipt.Response _response;

        public class Request : RequestCore {
                public string app_version;
                public string res_version;
                public string uuid;
                /// <summary>
                /// Unsigned, so the only invalid value the check below can catch is 0.
                /// </summary>
                public ulong know_id;

                public Request () {		}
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
                       // A zero know_id counts as unset and raises ArgumentOutOfRangeException;
                       // the parameterless constructor alone leaves it at 0, so the request fails
                       // until know_id is set.
                       if(know_id == 0)
                       {
                               throw new ArgumentOutOfRangeException("know_id" );
                       }
                       dic.Add( "app_version", app_version );
                       dic.Add( "res_version", res_version );
                       dic.Add( "uuid", uuid );
                       // Added as a ulong, the field's own type.
                       dic.Add( "know_id", know_id );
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
                            /// know_list and cashpoint are null when _response comes from an error
                            /// setter.
                            /// </summary>
                            public List<NwoKnowData> know_list;
                            public NwoCashpointData cashpoint;


				public Respace () {		}
		}
				
				
        public ApiKnowReceipt () 
        {
                // The URL is fixed at construction from the current GlobalData.url.
                api_url = GlobalData.url + "/api/mission/receipt_know";
                request = new ApiKnowReceipt.Request();
                request.app_version = brivovio.TBversion.GetAppVersion();
                request.res_version = GlobalData.res_version;
                request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
				// Initialize runs before know_id is assigned by the other constructor or
				// SetRequest, which write onto this same request object.
				Initialize(request);
        }

        /// <summary>
        /// Chains to this() so the shared fields are set first.
        /// </summary>
        public ApiKnowReceipt ( ulong know_id ) : this() {
                request.know_id = know_id;
        }

        /// <summary>
        /// Returns this so it can follow the parameterless constructor, as in new
        /// ApiKnowReceipt().SetRequest(id).
        /// </summary>
        public ApiKnowReceipt SetRequest ( ulong know_id ) {
                request.know_id = know_id;
                return this;
        }

        protected override void Reflection () {
                // Only SUCCESS passes server_time on; every other code leaves LocalTimeUtility
                // untouched.
                if(this.Result == RESULT_CODE.SUCCESS){
                        LocalTimeUtility.SetSeerverTime(_response.server_time);
                }
        }
		
		
		protected override void SetUnknownError(){
				_response = new ApiKnowReceipt.Response();
				// Written as the decimal string "9049999", which Result converts back through
				// ApiCore.ResultCodeString.
				_response.result_code = ((int)ApiKnowReceipt.RESULT_CODE.ERROR_UNKNOWN).ToString();
				_response.control_code = 0;
				_response.message_id = 4716;
		}

		
		protected override void SetTimeOutError(){
				_response = new ApiKnowReceipt.Response();
				_response.result_code = ((int)ApiKnowReceipt.RESULT_CODE.ERROR_TIMEOUT).ToString();
				_response.control_code = 0;
				// Same message_id as the network case, while the unknown case uses 4716.
				_response.message_id = 7618;
		}
		
		
		protected override void SetNetworkError(){
				_response = new ApiKnowReceipt.Response();
				_response.result_code = ((int)ApiKnowReceipt.RESULT_CODE.ERROR_NETWORK).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}

        public ApiKnowReceipt.RESULT_CODE Result {
                get {
                        // Throws NullReferenceException while _response is null, so read it only
                        // after a reply or an error setter has filled it.
                        return (ApiKnowReceipt.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code);
                }
        }

        protected override void SetResponse( byte[] byte_array ) {
                _response = Deserialize<Response>( byte_array );
        }


}
}
