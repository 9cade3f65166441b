/*
 * Builds and runs the equipment screen where one character's five card slots are filled from a
 * scrollable list of owned cards. The panel widgets are found and wired in Create. InitByUserData
 * then fills the list with cards this character may use and loads the current slots, and it
 * records the slot totals as a baseline. Slot taps, thumbnail taps and long presses change the
 * selected slot or its card. Each change rebuilds the sorted thumbnail list and redraws the status
 * rows as up/down arrows against that baseline. Reset releases per-session data so InitByUserData
 * can run again, Destroy also drops the widgets, and SetLock blocks every input handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 装備画面のカードリストを管理するウィンドウクラス
    /// </summary>
    public class EquipEquipCardListWindow : PanelBase, Equip.IFinalReset
    {
        /// <summary>
        /// Receives the card data id of every slot, in slot order, when the decide button is
        /// pressed.
        /// </summary>
        public delegate void DecideCallback(long[] card_data_ids);
        /// <summary>
        /// Receives one card data id; used for long presses on a slot or on a list thumbnail.
        /// </summary>
        public delegate void CardCallback(long card_data_id);
        /// <summary>
        /// 戻るボタンが押された時のコールバック
        /// </summary>
        private VoidDelegeteCallback _back_btn_callback = null;
        /// <summary>
        /// 決定ボタンが押された時のコールバック
        /// </summary>
        private EquipEquipCardListWindow.DecideCallback _decide_btn_callback = null;
        /// <summary>
        /// ソートのボタンが押された
        /// </summary>
        private VoidDelegeteCallback _sort_btn_callback = null;
        /// <summary>
        /// カードの長押し
        /// </summary>
        private EquipEquipCardListWindow.CardCallback _card_longpress_callback = null;
        //-----------------------------------------------
        /// <summary>
        /// 深度値
        /// </summary>
        private int _depth = 0;
        /// <summary>
        /// 現在のソートタイプ
        /// </summary>
        private Equip.Sort.CategoryType _sort_category;
        /// <summary>
        /// 現在のソートオーダ
        /// </summary>
        private Equip.Sort.OrderType _sort_order;
        /// <summary>
        /// キャラクターのカテゴリスプライト
        /// </summary>
        private UISprite _chara_cate_sp = null;
        /// <summary>
        /// キャラクターの名前スプライト
        /// </summary>
        private UISprite _chara_name_sp = null;
        /// <summary>
        /// サムネのローディング
        /// </summary>
        private Equip.LoadingObj _thumb_load = null;
        /// <summary>
        /// サムネのリストレイアウト管理
        /// </summary>
        private Equip.ThumbListLayout _thumb_list_layout = null;
        /// <summary>
        /// アトラスローダー
        /// </summary>
        private Equip.AtlasLoader _loader = null;
        /// <summary>
        /// サムネの変換情報
        /// </summary>
        private List<Equip.Thumbs.BaseConvert> _thumb_con_display_list = null;
        /// <summary>
        /// 所持数ラベル
        /// </summary>
        private UILabel _have_num_label = null;
        /// <summary>
        /// ソートボタンの現在の分類ラベル
        /// </summary>
        private UILabel _sort_btn_cate_label = null;
        /// <summary>
        /// ソートボタンの現在のタイプラベル
        /// </summary>
        private UILabel _sort_btn_type_label = null;
        /// <summary>
        /// 空テキストのラベル
        /// </summary>
        private UILabel _empty_text_label = null;
        /// <summary>
        /// カードの消去用アイコンのサムネイルコンバータ
        /// </summary>
        private Equip.Thumbs.BaseConvert _purge_icon_con = null;
        /// <summary>
        /// カードのサムネ変換情報全部
        /// </summary>
        private Dictionary<long, Equip.Thumbs.CardConvert> _thumb_con_all_dict = null;
        //----------------------------------------------
        /// <summary>
        /// ステータス情報の数
        /// </summary>
        private const int PRAMETER_NUM = 6;
        /// <summary>
        /// ステータス情報
        /// </summary>
        private Equip.DeckPrameterObj[] _paramter_objs = null;
        /// <summary>
        /// プレイヤーパワーステータス
        /// </summary>
        private Equip.DeckPrameterObj _tp_obj = null;
        //------------------------------------------
        /// <summary>
        /// 装備グリッド
        /// </summary>
        private UIGrid _equip_deck_grid = null;
        /// <summary>
        /// 装備サムネ管理
        /// </summary>
        private Equip.DeckThumbs _thumb = null;
        /// <summary>
        /// 装備サムネカードの管理
        /// </summary>
        private Equip.DeckThumbCards _thumb_card = null;
        /// <summary>
        /// スロットに入っているカード情報
        /// </summary>
        private Equip.DeckSlotData[] _slot_datas = null;
        /// <summary>
        /// どのスロットが現在セットしているか
        /// </summary>
        private int _seted_slot_index = 0;
        /// <summary>
        /// スロットの数
        /// </summary>
        private const int SLOT_NUM = 5;
        //------------------
        bool _is_locked = false;
        /// <summary>
        /// Current sort category; InitByUserData sets it to Level and SetSort changes it.
        /// </summary>
        public Equip.Sort.CategoryType SortCategory{get{return _sort_category;}}
        /// <summary>
        /// Current sort order; InitByUserData sets it to DESC and SetSort changes it.
        /// </summary>
        public Equip.Sort.OrderType SortOrder{get{return _sort_order;}}
        /// <summary>
        /// ロック中か
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return _is_locked;
            }
        }
        //-------------
        readonly int[] DISPLAY_EFFECT_FUNCPARAMS =
        {
            1,
            2,
            3,
            4,
            5,
            6,
        };
        /// <summary>
        /// True while the panel is shown. Show compares it with the requested state so the
        /// half-black backdrop animation runs only on a real change.
        /// </summary>
        bool _is_show = false;
        /// <summary>
        /// This window's own copy of the ids of newly obtained cards, used to set the NEW flag on
        /// thumbnails. Reset clears it.
        /// </summary>
        List<long> _new_card_data_id_list_copy;
        /// <summary>
        /// ロード中断フラグ
        /// </summary>
        private Equip.LoadingHandleCancelManage _cancel_ref;
        /// <summary>
        /// Total TP of the slots as they were when InitByUserData or ResetPramaterBase last ran;
        /// the TP arrow compares against it.
        /// </summary>
        private int _init_tp = 0;
        /// <summary>
        /// Effect list of the slots at the same moment as _init_tp; it is the baseline for the six
        /// status rows.
        /// </summary>
        private List<CardUtility.EffectData> _init_effect_data_list = null;

        public override void Create(GameObject go)
        {
            // Runs Destroy first, so calling Create again on a live window releases the earlier
            // widgets, converters and loaded atlases before new ones are built.
            Destroy();

            base.Create(go);

            if (_panel != null)
            {
                UIPanel uipanel = _panel.GetComponent<UIPanel>();
                if (uipanel != null)
                {
                    // The panel depth is kept so Show can place the half-black backdrop one level
                    // behind this panel.
                    _depth = uipanel.depth;
                }
            }

            OutGameMessage.setMsgData(_panel, "GameObject/inventry/title", 294);
            OutGameMessage.setLabelMessage(_panel, "GameObject/window/Description/text", (ushort)4058);
            OutGameMessage.setLabelMessage(_panel, "GameObject/window/com_btn_002/Txt_btn", (ushort)3148);

            _empty_text_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/empty_txt");
            if (_empty_text_label != null)
            {
                OutGameMessage.setLabelMessage(_empty_text_label.gameObject, string.Empty, (ushort)4457);
            }

            _have_num_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/inventry/num");
            if (_have_num_label != null)
            {
                // Placeholder value; InitByUserData overwrites it with the number of cards listed
                // for the character.
                _have_num_label.text = "0";
            }

            UIButton decide_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/com_btn_002");
            if (decide_btn != null)
            {
                // The decide button is forced active in case the prefab ships it hidden; its tap
                // goes through OnDecideBtnTap, which honours the lock.
                decide_btn.gameObject.SetActive(true);
                EventDelegate.Add(decide_btn.onClick, OnDecideBtnTap);
            }

            UIButton sort_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/com_btn_003");
            if (sort_btn != null)
            {
                EventDelegate.Add(sort_btn.onClick, OnSortBtnTap);
            }

            _sort_btn_cate_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/window/com_btn_003/Txt_btn1");
            if (_sort_btn_cate_label != null)
            {
                // Sort labels start empty and get their text from SetupDisplayThumbListByData.
                _sort_btn_cate_label.text = string.Empty;
            }

            _sort_btn_type_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/window/com_btn_003/Txt_btn2");
            if (_sort_btn_type_label != null)
            {
                _sort_btn_type_label.text = string.Empty;
            }

            UIButton back_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/btn_back");
            if (back_btn != null)
            {
                EventDelegate.Add(back_btn.onClick, OnBackBtnTap);
            }

            _chara_cate_sp = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "GameObject/CharCategory");
            _chara_name_sp = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "GameObject/CharCategory/CharName");

            UIScrollView thumb_scroll_view = brivovio.TBmonoBehaviour.SearchAssignPass<UIScrollView>(_panel.transform, "GameObject/Scroll/Scroll View");
            // The grid under the scroll view holds the reusable thumbnail cells that
            // ThumbListLayout lays out.
            UIGrid thumb_grid = brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(_panel.transform, "GameObject/Scroll/Scroll View/Grid");

            _thumb_load = new Equip.LoadingObj();

            _thumb_list_layout = new Equip.ThumbListLayout();
            _thumb_con_all_dict = new Dictionary<long, Equip.Thumbs.CardConvert>();
            _thumb_con_display_list = new List<Equip.Thumbs.BaseConvert>();
            // The layout gets the shared LoadingObj, which Reset destroys and InitByUserData
            // creates again for each session.
            _thumb_list_layout.Create(thumb_grid, thumb_scroll_view, _thumb_load);

            _loader = new Equip.AtlasLoader();

            _paramter_objs = new Equip.DeckPrameterObj[PRAMETER_NUM];
            // Builds PRAMETER_NUM status rows. The D2 format gives zero-padded paths, so i = 0
            // finds "status01" and i = 5 finds "status06".
            for (int i = 0; i < _paramter_objs.Length; ++i)
            {
                Transform status = brivovio.TBmonoBehaviour.SearchAssignPass<Transform>(_panel.transform, "GameObject/status/status" + (i + 1).ToString("D2"));
                _paramter_objs[i] = new Equip.DeckPrameterObj();
                _paramter_objs[i].Create(status);
            }

            Transform tp_status = brivovio.TBmonoBehaviour.SearchAssignPass<Transform>(_panel.transform, "GameObject/status/TP");
            if (tp_status != null)
            {
                _tp_obj = new Equip.DeckPrameterObj();
                _tp_obj.Create(tp_status);
            }

            _equip_deck_grid = brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(_panel.transform, "GameObject/deck");

            _thumb = new Equip.DeckThumbs();
            // The deck grid reports slot taps and long presses back through OnSlotTap and
            // OnSlotLongPress.
            _thumb.Create(_equip_deck_grid, OnSlotTap, OnSlotLongPress);
            _thumb_card = new Equip.DeckThumbCards();
            // DeckThumbCards draws the card faces on top of the slot thumbs, so it needs _thumb to
            // exist first.
            _thumb_card.Create(_thumb);

            // The array stays full of nulls until InitByUserData fills all SLOT_NUM entries. The
            // handlers check for null to cope with that gap.
            _slot_datas = new Equip.DeckSlotData[SLOT_NUM];

            _is_show = false;

            _new_card_data_id_list_copy = new List<long>();
        }
        /// <summary>
        /// 削除
        /// </summary>
        public override void Destroy()
        {
            // Reset runs while the child objects still exist, so card converters are destroyed and
            // atlases unloaded before the references are dropped below.
            Reset();

            _back_btn_callback = null;
            _decide_btn_callback = null;
            _sort_btn_callback = null;
            _chara_cate_sp = null;
            _chara_name_sp = null;
            _sort_btn_cate_label = null;
            _sort_btn_type_label = null;
            _have_num_label = null;

            _thumb_load = null;
            if (_thumb_list_layout != null)
            {
                // Only the list layout, status rows and thumb objects get their own Destroy calls.
                // The remaining fields are simply cleared, because Reset has already released
                // them.
                _thumb_list_layout.Destroy();
            }
            _thumb_list_layout = null;

            _thumb_con_all_dict = null;
            _thumb_con_display_list = null;
            _loader = null;

            if (_paramter_objs != null)
            {
                for (int i = 0; i < _paramter_objs.Length; ++i)
                {
                    if (_paramter_objs[i] == null)
                    {
                        continue;
                    }
                    _paramter_objs[i].Destroy();
                    _paramter_objs[i] = null;
                }
            }
            _paramter_objs = null;
            if (_tp_obj != null)
            {
                _tp_obj.Destroy();
            }
            _tp_obj = null;

            _slot_datas = null;
            _equip_deck_grid = null;
            if (_thumb != null)
            {
                _thumb.Destroy();
            }
            _thumb = null;
            if (_thumb_card != null)
            {
                _thumb_card.Destroy();
            }

            _thumb_card = null;
            _is_show = false;
            _new_card_data_id_list_copy = null;

            // The base class tears down the panel last, after every reference to its children has
            // been cleared.
            base.Destroy();
        }
        /// <summary>
        /// リセット
        /// </summary>
        public void Reset()
        {
            // Reset returns the window to an empty state but keeps the widget objects, so
            // InitByUserData can reuse them. Create, Destroy, FinalReset and InitByUserData all
            // call it.
            if (_thumb != null)
            {
                _thumb.Reset();
            }

            if (_thumb_load != null)
            {
                // The loading object is destroyed but not set to null; InitByUserData calls Create
                // on the same instance with the new cancel handle.
                _thumb_load.Destroy();
            }
            if (_thumb_list_layout != null)
            {
                _thumb_list_layout.Reset();
            }

            if (_thumb_con_all_dict != null)
            {
                // Each card converter is destroyed before the dictionary is cleared, because
                // clearing alone would drop them without releasing what they hold.
                var enumerator = _thumb_con_all_dict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.Value != null)
                    {
                        enumerator.Current.Value.Destroy();
                    }
                }
                _thumb_con_all_dict.Clear();
            }

            if (_thumb_con_display_list != null)
            {
                // The display list only holds references to converters in the dictionary and to
                // the purge converter, so clearing it is enough.
                _thumb_con_display_list.Clear();
            }
            if (_loader != null)
            {
                // Atlases loaded by the card converters are unloaded only after those converters
                // are gone.
                _loader.AllUnload();
            }

            if (_purge_icon_con != null)
            {
                // The purge converter is built again in each InitByUserData, so the old one is
                // released here.
                _purge_icon_con.Destroy();
            }
            _purge_icon_con = null;

            if (_thumb_card != null)
            {
                _thumb_card.Reset();
            }

            // Reset always unlocks the window; a caller that needs the lock must set it again
            // after InitByUserData.
            _is_locked = false;

            if (_new_card_data_id_list_copy != null)
            {
                _new_card_data_id_list_copy.Clear();
            }

            // Dropping the cancel handle keeps later loads from reporting to the session that has
            // ended.
            _cancel_ref = null;
        }
        public void FinalReset()
        {
            // Completes the Equip.IFinalReset interface; it does exactly what Reset does.
            Reset();
        }
        //--
        public bool InitByUserData(List<long> new_card_data_id_list, Equip.LoadingHandleCancelManage cancel_ref)
        {
            // Everything from a previous session is cleared first, so calling this twice never
            // adds duplicate converters.
            Reset();

            _cancel_ref = cancel_ref;

            if (_thumb_load != null)
            {
                // Thumbnail and slot loads from here on use cancel_ref, so the caller can abort
                // them together.
                _thumb_load.Create(Equip.LoadingObj.LOADING_ICON_ID.LIST_MIDDLE, cancel_ref);
            }

            if (_thumb != null)
            {
                _thumb.Init(cancel_ref);
            }

            if (new_card_data_id_list != null && _new_card_data_id_list_copy != null)
            {
                // Copies the ids so the NEW flags rely on this window's list, which Reset clears,
                // rather than on the caller's list.
                _new_card_data_id_list_copy.AddRange(new_card_data_id_list.ToArray());
            }

            //----
            int chara_id = OutGameManager.Instance.getCurrentChara();
            UserInfoManger.CHAR_DATA userdata_chara = UserInfoManger.Instance.GetCharData(chara_id);

            // An id of 0 means no character data was found. The method returns false after the
            // reset above, leaving an empty list and untouched slots.
            if (userdata_chara.id == 0)
            {
                return false;
            }

            if (_chara_name_sp != null)
            {
                // Only the name sprite is set here; the category sprite found in Create is left as
                // the prefab draws it.
                _chara_name_sp.spriteName = SpriteNameUtility.GetCharacterFontName(chara_id);
            }
            //*----
            List<UserInfoManger.CARD_DATA> cards_list = new List<UserInfoManger.CARD_DATA>();
            // Two filters follow. A card must be usable by this character, and it must not sit in
            // another character's slots.
            List<UserInfoManger.CARD_DATA> all_card_list = UserInfoManger.Instance.GetAllCardData();
            List<int> all_chara_id_list = UserInfoManger.Instance.GetCharIdList();

            if (all_card_list != null)
            {
                for (int i = 0; i < all_card_list.Count; ++i)
                {
                    if (all_card_list[i] == null)
                    {
                        continue;
                    }

                    // The card's lid is the key into the master card table; dataId further down is
                    // the id of this owned copy.
                    int card_lid_i = all_card_list[i].lid;

                    bool is_base_chara = true;
                    // Checks the card's three character entries. A match with chara_id keeps the
                    // card and ends the loop. A nonzero entry for another character marks it
                    // excluded unless a later entry matches. For chara 3: {0,0,0} is kept, {7,0,0}
                    // is excluded and {7,3,0} is kept.
                    for (int idx = 0; idx < 3; ++idx)
                    {
                        int effect_chara = brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_charas(card_lid_i, idx);
                        
                        if (effect_chara == chara_id)
                        {
                            is_base_chara = true;
                            break;
                        }
                        else if(effect_chara != chara_id && effect_chara != 0)
                        {
                            is_base_chara = false;
                        }
                    }

                    if (is_base_chara == true)
                    {
                        // Despite its name, this flag stays true when the card is NOT equipped by
                        // any other character, and only then is the card listed.
                        bool is_equip_other_chara = true;

                        for (int idx = 0; idx < all_chara_id_list.Count; ++idx)
                        {
                            UserInfoManger.CHAR_DATA chara_data = UserInfoManger.Instance.GetCharData(all_chara_id_list[idx]);
                            if (chara_data.id == 0)
                            {
                                continue;
                            }
                            // このキャラだったら無視
                            if (chara_data.charaId == chara_id)
                            {
                                continue;
                            }
                            long[] card_slots = chara_data.cardSlots;
                            if (card_slots == null)
                            {
                                continue;
                            }

                            for (int idx2 = 0; idx2 < card_slots.Length; ++idx2)
                            {
                                // スロットに入ってたらダメです
                                if (card_slots[idx2] == all_card_list[i].dataId)
                                {
                                    is_equip_other_chara = false;
                                    break;
                                }
                            }

                            if (is_equip_other_chara == false)
                            {
                                // One match is enough, so the search over the other characters
                                // ends here.
                                break;
                            }
                        }
                        if (is_equip_other_chara == true)
                        {
                            cards_list.Add(all_card_list[i]);
                        }
                    }
                }
            }

            if (_have_num_label != null)
            {
                // The count shows only the filtered cards, not every card the user owns.
                _have_num_label.text = cards_list.Count.ToString();
            }

            // One purge entry exists per session. SetupDisplayThumbListByData appends it to the
            // list when the selected slot holds a card.
            _purge_icon_con = new Equip.Thumbs.PurgeConvert();

            List<Equip.Sort.CardSortData> sort_list = new List<Equip.Sort.CardSortData>();
            for (int i = 0; i < cards_list.Count; ++i)
            {
                Equip.Sort.CardSortData card_sort_data = new Equip.Sort.CardSortData(cards_list[i]);
                sort_list.Add(card_sort_data);
            }


            for (int i = 0; i < sort_list.Count; ++i)
            {
                // A card is flagged NEW when its dataId appears in the copied id list. With no
                // list given, no card is NEW.
                bool is_new = _new_card_data_id_list_copy.Contains(sort_list[i].CardData.dataId);
                Equip.Thumbs.CardConvert thumb_con = new Equip.Thumbs.CardConvert(sort_list[i], _loader, cancel_ref, is_new, false, false, false);
                // The key is the owned card's dataId. Dictionary.Add throws if two listed cards
                // share a dataId.
                _thumb_con_all_dict.Add(sort_list[i].CardData.dataId, thumb_con);
            }

            // Every session starts sorted by level, descending, with the first slot selected.
            _sort_category = Equip.Sort.CategoryType.Level;
            _sort_order = Equip.Sort.OrderType.DESC;
            _seted_slot_index = 0;

            // -1 in data_ids means the slot holds no card. -1 in card_lid means the slot is
            // unavailable, and OnSlotTap refuses to select it.
            long[] data_ids = new long[]{ -1,-1,-1,-1,-1 };
            int[] card_lid = new int[] { -1, -1, -1, -1, -1 };
            int[] card_lv = new int[SLOT_NUM];
            // Only slot 0 starts with the selected effect, matching _seted_slot_index = 0 above.
            bool[] is_selected = new bool[] { true, false, false, false, false };
            int[] card_tp = new int[SLOT_NUM];
            //ユーザーデータセット
            long[] user_slot_data_ids = userdata_chara.cardSlots;
            if (user_slot_data_ids != null)
            {
                for (int i = 0; i < _slot_datas.Length; ++i)
                {
                    // If the user data has fewer slot entries than SLOT_NUM, the missing slots
                    // keep their -1 defaults and stay unavailable.
                    if (i >= user_slot_data_ids.Length)
                    {
                        continue;
                    }
                    long user_slot_data_id = user_slot_data_ids[i];
                    if (user_slot_data_id == -1)
                    {
                        // A stored -1 leaves the slot unavailable: data id -1 and lid -1.
                        continue;
                    }
                    else if (user_slot_data_id == 0)
                    {
                        //なし
                        card_lid[i] = 0;
                        // A stored 0 is an empty but usable slot. Its lid becomes 0, so it can be
                        // selected, while its data id stays -1.
                        continue;
                    }

                    long user_card_data_id = user_slot_data_id;
                    UserInfoManger.CARD_DATA card_data = UserInfoManger.Instance.GetCardDataByDataid(user_card_data_id);
                    if (card_data == null)
                    {
                        // A slot whose card is no longer found keeps the -1 defaults, so it is
                        // treated like an unavailable slot.
                        continue;
                    }
                    else if (card_data.dataId == 0)
                    {
                        continue;
                    }
                    data_ids[i] = card_data.dataId;
                    card_lid[i] = card_data.lid;
                    // The level is derived from the card's lid and total experience rather than
                    // stored directly.
                    card_lv[i] = CardUtility.GetLv(card_data.lid, card_data.totalExp);
                    card_tp[i] = card_data.tp;
                }
            }
            for (int i = 0; i < _slot_datas.Length; ++i)
            {
                // Every slot gets a DeckSlotData object, so from here the handlers only hit null
                // slots when InitByUserData did not run or returned early.
                _slot_datas[i] = new Equip.DeckSlotData(data_ids[i], card_lid[i], card_lv[i], is_selected[i], card_tp[i]);
            }
            //--
            _thumb_card.Init(card_lid, card_lv, is_selected, cancel_ref);

            _init_tp = 0;
            _init_effect_data_list = null;
            // Records the starting totals as the baseline. Right after this, every status row
            // compares equal and shows no arrow.
            GetEffectData(out _init_tp, out _init_effect_data_list, _slot_datas);
            //** 自身でセットしている分の付加効果と更新前の付加効果を重ねる
            SetupEffectDataByData();
            //--
            SetupDisplayThumbListByData();
            // The cell count is one more than the listed cards, leaving room for the purge entry
            // appended when the selected slot holds a card.
            _thumb_list_layout.Init(cards_list.Count + 1, OnTapThumb, OnLongPressThumb, _thumb_con_display_list);

            return true;
        }
        /// <summary>
        /// デッキスロットタップのコールバック
        /// </summary>
        /// <param name="slot_index"></param>
        private void OnSlotTap(int slot_index)
        {
            // Every input handler returns early while the window is locked; see SetLock.
            if (_is_locked)
            {
                return;
            }
            if (slot_index >= SLOT_NUM || slot_index < 0)
            {
                return ;
            }
            if (_seted_slot_index >= SLOT_NUM || _seted_slot_index < 0)
            {
                return ;
            }
            // Tapping the slot that is already selected only plays the sound; nothing is rebuilt.
            if (_seted_slot_index == slot_index)
            {
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
                return;
            }
            if (_slot_datas == null)
            {
                return ;
            }

            Equip.DeckSlotData data = _slot_datas[slot_index];
            if (data == null)
            {
                return ;
            }

            // なしは押せない
            if( data.CardLid <= -1 )
            {
                return ;
            }

            if (_thumb_card != null)
            {
                Equip.DeckSlotData old_data = _slot_datas[_seted_slot_index];

                // The old slot loses its highlight and the new one gains it. Both are redrawn, so
                // only one slot ever shows the selected effect.
                old_data.SetSelectedEffect(false);

                Equip.DeckSlotData new_data = _slot_datas[slot_index];
                new_data.SetSelectedEffect(true);
                _thumb_card.Set(_seted_slot_index, old_data.CardLid, old_data.CardLv, old_data.SelectedEffect, _cancel_ref);
                _thumb_card.Set(slot_index, new_data.CardLid, new_data.CardLv, new_data.SelectedEffect, _cancel_ref);
            }
            // The index changes before the list is rebuilt, because the purge entry depends on
            // whether the newly selected slot holds a card.
            _seted_slot_index = slot_index;
            SetupDisplayThumbListByData();
            // The slot contents have not changed here, so this redraw produces the same values as
            // before.
            SetupEffectDataByData();
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
        }
        /// <summary>
        /// デッキスロットロングプレスのコールバック
        /// </summary>
        /// <param name="slot_index"></param>
        private void OnSlotLongPress(int slot_index)
        {
            if (_is_locked)
            {
                return;
            }
            if (slot_index >= SLOT_NUM || slot_index < 0)
            {
                return ;
            }
            // 基本的にResetにかけられないことを前提に入れる
            if (_seted_slot_index >= SLOT_NUM || _seted_slot_index < 0)
            {
                return ;
            }
            if (_slot_datas == null)
            {
                return ;
            }

            Equip.DeckSlotData data = _slot_datas[slot_index];
            if (data == null)
            {
                return ;
            }

            // なしは押せない
            if( data.CardDataId <= 0 )
            {
                return ;
            }

            if (_card_longpress_callback != null)
            {
                // The window only forwards the data id; what the long press shows is up to the
                // registered callback.
                _card_longpress_callback(data.CardDataId);
            }
        }
        /// <summary>
        /// サムネの長押し
        /// </summary>
        /// <param name="id">識別番号</param>
        private void OnLongPressThumb(int id)
        {
            if (_is_locked)
            {
                return;
            }
            // 基本的にResetにかけられないことを前提に入れる
            if (_thumb_con_display_list == null)
            {
                return ;
            }
            // id is a position in the current sorted display list, so it is checked against that
            // list's size.
            if (id < 0 || id >= _thumb_con_display_list.Count)
            {
                return ;
            }

            long data_id = -1;
            Equip.Thumbs.BaseConvert thumb = _thumb_con_display_list[id];
            // The purge entry is not a CardConvert. For it data_id stays -1, and the long press is
            // ignored.
            Equip.Thumbs.CardConvert convert = thumb as Equip.Thumbs.CardConvert;
            if (convert != null && convert.Data != null)
            {
                UserInfoManger.CARD_DATA user_card_data = convert.Data.CardData;
                if (user_card_data != null)
                {
                    data_id = user_card_data.dataId;
                }
            }
            
            if (data_id > 0)
            {
                if (_card_longpress_callback != null)
                {
                    _card_longpress_callback(data_id);
                }
            }
        }
        /// <summary>
        /// サムネのタップ
        /// </summary>
        /// <param name="id">識別番号</param>
        private void OnTapThumb(int id)
        {
            if (_is_locked)
            {
                return;
            }
            // 基本的にResetにかけられないことを前提に入れる
            if (_thumb_con_display_list == null)
            {
                return ;
            }
            if (id < 0 || id >= _thumb_con_display_list.Count)
            {
                return ;
            }
            if (_slot_datas == null)
            {
                return ;
            }

            // 基本的にResetにかけられないことを前提に入れる
            if (_seted_slot_index < 0 || _seted_slot_index >= SLOT_NUM || _seted_slot_index >= _slot_datas.Length)
            {
                return ;
            }

            // A tapped thumbnail always goes into the selected slot, replacing whatever card was
            // there.
            Equip.DeckSlotData data = _slot_datas[_seted_slot_index];
            if (data == null)
            {
                return ;
            }

            Equip.Thumbs.BaseConvert thumb = _thumb_con_display_list[id];
            Equip.Thumbs.CardConvert convert = thumb as Equip.Thumbs.CardConvert;
            Equip.Thumbs.PurgeConvert purge = thumb as Equip.Thumbs.PurgeConvert;
            if (convert != null)
            {
                if (convert.Data != null)
                {
                    UserInfoManger.CARD_DATA user_card_data = convert.Data.CardData;
                    if (user_card_data != null)
                    {
                        bool is_already_equiped = false;
                        // A card already in any slot, including the selected one, cannot be placed
                        // twice. The tap then returns before the sound plays.
                        for (int i = 0; i < _slot_datas.Length; ++i)
                        {
                            Equip.DeckSlotData slot = _slot_datas[i];
                            if (slot != null)
                            {
                                if (slot.CardDataId == user_card_data.dataId)
                                {
                                    is_already_equiped = true;
                                    break;
                                }
                            }
                        }

                        if (is_already_equiped == true)
                        {
                            return;
                        }

                        int lv = CardUtility.GetLv(user_card_data.lid, user_card_data.totalExp);
                        // The selected-effect flag of the slot is passed through unchanged, so the
                        // slot stays highlighted after its card changes.
                        data.Set(user_card_data.dataId, user_card_data.lid, lv, data.SelectedEffect, user_card_data.tp);
                    }
                }
            }
            else if (purge != null)
            {
                // Purging stores 0 for data id, lid, level and TP, so the slot becomes empty but
                // stays selectable.
                data.Set(0, 0, 0, data.SelectedEffect, 0);
            }

            // Only the selected slot's card face is redrawn, since no other slot changed.
            _thumb_card.Set(_seted_slot_index, data.CardLid, data.CardLv, data.SelectedEffect, _cancel_ref);

            // The list is rebuilt so equipped marks move to the new card, and the purge entry
            // appears or disappears with the slot contents.
            SetupDisplayThumbListByData();
            //** ここで裏で計算して付加効果セット
            SetupEffectDataByData();
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
        }

        /// <summary>
        /// Sums TP and gathers effects over the window's own slot array; slots with data id 0 or
        /// below add nothing. Example: slot TP values 40, empty and 35 give ref_tp 75. Returns
        /// false, with a null list, only when there is no slot array yet.
        /// </summary>
        private bool GetEffectData(out int ref_tp, out List<CardUtility.EffectData> ref_effect_data_list, Equip.DeckSlotData[] slot_datas)
        {
            ref_tp = 0;
            ref_effect_data_list = null;
            if (_slot_datas == null)
            {
                return false;
            }
            ref_effect_data_list = new List<CardUtility.EffectData>();

            for (int i = 0; i < _slot_datas.Length; ++i)
            {
                if (_slot_datas[i] != null)
                {
                    if (_slot_datas[i].CardDataId <= 0)
                    {
                        continue;
                    }
                    // The effect list comes from CardUtility using the card's lid and level, so a
                    // level change alone can change the effects.
                    CardUtility.EffectData[] effect = CardUtility.GetEffectData(new CardUtility.CardData(_slot_datas[i].CardLid, _slot_datas[i].CardLv));
                    if (effect != null)
                    {
                        ref_effect_data_list.AddRange(effect);
                    }

                    ref_tp += _slot_datas[i].CardTp;
                }

            }
            return true;
        }

        private void SetupEffectDataByData()
        {
            if (_slot_datas == null)
            {
                return;
            }

            int tp = 0;
            List<CardUtility.EffectData> effect_data_list = null;
            GetEffectData(out tp, out effect_data_list, _slot_datas);
            
            // Current totals are always shown against the baseline from InitByUserData or
            // ResetPramaterBase, not against the previous tap.
            SetupEffectData(tp, effect_data_list, _init_tp, _init_effect_data_list);

        }
        /// <summary>
        /// 付加効果データのセット
        /// </summary>
        /// <param name="effect_data_list"></param>
        private void SetupEffectData(int tp, List<CardUtility.EffectData> effect_data_list, int base_tp, List<CardUtility.EffectData> base_effect_data_list)
        {
            if (_paramter_objs == null)
            {
                return;
            }
            if (_tp_obj == null)
            {
                return ;
            }
            _tp_obj.SetStatusTitle(CardUtility.GetTpName() );
            // The value colour and the arrow show the change from the baseline. Example: baseline
            // 120 and current 150 give Up; 100 gives Down; 120 gives None.
            if (tp > base_tp)
            {
                _tp_obj.SetStatusNumValueType(Equip.DeckPameterType.Up);
                _tp_obj.SetStatusArrowIconType(Equip.DeckPameterType.Up);
            }
            else if(tp < base_tp)
            {
                _tp_obj.SetStatusNumValueType(Equip.DeckPameterType.Down);
                _tp_obj.SetStatusArrowIconType(Equip.DeckPameterType.Down);
            }
            else
            {
                _tp_obj.SetStatusNumValueType(Equip.DeckPameterType.None);
                _tp_obj.SetStatusArrowIconType(Equip.DeckPameterType.None);
            }
            // The row shows the current total, not the difference from the baseline.
            _tp_obj.SetStatusNum(tp.ToString());
            for (int i = 0; i < _paramter_objs.Length; ++i)
            {
                Equip.DeckPrameterObj obj = _paramter_objs[i];
                // Each row is blanked before it is filled, so a row that is skipped below stays
                // empty instead of showing old text.
                obj.SetStatusTitle(string.Empty);
                obj.SetStatusNum(string.Empty);
                if (i > DISPLAY_EFFECT_FUNCPARAMS.Length)
                {
                    continue;
                }
                // Row i shows the effect whose funcParam equals DISPLAY_EFFECT_FUNCPARAMS[i].
                int funcparam_id = DISPLAY_EFFECT_FUNCPARAMS[i];
                obj.SetStatusTitle(CardUtility.GetEffectName(funcparam_id));
                // Both sides are summed the same way, so a missing or null baseline list counts as
                // 0, and any current value above 0 shows Up.
                int now = GetEffectFuncParam(effect_data_list, funcparam_id);
                int base_value = GetEffectFuncParam(base_effect_data_list, funcparam_id);
                if (now > base_value)
                {
                    obj.SetStatusArrowIconType(Equip.DeckPameterType.Up);
                    obj.SetStatusNumValueType(Equip.DeckPameterType.Up);
                }
                else if (now < base_value)
                {
                    obj.SetStatusArrowIconType(Equip.DeckPameterType.Down);
                    obj.SetStatusNumValueType(Equip.DeckPameterType.Down);
                }
                else
                {
                    obj.SetStatusArrowIconType(Equip.DeckPameterType.None);
                    obj.SetStatusNumValueType(Equip.DeckPameterType.None);
                }

                obj.SetStatusNum(now.ToString());
            }
            
        }

        /// <summary>
        /// Adds up the value of every entry whose funcParam matches the id. A null list, or one
        /// with no match, gives 0, and null entries are skipped. Example: values 10 and 5 for id 2
        /// give 15.
        /// </summary>
        private int GetEffectFuncParam(List<CardUtility.EffectData> effect_data_list, int display_funcpram_id)
        {
            int result = 0;
            if (effect_data_list != null)
            {
                for (int i = 0; i < effect_data_list.Count; ++i)
                {
                    CardUtility.EffectData data = effect_data_list[i];
                    if (data == null)
                    {
                        continue;
                    }
                    if (data.funcParam == display_funcpram_id)
                    {
                        result += data.value;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// ソートのセット
        /// </summary>
        /// <param name="sort_cate"></param>
        /// <param name="sort_order"></param>
        public void SetSort(Equip.Sort.CategoryType sort_cate, Equip.Sort.OrderType sort_order)
        {
            // Only the list order and the sort labels change; slot contents and status rows are
            // not touched.
            _sort_category = sort_cate;
            _sort_order = sort_order;
            SetupDisplayThumbListByData();
        }

        public override void Show(bool hide = false, int option = 0)
        {
            // The state changes only when hide equals _is_show. Example: hidden (_is_show false)
            // and Show(false) shows the panel, but a second Show(false) does nothing, so the
            // backdrop animation never runs twice.
            if (_is_show == hide)
            {
                if (hide == false)
                {
                    // The half-black backdrop is placed one depth below the panel so it darkens
                    // the screen behind the window.
                    TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_depth - 1);
                }
                else
                {
                    TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
                }
                base.Show(hide, option);

                // _is_show is updated after base.Show, so it reflects the state that was just
                // applied.
                _is_show = !hide;
            }



        }

        public override void Update()
        {
            if (_thumb != null)
            {
                // The slot thumbs and the list layout are updated every frame, which keeps their
                // loading and scrolling going.
                _thumb.Update();
            }

            if (_thumb_list_layout != null)
            {
                _thumb_list_layout.Update();
            }

            base.Update();
        }
        /// <summary>
        /// サムネのデータをセットする
        /// </summary>
        private void SetupDisplayThumbListByData()
        {
            if (_sort_btn_cate_label != null)
            {
                string name = Equip.Sort.Utility.GetCategoryTypeName(_sort_category);
                // Both sort labels use the same message id, filled in with the category name or
                // the order name.
                OutGameMessage.setLabelMessage(_sort_btn_cate_label.gameObject, string.Empty, OutGameMessage.getMsgData(4455, name));
            }

            if (_sort_btn_type_label != null)
            {
                string name = Equip.Sort.Utility.GetOrderTypeName(_sort_order);
                OutGameMessage.setLabelMessage(_sort_btn_type_label.gameObject, string.Empty, OutGameMessage.getMsgData(4455, name));
            }

            if (_thumb_con_display_list != null)
            {
                // The display list is rebuilt from scratch on every call, from the full converter
                // dictionary.
                _thumb_con_display_list.Clear();
            }

            //** 選択中のスロットのdataIdを探す
            long selected_card_data_id = -1;
            if (_seted_slot_index >= 0 && _seted_slot_index < SLOT_NUM)
            {
                // The selected slot's data id decides whether the purge entry is shown. It is -1
                // for slots filled with -1 at init and 0 after a purge.
                selected_card_data_id = _slot_datas[_seted_slot_index].CardDataId;
            }
            var enumerator = _thumb_con_all_dict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value != null)
                {
                    bool is_equiped = false;
                    for (int i = 0; i < _slot_datas.Length; ++i)
                    {
                        // Compares each converter's GetIndex() value with the CardDataId of every
                        // slot to decide its equipped mark.
                        if (enumerator.Current.Value.GetIndex() == _slot_datas[i].CardDataId)
                        {
                            is_equiped = true;
                            break;
                        }
                    }
                    enumerator.Current.Value.SetEquip(is_equiped);
                    // The converter is told the sort category, so it can show the value matching
                    // the current sort.
                    enumerator.Current.Value.SetDisplayType(_sort_category);
                    _thumb_con_display_list.Add(enumerator.Current.Value);
                }
            }

            Equip.Sort.CardSortDataComparison comparison = new Equip.Sort.CardSortDataComparison(_sort_category, _sort_order);
            // Sorting covers only card converters; the purge entry is added after it.
            _thumb_con_display_list.Sort((Equip.Thumbs.BaseConvert a, Equip.Thumbs.BaseConvert b) => { return comparison.Sort(a, b); }
            );

            // The purge entry is appended after sorting, so it is always last, and only when the
            // selected slot holds a card.
            if (selected_card_data_id > 0)
            {
                _thumb_con_display_list.Add(_purge_icon_con);
            }

            if (_empty_text_label != null)
            {
                // The empty text shows only when nothing is listed, which means no listed cards
                // and no purge entry.
                _empty_text_label.gameObject.SetActive(_thumb_con_display_list.Count <= 0 ? true : false);
            }
        }
        /// <summary>
        /// 戻るボタンが押された時のコールバック登録
        /// </summary>
        /// <param name="callback"></param>
        public void SetBackBtnCallback(VoidDelegeteCallback callback)
        {
            // Stored callbacks are cleared by Destroy but not by Reset, so they survive between
            // InitByUserData sessions.
            _back_btn_callback = callback;
        }
        /// <summary>
        /// 決定ボタンが押された時のコールバック登録
        /// </summary>
        /// <param name="callback"></param>
        public void SetDecideBtnCallback(DecideCallback callback)
        {
            _decide_btn_callback = callback;
        }
        /// <summary>
        /// ソートボタンが押された時のコールバック
        /// </summary>
        /// <param name="callback"></param>
        public void SetSortBtnCallback(VoidDelegeteCallback callback)
        {
            _sort_btn_callback = callback;
        }
        /// <summary>
        /// カードの長押し
        /// </summary>
        /// <param name="callback"></param>
        public void SetCardLongPressCallback(CardCallback callback)
        {
            _card_longpress_callback = callback;
        }

        public void SetLock(bool is_lock)
        {
            // While locked, taps on slots, thumbnails and the back, decide and sort buttons are
            // all ignored. Reset clears the lock.
            _is_locked = is_lock;
        }

        public void ResetPramaterBase()
        {
            // Takes the current slots as the new baseline. Every arrow returns to None until the
            // next change.
            _init_tp = 0;
            _init_effect_data_list = null;
            GetEffectData(out _init_tp, out _init_effect_data_list, _slot_datas);
            SetupEffectDataByData();
        }
        /// <summary>
        /// 戻るボタンが押された
        /// </summary>
        private void OnBackBtnTap()
        {
            // The back button does nothing itself beyond calling the registered callback.
            if (_is_locked)
            {
                return;
            }

            if (_back_btn_callback != null)
            {
                _back_btn_callback.Invoke();
            }
        }
        /// <summary>
        /// 決定ボタンが押された
        /// </summary>
        private void OnDecideBtnTap()
        {
            if (_is_locked)
            {
                return;
            }

            // Slots that are null leave 0 in their position. Other positions carry each slot's
            // CardDataId as it stands: -1 for slots left as -1 at init, 0 for a purged slot, or an
            // owned card's data id.
            long[] data_id_list = new long[SLOT_NUM];
            string end_str = string.Empty;
            if (_slot_datas != null)
            {
                // ここの配列はweb用なのでstringで上げます
                string[] data_id_str_list = new string[_slot_datas.Length];
                for (int i = 0; i < _slot_datas.Length; ++i)
                {
                    if (_slot_datas[i] == null)
                    {
                        continue;
                    }
                    data_id_str_list[i] = _slot_datas[i].CardDataId.ToString();
                    data_id_list[i] = _slot_datas[i].CardDataId;
                }
                // 数値を文字で結合
                end_str = string.Join(",", data_id_str_list);
            }

            if (_decide_btn_callback != null)
            {
                // Only the numeric array reaches the callback; what is saved or sent is decided by
                // the caller.
                _decide_btn_callback(data_id_list);
            }

        }
        /// <summary>
        /// ソートボタンが押された
        /// </summary>
        private void OnSortBtnTap()
        {
            if (_is_locked)
            {
                return;
            }

            // The window only forwards the tap. Its own sort changes only through SetSort.
            if (_sort_btn_callback != null)
            {
                _sort_btn_callback();
            }
        }
    }//EquipEquipCardListWindow
}//UI
