/*
 * Shows a card's still illustration and closes on a tap on the panel's collider. Create finds the
 * still sprite and the collider under the panel, binding a CardImageAssigner of the Still type and
 * a click listener. InitData looks up the card and starts the image load. Show toggles the
 * half-black backdrop below the panel depth, and Destroy unsubscribes the listener and releases
 * the image.
 */
using UnityEngine;
using brivovio;

namespace UI{
    /// <summary>
    /// 装備：カード：スチル表示画面
    /// </summary>
    public class EquipCardStillWindow : PanelBase, UI.Equip.IFinalReset
    {
        // 戻るボタンが押されたさいのコールバック
        VoidDelegeteCallback _col_tap_callback;
        // スチル
        UI.Equip.CardImageAssigner _still_card;
        // depth
        int _depth;
        // コライダー
        UIEventListener _col_liner;

        // 表示しているかどうか
        bool _is_show;

        /// <summary>
        /// 生成
        /// </summary>
        public override void Create(GameObject go)
        {
            // Tears down any earlier set-up, including the click subscription, before the panel is
            // rebuilt.
            Destroy();

            base.Create(go);

            // depth
            if(_panel != null)
            {
                var panel = _panel.GetComponent<UIPanel>();
                if(panel != null)
                {
                    // Stored for the backdrop depth that Show uses.
                    _depth = panel.depth;
                }
            }

            // 表記設定
            OutGameMessage.setMsgData(_panel, "GameObject/txt_close", 4053);	// タップで戻る

            // カード詳細
            UISprite still_sp = TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "GameObject/still");
            if(still_sp != null)
            {
                // Clears the sprite name so no leftover image shows before the still loads.
                still_sp.spriteName = string.Empty;
            }

            // カード詳細
            _still_card = new UI.Equip.CardImageAssigner();
            _still_card.Create(still_sp, UI.Equip.CardImageAssigner.Type.Still);

            // コライダー
            BoxCollider col = TBmonoBehaviour.SearchAssignPass<BoxCollider>( _panel.transform, "GameObject" );
            // The collider sits on the GameObject node, and taps on it reach OnColTap through a
            // UIEventListener.
            if(col != null)
            {
                _col_liner = UIEventListener.Get(col.gameObject);
                _col_liner.onClick += OnColTap;
            }

            _is_show = false;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            Reset();

            // その他
            _col_tap_callback = null;
            // カード詳細
            if (_still_card != null)
            {
                _still_card.Destroy();
            }
            _still_card = null;
            // コライダー
            if (_col_liner != null)
            {
                // Unsubscribes so the listener no longer calls into this window after it is
                // destroyed.
                _col_liner.onClick -= OnColTap;
                _col_liner = null;
            }

            _is_show = false;

            base.Destroy();
        }

        /// <summary>
        /// リセット
        /// </summary>
        public void Reset()
        {
            if (_still_card != null)
            {
                _still_card.Reset();
            }
        }

        /// <summary> [UI.Equip.IFinalReset] </summary>
        public void FinalReset()
        {
            Reset();
        }


        /// <summary>
        /// 初期化データ
        /// </summary>
        public bool InitData(long card_data_id, UI.Equip.LoadingHandleCancelManage cancel_ref)
        {
            Reset();

            UserInfoManger.CARD_DATA card_data = TBsingleton<UserInfoManger>.Instance.GetCardDataByDataid(card_data_id);
            // Unlike the growth window, this check does not reject a card record whose data id is
            // 0.
            if(card_data == null)
            {
                return false;
            }

            // スチル
            _still_card.Set(card_data.lid, cancel_ref);

            return true;
        }

        /// <summary>
        /// 表示
        /// </summary>
        public override void Show(bool hide = false, int option = 0)
        {
            // Runs only when the requested state differs from the current one.
            if(_is_show == hide)
            {
                if(!hide)
                {
                    TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_depth-1);
                }
                else
                {
                    TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
                }

                base.Show(hide, option);
                _is_show = !hide;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void Update()
        {
            // 前処理
            base.Update();
        }

        /// <summary>
        /// 戻るボタンのコールバックを設定.
        /// </summary>
        public void SetTapCallback(VoidDelegeteCallback callback)
        {
            _col_tap_callback = callback;
        }

        /// <summary>
        /// 戻るボタンが押された
        /// </summary>
        void OnColTap(GameObject go)
        {
            // With a null callback, the tap does nothing.
            if(_col_tap_callback != null)
            {
                _col_tap_callback();
            }
        }

    }
}
