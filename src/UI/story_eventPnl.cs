/*
 * Builds a scrollable list of the scenario table rows whose type is 5, with one cloned row per
 * match, and reports row clicks to a single listener. Create looks up the row template, grid and
 * scroll bar. panelOpen stores the StoryFlow, rebuilds the rows through resetPanel and can queue a
 * scroll toward the user's current scenario; Update then applies that scroll. Each row's button
 * gets a StoryButtonCallback that carries the row's table index and lock state. A click reaches
 * the listener set by SetStoryButtonCallback only while the StoryFlow reports the event panel.
 * Create must run before panelOpen.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

using brivovio;

namespace UI
{
	/// <summary>
	/// ストーリー一覧パネル.
	/// </summary>
	public class story_eventPnl : PanelBase {


		/// <summary>
		/// Scenario type that selects rows for this list. panelOpen compares against the literal 5,
		/// which must stay equal to this value or the scroll target will not match the built rows.
		/// </summary>
		private const int	STORY_TYPE = 5;
		
        private GameObject _screllGridBase;
        private UIScrollBar _scrollBar;
        private UIGrid _scrollGrid;
        /// <summary>
        /// Rows cloned by resetPanel, in table order. Its Count sets the scroll range in panelOpen.
        /// </summary>
        private List<GameObject> _screllGridObj;

        private UIButton _eventSel;

		private global::OutGame.Story.StoryFlow _storyFlow;	
		
		/// <summary>
		/// Holds each StoryButtonCallback created by resetPanel until Destroy drops them.
		/// </summary>
		private List<ISimpleCallback> _callBackList;

        /// <summary>
        /// Tells Update to keep pushing _scrollY into the scroll bar until the bar reports that
        /// value.
        /// </summary>
        private bool _scrollReq;
        private float _scrollY;


        [Serializable]
		class StoryButtonClickEvent : UnityEvent<int, bool, global::OutGame.Story.StoryFlow.StartMode> {}
		/// <summary>
		/// Event arguments are the scenario table index, the lock flag and the start mode.
		/// </summary>
		private StoryButtonClickEvent	_onStoryButtonClick = new StoryButtonClickEvent();


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public story_eventPnl() : base() {
		}


		/// <summary>
		/// パネル作成.
		/// </summary>
		/// <param name="go"></param>
		public override void Create( GameObject go ) {
			base.Create( go );

            _screllGridObj = new List<GameObject>();
			
			_screllGridBase = TBmonoBehaviour.SearchAssignPass( _panel.transform, "btn_set/Scroll View/StoryTitle_01" );
            _scrollGrid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_panel.transform, "btn_set/Scroll View/Grid" );
            _scrollBar = TBmonoBehaviour.SearchAssignPass<UIScrollBar>(_panel.transform, "btn_set/Scroll Bar");

			// Both header texts start empty.
			OutGameMessage.setMsgData( _panel, "btn_set/null_index/txt_event_name", string.Empty );
			OutGameMessage.setMsgData( _panel, "btn_set/null_index/txt_event_data", string.Empty );
			
			OutGameMessage.setMsgData( _panel, "btn_set/com_btn_001/Txt_btn", 353 );
			_eventSel = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "btn_set/com_btn_001");
			_eventSel.isEnabled = false;

			_callBackList = new List<ISimpleCallback>();
            _scrollReq = false;
		}

		/// <summary>
		/// パネル解放.
		/// </summary>
		public override void Destroy() {
			resetStoryObj();

		    if (_callBackList != null) {
		        for (int i = 0; i < _callBackList.Count; i++) {
		            _callBackList[i] = null;
		        }
		        _callBackList = null;
		    }

            base.Destroy();
		}

		/// <summary>
		/// パネル表示.
		/// </summary>
		/// <param name="storyFlow"></param>
		public void panelOpen( global::OutGame.Story.StoryFlow storyFlow, bool scrollTarget ) {
			_storyFlow = storyFlow;
			// The rows must be rebuilt before the scroll math below, because it reads
			// _screllGridObj.Count.
			resetPanel();

            if (scrollTarget) {
                int scenarioId = UserInfoManger.Instance.GetScenarioId();

                uint scnario = TBDBManager.Instance._scnarioAccessor.GetSize();
                // Counts the type-5 rows before the one whose uid equals the user's scenario id,
                // which gives that row's position in the list. If no row matches, the count ends
                // at the total number of rows.
                int targetId = 0;
	            for ( int i = 0; i < scnario; i++ ) {
		            if ( TBDBManager.Instance._scnarioAccessor.get_type(i) == 5 ) {
                        if (scenarioId == TBDBManager.Instance._scnarioAccessor.get_uid(i)) break;
                        targetId++;
		            }
	            }

                // The target is clamped to Count - 4. Example: with 10 rows the limit is 6, so
                // position 3 scrolls to 3/6 = 0.5 and position 8 scrolls to 6/6 = 1.0. With
                // exactly 4 rows the limit is 0 and the scroll goes to 0.
                int scrollTargetNum = _screllGridObj.Count - 4;
                if (scrollTargetNum < targetId) {
                    targetId = scrollTargetNum;
                }

                // The bar is set to 0 here, and Update applies the computed target on later
                // frames.
                _scrollBar.value = 0;
                _scrollY = (scrollTargetNum != 0) ? (float)targetId / (float)scrollTargetNum : 0f;
                _scrollReq = true;
            }
		}

		/// <summary>
		/// 描画.
		/// </summary>
		public override void Update() {
		    // Reapplies _scrollY on each frame until the bar reads back exactly that value, then
		    // clears the request. This only runs while the base class's _ready is set.
		    if (_ready && _scrollReq) {
		        if (_scrollBar.value != _scrollY) {
		            _scrollBar.value = _scrollY;
		        } else {
		            _scrollReq = false;
		        }
		    }
		}


		/// <summary>
		/// パネル再構築.
		/// </summary>
		private void resetPanel() {
			// Old rows are removed first, so a rebuild never duplicates rows.
			resetStoryObj();

            _scrollGrid.repositionNow = true;

			uint scnario = TBDBManager.Instance._scnarioAccessor.GetSize();
            int chapter = 0;
			for ( int i = 0; i < scnario; i++ ) {
				if ( TBDBManager.Instance._scnarioAccessor.get_type(i) == STORY_TYPE ) {
                    // chapter numbers the matching rows from 1 in table order for Txt_mission_num.
                    // It differs from the table index i, which is what clicks report.
                    chapter++;
                    GameObject	titleObj = GameObject.Instantiate( _screllGridBase );

					titleObj.transform.SetParent( _scrollGrid.transform, false );
					titleObj.SetActive( true );
					_screllGridObj.Add( titleObj );

					OutGameMessage.setMsgData(titleObj, "Txt_mission_num", 345, chapter);

					// スクロール部タイトルサムネイル
					UISprite	title = TBmonoBehaviour.SearchAssignPass<UISprite>( titleObj.transform, "mini_BG" );
					int			sid = TBDBManager.Instance._scnarioAccessor.get_miniBGSprite(i);
					title.spriteName = TBDBManager.Instance._scenarioParamAccessor.get_stringData(sid);

					bool isNew = false;
					bool isLock = false;
					// Read state by table index: 1 shows the new icon, 0 shows the lock icon, and
					// any other value shows neither.
					int rdat = _storyFlow.getReadData(i);
					if ( rdat == 0x0001 ) {
						isNew = true;
					} else if ( rdat == 0x0000 ) {
						isLock = true;
					}
					GameObject	iconNew = TBmonoBehaviour.SearchAssignPass( titleObj.transform, "Icn_new" );
					GameObject	iconLock = TBmonoBehaviour.SearchAssignPass( titleObj.transform, "Icn_lock" );
					iconNew.SetActive( isNew );
					iconLock.SetActive( isLock );

					UIButton	button = titleObj.GetComponent<UIButton>();
					// Rows without a UIButton keep their number, thumbnail and icons, but get no
					// subtitle, colour or click handler.
					if ( null != button ) {
						// サブタイトル
						string	text = OutGameMessage.getMsgData( (int)TBDBManager.Instance._scnarioAccessor.get_title(i) );
						OutGameMessage.setMsgData( titleObj, "Txt_mission_index", text );

						if ( !isLock ) {
							button.defaultColor = Color.white;
						} else {
							button.defaultColor = Color.gray;
						}
						ISimpleCallback callBack = new StoryButtonCallback( this, i, isLock );
						_callBackList.Add( callBack );
						// EventDelegate.Set replaces any earlier onClick delegates on this clone.
						EventDelegate.Set( button.onClick, callBack.Excute );
					}
				}
			}

			_scrollGrid.Reposition();
		}


		/// <summary>
		/// Detaches each row from the grid, destroys it and unparents it at once, because Unity's
		/// Destroy only takes effect at the end of the frame. It then empties the list, or creates
		/// the list if it is null.
		/// </summary>
		private void resetStoryObj() {
			if ( _screllGridObj != null ) {
                for (int i = 0; i < _screllGridObj.Count; i++) {
                    if (null != _screllGridObj[i]) {
                        _scrollGrid.RemoveChild(_screllGridObj[i].transform);
                        GameObject.Destroy(_screllGridObj[i]);
                        _screllGridObj[i].transform.parent = null;
                        _screllGridObj[i] = null;
                    }
                }
                _screllGridObj.Clear();
            } else {
				_screllGridObj = new List<GameObject>();
			}
		}


		/// <summary>
		/// Binds one row's table index and lock flag to its panel, so a click can report them.
		/// </summary>
		class StoryButtonCallback : ISimpleCallback {
			story_eventPnl	eventPnl;
			int				selectNum;
			bool			lockStory;


			public StoryButtonCallback( story_eventPnl target, int num, bool locks ) {
				eventPnl = target;
				selectNum = num;
				lockStory = locks;
			}


			public void Excute() {
				if ( eventPnl._storyFlow != null ) {
					// Clicks are ignored unless a StoryFlow is present and it reports the event
					// panel.
					if ( eventPnl._storyFlow.isEventPanel() ) {
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( SoundManager.SoundEffects.Decide );
						eventPnl._onStoryButtonClick.Invoke( selectNum, lockStory, global::OutGame.Story.StoryFlow.StartMode.Event );
					}
				}
			}
		}

		/// <summary>
		/// ボタンコールバック登録.
		/// </summary>
		/// <param name="buttonClick"></param>
		public void SetStoryButtonCallback( UnityAction<int, bool, global::OutGame.Story.StoryFlow.StartMode> buttonClick ) {
			// Clearing listeners before adding one keeps at most one listener at a time.
			_onStoryButtonClick.RemoveAllListeners();
			_onStoryButtonClick.AddListener( buttonClick );
		}

		private void eventSelButtonCallback() {
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( SoundManager.SoundEffects.Decide );

			// Gets the event list panel from OutGameManager, opens its backdrop, then shows it.
			story_eventlistPnl eventList = TBsingleton<OutGameManager>.Instance.GetPanelInstance<story_eventlistPnl>( OutGameManager.PanelID.StoryEventList );
			eventList.panelOpen();
			eventList.Show( false, 0 );
		}
	}


}
