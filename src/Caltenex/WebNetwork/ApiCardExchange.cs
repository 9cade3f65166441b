/*
 * Requests an exchange of the cards listed in card_ids and parses card_info and item_list from the
 * reply. card_ids travels as one comma-separated string. The string constructor stores a
 * ready-made list, while SetRequest builds it from an int array. The parameterless constructor
 * fills app_version, res_version and uuid and calls Initialize before any card ids exist, and
 * getDictionary rejects a null card_ids. Reply handling through SetResponse, Result, Reflection
 * and the Set...Error methods matches the other API classes here.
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
    public class ApiCardExchange : ApiCore
    {
        //リクエスト
        public Request request;
        //レスポンス
        public Response _response;

        //PHPApiクラス番号
        private const int API_Code = 12040000;

        //コンストラクタ
        public ApiCardExchange()
        {
            api_url = GlobalData.url + "/api/card/exchange";
            request = new Request ();
            request.app_version = TBversion.GetAppVersion();
            request.res_version = GlobalData.res_version;
            request.uuid = TBsingleton<UserInfoManger>.Instance.GetUUID();

            Initialize(request);
        }

        public ApiCardExchange(string card_ids_string) : this()
        {
            // The string is stored unchanged and unvalidated; this runs after this(), so
            // Initialize has already been called with the request.
            request.card_ids = card_ids_string;
        }

        //リクエスト設定
        public ApiCardExchange SetRequest(int[] card_ids)
        {
            // Joins the ids with commas: {3, 15, 7} yields "3,15,7". An empty array leaves
            // string.Empty, which passes the null check in getDictionary; a null array throws at
            // card_ids.Length.
            string card_ids_string = string.Empty;
            for (int i = 0; i < card_ids.Length; ++i) {
                // A comma goes before every id except the first.
                if (0 < i) {
                    card_ids_string += ",";
                }
                card_ids_string += card_ids [i].ToString();
            }

            // Replaces any list set earlier, and the method returns this for chaining.
            request.card_ids = card_ids_string;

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
                // Throws on null until _response is set.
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
            public string card_ids;

            //必須チェック＆ディクショナリ変換
            public override System.Collections.Generic.Dictionary<string, object> getDictionary() {

                Dictionary<string, object> data = new Dictionary<string, object>();

                if (app_version == null ) { throw new ArgumentNullException("app_version");}
                if (res_version == null ) { throw new ArgumentNullException("res_version");}
                if (uuid == null ) { throw new ArgumentNullException("uuid");}
                // Only null is rejected; an empty or malformed list is sent as given.
                if (card_ids == null ) { throw new ArgumentNullException("card_ids");}
                data.Add ("app_version", app_version);
                data.Add ("res_version", res_version);
                data.Add ("uuid", uuid);
                data.Add ("card_ids",card_ids);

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
            public List<NwoItemData> item_list;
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
            /// 12040000 + 1 = 12040001 is the only exchange-specific code.
            /// </summary>
            ERROR_ITEM_STOCK_LIMIT = API_Code + 0001,
            // Names the equip tasks use for the codes above.
            OK = SUCCESS,
            /// <summary>
            /// DATA_ERROR here aliases ERROR_ITEM_STOCK_LIMIT, a different number from DATA_ERROR
            /// in ApiCardBuildup, so each alias name carries its own class's value.
            /// </summary>
            DATA_ERROR = ERROR_ITEM_STOCK_LIMIT,
            SERVER_ERROR = ERROR_UNKNOWN,
            PARAM_ERROR = ERROR_VALIDATION,
            BASE_SERVER_MAINTENANCE = ERROR_MAINTENANCE,
        }

        protected override void SetUnknownError(){
            _response = new Response();
            // Gives "12049999", equal to both ERROR_UNKNOWN and SERVER_ERROR.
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
