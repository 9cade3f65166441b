/*
 * Requests the beginner mission list and parses the reply into mission_list. The constructor
 * builds api_url from GlobalData.url, fills app_version, res_version and the uuid from the
 * UserInfoManger singleton, and passes the request to Initialize; getDictionary rejects any of the
 * three left null. SetResponse deserializes into _response, Result maps result_code onto
 * RESULT_CODE, Reflection updates the server time only on SUCCESS, and the Set...Error overrides
 * substitute a local Response with a synthetic code.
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
    public class ApiBeginnerList : ApiCore
    {
        //リクエスト
        public Request request;
        //レスポンス
        public Response _response;

        //PHPApiクラス番号
        private const int API_Code = 16010000;

        //コンストラクタ
        public ApiBeginnerList()
        {
            //API URL
            api_url = GlobalData.url + "/api/beginner/list";
            //パラメータ
            request = new Request ();
            request.app_version = TBversion.GetAppVersion();
            request.res_version = GlobalData.res_version;
            // The uuid is read from the UserInfoManger singleton when this object is constructed;
            // getDictionary later sends the stored field.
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
                // Throws on null if read before _response is set; an unlisted code casts to an
                // unnamed RESULT_CODE value rather than failing.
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

            //必須チェック＆ディクショナリ変換
            public override System.Collections.Generic.Dictionary<string, object> getDictionary() {

                Dictionary<string, object> data = new Dictionary<string, object>();

                // All three checks run before any Add, so the first null field throws and no map
                // is returned.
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
            /// <summary>
            /// Codes are 16010000 plus an offset; ERROR_VALIDATION, for example, is 16019001.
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
            // 16010000 + 9999 gives "16019999", the value of ERROR_UNKNOWN; any earlier _response
            // is replaced.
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
            // 16010000 + 9998 = "16019998" matches ERROR_NETWORK, though message_id equals the one
            // SetTimeOutError uses.
            _response.result_code = (API_Code + 9998).ToString();
            _response.control_code = 0;
            _response.message_id = 7618;        //時間オーバー
        }
    }
}
