/*
 * Drives a story-scene panel. Create instantiates the prefab, finds its child objects and builds
 * tweener lists for the title, two balloon styles, the message box, page icons, menu, menu buttons
 * and per-position character actions. Each animated part follows one pattern: a Show method starts
 * an in animation or queues a hide coroutine on TaskWorker, finish callbacks count completed
 * tweens and set or clear a ready flag, and the IsShow methods report that flag. Characters are
 * CharacterStand objects keyed by character id and parented under one of eleven position objects.
 * Create must run before any other call, and Hide tears the parts down in a fixed order, waiting
 * on each ready flag in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UI {
	/// <summary>
	/// Every Show/Hide pair below works through ready flags, which change only inside tween finish
	/// callbacks, so a flag lags behind the animation that is still running.
	/// </summary>
	public class story_scenarioPnl : PanelBase
	{
		UISprite _bg;
		GameObject _title;
		UILabel _titleName;
		/// <summary>
		/// In and out lists hold tweeners of one part; the matching counter is compared with the
		/// list's Count to decide when the whole animation has finished.
		/// </summary>
		List<UITweener> _twStageIns;
		List<UITweener> _twStageOuts;

		GameObject _ballonBase;
		GameObject _balloonShout;
		List<UITweener> _twBalloonShoutIns;
		List<UITweener> _twBalloonShoutOuts;
		GameObject _balloonNormal;
		List<UITweener> _twBalloonNormalIns;
		List<UITweener> _twBalloonNormalOuts;

		GameObject _message;
		List<UITweener> _twMessageIns;
		List<UITweener> _twMessageOuts;
		GameObject _speaker;
		UILabel _labelSpeaker;
		UILabel _labelMessage;

		GameObject _pageNext;
		List<UITweener> _twPageNextLoop;
		GameObject _pageDot;
		List<UITweener> _twPageDotLoop;
		GameObject _pageAuto;
		List<UITweener> _twPageAutoLoop;

		GameObject _menu;
		UIButton _menuButton;
		List<UITweener> _twMenuIns;
		List<UITweener> _twMenuOuts;
		/// <summary>
		/// Button tweeners sit on the menu object but use groups 3 and 4, separate from the menu's
		/// own groups 1 and 2.
		/// </summary>
		List<UITweener> _twButtonIns;
		List<UITweener> _twButtonOuts;
		UIButton _logButton;
		UISprite _autoSprite;
		UISprite _stopSprite;
		UIButton _skipButton;
		/// <summary>
		/// Depth given to whichever of the auto and stop sprites is active; the other one gets this
		/// value minus one.
		/// </summary>
		int _autoSpriteDepth;
		/// <summary>
		/// Set while the skip confirmation dialog is open and cleared by either dialog answer, by
		/// Show and by Hide.
		/// </summary>
		bool _waitSkip;

		bool _stageReady;
		int _countInFinishedStage;
		int _countOutFinishedStage;
		bool _balloonShoutReady;
		/// <summary>
		/// The balloon, message, stage and menu counters count up from zero, while the button
		/// counters count down to zero from the list size.
		/// </summary>
		int _countInFinishedBalloonShout;
		int _countOutFinishedBalloonShout;
		bool _balloonNormalReady;
		int _countInFinishedBalloonNormal;
		int _countOutFinishedBalloonNormal;
		bool _messageReady;
		int _countInFinishedMessage;
		int _countOutFinishedMessage;
		bool _menuReady;
		int _countInFinishedMenu;
		int _countOutFinishedMenu;
		bool _buttonReady;
		int _countInFinishedButton;
		int _countOutFinishedButton;
		/// <summary>
		/// Set by any single finishing tween of the current character action; no count is kept.
		/// </summary>
		bool _charActionFinished;

		/// <summary>
		/// Eleven slots, one per name in _posNames: one centre position, then five left and five
		/// right.
		/// </summary>
		GameObject[] _posObjs = new GameObject[11];
		Dictionary<int, CharacterStand> _characters = new Dictionary<int, CharacterStand>();
		/// <summary>
		/// An array of structs, so Create writes each element's fields in place through the index.
		/// </summary>
		CharActionAnimations[] _charActionAnimations = new CharActionAnimations[11];

		static readonly string[] _posNames = {
			"pos_C_00",
			"pos_L_01", "pos_L_02", "pos_L_03", "pos_L_04", "pos_L_05",
			"pos_R_06", "pos_R_07", "pos_R_08", "pos_R_09", "pos_R_10",
		};

		public story_scenarioPnl()
		{
		}

		public override void Create(GameObject go)
		{
			_panel		= Object.Instantiate<GameObject>(go);
			_panel.name	= go.name;
			// The copy is parented to the UI root without keeping world position and starts
			// inactive; Show activates it.
			_panel.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);
			_panel.SetActive(false);

			// ステージ
			_stageReady  = false;
			_twStageIns  = new List<UITweener>();
			_twStageOuts = new List<UITweener>();
			GameObject layer2D = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "2D_layer");
			_bg    = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(layer2D.transform, "BG");
			_title = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "Title");
			// The in list takes tween group 1 and the out list group 2, each with its own finish
			// callback; every animated part below repeats this pairing.
			AddAllTweenr(_title, 1, _twStageIns,  0f, new EventDelegate.Callback(OnInFinishedStage));
			AddAllTweenr(_title, 2, _twStageOuts, 1f, new EventDelegate.Callback(OnOutFinishedStage));
			_titleName = brivovio.TBmonoBehaviour.SearchTrnasform<UILabel>(_title.transform, "TitleName");
			_title.SetActive(false);

			// キャラ位置
			GameObject charaPos = brivovio.TBmonoBehaviour.SearchAssignPass(layer2D.transform, "null_charaPos");
			for(int i = 0; i < _posObjs.Length; ++i){
				// A missing position name in the prefab leaves a slot set to whatever
				// SearchAssignPass returns, and later position calls index this array directly.
				_posObjs[i] = brivovio.TBmonoBehaviour.SearchAssignPass(charaPos.transform, _posNames[i]);
			}
			for(int i = 0; i < _posObjs.Length; ++i){
				GameObject posObj = _posObjs[i];
				// Action ids 11 through 21 each get their own tweener list on every position
				// object, giving 11 x 11 lists in all.
				_charActionAnimations[i]._twCharAct11 = CreateCharActionTweens(posObj, 11);
				_charActionAnimations[i]._twCharAct12 = CreateCharActionTweens(posObj, 12);
				_charActionAnimations[i]._twCharAct13 = CreateCharActionTweens(posObj, 13);
				_charActionAnimations[i]._twCharAct14 = CreateCharActionTweens(posObj, 14);
				_charActionAnimations[i]._twCharAct15 = CreateCharActionTweens(posObj, 15);
				_charActionAnimations[i]._twCharAct16 = CreateCharActionTweens(posObj, 16);
				_charActionAnimations[i]._twCharAct17 = CreateCharActionTweens(posObj, 17);
				_charActionAnimations[i]._twCharAct18 = CreateCharActionTweens(posObj, 18);
				_charActionAnimations[i]._twCharAct19 = CreateCharActionTweens(posObj, 19);
				_charActionAnimations[i]._twCharAct20 = CreateCharActionTweens(posObj, 20);
				_charActionAnimations[i]._twCharAct21 = CreateCharActionTweens(posObj, 21);
			}

			// 吹き出し
			_ballonBase = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "BalloonBase");
			_ballonBase.SetActive(false);

			_balloonShoutReady  = false;
			_twBalloonShoutIns  = new List<UITweener>();
			_twBalloonShoutOuts = new List<UITweener>();
			_balloonShout = brivovio.TBmonoBehaviour.SearchAssignPass(_ballonBase.transform, "Balloon_shout");
			AddAllTweenr(_balloonShout, 1, _twBalloonShoutIns,  0f, new EventDelegate.Callback(OnInFinishedBalloonShout));
			AddAllTweenr(_balloonShout, 2, _twBalloonShoutOuts, 1f, new EventDelegate.Callback(OnOutFinishedBalloonShout));
			_balloonShout.SetActive(false);

			_balloonNormalReady  = false;
			_twBalloonNormalIns  = new List<UITweener>();
			_twBalloonNormalOuts = new List<UITweener>();
			_balloonNormal = brivovio.TBmonoBehaviour.SearchAssignPass(_ballonBase.transform, "Balloon_normal");
			AddAllTweenr(_balloonNormal, 1, _twBalloonNormalIns,  0f, new EventDelegate.Callback(OnInFinishedBalloonNormal));
			AddAllTweenr(_balloonNormal, 2, _twBalloonNormalOuts, 1f, new EventDelegate.Callback(OnOutFinishedBalloonNormal));
			_balloonNormal.SetActive(false);

			// メッセージ
			_messageReady  = false;
			_twMessageIns  = new List<UITweener>();
			_twMessageOuts = new List<UITweener>();
			// The message object is looked up under the balloon base, so it is active only while
			// SetStageName has turned the base on.
			_message = brivovio.TBmonoBehaviour.SearchAssignPass(_ballonBase.transform, "message");
			AddAllTweenr(_message, 1, _twMessageIns,  0f, new EventDelegate.Callback(OnInFinishedMessage));
			AddAllTweenr(_message, 2, _twMessageOuts, 1f, new EventDelegate.Callback(OnOutFinishedMessage));
			_message.SetActive(false);

			_speaker = brivovio.TBmonoBehaviour.SearchAssignPass(_message.transform, "Speaker");
			_speaker.SetActive(false);
			_labelSpeaker		= brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_speaker.transform, "SpeakerName");
			_labelSpeaker.text	= string.Empty;
			_labelMessage		= brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_message.transform, "Message");
			_labelMessage.color	= Color.white;
			_labelMessage.text	= string.Empty;

			// ページ送りアイコン
			_twPageNextLoop = new List<UITweener>();
			_pageNext = brivovio.TBmonoBehaviour.SearchAssignPass(_message.transform, "page_next");
			// Page icons use tween group 0 with no finish callback; they are started and stopped
			// directly rather than tracked by a ready flag.
			AddAllTweenr(_pageNext, 0, _twPageNextLoop, 0f, null);
			_pageNext.SetActive(false);

			_twPageDotLoop = new List<UITweener>();
			_pageDot = brivovio.TBmonoBehaviour.SearchAssignPass(_message.transform, "null_dot");
			AddAllTweenr(_pageDot, 0, _twPageDotLoop, 0f, null);
			_pageDot.SetActive(false);

			_twPageAutoLoop = new List<UITweener>();
			_pageAuto = brivovio.TBmonoBehaviour.SearchAssignPass(_message.transform, "page_auto");
			AddAllTweenr(_pageAuto, 0, _twPageAutoLoop, 0f, null);
			_pageAuto.SetActive(false);

			// メニュー
			_menuReady  = false;
			_twMenuIns  = new List<UITweener>();
			_twMenuOuts = new List<UITweener>();
			_menu = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_menu");
			AddAllTweenr(_menu, 1, _twMenuIns,  0f, new EventDelegate.Callback(OnInFinishedMenu));
			AddAllTweenr(_menu, 2, _twMenuOuts, 1f, new EventDelegate.Callback(OnOutFinishedMenu));
			_menu.SetActive(false);

			_menuButton = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_menu.transform, "btn_menu");
			EventDelegate.Set(_menuButton.onClick, new EventDelegate.Callback(OnClickMenu));

			GameObject btnObj = brivovio.TBmonoBehaviour.SearchAssignPass(_menu.transform, "null_btn_log");
			btnObj = brivovio.TBmonoBehaviour.SearchAssignPass(btnObj.transform, "btn_log");
			btnObj.SetActive(false);
			// The log sprite is read only to derive the depth shared by the auto and stop sprites.
			UISprite logSprite = btnObj.GetComponent<UISprite>();
			_logButton = btnObj.GetComponent<UIButton>();
			EventDelegate.Set(_logButton.onClick, new EventDelegate.Callback(OnShowLog));

			btnObj = brivovio.TBmonoBehaviour.SearchAssignPass(_menu.transform, "null_btn_auto");
			btnObj.SetActive(true);
			_autoSprite			= brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(btnObj.transform, "btn_auto");
			// Example: a log sprite at depth 10 gives the auto sprite depth 9 and the stop sprite
			// depth 8.
			_autoSpriteDepth	= logSprite.depth - 1;
			_autoSprite.depth	= _autoSpriteDepth;
			UIButton button = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(btnObj.transform, "btn_auto");
			EventDelegate.Set(button.onClick, new EventDelegate.Callback(OnAutoFeed));

			btnObj = brivovio.TBmonoBehaviour.SearchAssignPass(_menu.transform, "null_btn_stop");
			btnObj.SetActive(true);
			_stopSprite			= brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(btnObj.transform, "btn_stop");
			_stopSprite.depth	= _autoSpriteDepth - 1;
			button = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(btnObj.transform, "btn_stop");
			// Auto and stop buttons share one handler, so pressing either toggles auto feed.
			EventDelegate.Set(button.onClick, new EventDelegate.Callback(OnAutoFeed));

			btnObj = brivovio.TBmonoBehaviour.SearchAssignPass(_menu.transform, "null_btn_skip");
			_skipButton = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(btnObj.transform, "btn_skip");
			EventDelegate.Set(_skipButton.onClick, new EventDelegate.Callback(OnSkipMessage));

			_buttonReady  = false;
			_twButtonIns  = new List<UITweener>();
			_twButtonOuts = new List<UITweener>();
			// Menu buttons reuse the menu object for tweens; ShowButton and HideButton play these
			// groups directly instead of using PlayInOutAnimation.
			AddAllTweenr(_menu, 3, _twButtonIns,  0f, new EventDelegate.Callback(OnInFinishedButton));
			AddAllTweenr(_menu, 4, _twButtonOuts, 1f, new EventDelegate.Callback(OnOutFinishedButton));
		}

		/// <summary>
		/// Every action list reports to the same callback, so a finish from any position or action
		/// sets _charActionFinished.
		/// </summary>
		List<UITweener> CreateCharActionTweens(GameObject posObj, int actionId)
		{
			List<UITweener> tweens = new List<UITweener>();
			AddAllTweenr(posObj, actionId, tweens, 1f, new EventDelegate.Callback(OnCharActionFinished));
			return tweens;
		}

		/// <summary>
		/// With hide false the panel is shown at once and the skip, auto-feed and icon states are
		/// reset; with hide true the teardown is queued as a coroutine, and only when the panel is
		/// active.
		/// </summary>
		public override void Show(bool hide = false, int option = 0)
		{
			if(!hide){
				_panel.SetActive(true);
				_ready		= true;
				_waitSkip	= false;
				skipMessage	= false;
				autoFeed	= false;
				_autoSprite.depth	= _autoSpriteDepth;
				_stopSprite.depth	= _autoSpriteDepth - 1;
				_autoSprite.enabled	= true;
				_stopSprite.enabled	= false;
			}
			else if(_panel.activeSelf){
				// Hiding is asynchronous: the panel stays active until the Hide coroutine has
				// waited out every out animation.
				brivovio.TBsingleton<TaskWorker>.Instance.AddTask(Hide(), false);
			}
		}

		/// <summary>
		/// Removes all characters, then hides each part in turn: shout balloon, normal balloon,
		/// message, stage, menu. Each step waits for its ready flag to clear before the next
		/// begins.
		/// </summary>
		IEnumerator Hide()
		{
			// Keys are copied first because removing entries from a Dictionary while enumerating
			// it throws an InvalidOperationException.
			List<int> characterIds = new List<int>();
			foreach(KeyValuePair<int, CharacterStand> pair in _characters){
				characterIds.Add(pair.Key);
				// Passing true hides the stand, matching ShowCharacter, which hands the stand the
				// negated show flag.
				pair.Value.Show(true);
			}
			for(int i = 0; i < characterIds.Count; ++i){
				CharacterStand stand = _characters[characterIds[i]];
				stand.Destory();
				_characters.Remove(characterIds[i]);
			}

			ShowBalloonShout(false);
			while(IsShowBalloonShout()){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			ShowBalloonNormal(false);
			while(IsShowBalloonNormal()){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			ShowMessage(false);
			while(IsShowMessage()){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			ShowStage(false);
			while(IsShowStage()){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			ShowMenu(false);
			// ShowMenu(false) runs HideMenu, which first waits for the menu buttons to finish
			// hiding.
			while(IsShowMenu()){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			_waitSkip	= false;
			autoFeed	= false;
			_autoSprite.depth	= _autoSpriteDepth;
			_stopSprite.depth	= _autoSpriteDepth - 1;
			_autoSprite.enabled	= true;
			_stopSprite.enabled	= false;
			// Labels are cleared only after every animation has ended, so text stays visible while
			// parts fade out.
			_labelSpeaker.text	= null;
			_labelMessage.text	= null;
			_panel.SetActive(false);
		}

		/// <summary>
		/// A repeated id is ignored, so the existing stand and its position are kept; the stand
		/// file comes from the character parameter table rather than a costume.
		/// </summary>
		public void AddCharacter(int characterId)
		{
			if(_characters.ContainsKey(characterId)){
				return;
			}
			CharacterStand stand = new CharacterStand(characterId, 13);
			int standFile = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_StandBase01Set(characterId);
			GameObject standPrefab = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(standFile, false);
			// All stands start under the parent of the position objects; SetCharacterPos later
			// moves them under a specific slot.
			stand.Create(standPrefab, _posObjs[0].transform.parent, false);
			SetEmotions(stand);
			_characters.Add(characterId, stand);
		}

		/// <summary>
		/// Builds a stand from the costume table; unlike AddCharacter it neither checks nor
		/// registers the id, leaving that to the caller.
		/// </summary>
		CharacterStand CreateCharacterStand(int characterId, int costumeId)
		{
			CharacterStand stand = new CharacterStand(characterId, 13);
			DBaccessor.CharacterCostume_accessor costumeAccessor = brivovio.TBsingleton<TBDBManager>.Instance._characterCostumeAccessor;
			int standFile = costumeAccessor.get_StandBase01Set(costumeId);
			GameObject standPrefab = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(standFile, false);
			stand.Create(standPrefab, _posObjs[0].transform.parent, false);
			SetEmotions(stand);
			return stand;
		}

		// 表情の読み込み
		void SetEmotions(CharacterStand stand)
		{
			// Reads scenario parameters 55 to 67 inclusive, 13 entries, and stores them as emotion
			// slots 0 to 12 in that order.
			DBaccessor.ScenarioParam_accessor scenarioAccessor = brivovio.TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			int emotionId = 0;
			for(int paramId = 55; paramId <= 67; ++paramId){
				int emotionFile = scenarioAccessor.get_assetBundleFile(paramId);
				stand.SetEmotion(emotionId++, brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(emotionFile, false));
			}
		}

		/// <summary>
		/// Destroys any stand already registered for the id before creating the new one, so Add
		/// never meets a duplicate key; an unknown id simply gets a new stand.
		/// </summary>
		public void ChangeCostume(int characterId, int costumeId)
		{
			CharacterStand stand;
			if(_characters.ContainsKey(characterId)){
				stand = _characters[characterId];
				stand.Destory();
				_characters.Remove(characterId);
			}
			stand = CreateCharacterStand(characterId, costumeId);
			_characters.Add(characterId, stand);
		}

		public void ShowDispStory(bool show)
		{
			// The OutGameManager call takes a hide flag, so show is negated.
			brivovio.TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.ScenarioStart, !show, 0);
		}

		public void ShowDispToBeContinued(bool show)
		{
			brivovio.TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.ScenarioEnd, !show, 0);
		}

		/// <summary>
		/// An empty name skips the title animation, but the menu and balloon base are turned on
		/// either way, so this call must come before any balloon or message is shown.
		/// </summary>
		public void SetStageName(string stage)
		{
			_titleName.text = stage;
			if(0 < _titleName.text.Length){
				ShowStage(true);
			}
			ShowMenu(true);
			_ballonBase.SetActive(true);
		}

		/// <summary>
		/// Type 2 selects the shout balloon and any other value the normal one; the unused style is
		/// hidden first. Hiding closes both styles, and the message box always follows show.
		/// </summary>
		public void ShowBalloon(bool show, int type)
		{
			if(show){
				if(type == 2){
					ShowBalloonNormal(!show);
					ShowBalloonShout(show);
				}
				else{
					ShowBalloonShout(!show);
					ShowBalloonNormal(show);
				}
			}
			else{
				ShowBalloonNormal(show);
				ShowBalloonShout(show);
			}
			ShowMessage(show);
		}

		/// <summary>
		/// True only after the message in animation and at least one balloon in animation have
		/// fully finished.
		/// </summary>
		public bool IsShowBalloon()
		{
			if(!IsShowMessage()){
				return false;
			}
			if(!IsShowBalloonShout() && !IsShowBalloonNormal()){
				return false;
			}
			return true;
		}

		/// <summary>
		/// An empty name hides the speaker plate; the plate's state at the time of the message
		/// finish callbacks changes how many tweens they wait for.
		/// </summary>
		public void ShowSpeakerName(string speaker)
		{
			_labelSpeaker.text = speaker;
			_speaker.SetActive(1 <= speaker.Length);
		}

		public void TalkSpeaker(string talk)
		{
			// The message text always carries MessageManager.blackCode as a prefix before the
			// supplied text.
			_labelMessage.text = MessageManager.blackCode + talk;
		}

		public void ShowNextIcon(bool show)
		{
		}

		/// <summary>
		/// Positions above the scenario value 41 plus one are ignored; for example a value of 9
		/// gives a limit of 10, so 0 to 10 are accepted. Unknown characters are ignored too.
		/// </summary>
		public void SetCharacterPos(int characterPos, int characterId)
		{
			DBaccessor.ScenarioParam_accessor scenarioAccessor = brivovio.TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			int maxPos = scenarioAccessor.get_value(41) + 1;
			if(maxPos < characterPos){
				return;
			}
			if(_characters.ContainsKey(characterId)){
				CharacterStand stand = _characters[characterId];
				GameObject posObj = _posObjs[characterPos];
				// The slot is activated before reparenting so the stand becomes visible under it;
				// the stand is then placed at zero relative to that slot.
				posObj.SetActive(true);
				stand.SetParent(posObj.transform);
				stand.SetPosition(TBUnityUtility.Vector3Zero);
			}
		}

		public void ShowCharacter(int characterId, bool show, float fadeTime = 0f)
		{
			if(_characters.ContainsKey(characterId)){
				// The stand's Show takes a hide flag, so the visibility flag is negated.
				_characters[characterId].Show(!show);
			}
		}

		public void SetCharacterSilhouette(int characterId, bool silhouette)
		{
			if(_characters.ContainsKey(characterId)){
				CharacterStand stand = _characters[characterId];
				// A silhouette halves the red, green and blue channels and keeps full alpha;
				// turning it off restores white.
				Color col = silhouette ? new Color(0.5f, 0.5f, 0.5f, 1f) : Color.white;
				stand.SetCharacterColor(col);
			}
		}

		public void SetCharacterOrder(int characterId, int order)
		{
			if(_characters.ContainsKey(characterId)){
				CharacterStand stand = _characters[characterId];
				// Order 0 restores the stand's base depth; any other value raises it by exactly
				// one, whatever the number.
				if(order == 0){
					stand.ResetDepth();
				}
				else{
					stand.AddDepth(1);
				}
			}
		}

		public void ChangeCharacterFace(int characterId, int faceId)
		{
			if(_characters.ContainsKey(characterId)){
				_characters[characterId].Face(faceId);
			}
		}

		public void PlayCharacterEmotion(int characterId, int emotionId, bool flip, bool stop = false)
		{
			if(_characters.ContainsKey(characterId)){
				_characters[characterId].PlayEmotion(emotionId, flip, stop);
			}
		}

		public void StopAllCharacterEmotion()
		{
			foreach(CharacterStand stand in _characters.Values){
				stand.StopAllEmotion();
			}
		}

		public void OnClickMenu()
		{
			// Toggles using the ready flag, which only changes when an animation finishes, so
			// repeated taps during an animation act on the last finished state.
			ShowButton(!IsShowButton());
		}

		void OnShowLog()
		{
		}

		public bool autoFeed { get; set; }

		/// <summary>
		/// Swaps which of the auto and stop sprites is enabled and drawn on top, and swaps the page
		/// icons: auto feed shows the auto icon and hides the next and dot icons, and turning it
		/// off does the reverse.
		/// </summary>
		void OnAutoFeed()
		{
			autoFeed = !autoFeed;
			if(autoFeed){
				_stopSprite.depth	= _autoSpriteDepth;
				_autoSprite.depth	= _autoSpriteDepth - 1;
				_autoSprite.enabled	= false;
				_stopSprite.enabled	= true;
				ShowPageAuto(true);
				ShowPageNext(false);
				ShowPageDot(false);
			}
			else{
				_autoSprite.depth	= _autoSpriteDepth;
				_stopSprite.depth	= _autoSpriteDepth - 1;
				_autoSprite.enabled	= true;
				_stopSprite.enabled	= false;
				ShowPageAuto(false);
				ShowPageNext(true);
				ShowPageDot(true);
			}
		}

		/// <summary>
		/// Set only when the skip dialog is confirmed and cleared by Show(false); nothing in this
		/// class clears it after a skip.
		/// </summary>
		public bool skipMessage { get; private set; }

		void OnSkipMessage()
		{
			// Stops auto feed first by running the stop button's click handler, which is
			// OnAutoFeed and so also restores the sprites and page icons.
			if(autoFeed){
				UIButton stopButton = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_menu.transform, "null_btn_stop/btn_stop");
				EventDelegate.Execute(stopButton.onClick);
			}
			_waitSkip = true;
			MessageManager messages = brivovio.TBsingleton<MessageManager>.Instance;
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogYesNo(
				messages.GetMessage(271),
				messages.GetMessage(3110),
				messages.GetMessage(1),
				messages.GetMessage(2),
				new EventDelegate.Callback(OnSkipOk),
				new EventDelegate.Callback(OnSkipNo),
				true);
		}

		public bool IsFinishedSkipMessage()
		{
			// True only while a skip dialog has been raised and neither answer has arrived yet,
			// yet the dialog manager already reports the dialog hidden; after OnSkipOk or OnSkipNo
			// it returns false.
			return _waitSkip && TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsHideDialog(true);
		}

		void OnSkipOk()
		{
			_waitSkip	= false;
			skipMessage	= true;
		}

		void OnSkipNo()
		{
			_waitSkip = false;
		}

		public void CallCancelSkipMessage()
		{
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.CancelDialogYesNo();
		}

		/// <summary>
		/// The target is the world position of the slot object; toCharPos is used as an array index
		/// without a range check, unlike SetCharacterPos.
		/// </summary>
		public void PlayCharMove(int characterId, int toCharPos, float duration)
		{
			if(!_characters.ContainsKey(characterId)){
				return;
			}
			CharacterStand stand = _characters[characterId];
			Vector3 toPos = _posObjs[toCharPos].transform.position;
			stand.PlayMove(toPos, duration);
		}

		/// <summary>
		/// Returns false for an unknown id; otherwise it returns whatever the stand reports for
		/// this step of its move.
		/// </summary>
		public bool CharMove(int characterId, float deltaTime)
		{
			if(!_characters.ContainsKey(characterId)){
				return false;
			}
			return _characters[characterId].CharMove(deltaTime);
		}

		// ステージ名
		void ShowStage(bool show)
		{
			if(show){
				_title.SetActive(true);
				_countInFinishedStage = 0;
				PlayInOutAnimation(PanelBase.AnimeType.In, _twStageIns, _twStageOuts, null);
			}
			else if(IsShowStage()){
				brivovio.TBsingleton<TaskWorker>.Instance.AddTask(HideStage(), false);
			}
		}

		void OnInFinishedStage()
		{
			// Counters are reset before each animation starts, so this test compares the finishes
			// of the current animation against the list size.
			if(_twStageIns.Count <= ++_countInFinishedStage){
				_stageReady = true;
			}
		}

		/// <summary>
		/// Deactivating the title only after every out tween has finished keeps the animation
		/// visible until it ends.
		/// </summary>
		void OnOutFinishedStage()
		{
			if(_twStageOuts.Count <= ++_countOutFinishedStage){
				_title.SetActive(false);
				_stageReady = false;
			}
		}

		bool IsShowStage()
		{
			return _stageReady;
		}

		/// <summary>
		/// The counter is reset here, inside the queued task, right before the out animation
		/// starts, so callbacks from an earlier run are not mixed in.
		/// </summary>
		IEnumerator HideStage()
		{
			_countOutFinishedStage = 0;
			PlayInOutAnimation(PanelBase.AnimeType.Out, _twStageIns, _twStageOuts, null);
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// 叫び吹き出し
		void ShowBalloonShout(bool show)
		{
			if(show){
				if(!IsShowBalloonShout()){
					_balloonShout.SetActive(true);
					_countInFinishedBalloonShout = 0;
					PlayInOutAnimation(PanelBase.AnimeType.In, _twBalloonShoutIns, _twBalloonShoutOuts, null);
				}
			}
			else if(IsShowBalloonShout()){
				brivovio.TBsingleton<TaskWorker>.Instance.AddTask(HideBalloonShout(), false);
			}
		}

		void OnInFinishedBalloonShout()
		{
			if(_twBalloonShoutIns.Count <= ++_countInFinishedBalloonShout){
				_balloonShoutReady = true;
			}
		}

		void OnOutFinishedBalloonShout()
		{
			if(_twBalloonShoutOuts.Count <= ++_countOutFinishedBalloonShout){
				_balloonShout.SetActive(false);
				_balloonShoutReady = false;
			}
		}

		bool IsShowBalloonShout()
		{
			return _balloonShoutReady;
		}

		IEnumerator HideBalloonShout()
		{
			_countOutFinishedBalloonShout = 0;
			PlayInOutAnimation(PanelBase.AnimeType.Out, _twBalloonShoutIns, _twBalloonShoutOuts, null);
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// 通常吹き出し
		void ShowBalloonNormal(bool show)
		{
			if(show){
				if(!IsShowBalloonNormal()){
					_balloonNormal.SetActive(true);
					_countInFinishedBalloonNormal = 0;
					PlayInOutAnimation(PanelBase.AnimeType.In, _twBalloonNormalIns, _twBalloonNormalOuts, null);
				}
			}
			else if(IsShowBalloonNormal()){
				brivovio.TBsingleton<TaskWorker>.Instance.AddTask(HideBalloonNormal(), false);
			}
		}

		void OnInFinishedBalloonNormal()
		{
			if(_twBalloonNormalIns.Count <= ++_countInFinishedBalloonNormal){
				_balloonNormalReady = true;
			}
		}

		void OnOutFinishedBalloonNormal()
		{
			if(_twBalloonNormalOuts.Count <= ++_countOutFinishedBalloonNormal){
				_balloonNormal.SetActive(false);
				_balloonNormalReady = false;
			}
		}

		bool IsShowBalloonNormal()
		{
			return _balloonNormalReady;
		}

		IEnumerator HideBalloonNormal()
		{
			_countOutFinishedBalloonNormal = 0;
			PlayInOutAnimation(PanelBase.AnimeType.Out, _twBalloonNormalIns, _twBalloonNormalOuts, null);
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// メッセージ
		void ShowMessage(bool show)
		{
			if(show){
				if(!IsShowMessage()){
					_message.SetActive(true);
					_countInFinishedMessage = 0;
					PlayInOutAnimation(PanelBase.AnimeType.In, _twMessageIns, _twMessageOuts, null);
				}
				if(autoFeed){
					ShowPageAuto(true);
				}
				else{
					ShowPageDot(true);
					ShowPageNext(true);
				}
			}
			else if(IsShowMessage()){
				brivovio.TBsingleton<TaskWorker>.Instance.AddTask(HideMessage(), false);
			}
		}

		void OnInFinishedMessage()
		{
			// 話者非表示の時はその分を数えておく
			if(!_speaker.activeSelf && _countInFinishedMessage == 0){
				_countInFinishedMessage = 1;
			}
			if(_twMessageIns.Count <= ++_countInFinishedMessage){
				_messageReady = true;
			}
		}

		void OnOutFinishedMessage()
		{
			// The same reduction applies to the out animation, based on the speaker plate's state
			// when its first out tween finishes.
			if(!_speaker.activeSelf && _countOutFinishedMessage == 0){
				_countOutFinishedMessage = 1;
			}
			if(_twMessageOuts.Count <= ++_countOutFinishedMessage){
				_messageReady = false;
				_message.SetActive(false);
			}
		}

		bool IsShowMessage()
		{
			return _messageReady;
		}

		/// <summary>
		/// Page icons are stopped and hidden before the box fades out.
		/// </summary>
		IEnumerator HideMessage()
		{
			ShowPageAuto(false);
			ShowPageDot(false);
			ShowPageNext(false);
			_countOutFinishedMessage = 0;
			PlayInOutAnimation(PanelBase.AnimeType.Out, _twMessageIns, _twMessageOuts, null);
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// ページ送りアイコン
		void ShowPageNext(bool show)
		{
			if(show){
				_pageNext.SetActive(true);
				PlayAnimation(0, _twPageNextLoop);
			}
			else{
				StopAnimation(0, _twPageNextLoop);
				_pageNext.SetActive(false);
			}
		}

		void ShowPageDot(bool show)
		{
			if(show){
				_pageDot.SetActive(true);
				PlayAnimation(0, _twPageDotLoop);
			}
			else{
				StopAnimation(0, _twPageDotLoop);
				_pageDot.SetActive(false);
			}
		}

		void ShowPageAuto(bool show)
		{
			if(show){
				_pageAuto.SetActive(true);
				PlayAnimation(0, _twPageAutoLoop);
			}
			else{
				StopAnimation(0, _twPageAutoLoop);
				_pageAuto.SetActive(false);
			}
		}

		// メニュー
		void ShowMenu(bool show)
		{
			if(show){
				_menu.SetActive(true);
				_countInFinishedMenu = 0;
				PlayInOutAnimation(PanelBase.AnimeType.In, _twMenuIns, _twMenuOuts, null);
			}
			else if(IsShowMenu()){
				brivovio.TBsingleton<TaskWorker>.Instance.AddTask(HideMenu(), false);
			}
		}

		void OnInFinishedMenu()
		{
			if(_twMenuIns.Count <= ++_countInFinishedMenu){
				_menuReady = true;
			}
		}

		void OnOutFinishedMenu()
		{
			if(_twMenuOuts.Count <= ++_countOutFinishedMenu){
				_menu.SetActive(false);
				_menuReady = false;
			}
		}

		bool IsShowMenu()
		{
			return _menuReady;
		}

		/// <summary>
		/// The buttons must be fully hidden before the menu's own out animation starts; the
		/// coroutine waits frame by frame until their flag clears.
		/// </summary>
		IEnumerator HideMenu()
		{
			ShowButton(false);
			while(IsShowButton()){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			_countOutFinishedMenu = 0;
			PlayInOutAnimation(PanelBase.AnimeType.Out, _twMenuIns, _twMenuOuts, null);
		}

		// メニューボタン
		void ShowButton(bool show)
		{
			// The in counter starts at the list size and each finish counts down; for example four
			// tweens set the flag on the fourth finish. Any running out tweens are stopped first.
			if(show){
				_countInFinishedButton = _twButtonIns.Count;
				StopAnimation(4, _twButtonOuts);
				PlayAnimation(3, _twButtonIns);
			}
			else if(IsShowButton()){
				brivovio.TBsingleton<TaskWorker>.Instance.AddTask(HideButton(), false);
			}
		}

		void OnInFinishedButton()
		{
			// Counting down to zero or below means extra finishes still leave the flag set.
			if(0 >= --_countInFinishedButton){
				_buttonReady = true;
			}
		}

		void OnOutFinishedButton()
		{
			if(0 >= --_countOutFinishedButton){
				_buttonReady = false;
			}
		}

		bool IsShowButton()
		{
			return _buttonReady;
		}

		/// <summary>
		/// Mirrors ShowButton: stops group 3 and plays group 4, clearing the ready flag once the
		/// countdown reaches zero.
		/// </summary>
		IEnumerator HideButton()
		{
			_countOutFinishedButton = _twButtonOuts.Count;
			StopAnimation(3, _twButtonIns);
			PlayAnimation(4, _twButtonOuts);
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// キャラアクション
		public void PlayCharacterAction(int toCharPos, int actionId)
		{
			_charActionFinished = false;
			List<UITweener> tweens = new List<UITweener>();
			switch(actionId){
			case 11: tweens = _charActionAnimations[toCharPos]._twCharAct11; break;
			case 12: tweens = _charActionAnimations[toCharPos]._twCharAct12; break;
			case 13: tweens = _charActionAnimations[toCharPos]._twCharAct13; break;
			case 14: tweens = _charActionAnimations[toCharPos]._twCharAct14; break;
			case 15: tweens = _charActionAnimations[toCharPos]._twCharAct15; break;
			case 16: tweens = _charActionAnimations[toCharPos]._twCharAct16; break;
			case 17: tweens = _charActionAnimations[toCharPos]._twCharAct17; break;
			case 18: tweens = _charActionAnimations[toCharPos]._twCharAct18; break;
			case 19: tweens = _charActionAnimations[toCharPos]._twCharAct19; break;
			case 20: tweens = _charActionAnimations[toCharPos]._twCharAct20; break;
			case 21: tweens = _charActionAnimations[toCharPos]._twCharAct21; break;
			}
			// The action id is also the tween group, matching how CreateCharActionTweens
			// registered each list.
			PlayAnimation(actionId, tweens);
		}

		void OnCharActionFinished()
		{
			_charActionFinished = true;
		}

		public void ChangeBG(UIAtlas atlas)
		{
			// With no BG sprite found in the prefab the call is ignored; otherwise the first
			// sprite of the new atlas is shown.
			if(_bg == null){
				return;
			}
			_bg.atlas		= atlas;
			_bg.spriteName	= atlas.spriteList[0].name;
		}

		/// <summary>
		/// One tweener list per action id 11 to 21 for a single position slot.
		/// </summary>
		struct CharActionAnimations
		{
			public List<UITweener> _twCharAct11;
			public List<UITweener> _twCharAct12;
			public List<UITweener> _twCharAct13;
			public List<UITweener> _twCharAct14;
			public List<UITweener> _twCharAct15;
			public List<UITweener> _twCharAct16;
			public List<UITweener> _twCharAct17;
			public List<UITweener> _twCharAct18;
			public List<UITweener> _twCharAct19;
			public List<UITweener> _twCharAct20;
			public List<UITweener> _twCharAct21;
		}

		enum CharacterDepth
		{
			SpeakerDepth = 4,
		}
	}
}
