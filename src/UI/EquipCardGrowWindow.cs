/*
 * Drives the card growth dialog, where the player picks how many of each of three experience items
 * to spend. The panel previews the resulting level, gauge, effects and cost before handing the
 * choice to a callback. Create finds the labels, buttons, item rows, effect slots and tween groups
 * under the panel. InitData loads the card and the held item counts, then runs the item, card and
 * decide-button refreshes, and each plus or minus tap changes one use count and reruns those three
 * refreshes. Show toggles a half-black backdrop, and Destroy tears everything down before calling
 * the base class.
 */
using UnityEngine;
using System.Collections.Generic;
using brivovio;

namespace UI{
    /// <summary>
    /// 装備：カード：成長画面
    /// </summary>
    public class EquipCardGrowWindow : PanelBase, UI.Equip.IFinalReset
    {
        //
        // Static
        //

        public delegate void GrowDecideCallback(long card_data_id, int[] use_item_nums);


        //
        // Inner
        //

        // 戻るボタンが押されたさいのコールバック
        VoidDelegeteCallback _back_btn_callback;
        // 成長決定ボタンが押されたさいのコールバック
        GrowDecideCallback _grow_btn_callback;
        // depth
        int _depth;

        // 効果オブジェクト：最大4つ
        const int EFFECT_OBJ_NUM = 4;
        /// <summary>
        /// Up to four effect slots, found as effect01 to effect04; a missing node leaves its entry
        /// null.
        /// </summary>
        UI.Equip.CarGrowEffectObj[] _effect_objs;
        // 現在のカードのLv
        UILabel _lv_before_label;
        // 成長後のカードのLv
        UILabel _lv_after_label;
        // 経験値のバー
        UISprite _exp_bar_sp;
        // 決定ボタンの上の数値
        UILabel _deceide_btn_num_label;
        // 次のレベルまでの経験値・際限の場合は０
        UILabel _exp_num_label;
        // 決定ボタン
        UIButton _deceide_btn;
        // アイテム：成長ボタン
        readonly int[] ITEM_OBJ_IDS = { 10, 11, 12 };
        /// <summary>
        /// One row per entry of ITEM_OBJ_IDS, sharing its index with _use_item_nums and
        /// _have_item_nums.
        /// </summary>
        UI.Equip.CardGrowItemUI[] _item_uis;
        // カード詳細
        UI.Equip.CardImageAssigner _card_detail;

        // Lvが次の段階に進んだときのアニメ
        List<UITweener> _lvup_animes;
        // カードステージアニメ
        List<UITweener> _stage_animes;
        // Lvが進んでないとき
        List<UITweener> _not_lvup_animes;

        // 経験値のバー
        Color _init_bar_color = Color.white;
        // バー：Lvアップで点滅
        List<UITweener> _lvup_bar_animes;

        long _card_data_id;
        int _card_lid;
        // 現在の累積経験値
        int _now_total_exp;
        /// <summary>
        /// Chosen count per item, indexed like ITEM_OBJ_IDS; replaced by a new array on every
        /// InitData.
        /// </summary>
        int[] _use_item_nums;
        int[] _have_item_nums;
        /// <summary>
        /// Held count of item 1, the budget that the decide button's total cost is checked against.
        /// </summary>
        int _have_cost_item_num;

        // 表示しているかどうか
        bool _is_show;


        //
        // Method
        //

        #region general
        /// <summary>
        /// 生成
        /// </summary>
        public override void Create(GameObject go)
        {
            // Clears any earlier set-up so Create can run again on a reused object.
            Destroy();

            base.Create(go);

            // depth
            if(_panel != null)
            {
                var panel = _panel.GetComponent<UIPanel>();
                if(panel != null)
                {
                    // Kept for Show, which places the half-black backdrop one depth below this
                    // panel.
                    _depth = panel.depth;
                }
            }

            // 表記設定
            OutGameMessage.setMsgData(_panel, "GameObject/header_lv/title", 3988);		// LV
            OutGameMessage.setMsgData(_panel, "GameObject/header_effect/title", 4041);	// 効果
            OutGameMessage.setMsgData(_panel, "GameObject/lv_arrow", 4046);				// →
            OutGameMessage.setMsgData(_panel, "GameObject/exp_next", 1904);				// 次のLVまで
            OutGameMessage.setMsgData(_panel, "GameObject/exp", 4045);					// exp
            OutGameMessage.setLabelMessage(_panel, "GameObject/window/Description/text", (ushort)4050);		// 成長させる経験値を選んでください。
            OutGameMessage.setLabelMessage(_panel, "GameObject/window/decide_btn/x", (ushort)4051);			// 	×
            OutGameMessage.setLabelMessage(_panel, "GameObject/window/decide_btn/go", (ushort)4052);			// 	成長させる		

            // カード詳細
            UISprite detail_sp = TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "GameObject/card_L");
            if(detail_sp != null)
            {
                detail_sp.spriteName = string.Empty;
            }

            // Lv
            _lv_before_label = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/lv_before");
            if(_lv_before_label != null)
            {
                _lv_before_label.text = string.Empty;
            }
            _lv_after_label = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/lv_after");
            if(_lv_after_label != null)
            {
                _lv_after_label.text = string.Empty;
            }

            // 次のLvまで
            _exp_bar_sp = TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "GameObject/gage_bar");
            _exp_num_label = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/exp_num");

            // 効果
            _effect_objs = new UI.Equip.CarGrowEffectObj[EFFECT_OBJ_NUM];
            for(int i = 0; i < EFFECT_OBJ_NUM; ++i )
            {
                // The two-digit format builds the names effect01 to effect04.
                var t = _panel.transform.Find("GameObject/effect" + (i + 1).ToString("D2"));// effect01
                if(t != null)
                {
                    _effect_objs[i] = new UI.Equip.CarGrowEffectObj(t);
                }
            }

            // アイテム：成長ボタン
            _item_uis = new UI.Equip.CardGrowItemUI[ITEM_OBJ_IDS.Length];
            for( int i = 0; i < ITEM_OBJ_IDS.Length; ++i )
            {
                var t = _panel.transform.Find( "GameObject/item"+(i+1).ToString("D2"));// item01
                if(t != null)
                {
                    // Each row's label is the message for that item's name id in the item table.
                    ushort name_lid = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_name( ITEM_OBJ_IDS[i] );
                    string item_name = TBsingleton<MessageManager>.Instance.GetMessage(name_lid);
                    _item_uis[i] = new UI.Equip.CardGrowItemUI(t);
                    // Row index i is handed to the row so that plus and minus taps report which
                    // use count to change.
                    _item_uis[i].Create(
                        i, 
                        item_name, 
                        new UI.Equip.CardGrowItemUI.ItemTapCallback(OnPlusBtnTap),
                        new UI.Equip.CardGrowItemUI.ItemTapCallback(OnMinusBtnTap));
                }
            }

            // 戻るボタン
            UIButton back_btn = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/btn_back");
            // 決定ボタン
            _deceide_btn = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/window/decide_btn");
            // 決定ボタンの上の数値
            _deceide_btn_num_label = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "GameObject/window/decide_btn/num");

            // 戻るボタン
            if (back_btn != null)
            {
                EventDelegate.Add(back_btn.onClick, new EventDelegate.Callback(OnBackBtnTap));
            }
            // 決定ボタン
            if(_deceide_btn != null)
            {
                EventDelegate.Add(_deceide_btn.onClick, new EventDelegate.Callback(OnGrowDecideBtnTap));
            }




            // カード詳細
            _card_detail = new UI.Equip.CardImageAssigner();
            // The detail illustration is loaded with the Detail type through the asset-bundle
            // path.
            _card_detail.Create(detail_sp, UI.Equip.CardImageAssigner.Type.Detail);


            // Lvアップ・しないアニメ
            if(_lv_after_label != null)
            {
                List<UITweener> animes = new List<UITweener>();
                TBmonoBehaviour.SearchTrnasform<UITweener>( _lv_after_label.transform, ref animes );
                // Tweens under the after-level label are split by group: group 11 plays when the
                // level would rise, group 12 when it would not.
                _lvup_animes = UITweeners.Get(animes, 11);
                _not_lvup_animes = UITweeners.Get(animes, 12);
            }

            // 経験値バー点滅　初期値取っておく
            _init_bar_color = Color.white;
            // The bar's starting colour is saved so it can be restored after the group 31 blink
            // tweens are stopped.
            if(_exp_bar_sp != null)
            {
                // 経験値バーの初期値
                _init_bar_color = _exp_bar_sp.color;
                // 経験値点滅
                {
                    List<UITweener> b_anims = new List<UITweener>();
                    TBmonoBehaviour.SearchTrnasform<UITweener>( _exp_bar_sp.transform, ref b_anims );
                    _lvup_bar_animes = UITweeners.Get(b_anims, 31);
                }
            }

            // カードステージアニメ
            {
                List<UITweener> animes = new List<UITweener>();
                TBmonoBehaviour.SearchTrnasform<UITweener>( _panel.transform, ref animes );
                // Group 51 tweens are gathered from the whole panel.
                _stage_animes = UITweeners.Get(animes, 51);
            }


            _is_show = false;
        }
        /// <summary>
        /// アニメ開始
        /// </summary>
        /// <returns>falseの場合　アニメ対象オブジェクト無しもしくは非表示状態</returns>
        public bool AnimeStart()
        {
            // カードステージアニメ
            if(_panel == null)
            {
                // Returns false when the panel is missing or inactive, or when no group 51 list
                // was built; otherwise returns true.
                return false;
            }

            if( !_panel.gameObject.activeSelf )
            {
                return false;
            }

            if(_stage_animes == null)
            {
                return false;
            }

            return true;
        }
   

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            // Reset releases the card image load before any references are cleared.
            Reset();
          
            // 効果
            _effect_objs = null;
            // 現在のカードのLv
            _lv_before_label = null;
            // 成長後のカードのLv
            _lv_after_label = null;
            // 現在の経験値
            _exp_bar_sp = null;
            // 次のレベルまでの経験値
            _exp_num_label = null;
            // 決定ボタン
            _deceide_btn = null;
            // アイテム：成長ボタン
            if (_item_uis != null)
            {
                for(int i = 0; i < _item_uis.Length; ++i )
                {
                    if(_item_uis[i] == null)
                    {
                        continue;
                    }
                    // Item rows are torn down through their own Destory before the array is
                    // dropped.
                    _item_uis[i].Destory();
                }
            }
            _item_uis = null;
            // 決定ボタンの上の数値
            _deceide_btn_num_label = null;
            // カード詳細
            if (_card_detail != null)
            {
                _card_detail.Destroy();
            }
            _card_detail = null;
            // depth
            _depth = 0;


            // Lvが次の段階に進んだときのアニメ
            _lvup_animes = null;

            // カードステージアニメ
            _stage_animes = null;

            // Lvが進んでないとき
            _not_lvup_animes = null;


            // 経験値のバー
            _lvup_bar_animes = null;
            _init_bar_color = Color.white;
  
            // その他
            _back_btn_callback = null;
            _grow_btn_callback = null;

            _is_show = false;

            // Base teardown runs last, after every reference into the panel has been cleared.
            base.Destroy();
        }

        /// <summary>
        /// リセット
        /// </summary>
        public void Reset()
        {
            // カード詳細
            if (_card_detail != null)
            {
                _card_detail.Reset();
            }

            // Only the card image and the data id are cleared; use counts and held counts stay
            // until the next InitData.
            _card_data_id = 0;
        }

        #endregion

        /// <summary> [UI.Equip.IFinalReset] </summary>
        public void FinalReset()
        {
            Reset();
        }

        /// <summary>
        /// 初期化データ
        /// </summary>
        public bool InitData(long target_card_data_id, UI.Equip.LoadingHandleCancelManage cancel_ref)
        {
            Reset();

            // The id is stored before validation, so it stays set even when the method returns
            // false.
            _card_data_id = target_card_data_id;

            UserInfoManger.CARD_DATA card_data = TBsingleton<UserInfoManger>.Instance.GetCardDataByDataid(_card_data_id);
            if(card_data == null)
            {
                return false;
            }
            // A card record with data id 0 counts as no card.
            if(card_data.dataId == 0)
            {
                return false;
            }

            // カード詳細
            _card_detail.Set(card_data.lid, cancel_ref);

            // 使用経験値アイテム数
            _use_item_nums = new int[ITEM_OBJ_IDS.Length];

            // 所持経験値アイテム
            _have_item_nums = new int[ITEM_OBJ_IDS.Length];
            // Use counts start at 0, and held counts are read fresh for each item id.
            for(int i = 0; i < ITEM_OBJ_IDS.Length; ++i )
            {
                _use_item_nums[i] = 0;
                _have_item_nums[i] = TBsingleton<UserInfoManger>.Instance.GetItemNum(ITEM_OBJ_IDS[i]);
            }

            // カードのLID
            _card_lid = card_data.lid;
            // 現在の累積経験値
            _now_total_exp = card_data.totalExp;
            // 魔心点
            _have_cost_item_num = TBsingleton<UserInfoManger>.Instance.GetItemNum( 1 );

            // Refreshes run in this order: item rows first, then the card preview, then the decide
            // button; each reads the fields set just above.
            SetupAndUpdateItemInfo();
            SetupAndUpdateCardInfo();
            SetupAndUpdateDecideBtnInfo();

            return true;
        }

        /// <summary>
        /// 決定ボタンの上の数値
        /// 決定ボタンのisEnableの設定
        /// </summary>
        void SetupAndUpdateDecideBtnInfo()
        {
            // At or above the card's maximum total experience, the button is disabled and shows 0
            // before any cost is summed.
            int max_total_exp = CardUtility.GetLvMaxTotalExp(_card_lid);
            if( _now_total_exp >= max_total_exp )
            {
                // 経験値際限だったら成長ボタンは無効にしてカウントは0
                _deceide_btn.isEnabled = false;
                _deceide_btn_num_label.text = "0";
                return;
            }

            int need_cost = _have_cost_item_num;
            int result_macciin_point = 0;

            // Total cost is the sum of each item's cost times its use count, and negative products
            // are skipped. For example, costs 5 and 10 with uses 2 and 1 give 20.
            for(int i = 0; i < ITEM_OBJ_IDS.Length; ++i )
            {
                if(i >= _use_item_nums.Length)
                {
                    continue;
                }
                int use_num = _use_item_nums[i];
                int macchinpoint = CardUtility.GetExpupCostNum( ITEM_OBJ_IDS[i] );
                int result = macchinpoint * use_num;
                if(result >= 0)
                {
                    result_macciin_point += result;
                }
                else
                {
                    // 指定経験値アイテムが不正
                }
            }

            // isEnable
            bool is_enable = true;
            // Disabled when nothing is chosen or the cost exceeds the budget: with 20 needed and
            // 15 held, 15 - 20 is negative, so the button is disabled.
            if(result_macciin_point <= 0)
            {
                is_enable = false;
            }
            else if(need_cost - result_macciin_point < 0)
            {
                is_enable = false;
            }

            if(_deceide_btn != null)
            {
                _deceide_btn.isEnabled = is_enable;
            }

            // 決定ボタンの上の数値
            if(_deceide_btn_num_label != null)
            {
                _deceide_btn_num_label.text = result_macciin_point.ToString();
            }
        }

        /// <summary>
        /// アイテム情報更新
        /// </summary>
        void SetupAndUpdateItemInfo()
        {
            if(_have_item_nums == null)
            {
                return;
            }
            if(_use_item_nums == null)
            {
                return;
            }
            if(_item_uis == null)
            {
                return;
            }

            // 成長ボタンの最大利用数
            int max_use_num = 0;
            // Without the common table the limit stays 0, and since use + 1 is then always above
            // it, every plus button ends up disabled.
            if( TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor == null) 
            {
            }
            else
            {
                max_use_num = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(
                    (int)COMMON_PARAM_TABLE_INDEX.EXP_ITEM_MAX_USE_NUM );
            }


            // 成長上限Checkの為　累積経験値の最終値
            int totalExp = _now_total_exp + GetAddTotalExp();
            // The projected total after the chosen items is compared with the card's maximum total
            // experience, so the plus buttons lock once the cap is reached.
            int maxExp = CardUtility.GetLvMaxTotalExp(_card_lid);

            for(int i = 0; i < ITEM_OBJ_IDS.Length; ++i )
            {
                if(_item_uis[i] == null)
                {
                    continue;
                }
                if(i >= _have_item_nums.Length)
                {
                    continue;
                }
                if(i >= _use_item_nums.Length)
                {
                    continue;
                }
       
                // 所持数
                bool item_enable = (_have_item_nums[i]) > 0 ? true : false;
                // The row is enabled only when at least one of its item is held.
                _item_uis[i].Init( item_enable, _have_item_nums[i] );


                // pluse ボタンが押せるかどうか
                bool is_pluse_enable = true;
                // Plus is disabled, checked in this order, when none is held, when all held items
                // are already chosen (held 5, used 5), when the projected total reaches the
                // maximum, or when one more would exceed the per-item use limit.
                if(_have_item_nums[i] <= 0)
                {
                    // アイテム持ってない
                    is_pluse_enable = false;
                }
                else if( _have_item_nums[i] - _use_item_nums[i] <= 0 )
                {
                    // 持ってるアイテムよりも多く消費設定できない
                    is_pluse_enable = false;
                }
                else if(totalExp >= maxExp) {
                    // カードのLvが上限に達している場合plusボタンはできなくする
                    is_pluse_enable = false;
                }else if(max_use_num < (_use_item_nums[i] + 1))
                {
                    is_pluse_enable = false;
                }

                //
                // plusボタン個数表示フラグ
                //
                bool is_plus_num_visible = true;
                // The count is shown only when the item is held and at least one is chosen.
                if(_have_item_nums[i] <= 0)
                {
                    // アイテム持ってない
                    is_plus_num_visible = false;
                }
                else if(_use_item_nums[i] < 1)
                {
                    // アイテム未選択
                    is_plus_num_visible = false;
                }

                _item_uis[i].SetData( _use_item_nums[i], is_pluse_enable, is_plus_num_visible );
    	
            }
        }

        /// <summary>
        /// 加算経験値を取得
        /// </summary>
        int GetAddTotalExp()
        {
            if(_use_item_nums == null)
            {
                return 0;
            }

            int res_add_total_exp = 0;
            for(int i = 0; i < ITEM_OBJ_IDS.Length; ++i )
            {
                if(i >= _use_item_nums.Length)
                {
                    continue;
                }
                int use_num = _use_item_nums[i];
                // Each item's experience times its use count is added; for example, 100 exp with 3
                // used adds 300. Negative products are skipped.
                int exp = CardUtility.GetAddExp( ITEM_OBJ_IDS[i] );
                int res = exp * use_num;
                if(res >= 0)
                {
                    res_add_total_exp += res;
                }
                else
                {
                    // 指定経験値アイテムが不正
                }
            }
            return res_add_total_exp;
        }
   
        /// <summary>
        /// カード情報のセットアップと更新
        /// </summary>
        void SetupAndUpdateCardInfo()
        {
            int card_lid = _card_lid;
            int before_total_exp = _now_total_exp;			// 成長前累積経験値
            // The preview level is computed from the current total plus the experience of all
            // chosen items.
            int after_total_exp = before_total_exp + GetAddTotalExp();	// 成長後累積経験値
            int before_lv = CardUtility.GetLv( card_lid, before_total_exp);	// 成長前のレベル
            int after_lv = CardUtility.GetLv( card_lid, after_total_exp);	// 成長後のレベル
            // A positive next-level total means the card can still level, and 0 is treated as
            // maximum level; a negative value updates neither the number nor the bar.
            int nextLvTotalExp = CardUtility.GetNextLvTotalExp( card_lid, after_total_exp);	// Lvアップに必要な累積経験値

            // 次のレベルまでの経験値のセット
            if(nextLvTotalExp > 0)
            {
                // 次のレベルまでの経験値
                int nextLvExp = nextLvTotalExp - after_total_exp;

                // The remaining experience shows 0 instead of a negative number.
                if(_exp_num_label != null)
                {
                    // 残りexp
                    if(nextLvExp > 0)
                    {
                        _exp_num_label.text = nextLvExp.ToString();
                    }
                    else
                    {
                        _exp_num_label.text = "0";
                    }
                }
    	
                // ゲージを現在のLv内の経験値にあわせる
                int nowLv = CardUtility.GetLv( _card_lid , after_total_exp) - 1;
                // The value returned for the level below the preview level is the lower end of the
                // gauge band. With 100 there, 250 for the next level and a total of 175, the fill
                // is 75 / 150 = 0.5.
                int nowLvNextExp = CardUtility.GetNextLvTotalExpByCardLid( card_lid, nowLv );
                float per = (float)(after_total_exp - nowLvNextExp) / (float)(nextLvTotalExp - nowLvNextExp);
                if(_exp_bar_sp != null)
                {
                    _exp_bar_sp.fillAmount = per;
                }
    	
                // Below maximum level the blink is stopped and the bar colour restored, because a
                // stopped tween keeps its last colour.
                UI.Equip.Common.ListAnimeSet(_lvup_bar_animes, false );
                // バー：Lvアップで点滅
                if(_exp_bar_sp != null)
                {
                    _exp_bar_sp.color = _init_bar_color;
                }
            }
            else if(nextLvTotalExp == 0)
            {
                // MAXレベル表示
                if(_exp_num_label != null)
                {
                    _exp_num_label.text = "0";
                }

                // バー：Lvアップで点滅
                UI.Equip.Common.ListAnimeSet(_lvup_bar_animes, true );
                if(_exp_bar_sp != null)
                {
                    // At maximum level the bar is full and the group 31 blink plays.
                    _exp_bar_sp.fillAmount = 1.0f;
                }
            }
    	
            // LV
            if(_lv_before_label != null)
            {
                _lv_before_label.text = before_lv.ToString();
            }
            if(_lv_after_label != null)
            {
                _lv_after_label.text = after_lv.ToString();
            }
    	
            //Lvが進む場合はアニメ再生
            if(after_lv > before_lv)
            {
                // Exactly one of the two level tween groups plays: group 11 when the preview level
                // is higher, group 12 otherwise.
                UI.Equip.Common.ListAnimeSet(_lvup_animes, true );
                UI.Equip.Common.ListAnimeSet(_not_lvup_animes, false );
            }
            else
            {
                UI.Equip.Common.ListAnimeSet(_lvup_animes, false );
                UI.Equip.Common.ListAnimeSet(_not_lvup_animes, true );
            }
    	
            // 効果
            CardUtility.EffectData[] before_effects = CardUtility.GetEffectData( new CardUtility.CardData( card_lid, before_lv) );
            CardUtility.EffectData[] after_effects = CardUtility.GetEffectData( new CardUtility.CardData( card_lid, after_lv) );
            // Slot i shows the before-level effect with the after-level value. Slots past either
            // array's length, or every slot when either array is null, are shown as empty.
            for(int i = 0; i < _effect_objs.Length; ++i)
            {
                var _card_effect_obj = _effect_objs[i];
                if(_card_effect_obj != null)
                {
                    if( before_effects != null && after_effects != null
                       && i < before_effects.Length && i < after_effects.Length ) {
                        CardUtility.EffectData card_effect_data  = before_effects[i];
                        CardUtility.EffectData card_effect_data2 = after_effects[i];
                        if( before_effects != null && after_effects != null ) {
                            _card_effect_obj.SetEffectEnable( card_effect_data, card_effect_data2.value );
                        }
                    }
                    else
                    {
                        _card_effect_obj.SetNoneEnable();
                    }
                }
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        public override void Show(bool hide = false, int option = 0)
        {
            // Acts only on a real change, that is, showing while hidden or hiding while shown;
            // repeated calls with the same flag do nothing.
            if(_is_show == hide)
            {
                if(!hide)
                {
                    // The half-black backdrop goes one depth below this panel.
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

        void OnPlusBtnTap(int index)
        {
            // Changes one use count by index, then reruns the same three refreshes as InitData in
            // the same order.
            _use_item_nums[index] = _use_item_nums[index]+1;
            SetupAndUpdateItemInfo();
            SetupAndUpdateCardInfo();
            SetupAndUpdateDecideBtnInfo();
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( 1 );
        }

        void OnMinusBtnTap(int index)
        {
            // Lowers the count for the tapped row and refreshes in the same way as a plus tap.
            _use_item_nums[index] = _use_item_nums[index]-1;
            SetupAndUpdateItemInfo();
            SetupAndUpdateCardInfo();
            SetupAndUpdateDecideBtnInfo();
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( 1 );
        }

        /// <summary>
        /// 戻るボタンのコールバックを設定.
        /// </summary>
        public void SetBackBtnCallback(VoidDelegeteCallback callback)
        {
            // With a null callback, the back tap does nothing.
            _back_btn_callback = callback;
        }
        /// <summary>
        /// 成長決定ボタンのコールバックを設定.
        /// </summary>
        public void SetGrowDecideBtnCallback(GrowDecideCallback callback)
        {
            _grow_btn_callback = callback;
        }
        /// <summary>
        /// 戻るボタンが押された
        /// </summary>
        void OnBackBtnTap()
        {
            if(_back_btn_callback != null)
            {
                _back_btn_callback();
            }
        }
        /// <summary>
        /// 成長決定ボタンが押された
        /// </summary>
        void OnGrowDecideBtnTap()
        {
            if(_grow_btn_callback != null)
            {
                // The callback receives the live use-count array, not a copy; a later InitData
                // allocates a new array, so the handed array is not overwritten by it.
                _grow_btn_callback(_card_data_id, _use_item_nums);
            }
        }
    }
}
