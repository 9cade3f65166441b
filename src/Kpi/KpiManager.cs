/*
 * Sends named custom events to Unity Analytics and loads asset bundles with reference counting.
 * Each KPI event is turned into a tag through a table indexed by the event's number. Load and
 * Unload only adjust reference counts and queue new handles. Excute, called once per frame, moves
 * each handle one step through a state machine: find its dependencies in the manifest, read the
 * file (built-in files from streaming assets through WWW, others from the download folder on a
 * worker thread), decrypt it if encrypted, create the bundle and load its main asset. A handle
 * with no references left is unloaded once it has finished loading or has failed.
 */
using UnityEngine;
using UnityEngine.Analytics;

using System.Collections;
using System.Collections.Generic;


namespace Kpi
{
	/// <summary>
	/// The event-sending methods are static and read only kpiString, so they do not need an
	/// instance; CreateInstance only reads Instance from the brivovio.TBsingleton base.
	/// </summary>
	public class KpiManager : brivovio.TBsingleton<KpiManager> {

		/// <summary>
		/// KPIログタグ
		/// </summary>
		/// 
		public enum EVENT
		{	// グループ情報はアクセプタンスから来たリストからチェックしています
			/// <summary>
			/// Each member's integer value is used as an index into kpiString, so the members and
			/// the strings must stay in the same order and have the same count; for example
			/// TutorialStart is 2 and sends the tag "Tutorial", not its own name.
			/// </summary>
			Login,                // ［グループ:基礎］ログイン時
			Download,             // ［グループ:基礎］ダウンロード時
			TutorialStart,        // チュートリアル開始時

			TutorialEnd,          // チュートリアル終了時
			MissionStart,         // ［グループ:基礎］ミッション挑戦時
			KnowAchievement,      // ［グループ:基礎］実績を知る時
			UserFavorite,         // ［グループ:基礎］ユーザーの好み変化
			UnitLevelUp,          // ［グループ:基礎］ユニットの訓練

			UnitGet,              // ［グループ:基礎］ユニットゲット※ガチャ、賞品で入手したタイミング※進化ではない
			TreeOpen,             // 系譜機能開始時
			UnitNursing,          // ユニットのちゃんづけ

			StoryOpen,            // ストーリー時時
			StoryReadStart,       // ［グループ:基礎］ストーリー開始時
			StoryReadCancel,      // ［グループ:基礎］ストーリー途中離脱

			StoryReadEnd,         // ストーリー完読時
			ItemAdd,              // ［グループ:基礎］土地・機材の入手時
			ApRecovery,           // ［グループ:基礎］APが回復した事


			GachaStart,           // ［グループ:基礎］ガチャ開始時
			CardMarged,           // ［グループ:基礎］初UR・SSR獲得時

			CashStoneAdd,         // ［グループ:基礎］星の結晶入手（購入等）時
			FreeStoneAdd,         // ［グループ:基礎］星の結晶獲得時

			StoneUse,             // ［グループ:基礎］星の結晶利用時

			/// <summary>
			/// A new member needs a string added at the same position in kpiString; without it,
			/// sendKPI with that member reads past the end of the array and throws
			/// IndexOutOfRangeException.
			/// </summary>
			OptionLink

		}

		/// <summary>
		/// インスタンス作成
		/// </summary>
		/// <returns>The instance.</returns>
		public static KpiManager CreateInstance ()
		{
			// Reading Instance is the only step here; nothing else is set up.
			KpiManager ins = KpiManager.Instance;
			return ins;
		}

		public void Awake() {
			// Turns on device statistics collection in Unity Analytics when this component wakes.
			Analytics.deviceStatsEnabled = true;
		}

		/// <summary>
		/// 削除時
		/// </summary>
		public void Destroy()
		{
		}


		/// <summary>
		/// KPIでログインを送信します
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="birthYear"></param>
		public static void sendKpiLogin(long userID, int birthYear) {
			// user id を設定しておく
			Analytics.SetUserId(userID.ToString());
			// birth 年を設定しておく
			Analytics.SetUserBirthYear(birthYear);

			// The user id and birth year are set before the Login event is sent; for example
			// userID 12345 is passed as the string "12345".
			sendKPI(EVENT.Login);
		}

		/// <summary>
		/// KPI送信
		/// </summary>
		/// <param name="kpi"></param>
		public static void sendKPI (EVENT kpi)
		{
			// The enum value is the array index, so EVENT.Login (0) gives "Login".
			string tag = kpiString[(int)kpi];

			// Sends the tag with no parameters; calls that pass no extra arguments pick this
			// overload.
			Analytics.CustomEvent(tag);
		}
		/// <summary>
		/// KPI送信
		/// </summary>
		/// <param name="kpi"></param>
		/// <param name="messageParams">Parameter name, and optionally its value.</param>
		public static void sendKPI (EVENT kpi, params object[] messageParams)
		{
			string tag = kpiString[(int)kpi];

			// Only one or two extra arguments send anything: one gives the parameter name with a
			// value of 0, two give a name and a value, and zero or three or more send no event at
			// all. For example sendKPI(EVENT.UnitGet, "count", 3) sends {"count": 3}.
			if (messageParams.Length == 1) {
				Analytics.CustomEvent(tag, new Dictionary<string, object>{ {(string)messageParams[0], 0 } } );
			}
			if (messageParams.Length == 2) {
				// The first argument must be a string and the second a boxed int; a long or float
				// passed as the second argument fails the unboxing cast with InvalidCastException.
				Analytics.CustomEvent(tag, new Dictionary<string, object>{ {(string)messageParams[0],(int)messageParams[1] } } );
			}
		}

		private static void debLog(string log) {
		}

		/// <summary>
		/// タグのリストです
		/// </summary>
		private static string[] kpiString = {
			"Login",                    // login
			"Download",                 // download_finish
			"Tutorial",
			"TutorialEnd",
			"MissionStart",             // misson_start
			"KnowAchievement",
			"UserFavorite",             // user_favorite
			"UnitLevelUp",              // unit_levelup
			"UnitGet",                  // unit_get
			"TreeOpen",                 // system_phylogenetic
			"UnitNursing",              // unit_nursing
			"StoryOpen",                // story
			"StoryReadStart",
			"StoryReadCancel",
			"StoryReadEnd",             // story_end
			"ItemAdd",                  // itemadd
			"ApRecovery",               // ap_recovery
			"GachaStart",               // ガチャスタート
			"CardMarged",               // card_marge
			"CashStoneAdd",
			"FreeStoneAdd",             // stone_add_free
			"StoneUse", 				// stone_use
			"OptionLink"				// option_link
		};

	}
}


/// <summary>
/// バンドルリソースファイルCONFIG
/// </summary>
public class AssetBundleFileConfig
{
	/// <summary>
	/// Asset-bundle labels of the effects that are fetched by label.
	/// </summary>
	public enum Kind
	{
		/// <summary>
		/// The labels have explicit values, so reordering the members does not change which bundle
		/// a label names.
		/// </summary>
		Effect_Mini_Char_In = 20,
		Effect_Mini_Char_Tap = 23,
		Effect_Ripple = 33,
	}

	/// <summary>
	/// Load, Unload, IsLoaded and Get append this extension to their keys, and GetAssetName strips
	/// it again.
	/// </summary>
	public static readonly string _filenameExtension = ".unity3d";
	/// <summary>
	/// Built-in files are read from this streaming-assets root; all other files come from the
	/// download path given to AssetBundleFileManager.
	/// </summary>
	public static readonly string _buildinPath	= Application.streamingAssetsPath;
	/// <summary>
	/// The manifest names have no extension, so they are loaded with the extension flag set to
	/// false.
	/// </summary>
	public static readonly string _buildinManifestName	= "buildinmanifest";
	public static readonly string _downloadManifestName	= "downloadmanifest";

	public static readonly string _audioMixier	= "sound/audiomixer.mixer";
	public static readonly string _shaderAsset	= "shader/shaderset.unity3d";
	public static readonly string _uiRootAsset	= "2dassets/uiroot/uiroot.prefab";
	public static readonly string _uiMaskPanelAsset	= "2dassets/uiroot/maskpanel.prefab";
	public static readonly string _uiMaskAsset	= "2dassets/uiroot/maskquad.prefab";
	public static readonly string _uiLogoPanel	= "2dassets/outgame/title/caltenex_logopnl/caltenex_logopnl.prefab";
	public static readonly string _uiCautionPanel	= "2dassets/outgame/title/title_cautionpnl/title_cautionpnl.prefab";
	public static readonly string _uiTitlePanel	= "2dassets/outgame/title/title_mainpnl/title_mainpnl.prefab";
	public static readonly string _efTap	= "2dassets/effect/ef_tap_00/ef_tap_00.prefab";
	public static readonly string _uiDownloadPanel	= "2dassets/common/sys_downloadpnl/sys_downloadpnl.prefab";
	public static readonly string _uiTipsL	= "2dassets/common/sys_tipspnl/sys_tipspnl_l/sys_tipspnl_l.prefab";
	public static readonly string _uiTipsR	= "2dassets/common/sys_tipspnl/sys_tipspnl_r/sys_tipspnl_r.prefab";
	public static readonly string _seBuildIn	= "sound/se/common/common.prefab";
	public static readonly string _bgmTitle	= "sound/bgm/bgm_title.prefab";
	public static readonly string _seTitle	= "sound/se/title/title.prefab";
	public static readonly string _voChr082snr07	= "sound/voice/chr082/vo_082_snro_7.prefab";
	public static readonly string _voChr082snr08	= "sound/voice/chr082/vo_082_snro_8.prefab";
	public static readonly string _voChr082snr20	= "sound/voice/chr082/vo_082_snro_20.prefab";
	public static readonly string _voChr083snr07	= "sound/voice/chr083/vo_083_snro_7.prefab";
	public static readonly string _voChr083snr08	= "sound/voice/chr083/vo_083_snro_8.prefab";
	public static readonly string _voChr083snr20	= "sound/voice/chr083/vo_083_snro_20.prefab";
	public static readonly string _fadePnl	= "2dassets/common/sys_fadepnl/sys_fadepnl.prefab";
	public static readonly string _loadPnl	= "2dassets/common/sys_loadpnl/sys_loadpnl.prefab";
	public static readonly string _uiHalfBlack	= "2dassets/common/sys_half_black/sys_half_black.prefab";
	public static readonly string _uiDialog	= "2dassets/common/sys_dialogpnl/sys_dialogpnl.prefab";
	public static readonly string _uiModelChangeDialog	= "2dassets/common/sys_modelchange_dialogpnl/sys_modelchange_dialogpnl.prefab";
	public static readonly string _uiWebDialog	= "2dassets/common/sys_web_dialogpnl/sys_web_dialogpnl.prefab";
	public static readonly string _msgGroupBuildIn	= "message/buildin_ja.msg.bytes";
	public static readonly string _uiInputName	= "2dassets/outgame/title/name_dialog/name_dialog.prefab";
	public static readonly string _uiInputBirthday	= "2dassets/outgame/title/shop_age_dialog/shop_age_dialog.prefab";
	public static readonly string _tbdbTableAsset	= "table/table.prefab";

	/// <summary>
	/// IsBuildinFile compares against these entries exactly, so each entry must match the
	/// lowercased key that Load builds. The manifest name and _shaderAsset get no extension added
	/// here because the manifest has none and _shaderAsset already ends in ".unity3d".
	/// </summary>
	public static readonly string[] _buildinAssetBundleFiles = {
		_buildinManifestName,
		_audioMixier + _filenameExtension,
		_shaderAsset ,
		_uiRootAsset + _filenameExtension,
		_uiMaskPanelAsset + _filenameExtension,
		_uiMaskAsset + _filenameExtension,
		_uiLogoPanel + _filenameExtension,
		_uiCautionPanel + _filenameExtension,
		_uiTitlePanel + _filenameExtension,
		_efTap + _filenameExtension,
		_uiDownloadPanel + _filenameExtension,
		_uiTipsL + _filenameExtension,
		_uiTipsR + _filenameExtension,
		_seBuildIn + _filenameExtension,
		_bgmTitle + _filenameExtension,
		_seTitle + _filenameExtension,
		_voChr082snr07 + _filenameExtension,
		_voChr082snr08 + _filenameExtension,
		_voChr082snr20 + _filenameExtension,
		_voChr083snr07 + _filenameExtension,
		_voChr083snr08 + _filenameExtension,
		_voChr083snr20 + _filenameExtension,
		_fadePnl + _filenameExtension,
		_loadPnl + _filenameExtension,
		_uiHalfBlack + _filenameExtension,
		_uiDialog + _filenameExtension,
		_uiModelChangeDialog + _filenameExtension,
		_uiWebDialog + _filenameExtension,
		_msgGroupBuildIn + _filenameExtension,
		_uiInputName + _filenameExtension,
		_uiInputBirthday + _filenameExtension,
		"sys_font/fot-hummingstd-b_0.otf.unity3d",
		"2dassets/uiroot/bg_all.prefab.unity3d",
		"2dassets/common/com_btn_001_000/com_btn_001_000.prefab.unity3d",
		"2dassets/common/sys_dialog_001_000/sys_dialog_001_000.prefab.unity3d",
		"2dassets/common/sys_tipspnl/sys_tipspnl.prefab.unity3d",
		"2dassets/effect/ef_common/ef_common.prefab.unity3d",
		"gamedata/debugscriptableobject.asset.unity3d"
	};

	/// <summary>
	/// Does a case-sensitive linear search. For example "2dassets/uiroot/uiroot.prefab.unity3d"
	/// matches and is read through WWW from streaming assets, while the same name in upper case
	/// does not match.
	/// </summary>
	public static bool IsBuildinFile(string assetBundleFile)
	{
		for (int i = 0; i < _buildinAssetBundleFiles.Length; i++) {
			if (assetBundleFile == _buildinAssetBundleFiles[i]) {
				return true;
			}
		}
		return false;
	}
}

/// <summary>
/// バンドルファイルハンドル
/// </summary>
public class AssetBundleFileHandle
{
	/// <summary>
	/// 読み込みステート
	/// </summary>
	public enum State
	{
		/// <summary>
		/// Load decides whether to revive a handle by testing whether its state falls numerically
		/// between LOAD_CHECK_DEPENDENC and LOADING_ASSET, so any new loading state must keep a
		/// value inside that range.
		/// </summary>
		UNLOADED				= 0,
		LOAD_CHECK_DEPENDENC	= 1,
		LOAD_DEPENDENCIES		= 2,
		WAIT_DEPENDENCIES		= 3,
		LOADING_FILE			= 4,
		LOADING_DLFILE			= 5,
		WAIT_DECRYPT			= 6,
		LOADING_ASSETBUNDLE		= 7,
		LOADING_ASSET			= 8,
		LOADED_ASSET			= 9,
		/// <summary>
		/// LOADED and LOADFAILED are the settled states; only from these does Excute start an
		/// unload once refCount drops below 1.
		/// </summary>
		LOADED					= 10,
		LOADFAILED				= 11,
		/// <summary>
		/// Excute goes through the unload states in a single pass and then sets UNLOADED just
		/// before it removes the handle.
		/// </summary>
		UNLOAD_CHECK_DEPENDENC	= 12,
		UNLOAD_DEPENDENCIES		= 13,
		UNLOADING				= 14,
	}

	private bool _extension;
	/// <summary>
	/// Starts at 1 through the constructor, so whoever creates the handle holds the first
	/// reference.
	/// </summary>
	private int _refCount;
	private State _state;

	/// <summary>
	/// The manager fills in these request objects and clears them as the handle moves through its
	/// states.
	/// </summary>
	public WWW _www = null;
	public AssetBundleCreateRequest _assetBundleCreateReq = null;
	public AssetBundle _assetBundle = null;
	public AssetBundleRequest _assetRequest = null;

	/// <summary>
	/// Sent to ThreadWorker.Instance.Request, which reads a downloaded bundle file into memory away
	/// from the main thread.
	/// </summary>
	public class DataReadWork : ThreadWorker.Work
	{
		public string _filePath;
		public byte[] _buffer;
		
		public DataReadWork()
		{
		}
		
		public override bool DoWork()
		{
			// When the file is missing, _buffer stays null, so LoadingDlFile sees an empty buffer
			// and marks the handle LOADFAILED.
			if (!System.IO.File.Exists(_filePath)) {
				isDone = true;
				isError = true;
				return false;
			}
			using (System.IO.FileStream fs = System.IO.File.OpenRead(_filePath)) {
				// The buffer is sized to the whole file length and filled with a single Read call.
				_buffer = new byte[fs.Length];
				fs.Read(_buffer, 0, _buffer.Length);
				fs.Close();
				fs.Dispose();
			}

			isDone = true;
			return false;
		}
	}
	public DataReadWork _dataReadWork = null;

	/// <summary>
	/// Replaces _buffer with decrypted bytes only when TBcrypto recognises it as encrypted;
	/// otherwise the buffer is left as it was. This class never sets isError.
	/// </summary>
	public class DecryptWork : ThreadWorker.Work
	{
		public byte[] _buffer;
		
		public DecryptWork()
		{
		}
		
		public override bool DoWork()
		{
			if (_buffer != null && 0 < _buffer.Length) {
				if (TBcrypto.IsEncryptedBytes(_buffer)) {
					_buffer = TBcrypto.DecryptBytes(_buffer);
				}
			}
			
			isDone = true;
			return false;
		}
	}
	public DecryptWork _decryptWork = null;

	/// <summary>
	/// _dependencies and _abfHandles are parallel arrays, and _checedDependenc is the cursor that
	/// LoadDependencies and UnloadDependencies step through them with.
	/// </summary>
	public string[] _dependencies = null;
	public AssetBundleFileHandle[] _abfHandles = null;
	public int _checedDependenc = 0;
	
	/// <summary>
	/// dependencアセット読み込みフラグ
	/// </summary>
	public bool dependencAsset {
		// Set to true for handles loaded as another bundle's dependency and for sound bundles
		// outside "/se/"; nothing in this file reads it.
		get; set;
	}
	
	private Object _asset;
	public Object asset {
		get { return _asset; }
		// Goes through SetAsset so that assigning a TextAsset also caches its bytes in binary.
		set {
			_asset = value;
			SetAsset(_asset);
		}
	}
	/// <summary>
	/// A null object or an object that is not a TextAsset leaves _binary as it was, which is why
	/// Destroy clears _binary separately.
	/// </summary>
	private void SetAsset(Object obj)
	{
		_asset = obj;
		if (null != _asset) {
			TextAsset ta = _asset as TextAsset;
			if (null != ta) {
				_binary = ta.bytes;
			}
		}
	}

	/// <summary>
	/// Returns null when no asset is loaded or when the asset is not of type T.
	/// </summary>
	public T GetAsset<T>() where T : UnityEngine.Object
	{
		return _asset as T;
	}

	private byte[] _binary;
	public byte[] binary {
		get { return _binary; }
	}

	/// <summary>
	/// _refCount goes from 0 to 1, so a new handle begins with one reference.
	/// </summary>
	public AssetBundleFileHandle(string file, bool extension)
	{
		dependencAsset = false;
		++_refCount;
		_extension = extension;
	}
	
	/// <summary>
	/// Only drops references; the manager has already unloaded the AssetBundle before calling this.
	/// State and refCount are not changed.
	/// </summary>
	public void Destroy()
	{
		_www = null;
		_assetBundle = null;
		_assetRequest = null;
		
		_dependencies = null;
		_abfHandles = null;
		
		asset = null;
		_binary = null;
	}

	/// <summary>
	/// extension存在フラグ
	/// （trueの場合は.unity3dを付加する）
	/// </summary>
	/// <value><c>true</c> if extension; otherwise, <c>false</c>.</value>
	public bool extension {
		get { return _extension; }
	}
	
	// 参照カウント
	public int refCount {
		get { return _refCount; }
	}

	/// <summary>
	/// Returns the new count; Release returns the new count too and has no lower bound.
	/// </summary>
	public int AddRef()
	{
		return ++_refCount;
	}
	
	public int Release()
	{
		return --_refCount;
	}
	
	public bool isLoaded()
	{
		return (State.LOADED == _state);
	}
	
	public bool isLoadFailed()
	{
		return (State.LOADFAILED == state);
	}
	
	/// <summary>
	/// 読み込みステート
	/// </summary>
	public State state
	{
		get { return _state; }
		set { _state = value; }
	}
}

/// <summary>
/// バンドルファイルマネージャ
/// </summary>
public class AssetBundleFileManager : brivovio.TBsingleton<AssetBundleFileManager>
{
	/// <summary>
	/// The errorno values of IsLoaded; -1 is an error.
	/// </summary>
	public enum RESULT
	{
		/// <summary>
		/// IsLoaded reports 0 here for a loaded or still-loading file, and -1 for a failed or
		/// unknown one.
		/// </summary>
		None = 0,
	}

	/// <summary>
	/// Asset-bundle labels of the in-game prefabs fetched by label.
	/// </summary>
	public class PATTERN
	{
		/// <summary>
		/// Labels with explicit values that are passed to the label overloads of Load and Get.
		/// </summary>
		public enum ABTag
		{
			IN_GAME_TOP_PANEL_PREFAB = 134,
			IN_GAME_TIMER_PREFAB = 135,
			SKILL_RESULT_PREFAB = 136,
		}
	}

	// ローカルダウンロードバンドルリソースパス
	private string _downloadPath;

	// AssetBundleFileHandleハッシュ
	private Dictionary<string, AssetBundleFileHandle> _loadABFHs;
	/// <summary>
	/// Excute advances only the handles in _ABFHs. New handles wait in _loadABFHs, under the lock,
	/// until the end of the next Excute.
	/// </summary>
	private Dictionary<string, AssetBundleFileHandle> _ABFHs;
	
	// ロード中ハッシュのロック
	private readonly System.Object _runningAndQueueLock = new System.Object();

	// アンロードキュー
	private Queue<string> _unloadHandles;

	// アクセッサー
	private DBaccessor.AssetBundleFile_accessor _assetBundleFile;

	// マニュフェストファイルハンドル
	private AssetBundleFileHandle _manifestHandle;

	// マニュフェストデータ
	private AssetBundleManifest _assetbundleanifest;

	/// <summary>
	/// Must be set before any label (int) overload is used, because GetFilePath looks the label up
	/// through it.
	/// </summary>
	public DBaccessor.AssetBundleFile_accessor assetBundleFileAccessor {
		get { return _assetBundleFile; }
		set { _assetBundleFile = value; }
	}

	/// <summary>
	/// インスタンス作成
	/// </summary>
	/// <returns>The instance.</returns>
	public static AssetBundleFileManager CreateInstance(string downloadPath)
	{
		// Initialize runs on every call, so calling this again replaces the dictionaries and drops
		// every tracked handle.
		AssetBundleFileManager ins = AssetBundleFileManager.Instance;
		ins.Initialize(downloadPath);
		return ins;
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	private bool Initialize(string downloadPath)
	{
		// ダウンロードパス
		_manifestHandle = null;
		// A null manifest makes GetDirectDependencies return an empty list until
		// IsLoadedManifestFile has loaded the manifest.
		_assetbundleanifest = null;
		_downloadPath = downloadPath;

		// ロード中ハッシュ
		_loadABFHs = new Dictionary<string, AssetBundleFileHandle>();

		// AssetBundleFileHandle
		_ABFHs = new Dictionary<string, AssetBundleFileHandle>();

		// リクエスト解放キュー
		_unloadHandles = new Queue<string>();

		return true;
	}

	/// <summary>
	/// 実行
	/// </summary>
	/// <returns></returns>
	public void Excute(float deltaTime)
	{
		// Each call moves each handle by at most one state, so a file needs several frames to go
		// from queued to LOADED.
		foreach (var item in _ABFHs)
		{
			string assetBundleFileName = item.Key;
			AssetBundleFileHandle abfHandle = item.Value;

			// A handle with no references is unloaded only after it settles; one that is still
			// loading keeps going until it reaches LOADED or LOADFAILED.
			if (1 > abfHandle.refCount) {
				if (abfHandle.state == AssetBundleFileHandle.State.LOADED) {
					abfHandle.state = AssetBundleFileHandle.State.UNLOAD_CHECK_DEPENDENC;
				} else if (abfHandle.state == AssetBundleFileHandle.State.LOADFAILED) {
					abfHandle.state = AssetBundleFileHandle.State.UNLOAD_CHECK_DEPENDENC;
				}
			}

			switch (abfHandle.state) {
			case AssetBundleFileHandle.State.LOAD_CHECK_DEPENDENC:
				LoadCheckDependenc(assetBundleFileName, abfHandle);
				break;
			case AssetBundleFileHandle.State.LOAD_DEPENDENCIES:
				LoadDependencies(assetBundleFileName, abfHandle);
				break;
			case AssetBundleFileHandle.State.WAIT_DEPENDENCIES:
				WaitDependencies(assetBundleFileName, abfHandle);
				break;
			case AssetBundleFileHandle.State.LOADING_FILE:
				LoadingFile(assetBundleFileName, abfHandle);
				break;
			case AssetBundleFileHandle.State.LOADING_DLFILE:
				LoadingDlFile(assetBundleFileName, abfHandle);
				break;
			case AssetBundleFileHandle.State.WAIT_DECRYPT:
				WaitDecrypt(assetBundleFileName, abfHandle);
				break;
			case AssetBundleFileHandle.State.LOADING_ASSETBUNDLE:
				LoadingAssetBundle(assetBundleFileName, abfHandle);
				break;
			case AssetBundleFileHandle.State.LOADING_ASSET:
				// The LOADING_ASSET state is handled by LoadedAsset, which waits for the asset
				// request to finish.
				LoadedAsset(assetBundleFileName, abfHandle);
				break;
			case AssetBundleFileHandle.State.LOADED:
				break;
			case AssetBundleFileHandle.State.LOADFAILED:
				break;
			// All unload steps run in this one pass, but the dictionary entry is removed only
			// after the loop, because removing entries while a foreach runs over the dictionary
			// throws.
			case AssetBundleFileHandle.State.UNLOAD_CHECK_DEPENDENC:
				UnloadCheckDependenc(assetBundleFileName, abfHandle);
				UnloadDependencies(assetBundleFileName, abfHandle);
				_unloadHandles.Enqueue(assetBundleFileName);
				break;
			default:
				break;
			}
		}

		// The queue is drained before the merge below, so the key of a handle that was just
		// unloaded is free again when Load has staged a fresh handle under the same name.
		while (0 < _unloadHandles.Count) {
			string assetBundleFileName = _unloadHandles.Dequeue();

			AssetBundleFileHandle abfHandle = null;
			if (_ABFHs.TryGetValue(assetBundleFileName, out abfHandle)) {
				abfHandle.state = AssetBundleFileHandle.State.UNLOADED;
			}
			_ABFHs.Remove(assetBundleFileName);
		}

		// Merging here, and not inside Load, lets Load run during the foreach above without
		// changing _ABFHs; a handle first becomes visible to IsLoaded and Get after this step.
		lock (_runningAndQueueLock) {
			foreach (var item0 in _loadABFHs) {
				_ABFHs.Add(item0.Key, item0.Value);
			}
			_loadABFHs.Clear();
		}
	}

	/// <summary>
	/// DependencHandleをチェック
	/// </summary>
	private void LoadCheckDependenc (string filePath, AssetBundleFileHandle handle)
	{
		// The cursor is reset so that LoadDependencies starts from the first dependency.
		handle._checedDependenc = 0; // reset

		// Returns an empty array while the manifest is not ready, so bundles loaded before it
		// (including the manifest itself) load with no dependencies.
		handle._dependencies = GetDirectDependencies(filePath);

		handle._abfHandles = new AssetBundleFileHandle[handle._dependencies.Length];
		handle.state = AssetBundleFileHandle.State.LOAD_DEPENDENCIES;
	}

	/// <summary>
	/// 依存方向を読み込み
	/// </summary>
	private void LoadDependencies (string filePath, AssetBundleFileHandle handle)
	{
		while (handle._checedDependenc < handle._dependencies.Length) {
			// Manifest dependency names already include the extension, so the extension flag is
			// false. Each call adds one reference, which UnloadDependencies releases later; a new
			// dependency is staged and starts loading on the next Excute.
			handle._abfHandles[handle._checedDependenc] = Load(handle._dependencies[handle._checedDependenc], false);
			handle._abfHandles[handle._checedDependenc].dependencAsset = true;
			handle._checedDependenc++;
		}
		handle.state = AssetBundleFileHandle.State.WAIT_DEPENDENCIES;
	}

	private void WaitDependencies (string filePath, AssetBundleFileHandle handle)
	{
		// Called every frame until it decides. For example, with two dependencies where one is
		// LOADED and one is LOADING_ASSET, the handle stays in WAIT_DEPENDENCIES; if either one is
		// LOADFAILED, this handle fails as well.
		bool bLoaded = true;
		// Every dependency must reach LOADED; if one fails, this handle fails too.
		for (int i = 0; i < handle._abfHandles.Length; i++) {
			if (handle._abfHandles[i].state == AssetBundleFileHandle.State.LOADFAILED) {
				handle.state = AssetBundleFileHandle.State.LOADFAILED;
				return;
			}
			if (handle._abfHandles[i].state != AssetBundleFileHandle.State.LOADED) {
				bLoaded = false;
			}
		}
		if (bLoaded) {
			// ファイル取得
			string url = GetAssetFilePath(filePath);
			// Files on the built-in list are fetched through WWW from streaming assets; other
			// files are read from disk on a ThreadWorker.
			if (AssetBundleFileConfig.IsBuildinFile(filePath)) {
				handle._www = new WWW(url);
				if (handle._www == null) {
					handle.state = AssetBundleFileHandle.State.LOADFAILED;
					return;
				}
				handle.state = AssetBundleFileHandle.State.LOADING_FILE;
			} else {
				handle._dataReadWork = new AssetBundleFileHandle.DataReadWork();
				handle._dataReadWork._filePath = url;
				ThreadWorker.Instance.Request(handle._dataReadWork);
				handle.state = AssetBundleFileHandle.State.LOADING_DLFILE;
			}
		}
	}

	/// <summary>
	/// WWWからAssetBundleを取得
	/// </summary>
	private void LoadingFile (string filePath, AssetBundleFileHandle handle)
	{
		// Once WWW finishes, an empty or null body means failure; otherwise the bytes are either
		// sent to decryption or used directly.
		if (handle._www.isDone) {
			byte[] buffer = handle._www.bytes;
			if (null == buffer || 1 > buffer.Length) {
				handle.state = AssetBundleFileHandle.State.LOADFAILED;
				return;
			}

			// 暗号化チェック
			if (null != handle._decryptWork) {
				// Drops the buffer of any earlier decrypt work before a new decrypt job can
				// replace it.
				handle._decryptWork._buffer = null;
			}
			handle._decryptWork = null;
			if (TBcrypto.IsEncryptedBytes(buffer)) {
				handle._decryptWork = new AssetBundleFileHandle.DecryptWork();
				handle._decryptWork._buffer = buffer;
				ThreadWorker.Instance.Request(handle._decryptWork);
				
				// 次のステートへ
				handle.state = AssetBundleFileHandle.State.WAIT_DECRYPT;
			} else {
				// Unencrypted built-in files take their bundle straight from WWW, skipping
				// LOADING_ASSETBUNDLE.
				handle._assetBundle = handle._www.assetBundle;
				handle._assetRequest = handle._assetBundle.LoadAllAssetsAsync();

				// 次のステートへ
				handle.state = AssetBundleFileHandle.State.LOADING_ASSET;
			}
			// WWW is released once its bytes or bundle have been taken.
			handle._www.Dispose();
			handle._www = null;
		}
	}
	private void LoadingDlFile (string filePath, AssetBundleFileHandle handle)
	{
		// A missing file leaves _buffer null, so the handle fails here.
		if (handle._dataReadWork.isDone) {
			byte[] buffer = handle._dataReadWork._buffer;
			if (null == buffer || 1 > buffer.Length) {
				handle.state = AssetBundleFileHandle.State.LOADFAILED;
				return;
			}

			// 暗号化チェック
			if (null != handle._decryptWork) {
				handle._decryptWork._buffer = null;
			}
			handle._decryptWork = null;
			if (TBcrypto.IsEncryptedBytes(buffer)) {
				handle._decryptWork = new AssetBundleFileHandle.DecryptWork();
				handle._decryptWork._buffer = buffer;
				ThreadWorker.Instance.Request(handle._decryptWork);
				
				// 次のステートへ
				handle.state = AssetBundleFileHandle.State.WAIT_DECRYPT;
			} else {
				// Unencrypted downloaded bytes are turned into a bundle asynchronously from
				// memory.
				handle._assetBundleCreateReq = AssetBundle.LoadFromMemoryAsync(buffer);

				// 次のステートへ
				handle.state = AssetBundleFileHandle.State.LOADING_ASSETBUNDLE;
			}
			handle._dataReadWork = null;
		}
	}

	/// <summary>
	/// 復号済みデータからAssetBundleを作成
	/// </summary>
	private void WaitDecrypt (string filePath, AssetBundleFileHandle handle)
	{
		// isError is checked before isDone so that a failed job is never treated as finished.
		if (handle._decryptWork.isError) {
			handle.state = AssetBundleFileHandle.State.LOADFAILED;
			return;
		}
		
		if (handle._decryptWork.isDone) {
			handle._assetBundleCreateReq = AssetBundle.LoadFromMemoryAsync(handle._decryptWork._buffer);

			// 次のステートへ
			handle.state = AssetBundleFileHandle.State.LOADING_ASSETBUNDLE;
		}
	}
	
	/// <summary>
	/// AssetBundleを取得
	/// </summary>
	/// <returns></returns>
	private void LoadingAssetBundle (string filePath, AssetBundleFileHandle handle)
	{
		// Waits for the bundle to be created and then releases the decrypted buffer, whether or
		// not the bundle came out null.
		if (handle._assetBundleCreateReq.isDone) {
			handle._assetBundle = handle._assetBundleCreateReq.assetBundle;

			// decryptアセットの解放
			if (null != handle._decryptWork) {
				handle._decryptWork._buffer = null;
			}
			handle._decryptWork = null;

			if (null == handle._assetBundle) {
				handle.state = AssetBundleFileHandle.State.LOADFAILED;
				return;
			}
			handle._assetRequest = handle._assetBundle.LoadAllAssetsAsync();

			// 次のステートへ
			handle.state = AssetBundleFileHandle.State.LOADING_ASSET;
		}
	}
	
	/// <summary>
	/// Assetを取得
	/// </summary>
	/// <returns></returns>
	private void LoadedAsset (string filePath, AssetBundleFileHandle handle)
	{
		// When all assets have loaded, picks the main asset by matching its expected name against
		// the bundle's asset names.
		if (handle._assetRequest.isDone) {
			// ファイル名取得
			string assetName = GetAssetName(filePath);

			// If no name matches, the first asset in the bundle is used.
			int genSubNameIndex = 0;

			string[] assets = handle._assetBundle.GetAllAssetNames();
			for (int i = 0; i < assets.Length; i++) {
				if (assetName == assets[i]) {	// 大文字も判別
					genSubNameIndex = i;
					break;
				}
			}

			// AssetのisDependencにするか
			int i2 = filePath.IndexOf ("sound/");
			// Sound bundles outside "/se/" are flagged; for example
			// "sound/bgm/bgm_title.prefab.unity3d" is flagged and
			// "sound/se/common/common.prefab.unity3d" is not.
			if (i2 != -1) {
				i2 = filePath.IndexOf ("/se/");
				if(i2 == -1) {
					handle.dependencAsset = true;
				}
			}
			// The main asset is fetched from the bundle by its name.
			handle.asset = handle._assetBundle.LoadAsset(assets[genSubNameIndex]);
			// Assigning through the asset property also fills binary when the asset is a
			// TextAsset.
			if (null == handle.asset) {
				handle.state = AssetBundleFileHandle.State.LOADFAILED;
				return;
			}

			// 読み込み成功
			handle.state = AssetBundleFileHandle.State.LOADED;
		}
	}

	/// <summary>
	/// The cursor is reset so that UnloadDependencies releases the dependencies from the first one.
	/// </summary>
	private void UnloadCheckDependenc (string filePath, AssetBundleFileHandle handle)
	{
		handle._checedDependenc = 0; // reset

		handle.state = AssetBundleFileHandle.State.UNLOAD_DEPENDENCIES;
	}

	/// <summary>
	/// 依存方向を解放
	/// </summary>
	private void UnloadDependencies (string filePath, AssetBundleFileHandle handle)
	{
		// Releases one reference on each dependency; a dependency then unloads in this pass or the
		// next one, depending on where it comes in the dictionary order.
		while (handle._checedDependenc < handle._dependencies.Length) {
			Unload(handle._abfHandles[handle._checedDependenc]);
			handle._dependencies[handle._checedDependenc] = null;
			handle._abfHandles[handle._checedDependenc] = null;
			handle._checedDependenc++;
		}
		handle._dependencies = null;
		handle._abfHandles = null;

		// Unload(true) also destroys the objects loaded from the bundle, so the asset cannot be
		// used after this.
		if (handle._assetBundle) {
			handle._assetBundle.Unload(true);
			handle._assetBundle = null;
		}
		
		handle.asset = null;
		
		handle.state = AssetBundleFileHandle.State.UNLOADING;

		handle.Destroy();
	}
	
	/// <summary>
	/// 読み込み
	/// </summary>
	/// <returns></returns>
	public AssetBundleFileHandle Load(int assetBundleFileLabel)
	{
		// The path comes from the accessor, and Load then appends the extension.
		return Load(GetFilePath(assetBundleFileLabel));
	}
	
	public AssetBundleFileHandle Load(string filePath, bool extension = true)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(filePath);
		if (extension) {
			sb.Append(AssetBundleFileConfig._filenameExtension);
		}
		// Keys are lowercased, so "UI/Foo" becomes "ui/foo.unity3d" with the extension or "ui/foo"
		// without it.
		string assetBundleFileName = sb.ToString().ToLower();
		
		AssetBundleFileHandle abfHandle = null;
		if (_ABFHs.TryGetValue(assetBundleFileName, out abfHandle)) {
			// A settled handle still in _ABFHs with zero references is about to be unloaded, so a
			// fresh handle is queued instead of reviving it; one still loading is revived.
			if (0 < abfHandle.refCount || (AssetBundleFileHandle.State.LOAD_CHECK_DEPENDENC <= abfHandle.state && AssetBundleFileHandle.State.LOADING_ASSET >= abfHandle.state)) {
				abfHandle.AddRef();
				return abfHandle;
			}
		}
		
		// Repeated Loads within one frame share one staged handle and each add a reference.
		lock(_runningAndQueueLock) {
			if (_loadABFHs.TryGetValue(assetBundleFileName, out abfHandle)) {
				abfHandle.AddRef();
			} else {
				abfHandle = new AssetBundleFileHandle(assetBundleFileName, extension);
				abfHandle.state = AssetBundleFileHandle.State.LOAD_CHECK_DEPENDENC;
				_loadABFHs.Add(assetBundleFileName, abfHandle);
			}
		}
		return abfHandle;
	}

	/// <summary>
	/// 解放
	/// </summary>
	/// <returns></returns>
	public void Unload(AssetBundleFileHandle handle)
	{
		// Only lowers the count; the bundle is unloaded by a later Excute once the count is below
		// 1 and the handle has settled.
		handle.Release();
	}
	
	public void Unload(string filePath, bool extension = true)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(filePath);
		if (extension) {
			sb.Append(AssetBundleFileConfig._filenameExtension);
		}
		string assetBundleFileName = sb.ToString().ToLower();
		
		AssetBundleFileHandle abfHandle = null;
		// A tracked handle with references left is released first; otherwise the release goes to a
		// staged handle with the same key, if one exists.
		if (_ABFHs.TryGetValue(assetBundleFileName, out abfHandle) && 0 < abfHandle.refCount) {
			abfHandle.Release();
		} else {
			lock (_runningAndQueueLock) {
				if (_loadABFHs.TryGetValue(assetBundleFileName, out abfHandle)) {
					abfHandle.Release();
				}
			}
		}
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	/// <returns></returns>
	public void Unload(int assetBundleFileLabel)
	{
		Unload(GetFilePath(assetBundleFileLabel));
	}
	
	/// <summary>
	/// A true result means loading has ended; errorno -1 with true means the load failed. False
	/// with errorno -1 means the key is not in _ABFHs, which includes handles still staged by Load
	/// before the next Excute.
	/// </summary>
	public bool IsLoaded(string filePath, out int errorno, bool extension = true)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(filePath);
		if (extension) {
			sb.Append(AssetBundleFileConfig._filenameExtension);
		}
		string assetBundleFileName = sb.ToString().ToLower();
		AssetBundleFileHandle abfHandle = null;
		if (_ABFHs.TryGetValue(assetBundleFileName, out abfHandle)) {
			if (AssetBundleFileHandle.State.LOADFAILED == abfHandle.state) {
				errorno = -1;	// error
				return true;	// end
			}
			errorno = 0;
			return (AssetBundleFileHandle.State.LOADED == abfHandle.state);
		}
		errorno = -1;
		return false;
	}
	
	public bool IsLoaded2(int assetBundleFileLabel, out int errorno)
	{
		return IsLoaded(GetFilePath(assetBundleFileLabel), out errorno);
	}
	
	/// <summary>
	/// Returns true for any key missing from _ABFHs, including a key that is only staged.
	/// </summary>
	public bool IsUnloaded(string filePath, bool extension = true)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(filePath);
		if (extension) {
			sb.Append(AssetBundleFileConfig._filenameExtension);
		}
		string assetBundleFileName = sb.ToString().ToLower();
		
		AssetBundleFileHandle abfHandle = null;
		if (_ABFHs.TryGetValue(assetBundleFileName, out abfHandle)) {
			return (AssetBundleFileHandle.State.UNLOADED == abfHandle.state);
		}
		return true;
	}
	public bool IsUnloaded(int assetBundleFileLabel)
	{
		return IsUnloaded(GetFilePath(assetBundleFileLabel));
	}
	
	/// <summary>
	/// Returns null when the key is not tracked or the asset is not a T; the releaseCompressedData
	/// argument is not used here.
	/// </summary>
	public T Get<T>(string filePath, bool releaseCompressedData = false, bool extension = true) where T : UnityEngine.Object
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(filePath);
		if (extension) {
			sb.Append(AssetBundleFileConfig._filenameExtension);
		}
		string assetBundleFileName = sb.ToString().ToLower();
		
		AssetBundleFileHandle abfHandle = null;
		if (_ABFHs.TryGetValue(assetBundleFileName, out abfHandle)) {
			return abfHandle.GetAsset<T>();
		}
		
		return null;
	}
	
	public T Get<T>(int assetBundleFileLabel, bool releaseCompressedData = false) where T : UnityEngine.Object
	{
		return this.Get<T>(GetFilePath(assetBundleFileLabel), releaseCompressedData);
	}


	/// <summary>
	/// マニフェストファイルを読み込み
	/// </summary>
	public void LoadManifestFile(string manifest)
	{
		// The manifest name carries no extension, so it is loaded with the extension flag set to
		// false.
		_manifestHandle = Load(manifest, false);
	}
	
	/// <summary>
	/// マニフェストファイルを解放
	/// </summary>
	public void UnloadManifestFile()
	{
		Unload(_manifestHandle);
	}
	
	/// <summary>
	/// マニフェストファイルを読み込み確認
	/// </summary>
	public int IsLoadedManifestFile()
	{
		// Polled until it returns 1 or -1; once the manifest is cached, later calls return 1
		// straight away.
		if (null != _assetbundleanifest) {
			return 1;	// success
		}
		if (_manifestHandle == null) {
			return -1;	// error
		}
		if (_manifestHandle.isLoadFailed()) {
			return -1;	// error
		}
		if (!_manifestHandle.isLoaded()) {
			return 0;	// not yet end
		}

		// The manifest object stays in _assetbundleanifest; the bundle is then unloaded with false
		// so that this object is kept.
		_assetbundleanifest = _manifestHandle.GetAsset<AssetBundleManifest>();

		if (null == _assetbundleanifest) {
			return -1;	// error
		}
		
		// assetBundle解放
		_manifestHandle._assetBundle.Unload(false);

		return 1;	// success
	}
	
	public bool IsUnloadManifestFile()
	{
		// Returns false until the manifest handle reaches UNLOADED after UnloadManifestFile, and
		// then clears both manifest fields.
		if (_manifestHandle != null && AssetBundleFileHandle.State.UNLOADED != _manifestHandle.state) {
			return false;	// not yet end
		}
		_manifestHandle = null;
		_assetbundleanifest = null;
		return true;
	}

	/// <summary>
	/// ダウンロードディレクトリに、Manifestファイルが存在するかチェック
	/// </summary>
	/// <returns></returns>
	public bool DownloadManifestExists()
	{
		// The download manifest is not on the built-in list, so this path is under the download
		// folder.
		string url = GetAssetFilePath(AssetBundleFileConfig._downloadManifestName);

		if (!System.IO.File.Exists(url)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Assetバンドルファイル名を取得
	/// </summary>
	/// <param name="abfHandle"></param>
	/// <returns></returns>
	public string GetAssetBundleFileName(AssetBundleFileHandle abfHandle)
	{
		// A linear search over _ABFHs; staged handles are not found, and the result is null for
		// them.
		string assetBundleFileName = null;
		foreach (var item0 in _ABFHs) {
			if (item0.Value == abfHandle) {
				assetBundleFileName = item0.Key;
				break;
			}
		}
		return assetBundleFileName;
	}
	
	/// <summary>
	/// Assetファイルパスを取得
	/// </summary>
	/// <param name="filePath"></param>
	/// <returns></returns>
	public string GetAssetFilePath(string filePath)
	{
		// The built-in check uses the name as given, while the returned path uses its lowercase
		// form; for example "buildinmanifest" gives the streaming-assets path plus
		// "/buildinmanifest".
		string path = filePath.ToLower();
		bool bBuildin = false;
		string downloadPath = _downloadPath;
		if (AssetBundleFileConfig.IsBuildinFile(filePath)) {
			downloadPath = AssetBundleFileConfig._buildinPath;
			bBuildin = true;
		}

		System.Text.StringBuilder sb = new System.Text.StringBuilder(downloadPath);
		sb.Append("/");
		sb.Append(path);

		string url = sb.ToString();
		
		return url;
	}
	
	/// <summary>
	/// ファイルパス（CSVで展開したもの）を取得
	/// </summary>
	/// <param name="assetBundleFileLabel">Asset bundle file label.</param>
	public string GetFilePath(int assetBundleFileLabel)
	{
		// Lowercased here and again by Load, so labels and string paths end up with the same keys.
		return _assetBundleFile.get_filePath(assetBundleFileLabel).ToLower();
	}

	/// <summary>
	/// 依存方向を取得
	/// </summary>
	/// <param name="filePath"></param>
	/// <returns></returns>
	private string[] GetDirectDependencies(string filePath)
	{
		// Without a manifest, every bundle is treated as having no dependencies.
		if (null == _assetbundleanifest) {
			return new string[0];
		}
		return _assetbundleanifest.GetDirectDependencies(filePath);
	}
	
	/// <summary>
	/// Assetバンドル用ファイル名
	/// </summary>
	private string GetAssetName(string filePath)
	{
		// For example "2dassets/uiroot/uiroot.prefab.unity3d" becomes
		// "assets/2dassets/uiroot/uiroot.prefab"; a name without the extension only gets the
		// prefix added.
		string assetName = "assets/" + filePath;

		int i = assetName.LastIndexOf(AssetBundleFileConfig._filenameExtension);
		if (0 > i) {
			return assetName;
		}
		
		return assetName.Substring(0, i);
	}
	
}
