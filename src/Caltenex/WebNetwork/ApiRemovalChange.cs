/*
 * Wraps the removal change endpoint, which sends first_pass and second_pass together with the
 * shared version and uuid fields. The parameterless constructor fills the shared fields and calls
 * Initialize. Both pass values then come from the two-string constructor or SetRequest. The client
 * runs no length or character checks; problems come back as the 1903000x result codes read through
 * Result. The success payload is an empty Respace, so callers act on Result alone.
 */
using UnityEngine;
using System;
using Caltenex.WebNetwork;
using brivovio;

namespace Caltenex.WebNetwork{
	public class ApiRemovalChange : ApiCore
	{
		/// <summary>
		/// Base for the codes below: 19030000 + 2 = 19030002 for ERROR_PW_LENGTH, 19030000 + 9006 =
		/// 19039006 for ERROR_MOVED_ACCOUNT.
		/// </summary>
		private const int API_Code = 19030000;

		///所有レスポンスコードをまとめたEnum
		// SUCCESS=0とそれ以外で成功と失敗を判定。
		// SUCCESS以外はエラーメッセージを表示させるようにする。
		// ApiMessageCodeにエラーコードを入れ、AllResponseMessageを確認
		public enum RESULT_CODE
		{
			/*共通エラー*/
			SUCCESS							=0,			//成功
			ERROR_VALIDATION				=19039001,	//バリデーションエラー
			ERROR_APP_VERSION				=19039002,	//アプリバージョン不一致
			ERROR_RES_VERSION				=19039003,	//リソースバージョン不一致
			ERROR_AUTH						=19039004,	//端末認証エラー
			ERROR_MAINTENANCE				=19039005,	//メンテナンス中
			ERROR_MOVED_ACCOUNT				=19039006,	//アカウント移行
			ERROR_TIMEOUT					=19038999,	//タイムアウトエラー
			ERROR_NETWORK					=19039998,	//ネットワークエラー
			ERROR_UNKNOWN					=19039999,	//不明なエラー
			/*固有エラー*/
			ERROR_PW_DISAGREEMENT			=19030001,	//パスワードが一致しない
			ERROR_PW_LENGTH					=19030002,	//パスワードの文字数が不正なとき
			ERROR_PW_REGISTRATION			=19030003,	//パスワードはすでに登録されているパスワードと一致する時。
			ERROR_PW_NOT_INC_AB_NUM			=19030004,	//半角英数字の大文字か小文字を最低1文字ずつ含まない時
		}

		// リクエスト用の入れ物
		// public　で可視可
		// const 定数で不変
		// [SerializeField] させるとプロパティにシリアライズしたフィールドを表示される
		public ApiRemovalChange.Request request = null;
		[SerializeField] public ApiRemovalChange.Response _response;


		// コンストラクター
		// API URLをセットしてリクエストにAppVersionをセット
		public ApiRemovalChange(){

			api_url = (GlobalData.url + "/api/removal/change");

			request = new ApiRemovalChange.Request();
			request.app_version = TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = UserInfoManger.Instance.GetUUID();
			Initialize(request);
		}

		/// <summary>
		/// Chains to this(), so both values are assigned after Initialize, onto the request
		/// instance held in the field.
		/// </summary>
		public ApiRemovalChange(string first_pass, string second_pass) : this()
		{
			request.first_pass = first_pass;
			request.second_pass = second_pass;
		}

		/// <summary>
		/// Sets both values in one call and returns this; a second call replaces both.
		/// </summary>
		public ApiRemovalChange SetRequest(string first_pass, string second_pass)
		{
			request.first_pass = first_pass;
			request.second_pass = second_pass;
			return this;
		}

		// クラス固有な処理を記入
		protected override void Reflection()
		{
			// SUCCESS is the only code that updates the server time; the password error codes
			// leave it alone.
			if(Result == ApiRemovalChange.RESULT_CODE.SUCCESS) {
				LocalTimeUtility.SetSeerverTime(_response.server_time);
			}
		}
		
		/* エラーレスポンス対策 */
		protected override void SetUnknownError() {
			_response = new ApiRemovalChange.Response();
			// Stored as the text "19039999" so that Result can parse it like a code from the
			// server.
			_response.result_code = ((int)ApiRemovalChange.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError() {
			_response = new ApiRemovalChange.Response();
			_response.result_code = ((int)ApiRemovalChange.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		protected override void SetNetworkError() {
			_response = new ApiRemovalChange.Response();
			_response.result_code = ((int)ApiRemovalChange.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		// レスポンスのリザルトコード
		public ApiRemovalChange.RESULT_CODE Result {
			// Parses and casts result_code; it needs _response to be set first.
			get { return (ApiRemovalChange.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code); }
		}
		
		// レスポンスを受け取った時の処理
		protected override void SetResponse(byte [] byte_array)
		{
			// レスポンスをデシリアライズして取得
			_response = Deserialize<ApiRemovalChange.Response>(byte_array);
		}
		
		#region Request Response
		
		// リクエスト用の型 中身がなくてもRequestCoreを継承させておくと良い
		public class Request : ApiCore.RequestCore
		{
			public string app_version;
			public string res_version;
			public string uuid;
			public string first_pass;
			public string second_pass;

			public override System.Collections.Generic.Dictionary<string,object> getDictionary(){
				var dic = new System.Collections.Generic.Dictionary<string,object>();

				if (app_version == null) throw new System.ArgumentNullException("app_version");
				if (res_version == null) throw new System.ArgumentNullException("res_version");
				// Only the three shared fields are checked; first_pass and second_pass are added
				// below even when null.
				if (uuid == null) throw new System.ArgumentNullException("uuid");

				dic.Add("app_version",app_version);
				dic.Add("res_version",res_version);
				dic.Add("uuid", uuid);				
				dic.Add("first_pass", first_pass);
				dic.Add("second_pass", second_pass);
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
		    /// Declares no fields, so a successful response carries nothing beyond the ResponseCore
		    /// fields.
		    /// </summary>
		    public Respace() {}
		}
		
		#endregion Request Response

	}
}
