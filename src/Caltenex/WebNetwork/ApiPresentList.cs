/*
 * Wraps the present list endpoint, a parameterless request that returns a list of NwoPresentList
 * entries. The constructor builds the request from GlobalData, TBversion and UserInfoManger and
 * then calls Initialize. After the exchange, SetResponse or an error setter fills _response.
 * Result interprets its result_code, and Reflection records server_time on success.
 */
using UnityEngine;
using System;
using Caltenex.WebNetwork;
using brivovio;

namespace Caltenex.WebNetwork{
	public class ApiPresentList : ApiCore
	{
		/// <summary>
		/// This base has seven digits, so codes look like 5019001 (5010000 + 9001); ERROR_FAILD is
		/// 5010000 + 1 = 5010001.
		/// </summary>
		private const int API_Code = 5010000;

		///所有レスポンスコードをまとめたEnum
		// SUCCESS=0とそれ以外で成功と失敗を判定。
		// SUCCESS以外はエラーメッセージを表示させるようにする。
		// ApiMessageCodeにエラーコードを入れ、AllResponseMessageを確認
		public enum RESULT_CODE
		{
			/*共通エラー*/
			SUCCESS						=0,			//成功
			ERROR_VALIDATION			=5019001,	//バリデーションエラー
			ERROR_APP_VERSION			=5019002,	//アプリバージョン不一致
			ERROR_RES_VERSION			=5019003,	//リソースバージョン不一致
			ERROR_AUTH					=5019004,	//端末認証エラー
			ERROR_MAINTENANCE			=5019005,	//メンテナンス中
			ERROR_MOVED_ACCOUNT			=5019006,	//アカウント移行
			ERROR_TIMEOUT				=5018999,	//タイムアウトエラー
			ERROR_NETWORK				=5019998,	//ネットワークエラー
			/*固有エラー*/
			ERROR_FAILD				    =5010001,	//失敗しました
			/// <summary>
			/// The enum's declaration order has no effect here; each member's value is explicit, so
			/// placing ERROR_UNKNOWN after ERROR_FAILD changes nothing.
			/// </summary>
			ERROR_UNKNOWN				=5019999,	//不明なエラー
		}

		// リクエスト用の入れ物
		// public　で可視可
		// const 定数で不変
		// [SerializeField] させるとプロパティにシリアライズしたフィールドを表示される
		public ApiPresentList.Request request = null;
		[SerializeField] public ApiPresentList.Response _response;

		// コンストラクター
		// API URLをセットしてリクエストにAppVersionをセット
		public ApiPresentList(){

			api_url = (GlobalData.url + "/api/present/list");

			request = new ApiPresentList.Request();
			request.app_version = TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = UserInfoManger.Instance.GetUUID();
			Initialize(request);
		}

		// クラス固有な処理を記入
		protected override void Reflection()
		{
			// Only SUCCESS reaches SetSeerverTime; responses built by the error setters never
			// carry server_time.
			if(Result == ApiPresentList.RESULT_CODE.SUCCESS) {
				LocalTimeUtility.SetSeerverTime(_response.server_time);
			}
		}
		
		/* エラーレスポンス対策 */
		protected override void SetUnknownError() {
			_response = new ApiPresentList.Response();
			// Written as "5019999", the decimal text of the enum value, so Result handles it the
			// same way as a server code.
			_response.result_code = ((int)ApiPresentList.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError() {
			_response = new ApiPresentList.Response();
			_response.result_code = ((int)ApiPresentList.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		protected override void SetNetworkError() {
			_response = new ApiPresentList.Response();
			_response.result_code = ((int)ApiPresentList.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		// レスポンスのリザルトコード
		public ApiPresentList.RESULT_CODE Result {
			// Parses result_code and casts it to the enum; it requires _response to be non-null.
			get { return (ApiPresentList.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code); }
		}
		
		// レスポンスを受け取った時の処理
		protected override void SetResponse(byte [] byte_array)
		{
			// レスポンスをデシリアライズして取得
			_response = Deserialize<ApiPresentList.Response>(byte_array);
		}
		
		#region Request Response
		
		// リクエスト用の型 中身がなくてもRequestCoreを継承させておくと良い
		public class Request : ApiCore.RequestCore
		{
			public string app_version;
			public string res_version;
			public string uuid;

			public override System.Collections.Generic.Dictionary<string,object> getDictionary(){
				var dic = new System.Collections.Generic.Dictionary<string,object>();

				if (app_version == null) throw new System.ArgumentNullException("app_version");
				if (res_version == null) throw new System.ArgumentNullException("res_version");
				// Each null check throws before any entry is added; empty strings are not
				// rejected.
				if (uuid == null) throw new System.ArgumentNullException("uuid");

				dic.Add("app_version",app_version);
				dic.Add("res_version",res_version);
				dic.Add("uuid", uuid);				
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
		    /// Filled only by Deserialize; on local error responses respace itself stays null.
		    /// </summary>
		    public System.Collections.Generic.List<NwoPresentList> present_list;
		}
		
		#endregion Request Response

	}
}
