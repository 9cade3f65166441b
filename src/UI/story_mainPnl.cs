/*
 * Lists the scenario table rows whose type is 1 as cloned, scrollable title rows, and forwards row
 * clicks to one registered listener. Create finds the template, grid and scroll bar and sets the
 * header text. panelOpen keeps the StoryFlow, rebuilds the rows through resetPanel and can request
 * a scroll to the user's current scenario; Update then applies that scroll. Each row's button
 * holds a StoryButtonCallback with its table index and lock state. A click is forwarded, with
 * StartMode.Main, only while the StoryFlow reports the main panel.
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
	public class story_mainPnl : PanelBase {


		/// <summary>
		/// Row type for this list. The literal 1 in panelOpen must match it so the scroll target
		/// lines up with the built rows.
		/// </summary>
		private const int	STORY_TYPE = 1;
		
        private GameObject _screllGridBase;
        private UIScrollBar _scrollBar;
        private UIGrid _scrollGrid;
        /// <summary>
        /// Rows cloned by resetPanel, in table order. Its Count bounds the scroll target.
        /// </summary>
        private List<GameObject> _screllGridObj;

		private global::OutGame.Story.StoryFlow _storyFlow;

		/// <summary>
		/// Keeps the StoryButtonCallback objects created by resetPanel until Destroy releases them.
		/// </summary>
		private List<ISimpleCallback> _callBackList;

        /// <summary>
        /// A pending scroll request, and the normalized bar value that Update applies.
        /// </summary>
        private bool _scrollReq;
        private float _scrollY;


        [Serializable]
		class StoryButtonClickEvent : UnityEvent<int, bool, global::OutGame.Story.StoryFlow.StartMode> {}
		/// <summary>
		/// Listener arguments are the scenario table index, the lock flag and StartMode.Main.
		/// </summary>
		private StoryButtonClickEvent	_onStoryButtonClick = new StoryButtonClickEvent();


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public story_mainPnl() : base() {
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

			OutGameMessage.setMsgData( _panel, "btn_set/null_index/txt_chapter", 1507 );
			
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
			// Rows are rebuilt first because the scroll calculation reads their count.
			resetPanel();

            if (scrollTarget) {
                int scenarioId = UserInfoManger.Instance.GetScenarioId();

                uint scnario = TBDBManager.Instance._scnarioAccessor.GetSize();
                // Position of the user's scenario among the type-1 rows, counted until the uid
                // matches. With no match it equals the row count and is clamped below.
                int targetId = 0;
	            for ( int i = 0; i < scnario; i++ ) {
		            if ( TBDBManager.Instance._scnarioAccessor.get_type(i) == 1 ) {
                        if (scenarioId == TBDBManager.Instance._scnarioAccessor.get_uid(i)) break;
                        targetId++;
		            }
	            }

                // Limit = Count - 4. Example: with 8 rows the limit is 4, so position 2 gives 2/4
                // = 0.5 and position 7 is clamped to 4, giving 1.0. With 4 rows the limit is 0 and
                // the result is 0.
                int scrollTargetNum = _screllGridObj.Count - 4;
                if (scrollTargetNum < targetId) {
                    targetId = scrollTargetNum;
                }

                _scrollBar.value = 0;
                _scrollY = (scrollTargetNum != 0) ? (float)targetId / (float)scrollTargetNum : 0f;
                _scrollReq = true;
            }
		}

		/// <summary>
		/// 描画.
		/// </summary>
		public override void Update() {
		    // Writes _scrollY into the bar on each frame until it reads back equal, then drops the
		    // request. This runs only while _ready is set.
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
			resetStoryObj();

            // Chapter numbers start at 1 and count only matching rows, while clicks report the
            // table index i.
            _scrollGrid.repositionNow = true;

			uint scnario = TBDBManager.Instance._scnarioAccessor.GetSize();
            int chapter = 0;
			for ( int i = 0; i < scnario; i++ ) {
				if ( TBDBManager.Instance._scnarioAccessor.get_type(i) == STORY_TYPE ) {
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
					// 1 marks the row new and 0 marks it locked; other values show neither icon.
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
					// Without a UIButton the row gets no subtitle, colour or click handler.
					if ( null != button ) {
						// サブタイトル
						string	text = OutGameMessage.getMsgData( (int)TBDBManager.Instance._scnarioAccessor.get_title(i) );
						OutGameMessage.setMsgData( titleObj, "Txt_mission_index", text );

						if ( !isLock ) {
							button.defaultColor = Color.white;
						} else {
							button.defaultColor = Color.gray;
						}
						// A locked row stays clickable and reports isLock = true.
						ISimpleCallback callBack = new StoryButtonCallback( this, i, isLock );
						_callBackList.Add( callBack );
						EventDelegate.Set( button.onClick, callBack.Excute );
					}
				}
			}

			_scrollGrid.Reposition();
		}


		/// <summary>
		/// Removes each row from the grid, destroys it and unparents it immediately, because
		/// destruction is deferred to the end of the frame. The list is then cleared, or created if
		/// it is null.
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
		/// Ties one row's table index and lock flag to this panel for click reporting.
		/// </summary>
		class StoryButtonCallback : ISimpleCallback {
			story_mainPnl	mainPnl;
			int				selectNum;
			bool			lockStory;


			public StoryButtonCallback( story_mainPnl target, int num, bool locks ) {
				mainPnl = target;
				selectNum = num;
				lockStory = locks;
			}


			public void Excute() {
				if ( mainPnl._storyFlow != null ) {
					// Clicks only count when a StoryFlow exists and it reports the main panel.
					if ( mainPnl._storyFlow.isMainPanel() ) {
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( SoundManager.SoundEffects.Decide );
						mainPnl._onStoryButtonClick.Invoke( selectNum, lockStory, global::OutGame.Story.StoryFlow.StartMode.Main );
					}
				}
			}
		}

		/// <summary>
		/// ボタンコールバック登録.
		/// </summary>
		/// <param name="buttonClick"></param>
		public void SetStoryButtonCallback( UnityAction<int, bool, global::OutGame.Story.StoryFlow.StartMode> buttonClick ) {
			// The previous listener is dropped, so only the latest one receives clicks.
			_onStoryButtonClick.RemoveAllListeners();
			_onStoryButtonClick.AddListener( buttonClick );
		}
	}


}
