/*
 * Builds and interprets the login request and carries the large state snapshot returned with it.
 * The constructor sets the endpoint, fills app_version, res_version and uuid, the last from
 * UserInfoManger, and calls Initialize. There is no SetRequest or parameterized constructor. A
 * successful response's respace holds user, unit, item, card, party, popup, product and cash point
 * data as Nwo types. Result maps result_code to RESULT_CODE, Reflection sets server time only on
 * SUCCESS, and the error overrides build a Response with this class's codes.
 */
using brivovio;
using System.Collections.Generic;
using System;

namespace Caltenex.WebNetwork
{
	public class ApiUserLogin : ApiCore
	{
		private const int API_Code = 2020000;
		public Request request;
		public Response _response;

		public enum RESULT_CODE : int 
		{
			SUCCESS = 0,								//成功
			ERROR_VALIDATION = API_Code + 9001, 		//プロトコルエラー
			ERROR_APP_VERSION = API_Code + 9002, 		//クライアントバージョンエラー
			ERROR_RES_VERSION = API_Code + 9003, 		//クライアントバージョンエラー
			ERROR_AUTH = API_Code + 9004, 				//認証エラー
			ERROR_MAINTENANCE = API_Code + 9005, 		//メンテナンス中
			ERROR_MOVED_ACCOUNT = API_Code + 9006, 		//引きつぎ済み

			//通信
			ERROR_TIMEOUT = API_Code + 8999,	
			ERROR_NETWORK = API_Code + 9998,

			//想定外
			ERROR_UNKNOWN = API_Code + 9999, 			

			//各API
			ERROR_BIRTHDAY_NOT_SET = API_Code + 8,		//誕生日が未登録	
		}

        #region リクエスト
        
        [Serializable]
        public class Request : ApiCore.RequestCore
        {
			// 各API毎に変更
			public string app_version;
			public string res_version;
			public string uuid;

			public Request(){}

            public override Dictionary<string, object> getDictionary()
            {
				var retval = new Dictionary<string, object>();

				// 文字列はNULLチェック、他はデフォルト値
				// それぞれ[提供リソース/備考]列を参照して設定してください

				if (this.app_version == null)			throw new ArgumentNullException("app_version");
				if (this.res_version == null)			throw new ArgumentNullException("res_version");
				if (this.uuid == null)					throw new ArgumentNullException("uuid");
				retval.Add("app_version",app_version);
				retval.Add("res_version",res_version);
				retval.Add("uuid",uuid);

				return retval;
            }
        }
        #endregion

        #region レスポンス
        [Serializable]
        public new class Response : ApiCore.ResponseCore
        {
            /// <summary>
            /// Stays null in the Response built by SetUnknownError, SetTimeOutError and
            /// SetNetworkError, so check Result before reading respace.
            /// </summary>
            public Respace respace;
        }

        [Serializable]
        public class Respace
        {
			public NwoUserData						user_info;				//ユーザー情報
			public List<NwoUnitData>				unit_list;				//ユニット一覧
			/// <summary>
			/// ulong, the same type as NwoUnitData.id and NwoUserData.fav_unit.
			/// </summary>
			public ulong							fav_unit_id;			//おきにいりユニット
			/// <summary>
			/// Same element type, NwoVoiceData, that ApiVoiceList returns in voice_list.
			/// </summary>
			public List<NwoVoiceData>				fav_unit_voice_list;    //！おきにいりユニットの台詞リスト
			public uint								present_num;			//プレゼント通数
			public List< NwoItemData>				item_list;				//所持アイテム一覧
			public List<NwoParticipateStatusData> 	participate_status;  	//イベント参加状況
            public NwoCardInfo						card_info;           	//所持カード
			public List<NwoPartyData>				party_list;				//パーティリスト
			public List<NwoEventPopup>				event_popup;			//イベントポップアップ
			public List<NwoProductData>				product_list;			//商品リスト
			public uint								unread_story;			//現在読めるストーリー
			public uint								tutorial_progress;		
			public NwoCashpointData					cashpoint;
        }
        #endregion
        
		public ApiUserLogin ()
		{
			api_url		= GlobalData.url + "/api/user/login";   // <= API URL
			request	    = new ApiUserLogin.Request();

			request.app_version	= TBversion.GetAppVersion();				//アプリバージョン(クライアント側で決定)
			request.res_version	= GlobalData.res_version;					//リソースバージョン(クライアント側で決定)
			// Read once at construction; the string stored here does not follow later changes in
			// UserInfoManger.
			request.uuid	    = UserInfoManger.Instance.GetUUID(); //ユーザー情報から

			Initialize(request);
		}

		/// <summary>
		///サーバー時間と時間を合わせる
		/// </summary>
        protected override void Reflection()
        {
            // 登録が成功したらサーバー時間を設定
            if(Result == ApiUserLogin.RESULT_CODE.SUCCESS)
            {
                LocalTimeUtility.SetSeerverTime(_response.server_time);
            }
        }

		protected override void SetUnknownError()
		{
			_response = new ApiUserLogin.Response();
			_response.result_code = ((int)ApiUserLogin.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 4716;
					
		}
		protected override void SetTimeOutError()
		{
			_response = new ApiUserLogin.Response();
			_response.result_code = ((int)ApiUserLogin.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiUserLogin.Response();
			_response.result_code = ((int)ApiUserLogin.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;		// 制御コードは0
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get {
                return (ApiUserLogin.RESULT_CODE)(ResultCodeString(_response.result_code));
            }
		}

        protected override void SetResponse(byte[] byte_array)
        {
            _response	= Deserialize<Response>(byte_array);
        }
    }
}
