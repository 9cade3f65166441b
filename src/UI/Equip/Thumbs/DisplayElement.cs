/*
 * Owns the ThumbObj for one thumbnail GameObject. Create replaces any earlier one and registers it
 * with the scroll view for drag scrolling. The other methods forward clearing and listener changes
 * to it and do nothing when no ThumbObj exists.
 */
using UnityEngine;

namespace UI.Equip.Thumbs
{
    /// <summary>
    /// 表示エレメント
    /// </summary>
    public class DisplayElement
    {
        private ThumbObj _obj = null;

        public ThumbObj Obj
        {
            get
            {
                return _obj;
            }
        }

        /// <summary>
        /// GameObjectからセットする
        /// </summary>
        /// <param name="go"></param>
        /// <param name="scroll"></param>
        public void Create( GameObject go , UIScrollView scroll )
        {
            // Destroying first means a second Create releases the old ThumbObj instead of leaving
            // it behind.
            Destory();

            _obj = new ThumbObj();
            _obj.Create( go );

            //Dragscroll登録
            _obj.EnableDragScroll( scroll );
        }

        /// <summary>
        /// 削除
        /// </summary>
        public void Destory()
        {
            if ( _obj != null )
            {
                _obj.Destroy();
            }
            // The reference is cleared even when it was already null, so Destory can be called any
            // number of times.
            _obj = null;
        }
        /// <summary>
        /// 空表示に
        /// </summary>
        public void OnNoneElement()
        {
            //要素を空に
            if ( _obj != null )
            {
                // Clears what the thumbnail shows but keeps the ThumbObj and its listeners.
                _obj.None();
            }
        }

        /// <summary>
        /// リスナー登録
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="press_callback"></param>
        /// <param name="release_callback"></param>
        public void AddCallback( EventDelegate.Callback callback , EventDelegate.Callback press_callback , EventDelegate.Callback release_callback )
        {
            // Called before Create or after Destory, this registers nothing.
            if ( _obj != null )
            {
                _obj.AddTapCallback( callback );
                _obj.AddPressReleaseCallback( press_callback , release_callback );
            }
        }

        /// <summary>
        /// リスナー削除
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="press_callback"></param>
        /// <param name="release_callback"></param>
        public void RemoveCallback( EventDelegate.Callback callback , EventDelegate.Callback press_callback , EventDelegate.Callback release_callback )
        {
            if ( _obj != null )
            {
                _obj.RemoveTapCallback( callback );
                _obj.RemovePressReleaseCallback( press_callback , release_callback );
            }
        }
    }
}
