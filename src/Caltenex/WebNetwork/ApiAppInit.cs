/*
 * Sends the app start-up request and reads its reply. The constructor sets api_url under
 * WWWClientConfig.HOST_NAME rather than GlobalData.url, which the other API classes here use. It
 * fills a Request holding only the app version and passes it to Initialize. getDictionary turns
 * that request into the posted map, SetResponse deserializes the reply into _response, and Result
 * maps its result_code onto RESULT_CODE. Reflection passes server_time to LocalTimeUtility on
 * SUCCESS. The Set...Error overrides put a locally built Response in _response in place of a
 * reply.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using brivovio;

namespace Caltenex.WebNetwork
{
    /// <summary>
    /// 起動通信API クラス
    /// </summary>
    public class ApiAppInit : ApiCore
    {
        //リクエスト
        public Request request;
        //レスポンス
        public Response _response;

        //PHPApiクラス番号
        private const int API_Code = 1010000;

        //コンストラクタ
        public ApiAppInit()
        {
            //API URL
            api_url = WWWClientConfig.HOST_NAME + "/api/app/init";
            request = new Request ();
            // app_version is set before Initialize receives the request; getDictionary throws if
            // it is still null.
            request.app_version = TBversion.GetAppVersion();
            Initialize(request);
        }

        protected override void Reflection()
        {
            // Any result other than SUCCESS, including the synthetic codes from the Set...Error
            // methods, leaves LocalTimeUtility untouched.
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
                // Needs _response to be set first, by SetResponse or a Set...Error method, or this
                // line throws on null. A numeric code with no listed member still casts without
                // error and compares unequal to every RESULT_CODE name.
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

            //必須チェック＆ディクショナリ変換
            public override System.Collections.Generic.Dictionary<string, object> getDictionary() {

                Dictionary<string, object> data = new Dictionary<string, object>();

                // The check runs before any Add, so a null app_version throws and no partial map
                // is returned.
                if (app_version == null ) { throw new ArgumentNullException("app_version");}
                data.Add ("app_version", app_version);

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
            public string url;
            public string res_url;
            public string res_version;
            public string banner_url;
            public string notice_url;
            public string agreement_url;
            public string settlement_url;
            public string legally_url;
            public string helptop_url;
            public string howtoplay_url;
            public string supporttop_url;
            public string preinquiry_url;
            public string q_and_a_url;
            public string policy_url;
            public string license_url;
            public string inquiry_url;
            public string twitter_url;
        }

        //リザルトコード
        public enum RESULT_CODE {
            /// <summary>
            /// Error codes are API_Code plus an offset, e.g. 1010000 + 9002 = 1019002 for
            /// ERROR_APP_VERSION.
            /// </summary>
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
        }

        protected override void SetUnknownError(){
            _response = new Response();
            // Stored as a decimal string: 1010000 + 9999 = "1019999", the value of ERROR_UNKNOWN;
            // any earlier _response is replaced.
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
            // Same message_id as SetTimeOutError, but 1010000 + 9998 = 1019998 matches
            // ERROR_NETWORK rather than ERROR_TIMEOUT.
            _response.result_code = (API_Code + 9998).ToString();
            _response.control_code = 0;
            _response.message_id = 7618;        //時間オーバー
        }
    }
}
