/*
 * Wraps the present receipt endpoint, which sends a present_ids string and gets back the updated
 * lists, currency and cards. Construction fills the shared fields and calls Initialize.
 * present_ids follows through the string constructor or the chainable SetRequest. getDictionary
 * checks only the three shared fields, so present_ids goes out as whatever value it holds. The
 * response is read through Result and Reflection like the other endpoints.
 */
using UnityEngine;
using System;
using Caltenex.WebNetwork;
using brivovio;

namespace Caltenex.WebNetwork{
	public class ApiPresentReceipt : ApiCore
	{
		/// <summary>
		/// Base for the codes below: ERROR_FAILD = 5020000 + 1 = 5020001, ERROR_NETWORK = 5020000 +
		/// 9998 = 5029998.
		/// </summary>
		private const int API_Code = 5020000;

		///所有レスポンスコードをまとめたEnum
		// SUCCESS=0とそれ以外で成功と失敗を判定。
		// SUCCESS以外はエラーメッセージを表示させるようにする。
		// ApiMessageCodeにエラーコードを入れ、AllResponseMessageを確認
		public enum RESULT_CODE
		{
			/*共通エラー*/
			SUCCESS						=0,			//成功
			ERROR_VALIDATION			=5029001,	//バリデーションエラー
			ERROR_APP_VERSION			=5029002,	//アプリバージョン不一致
			ERROR_RES_VERSION			=5029003,	//リソースバージョン不一致
			ERROR_AUTH					=5029004,	//端末認証エラー
			ERROR_MAINTENANCE			=5029005,	//メンテナンス中
			ERROR_MOVED_ACCOUNT			=5029006,	//アカウント移行
			ERROR_TIMEOUT				=5028999,	//タイムアウトエラー
			ERROR_NETWORK				=5029998,	//ネットワークエラー
			/*固有エラー*/
			ERROR_FAILD				    =5020001,	//失敗しました
			ERROR_UNKNOWN				=5029999,	//不明なエラー
		}

		// リクエスト用の入れ物
		// public　で可視可
		// const 定数で不変
		// [SerializeField] させるとプロパティにシリアライズしたフィールドを表示される
		public ApiPresentReceipt.Request request = null;
		[SerializeField] public ApiPresentReceipt.Response _response;

		// コンストラクター
		// API URLをセットしてリクエストにAppVersionをセット
		public ApiPresentReceipt(){

			api_url = (GlobalData.url + "/api/present/receipt");

			request = new ApiPresentReceipt.Request();
			request.app_version = TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = UserInfoManger.Instance.GetUUID();
			Initialize(request);
		}

		/// <summary>
		/// The parameterless constructor runs first; present_ids is then written onto the request
		/// object it created.
		/// </summary>
		public ApiPresentReceipt(string present_ids) : this()
		{
			request.present_ids = present_ids;
		}

		/// <summary>
		/// Returns this for chaining; calling it again replaces the earlier present_ids value.
		/// </summary>
		public ApiPresentReceipt SetRequest(string present_ids)
		{
			request.present_ids = present_ids;
			return this;
		}

		// クラス固有な処理を記入
		protected override void Reflection()
		{
			// A successful receipt result is the only case that forwards server_time.
			if(Result == ApiPresentReceipt.RESULT_CODE.SUCCESS) {
				LocalTimeUtility.SetSeerverTime(_response.server_time);
			}
		}
		
		/* エラーレスポンス対策 */
		protected override void SetUnknownError() {
			_response = new ApiPresentReceipt.Response();
			// Stores "5029999", which ResultCodeString turns back into ERROR_UNKNOWN when Result
			// is read.
			_response.result_code = ((int)ApiPresentReceipt.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError() {
			_response = new ApiPresentReceipt.Response();
			_response.result_code = ((int)ApiPresentReceipt.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			// Same message_id as the network setter; the unknown-error setter uses a different
			// one.
			_response.message_id = 7618;
		}
		
		protected override void SetNetworkError() {
			_response = new ApiPresentReceipt.Response();
			_response.result_code = ((int)ApiPresentReceipt.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		// レスポンスのリザルトコード
		public ApiPresentReceipt.RESULT_CODE Result {
			get { return (ApiPresentReceipt.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code); }
		}
		
		// レスポンスを受け取った時の処理
		protected override void SetResponse(byte [] byte_array)
		{
			// レスポンスをデシリアライズして取得
			_response = Deserialize<ApiPresentReceipt.Response>(byte_array);
		}
		
		#region Request Response
		
		// リクエスト用の型 中身がなくてもRequestCoreを継承させておくと良い
		public class Request : ApiCore.RequestCore
		{
			public string app_version;
			public string res_version;
			public string uuid;
			public string present_ids;

			public override System.Collections.Generic.Dictionary<string,object> getDictionary(){
				var dic = new System.Collections.Generic.Dictionary<string,object>();

				if (app_version == null) throw new System.ArgumentNullException("app_version");
				if (res_version == null) throw new System.ArgumentNullException("res_version");
				if (uuid == null) throw new System.ArgumentNullException("uuid");

				dic.Add("app_version",app_version);
				dic.Add("res_version",res_version);
				dic.Add("uuid", uuid);				
				// No null check applies to present_ids, so a value that was never set is added to
				// the dictionary as null.
				dic.Add("present_ids", present_ids);
				return dic;
			}
		}
		
		// レスポンス用の型
		// ResponseCoreを継承して使用。
		// NWORLD.IF.json.jsonに型を作成するのがおすすめ
		[Serializable]
		public class Response : ApiCore.ResponseCore
		{
			public Respace respace;
		}
		
		[Serializable]
		public class Respace {
		    /// <summary>
		    /// All of these fields come only from Deserialize; a locally built error response has
		    /// no respace, so callers must check Result first.
		    /// </summary>
		    public System.Collections.Generic.List<NwoReceiptedData> receipted_list;
		    public System.Collections.Generic.List<NwoPresentList> present_list;
		    public System.Collections.Generic.List<NwoItemData> item_list;
		    public NwoCashpointData cashpoint;
		    /// <summary>
		    /// An array of uint, unlike the List fields beside it.
		    /// </summary>
		    public uint [] new_card_ids;
		    public System.Collections.Generic.List<NwoCardData> card_list;
		}
		
		#endregion Request Response

	}
}
