/*
 * Requests a card buildup for card_id using the items described by item_nums, and parses the
 * updated card_list and item_list from the reply. The constructor fills only app_version,
 * res_version and uuid before Initialize. card_id and item_nums have no constructor or setter
 * here; they stay at their defaults unless the caller writes them to the public request field.
 * RESULT_CODE adds buildup-specific codes and a set of alias names. The reply path through
 * SetResponse, Result and Reflection matches the other API classes.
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
    public class ApiCardBuildup : ApiCore
    {
        //リクエスト
        public Request request;
        //レスポンス
        public Response _response;

        //PHPApiクラス番号
        private const int API_Code = 12020000;

        //コンストラクタ
        public ApiCardBuildup()
        {
            api_url = GlobalData.url + "/api/card/buildup";
            request = new Request ();
            request.app_version = TBversion.GetAppVersion();
            request.res_version = GlobalData.res_version;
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
                // Throws on null until _response is set by SetResponse or one of the error
                // methods.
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
            public long card_id;
            public string item_nums;

            //必須チェック＆ディクショナリ変換
            public override System.Collections.Generic.Dictionary<string, object> getDictionary() {

                Dictionary<string, object> data = new Dictionary<string, object>();

                if (app_version == null ) { throw new ArgumentNullException("app_version");}
                if (res_version == null ) { throw new ArgumentNullException("res_version");}
                // Only the three strings are checked before the Adds.
                if (uuid == null ) { throw new ArgumentNullException("uuid");}
                data.Add ("app_version", app_version);
                data.Add ("res_version", res_version);
                data.Add ("uuid", uuid);
                // card_id and item_nums are added unchecked. A card_id of 0 is sent as is, and a
                // null item_nums becomes a null value under its key rather than an exception.
                data.Add ("card_id",card_id);
                data.Add ("item_nums",item_nums);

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
            public List<NwoCardData> card_list;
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
            /// Buildup failures use offsets 1 to 8, e.g. ERROR_CARDEXP_TOO_MANY = 12020000 + 8 =
            /// 12020008.
            /// </summary>
            ERROR_CARD_NOT_EXIST = API_Code + 0001,
            ERROR_CARD_LEVEL_MAX = API_Code + 0002,
            ERROR_ITEM_SHORTAGE = API_Code + 0003,
            ERROR_SOUL_SHORTAGE = API_Code + 0004,
            ERROR_CARD_BUILDUP = API_Code + 0005,
            ERROR_CARD_LIST_NOT_FOUND = API_Code + 0006,
            ERROR_UNEXPECTED_VALUE = API_Code + 0007,
            ERROR_CARDEXP_TOO_MANY = API_Code + 0008,
            // Names the equip tasks use for the codes above.
            OK = SUCCESS,
            /// <summary>
            /// Each alias shares its target's number, so DATA_ERROR == ERROR_CARD_NOT_EXIST is
            /// true. A switch cannot list both an alias and its target as case labels, and ToString
            /// on such a value may print either name.
            /// </summary>
            DATA_ERROR = ERROR_CARD_NOT_EXIST,
            SERVER_ERROR = ERROR_UNKNOWN,
            PARAM_ERROR = ERROR_VALIDATION,
            BASE_SERVER_MAINTENANCE = ERROR_MAINTENANCE,
        }

        protected override void SetUnknownError(){
            _response = new Response();
            // 12020000 + 9999 = "12029999", which is both ERROR_UNKNOWN and SERVER_ERROR.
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
            // 12029998 matches ERROR_NETWORK; no alias maps to it.
            _response.result_code = (API_Code + 9998).ToString();
            _response.control_code = 0;
            _response.message_id = 7618;        //時間オーバー
        }
    }
}
