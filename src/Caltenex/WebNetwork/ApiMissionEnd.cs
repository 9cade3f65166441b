/*
 * Builds the mission-end request for the server path /api/mission/end and turns the reply into
 * typed data. The constructor fills the shared version and uuid fields and hands the request to
 * Initialize, and the overload or SetRequest then add the result id, score and play log.
 * getDictionary checks every field before turning it into the payload. SetResponse or one of the
 * three error setters fills _response, which Result reads, and on success Reflection records the
 * gap between server time and the local clock.
 */
using System.Collections.Generic;

using brivovio;

namespace Caltenex.WebNetwork
{

  public class ApiMissionEnd : ApiCore
  {

    /// <summary>
    /// Base for this API's error numbers: each failure code is this plus a fixed offset, so
    /// ERROR_VALIDATION is 9030000 + 9001 = 9039001, and the codes stay apart from the start API's
    /// 902xxxx range.
    /// </summary>
    const int API_Code = 9030000;

    // リクエスト
    public Request request;

    // レスポンス
    public Response _response;

    /// <summary>
    /// Only SUCCESS is zero; each failure value keeps the same offset in every API and differs only
    /// by API_Code.
    /// </summary>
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
      ERROR_UNKNOWN       = API_Code + 9999
    }
    public ApiMissionEnd()
    {
      api_url = GlobalData.url + "/api/mission/end";

      request = new Request();
      request.app_version = TBversion.GetAppVersion();
      request.res_version = GlobalData.res_version;
      request.uuid        = UserInfoManger.Instance.GetUUID();

      // Common fields are set before Initialize, so the request it receives already carries the
      // versions and uuid; the mission fields are filled afterwards.
      Initialize(request);
    }
    /// <summary>
    /// Chains to the parameterless constructor first, so the url and common fields are in place
    /// before the mission data is written.
    /// </summary>
    public ApiMissionEnd(ulong result_id, int score, string log_data) : this()
    {
      request.result_id = result_id;
      request.score = score;
      request.log_data = log_data;
    }
    /// <summary>
    /// Returns this so the call can be chained straight after the parameterless constructor.
    /// </summary>
    public ApiMissionEnd SetRequest(ulong result_id, int score, string log_data)
    {
      request.result_id = result_id;
      request.score = score;
      request.log_data = log_data;
      return this;
    }
    //=================================================
    protected override void Reflection() 
    {
      // Result reads _response, so this needs a response or an error setter to have run first.
      if(Result == RESULT_CODE.SUCCESS)
      {
        long now_u_time = LocalTimeUtility.GetNowUnixTimeStamp();
        // The offset is server seconds minus local seconds: server 1000 and local 990 give 10, and
        // local time plus 10 matches the server again.
        LocalTimeUtility.ServerUnixTimeOffset = (long)_response.server_time - now_u_time;
      }
    }
    protected override void SetUnknownError()
    {
      _response = new Response();

      // result_code is a string field, so the numeric code is stored as its decimal text, for
      // example "9039999", and Result converts it back.
      _response.result_code = ((int)RESULT_CODE.ERROR_UNKNOWN).ToString();
      _response.control_code = 0;
      _response.message_id = 4716;
    }
    protected override void SetTimeOutError()
    {
      _response = new Response();

      _response.result_code = ((int)RESULT_CODE.ERROR_TIMEOUT).ToString();
      _response.control_code = 0;
      // Timeout and network failures share this message id, so only result_code tells them apart.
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
        // _response is null until SetResponse or an error setter runs, so reading this earlier
        // fails.
        return (RESULT_CODE)ResultCodeString( _response.result_code);
      }
    }
    protected override void SetResponse(byte[] byte_array)
    {
      // Replaces any earlier response, including one set by an error setter.
      _response = Deserialize<Response>(byte_array);
    }
    //リクエスト用クラス定義用
    //=================================================
    public class Request : RequestCore
    {
      public string app_version;   //バージョン情報    入力値チェックで設定必要
      public string res_version;   //リソースバージョン情報    入力値チェックで設定必要
      public string uuid;          //端末からのリクエストの場合は必須！ uuid
      
      public ulong result_id;      //必須！ リザルト結果
      public int score;           //必須！ 獲得スコア
      public string log_data;      //必須！ プレイログデータ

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
        if (app_version == null)              throw new System.ArgumentNullException("app_version");
        if (res_version == null)              throw new System.ArgumentNullException("res_version");
        if (uuid == null)                     throw new System.ArgumentNullException("uuid");
        // result_id is unsigned, so zero is the only value rejected. A score of 0 passes but a
        // negative one does not. Every check runs before any entry is added, so a failure never
        // yields a partial payload.
        if (result_id == 0)                   throw new System.ArgumentOutOfRangeException("result_id");
        if (score < 0)                        throw new System.ArgumentOutOfRangeException("score");
        if (log_data == null)                 throw new System.ArgumentNullException("log_data");

        // データ登録
        dic.Add("app_version", app_version);
        dic.Add("res_version", res_version);
        dic.Add("uuid", uuid);
        dic.Add("result_id", result_id);
        dic.Add("score", score);
        dic.Add("log_data", log_data);
        return dic;
      }
      #endregion
    }
    //レスポンス用クラス定義用
    //=================================================
    [System.Serializable]
    public class Response : ResponseCore
    {
      /// <summary>
      /// respace carries the user, unit and item data, while update carries soul gained and the
      /// rewards reached.
      /// </summary>
      public Respace respace;
      public Update update;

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
      public NwoUserData user_info;       //ユーザ基本情報
      public List<NwoUnitData> unit_list; //保有ユニット情報
      public List<NwoItemData> item_list; //保有アイテム情報

      public Respace() 
      {
      }
    }
    //レスポンスのupdateクラス定義用
    //=================================================
    [System.Serializable]
    public class Update
    {
      public int soul;                                                // ソウル(獲得数)
      public List<NwoRewardItemData> reward_item_list;  // 達成した報酬アイテム一覧
      public List<int> reward_episode_list;             // 達成した報酬エピソード一覧

      public Update() 
      {
      }
    }
  }
}
