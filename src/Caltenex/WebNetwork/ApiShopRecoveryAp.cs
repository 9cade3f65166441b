/*
 * Requests an AP recovery from the shop/recovery_ap endpoint. The constructor places the app
 * version, the resource version and the user's UUID into a Request and passes it to
 * ApiCore.Initialize. SetRequest then supplies the recovery target (cost_type) and the item used
 * (item_lid). Those two ints are not validated, so an instance used without SetRequest sends 0 for
 * both. _response is filled either by deserializing the reply or by a Set*Error method. Result
 * reads the stored code, and on SUCCESS Reflection syncs the server time and the Respace carries
 * the refreshed user, item and point data.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Caltenex.WebNetwork
{
    /// <summary>
    /// AP回復
    /// </summary>
    public class ApiShopRecoveryAp : ApiCore
    {
        /// <summary>
        /// Base for this endpoint's codes; the locally built timeout code is 15030000 + 8999 =
        /// 15038999.
        /// </summary>
        private const int API_Code = 15030000;
        public Request request;
        /// <summary>
        /// Parsed reply or locally built error, read by Result and Reflection.
        /// </summary>
        public Response _response;
        // 結果コード
        public enum RESULT_CODE
        {
            SUCCESS                         = 0,           // 成功
            /// <summary>
            /// Shared members are API_Code plus the ERROR_TYPE value, so each endpoint has its own
            /// number for the same failure.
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
            ERROR_NOT_NEED_RECOVERY         = 15030001,     // AP回復不要
        };
        //コンストラクタ ※１
        public ApiShopRecoveryAp()
        {
            // The URL is fixed when the object is created, from the current GlobalData.url.
            this.api_url = GlobalData.url + "/api/shop/recovery_ap";
            this.request = new Request();
            this.request.app_version = brivovio.TBversion.GetAppVersion();
            this.request.res_version = GlobalData.res_version;
            this.request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();
            // Initialize sees cost_type and item_lid at 0. SetRequest fills them afterwards on the
            // same Request object.
            this.Initialize(this.request);
        }
        /// <summary>
        /// Sets the recovery target and the item, then returns this.
        /// </summary>
        public ApiShopRecoveryAp SetRequest(int cost_type, int item_lid )
        {
            this.request.cost_type = cost_type;
            this.request.item_lid = item_lid;
            return this;
        }
        /// <summary>
        /// Only a SUCCESS result updates LocalTimeUtility with server_time.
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
            // Unknown-error code 15039999 (API_Code + 9999), message 4716.
            this._response.result_code = 15039999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 4716;//通信中にエラーがおきました。
        }
        /// <summary>
        /// Timeout code 15038999 (API_Code + 8999), message 7618.
        /// </summary>
        protected override void SetTimeOutError()   // サーバー反応なし
        {

            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 15038999.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// Network-error code 15039998 (API_Code + 9998). It shares message 7618 with a timeout.
        /// </summary>
        protected override void SetNetworkError()   // ネットワークエラー
        {
            //返ってきた値を自作エラー値に差し替え
            this._response = new Response();
            this._response.result_code = 15039998.ToString();
            this._response.control_code = 0;
            this._response.message_id = 7618;//接続に失敗しました。ネットワーク設定をご確認ください。
        }
        /// <summary>
        /// The result_code string passes through ApiCore.ResultCodeString and is cast to
        /// RESULT_CODE. Numbers outside the listed members give unnamed values.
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
            // Replaces _response with the deserialized bytes.
            this._response = Deserialize<Response>(byte_array);
        }
        //---------リクエストデータ---------
        [Serializable]
        public class Request : ApiCore.RequestCore
        {
            public string app_version;  //アプリバージョン
            public string res_version;      //リソースバージョン
            public string uuid;             //UUID
            /// <summary>
            /// Recovery target. It is sent without any check, so it stays 0 unless SetRequest runs.
            /// </summary>
            public int cost_type;         //回復対象
            public int item_lid;            //アイテムLID

            //RequestCore interface -------------------
            public Request() : base()
            {
            }
            // ----------------------------
            public override Dictionary<string, object> getDictionary()
            {
                Dictionary<string, object> maps = new Dictionary<string, object>();

                if (app_version == null)
                {
                    throw new System.ArgumentNullException("app_version");
                }
                if (res_version == null)
                {
                    throw new System.ArgumentNullException("res_version");
                }
                // Only the three string fields are checked, and the checks finish before the first
                // Add, so a null one throws ArgumentNullException with no partial map.
                if (uuid == null)
                {
                    throw new System.ArgumentNullException("uuid");
                }
                maps.Add("app_version", app_version);
                maps.Add("res_version", res_version);
                maps.Add("uuid", uuid);
                // cost_type and item_lid are boxed ints and go into the map even when they are 0.
                maps.Add("cost_type", cost_type);
                maps.Add("item_lid", item_lid);
                return maps;
            }
        };

        //---------レスポンスデータ---------
        [Serializable]
        public class Response : ApiCore.ResponseCore
        {
            /// <summary>
            /// Null when _response was built locally by a Set*Error method.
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
            public NwoUserData user_info;      // ユーザー情報
            public List<NwoItemData> item_list;    // アイテムリスト
            /// <summary>
            /// Paid-point balance after the recovery.
            /// </summary>
            public NwoCashpointData cashpoint;  // 課金ポイント
        };
    }
}
