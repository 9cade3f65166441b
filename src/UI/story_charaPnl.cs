/*
 * Shows the story list for one selected character. It has a header with the character's name and
 * icon, and one button per Mission, Couple or Boys scenario whose personal id equals
 * currentCharId, with new and lock markers taken from the story flow's read data. panelOpen
 * chooses one of three paths: open the character popup, rebuild directly for a character chosen in
 * a story and scroll toward it, or rebuild after the reward screen. The popup reports back through
 * selectBoy and selectCancel, and selectBoy rebuilds only after panelStart has set comm. Story
 * button clicks go to the single listener set with SetStoryButtonCallback. Hiding the panel
 * discards the buttons and, unless a story was started, the selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DBaccessor;
using brivovio;

namespace UI
{
    /// <summary>
    /// パネル管理クラス
    /// ストーリー登場キャラ選択
    /// </summary>
    public class story_charaPnl : PanelBase
    {
        /// <summary>
        /// A UnityEvent subclass carrying the scenario index, the lock flag and the start mode of a
        /// clicked story button.
        /// </summary>
        [Serializable]
        private class StoryButtonClickEvent : UnityEngine.Events.UnityEvent<int, bool, global::OutGame.Story.StoryFlow.StartMode> { }
        /// <summary>
        /// Holds at most one listener, because SetStoryButtonCallback removes all others before
        /// adding.
        /// </summary>
        private StoryButtonClickEvent _onStoryButtonClick = new StoryButtonClickEvent();

        /// <summary>
        /// Hidden story button template, cloned once per matching scenario.
        /// </summary>
        private GameObject _screllGridBase;
        /// <summary>
        /// Header showing the selected character's name and icon. It stays hidden until resetPanel
        /// fills it.
        /// </summary>
        private GameObject _charaNameBase;

        /// <summary>
        /// Scroll bar that panelOpen and Update drive to bring a story into view.
        /// </summary>
        private UIScrollBar _scrollBar;

        // スクロールGridリスト
        private List<GameObject> _screllGridObj = null;

        // ガール選択グリッド
        private UIGrid _scrollGrid = null;

        // ガール選択指定
        private UIButton _charSel;

        // ストーリーフロー
        private global::OutGame.Story.StoryFlow _storyFlow;

        // 現在対象キャラクター情報
        public int currentCharId
        {
            get;
            private set;
        }

        /// <summary>
        /// Name text for currentCharId, fetched from the message table by resetPanel.
        /// </summary>
        private string charaName;
        /// <summary>
        /// False until panelStart. While false, selectBoy only stores the id and does not rebuild
        /// the list.
        /// </summary>
        private bool comm;
        /// <summary>
        /// When set, panelOpen only rebuilds the list and Show keeps the list and selection.
        /// panelOpen resets it to false at the end.
        /// </summary>
        public bool reward { get; internal set; }

        // ガールボタンコールバック
        private List<ISimpleCallback> _callBackList = null;

        // ログから飛ばす対象のチェック
        private bool _scrollReq;
        /// <summary>
        /// Target scroll bar value, between 0 and 1, that Update keeps applying while _scrollReq is
        /// set.
        /// </summary>
        private float _scrollY;

        // ストーリーを開始した場合と戦闘して戻ってきた場合とを分別する
        private bool _goStory;

        /// <summary>
        /// インスタンスを作成
        /// </summary>
        /// <param name="go"></param>
        public override void Create(GameObject go)
        {
            base.Create(go);

            // A rebuild from selectBoy waits until panelStart enables it.
            comm = false;

            _screllGridObj = new List<GameObject>();
            _screllGridBase = TBmonoBehaviour.SearchAssignPass(_panel.transform, "btn_set/Scroll View/StoryTitle_01");

            _scrollGrid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_panel.transform, "btn_set/Scroll View/Grid");

            _scrollBar = TBmonoBehaviour.SearchAssignPass<UIScrollBar>(_panel.transform, "btn_set/Scroll Bar");

            _charaNameBase = TBmonoBehaviour.SearchAssignPass(_panel.transform, "btn_set/null_index");

            _charaNameBase.SetActive(false);


            // パネルメッセージ登録
            OutGameMessage.setMsgData(_panel, "btn_set/com_btn_001/Txt_btn", 362);

            _charSel = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "btn_set/com_btn_001");

            // Must exist before resetPanel adds story callbacks to it.
            _callBackList = new List<ISimpleCallback>();
            // The character-select button reopens the popup through charSelButtonCallback.
            EventDelegate.Set(_charSel.onClick, charSelButtonCallback);


            // INVALID marks "no character chosen". The code treats it as negative, since the
            // checks in panelOpen and selectCancel use 0 > currentCharId.
            currentCharId = (int)CharaCall.CCharaID.CCharaID_INVALID;

            _scrollReq = false;

            reward = false;
            _goStory = false;
        }

        public override void Destroy()
        {
            // Destroys the story buttons, then releases the callbacks, before the base teardown.
            resetStoryObj();

            if (_callBackList != null)
            {
                for (int i = 0; i < _callBackList.Count; i++)
                {
                    _callBackList[i] = null;
                }
                _callBackList = null;
            }

            base.Destroy();
        }

        /// <summary>
        /// パネル開く処理
        /// </summary>
        /// <param name="storyFlow">フローコントローラ参照</param>
        /// <param name="scrollTarget">ログ対象から飛ばすか</param>
        public void panelOpen(global::OutGame.Story.StoryFlow storyFlow, bool scrollTarget)
        {
            _storyFlow = storyFlow;

            // The popup panel instance comes from OutGameManager for this panel's character
            // choice.
            story_PopUpPnl popUpPnl = TBsingleton<OutGameManager>.Instance.GetPanelInstance < story_PopUpPnl >(OutGameManager.PanelID.StoryPopup);

            if (!reward)
            {
                // 報酬画面からの場合にはフロー的にキャラ選択には帰ってこれない
                if (!scrollTarget)
                {
                    // 対象ガールを選択しない場合はポップアップを開く
                    if (0 > currentCharId)
                    {
                        // The popup opens only when no character is selected yet. With a character
                        // already chosen, the existing list is left as is.
                        popUpPnl.panelOpen(_storyFlow, this, currentCharId);
                        popUpPnl.Show(false, 0);
                    }
                }
                else
                {
                    // 対象をストーリ中に選ばれたキャラに設定
                    selectBoy(TBsingleton<OutGameManager>.Instance.getCurrentChara());

                    // パネル情報をリセット
                    resetPanel();

                    // まず解除されているストーリーの数をカウントする
                    int foundCnt = 0;
                    // Only scenario indices below the value from GetScenarioId are counted.
                    // Matching ones are counted with the same type and personal-id test that
                    // resetPanel uses to make buttons.
                    int dataMax = TBsingleton<UserInfoManger>.Instance.GetScenarioId();
                    for (int i = 0; i < dataMax; i++)
                    {
                        int type = TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_type(i);
                        if (type == (int)global::OutGame.Story.StoryFlow.StoryKind.Mission || type == (int)global::OutGame.Story.StoryFlow.StoryKind.Couple || type == (int)global::OutGame.Story.StoryFlow.StoryKind.Boys)
                        {
                            if (currentCharId == TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_personal(i))
                            {
                                foundCnt++;
                            }
                        }
                    }

                    // スクロール可能数より多い場合は調整
                    int maxCnt = _screllGridObj.Count - 4;

                    // マックスを超えると黒くなる
                    if (maxCnt < foundCnt)
                    {
                        foundCnt = maxCnt;
                    }

                    // スクロールをセット
                    _scrollBar.value = 0f;
                    // A maxCnt of zero would divide by zero, so the target becomes 0 in that case.
                    _scrollY = (0 != maxCnt) ? foundCnt / (float)maxCnt : 0f;

                    // Update applies _scrollY on the following frames once the panel is ready.
                    _scrollReq = true;
                }
            }
            else
            {
                // ストーリー情報をリセット
                resetPanel();
            }

            // Both flags are cleared on every open, so a later hide behaves normally unless they
            // are set again.
            reward = false;
            _goStory = false;
        }

        public override void Update()
        {
            // While a scroll request is pending, the target value is written every frame until the
            // bar reads back exactly _scrollY. After that the request is dropped.
            if (_ready == true && _scrollReq)
            {
                if (_scrollBar.value != _scrollY)
                {
                    _scrollBar.value = _scrollY;
                }
                else
                {
                    _scrollReq = false;
                }
            }
        }

        public override void Show(bool hide = false, int option = 0)
        {
            // The base hide or show runs first, and the cleanup follows only when hiding.
            base.Show(hide, option);

            // Hiding when not coming from the reward screen always destroys the story buttons. If
            // no story was started, it also hides the header and clears the selection, so the next
            // panelOpen opens the popup again.
            if (hide == true && reward == false)
            {
                // ストーリー開始した場合にはガール選択情報を保持しておく
                if (!_goStory)
                {
                    _charaNameBase.SetActive(false);
                    currentCharId = (int)CharaCall.CCharaID.CCharaID_INVALID;
                }
                resetStoryObj();
            }
        }

        /// <summary>
        /// 開始時
        /// </summary>
        public void panelStart()
        {
            // From here on, selectBoy rebuilds the list immediately. A rebuild happens now only if
            // a positive id is already selected.
            comm = true;
            if (0 < currentCharId)
            {
                resetPanel();
            }
        }

        /// <summary>
        /// Called by the popup's character buttons and by panelOpen. It stores the id and rebuilds
        /// the list only once comm is set.
        /// </summary>
        public void selectBoy(int charaId)
        {
            // ガール選択時の処理
            currentCharId = charaId;
            if(comm)
            {
               resetPanel();
            }
        }

        /// <summary>
        /// Escボタンによるストーリーリストの強制エンド
        /// </summary>
        /// <param name="esc">ガール選択画面からの戻りか</param>
        public void selectCancel(bool esc)
        {
            // 対象ガールを選択していない場合は、フローも中断する
            if (0 > currentCharId)
            {
                Show(true, 0);

                _storyFlow.Cancel();
            }
        }

        /// <summary>
        /// パネルリセット処理
        /// </summary>
        private void resetPanel()
        {          
            // 対象キャラのデータを取得
            int name = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(currentCharId);
            // The name's message id comes from the character table and is turned into display text
            // before being set on the header.
            charaName = OutGameMessage.getMsgData(name);

            OutGameMessage.setMsgData(_charaNameBase, "txt_chara", charaName);

            // アイコン情報チェンジ
            UISprite iSprite = TBmonoBehaviour.SearchAssignPass<UISprite>(_charaNameBase.transform, "Icn_chr_01");
            iSprite.spriteName = SpriteNameUtility.GetCharaIconSName(currentCharId);
                
            // The header is made visible once its text and icon are set.
            _charaNameBase.SetActive(true);

            // 子要素を破棄
            resetStoryObj();

            // つかみがずれる場合がある
            _scrollGrid.repositionNow = true;

            // テーブルをチェックしてストーリーボタンを作っていく
            uint dataMax = TBsingleton<TBDBManager>.Instance._scnarioAccessor.GetSize();
            // 一つでも生成されたかカウント
            int storyMake = 0;
            // Each scenario index of the three kinds whose personal id equals currentCharId gets
            // one button, in table order. The index i is captured by its callback.
            for (int i = 0; i < dataMax; i++)
            {
                int type = TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_type(i);
                if (type == (int)global::OutGame.Story.StoryFlow.StoryKind.Mission || type == (int)global::OutGame.Story.StoryFlow.StoryKind.Couple || type == (int)global::OutGame.Story.StoryFlow.StoryKind.Boys)
                {
                    // ステージに対応するキャラが違った場合は一覧に登録しない
                    if (currentCharId != TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_personal(i))
                    {
                        continue;
                    }

                    // １回以上登録してたらＵＩ登録を行う
                    storyMake++;
                    // 子オブジェクトにしてからストーリーボタンの親にする
                    GameObject obj = GameObject.Instantiate(_screllGridBase) as GameObject;
                    // The clone is parented under the grid and recorded so resetStoryObj can
                    // remove it later.
                    obj.transform.SetParent(_scrollGrid.transform, false);
                    
                    // ストーリー登録リスト
                    obj.SetActive(true);
                    _screllGridObj.Add(obj);

                    // ボタン情報表示
                    int content = TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_subtitle(i);
                    // A subtitle message is set only for a positive id. Otherwise the text copied
                    // from the template stays.
                    if (0 < content)
                    {
                        OutGameMessage.setMsgData(obj, "Txt_mission_num", content);
                    }

                    // ミニ画像切り替え
                    UISprite bSprite = TBmonoBehaviour.SearchAssignPass<UISprite>(obj.transform, "mini_BG");
                    int bSpriteName = TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_miniBGSprite(i);
                    // The scenario row stores an index into the scenario parameter string table,
                    // which gives the sprite name.
                    bSprite.spriteName = TBsingleton<TBDBManager>.Instance._scenarioParamAccessor.get_stringData(bSpriteName);

                    bool bNew = false;
                    bool bLock = false;

                    // Read state enOpen shows the new icon, and enClose shows the lock icon. Any
                    // other value shows neither.
                    if (_storyFlow.getReadData(i) == (int)global::OutGame.Story.StoryFlow.NewBoy.enOpen)
                    {
                        bNew = true;
                    }
                    else if (_storyFlow.getReadData(i) == (int)global::OutGame.Story.StoryFlow.NewBoy.enClose)
                    {
                        bLock = true;
                    }

                    GameObject coin_new = TBmonoBehaviour.SearchAssignPass(obj.transform, "Icn_new");
                    GameObject coin_lock = TBmonoBehaviour.SearchAssignPass(obj.transform, "Icn_lock");

                    coin_new.SetActive(bNew);
                    coin_lock.SetActive(bLock);


                    // ミニ画像切り替え
                    UISprite btnSpr = TBmonoBehaviour.SearchAssignPass<UISprite>(obj.transform, "tree_masu");

                    string btnSprName = string.Empty;
                    // Couple and Boys scenarios get their own frame sprites, and every other kind,
                    // which here means Mission, gets the default one.
                    switch(type)
                    {
                              case (int)global::OutGame.Story.StoryFlow.StoryKind.Couple:  btnSprName = "icn_tree_S_006"; break;
                              case (int)global::OutGame.Story.StoryFlow.StoryKind.Boys:    btnSprName = "icn_tree_L_003"; break;
                        default:                                                   btnSprName = "icn_tree_L_002"; break;
                    }
                    btnSpr.spriteName = btnSprName;

                    // ストーリーボタンのキャプションを登録すれば完成
                    UIButton ui = obj.GetComponent<UIButton>();

                    if (ui != null)
                    {
                        string msg = OutGameMessage.getMsgData((int)TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_title(i));
                        OutGameMessage.setMsgData(obj, "Txt_mission_index", msg);

                        // Locked stories get a half-grey default color, but they still get a
                        // working callback, which passes the lock flag on.
                        if (bLock == false)
                        {
                            ui.defaultColor = new Color(1f, 1f, 1f, 1f);
                        }
                        else
                        {
                            ui.defaultColor =  new Color(0.5f, 0.5f, 0.5f, 1f);
                        }

                        // The scenario index and lock flag are captured here and passed to the
                        // click event by Excute.
                        ISimpleCallback callback = new StoryButtonCallback(this, i, bLock);
                        _callBackList.Add(callback);
                        EventDelegate.Set(ui.onClick, callback.Excute);
                    }
                }
            }
            // Lays out all the new buttons in the grid.
            _scrollGrid.Reposition();
        }

        /// <summary>
        /// グリッドにオブジェクトを挿すと破棄出来ないみたいなので、保持しているオブジェクトはリストを解放する
        /// </summary>
        private void resetStoryObj()
        {
            // Each recorded button is removed from the grid and its destruction is queued. It is
            // then detached from the grid and its slot is cleared. Null entries are skipped, and a
            // null list is replaced with an empty one.
            if (_screllGridObj != null)
            {
                for (int i = 0; i < _screllGridObj.Count; i++)
                {
                    if (null != _screllGridObj[i])
                    {
                        _scrollGrid.RemoveChild(_screllGridObj[i].transform);
                        GameObject.Destroy(_screllGridObj[i]);
                        _screllGridObj[i].transform.parent = null;
                        _screllGridObj[i] = null;
                    }
                }
                _screllGridObj.Clear();
            }
            else
            {
                _screllGridObj = new List<GameObject>();
            }
        }

        public void SetStoryButtonCallback(UnityEngine.Events.UnityAction<int, bool, global::OutGame.Story.StoryFlow.StartMode> buttonClick)
        {
            // Any previous listener is dropped, so only the latest handler receives story clicks.
            _onStoryButtonClick.RemoveAllListeners();
            _onStoryButtonClick.AddListener(buttonClick);
        }

        private class StoryButtonCallback : ISimpleCallback
        {
            /// <summary>
            /// Panel whose flow state and click event the callback uses.
            /// </summary>
            story_charaPnl charaPnl;
            /// <summary>
            /// Scenario table index of the story this button opens.
            /// </summary>
            int selectNum;
            /// <summary>
            /// True when the story's read state was enClose at build time.
            /// </summary>
            bool lockStory;

            public StoryButtonCallback(story_charaPnl target, int num, bool locks)
            {
                charaPnl = target;
                selectNum = num;
                lockStory = locks;
            }

            public void Excute()
            {
                // Nothing happens without a flow, or when the flow reports that the character
                // panel is not the current step.
                if (charaPnl._storyFlow != null)
                {
                    if (charaPnl._storyFlow.isCharaPanel())
                    {
                        TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);

                        // Set before invoking, so that when the panel is then hidden, Show keeps
                        // the selected character for the return from the story.
                        charaPnl._goStory = true;
                        charaPnl._onStoryButtonClick.Invoke(selectNum, lockStory, global::OutGame.Story.StoryFlow.StartMode.Boys);
                    }
                }
            }
        }


        /// <summary>
        /// キャラ選択時のコールバック
        /// </summary>
        private void charSelButtonCallback()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);

            // ガール一覧
            story_PopUpPnl popUpPnl = TBsingleton<OutGameManager>.Instance.GetPanelInstance < story_PopUpPnl >(OutGameManager.PanelID.StoryPopup);
            // The popup opens with the current id, so that character's button shows the selected
            // sprite when there are at least two candidates.
            popUpPnl.panelOpen(_storyFlow, this, currentCharId);

            popUpPnl.Show(false, 0);
        }
    }
}
