/*
 * Sets up one square GameObject of the reward tree from its row in the reward square table, looked
 * up by label. The full constructor may add a connector prefab that points to the parent square,
 * caches the square's child components by name and fills in its icon and text. It then applies the
 * lock and clear markers, the button colours and the tween animation according to the square
 * state; Update repeats that state part whenever the state changes. Whether a square can be taken
 * depends on its parent square, which is fetched by id through the owner panel. The shorter
 * constructor makes a display-only copy with no owner, no connector, a disabled button and hidden
 * markers.
 */
using System.Collections.Generic;
using brivovio;
using UnityEngine;

namespace UI.RewardTree
{
    public class UITreeSquareParts
    {
        /// <summary>
        /// Null for display-only copies; only the state logic reads it, and that constructor skips
        /// the state logic.
        /// </summary>
        UIRewardTreeMainPanel _ownerPnl;
        int _squareType;
        uint _squareId;         // squareID
        /// <summary>
        /// The key for every table lookup in this class.
        /// </summary>
        int _squareLabel;   // IDと一致で紐づくアセット
        /// <summary>
        /// Holds a default value (null object, parent id 0) when the square has no connector;
        /// checks on both fields guard every use.
        /// </summary>
        WayObject _parentWay;//!< 親マスとの繋ぎ
        /// <summary>
        /// For squares other than MAIN, state 1 shows the lock marker and state 2 shows the clear
        /// marker; state 2 also counts as released.
        /// </summary>
        int _squareState;

        GameObject _go;

        //各マス用
        UISprite    _spSquare;
        UILabel     _lbSquare;
        Transform   _lockTransform;
        Transform   _clearTransform;

        UIButton _uiBtn;
        /// <summary>
        /// Captured once from the button's widget, because SquareWayStateSetting overwrites the
        /// button's own colours on every state change.
        /// </summary>
        Color _btn_normal_col;
        Color _btn_disable_col;

        //ボタン押されたときのコール
        UnityEngine.Events.UnityAction<uint, int> _btncallback;
        /// <summary>
        /// Tweens on the square sprite itself; they are switched on only while the square can be
        /// taken.
        /// </summary>
        UITweener[] _uws;
        Transform _txt_base;

        struct WayObject
        {
            public int _wayType;
            public GameObject _obj;
            public uint   _parentId;

            /// <summary>
            /// Every UITweener found under the connector, collected once in the constructor; this
            /// is null in a default WayObject.
            /// </summary>
            List<UITweener> m_tween_list;

            public WayObject(GameObject obj, int way, uint parentId)
            {
                _obj = obj;
                _wayType = way;
                _parentId = parentId;

                m_tween_list = new List<UITweener>();
                TBmonoBehaviour.SearchTrnasform<UITweener>(_obj.transform, ref m_tween_list);
            }
            //アニメを設定のグループへ移動するように設定
            public void WayTweenAnim(int tweengroup)
            {
                // Plays forward only the tweens in the given group, so one connector can hold
                // several looks, each in its own group.
                foreach (var tw in m_tween_list )
                {
                    if (tw != null)
                    {
                        if (tw.tweenGroup == tweengroup)
                        {
                            tw.PlayForward();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 投壷の各マスのILstを作成
        /// </summary>
        public UITreeSquareParts(UIRewardTreeMainPanel owner, uint id, int label, GameObject go, int type, int squareState)
        {
            _ownerPnl = owner;
            _squareId = id;
            _squareLabel = label;
            _go = go;
            _squareType = type;
            _squareState = squareState;
            _parentWay = new WayObject();

            // Parent way types 1 to 3 each pick their own asset id; any other value leaves wayAB
            // at 0, and no connector is made.
            int parentWayType = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_parentSquareWay(_squareLabel);

            int wayAB = 0;
            if (parentWayType == 1)
            {
                wayAB = 113;
            }
            else if (parentWayType == 2)
            {
                wayAB = 114;
            }
            else if (parentWayType == 3)
            {
                wayAB = 115;
            }

            if (wayAB != 0)
            {
                GameObject wayPrefab = GameObject.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(wayAB, false));

                // Parented under the square with unit scale and zero offset, so it sits relative
                // to the square.
                wayPrefab.transform.parent = _go.transform;
                wayPrefab.transform.localScale = Vector3.one;
                wayPrefab.transform.localPosition = Vector3.zero;

                Transform way = wayPrefab.transform.GetChild(0);
                if (way != null)
                {
                    // The connector's first child sprite is sized from the table's way width and
                    // height, rounded to whole pixels.
                    UISprite sp = way.GetComponent<UISprite>();
                    if (sp != null)
                    {
                        //サイズ
                        sp.width = Mathf.RoundToInt( TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_wayW(_squareLabel) );
                        sp.height = Mathf.RoundToInt( TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_wayH(_squareLabel) );                        
                    }
                }

                _parentWay = new WayObject
                (
                    wayPrefab,
                    parentWayType,
                    TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_parentSquare(_squareLabel)
                );
            }

            // Must come before the button and display setup below, because all of it reads the
            // cached components.
            CacheSetup();

            if(_uiBtn != null)
            {
                // The colours are read before SquareWayStateSetting changes the button, so they
                // keep the prefab's original look.
                UnityEngine.Color normalc = _uiBtn.GetComponent<UIWidget>().color;

                _btn_normal_col = normalc;
                _btn_disable_col = _uiBtn.disabledColor;

                // Set replaces any earlier onClick handlers with this one.
                EventDelegate.Set(_uiBtn.onClick, buttonClickCallback);
            }

            SettingIconSprite();
            SettingText();

            SettingPlusIcon();
            // Runs last, once the colours and tweens it switches between are cached.
            SquareWayStateSetting();
        }

        //チャレンジボードのアイテム生成用
        public UITreeSquareParts(uint id, int label, GameObject go, int type)
        {
            // Skips the owner, connector and state logic, so only the icon and text are shown and
            // the button is switched off.
            _squareId = id;
            _squareLabel = label;
            _go = go;
            _squareType = type;
            
            CacheSetup();
            SettingIconSprite();
            SettingText();
            if (_uiBtn) _uiBtn.enabled = false;
            if (_lockTransform) _lockTransform.gameObject.SetActive(false);
            if (_clearTransform) _clearTransform.gameObject.SetActive(false);
        }

        public int GetSquareLabel
        {
            get
            {
                return _squareLabel;
            }
        }

        //状態取得用
        public int GetState
        {
            get
            {
                return _squareState;
            }
        }

        //マスのID取得
        public int GetSquareType
        {
            get
            {
                return _squareType;
            }
        }

        //ID計算
        public static int ABId(int type) 
        {
            // MAIN and HERO share one asset id and NORMAL has another; any other type falls back
            // to the first.
            int abId = 111;

            switch (type)
            {
                case (int)eTreeSquareType.MAIN:
                case (int)eTreeSquareType.HERO:
                    abId = 111;
                    break;
                case (int)eTreeSquareType.NORMAL:
                    abId = 112;
                    break;
            }
            return abId;
        }

        void CacheSetup()
        {      
            // Types 1 and 2 use the large square layout with guide text, lock, clear and text
            // base. Type 3 uses the small layout with a number label and only a clear marker.
            // Other types cache nothing.
            if (_squareType == 1 || _squareType == 2)
            {
                Transform sq = TBmonoBehaviour.SearchTrnasform(_go.transform, "squares_L");
                if (sq != null)
                {
                    _uiBtn = sq.GetComponent<UIButton>();
                    _spSquare = sq.GetComponent<UISprite>();
                    _uws = sq.GetComponents<UITweener>();
                }
                _lbSquare = TBmonoBehaviour.SearchTrnasform<UILabel>(_go.transform, "txt_guide");
                _lockTransform = TBmonoBehaviour.SearchTrnasform(_go.transform, "lock");
                _clearTransform = TBmonoBehaviour.SearchTrnasform(_go.transform, "clear");
                _txt_base = TBmonoBehaviour.SearchTrnasform(_go.transform, "base_guide");
            }
            else if(_squareType == 3)
            {
                Transform sq = TBmonoBehaviour.SearchTrnasform(_go.transform, "squares_S");
                if(sq != null)
                {
                    _uiBtn = sq.GetComponent<UIButton>();
                    _spSquare = sq.GetComponent<UISprite>();
                    _uws = sq.GetComponents<UITweener>();
                }
                _lbSquare = TBmonoBehaviour.SearchTrnasform<UILabel>(_go.transform, "txt_num");

                _clearTransform = TBmonoBehaviour.SearchTrnasform(_go.transform, "clear");
            }
        }

        //状態更新
        public void Update(int squareState)
        {
            // Refreshes the markers and the button and tween look; the icon and text are not
            // recomputed.
            _squareState = squareState;
            SettingPlusIcon();
            SquareWayStateSetting();
        }

        void SettingIconSprite()
        {
            string iconSprite = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_iconSprite(_squareLabel);
            _spSquare.spriteName = iconSprite;
        }
        void SettingText()
        {
            _lbSquare.text = string.Empty;

            //解放条件
            int releaseCond = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_releaseCondition(_squareLabel);          
            //先頭
            if(_squareType == (int)eTreeSquareType.MAIN)
            {
                _lbSquare.text = string.Empty;
            }
            //様子見と切り札
            else if (releaseCond == (int)eReleaseCondition.AS || releaseCond == (int)eReleaseCondition.TK)
            {
                // Squares with the AS or TK release condition show a count from the table instead
                // of a reward amount.
                int haveNum = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_specialCondNum(_squareLabel);
                string strNum = OutGameMessage.getMsgData(109, haveNum);
                _lbSquare.text = strNum;
            }
            else
            {
                //マスに表示する情報
                int itemCategory = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemCategory(_squareLabel);
                //ノミ、チャレンジ箱
                if (
                    itemCategory != ItemCategoryType.NOMI && 
                    itemCategory != ItemCategoryType.KEY_CHALLENGE
                )
                {
                    // Other squares show the reward amount, except rewards in the NOMI and
                    // KEY_CHALLENGE categories, which stay blank.
                    uint reward = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemNum(_squareLabel);
                    string strNum = OutGameMessage.getMsgData(110, reward);
                    _lbSquare.text = strNum;
                }
            }

            // The hide flag overrides any text set above.
            byte flg = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_numHideFlag(_squareLabel);
            if (flg == (byte)eInvisible.INVISIBLE)
            {
                _lbSquare.text = string.Empty;
            }

            // An empty label also hides its background; nothing in this class turns the background
            // back on.
            if(_txt_base != null && _lbSquare.text == string.Empty)
            {
                _txt_base.gameObject.SetActive(false);
            }
        }

        void SetCanStateAnime(bool enable)
        {
            if (_uws == null) return;
            for (int i = 0; i < _uws.Length; i++)
            {
                if (enable)
                {
                    _uws[i].enabled = true;
                }
                else
                {
                    // Progress is set back to 0 before disabling, so a later enable starts the
                    // tween from the beginning.
                    _uws[i].tweenFactor = 0;
                    _uws[i].enabled = false;
                }
            }
        }

        void SquareWayStateSetting()
        {
            const int SPEAKING = 2;
            // State 2 and the MAIN square count as released. The button is disabled but every
            // colour, including disabled, is set to normal, so it still looks normal. No tweens
            // run, and their connector tweens are not touched in this branch.
            if (GetState == SPEAKING || GetSquareType == (int)eTreeSquareType.MAIN)
            {//解放済み
                
                if(_uiBtn)
                {
                    _uiBtn.defaultColor = _btn_normal_col;
                    _uiBtn.disabledColor = _btn_normal_col;
                    _uiBtn.hover = _btn_normal_col;
                    _uiBtn.isEnabled = false;
                }
                
                SetCanStateAnime(false);
            }
            else
            {
                if (_uiBtn)
                {
                    _uiBtn.defaultColor = _btn_normal_col;
                    _uiBtn.hover = _btn_normal_col;
                    _uiBtn.disabledColor = _btn_disable_col;
                    // Not released: the button stays clickable here even when the code below makes
                    // it look disabled.
                    _uiBtn.isEnabled = true;
                }

                //入手出来ているか？
                bool able = false;

                const int GET_ABLE = 1;
                const int ABLE = 2;
                // A square can be taken only when its state is neither 1 nor 2 and its connector
                // exists with a parent that is released or MAIN. Example: state 0 with a parent in
                // state 2 gives able = true, while state 1 always gives false.
                if (_squareState != GET_ABLE && _squareState != ABLE)
                {
                    if (_parentWay._parentId != 0 && _parentWay._obj != null)
                    {
                        UITreeSquareParts parentSq = _ownerPnl.GetSquareParts(_parentWay._parentId);
                        if (parentSq != null)
                        {//入手出来ているかフラグ
                            if (parentSq.GetState == SPEAKING || parentSq.GetSquareType == (int)eTreeSquareType.MAIN)
                            {
                                able = true;
                            }
                        }
                    }
                }

                //入手不可
                if (able == false)
                {
                    if (_uiBtn)
                    {
                        _uiBtn.defaultColor = _btn_disable_col;
                        _uiBtn.hover = _btn_disable_col;
                    }

                    SetCanStateAnime(false);
                }
                else
                {
                    SetCanStateAnime(true);
                }
                // Plays the connector's lit tween group when the square can be taken and its grey
                // group otherwise.
                EnableParentWayEnable(able, !able, false);
            }
        }

        //至の各状態の描画セット
        void SettingPlusIcon()
        {
            bool lockv = false;
            bool clearv = false;

            const int GET_ABLE = 1;
            const int SPEAKING = 2;
            // The MAIN square never shows a lock or a clear marker.
            if (_squareState == GET_ABLE && GetSquareType != (int)eTreeSquareType.MAIN)
            {
                lockv = true;
            }
            else if (_squareState == SPEAKING && GetSquareType != (int)eTreeSquareType.MAIN)
            {
                clearv = true;
            }

            // Either marker may be missing (small squares have no lock), which is why each one is
            // checked.
            if (_lockTransform) _lockTransform.gameObject.SetActive(lockv);
            if (_clearTransform) _clearTransform.gameObject.SetActive(clearv);
        }

        void buttonClickCallback()
        {
            if (_btncallback != null)
            {
                // Forwards the square id and its table label; without a registered callback, a
                // click does nothing.
                _btncallback(_squareId, _squareLabel);
            }
        }

        /// <summary>
        /// ボタンが押された時に呼ばれるコールバック追加
        /// </summary>
        /// <param name="call"></param>
        public void SetButtonCallback(UnityEngine.Events.UnityAction<uint, int> call)
        {
            // Replaces any earlier callback; passing null switches click handling off.
            _btncallback = call;
        }

        public void SetButtonEnable(bool val)
        {
            if (_uiBtn)
            {
                _uiBtn.isEnabled = val;
            }
        }

        /// <summary>
        /// 前提条件の品物or道着色更新
        /// </summary>
        /// <param name="enableWay"></param>
        /// <param name="disableWay"></param>
        /// <param name="disableProduct"></param>
        void EnableParentWayEnable(bool enableWay = false, bool disableWay = false, bool disableProduct = false)
        {
            // The flags are checked in the order enableWay, disableWay, disableProduct, and the
            // first true one picks the tween group; with none set, nothing plays.
            if (!enableWay && !disableWay && !disableProduct) return;

            //点灯したかどうか
            int topdelta = 0;
            if (enableWay)
            {//点灯
                topdelta = 12;
            }
            else if (disableWay)
            {//灰色に
                topdelta = 10;
            }
            else if (disableProduct)
            {
                topdelta = 11;
            }
            // Squares without a connector ignore the request.
            if (_parentWay._parentId != 0 && _parentWay._obj != null)
            {//親がある
                _parentWay.WayTweenAnim(topdelta);
            }
        }
    }
}
