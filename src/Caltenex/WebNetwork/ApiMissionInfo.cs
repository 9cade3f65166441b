/*
 * Fetches the current normal and event mission data. The constructor sets the mission info path
 * and fills the request with the app version, resource version and the uuid from the
 * UserInfoManger singleton. SetRequest can replace that uuid. getDictionary rejects nulls and
 * packs the three fields. SetResponse or an error setter fills _response, whose respace holds
 * normal_mission and event_mission on a real reply. Result reads the code as a RESULT_CODE, which
 * Reflection checks before updating the server time.
 */
using System;
using System.Collections.Generic;



namespace Caltenex.WebNetwork {
    public class ApiMissionInfo : ApiCore {
        /// <summary>
        /// Base of the codes: ERROR_RES_VERSION = 9010000 + 9003 = 9019003.
        /// </summary>
        private const int API_Code = 9010000;

        public enum RESULT_CODE
        {
				SUCCESS								= 0,
				ERROR_VALIDATION					= ApiMissionInfo.API_Code + 9001,
				ERROR_APP_VERSION					= ApiMissionInfo.API_Code + 9002,
				ERROR_RES_VERSION					= ApiMissionInfo.API_Code + 9003,
				ERROR_AUTH							= ApiMissionInfo.API_Code + 9004,
				ERROR_MAINTENANCE					= ApiMissionInfo.API_Code + 9005,
				ERROR_MOVED_ACCOUNT					= ApiMissionInfo.API_Code + 9006,
				ERROR_TIMEOUT						= ApiMissionInfo.API_Code + 8999,
				ERROR_NETWORK						= ApiMissionInfo.API_Code + 9998,
				/// <summary>
				/// No error specific to this call exists; only the shared offsets appear.
				/// </summary>
				ERROR_UNKNOWN						= ApiMissionInfo.API_Code + 9999
        }

        public ApiMissionInfo.Request request;
        public ApiMissionInfo.Response _response;

        public class Request : RequestCore {
                public string app_version;
                public string res_version;
                public string uuid;

                public Request () {		}
                /// <summary>
                /// Throws on the first null field, so a uuid cleared by SetRequest(null) fails here
                /// rather than being sent.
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
                            /// Both fields are null when _response comes from an error setter.
                            /// </summary>
                            public NwoNormalMissionData normal_mission;
                            public NwoEventMissionData event_mission;


				public Respace () {		}
		}
				
				
        public ApiMissionInfo () 
        {
                // Concatenated once, at construction, from GlobalData.url.
                api_url = GlobalData.url + "/api/mission/info";
                request = new ApiMissionInfo.Request();
                request.app_version = brivovio.TBversion.GetAppVersion();
                request.res_version = GlobalData.res_version;
                request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
				// Initialize receives the request with the singleton's uuid, and a later
				// SetRequest writes onto this same object.
				Initialize(request);
        }

        /// <summary>
        /// Overrides the uuid taken from the singleton and returns this for chaining; a null
        /// argument makes getDictionary throw.
        /// </summary>
        public ApiMissionInfo SetRequest ( string uuid ) {
                request.uuid = uuid;
                return this;
        }

        protected override void Reflection () {
                // Error results leave LocalTimeUtility untouched.
                if(this.Result == RESULT_CODE.SUCCESS){
                        LocalTimeUtility.SetSeerverTime(_response.server_time);
                }
        }
		
		
		protected override void SetUnknownError(){
				_response = new ApiMissionInfo.Response();
				// Stored as the decimal string "9019999", which Result converts back through
				// ApiCore.ResultCodeString.
				_response.result_code = ((int)ApiMissionInfo.RESULT_CODE.ERROR_UNKNOWN).ToString();
				_response.control_code = 0;
				_response.message_id = 4716;
		}

		
		protected override void SetTimeOutError(){
				_response = new ApiMissionInfo.Response();
				_response.result_code = ((int)ApiMissionInfo.RESULT_CODE.ERROR_TIMEOUT).ToString();
				_response.control_code = 0;
				// Same message_id as the network case, while the unknown case uses 4716.
				_response.message_id = 7618;
		}
		
		
		protected override void SetNetworkError(){
				_response = new ApiMissionInfo.Response();
				_response.result_code = ((int)ApiMissionInfo.RESULT_CODE.ERROR_NETWORK).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}

        public ApiMissionInfo.RESULT_CODE Result {
                get {
                        // Throws NullReferenceException while _response is null, so read it only
                        // after SetResponse or an error setter has run.
                        return (ApiMissionInfo.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code);
                }
        }

        protected override void SetResponse( byte[] byte_array ) {
                _response = Deserialize<Response>( byte_array );
        }


}
}
