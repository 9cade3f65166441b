/*
 * Prepares and reads back one call to the removal/code endpoint, which issues a handover code for
 * the current user. The constructor fills a Request with the app version, the resource version and
 * the user's UUID, then registers it with the ApiCore base through Initialize. The caller supplies
 * the two passwords afterwards, through the second constructor or through SetRequest. _response is
 * filled either from returned bytes by SetResponse or with a locally built error by one of the
 * three Set*Error overrides. Result and Reflection both read _response, so one of those must have
 * run before either is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Caltenex.WebNetwork
{
    /// <summary>
    /// 引き継ぎ：コード発行する
    /// </summary>
    public class ApiRemovalCode : ApiCore
    {
        /// <summary>
        /// Base number for this endpoint's result codes. The shared members add an ERROR_TYPE
        /// offset to it, and the local error codes sit just above it; for example the unknown-error
        /// code is 19020000 + 9999 = 19029999.
        /// </summary>
        private const int API_Code = 19020000;
        /// <summary>
        /// Request built in the constructor. getDictionary turns its fields into the outgoing
        /// key/value map.
        /// </summary>
        public Request request;
        /// <summary>
        /// Latest response. It is replaced as a whole by SetResponse or by any Set*Error method,
        /// and it is read by Result and Reflection.
        /// </summary>
        public Response _response;
        // 結果コード
        public enum RESULT_CODE
        {
            SUCCESS                         = 0,           // 成功
            /// <summary>
            /// Each shared member is API_Code plus the matching ERROR_TYPE value, so the same kind
            /// of failure gets a different number on each endpoint.
            /// </summary>
            ERROR_VALIDATION                = API_Code + (int)ERROR_TYPE.ERROR_VALIDATION,          // バリデーションエラー
            ERROR_APP_VERSION               = API_Code + (int)ERROR_TYPE.ERROR_APP_VERSION,         // アプリバージョンが一致しない
            ERROR_RES_VERSION               = API_Code + (int)ERROR_TYPE.ERROR_RES_VERSION,         // リソースバージョンが古い
            ERROR_AUTH                      = API_Code + (int)ERROR_TYPE.ERROR_AUTH,                // 認証エラー
            ERROR_MAINTENANCE               = API_Code + (int)ERROR_TYPE.ERROR_MAINTENANCE,         // メンテナンス
            ERROR_MOVED_ACCOUNT             = API_Code + (int)ERROR_TYPE.ERROR_MOVED_ACCOUNT,       // アカウントが移行された
            ERROR_TIMEOUT                   = API_Code + (int)ERROR_TYPE.ERROR_TIMEOUT,       // タイムアウトエラー
            ERROR_NETWORK                   = API_Code + (int)ERROR_TYPE.ERROR_NETWORK,       // ネットワークエラー
            ERROR_UNKNOWN                   = API_Code + (int)ERROR_TYPE.ERROR_UNKNOWN,       // その他のエラー
            // プライベート
            ERROR_DISAGREEMENT              = 19020001,     // パスワードが一致しません
            /// <summary>
            /// Endpoint-specific codes are literal numbers, not expressions of API_Code, so they do
            /// not follow API_Code if it is changed.
            /// </summary>
            ERROR_CODE_NOT_FOUND            = 19020002,     // 指定したコードは存在しません
        };
        //コンストラクタ ※１
        public ApiRemovalCode()
        {
            // The URL is concatenated once, here; changing GlobalData.url later does not alter an
            // existing instance.
            this.api_url = GlobalData.url + "/api/removal/code";
            this.request = new Request();
            this.request.app_version = brivovio.TBversion.GetAppVersion();
            this.request.res_version = GlobalData.res_version;
            // The UUID comes from the UserInfoManger singleton. If it returns null, getDictionary
            // throws when the map is built.
            this.request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
            // Initialize receives the request once the three common fields are set but before the
            // passwords. The passwords are then written onto this same Request object by the
            // chained constructor or by SetRequest.
            this.Initialize(this.request);
        }
        /// <summary>
        /// Runs the parameterless constructor first through this(), then stores both passwords on
        /// the request.
        /// </summary>
        public ApiRemovalCode(string first_pass, string second_pass ) : this()
        {
            this.request.first_pass = first_pass;
            this.request.second_pass = second_pass;
        }
        /// <summary>
        /// Overwrites any passwords already set and returns this, so the setup can be chained onto
        /// construction.
        /// </summary>
        public ApiRemovalCode SetRequest(string first_pass, string second_pass)
        {
            this.request.first_pass = first_pass;
            this.request.second_pass = second_pass;
            return this;
        }
        /// <summary>
        /// Pushes the server time into LocalTimeUtility only when Result is SUCCESS. Failed
        /// responses and locally built error responses leave the local clock as it was.
        /// </summary>
        protected override void Reflection()
        {
            if (Result == RESULT_CODE.SUCCESS)
            {
                // 時刻反映
                LocalTimeUtility.SetSeerverTime(_response.server_time);
            }
        }
        //---------例外処理例---------
        protected override void SetUnknownError()   // 通信OKだけどサーバー内でエラー
        {
            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            // Locally built code 19029999 (API_Code + 9999), paired with control_code 0 and
            // message 4716.
            this._response.result_code = 19029999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 4716;//通信中にエラーがおきました。
        }
        /// <summary>
        /// Timeout case, built the same way: code 19028999 (API_Code + 8999) with message 7618.
        /// </summary>
        protected override void SetTimeOutError()   // サーバー反応なし
        {

            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 19028999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// Network failure, code 19029998 (API_Code + 9998). It shares message 7618 with the
        /// timeout case, so only the result code tells the two apart.
        /// </summary>
        protected override void SetNetworkError()   // ネットワークエラー
        {
            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 19029998.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// Passes the stored result_code string through ApiCore.ResultCodeString and casts the
        /// number to this endpoint's enum. A number that matches no member still casts, giving an
        /// unnamed value that equals none of the listed codes.
        /// </summary>
        public RESULT_CODE Result
        {
            get
            {
                return (RESULT_CODE)ApiCore.ResultCodeString(_response.result_code);
            }
        }

        //データ変換
        protected override void SetResponse(byte[] byte_array)
        {
            // Replaces the whole _response with whatever ApiCore.Deserialize produces from the
            // bytes.
            this._response = Deserialize<Response>(byte_array);
        }

        //---------リクエストデータ---------
        public class Request : ApiCore.RequestCore
        {
            /// <summary>
            /// Filled from TBversion in the constructor and required by getDictionary.
            /// </summary>
            public string app_version;  //アプリバージョン
            public string res_version;      //リソースバージョン
            public string uuid;             //UUID
            /// <summary>
            /// Password entered for the handover request. second_pass is the confirmation copy.
            /// </summary>
            public string first_pass;       //申請用パスワード
            public string second_pass;       //申請用パスワード(確認)

            //RequestCore interface -------------------
            public Request() : base()
            {
            }
            // ----------------------------
            public override Dictionary<string, object> getDictionary()
            {
                Dictionary<string, object> maps = new Dictionary<string, object>();

                // All three null checks run before anything is added. A missing field therefore
                // throws ArgumentNullException carrying that field's name, and no partly filled
                // map is returned.
                if (app_version == null)
                {
                    throw new System.ArgumentNullException("app_version");
                }
                if (res_version == null)
                {
                    throw new System.ArgumentNullException("res_version");
                }
                if (uuid == null)
                {
                    throw new System.ArgumentNullException("uuid");
                }

                maps.Add("app_version", app_version);
                maps.Add("res_version", res_version);
                maps.Add("uuid", uuid);
                // The passwords are not checked here. A null password is added as a null value,
                // and a mismatch between the two is left for the server to report as
                // ERROR_DISAGREEMENT.
                maps.Add("first_pass", first_pass);
                maps.Add("second_pass", second_pass);
                return maps;
            }
        };

        //---------レスポンスデータ---------
        [Serializable]
        public class Response : ApiCore.ResponseCore
        {
            /// <summary>
            /// Payload of the reply. It stays null in the responses built locally by the Set*Error
            /// methods, since they assign only the result fields.
            /// </summary>
            public Respace respace;         // 返却値
            //ResponseCore interface -------------------
            public Response() : base()
            {
            }
            // ----------------------------
        };

        [Serializable]
        public class Respace
        {
            /// <summary>
            /// The issued handover code, read after a SUCCESS result.
            /// </summary>
            public string code;           // 引き継ぎコード
        };
    }
}
