/*
 * Base window that finds an icon sprite, a title, text, before and after count labels, an arrow
 * label, a × label and two buttons under the panel's animation node, and routes the two button
 * taps to virtual hooks for subclasses to override. Show plays the dialog manager's half-black
 * overlay in or out together with the base show or hide, and _is_show keeps each state change from
 * running twice. Create and Destroy both release every reference, so one instance can be created
 * again.
 */
namespace UI.Equip
{
    public abstract class ItemBaseWindow : PanelBase
    {
        protected UILabel _exchange_txt_label;  // 交換名
        protected UILabel _num_after_label;     // 交換後数
        protected UILabel _num_before_label;    // 交換前数
        protected UILabel _title_label;         // タイトル
        protected UISprite _item_icon_sp;       // アイコン

        protected UIButton _yes_btn;            // 承認ボタン
        protected UIButton _no_btn;             // 拒否ボタン

        protected UILabel _yes_btn_name_label;  // 承認ボタンラベル
        protected UILabel _no_btn_name_label;   // 拒否ボタンラベル

        protected UILabel _arrow_label;         // 矢印ラベル
        protected UILabel _item_num_x_label;    // アイテム数を表示するための×を表示するラベル
        
        /// <summary>
        /// Read from the panel's UIPanel in Create and stays 0 if none is found; Show passes one
        /// less than this value to the overlay in-animation.
        /// </summary>
        private int _depth;
        /// <summary>
        /// True while shown; Show compares it with the hide argument to skip calls that would not
        /// change the state.
        /// </summary>
        private bool _is_show;


        /// <summary>
        /// 生成, パネルオブジェクトをセットする
        /// 使用されるとき : 必ずインスタンス生成後すぐ
        /// 注意点 : なし
        /// </summary>
        public override void Create(UnityEngine.GameObject go)
        {
            // Clears references from any earlier Create before the new panel's parts are looked
            // up.
            Destroy();
            base.Create(go);

            if (_panel != null)
            {
                var p = _panel.GetComponent<UIPanel>();
                if (p != null)
                    _depth = p.depth;
            }
            
            _item_icon_sp = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "animation/item_icn");
            _exchange_txt_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "animation/exchange_txt");
            _num_after_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "animation/num_after");
            _num_before_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "animation/num_before");
            _arrow_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "animation/arrow");
            _item_num_x_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "animation/x");
            _title_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "animation/Txt_index");

            _yes_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "animation/button_L");
            _no_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "animation/button_R");

            _yes_btn_name_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "animation/button_L/text");
            _no_btn_name_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "animation/button_R/text");

            if (_yes_btn != null)
            {
                // Button taps go to OnDecideBtnTap and OnCancelBtnTap, so a subclass only
                // overrides those hooks to react; a button that is not found gets no handler.
                EventDelegate.Add(_yes_btn.onClick, OnDecideBtnTap);
            }

            if (_no_btn != null)
            {
                EventDelegate.Add(_no_btn.onClick, OnCancelBtnTap);
            }

            _is_show = false;
        }

        /// <summary>
        /// 破棄
        /// 使用されるとき : 最後
        /// 注意点 : なし
        /// </summary>
        public override void Destroy()
        {
            _exchange_txt_label = null;
            _num_after_label = null;
            _num_before_label = null;
            _title_label = null;
            _item_icon_sp = null;

            _depth = 0;
            _is_show = false;

            _yes_btn = null;
            _no_btn = null;
            
            _yes_btn_name_label = null;
            _no_btn_name_label = null;

            _arrow_label = null;
            _item_num_x_label = null;

            base.Destroy();
        }


        public override void Show(bool hide = false, int option = 0)
        {
            // Runs only when the request changes state: hide=false while hidden, or hide=true
            // while shown. For example, calling Show() twice plays the overlay in-animation once.
            // The overlay call comes before base.Show, and the flag flips last.
            if (_is_show == hide)
            {
                if (!hide)
                    TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_depth - 1);
                else
                    TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
                base.Show(hide, option);
                _is_show = !hide;
            }
        }


        /// <summary>
        /// 挙動
        /// 使用されるとき : 常時
        /// 注意点 : なし
        /// </summary>
        public override void Update()
        {
            base.Update();
        }


        // 決定ボタンを押した時
        protected virtual void OnDecideBtnTap()
        {
        }

        // キャンセルボタンを押した時
        protected virtual void OnCancelBtnTap()
        {
        }
    }
}
