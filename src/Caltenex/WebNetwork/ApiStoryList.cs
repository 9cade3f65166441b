/*
 * Fetches the user's story data from the story/list endpoint. The constructor builds a Request
 * from the app version, the resource version and the UserInfoManger UUID and passes it to
 * ApiCore.Initialize; no other input exists. _response is filled either by deserializing the reply
 * in SetResponse or by a Set*Error method that builds an error locally. Result interprets the
 * stored code, Reflection syncs the server time on SUCCESS, and a successful reply carries the
 * story list in its Respace.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Caltenex.WebNetwork
{
    /// <summary>
    /// エピソードリスト
    /// </summary>
    public class ApiStoryList : ApiCore
    {
        /// <summary>
        /// Base of this endpoint's numbers. For example, the network-error code is 11010000 + 9998
        /// = 11019998.
        /// </summary>
        private const int API_Code = 11010000;
        public Request request;
        /// <summary>
        /// Parsed or locally built reply. Result and Reflection read it, so it must be assigned
        /// first.
        /// </summary>
        public Response _response;
        // 結果コード
        public enum RESULT_CODE
        {
            SUCCESS                         = 0,           // 成功
            /// <summary>
            /// Shared members are API_Code offset by the ERROR_TYPE value, keeping them distinct
            /// per endpoint.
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
            ERROR_STORY_LIST_NOT_FOUND      = 11010001,     // ストーリーリストが見つかりません
        };
        //コンストラクタ ※１
        public ApiStoryList()
        {
            // The URL is fixed at construction from GlobalData.url.
            this.api_url = GlobalData.url + "/api/story/list";
            this.request = new Request();
            this.request.app_version = brivovio.TBversion.GetAppVersion();
            this.request.res_version = GlobalData.res_version;
            // The UUID comes from the UserInfoManger singleton. A null here makes the request
            // unusable because getDictionary throws.
            this.request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
            // The request is complete when it is passed to Initialize.
            this.Initialize(this.request);
        }
        /// <summary>
        /// LocalTimeUtility is updated from server_time only when the call succeeded.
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
            // Unknown-error code 11019999 (API_Code + 9999), message 4716.
            this._response.result_code = 11019999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 4716;//通信中にエラーがおきました。
        }
        /// <summary>
        /// Timeout code 11018999 (API_Code + 8999), message 7618.
        /// </summary>
        protected override void SetTimeOutError()   // サーバー反応なし
        {

            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 11018999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// Network-error code 11019998 (API_Code + 9998). It shares message 7618 with a timeout.
        /// </summary>
        protected override void SetNetworkError()   // ネットワークエラー
        {
            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 11019998.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// The result_code string is turned into a number by ApiCore.ResultCodeString and cast to
        /// RESULT_CODE. A number with no member yields an unnamed value.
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
            // Overwrites _response with the deserialized reply.
            this._response = Deserialize<Response>(byte_array);
        }

        //---------リクエストデータ---------
        [Serializable]
        public class Request : ApiCore.RequestCore
        {
            public string app_version;  //アプリバージョン
            public string res_version;      //リソースバージョン
            public string uuid;             //UUID

            //RequestCore interface -------------------
            public Request() : base()
            {
            }
            // ----------------------------
            public override Dictionary<string, object> getDictionary()
            {
                Dictionary<string, object> maps = new Dictionary<string, object>();

                // No entry is added until all three string fields pass, so a null field throws
                // ArgumentNullException with its name and no partial map escapes.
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
                return maps;
            }
        };

        //---------レスポンスデータ---------
        [Serializable]
        public class Response : ApiCore.ResponseCore
        {
            /// <summary>
            /// Null in responses built by the Set*Error methods.
            /// </summary>
            public Respace respace;           // 返却値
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
            /// Story entries returned on success.
            /// </summary>
            public List<NwoStoryData> story_list;    // ストーリーデータリスト
        };
    }
}
