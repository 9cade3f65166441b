/*
 * Shows a chosen character on a menu screen as one of two kinds of stand. While the character's
 * dirt value is below get_threshold(5), it uses a full stand with a dirt mask and dirt panel;
 * otherwise it uses a hiragana stand. ShowCharacter reuses the current stand when the same one is
 * asked for again; otherwise it tears everything down and queues a load coroutine on TaskWorker,
 * whose key in _taskKey lets later loads, hides and Destroy cancel it. For a full stand, Excute
 * must run every frame: it drives a state machine that asks CharacterSkinship for faces, voices
 * and message ids, and EventSkinShip lets callers poll when the Animation state is entered or
 * left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using brivovio;
using UI;

public class FavoriteCharacter : TBsingleton<FavoriteCharacter> {

	public enum ShowScene {
		Main = 0,
		Nursing,
	}

	public bool initialized { get { return _initialized; } }
	bool _initialized = false;

	/// <summary>
	/// Asset bundle label of the stand last built: the costume label for a full stand, the
	/// StandBase02Set label for a hiragana stand. ShowCharacter compares it when deciding whether a
	/// full stand can be reused.
	/// </summary>
	int _favoriteAbLabel = 0;
	/// <summary>
	/// Set only at the end of a load coroutine, so it stays 0 while a load is still running.
	/// </summary>
	int _favoriteCharacterId = 0;
	public int FavoriteCharacterId { get { return _favoriteCharacterId; } }
	/// <summary>
	/// True when the last finished load built a hiragana stand; CheckBeforeHideCharacter uses it to
	/// pick which stand gets Show(true).
	/// </summary>
	bool _isHiragana = false;

	CharacterStand _characterStand = null;
	HiraganaStand _hiraganaStand = null;
	AssetBundleFileHandle _abfhChar = null;
	AssetBundleFileHandle _abfhCharMask = null;

	/// <summary>
	/// TaskWorker key of the pending load coroutine; 0 after Destroy and while a new load is being
	/// queued.
	/// </summary>
	uint _taskKey = 0;

	CharacterMask _characterMask = null;

	GameObject _maskGo = null;

	/// <summary>
	/// Scene from the last ShowCharacter call; it picks the skinship request types and whether
	/// Excute updates the full stand.
	/// </summary>
	ShowScene _showSceneCharacter = ShowScene.Main;

	//　スキンシップ処理が必要

	float _skinshipDeltaTime = 0;
	/// <summary>
	/// CreateCharacter calls Create on this before HomeAction reads its eye-catch and default-face
	/// settings.
	/// </summary>
	CharacterSkinship _charaSkinship = new CharacterSkinship();
	bool _enableSkinShip = false;
	/// <summary>
	/// Message id of the line shown in the Animation state, otherwise 0; EventSkinShip hands it
	/// out.
	/// </summary>
	ushort _messageId = 0;
	/// <summary>
	/// Trans requests the entry line once, Monolog waits skinshipIdleTime between idle lines,
	/// Animation holds while a line is shown or voiced, Touch plays one touch reaction, and Idle
	/// does nothing.
	/// </summary>
	enum UpdateState {
		Idle = 0,
		Trans,
		Monolog,
		Animation,
		Touch,
	}
	UpdateState _updateState = UpdateState.Idle;
	/// <summary>
	/// State last seen by EventSkinShip, used to detect changes since the previous poll.
	/// </summary>
	UpdateState _beforeUpdateState = UpdateState.Idle;



	/// <summary>
	/// initialized becomes true only once TaskWorker runs InitialSetupCoroutine, so Excute does
	/// nothing before then.
	/// </summary>
	public static FavoriteCharacter CreateInstance() {
		FavoriteCharacter go = FavoriteCharacter.Instance;
		go.Initialize();
		return go;
	}

	void Initialize() {
		_initialized = false;
		// Goes through the property setter, which stops any voice that is playing.
		enableSkinShip = false;
		TaskWorker.Instance.AddTask(InitialSetupCoroutine());
	}

	IEnumerator InitialSetupCoroutine() {
		_initialized = true;
		yield return TBUnityUtility.WaitForEndOfFrame;
	}

	/// <summary>
	/// Cancels the pending load without waiting for it, then releases the stands, mask and both
	/// bundles and clears the ids, so the next ShowCharacter always reloads.
	/// </summary>
	public void Destroy() {
		_initialized = false;

		TaskWorker.Instance.Cancel(_taskKey);

		if (_characterStand != null) { _characterStand.Destory(); }
		_characterStand = null;
		if (_hiraganaStand != null) { _hiraganaStand.Destory(); }
		_hiraganaStand = null;
		if (_characterMask != null) { _characterMask.Destory(); }
		_characterMask = null;

		if (_abfhChar != null) { AssetBundleFileManager.Instance.Unload(_abfhChar); }
		_abfhChar = null;
		if (_abfhCharMask != null) { AssetBundleFileManager.Instance.Unload(_abfhCharMask); }
		_abfhCharMask = null;

		_favoriteCharacterId = 0;
		_favoriteAbLabel = 0;
		_isHiragana = false;
		_taskKey = 0;
	}

	/// <summary>
	/// The state machine runs only while a full stand exists and reports IsShow(). In Idle the
	/// timer is zeroed, so after the += below it holds just this frame's delta. In other states it
	/// builds up elapsed time, which UpdateMonolog and UpdateAnimation compare with GameDataManager
	/// limits.
	/// </summary>
	public void Excute(float deltaTime) {
		if (_initialized == false) {
			return;
		}

		if (_characterStand != null) {
			if (_showSceneCharacter == ShowScene.Main) {
				_characterStand.Update(deltaTime);
			}

			if (_characterStand.IsShow()) {
				switch(_updateState) {
				case UpdateState.Trans: UpdateTrans(_showSceneCharacter); break;
				case UpdateState.Monolog: UpdateMonolog(_showSceneCharacter); break;
				case UpdateState.Animation: UpdateAnimation(_showSceneCharacter); break;
				case UpdateState.Touch: UpdateTouch(_showSceneCharacter); break;
				default:
					_skinshipDeltaTime = 0f;
					break;
				}
				_skinshipDeltaTime += deltaTime;
			}
		}
	}

	//-------------------

	public bool IsShowCharacter() {
		// A full stand takes precedence; returns false when neither stand exists.
		if (_characterStand != null) { return _characterStand.IsShow(); }
		if (_hiraganaStand != null) { return _hiraganaStand.IsShow(); }
		return false;
	}

	/// <summary>
	/// Both anchor widgets are made fully transparent first. If the requested stand already exists,
	/// it is moved under its anchor and reset; otherwise PreReload clears everything and a load is
	/// queued under the chosen anchor.
	/// </summary>
	public void ShowCharacter(ShowScene scene, int characterId, Transform parent, Transform posChara, Transform posHiraga) {
		Transform parentTemp = parent;
		bool newTest = true;

		_skinshipDeltaTime = 0f;
		UserInfoManger.CHAR_DATA charData = UserInfoManger.Instance.GetCharData(characterId);

		//--
		//派手に汚れている際はCharacterStandを表示する
		if(TBDBManager.Instance._dirtParamAccessor.get_threshold(5) > charData.dirtValue){
			newTest = false;
		}
		//--

		int costumeAbLabel = CharaCostumeData.GetCostumedAbLabel(characterId);

		UIWidget widget;

		widget = posChara.GetComponent<UIWidget>();
		widget.alpha = 0.0f;

		widget = posHiraga.GetComponent<UIWidget>();
		widget.alpha = 0.0f;

		bool reloadFlag = true;
		Vector3 pos = TBUnityUtility.Vector3One;
		Vector3 scale = TBUnityUtility.Vector3Zero;
		if (!newTest)
		{
			parentTemp = posChara;
			pos = posChara.localPosition;
			scale = posChara.localScale;
			
			// Reuse needs the same character, the same costume label and a full stand built last.
			// The anchor moves down by half the stand height times its scale: pos.y 100, height
			// 400 and scale.y 0.5 give 100 - 100 = 0.
			if (_favoriteCharacterId == characterId && _favoriteAbLabel == costumeAbLabel && _isHiragana == newTest) {
				
				Vector2 vec = _characterStand.GetSize();
				Vector3 newPos = new Vector3(pos.x, pos.y - (vec.y / 2.0f * scale.y), pos.z);
				posChara.localPosition = newPos;
				_characterStand.SetParent(parentTemp);
				_characterStand.SetScale(TBUnityUtility.Vector3One);
				_characterStand.SetPosition(TBUnityUtility.Vector3Zero);
				_characterStand.Show(false);
				
				_characterMask.SetParent(parentTemp);
				
				// Skinship goes off (stopping any voice), then HomeAction sets Trans so the entry
				// line is requested again on the next Excute.
				enableSkinShip = false;
				HomeAction(scene);

				DirtPanel2 panel2 = OutGameManager.Instance.GetPanelInstance<DirtPanel2>(OutGameManager.PanelID.DirtPanel);
				panel2.setDirtPanelPos(parentTemp);

//				得点パネルは表示しない
				OutGameManager.Instance.Show(OutGameManager.PanelID.DirtPanel, false);

				reloadFlag = false;
			}
		}
		else
		{
			parentTemp = posHiraga;
			pos = posHiraga.localPosition;
			scale = posHiraga.localScale;
			// Hiragana reuse checks only the character id and kind, not the costume label.
			if ( _favoriteCharacterId == characterId && _isHiragana == newTest ) {
				_hiraganaStand.SetParent(parentTemp);
				_hiraganaStand.SetScale(TBUnityUtility.Vector3One);
				_hiraganaStand.SetPosition(TBUnityUtility.Vector3Zero);
				_hiraganaStand.Show(false);
				
				reloadFlag = false;
			}
		}
		// Set before any load is queued, so HomeAction in CreateCharacter sees this scene.
		_showSceneCharacter = scene;

		if (true == reloadFlag)
		{
			// Stands are destroyed here; the bundles are unloaded later by the load coroutine
			// itself.
			PreReload();
			ShowFavoriteCharacter2(characterId, parentTemp, pos, scale, true);
		}

	}

	/// <summary>
	/// With the ids reset, ShowCharacter cannot take a reuse path until a later load completes.
	/// </summary>
	void PreReload() {
		if (_characterStand != null) { _characterStand.Destory(); }
		_characterStand = null;
		if (_characterMask != null) { _characterMask.Destory(); }
		_characterMask = null;
		_favoriteCharacterId = 0;
		_favoriteAbLabel = 0;
		
		if (_hiraganaStand != null) { _hiraganaStand.Destory(); }
		_hiraganaStand = null;
		_isHiragana = false;
	}
	
	void ShowFavoriteCharacter2(int characterId, Transform parent, Vector3 pos, Vector3 scale, bool newTest = false) {
		// The load does not start directly; CheckBeforeAddTask first waits for any previous load
		// to stop.
		TaskWorker.Instance.AddTask(CheckBeforeAddTask(characterId, parent, pos, scale));
	}

	///  Create 
	IEnumerator CreateCharacter(int characterId, Transform parent, Vector3 pos, Vector3 scale, bool newTest = false) {
		// Loads the costume bundle, then the dirt-mask bundle, polling each once per frame. The
		// stand and mask are built only after both bundles are ready, because they take their
		// assets from them.
		if (_abfhChar != null) { AssetBundleFileManager.Instance.Unload(_abfhChar); }
		_abfhChar = null;
		int abLabel = CharaCostumeData.GetCostumedAbLabel(characterId);
		_abfhChar = AssetBundleFileManager.Instance.Load(abLabel);
		int errorno = 0;
		while(AssetBundleFileManager.Instance.IsLoaded2(abLabel, out errorno) == false) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		if (_abfhCharMask != null) { AssetBundleFileManager.Instance.Unload(_abfhCharMask); }
		_abfhCharMask = null;
		int abId = CharaCostumeData.GetCostumedDirtMaskAbLabel(characterId);
		
		_abfhCharMask = AssetBundleFileManager.Instance.Load(abId);
		while(AssetBundleFileManager.Instance.IsLoaded2(abId, out errorno) == false) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		_characterStand = new CharacterStand(characterId, 0);
		GameObject go = _abfhChar.GetAsset<GameObject>();

		_characterStand.Create(go, parent, true);

		Vector2 vec = _characterStand.GetSize();
		Vector3 newPos = new Vector3(pos.x, pos.y - (vec.y / 2.0f * scale.y), pos.z);
		// With newTest true, the parent anchor is shifted down by half the stand height times
		// scale.y; with false, it is placed at pos unchanged. The stand itself stays at local zero
		// with scale one.
		if (newTest == false) 
		{
			newPos = pos;
		}
		parent.localPosition = newPos;
		_characterStand.SetScale(TBUnityUtility.Vector3One);
		_characterStand.SetPosition(TBUnityUtility.Vector3Zero);
		_characterStand.Show(false);

		GameObject maskGo = _abfhCharMask.GetAsset<GameObject>();
		_characterMask = new CharacterMask(characterId);
		_characterMask.Create(maskGo, parent);

		DirtPanel2 panel2 = OutGameManager.Instance.GetPanelInstance<DirtPanel2>(OutGameManager.PanelID.DirtPanel);
		// The dirt panel gets the character data and the stand's world position.
		panel2.setDirtPanel(UserInfoManger.Instance.GetCharData(characterId), parent, _characterStand.GetPosition());
		OutGameManager.Instance.Show(OutGameManager.PanelID.DirtPanel, false);	//得点パネルは表示しない

		// Ids are recorded only after building, so ShowCharacter's reuse check matches only a
		// finished stand.
		_favoriteCharacterId = characterId;
		_favoriteAbLabel = abLabel;
		_isHiragana = false;

		enableSkinShip = false;
		// Create must run before HomeAction, which reads eye-catch and default-face flags from
		// _charaSkinship.
		_charaSkinship.Create(_favoriteCharacterId);
		HomeAction(_showSceneCharacter);
	}

	/// <summary>
	/// Drops the mask bundle, unloads the previous stand bundle, then loads the StandBase02Set
	/// bundle. No skinship setup or HomeAction happens here, and _characterStand is null, so
	/// Excute's state machine stays inactive.
	/// </summary>
	IEnumerator CreateHiragana(int characterId, Transform parent, Vector3 pos, Vector3 scale) {
		if (_abfhCharMask != null) { AssetBundleFileManager.Instance.Unload(_abfhCharMask); }
		_abfhCharMask = null;

		if (_abfhChar != null) {
			AssetBundleFileManager.Instance.Unload(_abfhChar);
			// After 10 frames it goes on even if the unload has not reached UNLOADED.
			int waitFrame = 10;
			while(_abfhChar.state != AssetBundleFileHandle.State.UNLOADED && waitFrame > 0) {
				yield return TBUnityUtility.WaitForEndOfFrame;
				--waitFrame;
			}
		}
		_abfhChar = null;
		DBaccessor.CharacterParam_accessor characterParam = TBDBManager.Instance._characterParamAccessor;
		int abLabel = characterParam.get_StandBase02Set(characterId);
		_abfhChar = AssetBundleFileManager.Instance.Load(abLabel);
		int errorno = 0;
		while(AssetBundleFileManager.Instance.IsLoaded2(abLabel, out errorno) == false) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		///////////////////////

		_hiraganaStand = new HiraganaStand(characterId);
		GameObject go = _abfhChar.GetAsset<GameObject>();
		_hiraganaStand.Create(go, parent, true);
		_hiraganaStand.SetScale(TBUnityUtility.Vector3One);
		_hiraganaStand.SetPosition(TBUnityUtility.Vector3Zero);
		_hiraganaStand.Show(false);

		DirtPanel2 panel2 = OutGameManager.Instance.GetPanelInstance<DirtPanel2>(OutGameManager.PanelID.DirtPanel);
		panel2.setHiraganePanel();

		_favoriteCharacterId = characterId;
		_favoriteAbLabel = abLabel;
		_isHiragana = true;
	}

	/// <summary>
	/// Cancels the previous load and yields until TaskWorker no longer reports it alive, so it is
	/// stopped before the new one starts. It then re-reads the dirt value, queues the matching load
	/// and keeps its key. The hiragana branch passes pos with y set to 0.
	/// </summary>
	IEnumerator CheckBeforeAddTask(int characterId, Transform parent, Vector3 pos, Vector3 scale)
	{
		TaskWorker.Instance.Cancel(_taskKey);
		while(TaskWorker.Instance.IsAlive(_taskKey)) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}
		_taskKey = 0;

		UserInfoManger.CHAR_DATA charData = UserInfoManger.Instance.GetCharData(characterId);
		
		//特定の汚れまで到達しているか
		if(TBDBManager.Instance._dirtParamAccessor.get_threshold(5) > charData.dirtValue){
			_taskKey = TaskWorker.Instance.AddTask(CreateCharacter(characterId, parent, pos, scale, true));
		}else{
			Vector3 newPos = new Vector3(pos.x, 0.0f, pos.z);
			_taskKey = TaskWorker.Instance.AddTask(CreateHiragana(characterId, parent, newPos, scale));
		}
	}

	//-------------------
	public void HideFavoriteCharacter() {
		// Skinship is turned off at once; the stand change is left to a coroutine that first stops
		// any pending load.
		enableSkinShip = false;
		TaskWorker.Instance.AddTask(CheckBeforeHideCharacter());
	}

	IEnumerator CheckBeforeHideCharacter() {
		TaskWorker.Instance.Cancel(_taskKey);
		while(TaskWorker.Instance.IsAlive(_taskKey)) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// The choice follows the last finished load; for a full stand, the dirt panel also gets
		// Show(true).
		if (_isHiragana) {
			if (_hiraganaStand != null) { _hiraganaStand.Show(true); }
		} else {
			OutGameManager.Instance.Show(OutGameManager.PanelID.DirtPanel, true);
			if (_characterStand != null) { _characterStand.Show(true); }
		}
	}

	/// <summary>
	/// False whenever no hiragana stand exists, even if a full stand is shown.
	/// </summary>
	public bool IsTouchActionFinished() {
		bool hiraganaFlag = false;
		if (_hiraganaStand != null) {
			hiraganaFlag = _hiraganaStand.IsTouchAnimeFinished;
		}
		return hiraganaFlag;
	}

	/// <summary>
	/// Passed to every stand that exists.
	/// </summary>
	public void SetCharTouchCallback(UnityEngine.Events.UnityAction callback) {
		if (_characterStand != null) {
			_characterStand.SetCharTouchCallback(callback);
		}
		if (_hiraganaStand != null) {
			_hiraganaStand.SetTouchCallback(callback);
		}
	}

	public void TouchAction() {
		// A full-stand touch only sets Touch, and the reaction plays on the next Excute. It needs
		// skinship enabled and no voice playing; otherwise a hiragana stand, if present, reacts at
		// once. With a full stand, unmet conditions and no hiragana stand, the touch is dropped.
		if (_characterStand != null && SoundManager.Instance.IsPlayVoice() == false && _enableSkinShip) {
			_updateState = UpdateState.Touch;
		} else if (_hiraganaStand != null) {
			_hiraganaStand.TouchAction();
		}
	}

	/// <summary>
	/// Requests type 2, or 6 in Nursing. On success it sets the face and voice and returns the
	/// message id; it returns 0 when the request fails or no full stand exists.
	/// </summary>
	ushort TouchActionIner() {
		ushort messageId = 0;

		if (_characterStand != null) {
			CharacterSkinship.SkinshipInfo info = new CharacterSkinship.SkinshipInfo();
			int type = 2; //タッチリアクション
			if (_showSceneCharacter == ShowScene.Nursing) {
				type = 6;
			}

			if (_charaSkinship.Request(ref info, type)) {
				_characterStand.Face(info._faceId);
				SoundManager.Instance.PlayVoice(info._voiceLabel);

				messageId = info._messageId;
			}
		}

		if (_hiraganaStand != null) {
			_hiraganaStand.TouchAction();		//ひらがなリアクション
		}

		return messageId;
	}

	/// <summary>
	/// Same pattern with type 1, or 5 in Nursing; it runs once each time Trans is entered.
	/// </summary>
	ushort TransAction(ShowScene scene) {
		ushort messageId = 0;

		if (_characterStand != null) {
			CharacterSkinship.SkinshipInfo info = new CharacterSkinship.SkinshipInfo();
			int type = 1; // char_select_tips
			if(scene == ShowScene.Nursing) {
				type = 5;
			}

			if (_charaSkinship.Request(ref info, type)) {
				_characterStand.Face(info._faceId);
				SoundManager.Instance.PlayVoice(info._voiceLabel);
				
				messageId = info._messageId;
			}
		}

		return messageId;
	}

	ushort MonologAction(ShowScene scene) {
		ushort messageId = 0;

		// Requests only in the Main scene, with type 3.
		if (_characterStand != null && scene == ShowScene.Main) {	//メインメニューのアイドリング中のモノローグのみ
			CharacterSkinship.SkinshipInfo info = new CharacterSkinship.SkinshipInfo();
			int type = 3; // idling_tips
			if(scene == ShowScene.Nursing) {
				type = 7;
			} 

			if (_charaSkinship.Request(ref info, type)) {
				_characterStand.Face(info._faceId);
				SoundManager.Instance.PlayVoice(info._voiceLabel);
				
				messageId = info._messageId;
			}
		}

		return messageId;
	}

	/// <summary>
	/// A result of 1 requests type 9, -1 requests type 10, and any other value type 8. Returns 0
	/// when there is no full stand or the request fails.
	/// </summary>
	public ushort NursingResultAction(int result) {
		ushort messageId = 0;

		if (_characterStand != null) { 
			CharacterSkinship.SkinshipInfo info = new CharacterSkinship.SkinshipInfo();
			int type = 8; //看護結果

			if (result == 1) {
				type = 9; //看護成功
			}
			else if (result == -1) {
				type = 10; //看護失敗
			}

			if (_charaSkinship.Request(ref info, type)) {
				_characterStand.Face(info._faceId);
				SoundManager.Instance.PlayVoice(info._voiceLabel);

				messageId = info._messageId;
			}
		}

		return messageId;
	}

	public ushort NursingToMan() {

		ushort messageId = 0;

		if (_characterStand != null) {
			CharacterSkinship.SkinshipInfo info = new CharacterSkinship.SkinshipInfo();
			// Same request-and-play pattern with type 11.
			int type = 11; //男の娘着替え後のモノローグ

			if (_charaSkinship.Request(ref info, type)) {
				_characterStand.Face(info._faceId);
				SoundManager.Instance.PlayVoice(info._voiceLabel);

				messageId = info._messageId;
			}
		}

		return messageId;
	}

	public ushort ThanksAction(int skinshipId) {
		ushort messageId = 0;

		if (_characterStand != null) { 
			CharacterSkinship.SkinshipInfo info = new CharacterSkinship.SkinshipInfo();
			// Uses RequestThanks with the caller's skinship id instead of a type.
			if (_charaSkinship.RequestThanks(ref info, skinshipId)) {
				_characterStand.Face(info._faceId);
				SoundManager.Instance.PlayVoice(info._voiceLabel);

				messageId = info._messageId;
			}
		}

		return messageId;
	}

	/// <summary>
	/// A full stand switches to Trans and shows either the eye catch or the default face for the
	/// scene, as _charaSkinship configures. A hiragana stand gets its own HomeAction.
	/// </summary>
	void HomeAction(ShowScene scene) {
		if (_characterStand != null) {
			_updateState = UpdateState.Trans;

			if (scene == ShowScene.Main) {
				if (_charaSkinship.MainmenuEyeCatch == true) {
					_characterStand.EyeCatch();
				} else {
					_characterStand.Face(_charaSkinship.MainmenuDefaultFaceId);
				}
			} else if (scene == ShowScene.Nursing) {
				if (_charaSkinship.NursingEyeCatch == true) {
					_characterStand.EyeCatch();
				} else {
					_characterStand.Face(_charaSkinship.NursingDefaultFaceId);
				}
			}
		}
		if (_hiraganaStand != null) {
			_hiraganaStand.HomeAction();
		}
	}

	public bool IsHiragana() {
		// Depends only on whether a hiragana stand object exists, not on _isHiragana.
		return (_hiraganaStand == null) ? false : true;
	}

	public Vector3 GetFavoriteLocalPos() {
		// Needs a full stand; with none, _characterStand is null and this throws
		// NullReferenceException, as does GetFavoritePos.
		return _characterStand.GetLocalPosition();
	}

	public Vector3 GetFavoritePos() {
		return _characterStand.GetPosition();
	}

	/// <summary>
	/// Setting true restarts at Monolog and sets _beforeUpdateState to Idle, so the next
	/// EventSkinShip call only syncs and returns false. Setting false stops a playing voice but
	/// leaves _updateState; UpdateMonolog and UpdateAnimation drop to Idle when they next act on
	/// it.
	/// </summary>
	public bool enableSkinShip {
		get { return _enableSkinShip; }
		set {
			_enableSkinShip = value;
			if (_enableSkinShip) {
				_updateState = UpdateState.Monolog;
				_beforeUpdateState = UpdateState.Idle;
			} else {
				if (SoundManager.Instance.IsPlayVoice()) { SoundManager.Instance.StopVoice(1.0f); }
			}
		}
	}

	// スキンシッププログラムイベント
	public bool EventSkinShip(out ushort messageId) {
		// Returns true once per change into or out of Animation since the last call. Monolog to
		// Animation returns true with the new id; the later Animation to Monolog returns true with
		// 0, since UpdateAnimation cleared it. Only the latest state is compared, so a change that
		// comes and goes between two polls is not reported.
		bool skinshipEvent = false;
		messageId = _messageId;
		if (_beforeUpdateState != _updateState) {
			if (_beforeUpdateState == UpdateState.Animation) {
				skinshipEvent = true;
			} else if (_updateState == UpdateState.Animation) {
				skinshipEvent = true;
			}
			_beforeUpdateState = _updateState;
			return skinshipEvent;
		}
		return skinshipEvent;
	}

	void UpdateTrans(ShowScene scene) {
		// For a full stand, a message id leads to Animation. With no id but a voice still playing,
		// it also goes to Animation with id 0; otherwise it goes to Monolog. A hiragana stand
		// always goes to Monolog.
		_messageId = 0;
		ushort messageId = TransAction(scene);
		if (IsHiragana() == false) {
			if (0 < messageId) {
				_messageId = messageId;
				_updateState = UpdateState.Animation;
			} else if (SoundManager.Instance.IsPlayVoice()) {
				_updateState = UpdateState.Animation;
			} else {
				_updateState = UpdateState.Monolog;
			}
		} else {
			_updateState = UpdateState.Monolog;
		}
		_skinshipDeltaTime = 0;
	}

	// モノローグの一定時間待ち経過
	void UpdateMonolog(ShowScene scene) {
		// The check runs before Excute adds delta. With skinshipIdleTime 5 and 0.1 per call, it
		// passes on the 51st call after the timer reset. If MonologAction returns no id, the state
		// stays Monolog and the wait starts again.
		if (GameDataManager.skinshipIdleTime <= _skinshipDeltaTime) {
			_skinshipDeltaTime = 0;
			if (_enableSkinShip == false) {
				_updateState = UpdateState.Idle;
			} else {
				ushort messageId = MonologAction(scene);
				if (IsHiragana() == false && 0 < messageId) {
					_messageId = messageId;
					_updateState = UpdateState.Animation;
				}
			}
		}
	}

	// セリフ発言中
	void UpdateAnimation(ShowScene scene) {
		// && binds tighter than ||, so this exits when display time is reached with no voice
		// playing, or when skinship is off. HomeAction sets Trans, but the lines below overwrite
		// it, so only its face reset remains.
		if (_skinshipDeltaTime >= GameDataManager.skinshipDispTime && SoundManager.Instance.IsPlayVoice() == false || _enableSkinShip == false) {
			HomeAction(scene);
			_messageId = 0;
			_skinshipDeltaTime = 0;
			if (_enableSkinShip) {
				_updateState = UpdateState.Monolog;
			} else {
				_updateState = UpdateState.Idle;
			}
		}
	}

	void UpdateTouch(ShowScene scene) {
		// Unlike UpdateTrans, _messageId is not cleared first, and the timer resets only for a
		// full stand.
		ushort messageId = TouchActionIner();
		if (IsHiragana() == false) {
			_skinshipDeltaTime = 0;
			if (0 < messageId) {
				_messageId = messageId;
				_updateState = UpdateState.Animation;
			} else if (SoundManager.Instance.IsPlayVoice()) {
				_updateState = UpdateState.Animation;
			} else {
				_updateState = UpdateState.Monolog;
			}
		} else {
			_updateState = UpdateState.Monolog;
		}
	}
}
