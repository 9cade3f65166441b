/*
 * Claims the reward for a beginner mission identified by a ulong mission_id and parses the reply:
 * the updated mission_list, reward_info, item_list and cashpoint. The constructors and SetRequest
 * fill the request the same way as the achieve call, with mission_id in place of mission_lid.
 * getDictionary requires a non-zero mission_id. SetResponse, Result, Reflection and the
 * Set...Error methods then handle the reply or a synthetic failure as in the other API classes
 * here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using brivovio;

namespace Caltenex.WebNetwork
{
    /// <summary>
    /// ビギナーミッション通信API クラス
    /// </summary>
    public class ApiBeginnerReceipt : ApiCore
    {
        //リクエスト
        public Request request;
        //レスポンス
        public Response _response;

        //PHPApiクラス番号
        private const int API_Code = 16020000;

        //コンストラクタ
        public ApiBeginnerReceipt()
        {
            //API URL
            api_url = GlobalData.url + "/api/beginner/receipt";
            //パラメータ
            request = new Request ();
            request.app_version = TBversion.GetAppVersion();
            request.res_version = GlobalData.res_version;
            request.uuid = TBsingleton<UserInfoManger>.Instance.GetUUID();
            Initialize(request);
        }

        public ApiBeginnerReceipt(ulong mission_id) : this()
        {
            // Runs after this(), so Initialize has already been given the request when mission_id
            // is set.
            request.mission_id = mission_id;
        }
        //リクエスト設定
        public ApiBeginnerReceipt SetRequest(ulong mission_id)
        {
            // Replaces mission_id and returns this for chaining.
            request.mission_id = mission_id;
            return this;
        }

        protected override void Reflection()
        {
            if (Result == RESULT_CODE.SUCCESS) {
                //サーバ時刻受け取り
                LocalTimeUtility.SetSeerverTime(_response.server_time);
            }
        }

        /// <summary>
        /// リザルトコード解析
        /// </summary>
        /// <value>The result.</value>
        public RESULT_CODE Result {
            get {
                // Throws on null if _response is unset; a code outside the list casts to an
                // unnamed value.
                return (RESULT_CODE)ResultCodeString (_response.result_code);
            }
        }

        //デシリアライズ
        protected override void SetResponse(byte[] byte_array) {
            _response = Deserialize<Response>(byte_array);
        }

        /// <summary>
        /// リクエスト情報
        /// </summary>
        [Serializable]
        public class Request : RequestCore {
            public string app_version;
            public string res_version;
            public string uuid;
            public ulong mission_id;
            //必須チェック＆ディクショナリ変換
            public override System.Collections.Generic.Dictionary<string, object> getDictionary() {

                Dictionary<string, object> data = new Dictionary<string, object>();

                if (app_version == null ) { throw new ArgumentNullException("app_version");}
                if (res_version == null ) { throw new ArgumentNullException("res_version");}
                if (uuid == null ) { throw new ArgumentNullException("uuid");}
                // mission_id is unsigned, so the only value this rejects is 0, the default left by
                // the parameterless constructor.
                if (mission_id < 1) { throw new ArgumentOutOfRangeException("mission_id");}
                data.Add ("app_version", app_version );
                data.Add ("res_version", res_version);
                data.Add ("uuid", uuid);
                // Added to the map as a boxed ulong.
                data.Add ("mission_id",mission_id);

                return data;
            }
        }
        /// <summary>
        /// レスポンス定義
        /// </summary>
        [Serializable]
        public class Response : ResponseCore {
            public Respace respace;
        }

        //レスポンス
        [Serializable]
        public class Respace {
            public List<NwoBeginnerData> mission_list;
            public NwoRewardItemData reward_info;
            public List<NwoItemData> item_list;
            public NwoCashpointData cashpoint;
        }

        //リザルトコード
        public enum RESULT_CODE {
            SUCCESS = 0,
            ERROR_VALIDATION = API_Code + 9001,
            ERROR_APP_VERSION = API_Code + 9002,
            ERROR_RES_VERSION = API_Code + 9003,
            ERROR_AUTH = API_Code + 9004,
            ERROR_MAINTENANCE = API_Code + 9005,
            ERROR_MOVED_ACCOUNT = API_Code + 9006,
            ERROR_TIMEOUT = API_Code + 8999,
            ERROR_NETWORK = API_Code + 9998,
            ERROR_UNKNOWN = API_Code + 9999,
            /// <summary>
            /// ERROR_MISSION_UNACHIEVED is 16020002 and ERROR_RECEIPT_FAILED is 16020003. Offsets 1
            /// to 3 sit well below the shared 8999 to 9999 block, so they cannot collide with it.
            /// </summary>
            ERROR_MISSION_NOT_FOUND = API_Code + 0001,
            ERROR_MISSION_UNACHIEVED = API_Code + 0002,
            ERROR_RECEIPT_FAILED = API_Code + 0003,

        }

        protected override void SetUnknownError(){
            _response = new Response();
            // 16020000 + 9999 = "16029999", matching ERROR_UNKNOWN.
            _response.result_code = (API_Code + 9999).ToString();
            _response.control_code = 0;
            _response.message_id = 4716;        //じょず…自分エラーやん…
        }

        protected override void SetTimeOutError(){
            _response = new Response();
            _response.result_code = (API_Code + 8999).ToString();
            _response.control_code = 0;
            _response.message_id = 7618;        //時間オーバー
        }

        protected override void SetNetworkError(){
            _response = new Response();
            // Gives "16029998", the value of ERROR_NETWORK, with the same message_id as
            // SetTimeOutError.
            _response.result_code = (API_Code + 9998).ToString();
            _response.control_code = 0;
            _response.message_id = 7618;        //時間オーバー
        }
    }
}
