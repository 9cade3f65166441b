/*
 * Reports the end of an event mission to the server. The parameterless constructor fills the
 * request with the app version, resource version and uuid and sets the end_event path. result_id,
 * score and log_data then come from the second constructor or SetRequest. getDictionary checks all
 * six fields in order and packs them. SetResponse deserializes the reply into _response: respace
 * holds user, unit and item lists, and update holds soul plus the reward lists. The error setters
 * leave both null, and Reflection updates the server time only when Result is SUCCESS.
 */
using System;
using System.Collections.Generic;



namespace Caltenex.WebNetwork {
    public class ApiMissionEndEvent : ApiCore {
        /// <summary>
        /// Base of the codes: ERROR_AUTH = 9060000 + 9004 = 9069004.
        /// </summary>
        private const int API_Code = 9060000;

        public enum RESULT_CODE
        {
				SUCCESS								= 0,
				ERROR_VALIDATION					= ApiMissionEndEvent.API_Code + 9001,
				ERROR_APP_VERSION					= ApiMissionEndEvent.API_Code + 9002,
				ERROR_RES_VERSION					= ApiMissionEndEvent.API_Code + 9003,
				ERROR_AUTH							= ApiMissionEndEvent.API_Code + 9004,
				ERROR_MAINTENANCE					= ApiMissionEndEvent.API_Code + 9005,
				ERROR_MOVED_ACCOUNT					= ApiMissionEndEvent.API_Code + 9006,
				ERROR_TIMEOUT						= ApiMissionEndEvent.API_Code + 8999,
				ERROR_NETWORK						= ApiMissionEndEvent.API_Code + 9998,
				ERROR_UNKNOWN						= ApiMissionEndEvent.API_Code + 9999,
				/// <summary>
				/// The one error specific to this call, 9060001.
				/// </summary>
				ERROR_END_MISSION					= ApiMissionEndEvent.API_Code + 1
        }

        public ApiMissionEndEvent.Request request;
        public ApiMissionEndEvent.Response _response;

        public class Request : RequestCore {
                public string app_version;
                public string res_version;
                public string uuid;
                /// <summary>
                /// Must be nonzero when the dictionary is built.
                /// </summary>
                public ulong result_id;
                public int score;
                public string log_data;

                public Request () {		}
                public override Dictionary<string, object> getDictionary(){
					   // The checks run in declaration order, and the first failure throws, so a
					   // request missing both the uuid and the score reports only the uuid.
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
                       // A zero result_id counts as unset and raises ArgumentOutOfRangeException.
                       if(result_id == 0)
                       {
                               throw new ArgumentOutOfRangeException("result_id" );
                       }
                       // A score of 0 passes; only negative scores are rejected.
                       if(score < 0)
                       {
                               throw new ArgumentOutOfRangeException("score" );
                       }
                       // Only null is rejected, so an empty log string is sent as is.
                       if(log_data == null)
                       {
                               throw new ArgumentNullException( "log_data" );
                       }
                       dic.Add( "app_version", app_version );
                       dic.Add( "res_version", res_version );
                       dic.Add( "uuid", uuid );
                       dic.Add( "result_id", result_id );
                       dic.Add( "score", score );
                       dic.Add( "log_data", log_data );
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
                            public NwoUserData user_info;
                            public List<NwoUnitData> unit_list;
                            public List<NwoItemData> item_list;


				public Respace () {		}
		}
				
				
        [Serializable]
		public class Update {
                            /// <summary>
                            /// update carries the rewards from this call, while respace carries the
                            /// refreshed user, unit and item state; both are null on synthetic
                            /// error responses.
                            /// </summary>
                            public int soul;
                            public List<NwoRewardItemData> reward_list;
                            /// <summary>
                            /// Event rewards arrive here, apart from reward_list;
                            /// ApiMissionEndNormal's Update has no such list.
                            /// </summary>
                            public List<NwoEventRewardData> event_reward_list;
                            public List<int> reward_episode_list;


				public Update () {		}
		}
				
				
        public ApiMissionEndEvent () 
        {
                // The URL is concatenated once, at construction.
                api_url = GlobalData.url + "/api/mission/end_event";
                request = new ApiMissionEndEvent.Request();
                request.app_version = brivovio.TBversion.GetAppVersion();
                request.res_version = GlobalData.res_version;
                request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
				// Initialize runs before result_id, score and log_data are assigned, and those
				// later writes go onto this same request object.
				Initialize(request);
        }

        /// <summary>
        /// Chains to this() so the version and uuid fields are in place before the mission result
        /// is written.
        /// </summary>
        public ApiMissionEndEvent ( ulong result_id, int score, string log_data ) : this() {
                request.result_id = result_id;
                request.score = score;
                request.log_data = log_data;
        }

        /// <summary>
        /// Returns this so it can follow the parameterless constructor; it overwrites all three
        /// values at once.
        /// </summary>
        public ApiMissionEndEvent SetRequest ( ulong result_id, int score, string log_data ) {
                request.result_id = result_id;
                request.score = score;
                request.log_data = log_data;
                return this;
        }

        protected override void Reflection () {
                // An error result skips the server-time update.
                if(this.Result == RESULT_CODE.SUCCESS){
                        LocalTimeUtility.SetSeerverTime(_response.server_time);
                }
        }
		
		
		protected override void SetUnknownError(){
				_response = new ApiMissionEndEvent.Response();
				// Stored as the decimal string "9069999", which Result converts back through
				// ApiCore.ResultCodeString.
				_response.result_code = ((int)ApiMissionEndEvent.RESULT_CODE.ERROR_UNKNOWN).ToString();
				_response.control_code = 0;
				_response.message_id = 4716;
		}

		
		protected override void SetTimeOutError(){
				_response = new ApiMissionEndEvent.Response();
				_response.result_code = ((int)ApiMissionEndEvent.RESULT_CODE.ERROR_TIMEOUT).ToString();
				_response.control_code = 0;
				// Timeout and network share message_id 7618, while the unknown case uses 4716.
				_response.message_id = 7618;
		}
		
		
		protected override void SetNetworkError(){
				_response = new ApiMissionEndEvent.Response();
				_response.result_code = ((int)ApiMissionEndEvent.RESULT_CODE.ERROR_NETWORK).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}

        public ApiMissionEndEvent.RESULT_CODE Result {
                get {
                        // Throws NullReferenceException while _response is null, so read it only
                        // after SetResponse or an error setter has run.
                        return (ApiMissionEndEvent.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code);
                }
        }

        protected override void SetResponse( byte[] byte_array ) {
                // Replaces any earlier _response, including a synthetic error.
                _response = Deserialize<Response>( byte_array );
        }


}
}
