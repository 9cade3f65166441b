/*
 * Requests an extension of the card holder and parses user_info, item_list and cashpoint from the
 * reply. The request carries only app_version, res_version and uuid, all set by the constructor
 * before Initialize, so there is no setter. getDictionary rejects any that is null. SetResponse
 * deserializes the reply, Result maps result_code onto RESULT_CODE, Reflection updates the server
 * time on SUCCESS, and the Set...Error methods put a synthetic Response in place.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using brivovio;

namespace Caltenex.WebNetwork
{
    /// <summary>
    /// カード通信API クラス
    /// </summary>
    public class ApiCardHolderExtend : ApiCore
    {
        //リクエスト
        public Request request;
        //レスポンス
        public Response _response;

        //PHPApiクラス番号
        private const int API_Code = 12030000;

        //コンストラクタ
        public ApiCardHolderExtend()
        {
            //API URL
            api_url = GlobalData.url + "/api/card/extend_holder";
            request = new Request ();
            request.app_version = TBversion.GetAppVersion();
            request.res_version = GlobalData.res_version;
            // uuid is taken from the UserInfoManger singleton at construction.
            request.uuid = TBsingleton<UserInfoManger>.Instance.GetUUID();
            Initialize(request);
        }

        protected override void Reflection()
        {
            // Failure codes such as ERROR_CARDHOLDER_LIMIT leave the server time unchanged.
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
                // Throws on null if _response has not been set; unlisted codes cast to unnamed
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


            //必須チェック＆ディクショナリ変換
            public override System.Collections.Generic.Dictionary<string, object> getDictionary() {

                Dictionary<string, object> data = new Dictionary<string, object>();

                // All checks run before the first Add, so a null field yields no map.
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
            public NwoUserData user_info;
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
            /// Holder-specific codes are 12030001 to 12030004; ERROR_ITEM_SHORTAGE here is
            /// 12030004, not the 12020003 of ApiCardBuildup.
            /// </summary>
            ERROR_CARDHOLDER_EXTEND = API_Code + 0001,
            ERROR_USER_NOT_FOUND = API_Code + 0002,
            ERROR_CARDHOLDER_LIMIT = API_Code + 0003,
            ERROR_ITEM_SHORTAGE = API_Code + 0004,
        }

        protected override void SetUnknownError(){
            _response = new Response();
            // 12030000 + 9999 = "12039999", the value of ERROR_UNKNOWN.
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
            // "12039998" matches ERROR_NETWORK, while message_id is the same as in
            // SetTimeOutError.
            _response.result_code = (API_Code + 9998).ToString();
            _response.control_code = 0;
            _response.message_id = 7618;        //時間オーバー
        }
    }
}
