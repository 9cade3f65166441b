/*
 * Shows the user's owned cards as a sorted thumbnail grid that can switch into a sell mode. Create
 * finds the UI parts and builds the thumbnail loader, the list layout (which is given that loader)
 * and the atlas loader. InitByUserData must follow: it fills the converter list from
 * UserInfoManger's card data, sorts it and hands it to the layout, and the tap and long-press ids
 * the layout reports are used as indexes into that same list. _mode decides what a tap does: in
 * None it sends the card's dataId to a detail callback, and in Sell it toggles selection. After
 * each toggle, SetupSellStateByThumbData recomputes the price total, the decide button state and
 * the selection-limit locks. The sale itself is left to the SellCardsCallback owner, and
 * SellUpdateByData then drops cards that are no longer owned.
 */
using System;
using System.Collections.Generic;

namespace UI
{
    public class EquipHaveCardListWindow : PanelBase, UI.Equip.IFinalReset
    {
        public delegate void CardCallback(long card_data_id);
        public delegate void SellCardsCallback(long[] card_data_ids);
        /// <summary>
        /// None is normal browsing and Sell turns taps into selection toggles; Reset,
        /// InitByUserData and a back tap in sell mode all return to None.
        /// </summary>
        public enum Mode
        {
            None,
            Sell,
        }

        /// <summary>
        /// Set to Level and DESC by InitByUserData and changed only through SetSort.
        /// </summary>
        public UI.Equip.Sort.CategoryType SortCategory { get { return this._sort_category; } }
        public UI.Equip.Sort.OrderType SortOrder { get { return this._sort_order; } }

        /// <summary>
        /// Title sprite names that are swapped on entering and leaving sell mode.
        /// </summary>
        private const string INIT_TITLE_SP_NAME = "ui_equipCardlist_title";
        private const string SELL_TITLE_SP_NAME = "ui_equipTrade_title";
        private VoidDelegeteCallback _back_btn_callback;
        private VoidDelegeteCallback _sort_btn_callback;
        private CardCallback _card_detail_press_callback;
        private SellCardsCallback _sell_cards_callback;
        /// <summary>
        /// Panel depth read in Create; Show passes one less than it to the half-black overlay.
        /// </summary>
        private int _depth;

        private UI.Equip.Sort.CategoryType _sort_category;
        private UI.Equip.Sort.OrderType _sort_order;
        private UI.Equip.LoadingObj _thumb_load;
        private UI.Equip.ThumbListLayout _thumb_list_layout;
        private UI.Equip.AtlasLoader _loader;
        /// <summary>
        /// Thumbnail converters in display order. The id passed to OnTapThumb and OnLongPressThumb
        /// is used directly as an index into this list, and it is the list the layout receives in
        /// Init.
        /// </summary>
        private List<UI.Equip.Thumbs.BaseConvert> _thumb_con_display_list;
        private UILabel _have_num_label;
        private UILabel _have_num_full_label;
        private UILabel _sort_btn_cate_label;
        private UILabel _sort_btn_type_label;
        private UILabel _empty_text_label;
        /// <summary>
        /// True while shown; Show skips calls that would not change it.
        /// </summary>
        private bool _is_show;

        private UIButton _sell_start_btn;   // 売却開始ボタン
        private UIButton _sell_dec_btn;     // 売却確定ボタン
        /// <summary>
        /// OnSellStartBtnTap calls ListAnimeSet with false on _trade_ui_out and without it on
        /// _trade_ui_in; InitByUserData and OnBackBtnTap swap the two.
        /// </summary>
        private List<UITweener> _trade_ui_in;   // 売却モードに入った際に出るUIのアニメ
        private List<UITweener> _trade_ui_out;  // 売却モードに出た際に出るUIのアニメ
        private UILabel _trade_sum_num_label;   // 売却枚数ラベル

        private UISprite _title_sp;     // タイトルのスプライト
        private UILabel _title_text_label;  // タイトルのテキスト

        private Mode _mode;


        public Mode GetMode() { return this._mode; }


        //--------------------------------------------------------------
        // 生成/破棄/リセット : Create/Destroy/Reset
        //--------------------------------------------------------------
        /// <summary>
        /// 生成, パネルオブジェクトをセットする
        /// 使用されるとき : 必ずインスタンス生成後すぐ
        /// 注意点 : なし
        /// </summary>
        public override void Create(UnityEngine.GameObject go)
        {
            // Destroy runs first and calls Reset. On a first Create every field Reset touches is
            // still null, which is why Reset checks each one.
            Destroy();
            base.Create(go);

            if (_panel != null)
            {
                var p = _panel.GetComponent<UIPanel>();
                if (p != null)
                    _depth = p.depth;
            }

            OutGameMessage.setMsgData(_panel, "GameObject/inventry/title", 294);
            OutGameMessage.setMsgData(_panel, "GameObject/inventry/s", 685);

            #region UIパーツのロード
            // タイトルのテキスト
            _title_text_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/window/Description/text");
            // The title text is set from the same message id again whenever the window returns to
            // normal mode, in InitByUserData and OnBackBtnTap.
            if (_title_text_label != null)
                OutGameMessage.setLabelMessage(_title_text_label.gameObject, string.Empty, (ushort)4060);

            // 空と示すテキストラベル
            _empty_text_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/empty_txt");
            if (_empty_text_label != null)
                OutGameMessage.setLabelMessage(_empty_text_label.gameObject, string.Empty, (ushort)4460);

            // 所持数ラベル
            _have_num_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/inventry/num");
            // Placeholder counts until InitByUserData writes the owned count and the holder limit.
            if (_have_num_label != null)
                _have_num_label.text = "0";

            // 所持数枠ラベル
            _have_num_full_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/inventry/num_full");
            if (_have_num_full_label != null)
                _have_num_full_label.text = "0";

            // [ToUse] 売却開始ボタン
            _sell_start_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/com_btn_004");
            // The start button is shown and the decide button hidden because the window opens in
            // normal mode; InitByUserData and OnBackBtnTap restore the same pair.
            if (_sell_start_btn != null)
            {
                EventDelegate.Add(_sell_start_btn.onClick, OnSellStartBtnTap);
                _sell_start_btn.gameObject.SetActive(true);
            }

            // [ToUse] 売却開始ボタンラベル
            var sell_start_btn_name_lb = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/window/com_btn_004/Txt_btn");
            if (sell_start_btn_name_lb != null)
            {
                OutGameMessage.setLabelMessage(sell_start_btn_name_lb.gameObject, string.Empty, (ushort)176);
            }

            // [ToUse] 売却確定ボタン
            _sell_dec_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/com_btn_005");
            if (_sell_dec_btn != null)
            {
                EventDelegate.Add(_sell_dec_btn.onClick, OnSellDecideBtnTap);
                _sell_dec_btn.gameObject.SetActive(false);
            }

            // [ToUse] 売却確定ボタンラベル
            var sell_dec_btn_name_lb = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/window/com_btn_005/Txt_btn");
            if (sell_dec_btn_name_lb != null)
            {
                OutGameMessage.setLabelMessage(sell_dec_btn_name_lb.gameObject, string.Empty, (ushort)237);
            }
            
            // [NotUse] 枚数検索ボタン
            var search_num_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/com_btn_002");
            // The count-search button is looked up only to hide it and gets no handler.
            if (search_num_btn != null)
            {
                search_num_btn.gameObject.SetActive(false);
            }

            // [ToUse] ソートボタン
            var sort_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/com_btn_003");
            if (sort_btn != null)
            {
                // The tap only forwards to the owner's callback; the list is re-sorted only when
                // SetSort is called.
                EventDelegate.Add(sort_btn.onClick, OnSortBtnTap);
            }

            // [ToUse] ソートボタン - カテゴリ名ラベル
            _sort_btn_cate_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/window/com_btn_003/Txt_btn1");
            if (_sort_btn_cate_label != null)
            {
                // Both sort labels are emptied here and filled by SetupDisplayThumbList from the
                // current sort settings.
                _sort_btn_cate_label.text = "";
            }

            // [ToUse] ソートボタン - 昇降ラベル
            _sort_btn_type_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/window/com_btn_003/Txt_btn2");
            if (_sort_btn_type_label != null)
            {
                _sort_btn_type_label.text = "";
            }

            // [ToUse] 戻るボタン
            var back_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/btn_back");
            if (back_btn != null)
            {
                EventDelegate.Add(back_btn.onClick, OnBackBtnTap);
            }

            // [ToUse] カード表示スクロールビュー
            var sc = brivovio.TBmonoBehaviour.SearchAssignPass<UIScrollView>(_panel.transform, "GameObject/Scroll/Scroll View");

            // [ToUse] カード表示グリッド
            var grid = brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(_panel.transform, "GameObject/Scroll/Scroll View/Grid");
            #endregion


            #region 売却モード系
            // タイトルのスプライト
            _title_sp = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "GameObject/title");

            // シリアルアニメーション群, 売却モードに入った際に出るUIのアニメ, 売却モードに出た際に出るUIのアニメ
            _trade_ui_in = new List<UITweener>();
            _trade_ui_out = new List<UITweener>();
            var trade_shokon_trans = brivovio.TBmonoBehaviour.SearchAssignPass<UnityEngine.Transform>(_panel.transform, "GameObject/trade_shokon");
            if (trade_shokon_trans != null)
            {
                var tl = new List<UITweener>();
                // Collects the UITweeners found under trade_shokon, then splits them into the in
                // and out groups by the numbers passed to UITweeners.Get.
                brivovio.TBmonoBehaviour.SearchTrnasform<UITweener>(trade_shokon_trans, ref tl);
                _trade_ui_in = UITweeners.Get(tl, 11);
                _trade_ui_out = UITweeners.Get(tl, 12);
            }

            // 売却モードに入った際に出るUIにある売却枚数ラベル
            _trade_sum_num_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/trade_shokon/num_get");
            if (_trade_sum_num_label != null)
                _trade_sum_num_label.text = "0";

            // 売却モードに入った際に出るUIにある売却枚数に対するテキスト
            var trade_sum_txf = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/trade_shokon/txt_shokon");
            if (trade_sum_txf != null)
            {
                OutGameMessage.setMsgData(trade_sum_txf.gameObject, string.Empty, 256);
            }
            #endregion

            #region UI内容のロード
            // サムネイル用のローディングマネージャー
            _thumb_load = new UI.Equip.LoadingObj();

            // サムネイル用のリストレイアウト
            _thumb_list_layout = new UI.Equip.ThumbListLayout();

            // サムネイルの表示順
            _thumb_con_display_list = new List<UI.Equip.Thumbs.BaseConvert>();

            // リストレイアウトに必要な生成
            _thumb_list_layout.Create(grid, sc, _thumb_load);
            #endregion

            // ローダー
            _loader = new UI.Equip.AtlasLoader();

            // show/hideビット
            _is_show = false;
        }

        /// <summary>
        /// 破棄, use at the end
        /// </summary>
        public override void Destroy()
        {
            // Reset runs before any field is nulled, so pending thumbnail loads are cancelled,
            // converters destroyed and atlases unloaded while the references still exist.
            Reset();

            // サムネイル用のローディングマネージャー
            _thumb_load = null;

            // サムネイル用のリストレイアウト
            if (_thumb_list_layout != null)
                _thumb_list_layout.Destroy();
            // The layout is destroyed before its reference is dropped.
            _thumb_list_layout = null;

            // サムネイルの表示順
            _thumb_con_display_list = null;

            // Owner callbacks are released, so the window keeps no reference to its owner after
            // teardown.
            _back_btn_callback = null;
            _sort_btn_callback = null;
            _card_detail_press_callback = null;
            _sell_cards_callback = null;

            // 所持数ラベル
            _have_num_label = null;

            // 所持数枠ラベル
            _have_num_full_label = null;

            // ソートボタン - カテゴリ名ラベル
            _sort_btn_cate_label = null;

            // ソートボタン - 昇降ラベル
            _sort_btn_type_label = null;

            // 空と示すテキストラベル
            _empty_text_label = null;

            _is_show = false;

            // [ToUse] 売却開始ボタン
            _sell_start_btn = null;   

            // [ToUse] 売却確定ボタン
            _sell_dec_btn = null;

            // 売却モードに入った際に出るUIのアニメ
            _trade_ui_in = null;

            // 売却モードに出た際に出るUIのアニメ
            _trade_ui_out = null;

            // 売却モードに入った際に出るUIにある売却枚数ラベル
            _trade_sum_num_label = null;

            // タイトルのスプライト
            _title_sp = null;

            // タイトルのテキスト
            _title_text_label = null;

            base.Destroy();
        }

        // 準リセット
        public void Reset()
        {
            // ローダーにキャンセル命令を出す
            if (_thumb_load != null)
                _thumb_load.Destroy();

            // リストレイアウトをリセットする
            if (_thumb_list_layout != null)
                _thumb_list_layout.Reset();

            // 表示順をリセットする
            if (_thumb_con_display_list != null)
            {
                // Each converter is destroyed before the list is cleared; the list object itself
                // is kept, so InitByUserData can refill it.
                for (int i = 0; i < _thumb_con_display_list.Count; i++)
                {
                    _thumb_con_display_list[i].Destroy();
                }
                _thumb_con_display_list.Clear();
            }
            
            // アトラスローダーにアンロードを命令
            if (_loader != null)
                _loader.AllUnload();

            // Reset always leaves sell mode but does not restore the title, tweens or sell
            // buttons; InitByUserData does that.
            _mode = Mode.None;
        }

        /// <summary>
        /// Interface entry point that does exactly what Reset does.
        /// </summary>
        public void FinalReset()
        {
            Reset();
        }


        //--------------------------------------------------------------
        // セットアップ系 : SetUp
        //--------------------------------------------------------------
        public bool InitByUserData(List<long> new_card_data_id_list, UI.Equip.LoadingHandleCancelManage cancel_ref)
        {
            // Clears the previous list, loads and mode before refilling. Create must have run
            // first, since _thumb_load and _thumb_con_display_list are used here without null
            // checks.
            Reset();

            // サムネイル用のローディングマネージャー
            _thumb_load.Create(124, cancel_ref);

            // 所持数枠ラベルを更新
            if (_have_num_full_label != null)
            {
                // The holder limit comes from cardHolderNum in the user data, while the owned
                // count below is the length of the card list.
                var num = brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().cardHolderNum;
                _have_num_full_label.text = num.ToString();
            }

            // Every fresh fill starts from Level, descending, whatever SetSort chose before.
            _sort_category = UI.Equip.Sort.CategoryType.Level;
            _sort_order = UI.Equip.Sort.OrderType.DESC;

            // [パターン1].new_card_data_id_listをコピー
            var new_card_data_id_list_copy = new List<long>();
            // A null list is treated as empty, so no card is flagged as new.
            if (new_card_data_id_list != null)
                new_card_data_id_list_copy.AddRange(new_card_data_id_list.ToArray());

            // ユーザーの所持カードリスト情報を取得
            var all_card_data = new List<UserInfoManger.CARD_DATA>();
            var uim_all_card_data = brivovio.TBsingleton<UserInfoManger>.Instance.GetAllCardData();
            all_card_data.AddRange(uim_all_card_data);

            // 所持数ラベルを更新
            if (_have_num_label != null)
            {
                // For example, 0 owned cards writes "0" and shows the empty text, while 3 cards
                // writes "3" and hides it.
                _have_num_label.text = all_card_data.Count.ToString();
            }

            // 空枠テキストを表示するか
            if (_empty_text_label != null)
                _empty_text_label.gameObject.SetActive(all_card_data.Count > 0 ? false : true);


            // ソート用データリストを生成
            var sort_data = new List<UI.Equip.Sort.CardSortData>();
            // One sort-data wrapper per owned card, in the order UserInfoManger returns them;
            // SetupDisplayThumbList's sort replaces that order.
            for (int i = 0; i < all_card_data.Count; i++)
            {
                var s2 = new UI.Equip.Sort.CardSortData(all_card_data[i]);
                sort_data.Add(s2);
            }


            // ソート用データを表示用コンバートデータに格納
            for (int i = 0; i < sort_data.Count; i++)
            {
                // A card is new when its dataId is in the copied list; for example, new ids {12}
                // flag only the converter for card 12.
                var is_new = new_card_data_id_list_copy.Contains((long)sort_data[i].CardData.dataId);
                var dd = new Equip.Thumbs.CardConvert(sort_data[i], _loader, cancel_ref, is_new);
                // The list is then sorted by SetupDisplayThumbList and only afterwards passed to
                // the layout's Init with its count and the tap and long-press handlers, so the
                // layout gets it already in display order.
                _thumb_con_display_list.Add(dd);
            }

            // サムネイルリストに表示順に入れていく寸前の調整
            SetupDisplayThumbList();

            // リストレイアウトをセットする
            _thumb_list_layout.Init(_thumb_con_display_list.Count, OnTapThumb, OnLongPressThumb, _thumb_con_display_list);

            // The remaining steps restore the normal-mode title, tweens and buttons, the same ones
            // OnBackBtnTap takes when leaving sell mode.
            _mode = Mode.None;

            // タイトルのスプライト
            if (_title_sp != null)
                _title_sp.spriteName = INIT_TITLE_SP_NAME;

            // タイトルのテキスト
            if (_title_text_label != null)
            {
                OutGameMessage.setLabelMessage(_title_text_label.gameObject, string.Empty, (ushort)4060);
            }

            // 売却確定モード時にでるオブジェクトのアニメをアウトの状態にセット
            UI.Equip.Common.ListAnimeSet(_trade_ui_in,false);    // イン系は開始時は非アクティブにする
            UI.Equip.Common.ListAnimeSet(_trade_ui_out);

            // 売却開始ボタンを表示にする
            if (_sell_start_btn != null)
                _sell_start_btn.gameObject.SetActive(true);

            // 売却確定ボタンを非表示にする
            if (_sell_dec_btn != null)
                _sell_dec_btn.gameObject.SetActive(false);

            // Always returns true.
            return true;
        }
        
        /// <summary>
        /// Removes converters whose card is no longer in UserInfoManger's data, then refreshes the
        /// owned count, the empty text and the sell state. For example, displayed ids 5, 7 and 9
        /// with owned ids 5 and 9 remove and destroy the converter for 7. Only removals are
        /// handled: owned cards missing from the list are not added, the list is not re-sorted and
        /// the layout's Init is not called.
        /// </summary>
        public void SellUpdateByData()
        {
            // ユーザーの所持カードリスト情報を取得
            var user_have_card_ids = new List<long>();
            var uim_all_card_data = brivovio.TBsingleton<UserInfoManger>.Instance.GetAllCardData();
            for (int i = 0; i < uim_all_card_data.Count; i++)
            {
                user_have_card_ids.Add(uim_all_card_data[i].dataId);
            }

            // 表示領域から消えている可能性のあるデータを削除するリストアップ
            var delete_cons = new List<UI.Equip.Thumbs.BaseConvert>();
            // Converters to drop are gathered first and removed in a second loop, because removing
            // from _thumb_con_display_list while walking it by index would skip the entry after
            // each removal.
            for (int i = 0; i < _thumb_con_display_list.Count; i++)
            {
                // サムネフォルダー内に有るカードのデータサムネデータか
                var card_con = _thumb_con_display_list[i] as UI.Equip.Thumbs.CardConvert;
                if (card_con == null)
                    continue;
 
                // 有る場合は削除不要
                if (user_have_card_ids.Contains(card_con.Data.CardData.dataId))
                    continue;

                // 無い場合は削除
                delete_cons.Add(_thumb_con_display_list[i]);
            }

            // リストアップしたデータの削除実行
            for (int i = 0; i < delete_cons.Count; i++)
            {
                var dc = delete_cons[i];
                _thumb_con_display_list.Remove(dc);
                // A removed converter is also destroyed, not just unlisted.
                dc.Destroy();
            }


            // 所持数ラベルを更新

            if (_have_num_label != null)
                _have_num_label.text = uim_all_card_data.Count.ToString();

            // 空枠テキストを表示するか
            if (_empty_text_label != null)
                _empty_text_label.gameObject.SetActive(uim_all_card_data.Count > 0 ? false : true);


            // サムネイルリストの情報で売却枚数や売却枚数制限の調整をする
            SetupSellStateByThumbData();
        }

        /// <summary>
        /// 指定のソートをカードリストに行い表示する
        /// </summary>
        public void SetSort(UI.Equip.Sort.CategoryType sort_cate, UI.Equip.Sort.OrderType sort_order)
        {
            // Only the shared list is reordered and the sort labels updated; the layout's Init is
            // not called again here.
            _sort_category = sort_cate;
            _sort_order = sort_order;

            // ソート順に並び替える
            SetupDisplayThumbList();
        }

        // サムネイルリストに表示順に入れていく寸前の調整
        private void SetupDisplayThumbList()
        {
            // ソートボタン - カテゴリ名ラベル
            if (_sort_btn_cate_label != null)
            {
                // Both sort labels use message 4455, formatted with the category name here and
                // with the order name below.
                var cate_name = UI.Equip.Sort.Utility.GetCategoryTypeName(_sort_category);

                // ソートの単一項目テキスト化
                OutGameMessage.setLabelMessage(_sort_btn_cate_label.gameObject, string.Empty, OutGameMessage.getMsgData(4455, new object[] { cate_name }));
            }

            // ソートボタン - 昇降ラベル
            if (_sort_btn_type_label != null)
            {
                var ord_name = UI.Equip.Sort.Utility.GetOrderTypeName(_sort_order);

                // ソートの単一項目テキスト化
                OutGameMessage.setLabelMessage(_sort_btn_type_label.gameObject, string.Empty, OutGameMessage.getMsgData(4455, new object[] { ord_name }));
            }

            // 表示タイプを同期する
            for (int i = 0; i < _thumb_con_display_list.Count; i++)
            {
                // サムネフォルダー内に有るカードのデータサムネデータか
                var card_con = _thumb_con_display_list[i] as UI.Equip.Thumbs.CardConvert;
                if (card_con == null)
                    continue;

                // Each card converter receives the current category through SetDisplayType before
                // sorting. List.Sort then reorders the list in place with a CardSortDataComparison
                // built from the category and order; List.Sort is not stable, so cards that
                // compare equal may change their relative order between sorts.
                card_con.SetDisplayType(_sort_category);
            }

            // 正順か逆順の比較ソート
            var comp = new UI.Equip.Sort.CardSortDataComparison(_sort_category, _sort_order);

            // リストをソートする
            _thumb_con_display_list.Sort(comp.Sort);
        }

        public override void Show(bool hide = false, int option = 0)
        {
            // Runs only when hide differs from the current state; for example, a second Show()
            // while shown does nothing.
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
        /// 挙動 : Panel_
        /// 使用されるとき : 常時
        /// 注意点 : なし
        /// </summary>
        public override void Update()
        {
            // The layout is updated each frame, before the base update.
            if (_thumb_list_layout != null)
                _thumb_list_layout.Update();

            base.Update();
        }


        //--------------------------------------------------------------
        // コールバック設定
        //--------------------------------------------------------------
        public void SetBackBtnCallback(VoidDelegeteCallback callback)
        {
            _back_btn_callback = callback;
        }

        public void SetSortBtnCallback(VoidDelegeteCallback callback)
        {
            _sort_btn_callback = callback;
        }

        public void SetCardDetailPressCallback(CardCallback callback)
        {
            _card_detail_press_callback = callback;
        }

        /// <summary>
        /// Receives the selected card dataIds when the decide button is tapped in sell mode.
        /// </summary>
        public void SetSellCardsCallback(SellCardsCallback callback)
        {
            _sell_cards_callback = callback;
        }


        //--------------------------------------------------------------
        // Action callbacks
        //--------------------------------------------------------------
        private void OnSortBtnTap()
        {
            if (_sort_btn_callback != null)
            {
                _sort_btn_callback(); 
            }
        }

        /// <summary>
        /// In normal mode the tap goes to the owner's callback; in sell mode it stays inside the
        /// window and only leaves sell mode.
        /// </summary>
        private void OnBackBtnTap()
        {
            // 通常モードの時
            if (_mode == Mode.None)
            {
                if (_back_btn_callback != null)
                {
                    _back_btn_callback();
                }
            }
            // 売却モードの時
            else if (_mode == Mode.Sell)
            {
                _mode = Mode.None;

                // タイトルのスプライト
                if (_title_sp != null)
                    _title_sp.spriteName = INIT_TITLE_SP_NAME;

                // タイトルのテキスト
                if (_title_text_label != null)
                {
                    OutGameMessage.setLabelMessage(_title_text_label.gameObject, string.Empty, (ushort)4060);
                }

                // 売却確定モード時にでるオブジェクトのアニメをアウトの状態にセット
                UI.Equip.Common.ListAnimeSet(_trade_ui_in,false);    // イン系は開始時は非アクティブにする
                UI.Equip.Common.ListAnimeSet(_trade_ui_out);

                // 売却開始ボタンを表示にする
                if (_sell_start_btn != null)
                    _sell_start_btn.gameObject.SetActive(true);

                // 売却確定ボタンを非表示にする
                if (_sell_dec_btn != null)
                    _sell_dec_btn.gameObject.SetActive(false);

                // 全てのカードの状態を戻す
                for (int i = 0; i < _thumb_con_display_list.Count; i++)
                {
                    // サムネフォルダー内に有るカードのデータサムネデータか
                    var card_con = _thumb_con_display_list[i] as UI.Equip.Thumbs.CardConvert;
                    if (card_con == null)
                        continue;

                    // Selection, equip and lock marks are all cleared, so the next sell session
                    // starts with nothing selected; OnSellStartBtnTap sets the equip marks again.
                    card_con.SetSelect(false);
                    card_con.SetEquip(false);
                    card_con.SetDontTouch(false);
                }

                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
            }
            // 不明達
            else { }
        }

        /// <summary>
        /// Collects the selected cards in display order and passes their dataIds to the owner. The
        /// window stays in sell mode, and no converter is removed until SellUpdateByData runs.
        /// </summary>
        private void OnSellDecideBtnTap()
        {
            // 売却モード以外の時は呼び出されたらアウト
            if (_mode != Mode.Sell) return;

            if (_sell_cards_callback != null)
            {
                var dataids = new List<long>();
                
                if (_thumb_con_display_list == null)
                {
                    return;
                }

                // 表示順のカードリストの通しチェック
                for (int i = 0; i < _thumb_con_display_list.Count; i++)
                {
                    // 必要カードリストをリストアップする
                    var card = _thumb_con_display_list[i] as UI.Equip.Thumbs.CardConvert;
                    if (card != null && card.is_select == true)
                    {
                        dataids.Add(card.Data.CardData.dataId);
                    }
                }
                
                // With nothing selected an empty array would be passed, but the decide button is
                // disabled at zero selections, both on entering sell mode and in
                // SetupSellStateByThumbData.
                _sell_cards_callback(dataids.ToArray());
            }
        }

        private void OnSellStartBtnTap()
        {
            // Repeated taps while already selling do nothing.
            if (_mode == Mode.Sell)
            {
                return;
            }
            _mode = Mode.Sell;

            // タイトルのスプライト
            if (_title_sp != null)
                _title_sp.spriteName = SELL_TITLE_SP_NAME;

            // タイトルのテキスト
            if (_title_text_label != null)
            {
                OutGameMessage.setLabelMessage(_title_text_label.gameObject, string.Empty, (ushort)248);
            }

            // 売却確定モード時にでるオブジェクトのアニメをアウトの状態にセット
            UI.Equip.Common.ListAnimeSet(_trade_ui_out, false);   // アウト系は開始時は非アクティブにする
            UI.Equip.Common.ListAnimeSet(_trade_ui_in);

            // 売却枚数ラベル
            if (_trade_sum_num_label != null)
                _trade_sum_num_label.text = "0";

            // 売却開始ボタンを非表示にする
            if (_sell_start_btn != null)
                _sell_start_btn.gameObject.SetActive(false);

            // 売却確定ボタンを表示にする
            if (_sell_dec_btn != null)
            {
                _sell_dec_btn.gameObject.SetActive(true);
                // The button stays disabled until SetupSellStateByThumbData sees at least one
                // selected card.
                _sell_dec_btn.isEnabled = false;    // 最初は選択されていないので非活性
            }


            // [1]契約カードデータIDリストを作る
            var contract_card = new List<long>();

            // ユーザーの所持キャラクターリスト情報を取得
            var user_have_char_ids = brivovio.TBsingleton<UserInfoManger>.Instance.GetCharIdList();
            // Gathers every card dataId a character uses, as a costume or in a card slot.
            // Characters with id 0 and card ids of 0 or less are skipped. Duplicates do no harm,
            // since the list is only used with Contains.
            for (int i = 0; i < user_have_char_ids.Count; i++)
            {
                // キャラ個別データを取得
                var cha_data = brivovio.TBsingleton<UserInfoManger>.Instance.GetCharData(user_have_char_ids[i]);

                // 無キャラは見ない
                if (cha_data.id == 0) continue;


                // コスチュームのチェック
                var costume_id = cha_data.costumeCardDataId;
                if (costume_id > 0)
                    contract_card.Add(costume_id);

                // カードスロットのチェック
                var slots_ids = cha_data.cardSlots;
                if (slots_ids != null)
                {
                    for (int j = 0; j < slots_ids.Length; j++)
                    {
                        if (slots_ids[j] > 0)
                            contract_card.Add(slots_ids[j]);
                    }
                }
            }

            // 表示順のカードリストの通しチェック
            for (int j = 0; j < _thumb_con_display_list.Count; j++)
            {
                // サムネフォルダー内に有るカードのデータサムネデータか
                var card_con = _thumb_con_display_list[j] as UI.Equip.Thumbs.CardConvert;
                // Every card converter gets SetEquip explicitly, true or false, so marks from an
                // earlier session never carry over.
                if (card_con == null)
                    continue;

                // 契約中カードが含まれているかチェック
                if (contract_card.Contains(card_con.Data.CardData.dataId))
                    card_con.SetEquip(true);
                else
                    card_con.SetEquip(false);
            }

            // The sound plays only when sell mode is actually entered.
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
        }


        /// <summary>
        /// 必要なパネル表示情報をサムネイルリスト情報から割り出してセットする
        /// </summary>
        private void SetupSellStateByThumbData()
        {
            // 売却金額合計
            long sell_sum = 0;
            // Sums CardUtility.GetSellPrice over the selected cards, using each card's lid,
            // totalExp and tp, into a long. For example, two selected cards priced 100 and 250
            // make the label show "350".
            for (int i = 0; i < _thumb_con_display_list.Count; i++)
            {
                // サムネフォルダー内に有るカードのデータサムネデータか
                var card_con = _thumb_con_display_list[i] as UI.Equip.Thumbs.CardConvert;
                if (card_con == null)
                    continue;

                // カードか選択されていれば値段を合計
                if (card_con.is_select)
                {
                    var card_sell_money = CardUtility.GetSellPrice(card_con.Data.CardData.lid, card_con.Data.CardData.totalExp, card_con.Data.CardData.tp);
                    sell_sum += card_sell_money;
                }
            }

            // 売却額ラベル
            if (_trade_sum_num_label != null)
                _trade_sum_num_label.text = sell_sum.ToString();


            // 選択カード枚数
            int select_num = 0;
            // A second pass counts the selected cards for the decide button and the limit check.
            for (int i = 0; i < _thumb_con_display_list.Count; i++)
            {
                // サムネフォルダー内に有るカードのデータサムネデータか
                var card_con = _thumb_con_display_list[i] as UI.Equip.Thumbs.CardConvert;
                if (card_con == null)
                    continue;

                if (card_con.is_select)
                {
                    select_num++;
                }
            }

            // 売却確定ボタンは0枚だと押せない
            if (_sell_dec_btn != null)
                _sell_dec_btn.isEnabled = select_num > 0;


            // The selection limit is read from the common key-value table each time this runs.
            int max_sell_num = brivovio.TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(28);

            // 選択枚数が最大枚数を越しているか
            if (select_num >= max_sell_num)
            {
                // サムネフォルダー内に有るカードのデータサムネデータか
                for (int i = 0; i < _thumb_con_display_list.Count; i++)
                {
                    // At or above the limit, every card that is neither selected nor equipped is
                    // locked, while selected cards stay tappable so they can be deselected. For
                    // example, with a limit of 10, choosing the tenth card locks the rest, and
                    // deselecting one drops to 9 and takes the else branch.
                    var card_con = _thumb_con_display_list[i] as UI.Equip.Thumbs.CardConvert;
                    if (card_con == null)
                        continue;

                    // 選択されていないものは頑張っても選択できなくする
                    if (card_con.is_select == false && card_con.is_equip == false)
                        card_con.SetDontTouch(true);
                }
            }
            else
            {
                // サムネフォルダー内に有るカードのデータサムネデータか
                for (int i = 0; i < _thumb_con_display_list.Count; i++)
                {
                    // Below the limit every lock is cleared, including on equipped cards, which
                    // InnerSelectSellThumb still rejects through is_equip.
                    var card_con = _thumb_con_display_list[i] as UI.Equip.Thumbs.CardConvert;
                    if (card_con == null)
                        continue;

                    // 買い取り制限がなくなったので全てのカードは選択可能なようにする
                    card_con.SetDontTouch(false);
                }
            }
        }


        /// <summary>
        /// サムネイルを長押しした時の挙動
        /// </summary>
        private void OnLongPressThumb(int id)
        {
            // A long press opens the detail only in sell mode, where a plain tap selects instead;
            // in normal mode the plain tap already opens it.
            if (_thumb_con_display_list == null)
                return;

            // 範囲外チェック
            if (id < 0 || id >= _thumb_con_display_list.Count) return;
            
            // 該当のカードが存在すること
            var tapped_thumb_con = _thumb_con_display_list[id];
            // Non-card converters are ignored.
            var card = tapped_thumb_con as UI.Equip.Thumbs.CardConvert;
            if (card == null) return;

            if (_mode == Mode.Sell)
            {
                InnerDetailThumb(card);
            }
        }

        /// <summary>
        /// サムネイルをタップした時の挙動
        /// </summary>
        private void OnTapThumb(int id)
        {
            // id is a position in _thumb_con_display_list; out-of-range ids and converters that
            // are not cards are ignored.
            if (_thumb_con_display_list == null)
                return;

            // 範囲外チェック
            if (id < 0 || id >= _thumb_con_display_list.Count) return;
            
            // 該当のカードが存在すること
            var tapped_thumb_con = _thumb_con_display_list[id];
            var card = tapped_thumb_con as UI.Equip.Thumbs.CardConvert;
            if (card == null) return;

            // 通常モード時はカードを見せる
            if (_mode != Mode.Sell)
            {
                InnerDetailThumb(card);
            }
            // 売却モード時はカードを選択する
            else
            {
                InnerSelectSellThumb(card);
            }
        }


        /// <summary>
        /// カードの詳細を見せるためのコールバックを呼び出す
        /// </summary>
        private void InnerDetailThumb(UI.Equip.Thumbs.CardConvert card)
        {
            // card_id stays 0 when the card or its data is missing, and a 0 id suppresses the
            // callback.
            long card_id = 0;
            if (card != null && card.Data != null)
            {
                var cd = card.Data.CardData;
                if (cd != null)
                {
                    card_id = (long)cd.dataId;
                }
            }

            if (card_id > 0 && _card_detail_press_callback != null)
            {
                _card_detail_press_callback(card_id);
            }
        }


        /// <summary>
        /// 売却モード時のカードを選択するボタン
        /// 売却モード時に呼ばれることを想定して作ってある
        /// </summary>
        private void InnerSelectSellThumb(UI.Equip.Thumbs.CardConvert card)
        {
            // 装備中カードは絶対に売却できない
            if (card.is_equip) return;

            // 制限持ちカードの存在するサムネイルなら売却できない
            if (card.is_donttouch) return;

            // 【選択中でなかった場合】
            if (!card.is_select)
            {
                // 売却リストに追加
                card.SetSelect(true);
            }
            // 【対象カードが売却選択中である場合】
            else
            {
                // 売却リストから削除
                card.SetSelect(false);
            }

            // カードの売却リスト結果が購入枚数に影響するので初期化
            SetupSellStateByThumbData();

            // The sound plays only for an accepted toggle, since equipped or locked cards return
            // early without it. By this point SetupSellStateByThumbData has already updated the
            // total, the decide button and the locks; for example, deselecting a card at the limit
            // unlocks the others before this sound.
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
        }
    }
}
