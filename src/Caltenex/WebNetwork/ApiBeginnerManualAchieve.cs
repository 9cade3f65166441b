/*
 * Reports a beginner mission as achieved by its mission_lid and parses the updated mission_list
 * from the reply. The parameterless constructor fills app_version, res_version and uuid and calls
 * Initialize. mission_lid is supplied either by the int constructor or by SetRequest, and
 * getDictionary refuses to build the map until it is at least 1. The rest of the reply path
 * matches the other API classes here: SetResponse deserializes, Result maps result_code,
 * Reflection updates server time on SUCCESS, and the Set...Error methods install a synthetic
 * Response.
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
    public class ApiBeginnerManualAchieve : ApiCore
    {
        //リクエスト
        public Request request;
        //レスポンス
        public Response _response;

        //PHPApiクラス番号
        private const int API_Code = 16030000;

        //コンストラクタ
        public ApiBeginnerManualAchieve()
        {
            api_url = GlobalData.url + "/api/beginner/manualachieve";
            request = new Request ();
            request.app_version = TBversion.GetAppVersion();
            request.res_version = GlobalData.res_version;
            request.uuid = TBsingleton<UserInfoManger>.Instance.GetUUID();
            Initialize(request);
        }

        public ApiBeginnerManualAchieve(int mission_lid) : this()
        {
            // this() has already run, so Initialize was called with the request before mission_lid
            // is assigned here.
            request.mission_lid = mission_lid;
        }

        //リクエスト設定
        public ApiBeginnerManualAchieve SetRequest(int mission_lid)
        {
            // Overwrites any earlier mission_lid and returns this so the call can be chained.
            request.mission_lid = mission_lid;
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
                // Throws on null if read before _response is set by SetResponse or a Set...Error
                // method.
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
            public int mission_lid;
            //必須チェック＆ディクショナリ変換
            public override System.Collections.Generic.Dictionary<string, object> getDictionary() {

                Dictionary<string, object> data = new Dictionary<string, object>();

                if (app_version == null ) { throw new ArgumentNullException("app_version");}
                if (res_version == null ) { throw new ArgumentNullException("res_version");}
                if (uuid == null ) { throw new ArgumentNullException("uuid");}
                // mission_lid keeps its default 0 after the parameterless constructor, so without
                // SetRequest or the int constructor this throws ArgumentOutOfRangeException;
                // negative values are rejected too.
                if (mission_lid < 1 ) { throw new ArgumentOutOfRangeException("mission_id");}
                data.Add ("app_version", app_version );
                data.Add ("res_version", res_version);
                data.Add ("uuid", uuid);
                // mission_lid goes into the map as a boxed int, not a string.
                data.Add ("mission_lid",mission_lid);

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
            /// Endpoint-specific codes use small offsets: 16030000 + 1 = 16030001 for
            /// ERROR_MISSION_NOT_FOUND. C# has no octal literals, so the leading zeros in 0001 do
            /// not change the value.
            /// </summary>
            ERROR_MISSION_NOT_FOUND = API_Code + 0001,
            ERROR_MISSION_ACHIEVED = API_Code + 0002,
            ERROR_MISSION_UPDATE = API_Code + 0003,
        }

        protected override void SetUnknownError(){
            _response = new Response();
            // 16030000 + 9999 = "16039999", the value of ERROR_UNKNOWN.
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
            _response.result_code = (API_Code + 9998).ToString();
            _response.control_code = 0;
            _response.message_id = 7618;        //時間オーバー
        }
    }
}
