/*
 * Wraps the removal check endpoint, which sends a code and a password and receives an
 * NwoRemovalData in check_data. The parameterless constructor fills the shared version and uuid
 * fields and calls Initialize. The two-string constructor or SetRequest then supplies code and
 * password. getDictionary validates only the shared fields before adding all five entries.
 * ERROR_DATA_NOT_FOUND is the endpoint's one specific failure; Reflection records server_time only
 * on success.
 */
using UnityEngine;
using System;
using Caltenex.WebNetwork;
using brivovio;

namespace Caltenex.WebNetwork{
	public class ApiRemovalCheck : ApiCore
	{
		/// <summary>
		/// Base for the codes below: ERROR_DATA_NOT_FOUND = 19040000 + 1 = 19040001, ERROR_TIMEOUT
		/// = 19040000 + 8999 = 19048999.
		/// </summary>
		private const int API_Code = 19040000;

		///所有レスポンスコードをまとめたEnum
		// SUCCESS=0とそれ以外で成功と失敗を判定。
		// SUCCESS以外はエラーメッセージを表示させるようにする。
		// ApiMessageCodeにエラーコードを入れ、AllResponseMessageを確認
		public enum RESULT_CODE
		{
			/*共通エラー*/
			SUCCESS								=0,			//成功
			ERROR_VALIDATION					=19049001,	//バリデーションエラー
			ERROR_APP_VERSION					=19049002,	//アプリバージョン不一致
			ERROR_RES_VERSION					=19049003,	//リソースバージョン不一致
			ERROR_AUTH							=19049004,	//端末認証エラー
			ERROR_MAINTENANCE					=19049005,	//メンテナンス中
			ERROR_MOVED_ACCOUNT					=19049006,	//アカウント移行
			ERROR_TIMEOUT						=19048999,	//タイムアウトエラー
			ERROR_NETWORK						=19049998,	//ネットワークエラー
			ERROR_UNKNOWN						=19049999,	//不明なエラー
			/*固有エラー*/
			ERROR_DATA_NOT_FOUND				=19040001,	//該当するデータが発見できません
		}

		// リクエスト用の入れ物
		// public　で可視可
		// const 定数で不変
		// [SerializeField] させるとプロパティにシリアライズしたフィールドを表示される
		public ApiRemovalCheck.Request request = null;
		[SerializeField] public ApiRemovalCheck.Response _response;

		// コンストラクター
		// API URLをセットしてリクエストにAppVersionをセット
		public ApiRemovalCheck(){

			api_url = (GlobalData.url + "/api/removal/check");

			request = new ApiRemovalCheck.Request();
			request.app_version = TBversion.GetAppVersion();
			request.res_version = GlobalData.res_version;
			request.uuid = UserInfoManger.Instance.GetUUID();
			Initialize(request);
		}

		/// <summary>
		/// The parameter order is code first, then password, the same as in SetRequest.
		/// </summary>
		public ApiRemovalCheck(string code, string password) : this()
		{
			request.code = code;
			request.password = password;
		}

		/// <summary>
		/// Returns this so it can follow construction inline; both values are overwritten on each
		/// call.
		/// </summary>
		public ApiRemovalCheck SetRequest(string code, string password)
		{
			request.code = code;
			request.password = password;
			return this;
		}

		// クラス固有な処理を記入
		protected override void Reflection()
		{
			// Successful checks are the only case that forwards server_time.
			if(Result == ApiRemovalCheck.RESULT_CODE.SUCCESS) {
				LocalTimeUtility.SetSeerverTime(_response.server_time);
			}
		}
		
		/* エラーレスポンス対策 */
		protected override void SetUnknownError() {
			_response = new ApiRemovalCheck.Response();
			// The enum value is kept as text ("19049999") to match the string result_code that
			// Result parses.
			_response.result_code = ((int)ApiRemovalCheck.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError() {
			_response = new ApiRemovalCheck.Response();
			_response.result_code = ((int)ApiRemovalCheck.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		protected override void SetNetworkError() {
			_response = new ApiRemovalCheck.Response();
			_response.result_code = ((int)ApiRemovalCheck.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}
		
		// レスポンスのリザルトコード
		public ApiRemovalCheck.RESULT_CODE Result {
			// Requires _response to be set first, either by SetResponse or by an error setter.
			get { return (ApiRemovalCheck.RESULT_CODE) ApiCore.ResultCodeString(_response.result_code); }
		}
		
		// レスポンスを受け取った時の処理
		protected override void SetResponse(byte [] byte_array)
		{
			// レスポンスをデシリアライズして取得
			_response = Deserialize<ApiRemovalCheck.Response>(byte_array);
		}
		
		#region Request Response
		
		// リクエスト用の型 中身がなくてもRequestCoreを継承させておくと良い
		public class Request : ApiCore.RequestCore
		{
			public string app_version;
			public string res_version;
			public string uuid;
		    public string password;
		    public string code;

			public override System.Collections.Generic.Dictionary<string,object> getDictionary(){
				var dic = new System.Collections.Generic.Dictionary<string,object>();

				if (app_version == null) throw new System.ArgumentNullException("app_version");
				if (res_version == null) throw new System.ArgumentNullException("res_version");
				if (uuid == null) throw new System.ArgumentNullException("uuid");

				dic.Add("app_version",app_version);
				dic.Add("res_version",res_version);
				dic.Add("uuid", uuid);				
				// password and code are not null-checked, so unset values are sent as null
				// entries.
				dic.Add("password",password);
				dic.Add("code",code);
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
		    /// Set only on a deserialized response; check Result before reading it, since error
		    /// responses leave respace null.
		    /// </summary>
		    public NwoRemovalData check_data;
		}
		
		#endregion Request Response

	}
}
