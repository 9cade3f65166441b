/*
 * Drives the out-of-game screens after login. A static table pairs each PanelID with an asset
 * bundle label and a panel object. A queued coroutine loads the extra bundles and then the panel
 * bundles, builds each panel, and records its table index in _paneles. Once that coroutine sets
 * _initialized, Excute runs every frame, ticking the option and status objects, AP recovery, every
 * panel and the favorite character. Show, IsShow, IsHide and GetPanelInstance resolve ids through
 * _paneles, and Destroy requests unloads and queues a coroutine that clears waitDestory once every
 * bundle is gone.
 */
using System.Collections;
using UnityEngine;
using brivovio;
using System.Collections.Generic;
using System.IO;
using UI;

public class OutGameManager : TBsingleton<OutGameManager> {
    public enum PanelID {
		CommonHeader,
		CommonButton,
		CommonCharInfo,
		MainMenu,
		DirtPanel,
		MissionSelect,
		FormationWindow,
		InventoryWindow,
		StatusWindow,
		SongSelectWindow,
		EventRewardWindow,
        StoryRoot,
        StoryMain,
        StoryChar,
        StoryEvent,
        StoryPopup,
        StoryEventList,
        StoryScenario,

        ScenarioStart,
        ScenarioEnd,

        OptionMain,
        OptionUser,
        OptionSupport,
        OptionHelp,
        OptionMCngCode,
        OptionMCngPass,
        OptionMCngCheck,
        OptionMCngRoot,

        KanshaDialog,
        KanshaPanel,

        NursingCareGreat,
        NursingCare,
        NursingDanshi,
        NursingSumi,
        NursingStop,
        NursingUtsushi,
        NursingTree,
		NursingInfo,
		Nursing,

		ShopMain,
		RecoveryAp,
		PresentMain,

		//3期モデル
		RewardTreeList,
		RewardTree,
		TreeSquareRelease,
		RewardTreeOpen,
		RewardTreeCheckDlg,

		EquipSortDialog,
		EquipStillWin,
		EquipMain,
		EquipHaveCardListWin,
		EquipCostumeCardListWin,
		EquipEquipCardListWin,
		EquipDetailWin,
		EquipGrowWin,
		EquipGrowResultWin,
		EquipGrowStage,
		EquipSellCardDialog,
		EquipReleaseSlotDialog,
		EquipExtendHavNnumDialog,

        GachaMain,
        GachaDrawLotteries,
        GachaDrawLotteriesGold,
        GachaDrawLotteriesDaiza,
        GachaDrawLotteriesDaizaGold,
        GachaResult,
        GachaLucky,
        GachaOpenRare3Panel,
        GachaOpenRare4Panel,
        GachaOpenRare4,
        GachaPreviewCardPanel,

        LoginBonusWin,

        CharaOpenPanel,
        CharaOpenBG,

        BeginnerMissionWindow,

        /// <summary>
        /// Count marker; it has no entry in _resources and so never reaches _paneles.
        /// </summary>
        NumOfPanel,
    };
    /// <summary>
    /// Set from the user's favoriteCharId during Initialize; getCurrentChara and setCurrentChara
    /// read and replace it.
    /// </summary>
    private int currentCharId;

    #region Panele関連

    /// <summary>
    /// Ties a PanelID to the asset bundle label passed to Load, Get and Unload, and to the panel
    /// object built from that bundle.
    /// </summary>
    private class PanelResource {
        public PanelID  _id;
        public int      _abLabel;
        public PanelBase    _panel;
        public PanelResource(PanelID id, int abLabel, PanelBase panel) { _id = id; _abLabel = abLabel; _panel = panel; }
    }

    /// <summary>
    /// Static, so these panel objects are made once and reused by every Initialize and Destroy
    /// cycle. The order here, not the enum order, sets the index stored in _paneles. Each PanelID
    /// may appear only once, because setup adds ids to a Dictionary with Add.
    /// </summary>
    private static readonly PanelResource[] _resources = new PanelResource[]
	{
        new PanelResource(PanelID.CommonHeader,     30, new ogComHeader()),
		new PanelResource(PanelID.CommonButton,		31, new ogComBtn()),
		new PanelResource(PanelID.CommonCharInfo,	32, new ogComChrInfo()),
		new PanelResource(PanelID.MainMenu,			21, new MainMenuPanel()),
		new PanelResource(PanelID.DirtPanel,		34, new DirtPanel2()),
		new PanelResource(PanelID.MissionSelect,	24, new MissionSelectPanel()),
        new PanelResource(PanelID.FormationWindow,  25, new FormationWindow2()),
		new PanelResource(PanelID.InventoryWindow,	27, new InventoryWindow()),
		new PanelResource(PanelID.StatusWindow,		26, new StatusWindow()),
		new PanelResource(PanelID.SongSelectWindow,	104, new SongSelectWindow()),
		new PanelResource(PanelID.EventRewardWindow,53, new EventRewardWindow()),
        new PanelResource(PanelID.StoryRoot,        35, new story_rootPnl()),
        new PanelResource(PanelID.StoryMain,        36, new story_mainPnl()),
        new PanelResource(PanelID.StoryChar,        37, new story_charaPnl()),
        new PanelResource(PanelID.StoryEvent,       38, new story_eventPnl()),
        new PanelResource(PanelID.StoryPopup,       39, new story_PopUpPnl()),
        new PanelResource(PanelID.StoryEventList,   40, new story_eventlistPnl()),
        new PanelResource(PanelID.StoryScenario,    41, new story_scenarioPnl()),
        new PanelResource(PanelID.ScenarioStart,    42, new scenario_startPnl()),
        new PanelResource(PanelID.ScenarioEnd,      43, new scenario_endPnl()),
        new PanelResource(PanelID.OptionMain,       74, new Option_mainPnl()),
        new PanelResource(PanelID.OptionUser,       75, new Option_UserPnl()),
        new PanelResource(PanelID.OptionSupport,    76, new Option_SupportPanel()),
        new PanelResource(PanelID.OptionHelp,       77, new Option_HelpPanel()),
        new PanelResource(PanelID.OptionMCngCode,   79, new Option_McngCode()),
        new PanelResource(PanelID.OptionMCngPass,   80, new Option_McngPass()),
        new PanelResource(PanelID.OptionMCngCheck,  78, new Option_McngCheck()),
        new PanelResource(PanelID.OptionMCngRoot,   81, new Option_McngRoot()),
        new PanelResource(PanelID.KanshaDialog,     52, new KanshaDialogPanel()),
        new PanelResource(PanelID.KanshaPanel,      51, new KanshaPanel()),
        new PanelResource(PanelID.NursingCareGreat, 69, new CareGreatPanel()),
        new PanelResource(PanelID.NursingCare,      70, new CarePanel()),
        new PanelResource(PanelID.NursingDanshi,    44, new NursingDanshiPanel()),
        new PanelResource(PanelID.NursingSumi,      45, new NursingSumiPanel()),
        new PanelResource(PanelID.NursingStop,      46, new NursingStopPanel()),
        new PanelResource(PanelID.NursingUtsushi,   47, new NursingUtsushiPanel()),
        new PanelResource(PanelID.NursingTree,      48, new NursingTreePanel()),
		new PanelResource(PanelID.NursingInfo,		49, new NursingInfoPanel()),
		new PanelResource(PanelID.Nursing,			22, new NursingPanel()),
        new PanelResource(PanelID.ShopMain,         72, new ShopPanel()),
        new PanelResource(PanelID.RecoveryAp,       72, new RecoveryApPanel()),
        new PanelResource(PanelID.PresentMain,      73, new PresentPanel()),
		//3期モデル
		new PanelResource(PanelID.RewardTreeList,	105, new UIRewardTreeSelectPanel()),
		new PanelResource(PanelID.RewardTree,		109, new UIRewardTreeMainPanel()),
		new PanelResource(PanelID.TreeSquareRelease, 106, new UITreeSquareReleaseDlgPanel()),
		new PanelResource(PanelID.RewardTreeOpen,	107, new UIRewardTreeOpenPanel()),
		new PanelResource(PanelID.RewardTreeCheckDlg, 108, new UITreeSquareCheckDlgPanel()),

		new PanelResource(PanelID.EquipSortDialog,  116, new EquipSortWindow()),
		new PanelResource(PanelID.EquipStillWin,    117, new EquipCardStillWindow()),
		new PanelResource(PanelID.EquipMain,        118, new EquipMainPanel()),
		new PanelResource(PanelID.EquipHaveCardListWin,119, new EquipHaveCardListWindow()),
		new PanelResource(PanelID.EquipCostumeCardListWin,120, new EquipCostumeListWindow()),
		new PanelResource(PanelID.EquipEquipCardListWin,121, new EquipEquipCardListWindow()),
		new PanelResource(PanelID.EquipDetailWin,122, new EquipCardDateilWindow()),
		new PanelResource(PanelID.EquipGrowWin,        123, new EquipCardGrowWindow()),
		new PanelResource(PanelID.EquipGrowResultWin,   125, new EquipCardGrowResultWindow()),
		new PanelResource(PanelID.EquipGrowStage,     126, new EquipCardGrowStagePnl()),
		new PanelResource(PanelID.EquipSellCardDialog, 127, new EquipSellCardWindow()),
        new PanelResource(PanelID.EquipReleaseSlotDialog, 127, new EquipReleaseSlotWindow()),
		new PanelResource(PanelID.EquipExtendHavNnumDialog,128, new EquipExtendHaveNumWindow()),

        new PanelResource(PanelID.GachaMain,        88, new GachaPanel()),	
        new PanelResource(PanelID.GachaDrawLotteries, 89, new GachaDrawLotteriesPanel()),
        new PanelResource(PanelID.GachaDrawLotteriesGold, 90, new GachaDrawLotteriesPanel()),
        new PanelResource(PanelID.GachaDrawLotteriesDaiza, 91, new GachaDrawLotteriesDaiza()),
        new PanelResource(PanelID.GachaDrawLotteriesDaizaGold, 92, new GachaDrawLotteriesDaiza()),
        new PanelResource(PanelID.GachaResult, 93, new GachaResultPanel()),
        new PanelResource(PanelID.GachaLucky, 94, new GachaLuckyPanel()),
        new PanelResource(PanelID.GachaOpenRare3Panel, 95, new GachaOpenRare3Panel()),
        new PanelResource(PanelID.GachaOpenRare4Panel, 97, new GachaOpenRare4Panel()),
        new PanelResource(PanelID.GachaPreviewCardPanel, 99, new GachaPreviewCardPanel()),

        new PanelResource(PanelID.CharaOpenPanel, 85, new CharaOpenPanel()),
        new PanelResource(PanelID.CharaOpenBG,    84, new CharaOpenBG()),

        new PanelResource(PanelID.BeginnerMissionWindow, 28, new BeginnerMissionWindow()),
		new PanelResource(PanelID.LoginBonusWin,	   129, new LoginBonusWindow()),

    };
    /// <summary>
    /// Maps a PanelID to its index in _resources; filled one entry per frame during setup and set
    /// to null by Destroy.
    /// </summary>
    private Dictionary<PanelID, int>	_paneles;

    /// <summary>
    /// Bundle labels loaded and awaited before any panel bundle and unloaded with them in Destroy;
    /// no panel is built from them.
    /// </summary>
    private static readonly int[]	_effetResources = new int[] {
        62, 63, 64,

        54, 55, 56, 57, 58, 59, 60, 61,

        66, 67, 82, 83,

        50, 71,

        130, 131, 132, 133,
        86, 87,
        100, 101, 102, 103,
        189, 191,
    };
    #endregion

    #region ログイン直後　初期化

    private OutGame.OptionUser  _optionUser;
    private OutGame.Status      _status;
    private bool				_initialized = false;
    public OutGame.Status Status { get { return _status; } }
    /// <summary>
    /// Becomes true only at the end of InitialSetupCoroutine; Excute does nothing until then.
    /// </summary>
    public bool initialized { get { return _initialized; } }

	///<summary>
	///インスタンスの作成
	/// </summary>
	public static OutGameManager CreateInstance() {
		// Each call runs Initialize on the singleton again, which replaces the dictionary and
		// queues another setup.
		OutGameManager	ins = OutGameManager.Instance;
		ins.Initialize();
		return ins;
	}


	private void Initialize() {
        // 画像データから表示させるキャラクターを判定し、currentCharIdに格納する。
        initCurrentChara();

        _optionUser = new OutGame.OptionUser();
        _status = new OutGame.Status();

		// Reset before the setup task is queued, so callers polling initialized wait for this run.
		_paneles = new Dictionary<PanelID, int>();
		_initialized	= false;
		// Setup runs later as a task. FavoriteCharacter and TutorialManager are started after it
		// is queued, and the coroutine waits for both initialized flags before it finishes.
		TBsingleton<TaskWorker>.Instance.AddTask( InitialSetupCoroutine(), false );
		
		// お気に入りキャラクターの初期化処理を呼び出す
		FavoriteCharacter.CreateInstance();
		//チュートリアル管理クラスの初期化処理を呼び出す
		TutorialManager.Instance.Initialize();
	}

	private IEnumerator InitialSetupCoroutine() {
		//予備
		for( int i = 0; i < _effetResources.Length; ++ i ) {
			// Every load request is issued before any is awaited in the next loop, so no request
			// has to wait for an earlier bundle to finish.
			AssetBundleFileManager.Instance.Load( _effetResources[i] );
		}
		
		for( int i = 0; i < _effetResources.Length; ++ i ) {
			int	errorno = 0;
			// Polls once per frame; the loop ends only when IsLoaded2 returns true.
			while( !AssetBundleFileManager.Instance.IsLoaded2( _effetResources[i], out errorno ) ) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
		}

        //ペイン読み込みリクエスト
        for ( int i = 0; i < _resources.Length; ++i ) {
			// Panel bundles are requested only after every extra bundle has loaded.
			AssetBundleFileManager.Instance.Load( _resources[i]._abLabel );
        }

        //ペインの読み込み
        for ( int i = 0; i < _resources.Length; ++i ) {
            int errorno = 0;
			while( !AssetBundleFileManager.Instance.IsLoaded2( _resources[i]._abLabel, out errorno ) ) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
		}

		//ペイン展開
		for( int i = 0; i < _resources.Length; ++ i ) {
            GameObject go = AssetBundleFileManager.Instance.Get<GameObject>( _resources[i]._abLabel, false );
            // A panel is built only when its bundle yields a GameObject, but its id is still added
            // to _paneles below.
            if ( null != go && _resources[i]._panel != null ) {
                _resources[i]._panel.Create(go);
            }
			_paneles.Add( _resources[i]._id, i );
			yield return TBUnityUtility.WaitForEndOfFrame;
		}
		
		// 同期処理完了待ち
		while( !FavoriteCharacter.Instance.initialized ) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}
		while( !TutorialManager.Instance.initialized ) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// Derives the countdown and calc AP from the stored timestamp before Excute starts calling
		// RecoveryAP.
		InitRecovery();

		_initialized = true;
		yield return TBUnityUtility.WaitForEndOfFrame;
	}

	#endregion

	#region 終了処理
    public void     Destroy() {
        // Cleared first so Excute stops touching the panels and objects released below.
        _initialized = false;

		// Stays true until DestoryCorutine sees every bundle unloaded; callers can poll it before
		// loading again.
		waitDestory = true;
		
		TutorialManager.Instance.ClearResource();
		FavoriteCharacter.Instance.Destroy();
		
		for( int i = 0; i < _effetResources.Length; ++ i ) {
			AssetBundleFileManager.Instance.Unload( _effetResources[i] );
		}

		for ( int i = 0; i < _resources.Length; ++i ) {
			var res = _resources[i];
			AssetBundleFileManager.Instance.Unload( res._abLabel );
            // Panel objects stay in the static table after Destroy, so a later Initialize calls
            // Create on them again with freshly loaded bundles.
            res._panel.Destroy();
        }
		_paneles.Clear();
		// From here until Initialize creates a new dictionary, Show, IsShow, IsHide and
		// GetPanelInstance cannot resolve any id.
		_paneles = null;

        _optionUser = null;
        _status     = null;

		TBsingleton<TaskWorker>.Instance.AddTask( DestoryCorutine(), false );
    }
    public bool waitDestory{ get; private set; }
    /// <summary>
    /// Waits frame by frame for the extra bundles and then for the panel bundles to report
    /// unloaded, in the order the unloads were requested.
    /// </summary>
    private IEnumerator DestoryCorutine() {
		
		for( int i = 0; i < _effetResources.Length; ++ i ) {
			while( !AssetBundleFileManager.Instance.IsUnloaded( _effetResources[i] ) ) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
		}
		
		for ( int i = 0; i < _resources.Length; ++i ) {
			while( !AssetBundleFileManager.Instance.IsUnloaded( _resources[i]._abLabel ) ) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
		}

		waitDestory	= false;
	}
	#endregion

	public void Excute(float deltaTime) {
        if(!_initialized) {
            return;
        }
        _optionUser.Execute(deltaTime);
        _status.Execute(deltaTime);

		RecoveryAP(deltaTime);

		// Update is called on every panel in the table each frame; this loop does not check
		// whether the panel is shown.
		for ( int i = 0; i < _resources.Length; ++i ) {
			var res = _resources[i];
			if ( res != null && res._panel != null ) {
				res._panel.Update();
			}
		}

		// お気に入りキャラクター情報の処理更新
		brivovio.TBsingleton<FavoriteCharacter>.Instance.Excute(deltaTime);
	}

	#region パブリック
	public void     Show( PanelID id, bool hide = false, int option = 0 ) {
		// Throws KeyNotFoundException for an id not in _paneles, such as NumOfPanel, or any id
		// whose panel has not yet been registered during setup.
		int	n = _paneles[id];
		_resources[n]._panel.Show( hide, option );
	}
	public bool     IsShow( PanelID id ) {
		int	n = _paneles[id];
		// Reports the panel's ready flag rather than checking visibility itself.
		return ( _resources[n]._panel.ready );
	}
	public bool     IsHide( PanelID id ) {
		int	n	= _paneles[id];
		return ( !_resources[n]._panel.active );
	}
    public T    GetPanelInstance<T>(PanelID id) where T : PanelBase {
		int	n = _paneles[id];
		// The as cast yields null when the stored panel is not a T.
		return _resources[n]._panel as T;
    }
	public void	ShowOptionUser() {
		_optionUser.Show();
	}
	public bool IsOptionUserFinished { get { return _optionUser.isFinished; } }

	/// <summary>
	/// Returns the Unix time at which AP will be full: the AP-update time plus one apUpTime for
	/// each missing point, where missing is max AP minus (ap - calc). With max 50, ap 40, calc 0
	/// and apUpTime 300, that is updatedAt + 3000. It returns 0 when no point is missing.
	/// </summary>
	private long GetFullApAt( int apUpTime ) {
		long ret = 0;
		int calcap = UserInfoManger.Instance.GetAp() - UserInfoManger.Instance.GetCalcAp();
		int level = UserInfoManger.Instance.GetLevel();
		int maxap = UserInfoManger.Instance.GetMaxAp( level );
		if ( maxap > calcap ) {
			ret = UserInfoManger.Instance.GetApUpdatedAt() + ( maxap - calcap ) * apUpTime;
		}
		return ret;
	}

	/// <summary>
	/// Works out how many points have come back since the AP-update time and how long until the
	/// next one. t starts as the points missing from ap - calc, and each period still left before
	/// fullap is subtracted from it. Example: max 50, ap 40, calc 0, apUpTime 300 and now at
	/// updatedAt + 1000. Then nt is 2000, the countdown is 1999 % 300 + 1 = 200, c is 7, and calc
	/// is 10 - 7 = 3.
	/// </summary>
	public void InitRecovery() {
		_recoveryCountdown = 0;
		int level = UserInfoManger.Instance.GetLevel();
		int maxap = UserInfoManger.Instance.GetMaxAp( level );
		int ap = UserInfoManger.Instance.GetAp();
		if ( maxap > ap ) {
			// Value under key 0 of the common table, used as seconds per point because it is
			// compared with differences of Unix seconds.
			int apUpTime = TBDBManager.Instance._commonKeyValueTableAccessor.get_value( 0 );
			long fullap = GetFullApAt( apUpTime );
			int calc = UserInfoManger.Instance.GetCalcAp();
			int apsa = ap - calc;
			int t = maxap - apsa;
			long nt = fullap - LocalTimeUtility.GetNowUnixTimeStamp();
			// When fullap is already past, t keeps every missing point, the countdown stays 0, and
			// calc fills AP to max.
			if ( 0 < nt ) {
				// With less than one period left, that remainder becomes the countdown and only
				// one point is still pending.
				if ( apUpTime > nt ) {
					_recoveryCountdown = (int)nt;
					--t;
				} else {
					// On a whole multiple the next point is a full period away, not due now.
					_recoveryCountdown = Mathf.Clamp( (float)( ( nt - 1 ) % apUpTime + 1 ), 0f, apUpTime );
					int c = (int)( ( nt - 1 ) / apUpTime ) + 1;
					t -= c;
				}
			}
			
			// The clamp keeps calc non-negative and keeps (ap - calc) + calc at or below max AP.
			calc = Mathf.Clamp( t, 0, maxap - ( ap - calc ) );
			UserInfoManger.Instance.SetCalcAp( calc );
		}
	}
	public int GetRecoveryTime() {
		return (int)_recoveryCountdown;
	}

	/// <summary>
	/// While AP is below max, deltaTime is subtracted from the countdown. When it reaches 0, one
	/// point is added to calc, capped as in InitRecovery, and the countdown restarts at a full
	/// period unless AP is now full.
	/// </summary>
	private void RecoveryAP( float deltaTime ) {
		int level = UserInfoManger.Instance.GetLevel();
		int maxap = UserInfoManger.Instance.GetMaxAp( level );
		int ap = UserInfoManger.Instance.GetAp();
		if ( maxap > ap ) {
			_recoveryCountdown -= deltaTime;
			if ( 0f >= _recoveryCountdown ) {
				int calc = UserInfoManger.Instance.GetCalcAp();
				calc = Mathf.Clamp( calc + 1, 0, maxap - ( ap - calc ) );
				UserInfoManger.Instance.SetCalcAp( calc );
				
				// Read again after SetCalcAp to test whether the new point brought AP to max.
				ap = UserInfoManger.Instance.GetAp();
				if ( maxap - ap == 0 ) {
					_recoveryCountdown = 0;
				} else {
					_recoveryCountdown = TBDBManager.Instance._commonKeyValueTableAccessor.get_value( 0 );
				}
			}
		}
	}
	/// <summary>
	/// Seconds until the next point; 0 when AP is full or the full-AP time has already passed.
	/// </summary>
	private float	_recoveryCountdown;
	#endregion
	#region 仮
	/// <summary>
    /// 画像データから表示させるキャラクターを判定し、表示させる。
    /// </summary>
	private void initCurrentChara() {
        // お気に入りキャラのIDを持ってくる
        int charaId = UserInfoManger.Instance.GetUserData().favoriteCharId;
        setCurrentChara( charaId );
    }
	
	public int getCurrentChara() {
		return currentCharId;
	}

	public void setCurrentChara( int charaId ) {
		currentCharId = charaId;
	}
	#endregion
}
