/*
 * Shows one character's status window: portrait, name and voice actor sprites, bond level, dirt
 * meter, profile and skill texts, plus unlock, favourite-entry and voice views. Create must run
 * first: it finds the child widgets by path, wires the buttons, builds the Status, Voice and
 * CharaZoom helpers and sets the fixed localized texts. Show(false) queues LoadAssetBundle, which
 * waits for the character's status atlas, shows the panel and fills it through SetViewData;
 * Show(true) unloads that atlas and resets the state. The back-callback list is shared by the
 * close buttons, the Android back key and the unlock flow. Changing the favourite is split into a
 * request and later success or failure calls.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Caltenex;
using Caltenex.WebNetwork;
using brivovio;

namespace UI
{
	public class StatusWindow : PanelBase
	{  
		/// <summary>
		/// Count of page indicators built in Create and the upper bound for _nowPage;
		/// _statusObjectList holds the same two pages (Status, Profile), so both must stay the same
		/// length.
		/// </summary>
		const int MAX_PAGE_NUM = 2;
		/// <summary>
		/// Used by Update as the page width when turning the scroll clip offset into a page index;
		/// dividing by half of it makes the index switch once a page is scrolled past its midpoint.
		/// </summary>
		const float NEXT_GRID_POSITION_X = 1016f;
		
		GameObject					_commonObject     	= null;		// 共通UIオブジェクト
		GameObject                  _profileStatus      = null;     // Profile/Statusダイナミックリスト
        GameObject                  _entryText          = null;     // Entryテキスト

		List<GameObject>			_page				= null;		// ページUI
		List<GameObject>			_statusObjectList	= null;		// 能力オブジェクト配列
		UI.Status.Status			_status				= null;		// ステータス
		UI.Status.Voice				_voice				= null;		// ボイス
		/// <summary>
		/// One list object is both the onClick list of the two close buttons and the list run by
		/// the back key and the unlock flow. SetBackButtonCallBack replaces it with a new list, so
		/// it must reassign both onClick fields.
		/// </summary>
		List<EventDelegate>			_backButtonCallback = new List<EventDelegate>();
		UIButton					_backButton 		= null;		// 戻るボタン 
		UIButton					_closeButton 		= null;		// 閉じるボタン
		UIButton					_zoomButton		    = null;		// ズームボタン
		UIButton					_entryButton		= null;		// エントリーボタン
		UIButton					_unlockCloseButton 	= null;		// 未開放時の閉じるボタン
		UIButton					_unlockButton 		= null;		// 解放ボタン
		UIButton					_unlockKeyButton 	= null;		// 解放ボタン
		UIButton					_left               = null;     // 左
		UIButton					_right              = null;     // 右

		UISprite					_nameSprite;					// 名前
		UISprite					_voiceActorSprite;				// 声優
		UISprite					_charaSprite;					// キャラクター
		UIPlayTween					_releaseAnime       = null;     // 解放済みアニメ
		UIPlayTween					_notReleaseAnime    = null;     // 未解放アニメ

		UI.Status.CharaZoom			_charaZoom			= null; 	// 立ち絵拡大ビュー
		/// <summary>
		/// Set in Create to a CharaOpenUnlock; UnlockCallback runs it after passing the target id
		/// to the open panel.
		/// </summary>
		ISimpleCallback				_unlockCallback		= null;
		int							_targetCharId		= 0;		// 表示対象キャラ
        /// <summary>
        /// Favourite before RequestUserChangeFavorite changed it; UserChangeFavoriteFailed restores
        /// it.
        /// </summary>
        int                         _oldFavCharId       = 0;        // 変更前Favキャラ
		/// <summary>
		/// Chooses the locked layout in SetViewData. Show(true) resets it to false, so it must be
		/// set again before each opening.
		/// </summary>
		bool						_isNotRelease		= false;	// 未開放状態で見るか
		/// <summary>
		/// Depth of this panel, read once in Create; the half-black overlay is played one level
		/// below it so it sits behind the window.
		/// </summary>
		int							_depth				= 0;
		/// <summary>
		/// Index into _page and _statusObjectList, kept in 0.._page.Count-1; Update recomputes it
		/// from the scroll position each frame, and the arrow buttons step it.
		/// </summary>
		int							_nowPage			= 0;
        /// <summary>
        /// Write-only. 0 means no character: LoadAssetBundle skips loading, SetViewData clears the
        /// sprites and UnlockCallback does nothing.
        /// </summary>
        public int TargetCharId
		{
			set
			{
				_targetCharId = value;
			}
		}	
		
		public bool IsNotRelease
		{
			set
			{
				_isNotRelease = value;
			}
		}
		
		/// <summary>
		/// False from Show(false) until LoadAssetBundle finishes; Show(true) refuses to close while
		/// it is false, so the atlas is not unloaded during its load.
		/// </summary>
		bool						_isLoadEnd			= true;
		public bool IsLoadEnd
		{
			get { return _isLoadEnd; }
		}

		public override void Create ( GameObject go )
		{
			base.Create(go);

			//戻るボタン
			_backButton = _panel.transform.SearchAssignPass<UIButton>("GameObject/back_button");
			// EventDelegate.Set replaces the onClick list with this single delegate; the back
			// button only leaves the voice view.
			EventDelegate.Set(_backButton.onClick, new EventDelegate.Callback(ViewCommon));
			
			//閉じるボタン
			_closeButton = _panel.transform.SearchAssignPass<UIButton>("GameObject/close");
			// The list object itself is assigned, so callbacks added to it later also fire here
			// until SetBackButtonCallBack swaps in a new list.
			_closeButton.onClick= _backButtonCallback;

			//開放ビューの閉じるボタン
			_unlockCloseButton = _panel.transform.SearchAssignPass<UIButton>("GameObject/close_button");
			_unlockCloseButton.onClick = _backButtonCallback;

			//解放ボタン
			_unlockButton = _panel.transform.SearchAssignPass<UIButton>("GameObject/unlock_button");
			// Both unlock buttons share one handler; SetViewData shows at most one of them,
			// depending on the cost item.
			EventDelegate.Set(_unlockButton.onClick, new EventDelegate.Callback(UnlockCallback));
			_unlockKeyButton = _panel.transform.SearchAssignPass<UIButton>("GameObject/unlock_button_key");
			EventDelegate.Set(_unlockKeyButton.onClick, new EventDelegate.Callback(UnlockCallback));
			// The unlock request and its reveal; the window closes through its back callbacks.
			SetUnloackCallback(new CharaOpenUnlock(() => EventDelegate.Execute(_backButtonCallback)));
			
			//ボイスビュー
			GameObject voiceObject = _panel.transform.SearchAssignPass("GameObject/voice");
			_voice = new UI.Status.Voice(voiceObject);	
			
			//立ち絵拡大
			GameObject charaZoom        = _panel.transform.SearchAssignPass("GameObject/CharaZoom");
			_charaZoom                  = new UI.Status.CharaZoom(charaZoom);
			
			// StatusView
			_commonObject               = _panel.transform.SearchAssignPass("GameObject/common");
			_commonObject.SetActive(true);

			// For i = 0 the path is "page_Grid/page_off_01/page_on_01": the "on" child inside each
			// "off" indicator is stored, and Update activates only the one for the current page.
			_page = new List<GameObject>();
			for( int i = 0; i < MAX_PAGE_NUM; ++i )
			{
				// OFF
				string offName  = "page_off_" + ( i + 1 ).ToString( "00" );
				string onNmae   = "page_on_"  + ( i + 1 ).ToString( "00" );
				GameObject page = _commonObject.transform.SearchAssignPass("page_Grid/" + offName + "/" + onNmae);
				_page.Add( page );
			}
			
			//左右スライドボタン
			_left = _commonObject.transform.SearchAssignPass<UIButton>("left");
			EventDelegate.Set( _left.onClick,  new EventDelegate.Callback( LeftButtonCallback ) );
			_right = _commonObject.transform.SearchAssignPass<UIButton>("right");
			EventDelegate.Set( _right.onClick,  new EventDelegate.Callback( RightButtonCallback ) );

			_zoomButton = _commonObject.transform.SearchAssignPass<UIButton>("zoom_icon");
			// The zoom icon stays inactive; SetViewData only changes its isEnabled.
			_zoomButton.gameObject.SetActive(false);

			UIButton charaButton        = _panel.transform.SearchAssignPass<UIButton>("GameObject/chara");
			_profileStatus              = _commonObject.transform.SearchAssignPass("profile_status");
			GameObject statusObject 	= _profileStatus.transform.SearchAssignPass("Status");
			_status                 	= new UI.Status.Status(statusObject);
			// The Status helper's voice button opens the voice view.
			_status.SetVoiceButtonCallback(ViewVoice);
			GameObject skillObject  = _profileStatus.transform.SearchAssignPass("Status/Skill/text _02"); 
            // The second skill line is hidden, though it still receives its localized text further
            // down.
            skillObject.SetActive(false);
			
			GameObject profileObject    = _profileStatus.transform.SearchAssignPass("Profile");
			
			// ダイナミックリスト格納
			_statusObjectList       = new List<GameObject>();
			// Order matters: index 0 is Status and 1 is Profile, matching the page numbers that
			// the arrow buttons pass to CenterOn.
			_statusObjectList.Add( statusObject );
			_statusObjectList.Add( profileObject );
			
			// 位置調整
			UICenterOnChild center  = _profileStatus.GetComponent<UICenterOnChild>();
			center.springStrength   = 40f;

			// エントリーボタン
			GameObject entry 		= _commonObject.transform.SearchAssignPass("home_entry");
			_entryButton            = entry.transform.SearchAssignPass<UIButton>("btn");
			EventDelegate.Set(_entryButton.onClick,  new EventDelegate.Callback(RequestUserChangeFavorite));
            _entryText              = entry.transform.SearchAssignPass("text");
            _entryText.SetActive(true);
            GameObject entryOn      = entry.transform.SearchAssignPass("text_on");
            // "text_on" stays hidden; SetViewData and UserChangeFavoriteSuccess instead swap the
            // message shown on "text".
            entryOn.SetActive(false);
			
			// ボイスアクセッサ
			GameObject nameActor        = _panel.transform.SearchAssignPass("GameObject/pos_Name_VoiceActor_Panel");
			GameObject name        		= nameActor.transform.SearchAssignPass("pos_Name");
			_nameSprite            		= name.transform.SearchAssignPass<UISprite>("Name");
			GameObject voiceActor  		= nameActor.transform.SearchAssignPass("pos_VoiceActor");
			_voiceActorSprite	   		= voiceActor.transform.SearchAssignPass<UISprite>("VoiceActor");
			GameObject posChara    		= _commonObject.transform.SearchAssignPass("pos_Character_Panel");
			_charaSprite		   		= posChara.transform.SearchAssignPass<UISprite>("Chr");
			
			_isNotRelease = false;
			_isLoadEnd = true;
			_depth = _panel.GetComponent<UIPanel>().depth;
			_nowPage = 0;
			
			// Two play-tween components on the same object differ only in tweenGroup, so
			// SetViewData can play the released or the locked group alone; resetOnPlay restarts
			// the tweens at each opening.
			GameObject parent = _panel.transform.SearchAssignPass("GameObject");
			_releaseAnime       = parent.AddComponent<UIPlayTween>();
			_releaseAnime.tweenTarget = parent;
			_releaseAnime.includeChildren = true;
			_releaseAnime.resetOnPlay = true;
			_releaseAnime.tweenGroup = 11;
			
			_notReleaseAnime       = parent.AddComponent<UIPlayTween>();
			_notReleaseAnime.tweenTarget = parent;
			_notReleaseAnime.includeChildren = true;
			_notReleaseAnime.resetOnPlay = true;
			_notReleaseAnime.tweenGroup = 12;

			// ローカライズ文言
			OutGameMessage.setMsgData(_panel, "GameObject/close/Txt_btn_close_01", (int)Localization.Message.LinkID.CLOSE);
			OutGameMessage.setMsgData(_panel, "GameObject/close_button/text",      (int)Localization.Message.LinkID.CLOSE);
			OutGameMessage.setMsgData(_panel, "GameObject/unlock_button/unlock",   (int)Localization.Message.LinkID.CHAROPEN_TXT);
			// The cost counts start at "0"; SetViewData writes the real count on the button it
			// shows.
			OutGameMessage.setMsgData(_panel, "GameObject/unlock_button/num",      "0");
			OutGameMessage.setMsgData(_panel, "GameObject/unlock_button_key/unlock", (int)Localization.Message.LinkID.CHAROPEN_TXT);
			OutGameMessage.setMsgData(_panel, "GameObject/unlock_button_key/num",    "0");
			
			OutGameMessage.setMsgData(voiceObject, "button/voice_01/text",                 (int)Localization.Message.LinkID.STATUS_VOICE_BTN);
			OutGameMessage.setMsgData(voiceObject, "button/voice_02/text",                 (int)Localization.Message.LinkID.STATUS_PROFILE_BTN);
			OutGameMessage.setMsgData(voiceObject, "Scroll View_01/voice_01/title",        (int)Localization.Message.LinkID.STATUS_VOICE_TITLE);
			OutGameMessage.setMsgData(voiceObject, "Scroll View_01/voice_01/button/text",  (int)Localization.Message.LinkID.STATUS_VOICE_LIST);
			OutGameMessage.setMsgData(voiceObject, "Scroll View_01/voice_01/text",         (int)Localization.Message.LinkID.STATUS_VOICE_DESC);

			OutGameMessage.setMsgData(_commonObject, "home_entry/text_on",                      (int)Localization.Message.LinkID.STATUS_ENTRY_ON);
			OutGameMessage.setMsgData(_commonObject, "home_entry/text",                         (int)Localization.Message.LinkID.STATUS_ENTRY);
			OutGameMessage.setMsgData(_commonObject, "Yogore/Lv/moji",                          (int)Localization.Message.LinkID.STATUS_DIRT_LEVEL);
			OutGameMessage.setMsgData(_commonObject, "Kizuna_Lv/base/text",                     1904);
			OutGameMessage.setMsgData(_commonObject, "Kizuna_Lv/base/next",                     (int)Localization.Message.LinkID.STATUS_KIZUNA_NEXT);
			
			OutGameMessage.setMsgData(_commonObject, "kankei/kankei/title",                     (int)Localization.Message.LinkID.STATUS_KANKEI_TITLE);
			OutGameMessage.setMsgData(_commonObject, "kankei/Grid_01/btn_01/text",              (int)Localization.Message.LinkID.STATUS_KANKEI_NAME);
			OutGameMessage.setMsgData(_commonObject, "kankei/Grid_01/btn_02/text",              (int)Localization.Message.LinkID.STATUS_KANKEI_NAME);
			OutGameMessage.setMsgData(_commonObject, "kankei/Grid_01/btn_03/text",              (int)Localization.Message.LinkID.STATUS_KANKEI_NAME);
			OutGameMessage.setMsgData(_commonObject, "kankei/Grid_02/btn_01/text",              (int)Localization.Message.LinkID.STATUS_KANKEI_NAME);
			OutGameMessage.setMsgData(_commonObject, "kankei/Grid_02/btn_02/text",              (int)Localization.Message.LinkID.STATUS_KANKEI_NAME);
			OutGameMessage.setMsgData(_commonObject, "kankei/Grid_02/btn_03/text",              (int)Localization.Message.LinkID.STATUS_KANKEI_NAME);
			
			OutGameMessage.setMsgData(_commonObject, "kankei/text",                             (int)Localization.Message.LinkID.STATUS_KANKEI_DESC);

			OutGameMessage.setMsgData(_profileStatus, "Status/common_button/voice_button/text", (int)Localization.Message.LinkID.STATUS_VOICE_VIEW);
			OutGameMessage.setMsgData(_profileStatus, "Status/common_button/story_button/text", (int)Localization.Message.LinkID.STATUS_TREE_VIEW);
			OutGameMessage.setMsgData(_profileStatus, "Status/nickname/title",                  (int)Localization.Message.LinkID.STATUS_NN_TITLE);
			OutGameMessage.setMsgData(_profileStatus, "Status/Skill/title/text",                (int)Localization.Message.LinkID.STATUS_SKILL_TITLE);
			OutGameMessage.setMsgData(_profileStatus, "Status/Skill/text",                      (int)Localization.Message.LinkID.STATUS_SKILL_TXT1);
			OutGameMessage.setMsgData(_profileStatus, "Status/Skill/text _02",                  (int)Localization.Message.LinkID.STATUS_SKILL_TXT2);
			OutGameMessage.setMsgData(_profileStatus, "Profile/Birthday/title",                 (int)Localization.Message.LinkID.STATUS_BIRTHDAY_TITLE);
			OutGameMessage.setMsgData(_profileStatus, "Profile/Height/title",                   (int)Localization.Message.LinkID.STATUS_HEIGHT_TITLE);
			OutGameMessage.setMsgData(_profileStatus, "Profile/Hobby/title",                    (int)Localization.Message.LinkID.STATUS_HOBBY_TITLE);
			OutGameMessage.setMsgData(_profileStatus, "Profile/Like/title",                     (int)Localization.Message.LinkID.STATUS_LIKE_TITLE);
		}

		/// <summary>
		/// Does nothing while the panel is inactive.
		/// </summary>
		public override void Update()
		{
			if ( active )
			{
				// Androidのバックボタン
				if ( SystemManager.downBackKey && OutGameManager.Instance.Status.isFinished )
				{   
					if( _voice.IsView )
					{
						ViewCommon();
					}
					else
					{
						EventDelegate.Execute(_backButtonCallback);
					}
				}

				_voice.Update();

				// While the voice view covers the common UI, the page indicators are left as they
				// are.
				if( _voice.IsView )
				{
					return;
				}
				
				UIPanel panel       = _profileStatus.GetComponent<UIPanel>();
				// The offset is divided by 508 and truncated. Example: offset 600 gives 1.18, so
				// page 1; offset 400 gives 0.78, so page 0; -300 truncates to 0. Clamp keeps any
				// overscroll inside the page range.
				_nowPage = (int)(panel.clipOffset.x / (NEXT_GRID_POSITION_X * 0.5f));
				_nowPage = Mathf.Clamp( _nowPage, 0, _page.Count - 1 );
				
				// ページ送りUI
				for( int i = 0; i < _page.Count; ++i )
				{
					if( i == _nowPage )
					{
						// ON
						_page[i].SetActive( true );
						
						if( i - 1 >= 0 )
						{
							_left.gameObject.SetActive( true );
						}
						else
						{
							_left.gameObject.SetActive( false );
						}
						
						if( i + 1 < _page.Count )
						{
							_right.gameObject.SetActive( true );
						}
						else
						{
							_right.gameObject.SetActive( false );
						}
					}
					else
					{
						// OFF
						_page[i].SetActive( false );
					}
				}
			}
		}
		
		
		/// <summary>
		/// Releases the helpers and destroys the common object before the base panel is torn down.
		/// </summary>
		public override void Destroy ()
		{
			// This empties the list the close buttons use as their onClick.
			_backButtonCallback.Clear();
			_page.Clear();
			_statusObjectList.Clear();
			
			if(_voice != null) {
				_voice.Destroy();
			}
			_voice = null;

			if(_status != null) {
				_status.Destroy();
			}
			_status = null;
			
			if(_charaZoom != null)
			{
				_charaZoom.Destroy();
			}
			_charaZoom = null;
			
			if( null != _commonObject )
			{
				GameObject.Destroy( _commonObject );
			}
			_commonObject = null;

			_releaseAnime = null;
			_notReleaseAnime = null;

			base.Destroy();
		}
		//--------------------

		// ステータス画面に戻る
		void ViewCommon()
		{
			SoundManager.Instance.PlaySE(2);
			_commonObject.SetActive(true);
			_backButton.gameObject.SetActive(false);
			_closeButton.gameObject.SetActive(true);
			
			_voice.Close();
		}

		// ボイス画面を見る
		void ViewVoice()
		{
			SoundManager.Instance.PlaySE(1);
			_commonObject.SetActive(false);
			_backButton.gameObject.SetActive(true);
			_closeButton.gameObject.SetActive(false);

			_voice.View();
		}
		
		//--------------------
		// データのバインド
		
		public override void Show(bool hide=false,int option=0)
		{
			if(!hide){
				_isLoadEnd = false;
				_nowPage = 0;
				SetBackButtonCallBack(CloseWindow);
				_commonObject.SetActive(true);
				UIDialogManager.Instance.HalfBlackPlayInAnime(_depth-1);
				TaskWorker.Instance.AddTask(LoadAssetBundle(hide, option));

				// enableSkinShip stays off while this window is open and is turned back on when it
				// closes.
				OutGameManager.Instance.setCurrentChara( _targetCharId );
				FavoriteCharacter.Instance.enableSkinShip = false;
			}
			else{
				if(!OutGameManager.Instance.Status.isFinished){
					return;
				}
				if( !_isLoadEnd ){
					return;
				}
				// Unloads the same atlas id that LoadAssetBundle loaded, so _targetCharId must
				// still be the opened character here; it is zeroed only afterwards.
				int statusAtlas =  TBDBManager.Instance._characterParamAccessor.get_statusAtlas(_targetCharId);
				AssetBundleFileManager.Instance.Unload(statusAtlas);
				FavoriteCharacter.Instance.enableSkinShip = true;
				
				UIDialogManager.Instance.HalfBlackPlayOutAnime();
				_status.Clear();
				_voice.Clear();
				// Clearing the callbacks and resetting the target and mode means the next opening
				// starts from an empty back list and the released layout.
				_backButtonCallback.Clear();
				_targetCharId = 0;
				_isNotRelease = false;
				base.Show(hide,option);
			}
		}
		
		/// <summary>
		/// Registered as a back callback by Show(false); plays a sound effect and closes through
		/// Show(true).
		/// </summary>
		void CloseWindow()
		{
			SoundManager.Instance.PlaySE(2);
			Show(true,0);
		}
		
		/// <summary>
		/// Coroutine run by TaskWorker: it polls IsLoaded2 once per frame until the atlas reports
		/// loaded, then shows the panel, fills it and rewinds the scroll. With id 0 it skips the
		/// wait.
		/// </summary>
		private IEnumerator LoadAssetBundle(bool hide=false, int option=0)
		{
			if(_targetCharId != 0)
			{
				int assetBundleId  = TBDBManager.Instance._characterParamAccessor.get_statusAtlas(_targetCharId);
				AssetBundleFileManager.Instance.Load(assetBundleId);
				int errorno        = 0;
				while(!AssetBundleFileManager.Instance.IsLoaded2(assetBundleId, out errorno))
				{
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
			}

			// The panel is shown only after the atlas is loaded, so the sprites set in SetViewData
			// draw from it at once.
			base.Show(hide,option);

			
			SetViewData();
			
			UIScrollView scrollView = _profileStatus.GetComponent<UIScrollView>();
			// Rewinding the scroll puts the clip offset back at the start, so Update computes page
			// 0 again.
			scrollView.ResetPosition();

			_isLoadEnd = true;
		}
		
		//--------------------
		
		
		void SetViewData()
		{
			if(_targetCharId != 0)
			{
				int assetBundleId  = TBDBManager.Instance._characterParamAccessor.get_statusAtlas(_targetCharId);
				// The three sprites share the atlas that LoadAssetBundle loaded for this
				// character.
				UIAtlas atlas      = AssetBundleFileManager.Instance.Get<GameObject>(assetBundleId, false).GetComponent<UIAtlas>();
				_charaSprite.atlas = atlas;
				_charaSprite.spriteName       = SpriteNameUtility.GetStatusCharaSpName(_targetCharId);
				
				_voiceActorSprite.atlas = atlas;
				_voiceActorSprite.spriteName  = SpriteNameUtility.GetStatusCharaVoiceNameSpName(_targetCharId);
				
				_nameSprite.atlas = atlas;
				_nameSprite.spriteName  = SpriteNameUtility.GetStatusCharaNameSpName(_targetCharId);
				
				UISprite bg       = _panel.transform.SearchAssignPass<UISprite>("GameObject/bg");
				uint bgIndex      = TBDBManager.Instance._characterParamAccessor.get_vowel_id(_targetCharId);
				// The background sprite name is the vowel id padded to three digits, so id 7
				// becomes "007".
				bg.spriteName     = bgIndex.ToString("000");
				
				// Both unlock buttons and the back button are reset here; the locked branch
				// re-shows at most one unlock button.
				_unlockButton.gameObject.SetActive(false);
				_unlockKeyButton.gameObject.SetActive(false);
				_backButton.gameObject.SetActive(false);

				_status.SetCharData(_targetCharId, _isNotRelease);

				GameObject lockIcon = _commonObject.transform.SearchAssignPass("pos_Character_Panel/lock_icon");
				// Locked layout: entry and zoom are disabled, the lock icon and the unlock-close
				// button replace the normal close button, the status helper is disabled and both
				// meters show zero.
				if(_isNotRelease)
				{
					_closeButton.gameObject.SetActive(false);
					_zoomButton.isEnabled = false;
					_entryButton.isEnabled = false;
					_entryText.SetActive(true);
					OutGameMessage.setMsgData(_commonObject, "home_entry/text", (int)Localization.Message.LinkID.STATUS_ENTRY);
					lockIcon.SetActive(true);
					_unlockCloseButton.gameObject.SetActive(true);
					_status.SetEnabled(false);

					SetKizuna(0);
					SetDirtLevel(0);

					// Condition 1 keeps the defaults, cost item 1 with a count of 0. Any other
					// condition reads the item and count from the unlock table. Only items 1 and
					// 13 have a button; any other item leaves both unlock buttons hidden.
					int unlockCondition       = TBDBManager.Instance._characterParamAccessor.get_unlockCondition(_targetCharId);
					int unlockCost            = 1;
					int unlockCostNum         = 0;
					if( unlockCondition != 1 )
					{
						unlockCost            = TBDBManager.Instance._characterUnlockAccessor.get_costItem(unlockCondition);
						unlockCostNum         = TBDBManager.Instance._characterUnlockAccessor.get_costNum(unlockCondition);
					}

					if(unlockCost == 1)
					{
						_unlockButton.gameObject.SetActive(true);
						OutGameMessage.setMsgData(_panel, "GameObject/unlock_button/num",        unlockCostNum.ToString());	
					}
					else if(unlockCost == 13)
					{
						_unlockKeyButton.gameObject.SetActive(true);
						OutGameMessage.setMsgData(_panel, "GameObject/unlock_button_key/num",    unlockCostNum.ToString());
					}
					
					_notReleaseAnime.Play(true);
				}
				else
				{
					// If this character is already the favourite, the entry button is disabled and
					// shows the "entry on" message.
					if(_targetCharId == UserInfoManger.Instance.GetFavoriteCharId())
					{
						_entryButton.isEnabled = false;
						OutGameMessage.setMsgData(_commonObject, "home_entry/text", (int)Localization.Message.LinkID.STATUS_ENTRY_ON);
					}
                    else
					{
						_entryButton.isEnabled = true;
						OutGameMessage.setMsgData(_commonObject, "home_entry/text", (int)Localization.Message.LinkID.STATUS_ENTRY);
                    }
					
					_closeButton.gameObject.SetActive(true);
					_zoomButton.isEnabled = true;
					lockIcon.SetActive(false);
					_unlockCloseButton.gameObject.SetActive(false);
					_status.SetEnabled(true);

					UserInfoManger.CHAR_DATA userData = UserInfoManger.Instance.GetCharData(_targetCharId);
					SetKizuna(userData.bondsExp);
					SetDirtLevel(userData.dirtValue);

					_voice.SetCharData(_targetCharId);
					
					// The level label uses the same dirt-to-level conversion as SetDirtLevel.
					int level = NursingData.getDirtLevel(userData.dirtValue);
					OutGameMessage.setMsgData(_commonObject, "Yogore/Lv/lv_moji", level.ToString());

					//キャラを開放したことで光り始めている項目をクリアしておく。
					GameObject alertIcon = _commonObject.transform.SearchAssignPass("profile_status/Status/common_button/icon");
					if ( null != alertIcon )
					{
						alertIcon.SetActive( false );
					}

					// Records the character in the saved "StatusCharList" once. It saves only when
					// the id is new, so the list holds no duplicates.
					List<int> hasSeenStatusList = SaveData.GetList<int>("StatusCharList", new List<int>());
					if(!hasSeenStatusList.Contains(_targetCharId))
					{
						hasSeenStatusList.Add(_targetCharId);
						SaveData.SetList<int>("StatusCharList", hasSeenStatusList);
						SaveData.Save();
					}

					_releaseAnime.Play(true);
				}
				
				// The badge appears only when new cards exist, and its count is capped at 99: 150
				// new cards shows "99".
				int cardEquipCnt               = UserInfoManger.Instance.GetNewCardList().Count;
				GameObject newCardIcon         = _commonObject.transform.SearchAssignPass("profile_status/Status/common_button/icon_equip");

				if( cardEquipCnt > 0 )
				{
					if( null != newCardIcon )
					{
						newCardIcon.SetActive( true );
					}
					cardEquipCnt = Mathf.Min(99, cardEquipCnt);
					cardEquipCnt = Mathf.Max(0, cardEquipCnt);
					OutGameMessage.setMsgData( _commonObject, "profile_status/Status/common_button/icon_equip/count", cardEquipCnt.ToString() );
				}
				else
				{
					if( null != newCardIcon )
					{
						newCardIcon.SetActive( false );
					}
				}

				string birthday = TBDBManager.Instance._characterParamAccessor.get_birthday(_targetCharId);
				byte height     = TBDBManager.Instance._characterParamAccessor.get_height(_targetCharId);
				string hobby    = OutGameMessage.getMsgData((int)TBDBManager.Instance._characterParamAccessor.get_hobby(_targetCharId));
				string like     = OutGameMessage.getMsgData((int)TBDBManager.Instance._characterParamAccessor.get_favorite(_targetCharId));
				string skillTip = OutGameMessage.getMsgData((int)TBDBManager.Instance._characterParamAccessor.get_skill(_targetCharId));
				string profile  = OutGameMessage.getMsgData((int)TBDBManager.Instance._characterParamAccessor.get_description(_targetCharId));

				// The birthday must hold at least two '/'-separated parts; for a string "a/b", a
				// and b fill the two arguments of the birthday text.
				string[] birthdayArray = birthday.Split('/');

				GameObject profileStatus = _commonObject.transform.SearchAssignPass("profile_status");
				OutGameMessage.setLabelMessage(profileStatus, "Profile/text", profile);
				OutGameMessage.setMsgData(profileStatus, "Profile/Birthday/text", (int)Localization.Message.LinkID.STATUS_BIRTHDAY_TEXT, new object[] { birthdayArray[0], birthdayArray[1] });
				OutGameMessage.setMsgData(profileStatus, "Profile/Height/text", (int)Localization.Message.LinkID.STATUS_HEIGHT_TEXT, new object[] { height.ToString() });
				OutGameMessage.setMsgData(profileStatus, "Profile/Hobby/text", hobby);
				OutGameMessage.setMsgData(profileStatus, "Profile/Like/text", like);
				OutGameMessage.setMsgData(profileStatus, "Status/Skill/text", skillTip);
			}
			else
			{	
				_entryButton.isEnabled = false;
				OutGameMessage.setMsgData(_commonObject, "home_entry/text", (int)Localization.Message.LinkID.STATUS_ENTRY);
				
				_charaSprite.atlas    = null;
				_voiceActorSprite.atlas = null;
				_nameSprite.atlas = null;
				
				_voice.SetCharData(0);
			}
		}
		
		/// <summary>
		/// Walks the cumulative exp table until the first row whose exp exceeds exp; i is that row
		/// and total its exp, and the level comes from row i-1. Example table 0, 100, 300 with exp
		/// 150: i stops at 2 and total is 300. The level is read from row 1. The span is
		/// 300-100=200 and the progress 50, so fill is 0.25 and the label reads "150exp". When no
		/// row exceeds exp, i equals the table size and the maximum branch runs.
		/// </summary>
		void SetKizuna(int exp)
		{
			// 経験値から絶対レベルを算出
			int total = 0;
			int i = 0;
			for (; i < TBDBManager.Instance._characterExpTableAccessor.GetSize(); i++)
			{		
				total = TBDBManager.Instance._characterExpTableAccessor.get_exp(i);
				
				if( total > exp )
				{
					break;
				}
			}
			
			GameObject kizunaLevel = _commonObject.transform.SearchAssignPass("Kizuna_Lv");
			UISprite kizunaLv1 	   = kizunaLevel.transform.SearchAssignPass<UISprite>("lv_moji_01");
			UISprite kizunaLv2 	   = kizunaLevel.transform.SearchAssignPass<UISprite>("lv_moji_02");
			
			int kizuna             = TBDBManager.Instance._characterExpTableAccessor.get_level(i-1);
			string surfaceString   = kizuna.ToString();
			
			// A one-digit level hides the first digit sprite and draws into the second; a
			// two-digit level uses both. Level 7 sets the second sprite to
			// "ui_mission_status_034_007". Only the first two digits are ever drawn.
			if(surfaceString.Length == 1)
			{
				kizunaLv1.gameObject.SetActive(false);
				kizunaLv2.spriteName = "ui_mission_status_034_00" + surfaceString.Substring( 0, 1 ); 	
			}
			else
			{
				kizunaLv1.gameObject.SetActive(true);
				kizunaLv1.spriteName = "ui_mission_status_034_00" + surfaceString.Substring( 0, 1 );
				kizunaLv2.spriteName = "ui_mission_status_034_00" + surfaceString.Substring( 1, 1 );
			}
			
			GameObject kizunaMeter = kizunaLevel.transform.SearchAssignPass("kizuna_meter");
			// The child name is matched exactly as written, trailing space included.
			UISprite kizunaSprite  = kizunaMeter.transform.SearchAssignPass<UISprite>("kizuna_meter ");
			
			GameObject baseObject  = kizunaLevel.transform.SearchAssignPass("base");
			if(i < TBDBManager.Instance._characterExpTableAccessor.GetSize())
			{
				// pos is clamped to 0 so the lower bound is read from a valid row.
				int pos      = Mathf.Max(i-1, 0);
				int lowerExp = TBDBManager.Instance._characterExpTableAccessor.get_exp(pos);
				int spanExp  = total - lowerExp;
				int nowPoint = (exp - lowerExp) % spanExp;
				
				kizunaSprite.fillAmount = (float)nowPoint / (float)spanExp;
				
				int nextPoint       = total - exp;
				OutGameMessage.setLabelMessage(baseObject, "next", nextPoint.ToString()+"exp");
			}
			else
			{
				kizunaSprite.fillAmount = 0;
				OutGameMessage.setLabelMessage(baseObject,   "next", Localization.Message.LinkID.STATUS_LASTKIZUNA);
			}
		}
		
		/// <summary>
		/// Levels below 1 use sprite 038 and levels 1 to 3 use 039, both with tween group 0. Level
		/// 4 uses 040 with group 6, and anything above uses 041 with group 5. Only the meter's
		/// tweeners in the chosen group play; the rest are disabled.
		/// </summary>
		void SetDirtLevel(int dirtValue)
		{
			int level              = NursingData.getDirtLevel(dirtValue);
			GameObject yoroi       = _commonObject.transform.SearchAssignPass("Yogore");
			UISprite meter         = yoroi.transform.SearchAssignPass<UISprite>("meter");

			//頂点になるように傾きをリセット
			meter.gameObject.transform.localRotation = Quaternion.identity;

			int tweenGroup         = 0;
			if(1 > level)
			{
				meter.spriteName   = "ui_mission_status_038";	
			}
			else if(4 > level)
			{
				meter.spriteName   = "ui_mission_status_039";
			}
			else if(level == 4)
			{
				meter.spriteName   = "ui_mission_status_040";
				tweenGroup         = 6;
			}
			else
			{
				meter.spriteName   = "ui_mission_status_041";
				tweenGroup         = 5;
			}
			
			UITweener[] tweener = meter.GetComponents<UITweener>();
			
			for (int i = 0 ; i < tweener.Length ; i++)
			{	
				if(tweenGroup == tweener[i].tweenGroup)
				{
					tweener[i].Play(true);
					tweener[i].enabled = true;
				}
				else
				{
					tweener[i].enabled = false;
				}
			}
		}
		
		/// <summary>
		/// Ignored when no character is set. Otherwise the id goes to CharaOpenPanel before
		/// _unlockCallback runs, so that panel knows which character to open.
		/// </summary>
		void UnlockCallback()
		{
			if( _targetCharId == 0 )
			{
				return;
			}
			
			SoundManager.Instance.PlaySE(1);
			CharaOpenPanel charaOpenPanel = OutGameManager.Instance.GetPanelInstance<CharaOpenPanel>(OutGameManager.PanelID.CharaOpenPanel);
			charaOpenPanel.SetCharacterId( _targetCharId );
			_unlockCallback.Excute();
		}
		//--------------------
		// バックボタンのコールバックを設定

		public void SetBackButtonCallBack(EventDelegate.Callback callback=null)
		{
			EventDelegate.Add(_backButtonCallback,callback);
			List<EventDelegate> list = new List<EventDelegate>();
			for(int i=_backButtonCallback.Count-1; 0<=i; i--)
			{
				list.Add(_backButtonCallback[i]);
			}
			_backButtonCallback = list;
			_closeButton.onClick = _backButtonCallback;
			_unlockCloseButton.onClick = _backButtonCallback;
		}

		/// <summary>
		/// Steps one page back, clamped to the range, and centres the scroll on that page's object;
		/// Update then re-derives _nowPage from the scroll.
		/// </summary>
		void LeftButtonCallback()
		{
			// 現在のページを取得
			UIPanel panel                    = _profileStatus.GetComponent<UIPanel>();
			UICenterOnChild center           = _profileStatus.GetComponent<UICenterOnChild>();
			
			_nowPage--;
			_nowPage = Mathf.Clamp( _nowPage, 0, _page.Count - 1 );
			center.CenterOn( _statusObjectList[_nowPage].transform );
		}

		/// <summary>
		/// Same as LeftButtonCallback, one page forward.
		/// </summary>
		void RightButtonCallback()
		{
			// 現在のページを取得
			UIPanel panel                    = _profileStatus.GetComponent<UIPanel>();
			UICenterOnChild center           = _profileStatus.GetComponent<UICenterOnChild>();
			
			_nowPage++;
			_nowPage = Mathf.Clamp( _nowPage, 0, _page.Count - 1 );
			center.CenterOn( _statusObjectList[_nowPage].transform );
		}

		//--------------------
		// ボタンのコールバックを設定
		
		public void SetTreeButtonCallback(ISimpleCallback callback)
		{
			// Forwards the callback's Excute to the status helper's tree button.
			_status.SetTreeButtonCallback(callback.Excute);
		}
		
		
		public void SetUnloackCallback(ISimpleCallback callback)
		{
			_unlockCallback = callback;
		}
		
		public void SetEquipButtonCallback(ISimpleCallback callback)
		{
			// Forwards the callback's Excute to the status helper's equip button.
			_status.SetEquipButtonCallback(callback.Excute);
		}

        /// <summary>
        /// The old favourite is saved and the new one is set locally before the server request
        /// starts with the favourite's char data id. The result later arrives in
        /// UserChangeFavoriteSuccess or UserChangeFavoriteFailed. A KPI event then sends the
        /// character's uid.
        /// </summary>
        public void RequestUserChangeFavorite()
        {
            _oldFavCharId = UserInfoManger.Instance.GetFavoriteCharId();
            UserInfoManger.Instance.SetFavoriteCharId(_targetCharId);
            int favCharId = UserInfoManger.Instance.GetFavoriteCharId();
            UserInfoManger.CHAR_DATA userData = UserInfoManger.Instance.GetCharData(favCharId);
            OutGameManager.Instance.Status.StartUserChangeFavorite(userData.id);

            //KPI
            int commonId = TBDBManager.Instance._characterParamAccessor.get_uid(_targetCharId);
            Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.UserFavorite, "Charactor", commonId);
        }

        /// <summary>
        /// The server refused the change: the favourite set in RequestUserChangeFavorite goes back.
        /// </summary>
        public void UserChangeFavoriteFailed()
        {
            UserInfoManger.Instance.SetFavoriteCharId(_oldFavCharId);
        }

        /// <summary>
        /// Matches the state SetViewData gives a character that is already the favourite: entry
        /// disabled and the "entry on" text shown.
        /// </summary>
        public void UserChangeFavoriteSuccess()
        {
			_entryButton.isEnabled = false;
			OutGameMessage.setMsgData(_commonObject, "home_entry/text", (int)Localization.Message.LinkID.STATUS_ENTRY_ON);
        }
		
		public void GetVoiceListSuccess(List<NwoVoiceData>voice_list)
		{
			// Passes the server's voice list to the voice helper.
			_voice.GetVoiceListSuccess(voice_list);
		}
        
        public void ChangeNicknameSuccess()
        {
            // Passes the nickname change result to the status helper.
            _status.ChangeNicknameSuccess();
        }
				
		/// <summary>
		/// Toggles the component enabled flag on the two unlock buttons and the unlock-close button
		/// only; all other buttons are left unchanged.
		/// </summary>
		public void SetButtonEnabled(bool isEnabled)
		{
			_unlockCloseButton.enabled = isEnabled;
			_unlockButton.enabled      = isEnabled;
			_unlockKeyButton.enabled      = isEnabled;
		}
	}
}
