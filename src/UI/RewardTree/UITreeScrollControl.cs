/*
 * Scrolls the children of a root transform vertically inside an NGUI panel's clip area using
 * single-touch input. It keeps them between the limits of two marker transforms and lets a fast
 * release coast to a stop. The owner calls initializeLimit once and then OnUpdate every frame.
 * OnUpdate lazily works out the clip limits and marker bounds, advances any leftover momentum,
 * then feeds the touch phases into UpdateDragPos. Every step, whether dragged or coasting, goes
 * through Localmove, which has CheckLimitVal clamp it, shifts each child of the root and refreshes
 * the optional scroll bar.
 */
using UnityEngine;

namespace UI.RewardTree
{
    /// <summary>
    /// 投壷スクロール設定コントローラー.
    /// </summary>
    public class UITreeScrollControl
    {
        /// <summary>
        /// Only the direct children of this transform are moved; the root itself stays where it is.
        /// </summary>
        Transform _scrollRoot;
        UIPanel _panel;
        Camera _uicamera;
        UIScrollBar _scrollbar;
        /// <summary>
        /// Stays false until initializeLimit runs, and OnUpdate does nothing before then.
        /// </summary>
        bool _initialized;
        
        /// <summary>
        /// Added to the lower clamp in ItemTargetPos; at 0 only the extra 1-unit overshoot remains.
        /// </summary>
        const float BOTTOM_LIMIT_VAL = 0f;   //下段のリミッター表示を制限します

        //ドラッグ
        Transform   _startTrans;    //!< 下限位置
        /// <summary>
        /// _startTrans marks the lowest item and _topTrans the highest; their positions plus the
        /// cached bounds give _itemBottom and _itemTop.
        /// </summary>
        Transform   _topTrans;      //!< 上限位置
        /// <summary>
        /// These are the clip rectangle corners in panel space. Both being zero means they are not
        /// computed yet, and OnUpdate uses that as its trigger to compute them.
        /// </summary>
        Vector2     _minArea;       //!< 下限あたり判定領域
        Vector2     _maxArea;       //!< 上限あたり判定領域
        /// <summary>
        /// Measured once, together with the clip limits, so later size changes of the marker
        /// widgets are not picked up.
        /// </summary>
        Bounds      _topBounds;     ///!< 枠の大きさ
        Bounds      _bottomBounds;  //!< 枠の大きさ
        TBMouseOrTouch _current;      //!< フリック用

        /// <summary>
        /// Release speed in screen pixels per second, from the press point to the release point; a
        /// slower release drops the momentum.
        /// </summary>
        const float FLICK_VELOCITY = 1000; //!< フリック速度下限
        const float FLICK_DAMPEN = 9.0f; //!< フリック減衰力
        const float MOMENT_DAMPEN = 9.0f; //!< モーメント移動減衰力

        /// <summary>
        /// The per-frame step that MomentumMove keeps applying after a flick; CheckLimitVal fills
        /// it during drags.
        /// </summary>
        Vector3     _mMomentum = Vector3.zero;    //!< モーメント移動要求量

        /// <summary>
        /// The current lower edge of the lowest item and upper edge of the highest item, refreshed
        /// by UpdateItemLimitPos before each clamp and each scroll bar update.
        /// </summary>
        float _itemBottom;
        float _itemTop;
        /// <summary>
        /// Set on the first scroll bar update; the view fields below are only valid after that.
        /// </summary>
        bool  _ScrollBarInitialized;
        float _halfviewSize;
        float _viewSize;
        float _viewMin;
        float _viewMax;

        public UITreeScrollControl(Transform root, UIPanel panel, UIScrollBar bar)
        {
            _scrollRoot = root;
            _panel = panel;
            _scrollbar = bar;
            // Looked up by name once; this camera turns touch positions into world space for the
            // panel hit test in OnUpdate.
            GameObject uicameraGo = GameObject.Find("UICamera");
            _uicamera = uicameraGo.GetComponent<Camera>();

            _current = new TBMouseOrTouch();
            _initialized = false;

            //初期値
            _minArea = Vector2.zero;   
            _maxArea = Vector2.zero;   
        }

        /// <summary>
        /// Calling this again swaps the markers and clears touch and momentum state. The bounds
        /// stay from the first markers, because OnUpdate only recomputes them while both areas are
        /// still zero.
        /// </summary>
        public void initializeLimit(Transform startTrs, Transform topTrs)
        {
            _initialized = true;
            _startTrans = startTrs;
            _topTrans = topTrs;

            ResetInput();
        }

        /// <summary>
        /// 入力情報を初期化
        /// </summary>
        void ResetInput()
        {
            _current.touchBegan = false;
            _current.pressStarted = false;
            _current.dragStarted = false;
            _current.touchEnd = false;
            _current.lastPos = Vector2.zero;
            _current.delta = Vector2.zero;
            _current.startPos = Vector2.zero;
            _current.clickTime = 0f;
            _mMomentum = Vector3.zero;
        }

        /// <summary>
        /// アップデート
        /// </summary>
        public void OnUpdate()
        {
            // Scrolling stays off until initializeLimit has run with both markers present.
            if (!_initialized || _startTrans == null || _topTrans == null) return;
                
            //限界値の初期化
            if (Vector2.zero == _minArea && Vector2.zero == _maxArea)
            {
                // This runs while both areas are zero. Example: a clip region of (0, 0, 600, 800)
                // gives _minArea (-300, -400) and _maxArea (300, 400).
                float halfWitdh  = _panel.finalClipRegion.z * 0.5f;
                float halfHeight = _panel.finalClipRegion.w * 0.5f;

                _minArea.Set(_panel.finalClipRegion.x - halfWitdh,
                             _panel.finalClipRegion.y - halfHeight);

                _maxArea.Set(_panel.finalClipRegion.x + halfWitdh,
                             _panel.finalClipRegion.y + halfHeight);

                _bottomBounds = NGUIMath.CalculateRelativeWidgetBounds(_startTrans);
                _topBounds = NGUIMath.CalculateRelativeWidgetBounds(_topTrans);
            }
            //モーメント更新
            MomentumMove();

            //タッチ数により処理振り分け
            if (brivovio.TBinput.GetTouchPhase(0) == brivovio.TBinput.TouchPhase.Began)
            {
                //入力座標取得
                Vector2 mpos = Vector2.zero;
                if (brivovio.TBsingleton<brivovio.TBinput>.Instance.GetTouch(0, ref mpos))
                {
                    //押された座標
                    _current.pos = mpos;

                    //リストの領域内か？
                    Vector2 pos = _current.pos;
                    // A press counts only if it is strictly inside the panel's bottom-left and
                    // top-right world corners. A press outside leaves touchBegan false, so the
                    // Moved and Ended phases that follow are ignored.
                    Vector3 pointBegan = _uicamera.ScreenToWorldPoint(new Vector3( pos.x, pos.y, 0f));
                    if( _panel.worldCorners[ 0 ].x < pointBegan.x &&
                        pointBegan.x < _panel.worldCorners[ 2 ].x &&
                        _panel.worldCorners[ 0 ].y < pointBegan.y &&
                        pointBegan.y < _panel.worldCorners[ 2 ].y )
                    {                        
                        _current.touchBegan = true;
                        _current.pressStarted = true;
                        _current.dragStarted = false;
                        _current.touchEnd = false;
                        _current.lastPos = _current.startPos = _current.pos;
                        _current.delta = Vector2.zero;
                        // Uses real time, so the flick speed measured at release does not depend
                        // on time scale.
                        _current.clickTime = Time.realtimeSinceStartup;

                        _mMomentum = Vector3.zero;
                    }                    
                }
            }
            else if (_current.touchBegan && (brivovio.TBinput.GetTouchPhase(0) == brivovio.TBinput.TouchPhase.Moved))
            {
                //タッチは動いた
                _current.dragStarted = _current.pressStarted;
                // Because pressStarted is cleared here, dragStarted is true only on the first
                // Moved frame after a press.
                _current.pressStarted = false;
                //ドラッグ移動の更新
                UpdateDragPos();
            }
            else if (_current.touchBegan)
            {
                // A release applies the final drag step first and then decides whether to coast.
                if (brivovio.TBinput.GetTouchPhase(0) == brivovio.TBinput.TouchPhase.Ended ||
                    brivovio.TBinput.GetTouchPhase(0) == brivovio.TBinput.TouchPhase.Canceled)
                {
                    //離された

                    UpdateDragPos();

                    _current.touchBegan = false;
                    _current.pressStarted = false;
                    _current.dragStarted = false;
                    _current.touchEnd = true;

                    //開始座標と現在の座標から速度を計算する。
                    float distance = Vector3.Distance(_current.pos, _current.startPos);
                    float elapsed = Time.realtimeSinceStartup - _current.clickTime;
                    // Example: 300 pixels in 0.2 s gives 1500, which keeps touchEnd set so the
                    // momentum runs. 300 pixels in 0.5 s gives 600, which cancels it. Zero elapsed
                    // time counts as no speed.
                    float velocity = elapsed > 0f ? distance / elapsed : 0f;
                    if ( velocity < FLICK_VELOCITY )
                    {
                        _current.touchEnd = false;
                        _mMomentum = Vector3.zero;
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ移動の更新
        /// </summary>
        void UpdateDragPos()
        {
            // delta is the previous position minus the current one. A finger moving up 20 pixels
            // gives delta.y = -20, which Localmove turns into +20, so the content follows the
            // finger.
            _current.lastPos = _current.pos;
            brivovio.TBinput.GetMovePosition(0, ref _current.pos);
            _current.delta = _current.lastPos - _current.pos;

            Localmove(_current.delta.y, false);
        }

        /// <summary>
        /// ローカル移動
        /// </summary>
        /// <param name="deltaY">移動量</param>
        /// <param name="momentmove">モーメント移動か</param>
        void Localmove(float deltaY, bool momentmove)
        {
            const float MOVE_DELTA = 0.0001f;
            // Tiny steps are dropped, so a still finger triggers no limit check and no scroll bar
            // refresh.
            if( Mathf.Abs ( deltaY ) < MOVE_DELTA ) return;

            Vector3 srcVec = new Vector3( 0f, -deltaY, 0f );
            // When the clamp blocks the step, nothing moves and the scroll bar is left unchanged.
            if ( CheckLimitVal( ref srcVec, momentmove ) )
            {
                for (int idx = 0; idx < _scrollRoot.childCount; ++idx)
                {
                    Transform child = _scrollRoot.GetChild(idx);

                    child.localPosition += srcVec;
                }

                UpdateScrollBar();
            }
        }

        /// <summary>
        /// 移動制限を確認して返す。
        /// </summary>
        /// <param name="o_vector3">移動量を受け取るbackvector</param>
        /// <returns></returns>
        bool CheckLimitVal( ref Vector3 o_vector3 , bool momentmove = false)
        {
            // The edges are refreshed first, so the clamp uses where the items are now rather than
            // where they were at the last move.
            UpdateItemLimitPos();

            // If the items are already at the edge in the step's direction, the step is zeroed and
            // false tells Localmove not to move anything.
            if ( CheckLimitBoundsRangeIn( o_vector3.y ) )
            {
                o_vector3 = Vector3.zero;
                return false;
            }

            Vector3 rtnVec = Vector3.zero;
            //after 補正
            if( 0.0f < o_vector3.y )
            {
                // Upward steps are clamped against the lowest item and downward steps against the
                // highest item.
                rtnVec.Set(o_vector3.x, ItemTargetPos(_startTrans, _bottomBounds, o_vector3.y), o_vector3.z);                
            }
            else
            {                
                rtnVec.Set(o_vector3.x, ItemTargetPos(_topTrans, _topBounds, o_vector3.y), o_vector3.z);
            }

            //prev戻り
            if( !momentmove )
            {
                //下にスクロールしきった or 上からスクロールしきった
                if((rtnVec.y > _mMomentum.y && o_vector3.y > 0f) ||
                   (rtnVec.y < _mMomentum.y && o_vector3.y < 0f))
                {
                    // During a drag, the momentum keeps the largest step seen in the current
                    // direction, and a step the other way replaces it at once. Coasting steps pass
                    // momentmove, so they never feed back into the momentum.
                    _mMomentum = rtnVec;
                }
            }

            o_vector3 = rtnVec;
            return true;
        }

        /// <summary>
        /// 対象の座標を所定の位置に補正する
        /// </summary>
        /// <param name="targetT"></param>
        /// <param name="bounds"></param>
        /// <param name="VecY"></param>
        /// <returns></returns>
        float ItemTargetPos(Transform targetT, Bounds bounds, float VecY)
        {
            // Only _itemBottom and _itemTop decide the result. Downward example: with _maxArea.y
            // 400, _itemTop 430 and a step of -50, the top would reach 380, which is below the
            // edge, so -31 is returned and the top stops at 399.
            if (0 < VecY)
            {
                // Upward example: with _minArea.y -400, _itemBottom -420 and a step of 50, the
                // bottom would reach -370, so 21 is returned and the bottom lands at -399. The
                // extra 1 puts the edge inside the clip limit, so CheckLimitBoundsRangeIn blocks
                // the next step in the same direction.
                if (_itemBottom + VecY > _minArea.y)
                {
                    //リミットを超えないように移動量を調整して返す
                    return _minArea.y - _itemBottom + BOTTOM_LIMIT_VAL + 1.0f/*大きめに返して収める*/;
                }
            }
            else if ((_itemTop + VecY) < _maxArea.y)
            {
                //リミットを超えないように移動量を調整して返す
                return -((_itemTop - _maxArea.y)) - 1.0f/*大きめに返して収める*/;
            }
            // Steps that keep the far edge beyond the clip limit pass through unchanged.
            return VecY;
        }

        /// <summary>
        /// 座値がLimit内に収まっているか
        /// </summary>
        /// <param name="deltaY">移動量</param>
        /// <returns>true = リミット内 : false = リミットアウト</returns>
        bool CheckLimitBoundsRangeIn(float deltaY)
        {
            // True means the step must be blocked. Going up is blocked once the lowest item's
            // bottom is at or above the clip bottom; going down is blocked once the highest item's
            // top is at or below the clip top. A deltaY of zero is never blocked.
            if (_minArea.y <= _itemBottom && 0f < deltaY) return true;
            if (_maxArea.y >= _itemTop && 0f > deltaY) return true;
            return false;
        }

        /// <summary>
        /// 毎フレームで呼び出されるキャラクターリスト上部、下部のポジション値更新
        /// </summary>
        void UpdateItemLimitPos()
        {
            // The absolute value of the bounds centre is added whatever its sign. Example: a
            // marker at y -500 with extents.y 40 and centre.y -10 gives -500 - 40 + 10 = -530.
            float abs = Mathf.Abs(_bottomBounds.center.y);
            _itemBottom = _startTrans.localPosition.y - _bottomBounds.extents.y + abs;

            abs = Mathf.Abs(_topBounds.center.y);
            _itemTop = _topTrans.localPosition.y + _topBounds.extents.y + abs;            
        }

        /// <summary>
        /// モーメント移動
        /// </summary>
        void MomentumMove()
        {
            float deltaTime = RealTime.deltaTime;
            // Coasting only happens after a release that was fast enough to keep touchEnd set; a
            // new press clears both touchEnd and the momentum.
            if (_current.touchEnd)
            {
                if (_mMomentum.magnitude > 0.0001f)
                {
                    float moveSpeed = -_mMomentum.y;
                    // Passing -y makes Localmove move by +y, the same direction the drag went.
                    // momentmove stops CheckLimitVal from overwriting the momentum, so the
                    // momentum keeps decaying even while a limit blocks the moves.
                    Localmove( moveSpeed, true );

                    // Above one unit, the step also loses 15% each frame before the spring
                    // damping; for example, a step of 40 becomes 34 and then shrinks further.
                    if (_mMomentum.magnitude > 1f)
                        _mMomentum *= (1f - 0.15f);
                        
                    NGUIMath.SpringDampen(ref _mMomentum, MOMENT_DAMPEN, deltaTime);
                }
                else
                {
                    // Once the momentum falls below the threshold, the coast ends and the input
                    // state is ready for the next release.
                    _mMomentum = Vector3.zero;
                    _current.touchEnd = false;
                }
            }
        }

        /// <summary>
        /// スクロールバーの更新
        /// </summary>
        void UpdateScrollBar()
        {
            if (_scrollbar != null)
            {
                if (!_ScrollBarInitialized)
                {
                    _ScrollBarInitialized = true;
                    Vector4 finalClipRegion = _panel.finalClipRegion;
                    // The height is forced to an even number and halved, so an 801-unit clip
                    // centred on 0 gives an 800-unit view from -400 to 400. This is computed only
                    // once, so later clip changes are not seen.
                    int viewHeight = Mathf.RoundToInt(finalClipRegion.w);
                    if ((viewHeight & 1) != 0) viewHeight--;
                    _halfviewSize = viewHeight * 0.5f;
                    _halfviewSize = Mathf.Round(_halfviewSize);
                    _viewSize = _halfviewSize * 2.0f;
                    _viewMin = finalClipRegion.y - _halfviewSize;
                    _viewMax = finalClipRegion.y + _halfviewSize;
                }

                UpdateItemLimitPos();

                // How far the content reaches below the bottom of the view and above the top of
                // the view.
                float min = _viewMin - _itemBottom;
                float max = _itemTop - _viewMax;
                UpdateBar(min, max, _itemTop - _itemBottom, _viewSize);
            }
        }

        /// <summary>
        /// バーの更新処理
        /// </summary>
        /// <param name="contentMin"></param>
        /// <param name="contentMax"></param>
        /// <param name="contentSize"></param>
        /// <param name="viewSize"></param>
        void UpdateBar(float contentMin, float contentMax, float contentSize, float viewSize)
        {
            float val = 0f;
            // Example: content of 1600 in an 800 view, with _itemBottom -1200 and _itemTop 400,
            // gives min 800 → 0.5 and max 0 → 0. That makes the value 0 and the bar size 0.5, and
            // the mirror position gives a value of 1. Content no taller than the view fills the
            // whole bar.
            if (viewSize < contentSize)
            {
                contentMin = Mathf.Clamp01(contentMin / contentSize);
                contentMax = Mathf.Clamp01(contentMax / contentSize);
                val = contentMin + contentMax;
                float value = val > .001f ? 1f - contentMin / val : 0f;
                _scrollbar.value = value;
                _scrollbar.barSize = viewSize / contentSize;
            }
            else
            {
                _scrollbar.value = 1f;
                _scrollbar.barSize = 1f;
            }
        }

        /// <summary>
        /// タッチの入力情報
        /// </summary>
        public class TBMouseOrTouch
        {
            public Vector2 pos;		    //!< 現在座標
            public Vector2 lastPos;	    //!< 1フレーム前の座標
            public Vector2 delta;		//!< デルタ
            public Vector2 startPos;	//!< タッチ開始位置
            public float clickTime;	    //!< クリック時刻

            /// <summary>
            /// Starts as true, but initializeLimit clears it through ResetInput before OnUpdate
            /// ever reads it.
            /// </summary>
            public bool touchBegan = true;	//!< タッチした
            public bool pressStarted;	    //!< プッシュした
            public bool dragStarted;	    //!< ドラッグ開始した
            public bool touchEnd;		    //!< リリースした
        }
    }
}
