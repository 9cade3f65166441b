/*
 * Shows a popup that lists the owned, released characters as mini-character buttons in
 * side-by-side pages of eight, and reports the chosen one back to the story_charaPnl that opened
 * it. panelOpen stores the flow, the calling panel and the current id, then clears the previous
 * build with resetPresentObj. resetPanel then clones the grid template once per page, the button
 * template once per character and the page marker template once per page. On each Update,
 * setPageIcon reads the SpringPanel target to find the visible page, lights its marker, enables
 * only that page's colliders and shows the arrows that can move further. Every button and close
 * path hides the dim backdrop, calls back into story_charaPnl and hides this panel.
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
    /// ストーリー
    /// </summary>
    public class story_PopUpPnl : PanelBase
    {
        // ガールの情報は始め8人の情報から
        private const int BOY_CHARA_NUM = 8;
        /// <summary>
        /// Panel that opened the popup; every close path and every character button reports to it
        /// through selectCancel or selectBoy.
        /// </summary>
        private story_charaPnl _storyCharaPnl;
        /// <summary>
        /// Flow used by getBoyUnread to read each scenario's read state.
        /// </summary>
        private global::OutGame.Story.StoryFlow _storyFlow;
        /// <summary>
        /// Id passed in by panelOpen; only its button gets the selected sprite.
        /// </summary>
        private int _currentCharId;
        private GameObject _btnClose;

        /// <summary>
        /// One cloned UIGrid per page, in page order, built by resetPanel. setPageIcon indexes it
        /// with the same index as _pageList, so both lists must stay the same length.
        /// </summary>
        private List<UIGrid> _gridList = null;
        /// <summary>
        /// Parent of the cloned page grids. It is disabled when there is only one page, and its
        /// UICenterOnChild is used by the arrow buttons.
        /// </summary>
        private UIScrollView _scrollView = null;
        /// <summary>
        /// Cached SpringPanel of the scroll view. It stays null until GetComponent finds one, and
        /// resetPanel clears it so the next setPageIcon looks it up again.
        /// </summary>
        private SpringPanel _springPnl = null;

        // ガール選択ボタン親オブジェクト
        private GameObject _grid;

        // ガール選択ボタン
        private GameObject _boxIcon;

        // ガール選択グリッド
        private UIGrid _scrollGrid = null;

        // グリッド内
        private List<GameObject> _gridObjList = null;

        // ページ切替
        private UIGrid _pageGrid = null;

        // 左はし時のボタン
        private UIButton _left = null;

        // 右端時のボタン
        private UIButton _right = null;

        // ページ親オブジェクト
        private GameObject _pageBase = null;

        // 対象ページの管理用
        private List<GameObject> _pageList = null;

        // 現在対象グもページ番号
        private int _nowPage = 0;

        // ガールボタンコールバック
        private List<ISimpleCallback> _callBackList;

        // ページ切替間隔
        private const float NEXT_GRID_POSITION_X   = 980.0f;

        /// <summary>
        /// インスタンスを作成
        /// </summary>
        /// <param name="go"></param>
        public override void Create(GameObject go)
        {
            // Runs before the lookups below, which all search under _panel.
            base.Create(go);

            // UI部品を取得
            _scrollView = TBmonoBehaviour.SearchAssignPass<UIScrollView>(_panel.transform, "animation/Scroll View");

            // ガール選択グリッド
            _grid = TBmonoBehaviour.SearchAssignPass(_panel.transform, "animation/null_chara_btn/chara_Grid_01");

            // ガール選択グリッド
            _scrollGrid = _grid.GetComponent<UIGrid>();

            // ガール選択ボタン
            _boxIcon = TBmonoBehaviour.SearchAssignPass(_panel.transform, "animation/null_chara_btn/ogComChrSele_01");
            // The button template stays hidden. Only the clones made in resetPanel are activated.
            _boxIcon.SetActive(false);

            // アイコン
            GameObject obj1 = TBmonoBehaviour.SearchAssignPass(_boxIcon.transform, "icon_yogore_01");
            // These four icon children are switched off on the template so every clone starts with
            // them off. Only icon_sin_01 is switched on again per clone, to mark unread stories.
            GameObject obj2 = TBmonoBehaviour.SearchAssignPass(_boxIcon.transform, "icon_sin_01");
            GameObject obj3 = TBmonoBehaviour.SearchAssignPass(_boxIcon.transform, "icon_lock_01");
            GameObject obj4 = TBmonoBehaviour.SearchAssignPass(_boxIcon.transform, "icon_unlock_01");

            obj1.SetActive(false);
            obj2.SetActive(false);
            obj3.SetActive(false);
            obj4.SetActive(false);

            // ページ切替グリッド
            GameObject pageGrid = TBmonoBehaviour.SearchAssignPass(_panel.transform, "animation/null_page/page_Grid");
            // The page-marker grid stays active, while the marker template under it is cloned and
            // activated per page.
            pageGrid.SetActive(true);

            // ガール選択グリッド
            _pageGrid = pageGrid.GetComponent<UIGrid>();

            // ページ情報
            _pageBase = TBmonoBehaviour.SearchAssignPass(_panel.transform, "animation/null_page/page_off_01");

            // ページ切替ボタン
            _left = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "animation/left");
            // Click handlers for both arrows are attached in panelOpen, not here.
            _right = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "animation/right");

            // 閉じるボタン
            _btnClose = TBmonoBehaviour.SearchAssignPass(_panel.transform, "animation/com_btn_003");

            // パネルメッセージ登録
            OutGameMessage.setMsgData(_panel, "animation/com_btn_003/Txt_btn", 87);
            OutGameMessage.setMsgData(_panel, "animation/Txt_Description", 210);
        }

        /// <summary>
        /// パネル開く処理
        /// </summary>
        /// <param name="storyFlow">フローコントローラ参照</param>
        /// <param name="panel">呼び出し元パネル</param>
        /// <param name="currentCharId">現在対象ガールID</param>
        public void panelOpen(global::OutGame.Story.StoryFlow storyFlow, story_charaPnl panel, int currentCharId)
        {
            // These three values are read later by getBoyUnread, resetPanel and the button
            // callbacks.
            _storyFlow = storyFlow;
            _storyCharaPnl = panel;
            _currentCharId = currentCharId;

            // メモリ初期化
            resetPresentObj();
            // The new list must be created after resetPresentObj, which sets it to null, and
            // before resetPanel, which adds a callback per button. Without it, resetPanel would
            // throw on the first button.
            _callBackList = new List<ISimpleCallback>();

            // パネルリセット処理
            resetPanel();

            // 背景黒幕
            UIPanel comPnl = _panel.GetComponent<UIPanel>();
            // The half-black backdrop is played one depth below this panel, so it covers what is
            // behind the popup but not the popup itself.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(comPnl.depth - 1);

            // ページ切替
            // コールバック再登録
            EventDelegate.Set(_left.onClick, LeftButtonCallback);
            // EventDelegate.Set replaces any earlier handler, so opening the popup again does not
            // stack duplicate arrow callbacks.
            EventDelegate.Set(_right.onClick, RightButtonCallback);

            // Both arrows start hidden. setPageIcon shows the correct ones once it has computed
            // the visible page.
            _left.gameObject.SetActive(false);
            _right.gameObject.SetActive(false);

            _btnClose.SetActive(true);
            UIButton btncom = _btnClose.GetComponent<UIButton>();
            // The close button shares closeButtonCallback with no arguments; the back key uses
            // closeButtonCallback2 instead.
            EventDelegate.Set(btncom.onClick, closeButtonCallback);
        }

        /// <summary>
        /// パネルリセット処理
        /// </summary>
        private void resetPanel()
        {
            // 所持ガールリストを取得
            List<int> boyList = new List<int>();
            // Ids of the characters the user has, compared below against table indices.
            List<int> haveChara = TBsingleton<UserInfoManger>.Instance.GetCharIdList();

            // DB情報からガールIDを取得
            CharacterParam_accessor characterParamAccessor = TBsingleton<TBDBManager>.Instance._characterParamAccessor;

            // The table index i is used as the character id. An id is kept only if its release
            // flag is ON and it appears in the owned list, and the break adds it at most once.
            // boyList therefore follows table order.
            for (int i = 0; i < characterParamAccessor.GetSize(); i++)
            {
                // 解放情報
                if (characterParamAccessor.get_release(i) == (int)CharacterDefine.CCharacterReleaseType.CCharacterRelease_ON)
                {
                    for (int j = 0; j < haveChara.Count; j++)
                    {
                        if (i == haveChara[j])
                        {
                            boyList.Add(i);
                            break;
                        }
                    }
                }
            }

            // つかみがずれる場合がある
            _scrollGrid.repositionNow = true;

            // グリッドをスクロールビューの子にして移動
            _gridList = new List<UIGrid>();
            // The grids and buttons built here are recorded so resetPresentObj can destroy them on
            // the next open or on Destroy.
            _gridObjList = new List<GameObject>();

            // グリッド分離回数
            int pageNum = (boyList.Count + (BOY_CHARA_NUM - 1)) / BOY_CHARA_NUM;

            // pageNum is the ceiling of count divided by eight. For example, 17 characters give
            // (17 + 7) / 8 = 3 pages, and an empty list gives 0 pages, so no grid or marker is
            // built.
            for (int i = 0; i < pageNum; i++)
            {
                // 子オブジェクトにしてからグリッド下のガールボタンの親にする
                GameObject sG = GameObject.Instantiate(_grid) as GameObject;

                // Each page grid is placed NEXT_GRID_POSITION_X apart inside the scroll view. Page
                // 0 is at x = 0, page 1 at 980 and page 2 at 1960.
                sG.transform.SetParent(_scrollView.transform, false);
                sG.transform.localPosition = new Vector3(i * NEXT_GRID_POSITION_X, 0f, 0f);

                // The template _grid may be inactive, so each clone is activated explicitly.
                sG.SetActive(true);

                UIGrid sGrid = sG.GetComponent<UIGrid>();

                // 個数の上限
                int end = BOY_CHARA_NUM;

                // 最終ページは端数が出る可能性がある
                if (i == pageNum - 1 && boyList.Count % BOY_CHARA_NUM != 0)
                {
                    // Only a last page with a remainder is shortened. With 17 characters, page 2
                    // gets 17 % 8 = 1 button, while 16 characters give two full pages.
                    end = boyList.Count % BOY_CHARA_NUM;
                }

                // ガールボタンの親子付けを行う
                for (int j = BOY_CHARA_NUM * i; j < (BOY_CHARA_NUM * i) + end; j++)
                {
                    // j runs over this page's slice of boyList. Page 1 covers indices 8 to 15.
                    UserInfoManger.CHAR_DATA CHAR_DATA = TBsingleton<UserInfoManger>.Instance.GetCharData(boyList[j]);

                    // An id with no character data creates no button, so that page shows fewer
                    // than eight.
                    if (CHAR_DATA != null)
                    {
                        // Each clone is parented to this page's grid and recorded in _gridObjList
                        // for teardown.
                        GameObject obj = GameObject.Instantiate(_boxIcon) as GameObject;

                        obj.transform.SetParent(sG.transform, false);
                        obj.SetActive(true);

                        // リスト上限
                        _gridObjList.Add(obj);

                        // The clone's unread marker is switched on only when getBoyUnread finds an
                        // opened but unread story for this character.
                        GameObject piyori = TBmonoBehaviour.SearchAssignPass(obj.transform, "icon_sin_01");

                        if (getBoyUnread(boyList[j]))
                        {
                            // 未読あり
                            piyori.SetActive(true);
                        }
                        else
                        {
                            piyori.SetActive(false);
                        }

                        // ミニキャラの画像を変更する
                        string spName = SpriteNameUtility.GetMiniCharaBtnSpName(CHAR_DATA.charaId);

                        // 対象一人の場合もないかと思えば、その一人ボタンを作って、即時表示した場合ポーズがかかる
                        if (_currentCharId == CHAR_DATA.charaId && 1 < boyList.Count)
                        {
                            // The selected sprite is used only when this is the current character
                            // and there are at least two candidates. A single owned character
                            // always gets the normal sprite.
                            spName = SpriteNameUtility.GetMiniCharaBtnSelectSpName(CHAR_DATA.charaId);
                        }

                        //-------------------------------------------------------------------------------------
                        UISprite UISpr = obj.GetComponent<UISprite>();
                        UIButton uib = obj.GetComponent<UIButton>();
                        // All button states get the same sprite, so the image does not change on
                        // hover or press.
                        UISpr.spriteName = spName;
                        uib.pressedSprite = spName;
                        uib.normalSprite = spName;
                        uib.hoverSprite = spName;

                        // Each callback captures the character id. It is kept in _callBackList and
                        // bound with Set, replacing any handler copied from the template.
                        ISimpleCallback callback = new charSelButtonCallback(this, boyList[j]);
                        _callBackList.Add(callback);
                        // Sorts this page's buttons into the grid layout.
                        EventDelegate.Set(uib.onClick, callback.Excute);
                    }
                }

                // グリッドリポジション
                sGrid.Reposition();

                // ガールボタンのグリッドリスト
                _gridList.Add(sGrid);
            }


            // ボタンの子アイテムを作成する関係上、上記でリポジションされているので
            // ドラッグ出来ないようにしておかないといけない
            if (2 > pageNum)
            {
                // With zero or one page there is nothing to scroll to, so dragging is switched
                // off. Two or more pages switch it back on.
                _scrollView.enabled = false;
            }
            else
            {
                _scrollView.enabled = true;
            }

            // Cleared so setPageIcon fetches the SpringPanel again for the new layout.
            _springPnl = null;

            // つかみがずれる場合がある
            _pageGrid.repositionNow = true;

            // ページリスト初期化
            _pageList = new List<GameObject>();

            for (int i = 0; i < pageNum; i++)
            {
                // 子オブジェクトにしてからグリッド下のページボタンの親にする
                GameObject pG = GameObject.Instantiate(_pageBase) as GameObject;
                // One marker clone is made per page under the page grid. Its page_on_01 child is
                // the lit indicator, and that child, not the clone, is stored in _pageList.
                pG.SetActive(true);

                pG.transform.SetParent(_pageGrid.transform, false);

                GameObject pageOn = TBmonoBehaviour.SearchAssignPass(pG.transform, "page_on_01");
                pageOn.SetActive(false);

                // 最初は１ページ目を表示に
                if (i == 0)
                {
                    // Only the first page's indicator starts lit, matching the scroll view's
                    // starting position.
                    pageOn.SetActive(true);
                }

                // ページ情報リスト
                _pageList.Add(pageOn);
            }

            // -1 is not a real page, so the next setPageIcon treats the computed page as a change.
            // That call then applies the markers, colliders and arrows.
            _nowPage = -1;

            // Lays out the marker clones added above.
            _pageGrid.Reposition();
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void Update()
        {
            // Nothing is refreshed until the base panel reports ready. The back key then acts like
            // closing, but goes through selectCancel(true).
            if (_ready == true)
            {
                // ページ切り替え表示アイコン
                setPageIcon();

                // Escボタン
                if (SystemManager.downBackKey)
                {
                    // キャンセル
                    closeButtonCallback2();
                }
            }
        }

        /// <summary>
        /// ページ切替情報
        /// </summary>
        private void setPageIcon()
        {
            // _pageList is null before the first resetPanel and after resetPresentObj, so nothing
            // runs then.
            if (this._pageList != null)
            {
                if (null == _springPnl)
                {
                    // 一度しかスクロールGridを移動させないのでスプリングパネルをキャッシュ
                    _springPnl = _scrollView.GetComponent<SpringPanel>();
                }

                // The page is the spring target's x, negated and offset by half the page width
                // (490 of 980), then divided by the width and truncated. A target of -1470 gives
                // (1470 + 490) / 980 = 2, and a target of -400 gives 0.
                if (null != _springPnl)
                {
                    // 対象の対象ページ番号を取得
                    int page = (int)((-_springPnl.target.x + 490) / NEXT_GRID_POSITION_X);

                    // The markers, colliders and arrows are only rewritten when the computed page
                    // changes.
                    if (_nowPage != page)
                    {
                        // 対象ページ情報を変更
                        _nowPage = page;

                        // ガール選択ボタン
                        for (int i = 0; i < _pageList.Count; i++)
                        {
                            // Every collider under each page grid is collected. Only the visible
                            // page's buttons stay clickable, so buttons scrolled off to the side
                            // cannot be pressed.
                            BoxCollider[] coll = _gridList[i].GetComponentsInChildren<BoxCollider>();

                            if (i == page)
                            {
                                _pageList[i].SetActive(true);

                                // コライダーを開く
                                for (int j = 0; j < coll.Length; j++)
                                {
                                    coll[j].enabled = true;
                                }
                            }
                            else
                            {
                                _pageList[i].SetActive(false);

                                // コライダーを閉じる
                                for (int j = 0; j < coll.Length; j++)
                                {
                                    coll[j].enabled = false;
                                }
                            }
                        }

                        bool enableLeft = false;
                        bool enableRight = false;

                        // The left arrow shows after the first page, and the right arrow shows
                        // before the last page. With a single page, both stay hidden.
                        if (0 < _nowPage)
                        {
                            enableLeft = true;
                        }

                        if (_pageList.Count - 1 > _nowPage)
                        {
                            enableRight = true;
                        }

                        // ページ切替ボタンをページに応じて表示/非表示にする
                        _right.gameObject.SetActive(enableRight);
                        _left.gameObject.SetActive(enableLeft);
                    }
                }
            }
        }

        /// <summary>
        /// Moves one page left by centering the previous page grid. The spring movement changes the
        /// target that setPageIcon reads on later frames.
        /// </summary>
        private void LeftButtonCallback()
        {
            // 一ページ目がある場合
            if (0 < _nowPage)
            {
                // カメラ情報
                UIPanel drag = _scrollView.GetComponent<UIPanel>();

                // ガール選択ボタン
                UICenterOnChild icoc = _scrollView.GetComponent<UICenterOnChild>();
                // _nowPage - 1 is at least 0 here because of the guard above.
                icoc.CenterOn(_gridList[_nowPage - 1].transform);
            }
        }

        /// <summary>
        /// Moves one page right. The guard keeps _nowPage + 1 within _gridList, which has the same
        /// length as _pageList.
        /// </summary>
        private void RightButtonCallback()
        {
            // 最終ページがある場合
            if (_pageList.Count - 1 > _nowPage)
            {
                // カメラ情報
                UIPanel drag = _scrollView.GetComponent<UIPanel>();

                // ガール選択ボタン
                UICenterOnChild icoc = _scrollView.GetComponent<UICenterOnChild>();
                icoc.CenterOn(_gridList[_nowPage + 1].transform);
            }
        }

        /// <summary>
        /// 破棄時処理
        /// </summary>
        public override void Destroy()
        {
            // Built objects are destroyed before the base teardown runs.
            resetPresentObj();
            base.Destroy();
        }

        /// <summary>
        /// メモリ廃棄処理
        /// </summary>
        private void resetPresentObj()
        {
            // The callbacks are released and the list set to null. panelOpen must create a new
            // list before resetPanel runs.
            if (_callBackList != null)
            {
                for (int i = 0; i < _callBackList.Count; i++)
                {
                    _callBackList[i] = null;
                }
                _callBackList = null;
            }

            // Destroys every character button clone recorded by resetPanel.
            if (_gridObjList != null)
            {
                for (int i = 0; i < _gridObjList.Count; i++)
                {
                    GameObject.Destroy(_gridObjList[i]);
                }
            }
            _gridObjList = null;

            // For each page grid, it first detaches and destroys any remaining children, then
            // destroys the grid object itself.
            if (_gridList != null)
            {
                for (int i = 0; i < _gridList.Count; i ++)
                {
                    this.destroyGridChild(_gridList[i]);

                    GameObject.Destroy(_gridList[i].gameObject);
                    _gridList[i] = null;
                }
                _gridList.Clear();
            }
            _gridList = null;

            // _pageList holds the page_on_01 children, so this destroys only those indicators.
            if (_pageList != null)
            {
                for (int i = 0; i < _pageList.Count; i++)
                {
                    GameObject.Destroy(_pageList[i]);
                }
                _pageList = null;
            }

            // The page marker clones under _pageGrid are removed and destroyed here. This leaves
            // the grid ready for the next resetPanel.
            this.destroyGridChild(_pageGrid);
        }
        
        /// <summary>
        /// Gridノードの子ChildをRemoveして削除する
        /// </summary>
        /// <param name="grid">親グリッド</param>
        private void destroyGridChild(UIGrid grid)
        {
            // A null grid is ignored. Each child is detached from its parent and removed from the
            // grid before destruction, so later repositioning no longer includes it.
            if (null != grid)
            {
                // まずGridNode下のオブジェクトを愛でずる
                List<Transform> childList = grid.GetChildList();
                if (null != childList)
                {
                    for (int i = 0; i < childList.Count; i++)
                    {
                        childList[i].parent = null;
                        grid.RemoveChild(childList[i]);
                        GameObject.Destroy(childList[i].gameObject);
                    }
                    // Only the list returned by GetChildList is emptied. The grid has already had
                    // each child removed.
                    childList.Clear();
                }
            }
        }

        /// <summary>
        /// コールバック
        /// </summary>
        private void closeButtonCallback()
        {
            // Closing with the on-screen button reports selectCancel(false). story_charaPnl
            // cancels the story flow only when no character has been selected yet.
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
            // ガールリストの非表示
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
            _storyCharaPnl.selectCancel(false);

            // Passing true hides this popup.
            Show(true, 0);
        }

        /// <summary>
        /// Escボタンでキャンセル
        /// </summary>
        private void closeButtonCallback2()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
            // ガールリストの非表示
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
            // Same as closeButtonCallback, except that it reports true, for the back key.
            _storyCharaPnl.selectCancel(true);

            Show(true, 0);
        }

        /// <summary>
        /// ストーリーデータベースの未読情報取得（ガール）
        /// </summary>
        /// <param name="charId">ガールキャラクター番号</param>
        /// <returns></returns>
        public bool getBoyUnread(int charId)
        {
            // It scans the whole scenario table and returns true at the first Mission, Couple or
            // Boys story whose personal id equals charId and whose read state in the flow is
            // enOpen. It returns false if there is none, including for an empty table.
            uint count = TBsingleton<TBDBManager>.Instance._scnarioAccessor.GetSize();
            for (int i = 0; i < count; i++)
            {
                int type = TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_type(i);
                if (type == (int)global::OutGame.Story.StoryFlow.StoryKind.Mission || type == (int)global::OutGame.Story.StoryFlow.StoryKind.Couple || type == (int)global::OutGame.Story.StoryFlow.StoryKind.Boys)
                {
                    if (charId == TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_personal(i))
                    {
                        if (_storyFlow.getReadData(i) == (int)global::OutGame.Story.StoryFlow.NewBoy.enOpen)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //-------------------------------------------------------------------------------------
        // イベントコールバック
        //-------------------------------------------------------------------------------------
        // ガール選ビボタン
        private class charSelButtonCallback : ISimpleCallback
        {
            /// <summary>
            /// Popup whose selectBoy is called with the captured id when the button is clicked.
            /// </summary>
            private story_PopUpPnl _storyPopUpPnl;
            private int _charaId;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="panel">親</param>
            /// <param name="charaId">ともだち番号</param>
            public charSelButtonCallback(story_PopUpPnl panel, int charaId)
            {
                // One instance exists per character button, created in resetPanel.
                _storyPopUpPnl = panel;
                _charaId = charaId;
            }

            /// <summary>
            /// コールバック時の処理
            /// </summary>
            public void Excute()
            {
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
                // ガールリストの非表示
                TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
                // The chosen id is passed to story_charaPnl, which stores it and rebuilds its
                // story list once panelStart has run.
                _storyPopUpPnl._storyCharaPnl.selectBoy(_charaId);

                // Hides the popup after the choice has been reported.
                _storyPopUpPnl.Show(true, 0);
            }
        }
    }
}
