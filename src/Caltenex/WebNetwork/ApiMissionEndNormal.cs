/*
 * Reports the end of a normal mission to the server. The parameterless constructor fills the
 * request with the app version, resource version and uuid and sets the end_normal path. result_id,
 * score and log_data come from the second constructor or SetRequest. getDictionary validates all
 * six fields before packing them. The reply lands in _response, with respace holding refreshed
 * user, unit and item data and update holding soul, reward_item_list and reward_episode_list; the
 * error setters leave both null. Result exposes the code, and Reflection updates the server time
 * only on SUCCESS.
 */
using System;
using System.Collections.Generic;



namespace Caltenex.WebNetwork {
    public class ApiMissionEndNormal : ApiCore {
        /// <summary>
        /// Base of the codes: ERROR_MOVED_ACCOUNT = 9030000 + 9006 = 9039006.
        /// </summary>
        private const int API_Code = 9030000;

        public enum RESULT_CODE
        {
				SUCCESS								= 0,
				ERROR_VALIDATION					= ApiMissionEndNormal.API_Code + 9001,
				ERROR_APP_VERSION					= ApiMissionEndNormal.API_Code + 9002,
				ERROR_RES_VERSION					= ApiMissionEndNormal.API_Code + 9003,
				ERROR_AUTH							= ApiMissionEndNormal.API_Code + 9004,
				ERROR_MAINTENANCE					= ApiMissionEndNormal.API_Code + 9005,
				ERROR_MOVED_ACCOUNT					= ApiMissionEndNormal.API_Code + 9006,
				ERROR_TIMEOUT						= ApiMissionEndNormal.API_Code + 8999,
				ERROR_NETWORK						= ApiMissionEndNormal.API_Code + 9998,
				/// <summary>
				/// Unlike ApiMissionEndEvent, this call defines no error of its own, only the
				/// shared offsets.
				/// </summary>
				ERROR_UNKNOWN						= ApiMissionEndNormal.API_Code + 9999
        }

        public ApiMissionEndNormal.Request request;
        public ApiMissionEndNormal.Response _response;

        public class Request : RequestCore {
                public string app_version;
                public string res_version;
                public string uuid;
                public ulong result_id;
                public int score;
                public string log_data;

                public Request () {		}
                public override Dictionary<string, object> getDictionary(){
					   // The checks run in field order, and the first one that fails throws, so
					   // later fields are not reported.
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
                       // A score of 0 is accepted; only negative values are rejected.
                       if(score < 0)
                       {
                               throw new ArgumentOutOfRangeException("score" );
                       }
                       // Null is rejected, but an empty log string passes.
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
                            public int soul;
                            /// <summary>
                            /// Rewards arrive as reward_item_list here, not as reward_list, and
                            /// there is no event_reward_list as in ApiMissionEndEvent.
                            /// </summary>
                            public List<NwoRewardItemData> reward_item_list;
                            public List<int> reward_episode_list;


				public Update () {		}
		}
				
				
        public ApiMissionEndNormal () 
        {
                // The URL is fixed at construction from the current GlobalData.url.
                api_url = GlobalData.url + "/api/mission/end_normal";
                request = new ApiMissionEndNormal.Request();
                request.app_version = brivovio.TBversion.GetAppVersion();
                request.res_version = GlobalData.res_version;
                request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
				// Initialize runs before the mission result fields are set by the other
				// constructor or SetRequest.
				Initialize(request);
        }

        /// <summary>
        /// Chains to this() so the shared fields are filled before the mission result.
        /// </summary>
        public ApiMissionEndNormal ( ulong result_id, int score, string log_data ) : this() {
                request.result_id = result_id;
                request.score = score;
                request.log_data = log_data;
        }

        /// <summary>
        /// Returns this so it can follow the parameterless constructor; it overwrites result_id,
        /// score and log_data together.
        /// </summary>
        public ApiMissionEndNormal SetRequest ( ulong result_id, int score, string log_data ) {
                request.result_id = result_id;
                request.score = score;
                request.log_data = log_data;
                return this;
        }

        protected override void Reflection () {
                // Only SUCCESS hands server_time to LocalTimeUtility.
                if(this.Result == RESULT_CODE.SUCCESS){
                        LocalTimeUtility.SetSeerverTime(_response.server_time);
                }
        }
		
		
		protected override void SetUnknownError(){
				// A fresh Response leaves respace and update null, so check Result before reading
				// rewards.
				_response = new ApiMissionEndNormal.Response();
				// Written as the decimal string "9039999", in the form Result reads back.
				_response.result_code = ((int)ApiMissionEndNormal.RESULT_CODE.ERROR_UNKNOWN).ToString();
				_response.control_code = 0;
				_response.message_id = 4716;
		}

		
		protected override void SetTimeOutError(){
				_response = new ApiMissionEndNormal.Response();
				_response.result_code = ((int)ApiMissionEndNormal.RESULT_CODE.ERROR_TIMEOUT).ToString();
				_response.control_code = 0;
				// Shared with the network case, while the unknown case uses 4716.
				_response.message_id = 7618;
		}
		
		
		protected override void SetNetworkError(){
				_response = new ApiMissionEndNormal.Response();
				_response.result_code = ((int)ApiMissionEndNormal.RESULT_CODE.ERROR_NETWORK).ToString();
				_response.control_code = 0;
				_response.message_id = 7618;
		}

        public ApiMissionEndNormal.RESULT_CODE Result {
                get {
                        // Throws NullReferenceException while _response is null, so read it only
                        // after a reply or an error setter has filled it.
                        return (ApiMissionEndNormal.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code);
                }
        }

        protected override void SetResponse( byte[] byte_array ) {
                _response = Deserialize<Response>( byte_array );
        }


}
}
