/*
 * Sends a handover code and password to the removal/removal endpoint so that the account is moved
 * to a new UUID. Unlike the other calls in this group, the constructor puts no UUID into the
 * request; the target UUID travels as new_uuid alongside the code and password. The caller sets
 * those three values through the three-argument constructor or through SetRequest. The ApiCore
 * base is given the request in the constructor. _response is filled from returned bytes or by one
 * of the Set*Error overrides. Result maps _response onto RESULT_CODE, and Reflection applies the
 * server time after a successful call.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Caltenex.WebNetwork
{
    /// <summary>
    /// 引き継ぎ：引き継がせる
    /// </summary>
    public class ApiRemovalRemoval : ApiCore
    {
        /// <summary>
        /// Base number for this endpoint's codes, for example 19050000 + 9999 = 19059999 for the
        /// unknown-error response built in SetUnknownError.
        /// </summary>
        private const int API_Code = 19050000;
        public Request request;
        /// <summary>
        /// Holds the parsed or locally built reply. Result and Reflection need it assigned first.
        /// </summary>
        public Response _response;
        // 結果コード
        public enum RESULT_CODE
        {
            SUCCESS                         = 0,           // 成功
            /// <summary>
            /// Shared failures are API_Code plus the ERROR_TYPE value, so they stay distinct from
            /// the same failures on other endpoints.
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
            ERROR_DISAGREEMENT              = 19050001,     // パスワードが一致しません
            /// <summary>
            /// Literal codes specific to this endpoint. They do not follow API_Code if it is
            /// changed.
            /// </summary>
            ERROR_REMOVAL                   = 19050002,     // 引き継ぎ失敗
        };
        //コンストラクタ ※１
        public ApiRemovalRemoval()
        {
            // The URL is fixed at construction from the current GlobalData.url.
            this.api_url = GlobalData.url + "/api/removal/removal";
            this.request = new Request();
            this.request.app_version = brivovio.TBversion.GetAppVersion();
            this.request.res_version = GlobalData.res_version;
            // Only app_version and res_version are set before Initialize. The handover values are
            // written onto the same request afterwards.
            this.Initialize(this.request);
        }
        /// <summary>
        /// Chains to the parameterless constructor, then records the new UUID, the code and the
        /// password.
        /// </summary>
        public ApiRemovalRemoval(string new_uuid, string code, string password ) : this()
        {
            this.request.new_uuid = new_uuid;
            this.request.code = code;
            this.request.password = password;
        }
        /// <summary>
        /// Replaces all three handover values at once and returns this for chaining.
        /// </summary>
        public ApiRemovalRemoval SetRequest(string new_uuid, string code, string password)
        {
            this.request.new_uuid = new_uuid;
            this.request.code = code;
            this.request.password = password;
            return this;
        }
        /// <summary>
        /// Updates LocalTimeUtility from server_time only on SUCCESS; any other result leaves the
        /// clock alone.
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
            // Code 19059999 (API_Code + 9999) with message 4716, used when the exchange completes
            // but fails on the server side.
            this._response.result_code = 19059999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 4716;//通信中にエラーがおきました。
        }
        /// <summary>
        /// No-reply case: code 19058999 (API_Code + 8999) with message 7618.
        /// </summary>
        protected override void SetTimeOutError()   // サーバー反応なし
        {

            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 19058999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// Connection failure: code 19059998 (API_Code + 9998). It shares message 7618 with the
        /// timeout case.
        /// </summary>
        protected override void SetNetworkError()   // ネットワークエラー
        {
            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 19059998.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// Converts result_code with ApiCore.ResultCodeString and casts the number to RESULT_CODE.
        /// A value with no named member, such as a code from another endpoint, compares unequal to
        /// SUCCESS.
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
            // Overwrites _response with the deserialized reply bytes.
            this._response = Deserialize<Response>(byte_array);
        }

        //---------リクエストデータ---------
        public class Request : ApiCore.RequestCore
        {
            public string app_version;  //アプリバージョン
            public string res_version;      //リソースバージョン
            /// <summary>
            /// UUID the account is to be moved to. Nothing in this class fills it automatically.
            /// </summary>
            public string new_uuid;     //引き継がせたいUUID
            public string password;     //パスワード
            public string code;         //引き継ぎコード

            //RequestCore interface -------------------
            public Request() : base()
            {
            }
            // ----------------------------
            public override Dictionary<string, object> getDictionary()
            {
                Dictionary<string, object> maps = new Dictionary<string, object>();

                // Only the two version fields are required here. new_uuid, password and code are
                // added even when null, and a failed handover comes back from the server as
                // ERROR_REMOVAL or ERROR_DISAGREEMENT.
                if (app_version == null)
                {
                    throw new System.ArgumentNullException("app_version");
                }
                if (res_version == null)
                {
                    throw new System.ArgumentNullException("res_version");
                }

                // Entries are added only after both checks pass, so an exception never leaves a
                // partly filled map in use.
                maps.Add("app_version", app_version);
                maps.Add("res_version", res_version);
                maps.Add("new_uuid", new_uuid);
                maps.Add("password", password);
                maps.Add("code", code);
                return maps;
            }
        };

        //---------レスポンスデータ---------
        [Serializable]
        public class Response : ApiCore.ResponseCore
        {
            /// <summary>
            /// Null in locally built error responses, because those set only the result fields.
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
            /// UUID the data was moved to, returned on success.
            /// </summary>
            public string uuid;           // 移行先UUID
        };
    }
}
