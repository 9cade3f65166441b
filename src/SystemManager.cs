using UnityEngine;
using System.Collections;
using brivovio;
using Kpi;

public class SystemManager : TBsingletonMonoBehaviour<SystemManager> {

  static private bool m_downBackKey;
  static public bool downBackKey { get{ return m_downBackKey; } }

    private const string INSTANCE_NAME = "SystemManager";


    /// <summary>インスタンスを生成する</summary>
    /// <returns>生成したインスタンス</returns>
    public static SystemManager CreateInstance() {
        if (!InstanceExist()) {
            GameObject obj = new GameObject(INSTANCE_NAME);

            SystemManager instance = obj.AddComponent<SystemManager>();

            instance.Initialize();

            return instance;
        }
        else {
            return Instance;
        }
    }

  static public string DownloadDataPath
  {
    get{ return Application.persistentDataPath; }
  }

  [System.Diagnostics.Conditional( "TB_DEBUG" )]
  [System.Diagnostics.Conditional( "TB_RELEASE" )]
  void OnGUI()
  {
  }

	/// <summary>生成処理する</summary>
  void Awake()
  {

    if( this != SystemManager.Instance ){
      //  シングルトンの規約と異なるため発見次第の削除。
        Destroy( this );
        return;
    }

    DontDestroyOnLoad( gameObject );

    _initialized = false;
  }

  void OnDestroy()
  {
    if( _firebaseController != null ) {
      _firebaseController.OnDestroy();
    }
  }

    /// <summary>初期化されているか取得する</summary>
    /// <returns>初期化されているならtrue</returns>
    public bool IsInitialize() {
        return _initialized;
    }


  /// <summary>初期化する</summary>
  public void Initialize() {
    // シリアライザ
    SaveData.Create( );

    // バイナリー操作
    // スレッド使用するので初めに作る
    ThreadWorker.CreateInstance();

    TaskWorker.CreateInstance( );
   
    AssetBundleFileManager.CreateInstance( DownloadDataPath );

    // マニフェストファイルの読み込み開始
    TBsingleton<AssetBundleFileManager>.Instance.LoadManifestFile( AssetBundleFileConfig._buildinManifestName );

    StartCoroutine( InitialSetupCoroutine() );
  }



  /// <summary> 初期設定処理 </summary>
  private IEnumerator InitialSetupCoroutine() {
    /***********************************************************/
    // 土台から初期化
    /***********************************************************/
    // API
    TBsingleton<BrivoVioInstance>.Instance.Initialize();
    while( !TBsingleton<BrivoVioInstance>.Instance.IsInitialize ) {
      yield return TBUnityUtility.WaitForEndOfFrame;
    }

    // アプリ内課金
    PurchasingManager.CreateInstance();
    while( !TBsingleton<PurchasingManager>.Instance.initialized ) {
      yield return TBUnityUtility.WaitForEndOfFrame;
    }

    // フロー
    TBsingleton<TBflowManager>.Instance.Initialize();
    while( !TBsingleton<TBflowManager>.Instance.IsInitialize() ) {
      yield return TBUnityUtility.WaitForEndOfFrame;
    }
    // マニフェストファイルのロードの終了を待つ
    while( TBsingleton<AssetBundleFileManager>.Instance.IsLoadedManifestFile() == 0 ) {
      yield return TBUnityUtility.WaitForEndOfFrame;
    }

    // KPI
    KpiManager.CreateInstance();

    TBsingleton<TBflowManager>.Instance.SetFactory( new Flow.FlowFactory() );

    /***********************************************************/
    // ゲーム独自
    /***********************************************************/
    
    // ルートパネルマネージャ
    UIRootPanelManager.CreateInstance( );
    while( !UIRootPanelManager.Instance.initialized ) {
      yield return TBUnityUtility.WaitForEndOfFrame;
    }

    // サウンド
    SoundManager.CreateInstance();

    // フェード
    FadeManager.CreateInstance( );

    // 通信中アニメーション
    ConnectingAnime.CreateInstance( );

    // ダイアログ
    UI.UIDialogManager.CreateInstance(  );
    TapManager.CreateInstance();
    MessageManager.CreateInstance();
    while(  
	  !SoundManager.Instance.initialized
	  || !FadeManager.Instance.initilized
	  || !ConnectingAnime.Instance.initialized
	  || !UI.UIDialogManager.Instance.IsInitialize() 
	  || !TapManager.Instance.initilized 
	  || !MessageManager.Instance.initialized
	  ) {
      yield return TBUnityUtility.WaitForEndOfFrame;
    }

    // 保存されてるデータを復帰
    SoundManager.Instance.SetBGMVolume( (float)SaveData.GetFloat( "Volume", 0.7f ) );
    SoundManager.Instance.SetSEVolume( (float)SaveData.GetFloat( "SE", 0.7f ) );
    SoundManager.Instance.SetVoiceVolume( (float)SaveData.GetFloat( "Voice", 0.7f ) );

    // ビルド済みメッセージグループを読み込み
    MessageManager.Instance.LoadBuildInGroup();
    while(  !MessageManager.Instance.IsReadyGroup( 0 ) ) {
      yield return TBUnityUtility.WaitForEndOfFrame;
    }

    // ローディング画像
    LoadingAnime.CreateInstance();
    while( !LoadingAnime.Instance.initialized ) {
      yield return TBUnityUtility.WaitForEndOfFrame;
    }

    // 念のため、一人目のインスタンスが確実に作れるように初期化
    UserInfoManger.Instance.Initialize();


    //スプラッシュの表示が終わるまで待つ
    while(!UnityEngine.Rendering.SplashScreen.isFinished) {
      yield return TBUnityUtility.WaitForEndOfFrame;
    }

    //プッシュ通知のスイッチON
    _firebaseController = new FirebaseController();
    _firebaseController.SwitchPushNotification();

    _initialized = true;
  }

    public FirebaseController FireBaseController
    {
        get {
            return _firebaseController; 
        }
    }


    public long frame;
  void Update()
  {
    Time.timeScale = GameDataManager.playSpeed;
    float deltaTime = Time.deltaTime;
    
    CheckInputKey( deltaTime );

    // API
    BrivoVioInstance.Instance.Update( deltaTime );

    // フロー
    TBflowManager.Instance.Excute( deltaTime );

    // 通信ウィンドウ
    ConnectingAnime.Instance.Excute( deltaTime );

    // アウトゲームマネージャ
    OutGameManager.Instance.Excute( deltaTime );

    frame++;
    
  }

  void FixedUpdate()
  {
    float deltaTime = Time.deltaTime;

    // ダウンロードデータ操作用
    AssetBundleFileManager.Instance.Excute( deltaTime );
    
    // 目的のタスク実行(同一スレッド)
    TaskWorker.Instance.Excute( deltaTime );
  }

  void OnApplicationFocus( bool focus )
  {
    if( !focus ) {
      TBflowManager.TBflowInfo flowInfo = TBsingleton<TBflowManager>.Instance.GetTopFlowInfo();
      if( flowInfo != null && flowInfo.GetFlowID() == Flow.FlowIDs.FlowID.InGame ){
        InGame.InGameFlow inGameFlow = (InGame.InGameFlow)flowInfo.flow;
        inGameFlow._pauseButtonCallback.Excute();
      }
    }
  }

  void CheckInputKey( float deltaTime )
  {

#if UNITY_ANDROID
    if( Application.platform == RuntimePlatform.Android ){
      if( Input.GetKeyDown( KeyCode.Home ) || Input.GetKeyDown( KeyCode.Escape ) || Input.GetKeyDown ( KeyCode.Menu ) ){
        m_downBackKey = true;
      }else{
        m_downBackKey = false;
      }
    }
#endif  //  UNITY_ANDROID
  }

    /// <summary>GCを動かす</summary>
    /// <returns>動かしたならtrue</returns>
    public static bool GCCollect(  ) {
        // スレッドもってたら動かない
        if( TBsingleton<ThreadWorker>.Instance.Working() || TBsingleton<TaskWorker>.Instance.Working() ) {
            return false;
        } else {

            // GC
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();

            return true;
        }
    }
    

    public bool initialized { get { return _initialized;  } protected set { _initialized = value; } }
	//初期化フラグ
    [SerializeField]
    protected bool _initialized = false;

    FirebaseController _firebaseController;

}
