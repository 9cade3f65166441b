/*
 * Sends one gacha execution to the server and holds the reply. The parameterless constructor
 * builds a Request with the app version, resource version and the uuid from the UserInfoManger
 * singleton. gacha_id, button_id and the optional ticket_id are then filled by the second
 * constructor or by SetRequest. getDictionary checks those fields and turns them into key/value
 * pairs, and SetResponse deserializes the reply bytes into _response; when there is no usable
 * reply, the three error setters put a synthetic Response there instead. Result reads the code
 * back out of _response as a RESULT_CODE, and Reflection uses it to push the server time only on
 * success.
 */
using System;
using System.Collections.Generic;



namespace Caltenex.WebNetwork {
    public class ApiGachaExecute : ApiCore {
        /// <summary>
        /// Base of this call's error codes: every RESULT_CODE except SUCCESS is this base plus an
        /// offset, so ERROR_VALIDATION is 14020000 + 9001 = 14029001.
        /// </summary>
        private const int API_Code = 14020000;

        public enum RESULT_CODE
        {
				SUCCESS								= 0,
				ERROR_VALIDATION					= ApiGachaExecute.API_Code + 9001,
				ERROR_APP_VERSION					= ApiGachaExecute.API_Code + 9002,
				ERROR_RES_VERSION					= ApiGachaExecute.API_Code + 9003,
				ERROR_AUTH							= ApiGachaExecute.API_Code + 9004,
				ERROR_MAINTENANCE					= ApiGachaExecute.API_Code + 9005,
				ERROR_MOVED_ACCOUNT					= ApiGachaExecute.API_Code + 9006,
				/// <summary>
				/// Timeout sits just below the 9001 block: 14020000 + 8999 = 14028999.
				/// </summary>
				ERROR_TIMEOUT						= ApiGachaExecute.API_Code + 8999,
				ERROR_NETWORK						= ApiGachaExecute.API_Code + 9998,
				ERROR_UNKNOWN						= ApiGachaExecute.API_Code + 9999,
				/// <summary>
				/// Offsets 1 to 7 are the errors specific to this call, here 14020001, and are kept
				/// apart from the shared 8999 and 9001–9999 offsets.
				/// </summary>
				ERROR_EVENT_EXPIRED					= ApiGachaExecute.API_Code + 1,
				ERROR_NOT_EXECUTABLE				= ApiGachaExecute.API_Code + 2,
				ERROR_CARD_ADD						= ApiGachaExecute.API_Code + 3,
				ERROR_GACHA_INFO					= ApiGachaExecute.API_Code + 4,
				ERROR_PURCHASE						= ApiGachaExecute.API_Code + 5,
				ERROR_ITEM_SHORTAGE					= ApiGachaExecute.API_Code + 6,
				ERROR_CARD_NUM_LIMIT				= ApiGachaExecute.API_Code + 7
        }

        /// <summary>
        /// Holds the call parameters; the constructors and SetRequest all write into this same
        /// object.
        /// </summary>
        public ApiGachaExecute.Request request;
        /// <summary>
        /// Null until SetResponse or one of the error setters assigns it, and Result reads from it.
        /// </summary>
        public ApiGachaExecute.Response _response;

        [Serializable]
        public class Request : RequestCore {
                public string app_version;
                public string res_version;
                public string uuid;
                public int   gacha_id;
                public int   button_id;
                public int   ticket_id;

                public Request () {		}
                /// <summary>
                /// Validation runs before anything is added, so the first failing check throws and
                /// no dictionary is returned.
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
                       // A zero gacha_id or button_id counts as unset and is rejected, so both
                       // must be given before the request is built.
                       if(gacha_id == 0)
                       {
                               throw new ArgumentNullException( "gacha_id" );
                       }
                       if(button_id == 0)
                       {
                               throw new ArgumentNullException( "button_id" );
                       }
                       dic.Add( "app_version", app_version );
                       dic.Add( "res_version", res_version );
                       dic.Add( "uuid", uuid );
                       dic.Add( "gacha_id", gacha_id );
                       dic.Add( "button_id", button_id );
                       // ticket_id is optional: at its default of 0 the key is left out entirely
                       // rather than sent as 0.
                       if(ticket_id != 0)
                       {  
                       dic.Add( "ticket_id", ticket_id );
                       }
                       return dic;
                }
        }


        [Serializable]
        public class Response : ResponseCore {
                public Respace respace;
                public Update update;

                public Response () {		}
        }
				
				
        [Serializable]
		public class Respace {
                            public List<NwoGachaData> gacha_list;
                            public List<NwoItemData> item_list;
                            public NwoCardInfo card_info;
                            public NwoCashpointData cashpoint;


				public Respace () {		}
		}
				
				
        [Serializable]
		public class Update {
                            public List<NwoGachaResultData> result_list;


				public Update () {		}
		}
				
				
        public ApiGachaExecute () 
        {
                // The URL is concatenated once, at construction, so a later change to
                // GlobalData.url does not reach an existing instance.
                api_url = GlobalData.url + "/api/gacha/execute";
                request = new ApiGachaExecute.Request();
                request.app_version = brivovio.TBversion.GetAppVersion();
                request.res_version = GlobalData.res_version;
                // The uuid is captured once, here, from the singleton.
                request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
				Initialize(request);
        }

        /// <summary>
        /// Chains to this() so the common fields and Initialize run first, then the gacha
        /// parameters are written onto the same request object.
        /// </summary>
        public ApiGachaExecute ( int gacha_id, int button_id, int ticket_id = 0 ) : this() {
                request.gacha_id = gacha_id;
                request.button_id = button_id;
                request.ticket_id = ticket_id;
        }

        /// <summary>
        /// Returns this so it can follow the parameterless constructor. For example, new
        /// ApiGachaExecute().SetRequest(5, 2) leaves ticket_id at 0, so no ticket_id key is sent.
        /// </summary>
        public ApiGachaExecute SetRequest ( int gacha_id, int button_id, int ticket_id = 0 ) {
                request.gacha_id = gacha_id;
                request.button_id = button_id;
                request.ticket_id = ticket_id;
                return this;
        }

        protected override void Reflection () {
                // Only SUCCESS updates the server time; any error code leaves LocalTimeUtility
                // untouched.
                if(this.Result == RESULT_CODE.SUCCESS){
                        LocalTimeUtility.SetSeerverTime(_response.server_time);
                }
        }
		
		
		protected override void SetUnknownError(){
				// A fresh Response leaves respace and update null, so callers must check Result
				// before reading them.
				_response = new ApiGachaExecute.Response();
				// Stores the numeric code as a decimal string, here "14029999", which Result
				// converts back through ApiCore.ResultCodeString.
				_response.result_code = ((int)ApiGachaExecute.RESULT_CODE.ERROR_UNKNOWN).ToString();
				_response.control_code = 0;
				_response.message_id = 4716;
		}

		
		protected override void SetTimeOutError(){
				_response = new ApiGachaExecute.Response();
				_response.result_code = ((int)ApiGachaExecute.RESULT_CODE.ERROR_TIMEOUT).ToString();
				_response.control_code = 0;
				// Timeout and network failures share message_id 7618, while the unknown case uses
				// 4716.
				_response.message_id = 7618;
		}
		
		
		protected override void SetNetworkError(){
				_response = new ApiGachaExecute.Response();
				_response.result_code = ((int)ApiGachaExecute.RESULT_CODE.ERROR_NETWORK).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}

        public ApiGachaExecute.RESULT_CODE Result {
                get {
                        // Throws NullReferenceException while _response is still null, so read it
                        // only after a reply or an error setter has filled _response.
                        return (ApiGachaExecute.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code);
                }
        }

        protected override void SetResponse( byte[] byte_array ) {
                // Replaces whatever _response held before, including an earlier synthetic error.
                _response = Deserialize<Response>( byte_array );
        }


}
}
