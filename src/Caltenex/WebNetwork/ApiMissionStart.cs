/*
 * Builds the mission-start request for the server path /api/mission/start and maps the reply into
 * typed data. The layout matches the mission-end API. The constructor sets the shared version and
 * uuid fields and calls Initialize, and the overload or SetRequest then add party, mission type,
 * mission id and difficulty. getDictionary validates and serializes those fields. The reply's
 * respace gives the result_id that the end call later needs, alongside updated user and item data.
 * As with the end call, Reflection updates the server-time offset only on success.
 */
using System.Collections.Generic;

using brivovio;

namespace Caltenex.WebNetwork
{

  public class ApiMissionStart : ApiCore
  {

    /// <summary>
    /// Base for this API's codes: ERROR_VALIDATION here is 9020000 + 9001 = 9029001, separate from
    /// the end API's 9039001.
    /// </summary>
    const int API_Code = 9020000;

    // リクエスト
    public Request request;

    // レスポンス
    public Response _response;

    public enum RESULT_CODE : int
    {
      SUCCESS = 0,
      ERROR_VALIDATION    = API_Code + 9001, //入力値検査エラー
      ERROR_APP_VERSION   = API_Code + 9002, //アプリバージョン不整合
      ERROR_RES_VERSION   = API_Code + 9003, //リソースバージョン不整合
      ERROR_AUTH          = API_Code + 9004, //認証エラー
      ERROR_MAINTENANCE   = API_Code + 9005, //メンテナンス中
      ERROR_MOVED_ACCOUNT = API_Code + 9006, //別端末からの引き受け
      ERROR_TIMEOUT       = API_Code + 8999,
      ERROR_NETWORK       = API_Code + 9998,
      ERROR_UNKNOWN       = API_Code + 9999,
      /// <summary>
      /// Unlike the shared failures it uses a small offset, giving 9020001, and exists only for
      /// this API.
      /// </summary>
      ERROR_AP_LACK       = API_Code + 1, //ミッション実行コストが足りない場合レスポンス 
    }
    public ApiMissionStart()
    {
      api_url = GlobalData.url + "/api/mission/start";

      request = new Request();
      request.app_version = TBversion.GetAppVersion();
      request.res_version = GlobalData.res_version;
      request.uuid        = UserInfoManger.Instance.GetUUID();

      Initialize(request);
    }
    /// <summary>
    /// Runs the parameterless constructor first, so common fields and Initialize come before the
    /// mission fields.
    /// </summary>
    public ApiMissionStart(int party_id, int mission_type, ulong mission_id, int difficulty) : this()
    {
      request.party_id = party_id;
      request.mission_type = mission_type;
      request.mission_id = mission_id;
      request.difficulty = difficulty;
    }
    /// <summary>
    /// Overwrites all four mission fields and returns this for chaining.
    /// </summary>
    public ApiMissionStart SetRequest(int party_id, int mission_type, ulong mission_id, int difficulty)
    {
      request.party_id = party_id;
      request.mission_type = mission_type;
      request.mission_id = mission_id;
      request.difficulty = difficulty;
      return this;
    }
    //=================================================
    protected override void Reflection() 
    {
      if(Result == RESULT_CODE.SUCCESS)
      {
        long now_u_time = LocalTimeUtility.GetNowUnixTimeStamp();
        // Same calculation as the end call, for example server 2000 and local 1995 store 5.
        LocalTimeUtility.ServerUnixTimeOffset = (long)_response.server_time - now_u_time;
      }
    }
    protected override void SetUnknownError()
    {
      _response = new Response();

      _response.result_code = ((int)RESULT_CODE.ERROR_UNKNOWN).ToString();
      _response.control_code = 0;
      // The unknown-error message id differs from the one shared by timeout and network failures.
      _response.message_id = 4716;
    }
    protected override void SetTimeOutError()
    {
      _response = new Response();

      _response.result_code = ((int)RESULT_CODE.ERROR_TIMEOUT).ToString();
      _response.control_code = 0;
      _response.message_id = 3687;
    }
    protected override void SetNetworkError()
    {
      _response = new Response();

      _response.result_code = ((int)RESULT_CODE.ERROR_NETWORK).ToString();
      _response.control_code = 0;
      _response.message_id = 3687;
    }
    public RESULT_CODE Result
    {
      get
      {
        // Needs _response to be set, either by a reply or by an error setter.
        return (RESULT_CODE)ResultCodeString( _response.result_code);
      }
    }
    protected override void SetResponse(byte[] byte_array)
    {
      _response = Deserialize<Response>(byte_array);
    }
    //リクエスト用クラス定義用
    //=================================================
    public class Request : RequestCore
    {

      public string app_version;   //バージョン情報    入力値チェックで設定必要
      public string res_version;   //リソースバージョン情報    入力値チェックで設定必要
      public string uuid;          //端末からのリクエストの場合は必須！ uuid
      
      /// <summary>
      /// A default of -1 makes an unset field fail its range check in getDictionary, because valid
      /// values start at 0.
      /// </summary>
      public int party_id = -1; //!< 必須！ 勇者パーティ番号
      public int mission_type = -1; //!< 必須！ ミッションタイプ
      /// <summary>
      /// No default, so if left unset it stays 0 and is rejected.
      /// </summary>
      public ulong mission_id;            //必須！ ミッションID
      public int difficulty = -1;   //!< 必須！ ミッション 難易度(Easy/Normal/Hard)

      //---------------------------
      public Request() 
      {
      }

      #region "メソッド"

      // リクエストをJsonで送信するためDictionaryに変換し、returnします
      public override Dictionary<string, object> getDictionary()
      {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        // 必須チェック
        if (app_version  == null)                  throw new System.ArgumentNullException("app_version");
        if (res_version  == null)                  throw new System.ArgumentNullException("res_version");
        if (uuid == null)                     throw new System.ArgumentNullException("uuid");
        // All checks run before the dictionary is filled, so one bad field throws and no payload
        // is built.
        if (party_id < 0)                     throw new System.ArgumentOutOfRangeException("party_id");
        if (mission_type < 0)                 throw new System.ArgumentOutOfRangeException("mission_type");
        // On an unsigned value this only catches 0.
        if (mission_id <= 0)                  throw new System.ArgumentOutOfRangeException("mission_id");
        if (difficulty < 0)                   throw new System.ArgumentOutOfRangeException("difficulty");

        // データ登録
        dic.Add("app_version", app_version);
        dic.Add("res_version", res_version);
        dic.Add("uuid", uuid);
        dic.Add("party_id", party_id);
        dic.Add("mission_type", mission_type);
        dic.Add("mission_id", mission_id);
        // mission_id goes in as a ulong and the other numbers as int, so the payload keeps their
        // types.
        dic.Add("difficulty", difficulty);
        return dic;
      }
      #endregion
    }
    //レスポンス用クラス定義用
    //=================================================
    [System.Serializable]
    public class Response : ResponseCore
    {
      public Respace respace;

      //---------------------------
      public Response() 
      {
      }
    }
    //レスポンスのrespaceクラス定義用
    //=================================================
    [System.Serializable]
    public class Respace
    {
      /// <summary>
      /// This id is what the end API's result_id check requires to be nonzero.
      /// </summary>
      public ulong result_id;          // ミッションリザルト ユニークID
      public int word_id;              // ミッション例文ID
      public int add_time;             // ミッション難易度に依存した基底加算タイム

      public NwoUserData user_info;       //ユーザ基本情報
      public List<NwoItemData> item_list; //保有アイテム情報

      public Respace() 
      {
      }
    }
  }
}
