/*
 * Drives a mission selection screen with two horizontally scrolled pages. The main page has three
 * difficulty buttons and three goal slots, and the event page shows the event period, scores and a
 * banner. Create wires every widget and must run before any other call. The host then feeds data
 * through SetKnowDataList, SetEventData and SetBanner, and attaches handlers through SetCallback,
 * SetLockButtonCallback and SetKnowButtonCallback. Each frame, Update derives the page and
 * category from the scroll clip offset and refreshes the event countdown. ClickBanner and
 * SetEventFocus work as a pair: they scroll to a page and keep the start button disabled until the
 * scroll arrives.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using brivovio;

namespace UI
{
	public class MissionSelectPanel : PanelBase
	{

		/// <summary>
		/// Picks which button SetCallback wires; DETAIL, REWARD and EVENT_STORY are buttons on the
		/// event page.
		/// </summary>
		public enum Button
		{
			START,
			HENSEI,
			SONG,
			DETAIL,
			REWARD,
			EVENT_STORY,
		};

		/// <summary>
		/// Mirrors the integer state of each goal entry: by declaration order PROGRESS is 0,
		/// RECEIVE 1 and RECEIVED 2, and SetKnowDataList compares against these casts.
		/// </summary>
		private enum knowState
		{
			PROGRESS, //進行中
			RECEIVE, //報酬受け取り可能
			RECEIVED, //報酬受け取り済み
		};

		/// <summary>
		/// Half of this value, 390, is the clip offset at which Update treats the view as on the
		/// event page, and it is also the divisor Update uses for the page index.
		/// </summary>
		private const float NEXT_GRID_POSITION_X = 780f;
		/// <summary>
		/// 1 while the main page is centred, and 2 once Update sees the view scrolled past the
		/// halfway point onto the event page.
		/// </summary>
		private int _missionCategory = 1;

		private UIButton _songButton;
		private UIButton _henseiButton;
		private UIButton _startButton;
	
		private UIScrollView _scrollView;
		/// <summary>
		/// Index 0 is the main page and index 1 is the event page; Update and the arrow callbacks
		/// clamp page numbers to this range.
		/// </summary>
		private List<GameObject> _missionObjectList;
		private UIButton _left;
		private UIButton _right;

		private UIButton _easyButton;
		private UIButton _normalButton;
		private UIButton _hardButton;
		/// <summary>
		/// The hard button's onClick is swapped between these two lists. The unlock list holds
		/// HardButtonCallback, and the lock list holds whatever SetLockButtonCallback supplied.
		/// </summary>
		private List<EventDelegate> _lockHardButtonCallback = new List<EventDelegate>();
		private List<EventDelegate> _unLockHardButtonCallback = new List<EventDelegate>();

		/// <summary>
		/// Holds the three goal slots mission_01 to mission_03 built in Create, indexed by position
		/// in the list passed to SetKnowDataList.
		/// </summary>
		private List<GameObject> _knowList;
		public List<Caltenex.WebNetwork.NwoKnowData> _knowDataList = new List<Caltenex.WebNetwork.NwoKnowData>();

		private UILabel _descriptionText;
		private UILabel _difficultyText;

		//ミッション(notイベント)にした時に使用するもの
		public int MissionCategory
		{
			get{ return _missionCategory;}
		}

		//取得したイベントのdifficulty_lidを保持しておき、スタートボタンを押したときにlidを取得して送信できるようにする

		public int EventDifficultyId
		{
			get{ return _eventDifficultyId;}
		}


		//ここからイベント関係

		private GameObject _event;

		private UIButton _ruleButton;
		private UIButton _rewardButton;

		private UIButton _storyButton;

		/// <summary>
		/// Set by SetEventFocus when it scrolls to the event page. While it is set, Update stops
		/// tying the start button to the spring and re-enables the button once the scroll passes
		/// the halfway point.
		/// </summary>
		private bool _moveFocusFlg = false;

		private GameObject _bannerLoading;
		private GameObject _bannerFailed;
		private UITexture _downloadTex;

		/// <summary>
		/// Set by ClickBanner and consumed by SetEventFocus, which only re-enables the start button
		/// while this is false.
		/// </summary>
		private bool _clickBannerFlg = false;

		/// <summary>
		/// Keeps the KnowButtonCallback objects created for claimable goals; it is cleared on every
		/// SetKnowDataList call.
		/// </summary>
		private List<ISimpleCallback> _callbackList;

		[System.Serializable]
		private class KnowButtonClickEvent : UnityEngine.Events.UnityEvent<int>
		{
		};

		/// <summary>
		/// Forwards a claimable goal's slot index to the listener set by SetKnowButtonCallback.
		/// </summary>
		private KnowButtonClickEvent _onKnowClick = new KnowButtonClickEvent();

		/// <summary>
		/// Binds a slot index to the panel, so the parameterless button event can report which goal
		/// was tapped through OnMissionButton.
		/// </summary>
		private class KnowButtonCallback : ISimpleCallback
		{
			private MissionSelectPanel _missionSelectPanel = null;
			private int selectNum = -1;
			public KnowButtonCallback(MissionSelectPanel target,int num)
			{
				_missionSelectPanel = target;
				selectNum = num;
			}

			public void Excute()
			{
				_missionSelectPanel.OnMissionButton(selectNum);
			}
		}

		/// <summary>
		/// Raw Unix timestamps of the event period. Both are 0 when no event is shown, which makes
		/// every period check fail.
		/// </summary>
		private long _eventStartTime;
		private long _eventEndTime;

		/// <summary>
		/// Current page index, 0 or 1. Update recomputes it from the clip offset while the event
		/// page is active, and the arrow buttons step it.
		/// </summary>
		private int _nowPage;
		private int _eventDifficultyId;

		public override void Create( UnityEngine.GameObject go )
		{
			base.Create( go );

			GameObject button = TBmonoBehaviour.SearchAssignPass( _panel.transform, "button" );
			
			GameObject hensei = TBmonoBehaviour.SearchAssignPass( button.transform, "hensei" );
			_henseiButton = hensei.GetComponent<UIButton>();
			hensei.AddComponent< brivovio.TBUIButtonAssistant >();
			
			GameObject start = TBmonoBehaviour.SearchAssignPass( button.transform, "start" );
			_startButton = start.GetComponent<UIButton>();
			start.AddComponent< brivovio.TBUIButtonAssistant >();

			GameObject song = TBmonoBehaviour.SearchAssignPass( button.transform, "song" );
			_songButton = song.GetComponent<UIButton>();
			song.AddComponent< brivovio.TBUIButtonAssistant >();

			// The same 'GameObject' container is later looked up for its UIPanel, SpringPanel and
			// UICenterOnChild, so it serves as the scroll container for both pages.
			_scrollView = TBmonoBehaviour.SearchAssignPass<UIScrollView>( _panel.transform, "GameObject");

			_missionObjectList = new List<GameObject>();

			GameObject mainSelect = TBmonoBehaviour.SearchAssignPass(_panel.transform, "GameObject/MainSelect");
			GameObject eventSelect = TBmonoBehaviour.SearchAssignPass(_panel.transform, "GameObject/Event");

			_missionObjectList.Add(mainSelect);
			_missionObjectList.Add(eventSelect);

			_left = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "left");
			EventDelegate.Set( _left.onClick, LeftButtonCallback );

			_right = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "right");
			EventDelegate.Set( _right.onClick, RightButtonCallback );

			_descriptionText = TBmonoBehaviour.SearchAssignPass<UILabel>( _panel.transform, "GameObject/MainSelect/jisyo/text" );
			_difficultyText = TBmonoBehaviour.SearchAssignPass<UILabel>( _panel.transform, "GameObject/MainSelect/jisyo/nanido" );


			GameObject easy = TBmonoBehaviour.SearchAssignPass( _panel.transform, "GameObject/MainSelect/nanido/yoyu");
			_easyButton = easy.GetComponent<UIButton>();
			easy.AddComponent< brivovio.TBUIButtonAssistant >();
			EventDelegate.Set(_easyButton.onClick,EasyButtonCallback);
			
			GameObject normal = TBmonoBehaviour.SearchAssignPass( _panel.transform, "GameObject/MainSelect/nanido/hutu");
			_normalButton = normal.GetComponent<UIButton>();
			normal.AddComponent< brivovio.TBUIButtonAssistant >();
			EventDelegate.Set(_normalButton.onClick,NormalButtonCallback);

			
			GameObject hard = TBmonoBehaviour.SearchAssignPass( _panel.transform, "GameObject/MainSelect/nanido/kitsui");

			_hardButton = hard.GetComponent<UIButton>();
			hard.AddComponent< brivovio.TBUIButtonAssistant >();
			// Assigning the list itself, not copying into it, means the EventDelegate.Set call on
			// _unLockHardButtonCallback decides what the hard button runs.
			_hardButton.onClick = _unLockHardButtonCallback;
			EventDelegate.Set(_unLockHardButtonCallback,HardButtonCallback);

			GameObject onegai = TBmonoBehaviour.SearchAssignPass( _panel.transform, "onegai");
			onegai.SetActive(false);


			//高密ボタンを押しただけでは切り替わらないので一度押す
			NormalButtonCallback();


			_knowList = new List<GameObject>();

			// Builds the slots mission_01, mission_02 and mission_03 with blank text, a zero
			// count, a hidden icon and completion mark, and an empty gauge.
			for(int i = 1;i<4;i++)
			{
				GameObject know = TBmonoBehaviour.SearchAssignPass( _panel.transform, "GameObject/MainSelect/kokoroe/Grid/mission_" + i.ToString("00"));

				UILabel label = TBmonoBehaviour.SearchAssignPass<UILabel>( know.transform, "text" );
				label.text = string.Empty;
				OutGameMessage.setMsgData(know,"count", 3162, "0");

				GameObject item = TBmonoBehaviour.SearchAssignPass( know.transform, "item_icn" );
				item.AddComponent<TBUIButtonAssistant>();
				item.SetActive(false);

				GameObject complete = TBmonoBehaviour.SearchAssignPass( know.transform, "complete" );
				complete.SetActive(false);

				UISprite gauge = TBmonoBehaviour.SearchAssignPass<UISprite>( know.transform, "gauge" );
				gauge.fillAmount = 0.0f;

				_knowList.Add(know);
			}

			//イベント関係
			_event = TBmonoBehaviour.SearchAssignPass( _panel.transform, "GameObject/Event");

			GameObject rule = TBmonoBehaviour.SearchAssignPass(_event.transform, "rule");
			_ruleButton = rule.GetComponent<UIButton>();
			rule.AddComponent< brivovio.TBUIButtonAssistant >();


			GameObject button2 = TBmonoBehaviour.SearchAssignPass(_event.transform, "button");
			_rewardButton = button2.GetComponent<UIButton>();
			button2.AddComponent< brivovio.TBUIButtonAssistant >();

			GameObject story = TBmonoBehaviour.SearchAssignPass(_event.transform, "story_btn");
			_storyButton = story.GetComponent<UIButton>();
			story.AddComponent< brivovio.TBUIButtonAssistant >();

			// Starts with the event page hidden, the scroll view disabled and the event times
			// cleared until SetEventData is called.
			ViewEvent(false);



			_bannerLoading = TBmonoBehaviour.SearchAssignPass( _panel.transform, "GameObject/Event/null_event_top/Loading");
			// The loading indicator stays visible until SetBanner receives a texture or null.
			_bannerLoading.SetActive(true);

			_bannerFailed = TBmonoBehaviour.SearchAssignPass( _panel.transform, "GameObject/Event/null_event_top/LoadFailed");
			_bannerFailed.SetActive(false);

			_downloadTex = TBmonoBehaviour.SearchAssignPass<UITexture>( _panel.transform, "GameObject/Event/null_event_top/DownloadTex");
			_downloadTex.mainTexture = null;


			_missionCategory = 1;
			_callbackList = new List<ISimpleCallback>();

			_eventStartTime = 0;
			_eventEndTime = 0;
			_nowPage = 0;


			//メッセージ設定
			OutGameMessage.setMsgData(_panel,"button/song/text",3156);
			OutGameMessage.setMsgData(_panel,"button/hensei/text",3158);

			// Ids 2, 3 and 4 are the same difficulty ids that the easy, normal and hard callbacks
			// store, so each button shows its own AP cost.
			string message = TBsingleton<TBDBManager>.Instance._difficultyTableAccessor.get_ap(2).ToString();
			OutGameMessage.setMsgData(_panel,"GameObject/MainSelect/nanido/yoyu/HP",3163,message);

			message = TBsingleton<TBDBManager>.Instance._difficultyTableAccessor.get_ap(3).ToString();
			OutGameMessage.setMsgData(_panel,"GameObject/MainSelect/nanido/hutu/HP",3163,message);

			message = TBsingleton<TBDBManager>.Instance._difficultyTableAccessor.get_ap(4).ToString();
			OutGameMessage.setMsgData(_panel,"GameObject/MainSelect/nanido/kitsui/HP",3163,message);

			OutGameMessage.setMsgData(_panel,"GameObject/Event/next_point/title",3166);
			OutGameMessage.setMsgData(_panel,"GameObject/Event/next_point/point",3168,"0");

			OutGameMessage.setMsgData(_panel,"GameObject/Event/point/title",3167);
			OutGameMessage.setMsgData(_panel,"GameObject/Event/point/point",3168,"0");

			OutGameMessage.setMsgData(_panel,"GameObject/Event/button/text",3169);
			OutGameMessage.setMsgData(_panel,"GameObject/Event/story_btn/text",8260);

			OutGameMessage.setMsgData(_panel,"GameObject/Event/time/txt_time",8262,"0");

			OutGameMessage.setMsgData(_panel,"button/hensei/new/text_new",9954);
		}

		/// <summary>
		/// Clears the lists and drops the callback objects before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			_missionObjectList.Clear();
			_missionObjectList = null;

			_lockHardButtonCallback.Clear();
			_unLockHardButtonCallback.Clear();

			_knowList.Clear();
			_knowList = null;

			if(_callbackList != null)
			{
				for(int i = 0;i < _callbackList.Count;i++)
				{
					_callbackList[i] = null;
				}
				_callbackList = null;
			}

			base.Destroy();
		}

		public override void Update()
		{
			base.Update();

			// Runs only while the panel is active, and the widgets below are looked up again on
			// every frame.
			if(active)
			{
				if(_moveFocusFlg == false)
				{
					// While a spring scroll is moving, the start button stays disabled. This check
					// is skipped while a SetEventFocus move is pending, because the branch below
					// handles that case.
					SpringPanel spring = TBmonoBehaviour.SearchAssignPass<SpringPanel>(_panel.transform,"GameObject");

					if(spring != null)
					{
						_startButton.enabled = !spring.enabled;
					}
				}

				GameObject apBaloon = TBmonoBehaviour.SearchAssignPass(_startButton.transform, "APbaloon");

				UIPanel scrollPanel = TBmonoBehaviour.SearchAssignPass<UIPanel>(_panel.transform, "GameObject");

				// Example: a clip offset of 500 is at least 390, so the category becomes 2 and the
				// start button's AP balloon shows. At 200 the category is 1 and the balloon hides.
				if(scrollPanel.clipOffset.x >= (NEXT_GRID_POSITION_X * 0.5f))
				{
					_missionCategory = 2;
					apBaloon.SetActive(true);

					if(_moveFocusFlg == true)
					{
						_startButton.enabled = true;
						_moveFocusFlg = false;
					}
				}
				else
				{
					_missionCategory = 1;
					apBaloon.SetActive(false);
				}

				if(_event.activeSelf == true)
				{
					// Example: an offset of 500 divided by 390 truncates to page 1, and 200 gives
					// page 0; the clamp holds larger offsets at the last page. The left arrow then
					// hides on page 0 and the right arrow on the last page.
					_nowPage = (int)(scrollPanel.clipOffset.x /(NEXT_GRID_POSITION_X/2.0f));
					_nowPage = Mathf.Clamp(_nowPage,0,_missionObjectList.Count - 1);

					for(int i = 0;i<_missionObjectList.Count;i++)
					{
						if(i == _nowPage)
						{
							if(i - 1 >= 0)
							{
								_left.gameObject.SetActive(true);
							}
							else
							{
								_left.gameObject.SetActive(false);
							}

							if(i + 1 < _missionObjectList.Count)
							{
								_right.gameObject.SetActive(true);
							}
							else
							{
								_right.gameObject.SetActive(false);
							}

						}
					}
				}

				//開催期間
				if( _eventEndTime > LocalTimeUtility.GetNowUnixTimeStamp() && _eventStartTime < LocalTimeUtility.GetNowUnixTimeStamp())
				{
					// Remaining time is shown in days while a full day or more is left, and in
					// hours below that. For example, 1 day 5 hours shows 1 with message 8261, and
					// 5 hours 30 minutes shows 5 with 8262. Outside the period, or with no event,
					// 0 is shown.
					TimeSpan span = LocalTimeUtility.FromUnixTime(_eventEndTime) - LocalTimeUtility.GetNowTimeStamp();

					if(span.Days == 0)
					{
						OutGameMessage.setMsgData(_panel,"GameObject/Event/time/txt_time",8262,span.Hours);
					}
					else
					{
						OutGameMessage.setMsgData(_panel,"GameObject/Event/time/txt_time",8261,span.Days);
					}

				}
				else
				{
					OutGameMessage.setMsgData(_panel,"GameObject/Event/time/txt_time",8262,"0");
				}
			}
		}

		/// <summary>
		/// Supplies the handler that runs when the hard button is tapped while still locked; it
		/// takes effect through the list swap in HardButtonSelect.
		/// </summary>
		public void SetLockButtonCallback( EventDelegate.Callback callback )
		{
			EventDelegate.Set(_lockHardButtonCallback,callback);
		}

		/// <summary>
		/// EventDelegate.Set replaces any handler already on the chosen button, so a second call
		/// for the same button swaps the handler rather than adding one.
		/// </summary>
		public void SetCallback( EventDelegate.Callback callback, Button state )
		{
			switch( state )
			{
			case Button.START: EventDelegate.Set( _startButton.onClick, callback ); break;
			case Button.HENSEI: EventDelegate.Set( _henseiButton.onClick, callback ); break;
			case Button.SONG: EventDelegate.Set(_songButton.onClick,callback);break;
			
			case Button.DETAIL: EventDelegate.Set(_ruleButton.onClick, callback); break;
			case Button.REWARD: EventDelegate.Set(_rewardButton.onClick,callback); break;

			case Button.EVENT_STORY: EventDelegate.Set(_storyButton.onClick,callback); break;
			}
		}

		/// <summary>
		/// Difficulty id 2 is chosen without the tutorial check that the normal and hard callbacks
		/// make. Each of the three callbacks redraws all three buttons, updates the description and
		/// difficulty label, and stores its id in UserInfoManger.
		/// </summary>
		public void EasyButtonCallback()
		{
			int difficultyId = 2;
			
			EasyButtonSelect(true);
			NormalButtonSelect(false);
			HardButtonSelect(false);

			_descriptionText.text = OutGameMessage.getMsgData((int)TBsingleton<TBDBManager>.Instance._difficultyTableAccessor.get_description(difficultyId));
			string difficultyName = OutGameMessage.getMsgData(642);
			_difficultyText.text = OutGameMessage.getMsgData(3164,difficultyName);

			TBsingleton<UserInfoManger>.Instance.SetDifficultyId(difficultyId);
		}

		public void NormalButtonCallback()
		{
			//チュートリアルが終わっていない場合、チュートリアルで読み込んだ難易度が入っていない為、反応しない
			if(TutorialManager.IsTutorialFinished() == false)
				return;

			int difficultyId = 3;
			
			EasyButtonSelect(false);
			NormalButtonSelect(true);
			HardButtonSelect(false);
			
			_descriptionText.text = OutGameMessage.getMsgData((int)TBsingleton<TBDBManager>.Instance._difficultyTableAccessor.get_description(difficultyId));
			string difficultyName = OutGameMessage.getMsgData(643);
			_difficultyText.text = OutGameMessage.getMsgData(3164,difficultyName);
			
			TBsingleton<UserInfoManger>.Instance.SetDifficultyId(difficultyId);
		}

		/// <summary>
		/// From the button, this is reached only while HardButtonSelect has left the unlock list in
		/// place, that is, while the level meets the threshold.
		/// </summary>
		public void HardButtonCallback()
		{
			//チュートリアルが終わっていない場合、チュートリアルで読み込んだ難易度が入っていない為、反応しない
			if(TutorialManager.IsTutorialFinished() == false)
				return;

			int difficultyId = 4;
			
			EasyButtonSelect(false);
			NormalButtonSelect(false);
			HardButtonSelect(true);
			
			_descriptionText.text = OutGameMessage.getMsgData((int)TBsingleton<TBDBManager>.Instance._difficultyTableAccessor.get_description(difficultyId));
			string difficultyName = OutGameMessage.getMsgData(644);
			_difficultyText.text = OutGameMessage.getMsgData(3164,difficultyName);
			
			TBsingleton<UserInfoManger>.Instance.SetDifficultyId(difficultyId);
		}


		/// <summary>
		/// Sprite suffix _000 marks the selected state and _001 the unselected one; the 'add' child
		/// is hidden first and shown only when selected.
		/// </summary>
		private void EasyButtonSelect(bool isSelect = false)
		{
			GameObject easyAdd = TBmonoBehaviour.SearchAssignPass(_easyButton.transform, "add");
			easyAdd.SetActive (false);

			string difficultyNormalFileName = "ui_mission_046_001";

			//はい
			if (isSelect == true)
			{
				easyAdd.SetActive (true);
				difficultyNormalFileName = "ui_mission_046_000";
			}
			_easyButton.normalSprite = difficultyNormalFileName;
			_easyButton.hoverSprite = difficultyNormalFileName;

			//---ap消費揺らし
			SetAnimeApBaloon(_easyButton.gameObject,isSelect);
		}

		private void NormalButtonSelect(bool isSelect = false)
		{
			GameObject normalAdd = TBmonoBehaviour.SearchAssignPass( _normalButton.transform, "add" );
			normalAdd.SetActive (false);

			string difficultyNormalFileName = "ui_mission_047_001";
			
			//はい
			if (isSelect == true)
			{
				normalAdd.SetActive (true);
				difficultyNormalFileName = "ui_mission_047_000";
			}
			_normalButton.normalSprite = difficultyNormalFileName;
			_normalButton.hoverSprite = difficultyNormalFileName;		

			//---ap消費揺らし
			SetAnimeApBaloon(_normalButton.gameObject,isSelect);
		}

		private void HardButtonSelect(bool isSelect = false)
		{
			// Reset to the unlock list first, so a player who has since reached the level gets the
			// normal handler back; the lock check below swaps the list again if the button is
			// still locked.
			_hardButton.onClick = _unLockHardButtonCallback;

			// ハード解放フラグをチェック
			int nowLevel = TBsingleton<UserInfoManger>.Instance.GetLevel();
			int hardLockLevel = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(26);
			bool isHardLock = true;

			// Unlocked when the user level is at least the table value; for example, level 20
			// against a threshold of 20 unlocks, and level 19 does not.
			if(nowLevel >= hardLockLevel)
			{
				isHardLock = false;
			}

			//-----
			GameObject hardAdd = TBmonoBehaviour.SearchAssignPass( _hardButton.transform, "add" );
			hardAdd.SetActive (false);

			string hardFilename = "ui_mission_048_001";
			string hardPressedFilename = "ui_mission_048_000";

			//解放されていない
			if(isHardLock)
			{
				// A locked button uses the _002 sprite for every state and never shows as
				// selected, even when isSelect is true.
				hardFilename = "ui_mission_048_002";
				hardPressedFilename = "ui_mission_048_002";

				_hardButton.onClick = _lockHardButtonCallback;
			}
			//解放
			//はい
			else if(isSelect == true)
			{
				hardAdd.SetActive (true);
				hardFilename = "ui_mission_048_000";
			}

			_hardButton.normalSprite = hardFilename;
			_hardButton.hoverSprite = hardFilename;
			_hardButton.pressedSprite = hardPressedFilename;
			
			//---ap消費揺らし
			SetAnimeApBaloon(_hardButton.gameObject,isSelect,isHardLock);
		}

		//APアニメーション
		private void SetAnimeApBaloon(GameObject target,bool isSelect,bool isLock = false)
		{
			UITweener [] tweenerArray = target.GetComponentsInChildren<UITweener>();
			
			GameObject baloonHP = TBmonoBehaviour.SearchAssignPass(target.transform,"HP");
			baloonHP.SetActive(true);
			
			UISprite APbaloon = TBmonoBehaviour.SearchAssignPass<UISprite>(target.transform,"APbaloon");
			APbaloon.spriteName = "ui_mission_054_001";
			
			//難易度がロックがかけられていたら画像を非表示にする
			if(isLock)
			{
				baloonHP.SetActive(false);
				APbaloon.spriteName = "ui_mission_054_002";
			}
			else if(isSelect == true)
			{
				APbaloon.spriteName = "ui_mission_054_000";
			}
			
			// Tweens run only for a selected, unlocked button. Otherwise each tween is stopped and
			// its scale reset to 1, so a pulse cut off midway does not leave the element enlarged
			// or shrunk.
			for(int i = 0;i<tweenerArray.Length;i++)
			{
				if(isSelect && !isLock )
				{
					tweenerArray[i].enabled = true;
					tweenerArray[i].PlayForward();
				}
				else
				{
					tweenerArray[i].enabled = false;
					
					tweenerArray[i].gameObject.transform.localScale = new Vector3(1f,1f,1f);
				}
			}
		}		   

		/// <summary>
		/// dataList may hold at most three entries, since entry i fills _knowList[i], and slots
		/// past the list's length keep what they showed before. Create must have run so that
		/// _callbackList exists.
		/// </summary>
		public void SetKnowDataList( List<Caltenex.WebNetwork.NwoKnowData> dataList )
		{
			_knowDataList = dataList;
			_callbackList.Clear();


			for(int i = 0;i < _knowDataList.Count;i++ )
			{
				// Every listed slot is reset first, so a refresh never leaves a previous goal's
				// text, marks or gauge behind.
				UILabel label = TBmonoBehaviour.SearchAssignPass<UILabel>( _knowList[i].transform, "text" );
				label.text = string.Empty;
				OutGameMessage.setMsgData(_knowList[i],"count",3162,"0");

				UISprite complecon = TBmonoBehaviour.SearchAssignPass<UISprite>( _knowList[i].transform, "item_icn" );
				complecon.gameObject.SetActive(false);

				GameObject complete = TBmonoBehaviour.SearchAssignPass( _knowList[i].transform, "complete" );
				complete.SetActive(false);

				GameObject clear = TBmonoBehaviour.SearchAssignPass( _knowList[i].transform, "clear" );
				clear.SetActive(false);

				UISprite gauge = TBmonoBehaviour.SearchAssignPass<UISprite>( _knowList[i].transform, "gauge" );
				gauge.fillAmount = 0.0f;

				// A know_lid of 0 leaves the slot in its reset, blank state.
				if(_knowDataList[i].know_lid != 0)
				{
					int type = TBsingleton<TBDBManager>.Instance._knowParamAccessor.get_type(_knowDataList[i].know_lid);
					int targetValue = TBsingleton<TBDBManager>.Instance._knowParamAccessor.get_target_value(_knowDataList[i].know_lid);
					int descreiption = TBsingleton<TBDBManager>.Instance._knowParamAccessor.get_description(_knowDataList[i].know_lid);
				
					// Types 1 and 2 fill the description with the target value, and type 3 fills
					// it with the word count and the target; any other type leaves the text empty.
					switch( type )
					{
						//累計ダウンロード数
						case 1:
							label.text = OutGameMessage.getMsgData(descreiption,targetValue.ToString());
						break;
					

						//ログインボーナス
						case 2:
							label.text = OutGameMessage.getMsgData(descreiption,targetValue.ToString());
						break;

						//声優聞いた言葉集める
						case 3:
							int wordcount =  TBsingleton<TBDBManager>.Instance._knowParamAccessor.get_word_count(_knowDataList[i].know_lid);


                            label.text = OutGameMessage.getMsgData(descreiption,wordcount.ToString(),targetValue.ToString());
						break;
					}

					//-----
					int itemId = TBsingleton<TBDBManager>.Instance._knowParamAccessor.get_rewardItem(_knowDataList[i].know_lid);
					complecon.gameObject.SetActive(true);
					complecon.spriteName = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(itemId);


					// Handlers are cleared and the icon enabled on every refresh, so a goal still
					// in progress shows an active icon that does nothing when tapped.
					UIButton button = complecon.GetComponent<UIButton>();
					button.onClick.Clear();
					button.isEnabled = true;

					//受取済み
					if(_knowDataList[i].state == (int)knowState.RECEIVED)
					{
						// A claimed goal shows the complete mark and disables the icon.
						complete.SetActive(true);
						button.isEnabled = false;
					}
					//受取可能
					else if(_knowDataList[i].state == (int)knowState.RECEIVE)
					{
						// A claimable goal shows the clear mark and routes taps through
						// KnowButtonCallback to the SetKnowButtonCallback listener, with slot
						// index i.
						clear.SetActive(true);

						//コールバック設定
						ISimpleCallback kbCallback = new KnowButtonCallback(this,i);
						EventDelegate.Set(button.onClick,kbCallback.Excute);
						_callbackList.Add(kbCallback);
					}

					// Example: progress 7 with a target of 10 gives a gauge of 0.7 and a count of
					// 70, and progress 15 is capped at 1.0 and 100. The count is truncated, so
					// 0.666 shows 66.
					float val = (float)_knowDataList[i].progress / (float)targetValue;
					val = Mathf.Min(val,1.0f);

					gauge.fillAmount = val;

					//文章を数値+%に変える
					float testVal = val*100;
					OutGameMessage.setMsgData(_knowList[i],"count",3162,((int)testVal)+"");
                }
			}
		}

		public void SetEventData(Caltenex.WebNetwork.NwoEventMissionData eventData)
		{
			// Shows the event page first; the 'new' and 'badge' markers it turns on are hidden
			// again below when their counts are zero.
			ViewEvent(true);

			// The local times are used only for the period label; the raw timestamps are kept so
			// Update and SetEventFocus can compare them with the current Unix time.
			DateTime start = LocalTimeUtility.FromUnixTime(eventData.start_date).ToLocalTime();
			DateTime end = LocalTimeUtility.FromUnixTime(eventData.end_date).ToLocalTime();

			_eventStartTime = eventData.start_date;
			_eventEndTime = eventData.end_date;

			//AP消費を揺らす

			GameObject startButton = TBmonoBehaviour.SearchAssignPass(_startButton.transform,"APbaloon");

			GameObject baloonHP = TBmonoBehaviour.SearchAssignPass(startButton.transform,"HP");
			baloonHP.SetActive(true);

			// The start button's AP balloon tweens are started unconditionally once event data
			// arrives.
			UITweener [] tweenerArray = startButton.GetComponentsInChildren<UITweener>();
			for(int i = 0;i<tweenerArray.Length;i++)
			{
				tweenerArray[i].enabled = true;
				tweenerArray[i].PlayForward();
			}

			//新キャラがいないならnewを消す
			if(eventData.new_chars_count <= 0)
			{
				GameObject obj = TBmonoBehaviour.SearchAssignPass(_henseiButton.transform,"new");
				obj.SetActive(false);
			}

			//未読のイベントストーリーがないならbadgeを消す
			if(eventData.unread_event_story_count <= 0)
			{
				GameObject obj = TBmonoBehaviour.SearchAssignPass(_storyButton.transform,"badge");
				obj.SetActive(false);
			}

			// Kept for EventDifficultyId and reset to 0 by ViewEvent(false).
			_eventDifficultyId = eventData.difficulty_lid;

			// Example: a next reward at 5000 with a total of 3200 shows 1800 as '1,800', while a
			// total of 5200 is clamped to 0 rather than going negative.
			int nextRewardScore = Mathf.Max(eventData.next_reward_score - eventData.total_score,0);

			int ap = TBsingleton<TBDBManager>.Instance._difficultyTableAccessor.get_ap(eventData.difficulty_lid);

			OutGameMessage.setMsgData(_startButton.gameObject,"APbaloon/HP",3163,ap);
			OutGameMessage.setMsgData(_panel,"GameObject/Event/kikan",8257,start.ToString("MM.dd"),end.ToString("MM.dd HH:mm"));
			OutGameMessage.setMsgData(_panel,"GameObject/Event/next_point/point",3168,nextRewardScore.ToString("#,0"));
			OutGameMessage.setMsgData(_panel,"GameObject/Event/point/point",3168,eventData.total_score.ToString("#,0"));

		}

		/// <summary>
		/// Passing false also zeroes the event times and difficulty id, so the countdown shows 0
		/// and SetEventFocus stays on the main page.
		/// </summary>
		public void ViewEvent(bool active)
		{
			_event.SetActive(active);
			_right.gameObject.SetActive(active);
			_left.gameObject.SetActive(active);

			_scrollView.enabled = active;

			GameObject henseirNew = TBmonoBehaviour.SearchAssignPass(_henseiButton.transform,"new");
			henseirNew.SetActive(active);

			GameObject badge = TBmonoBehaviour.SearchAssignPass(_storyButton.transform,"badge");
			badge.SetActive(active);

			if(active == false) 
			{
				_eventStartTime = 0;
				_eventEndTime = 0;
				_eventDifficultyId = 0;
			}
		}

		/// <summary>
		/// Call after ClickBanner; without a pending banner click it only re-enables the start
		/// button. Otherwise it centres the event page when the current time lies strictly inside
		/// the event period, and the main page when it does not.
		/// </summary>
		public void SetEventFocus()
		{
			if(_clickBannerFlg == false)
			{
				_startButton.enabled = true;
				return;
			}

			GameObject mainSelect = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject/MainSelect");
			
			//開催期間内の場合はフォーカスをイベントに合わせる
			if( _eventEndTime > LocalTimeUtility.GetNowUnixTimeStamp() && _eventStartTime < LocalTimeUtility.GetNowUnixTimeStamp() )
			{
				mainSelect = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject/Event");
			}

			GameObject container = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject");
			UIPanel panel = container.GetComponent<UIPanel>();
			UICenterOnChild childCenter = container.GetComponent<UICenterOnChild>();
			
			childCenter.CenterOn(mainSelect.transform);

			// True only when the event page was chosen, in which case Update re-enables the start
			// button once the scroll crosses the halfway point. For the main page, Update's spring
			// check controls the button.
			_moveFocusFlg = (mainSelect == _event);
			_clickBannerFlg = false;
		}

		/// <summary>
		/// Disables the start button until SetEventFocus or Update re-enables it.
		/// </summary>
		public void ClickBanner()
		{
			_clickBannerFlg = true;
			_startButton.enabled = false;
		}

		/// <summary>
		/// A null texture shows the failure indicator and keeps any earlier texture; in either case
		/// the loading indicator is hidden.
		/// </summary>
		public void SetBanner(Texture texture)
		{
			if(null == texture)
			{
				_bannerFailed.SetActive(true);
			}
			else
			{
				_bannerFailed.SetActive(false);
				_downloadTex.mainTexture = texture;
			}
			_bannerLoading.SetActive(false);
		}

		/// <summary>
		/// Replaces rather than adds, so only the latest listener receives goal taps.
		/// </summary>
		public void SetKnowButtonCallback( UnityEngine.Events.UnityAction<int> buttonClick )
		{
			_onKnowClick.RemoveAllListeners();
			_onKnowClick.AddListener( buttonClick );
		}
		
		private void OnMissionButton(int index)
		{
			_onKnowClick.Invoke(index);
		}


		/// <summary>
		/// Example: on page 0 a left press clamps back to 0 and centres the main page again. While
		/// the event page is shown, Update recomputes _nowPage from the offset on later frames.
		/// </summary>
		private void LeftButtonCallback()
		{
			GameObject container = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject");
			UIPanel panel = container.GetComponent<UIPanel>();
			UICenterOnChild childCenter = container.GetComponent<UICenterOnChild>();

			_nowPage--;
			_nowPage = Mathf.Clamp(_nowPage,0,_missionObjectList.Count - 1);

			childCenter.CenterOn(_missionObjectList[_nowPage].transform);
		}
		
		/// <summary>
		/// Steps to the next page, clamped at the last index, 1.
		/// </summary>
		private void RightButtonCallback()
		{
			GameObject container = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject");
			UIPanel panel = container.GetComponent<UIPanel>();
			UICenterOnChild childCenter = container.GetComponent<UICenterOnChild>();

			_nowPage++;
			_nowPage = Mathf.Clamp(_nowPage,0,_missionObjectList.Count - 1);

			childCenter.CenterOn(_missionObjectList[_nowPage].transform);
		}


	}
}
