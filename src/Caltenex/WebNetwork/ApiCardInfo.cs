/*
 * Fetches card information into card_info. The constructor fills app_version, res_version and uuid
 * and hands the request to Initialize; there is no other request data. getDictionary rejects a
 * null field, SetResponse deserializes the reply into _response, and Result maps result_code onto
 * RESULT_CODE. Reflection updates the server time only on SUCCESS, and the Set...Error methods
 * substitute a synthetic Response.
 */
using UnityEngine;
using brivovio;
using System.Collections.Generic;
using System;

namespace Caltenex.WebNetwork
{
    /// <summary>
    /// カード通信API クラス
    /// </summary>
    public class ApiCardInfo : ApiCore
    {
        //リクエスト
        public Request request;
        //レスポンス
        public Response _response;

        //PHPApiクラス番号
        private const int API_Code = 12010000;

        //コンストラクタ
        public ApiCardInfo()
        {
            api_url = GlobalData.url + "/api/card/info";
            request = new Request ();
            request.app_version = TBversion.GetAppVersion();
            request.res_version = GlobalData.res_version;
            // uuid comes from the UserInfoManger singleton when this object is constructed.
            request.uuid = TBsingleton<UserInfoManger>.Instance.GetUUID();
            Initialize(request);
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
                // Throws on null if read before _response is set; unlisted codes cast to unnamed
                // values.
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

            public override System.Collections.Generic.Dictionary<string, object> getDictionary() {

                Dictionary<string, object> data = new Dictionary<string, object>();

                // Checks run before any Add, so no partial map is returned.
                if (app_version == null ) { throw new ArgumentNullException("app_version");}
                if (res_version == null ) { throw new ArgumentNullException("res_version");}
                if (uuid == null ) { throw new ArgumentNullException("uuid");}
                data.Add ("app_version", app_version);
                data.Add ("res_version", res_version);
                data.Add ("uuid", uuid);

                return data;
            }
        }
        /// <summary>
        /// レスポンス
        /// </summary>
        [Serializable]
        public class Response : ResponseCore {

            public Respace respace;
        }

        //レスポンス
        [Serializable]
        public class Respace {
            public NwoCardInfo card_info;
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
            /// ERROR_UPDATE_STATE = 12010000 + 1 = 12010001 is the only info-specific code.
            /// </summary>
            ERROR_UPDATE_STATE = API_Code + 0001,
        }

        protected override void SetUnknownError(){
            _response = new Response();
            // 12010000 + 9999 = "12019999", the ERROR_UNKNOWN value.
            _response.result_code = (API_Code + 9999).ToString();
            _response.control_code = 0;
            _response.message_id = 4716;        //じょず…自分エラーやん…
        }

        protected override void SetTimeOutError(){
            _response = new Response();
            // 12010000 + 8999 = "12018999", the ERROR_TIMEOUT value.
            _response.result_code = (API_Code + 8999).ToString();
            _response.control_code = 0;
            _response.message_id = 7618;        //時間オーバー
        }

        protected override void SetNetworkError(){
            _response = new Response();
            // "12019998" matches ERROR_NETWORK, though message_id equals the one SetTimeOutError
            // uses.
            _response.result_code = (API_Code + 9998).ToString();
            _response.control_code = 0;
            _response.message_id = 7618;        //時間オーバー
        }
    }
}
