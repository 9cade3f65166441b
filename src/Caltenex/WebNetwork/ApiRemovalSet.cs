/*
 * Registers a handover password for the current user through the removal/set endpoint and receives
 * a handover code in reply. The constructor collects the app version, the resource version and the
 * user's UUID into a Request and passes it to ApiCore.Initialize. The two password fields are
 * filled afterwards through the second constructor or through SetRequest. _response comes either
 * from SetResponse deserializing the reply or from one of three methods that build an error
 * response locally. Result turns the stored code into this class's enum, and Reflection syncs the
 * server time when that result is SUCCESS.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Caltenex.WebNetwork
{
    /// <summary>
    /// 引き継ぎ：パスワード登録
    /// </summary>
    public class ApiRemovalSet : ApiCore
    {
        /// <summary>
        /// Base of this endpoint's codes. For example, 19010000 + 8999 = 19018999 is the timeout
        /// code built below.
        /// </summary>
        private const int API_Code = 19010000;
        public Request request;
        /// <summary>
        /// Parsed reply or locally built error. It must be set before Result or Reflection reads
        /// it.
        /// </summary>
        public Response _response;
        // 結果コード
        public enum RESULT_CODE
        {
            SUCCESS                         = 0,           // 成功
            /// <summary>
            /// Shared error members are offsets from API_Code by ERROR_TYPE value, which keeps them
            /// unique per endpoint.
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
            ERROR_PW_DISAGREEMENT           = 19010001,     // パスワードが一致しません
            /// <summary>
            /// Password rules checked on the server side: a minimum length of six characters and
            /// the presence of letters and digits, reported as ERROR_PW_LENGTH and
            /// ERROR_PW_NOT_INC_AB_NUM. The request itself does no such checks.
            /// </summary>
            ERROR_PW_LENGTH                 = 19010002,     // パスワードが6文字以上指定してください
            ERROR_ISSUE_CODE                = 19010003,     // 引き継ぎコードを発行できません
            /// <summary>
            /// These four literal codes are not expressions of API_Code and would not move if
            /// API_Code changed.
            /// </summary>
            ERROR_PW_NOT_INC_AB_NUM			= 19010004,     // パスワードに英数字を含まないと登録できません。
        };
        //コンストラクタ ※１
        public ApiRemovalSet()
        {
            // The endpoint URL is built once from GlobalData.url when the object is created.
            this.api_url = GlobalData.url + "/api/removal/set";
            this.request = new Request();
            this.request.app_version = brivovio.TBversion.GetAppVersion();
            this.request.res_version = GlobalData.res_version;
            // The user's UUID is taken from the UserInfoManger singleton. A null here makes
            // getDictionary throw.
            this.request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
            // Initialize receives the request before the passwords are set. They are assigned
            // later on this same Request object.
            this.Initialize(this.request);
        }
        /// <summary>
        /// Calls the parameterless constructor first through this(), then sets both passwords.
        /// </summary>
        public ApiRemovalSet(string first_pass, string second_pass ) : this()
        {
            this.request.first_pass = first_pass;
            this.request.second_pass = second_pass;
        }
        /// <summary>
        /// Sets or replaces both passwords and returns this, so the object can be set up in one
        /// expression.
        /// </summary>
        public ApiRemovalSet SetRequest(string first_pass, string second_pass)
        {
            this.request.first_pass = first_pass;
            this.request.second_pass = second_pass;
            return this;
        }
        /// <summary>
        /// Only a SUCCESS result writes server_time into LocalTimeUtility; every failure path
        /// leaves the local time unchanged.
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
            // Unknown-error code 19019999 (API_Code + 9999), with control_code 0 and message 4716.
            this._response.result_code = 19019999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 4716;//通信中にエラーがおきました。
        }
        /// <summary>
        /// Timeout code 19018999 (API_Code + 8999), message 7618.
        /// </summary>
        protected override void SetTimeOutError()   // サーバー反応なし
        {

            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 19018999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// Network-error code 19019998 (API_Code + 9998). It uses the same message 7618 as a
        /// timeout.
        /// </summary>
        protected override void SetNetworkError()   // ネットワークエラー
        {
            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 19019998.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// The result_code string goes through ApiCore.ResultCodeString and is cast to RESULT_CODE.
        /// Numbers outside the listed members still cast, to unnamed values.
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
            // Swaps in the deserialized reply as the new _response.
            this._response = Deserialize<Response>(byte_array);
        }

        //---------リクエストデータ---------
        public class Request : ApiCore.RequestCore
        {
            public string app_version;  //アプリバージョン
            public string res_version;      //リソースバージョン
            public string uuid;             //UUID
            /// <summary>
            /// First entry of the new password. second_pass is the confirmation copy that the
            /// server compares against it, reporting ERROR_PW_DISAGREEMENT on a mismatch.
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

                // All three checks finish before the first Add, so a null version or UUID throws
                // ArgumentNullException and no partly built map is returned.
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
                // The passwords are sent as they are, null included. This method applies no
                // length, match or character check.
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
            /// Unassigned, and so null, in responses built by the Set*Error methods.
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
            /// Handover code issued after the password is registered.
            /// </summary>
            public string code;           // 引き継ぎコード
        };
    }
}
