/*
 * Tracks tutorial progress in a static flag array and drives the tutorial dialog and guides.
 * ResetProgress rebuilds the flags from a persisted progress value from 0 to 4. The cleared stage
 * is the last flag of the leading run of true flags, and the stage to show is the one after it.
 * Initialize must run before ShowDialg, because ShowDialg uses the dialog that SetupCorutine
 * creates. Loading, showing and hiding each run as TaskWorker coroutines that coordinate through
 * createGuid and _tutorialGuide.
 */
using System.Collections;
using System.Collections.Generic;
using brivovio;
using UI;
using UnityEngine;

public class TutorialManager : TBsingleton<TutorialManager> {

	public enum Flow
	{
		Prologue,
		MainMenu,
		MissionSelect,
		Nursing,
		Gacha,
	}
	
	private class Resource
	{
		public int				_guideResourceLabel;
		public TutorialGuidBase	_guideClass;
		
		public Resource( int label, TutorialGuidBase guidClass ) {
			_guideResourceLabel = label;
			_guideClass			= guidClass;
		}
	}
	
	public enum No
	{
		None = -1,
		Init,
		Start,
		Mission,
		InGame,
		Nursing,
		Sumi,
		Home,
		Gacha,
		GachaPlay,
		GachaHome,
		Equipment,
		Beginner,
		Clear,
	}

	/// <summary>
	/// Length is (int)No.Clear, which is 12, so there are flags for Init through Beginner and none
	/// for Clear; being static, the flags are shared by every instance.
	/// </summary>
	private static bool[] _clearFlgs = new bool[(int)No.Clear];
	
	private Dictionary<No, Resource> _guideResources;
	
	/// <summary>
	/// Stages without an entry (Init, Equipment, Beginner) load no guide. Each guide object is
	/// created once and reused every time its stage is shown. GachaHome reuses the same bundle
	/// label as Home.
	/// </summary>
	public TutorialManager () {
		Dictionary<No, Resource> tbl = new Dictionary<No, Resource>();
		tbl.Add( No.Start,		new Resource( 2, new TutorialGuid01() ) );
		tbl.Add( No.Mission,	new Resource( 3, new TutorialGuid02() ) );
		tbl.Add( No.InGame,		new Resource( 0, null ) ) ;
		tbl.Add( No.Nursing,	new Resource( 4, new TutorialGuid04() ) );
		tbl.Add( No.Sumi,		new Resource( 5, new TutorialGuid05() ) );
		tbl.Add( No.Home,		new Resource( 6, new TutorialGuid06() ) );
		tbl.Add( No.Gacha,		new Resource( 7, new TutorialGuid07() ) );
		tbl.Add( No.GachaPlay,	new Resource( 8, new TutorialGuid08() ) );
		tbl.Add( No.GachaHome,	new Resource( 6, new TutorialGuid09() ) );
		_guideResources = tbl;
	}
	
	
	/// <summary>
	/// Each persisted value sets a prefix of the flags. For example, 2 sets indexes 0 to 3, so the
	/// cleared stage is InGame and Nursing is shown next. Any other value leaves the flags
	/// unchanged.
	/// </summary>
	private void ResetProgress() {
		switch( brivovio.TBsingleton<UserInfoManger>.Instance.GetTutorialProgress() 	)
		{
		case 0:
			for (int i = 0; i < _clearFlgs.Length; i++) {
				_clearFlgs[i] = false;
			}
			break;
		case 1:
			for (int i = 0; i < _clearFlgs.Length; i++) {
				// only Init is cleared
				if( i <= (int)No.Init )
					_clearFlgs[i] = true;
				else
					_clearFlgs[i] = false;
			}
			break;
		case 2:
			for (int i = 0; i < _clearFlgs.Length; i++) {
				// up to InGame is cleared
				if( i <= (int)No.InGame ) _clearFlgs[i] = true;
				else _clearFlgs[i] = false;
			}
			break;
		case 3:
			for (int i = 0; i < _clearFlgs.Length; i++) {
				// up to Home is cleared
				if( i <= (int)No.Home ) _clearFlgs[i] = true;
				else _clearFlgs[i] = false;
			}
			break;
		case 4:
			for (int i = 0; i < _clearFlgs.Length; i++) {
				_clearFlgs[i] = true;
			}
			break;
		default:
			break;
		}
	}

	public bool initialized { get; private set; }
	public void Initialize() {
		initialized = true;
		
		// ResetProgress must come first, because IsTutorialFinished reads the flags it sets.
		ResetProgress ();
		if( !IsTutorialFinished() ) {
			initialized = false;
			TBsingleton<TaskWorker>.Instance.AddTask( 
				SetupCorutine(), false );
		}
	}

	IEnumerator SetupCorutine() {
		// ClearResource unloads this same label, so the two numbers must match.
		int resDlg = 9;
		TBsingleton<AssetBundleFileManager>.Instance.Load( resDlg );
		yield return TBUnityUtility.WaitForEndOfFrame;
		
		int errorno = 0;
		// This polls every frame until the bundle reports loaded; errorno is not inspected.
		while( !TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2( resDlg, out errorno ) ) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}
		
		GameObject go = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( resDlg );
		_tutorialDlg = new TutorialDialog();
		_tutorialDlg.Create (go);

		initialized = true;
	}
	
	/// <summary>
	/// Marks the manager uninitialized, so Initialize must run again before the dialog is used.
	/// </summary>
	public void ClearResource() {
		initialized = false;

		// 破棄していいものはここでやる
		if( null != _tutorialDlg ) {
			_tutorialDlg.Destroy();
		}
		_tutorialDlg = null;
		
		int resDlg = 9;
		int errorno = 0;
		if( TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2( resDlg, out errorno ) ) {
			TBsingleton<AssetBundleFileManager>.Instance.Unload( resDlg );
		}
	}

	public TBflow flow { get; set; }

	private TutorialDialog _tutorialDlg;
	private TutorialGuidBase _tutorialGuide;
	
	public void ShowDialg(TBflow tbflow) {
		createGuid = false;
		flow = tbflow;
		
		No clear = GetClearTutorialStage ();
		// The next stage is the cleared one plus one. With nothing cleared, that is -1 + 1, which
		// is Init.
		No showNo = (No)((int)clear + 1);

		_tutorialGuide = null;
		// The guide load is queued first, and OnShowGuide waits on the createGuid flag that this
		// load sets.
		TBsingleton<TaskWorker>.Instance.AddTask(
			LoadGuildeResoruce(showNo), false );

		// These stages skip the dialog, so the guide is shown as soon as it finishes loading.
		if( No.Sumi == showNo ||
			No.Home == showNo ||
			No.GachaPlay == showNo ||
			No.GachaHome == showNo )
		{
			// 初回ダイアログは表示しないので一気にやる
			// Prepare Guide
			TBsingleton<TaskWorker>.Instance.AddTask(
				OnShowGuide(), false );
		}
		else
		{
			// ダイアログは直接表示
			// ダイアログを閉じたらガイド表示
			_tutorialDlg.SetButtonC( new EventDelegate.Callback( OnClose ) );
			// Here closing the dialog fires OnClose, which queues OnShowGuide.
			_tutorialDlg.tutorialNo = showNo;
			_tutorialDlg.Show();
		}

		// The tutorial-start KPI fires each time Start is the stage shown.
		if( No.Start == showNo ) {
			Kpi.KpiManager.sendKPI (Kpi.KpiManager.EVENT.TutorialStart);
		}
	}

	#region behaviour
	public bool IsShowGuid() {
		return createGuid;
	}
	
	public bool IsShowDialog() {
		return _tutorialDlg.ready;
	}
	
	public bool IsHideDialog() {
		return _tutorialDlg.isHide;
	}

	void OnClose() {
		// Gudeを表示する
		TBsingleton<TaskWorker>.Instance.AddTask(
			OnShowGuide(), false );
	}
	public void OnCloseGuide() {
		TBsingleton<TaskWorker>.Instance.AddTask(
			OnHideGuide(), false );
	}
	
	IEnumerator OnShowGuide() {
		// Waits for LoadGuildeResoruce to set createGuid; _tutorialGuide can still be null, and
		// then nothing is shown.
		while( false == createGuid ) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}
		
		if( _tutorialGuide != null ) {
			_tutorialGuide.Show();
		}
	}
	
	IEnumerator OnHideGuide() {
		// Chek status, Guide is starting?
		if( null == _tutorialGuide ) {
			createGuid = false;
			yield break;
		}

		// Show(true) starts hiding the guide; it is destroyed only once it reports inactive.
		_tutorialGuide.Show(true);
		
		// wait to delete finish
		yield return TBUnityUtility.WaitForEndOfFrame;
		while( _tutorialGuide.active ) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}
	
		_tutorialGuide.Destroy();
		_tutorialGuide = null;
		createGuid = false;
	}
	
	// 生成フラグがあってからDestroyまでの間

	bool createGuid { get; set; }

	IEnumerator LoadGuildeResoruce( No	no ) {	// 読み込むべきガイドリソースを検索してロード
		Resource res;
		if( !_guideResources.TryGetValue( no, out res ) ) {
			// Don't needed
			createGuid = true;
			yield break;
		}
		
		int asbfLabel = res._guideResourceLabel;
		TBsingleton<AssetBundleFileManager>.Instance.Load( asbfLabel );
		yield return TBUnityUtility.WaitForEndOfFrame;
		
		int errorno = 0;
		while( !TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2( asbfLabel, out errorno ) ) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}
		
		{
			GameObject go = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( asbfLabel );
			_tutorialGuide = res._guideClass;
			// The guide takes flow as it is when loading completes, not when ShowDialg was called.
			_tutorialGuide.flow = flow;
			_tutorialGuide.SetCallback( new EventDelegate.Callback( OnCloseGuide ) );
			_tutorialGuide.Create(go);

			createGuid = true;
		}

	}
	#endregion


	#region progress
	/// <summary>
	/// Maps each screen flow to the next stages it hosts. Prologue matches only Init, so it is true
	/// only when nothing has been cleared.
	/// </summary>
	public static bool IsTutorial( Flow flow ) {
		No clear = GetClearTutorialStage ();
		No showNo = (No)((int)clear + 1);
		bool result = false;

		switch( flow )
		{
		case Flow.Prologue:	// 共通で表示フラグ見て
			if( showNo == No.Init )
				result = true;
			break;
		case Flow.MainMenu:
			if( showNo == No.Start 		||	// Mission
				showNo == No.Nursing 	||	// Item
				showNo == No.Gacha 		||	// Gacha
				showNo == No.Equipment 	||	// Equpment
				showNo == No.Beginner 	)	// Clear
				result = true;
			break;
		case Flow.MissionSelect:
			if( showNo == No.Mission )
				result = true;
			break;
		case Flow.Nursing:
			if( showNo == No.Sumi ||	// Sumi
				showNo == No.Home 	)		// Home
				result = true;
			break;
		case Flow.Gacha:
			if( showNo == No.GachaPlay ||	// Gacity
				showNo == No.GachaHome 	)	// Gacity Result & Home
				result = true;
			break;
		}
		
		return result;
	}
	
	private static No GetClearTutorialStage () {
		int ret = -1;
		
		// The scan stops at the first false flag. Flags T,T,F,T give Start, and all true gives
		// Beginner.
		for( int i=0; i < _clearFlgs.Length; i++ ) {
			if( !_clearFlgs[i] ) {
				break;
			}
			ret = i;
		}
		
		return (No)ret;
	}
	
	// チュートリアル最後かどうか
	public static bool IsLastTutorial() {
		// True when everything through Equipment is cleared and Beginner is the only stage left.
		return ( No.Equipment == GetClearTutorialStage() );
	}

	public static bool IsTutorialFinished()  {
		return ( No.Beginner == GetClearTutorialStage() );
	}
	
	// クリアしたフラグを立てる
	public void ClearTutorial( No no ) {
		// Only four stages persist progress as 1 to 4. Flags for other stages live only in memory,
		// so ResetProgress falls back to the last persisted checkpoint.
		_clearFlgs[(int)no] = true;

		switch (no) {
		  case No.Start:
			brivovio.TBsingleton<UserInfoManger>.Instance.SetTutorialProgress(1);
			break;

		  case No.InGame:
			brivovio.TBsingleton<UserInfoManger>.Instance.SetTutorialProgress(2);
			break;

		  case No.Home:
			brivovio.TBsingleton<UserInfoManger>.Instance.SetTutorialProgress(3);
			break;

		  case No.GachaHome:
			brivovio.TBsingleton<UserInfoManger>.Instance.SetTutorialProgress(4);
			break;

			case No.Beginner:
			Kpi.KpiManager.sendKPI (Kpi.KpiManager.EVENT.TutorialEnd);
			break;
		}
	}

	// クリアフラグを戻す
	public void FailedRollbackTutorial( No no ) {
		// Steps the persisted progress back one checkpoint; for example, Home goes back to 2.
		// Other stages only clear their flag.
		_clearFlgs[(int)no] = false;

		switch (no) {
		case No.Start:
			brivovio.TBsingleton<UserInfoManger>.Instance.SetTutorialProgress(0);
			break;
		case No.InGame:
			brivovio.TBsingleton<UserInfoManger>.Instance.SetTutorialProgress(1);
			break;
		case No.Home:
			brivovio.TBsingleton<UserInfoManger>.Instance.SetTutorialProgress(2);
			break;
		case No.GachaHome:
			brivovio.TBsingleton<UserInfoManger>.Instance.SetTutorialProgress(3);
			break;
		}
	}
	#endregion
}
