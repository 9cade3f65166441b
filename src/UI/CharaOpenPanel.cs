/*
 * Plays a character-unlock sequence in four tweened stages on one panel, after loading the
 * character's art from asset bundles. The caller sets the character with SetCharacterId, then
 * SetCharacterTask loads two bundles in the background and builds the character images;
 * EndAssetBundleLoad turns true when that is done. Show(false) registers the first stage as the
 * panel's user callback. Each stage's tween-finished event starts the next one, up to a wait for
 * the catch-phrase voice, which sets IsPlayed and shows a tap prompt. The caller then starts stage
 * four, whose end sets IsWhiteFade; Show(true) tears everything down and unloads the bundles.
 */
using UnityEngine;
using System.Collections;
using Effect;
using brivovio;

namespace UI
{
	public class CharaOpenPanel : UI.PanelBase
	{
		/// <summary>
		/// Local position of ChrOpen03's pos_Chara as read in Create. SetCharacter moves that node
		/// down and Clear puts it back here, so the offset does not add up over repeated unlocks.
		/// </summary>
		private Vector3 _resetPosition = Vector3.zero;

		public CharaOpenPanel()
		{
		}

		#region PROPERTY
		/// <summary>
		/// Becomes true in WaitCatchPhrase, once stage three has finished and no voice is still
		/// playing. Show(false) sets it back to false.
		/// </summary>
		public bool IsPlayed
		{
			get
			{
				return _isPlayed;
			}
		}

		/// <summary>
		/// Set by Open04AnimeCallback when the stage-four tweens finish. Show(false) clears it.
		/// </summary>
		public bool IsWhiteFade
		{
			get
			{
				return _isWhiteFade;
			}
		}

		public int CharacterId
		{
			get
			{
				return _characterId;
			}
		}

		/// <summary>
		/// Turns false in SetCharacterId and true only at the end of AssetBundleLoad, after both
		/// bundles are loaded and SetCharacter has built the images.
		/// </summary>
		public bool EndAssetBundleLoad
		{
			get
			{
				return _endAssetBundleLoad;
			}
		}
		#endregion

		/// <summary>
		/// The four stage roots and the tap prompt are found and hidden first, because SetSE and
		/// InitAnime search their children and attach handlers and tween components to them.
		/// </summary>
		public override void Create(GameObject go)
		{
			base.Create (go);

			_charOpen01 = TBmonoBehaviour.SearchAssignPass(_panel.transform, "ChrOpen01");
			_charOpen01.SetActive (false);

			_charOpen02 = TBmonoBehaviour.SearchAssignPass(_panel.transform, "ChrOpen02");
			_charOpen02.SetActive (false);

			_charOpen03 = TBmonoBehaviour.SearchAssignPass(_panel.transform, "ChrOpen03");
			_charOpen03.SetActive (false);

			_charOpen04 = TBmonoBehaviour.SearchAssignPass(_panel.transform, "ChrOpen04");
			_charOpen04.SetActive (false);

			_tapPlease = TBmonoBehaviour.SearchAssignPass (_charOpen03.transform, "Tap_please");
			_tapPlease.SetActive (false);
			// Only the position is kept from this lookup. Clear searches for the same node again
			// to restore it.
			_resetPosition = TBmonoBehaviour.SearchAssignPass (_charOpen03.transform, "pos_Chara").transform.localPosition;

			// One cut-in effect is started by stage one and the other by stage two.
			_cutInEffect_00 = new Effect.CharaOpenEffect (_panel.transform, Effect.CharaOpenEffect.CutInState.CUTIN_00);
			_cutInEffect_01 = new Effect.CharaOpenEffect (_panel.transform, Effect.CharaOpenEffect.CutInState.CUTIN_01);

			SetSE ();

			InitAnime ();
		}

		/// <summary>
		/// Builds the stage chain. Finishing stage one starts PlayOpen02Anime, finishing stage two
		/// starts PlayOpen03Anime, and finishing stage three starts Open03AnimeCallback.
		/// EventDelegate.Add appends to onFinished, so these handlers sit alongside any others
		/// already on the list.
		/// </summary>
		void InitAnime()
		{
			// cut in 01用
			_open01Anime = _charOpen01.AddComponent<UIPlayTween>();
			_open01Anime.tweenTarget = _charOpen01;
			_open01Anime.includeChildren = true;
			_open01Anime.resetOnPlay = true;
			// A UIPlayTween drives only the tweens whose group matches its tweenGroup. That lets
			// the entry tweens (group 3) and exit tweens (group 7) live on the same ChrOpen01
			// hierarchy. With resetOnPlay set, each play starts from the beginning.
			_open01Anime.tweenGroup = 3;
			EventDelegate.Add( _open01Anime.onFinished, PlayOpen02Anime );

			// Exit tweens for stage one. They are started by PlayOpen02Anime and have no finish
			// handler.
			_open01OutAnime = _charOpen01.AddComponent<UIPlayTween>();
			_open01OutAnime.tweenTarget = _charOpen01;
			_open01OutAnime.includeChildren = true;
			_open01OutAnime.resetOnPlay = true;
			_open01OutAnime.tweenGroup = 7;

			// cut in 02用
			_open02Anime = _charOpen02.AddComponent<UIPlayTween>();
			_open02Anime.tweenTarget = _charOpen02;
			_open02Anime.includeChildren = true;
			_open02Anime.resetOnPlay = true;
			_open02Anime.tweenGroup = 4;
			EventDelegate.Add( _open02Anime.onFinished, PlayOpen03Anime );

			// cut in 03用
			_open03Anime = _charOpen03.AddComponent<UIPlayTween>();
			_open03Anime.tweenTarget = _charOpen03;
			_open03Anime.includeChildren = true;
			_open03Anime.resetOnPlay = true;
			_open03Anime.tweenGroup = 5;
			EventDelegate.Add( _open03Anime.onFinished, Open03AnimeCallback );

			// The tap prompt also uses group 6, like stage four, but it targets a different
			// object. It is started only by WaitCatchPhrase.
			_tapPleaseAnime = _tapPlease.AddComponent<UIPlayTween>();
			_tapPleaseAnime.tweenTarget = _tapPlease;
			_tapPleaseAnime.includeChildren = true;
			_tapPleaseAnime.resetOnPlay = true;
			_tapPleaseAnime.tweenGroup = 6;

			// cut in 04用
			_open04Anime = _charOpen04.AddComponent<UIPlayTween>();
			// Stage four is not chained from stage three. It runs only when the caller invokes
			// PlayOpen04Anime, and when it finishes it raises IsWhiteFade.
			_open04Anime.tweenTarget = _charOpen04;
			_open04Anime.includeChildren = true;
			_open04Anime.resetOnPlay = true;
			_open04Anime.tweenGroup = 6;
			EventDelegate.Add( _open04Anime.onFinished, Open04AnimeCallback );
		}

		/// <summary>
		/// Attaches sound effects to the end of particular tweens inside the stage prefabs, so the
		/// sounds follow the animation timing. EventDelegate.Set replaces whatever was in each
		/// onFinished list instead of appending.
		/// </summary>
		private void SetSE()
		{
			var cutin = TBmonoBehaviour.SearchAssignPass<TweenAlpha>(_charOpen01.transform, "Danshi_get/null/null_panel");
			EventDelegate.Set (cutin.onFinished, IconViewSE);

            var mae = TBmonoBehaviour.SearchAssignPass<TweenScale>(_charOpen01.transform, "Danshi_get/null/animation_dummy");
            EventDelegate.Set (mae.onFinished, WhiteOutSE);

			var charaCut = TBmonoBehaviour.SearchAssignPass(_charOpen02.transform, "Chara_cut/pos_Chara");
            // GetComponentsInChildren returns this node's TweenPositions first, then its
            // children's in hierarchy order. The first one found gets sound 48 and the second gets
            // sound 47.
            var pos = charaCut.GetComponentsInChildren<TweenPosition>();

			if (pos[0] != null) {
				EventDelegate.Set (pos[0].onFinished, CharFlashBack03SE);
			}
			if (pos[1] != null) {
				EventDelegate.Set (pos[1].onFinished, CharFlashBack02SE);
			}

			cutin = TBmonoBehaviour.SearchAssignPass<TweenAlpha>(_charOpen03.transform, "pos_Chara");
			EventDelegate.Set (cutin.onFinished, CharViewSE);
        }

		/// <summary>
		/// Each of these handlers plays one fixed sound-effect id through the shared SoundManager.
		/// SetSE decides which tween end fires which handler.
		/// </summary>
		private void IconViewSE()
		{
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (49);
		}

		private void CharViewSE()
		{
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (45);
		}

		private void WhiteOutSE()
		{
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (50);
		}
		private void CharFlashBack02SE()
		{
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (47);
		}

		private void CharFlashBack03SE()
		{
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (48);
		}

		/// <summary>
		/// When showing, the flags are reset and stage one is handed to SetUserCallback, so the
		/// sequence starts through the base panel's callback. When hiding, Clear runs before the
		/// base Show.
		/// </summary>
		public override void Show( bool hide = false, int option = 0 )
		{
			if (hide == false) {
				_isPlayed = false;
				_isWhiteFade = false;
				_charOpen01.SetActive (true);
				SetUserCallback (PlayOpen01Anime, null);
			} else {
				Clear ();
			}

			base.Show ( hide, option );
		}

		/// <summary>
		/// Hides every stage and destroys the two character instances. It restores pos_Chara, stops
		/// both effects, unloads the two bundles for the current character, and then zeroes the id.
		/// </summary>
		private void Clear()
		{
			_charOpen01.SetActive (false);
			_charOpen02.SetActive (false);
			_charOpen03.SetActive (false);
			_charOpen04.SetActive (false);
			_tapPlease.SetActive (false);

			// Destroy only takes effect at the end of the frame. Detaching first removes the copy
			// from pos_Chara's hierarchy right away.
			if (_charStand01 != null) {
				_charStand01.transform.parent = null;
				GameObject.Destroy (_charStand01);
				_charStand01 = null;
			}

			if (_charStand02 != null) {
				_charStand02.transform.parent = null;
				GameObject.Destroy (_charStand02);
				_charStand02 = null;
			}

			var go = TBmonoBehaviour.SearchAssignPass (_charOpen03.transform, "pos_Chara");
			go.transform.localPosition = _resetPosition;

			_cutInEffect_00.SetActiveFalse ();
			_cutInEffect_01.SetActiveFalse ();

			//キャラリソース削除
			int id = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_StandBase01Set (_characterId);
			TBsingleton<AssetBundleFileManager>.Instance.Unload (id);
			id = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_statusAtlas (_characterId);
			TBsingleton<AssetBundleFileManager>.Instance.Unload (id);

			_characterId = 0;
		}
		
		/// <summary>
		/// Stage one also plays sound 43 and the first cut-in effect. The tween's finish hands
		/// control to PlayOpen02Anime.
		/// </summary>
		private void PlayOpen01Anime()
		{
			_charOpen01.SetActive (true);
			_open01Anime.Play (true);

			_cutInEffect_00.PlayEffect ();

			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (43);
		}

		/// <summary>
		/// Runs stage one's exit tweens while stage two enters. The voice is found in two steps:
		/// the character's voice-table id, then that table's catch-phrase id. The voice is skipped
		/// while no character is set (id 0).
		/// </summary>
		private void PlayOpen02Anime()
		{
			_open01OutAnime.Play (true);
			_charOpen02.SetActive (true);
			_open02Anime.Play (true);

			_cutInEffect_01.PlayEffect ();

			// キャッチフレーズ再生
			if( _characterId != 0 )
			{
				int voiceId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_voiceTable (_characterId);
				int catchPhraseId = TBsingleton<TBDBManager>.Instance._characterVoiceAccessor.get_catchPhrase (voiceId);
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice( catchPhraseId );	//voice
			}

			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (44);
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (46);
		}
		
		/// <summary>
		/// The end of this stage triggers Open03AnimeCallback, which waits for the voice before the
		/// sequence counts as played.
		/// </summary>
		private void PlayOpen03Anime()
		{
			_charOpen03.SetActive (true);
			_open03Anime.Play (true);
		}

		/// <summary>
		/// Public, because the sequence does not chain into stage four. The caller chooses when to
		/// start it, for example after the player taps once IsPlayed is true.
		/// </summary>
		public void PlayOpen04Anime()
		{
			_charOpen04.SetActive (true);
			_open04Anime.Play (true);
		}

		/// <summary>
		/// Hands the wait to the shared TaskWorker as a coroutine instead of blocking the tween
		/// callback.
		/// </summary>
		void Open03AnimeCallback()
		{
			TaskWorker task = TBsingleton<TaskWorker>.Instance;
			task.AddTask( WaitCatchPhrase(), false );
		}

		void Open04AnimeCallback()
		{
			_isWhiteFade = true;
		}

		/// <summary>
		/// Checks IsPlayVoice once per frame. If no voice is playing, the loop ends at once and the
		/// tap prompt appears in the same step.
		/// </summary>
		IEnumerator WaitCatchPhrase()
		{
			while (TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayVoice()) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			_isPlayed = true;

			_tapPlease.SetActive (true);
			_tapPleaseAnime.Play (true);
		}

		/// <summary>
		/// Stores only the id and clears the load flag. The loading itself starts in
		/// SetCharacterTask.
		/// </summary>
		public void SetCharacterId( int charId )
		{
			_characterId = charId;
			_endAssetBundleLoad = false;
		}

		/// <summary>
		/// Passes the id as it is at call time, so SetCharacterId has to be called first.
		/// </summary>
		public void SetCharacterTask()
		{
			TaskWorker task = TBsingleton<TaskWorker>.Instance;
			task.AddTask ( AssetBundleLoad(_characterId), false );
		}

		/// <summary>
		/// Loads the stand-image bundle and then the status-atlas bundle, one after the other. Each
		/// load is polled once per frame until IsLoaded2 returns true. SetCharacter uses both
		/// bundles, so it runs only after both waits.
		/// </summary>
		IEnumerator AssetBundleLoad( int charId )
		{
			int assetBundleId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_StandBase01Set (charId);
			TBsingleton<AssetBundleFileManager>.Instance.Load(assetBundleId);

			int errorno = 0;
			while (!TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(assetBundleId, out errorno)) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			assetBundleId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_statusAtlas (charId);
			TBsingleton<AssetBundleFileManager>.Instance.Load(assetBundleId);

			errorno = 0;
			while (!TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(assetBundleId, out errorno)) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			// The flag is set after SetCharacter, so a caller polling EndAssetBundleLoad never
			// sees true before the images exist.
			SetCharacter (charId);

			_endAssetBundleLoad = true;
		}

		/// <summary>
		/// Fills in the character's art across the stages. It sets the icon sprite in stage one and
		/// puts a copy of the stand prefab in stage two and in stage three. It also sets both name
		/// sprites from the status atlas and the stage-two caption text.
		/// </summary>
		private void SetCharacter( int charId )
		{
			//panel chara_get
			var go = TBmonoBehaviour.SearchAssignPass (_charOpen01.transform, "Danshi_get/null/null_panel/squares");
			UISprite sprite = go.GetComponent<UISprite> ();
			sprite.spriteName = SpriteNameUtility.GetMiniCharaBtnSpName (charId);

			//panel chara_cut
			go = TBmonoBehaviour.SearchAssignPass (_charOpen02.transform, "Chara_cut/pos_Chara");

			int assetBundleId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_StandBase01Set (charId);

			// The same stand prefab is instantiated twice, once for each stage. Both copies belong
			// to this panel and are destroyed in Clear.
			_charStand01 = GameObject.Instantiate( TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(assetBundleId, false) );
			_charStand01.transform.SetParent (go.transform, false);

			// Every child returned by GetChildren is deactivated, so only the copy's own root
			// sprite stays visible.
			var children01 = ComponentExtensions.GetChildren (_charStand01.transform, false);
			for (int i = 0; i < children01.Length; ++i) {
				children01 [i].SetActive (false);
			}

			//panel pos_chara
			go = TBmonoBehaviour.SearchAssignPass (_charOpen03.transform, "pos_Chara");
			_charStand02 = GameObject.Instantiate( TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(assetBundleId, false) );
			_charStand02.transform.SetParent (go.transform, false);

			var children02 = ComponentExtensions.GetChildren (_charStand02.transform, false);
			for (int i = 0; i < children02.Length; ++i) {
				children02 [i].SetActive (false);
			}

			// Lowers pos_Chara by half the sprite height, times the node's y scale. Example: p0.y
			// = 0, height 600 and scale.y 1 give a new y of -300. The sprite's height and the
			// node's scale set the offset.
			Vector3 p0 = go.transform.localPosition;
			Vector3 s0 = go.transform.localScale;

			UISprite spriteCha = _charStand02.GetComponent<UISprite>();
			Vector2 size = new Vector2 (spriteCha.width, spriteCha.height);

			Vector3 p1 = new Vector3 (p0.x, p0.y - ((size.y / 2f) * s0.y), p0.z);

			go.transform.localPosition = p1;

			//panel charname
			assetBundleId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_statusAtlas (charId);

			// The atlas is taken from the second bundle's prefab and applied to both name sprites.
			UIAtlas uiAtlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(assetBundleId, false).GetComponent<UIAtlas> ();

			UISprite spriteName = TBmonoBehaviour.SearchAssignPass<UISprite>(_charOpen03.transform, "name/name/pos_name");
			spriteName.atlas = uiAtlas;
			spriteName.spriteName = SpriteNameUtility.GetStatusCharaNameSpName (charId);

			spriteName = TBmonoBehaviour.SearchAssignPass<UISprite>(_charOpen03.transform, "name/name02/pos_name");
			spriteName.atlas = uiAtlas;
			spriteName.spriteName = SpriteNameUtility.GetStatusCharaNameSpName (charId);

			//キャラクター欄
			UILabel label = TBmonoBehaviour.SearchAssignPass<UILabel> (_charOpen02.transform, "cutin_text/text");
			// The catch-phrase message id comes from the character table, and OutGameMessage turns
			// it into display text.
			label.text = OutGameMessage.getMsgData( (int)TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_catchPhrase (charId) );
		}

		private bool _isPlayed = false;			// 演出終わり
		private bool _isWhiteFade = false; 		// ホワイトアウトフラグ

		/// <summary>
		/// Stage roots found in Create. Clear deactivates them and Show(false) reactivates stage
		/// one.
		/// </summary>
		private GameObject _charOpen01 = null;
		private GameObject _charOpen02 = null;
		private GameObject _charOpen03 = null;
		private GameObject _charOpen04 = null;

		private GameObject _charStand01 = null;
		private GameObject _charStand02 = null;

		private GameObject _tapPlease = null;

		/// <summary>
		/// Tween drivers added in InitAnime. Each is tied to one stage root or to the tap prompt,
		/// and to one tween group.
		/// </summary>
		UIPlayTween _open01Anime = null;
		UIPlayTween _open01OutAnime = null;
		UIPlayTween _open02Anime = null;
		UIPlayTween _open03Anime = null;
		UIPlayTween _open04Anime = null;
		UIPlayTween _tapPleaseAnime = null;

		Effect.CharaOpenEffect _cutInEffect_00 = null;
		Effect.CharaOpenEffect _cutInEffect_01 = null;

		int _characterId = 0;	// 登場キャラ
		bool _endAssetBundleLoad = false;
	}
}
