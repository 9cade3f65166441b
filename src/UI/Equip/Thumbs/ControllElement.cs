/*
 * Drives one reusable thumbnail slot in a scrolling list. Create binds the slot to a GameObject
 * through a new DisplayElement and routes its tap, press and release events here. A tap is
 * forwarded at once with the slot id. A press becomes a long-press callback only if Update, which
 * must be called every frame, sees it held for 0.2 seconds without the scroll view moving more
 * than 10 units.
 */
using UnityEngine;

namespace UI.Equip.Thumbs
{
    /// <summary>
    /// 一つ一つのサムネエレメントの制御を受け持ちます
    /// </summary>
    public class ControllElement
    {
        //コールバック定義
        public delegate void ActionCallback( int id , ControllElement self );

        //IDを提供
        private int _id = -1;

        public int id
        {
            get
            {
                return _id;
            }
        }

        private GameObject _go;
        private DisplayElement _element_obj;
        private ActionCallback _tap_callback;
        private ActionCallback _longpress_callback;

        public DisplayElement ElementObj
        {
            get
            {
                return _element_obj;
            }
        }

        /// <summary>
        /// Seconds left before a press counts as long; 0 means no press is being tracked.
        /// </summary>
        private float _longpress_limit_sec;
        /// <summary>
        /// How far, in the scroll view's local units, the list may move during a press before the
        /// long press is cancelled.
        /// </summary>
        private const float LONG_SCROLL_LIMIT = 10.0f;
        private UIScrollView _scroll;
        private Vector3 _press_lpos = Vector3.zero;

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="go"></param>
        /// <param name="callback"></param>
        /// <param name="long_press_callback"></param>
        /// <param name="scroll"></param>
        public void Create( GameObject go , ActionCallback callback , ActionCallback long_press_callback , UIScrollView scroll )
        {
            //作り直し
            Destroy();

            //自身を保存
            _go = go;
            _scroll = scroll;

            //コールバックの保存
            _tap_callback = callback;
            _longpress_callback = long_press_callback;

            //Element
            _element_obj = new DisplayElement();
            // The element is built before the callbacks are added, because AddCallback does
            // nothing without a ThumbObj.
            _element_obj.Create( go , scroll );
            _element_obj.AddCallback( OnTap , OnPress , OnRelease );
        }


        /// <summary>
        /// Idの設定
        /// </summary>
        /// <param name="id"></param>
        public void SetId( int id )
        {
            _id = id;
        }

        /// <summary>
        /// 座標の設定
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetPos( float x , float y )
        {
            if ( _go != null )
            {
                _go.transform.localPosition = new Vector3( x , y , 0 );
            }
        }

        /// <summary>
        /// 何も表示しないエレメントに
        /// </summary>
        public void SetNone()
        {
            if ( _element_obj != null )
            {
                _element_obj.OnNoneElement();
            }
        }

        /// <summary>
        /// 消します
        /// </summary>
        public void Destroy()
        {
            _go = null;
            _scroll = null;
            _tap_callback = null;
            _longpress_callback = null;

            if ( _element_obj != null )
            {
                // Callbacks are removed before the element is destroyed, since RemoveCallback does
                // nothing once the ThumbObj is gone.
                _element_obj.RemoveCallback( OnTap , OnPress , OnRelease );
                _element_obj.Destory();
                _element_obj = null;
            }

            _id = -1;
        }

        //リスナー
        private void OnTap()
        {
            if ( _tap_callback != null )
            {
                _tap_callback( _id , this );
            }
        }

        private void OnPress()
        {
            _longpress_limit_sec = 0.2f;

            if ( _scroll != null )
            {
                // The scroll view's position at press time is the reference for the drag check in
                // Update.
                _press_lpos = _scroll.transform.localPosition;
            }
        }
        private void OnRelease()
        {
            _longpress_limit_sec = 0;
        }

        public void Update()
        {
            if ( _longpress_limit_sec > 0 )
            {
                _longpress_limit_sec -= Time.deltaTime;

                if ( _scroll != null )
                {
                    // A press during which the list moved more than 10 units counts as a drag: the
                    // timer is cleared and no long press fires.
                    if ( (_press_lpos - _scroll.transform.localPosition).magnitude > LONG_SCROLL_LIMIT )
                    {
                        _longpress_limit_sec = 0;
                        return;
                    }
                }

                // Fires once, on the first frame the timer goes below zero; with frames of 0.016
                // seconds that is the 13th Update after the press. Resetting to 0 stops it until
                // the next press.
                if ( _longpress_limit_sec < 0 )
                {
                    if ( _longpress_callback != null )
                    {
                        _longpress_callback( _id , this );
                    }
                    _longpress_limit_sec = 0;
                }
            }
        }
    }

}
