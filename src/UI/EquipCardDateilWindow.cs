/*
 * Shows a detail dialog for one owned card. Create finds the panel's labels, gauge, effect slots,
 * comment block and buttons, and wires the back, grow and card-tap handlers. InitData then fills
 * them from the user's card record and the card parameter tables for a given card data id. The id
 * that InitData stores is what the grow and card-tap callbacks receive, so those buttons only
 * report a real card after a successful InitData. Show toggles the panel together with a
 * half-black backdrop drawn one depth below it, and Create calls Destroy first so it can be run
 * again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UI.Equip;
using brivovio;



namespace UI
{
    public class EquipCardDateilWindow : PanelBase,IFinalReset
    {
        public delegate void CardCallback(long card_data_id);

        VoidDelegeteCallback _back_btn_callback = null;
        CardCallback _decide_btn_callback = null;
        CardCallback _card_tap_callback = null;

        UISprite _exp_bar_sp = null;
        UILabel _exp_num_label = null;
        UILabel _lv_num_label = null;
        UILabel _card_name_label = null;

        UIButton _grow_btn = null;

        GameObject _costume_icon_go = null;

        /// <summary>
        /// There are four slots, effect01 to effect04. Slot 0 is for the TP effect and slots 1 to 3
        /// show level effects.
        /// </summary>
        const int EFFECT_OBJ_NUM = 4;
        CarDateilEffectObj[] _effect_objs=null;

        UILabel _comment_txt_label = null;

        List<UITweener> _comment_none_animes = null;
        List<UITweener> _comment_exist_animes = null;
        UIEventListener _card_liner = null;

        GameObject _comment_go = null;

        // 外部処理呼出用//
        long _card_data_id =0;
        // 外部処理呼出用//

        bool _is_show = false;

        /// <summary>
        /// Holds the large card image shown in card_L; Reset resets it and Destroy destroys it.
        /// </summary>
        CardImageAssigner _card_detail = null;
         int _depth=0; //閉じる時の描画順（以前の深度を保存）
        public EquipCardDateilWindow()
        {
        
            
        }

        public override void Create(GameObject go)
        {
            Destroy();
            base.Create(go);

            if (_panel != null)
            {
                UIPanel panel = _panel.GetComponent<UIPanel>();
                if(panel != null)
                {
                    // The depth is captured here so that Show can place the backdrop at _depth -
                    // 1, behind this panel.
                    _depth = panel.depth;
                }
            }
            OutGameMessage.setMsgData(_panel, "GameObject/plate/exp_next", 1904);
            OutGameMessage.setMsgData(_panel, "GameObject/plate/exp", 4045);
            OutGameMessage.setMsgData(_panel, "GameObject/plate/header_lv/title", 3988);
            OutGameMessage.setMsgData(_panel, "GameObject/plate/header_effect/title", 4041);
            OutGameMessage.setMsgData(_panel, "GameObject/plate/comment/header_comment/title", 4042);

            OutGameMessage.setLabelMessage(_panel, "GameObject/window/com_btn_003/Txt_btn1", 4048);
            

            _exp_bar_sp = _panel.transform.SearchAssignPass<UISprite>("GameObject/plate/gage_bar");
            _exp_num_label = _panel.transform.SearchAssignPass<UILabel>("GameObject/plate/exp_num");
            _lv_num_label = _panel.transform.SearchAssignPass<UILabel>("GameObject/plate/lv");
            _card_name_label = _panel.transform.SearchAssignPass<UILabel>("GameObject/window/Description/cardname");
            _costume_icon_go = _panel.transform.SearchAssignPass("GameObject/window/Description/dif");

            // The sell button exists in the layout but is always hidden in this window.
            UIButton sell_btn = _panel.transform.SearchAssignPass<UIButton>("GameObject/window/com_btn_002");
            if (sell_btn != null)
            {
                sell_btn.gameObject.SetActive(false);
            }

            _grow_btn = _panel.transform.SearchAssignPass<UIButton>("GameObject/window/com_btn_003");

            UIButton back_btn = _panel.transform.SearchAssignPass<UIButton>("GameObject/window/btn_back");
            UISprite card_detail_sp = _panel.transform.SearchAssignPass<UISprite>("GameObject/card_L");
            if (card_detail_sp != null)
            {
                // The sprite name is cleared before the image assigner takes over, so no sprite
                // left over from the prefab shows.
                card_detail_sp.spriteName = string.Empty;
            }

            _effect_objs = new CarDateilEffectObj[EFFECT_OBJ_NUM];

            for (int i = 0; i < EFFECT_OBJ_NUM; i++)
            {
                // ToString("D2") pads the number to two digits, so i = 0 finds effect01 and i = 3
                // finds effect04. A missing child leaves its slot null, and SetupEffectData skips
                // null slots.
                Transform trans = _panel.transform.Find("GameObject/plate/effect" + (i + 1).ToString("D2"));
                if (trans != null)
                {
                    _effect_objs[i] = new CarDateilEffectObj(trans);
                }
            }

            _comment_go = _panel.transform.SearchAssignPass("GameObject/plate/comment");
            _comment_txt_label = _panel.transform.SearchAssignPass<UILabel>("GameObject/plate/comment/comment_txt");
            List<UITweener> _comment_animes = new List<UITweener>();
            // Every tween under the panel is collected first. Only the NONE_COMMENT and
            // COMMENT_EXIST patterns are kept, and InitData plays one of the two groups depending
            // on rarity.
            _panel.transform.SearchTrnasform<UITweener>(ref _comment_animes);
            _comment_none_animes = new List<UITweener>();
            _comment_none_animes.AddRange(UITweeners.Get(_comment_animes, (int)PATTERN_EQUIP_CARDDETAIL.NONE_COMMENT));
            _comment_exist_animes = new List<UITweener>();
            _comment_exist_animes.AddRange(UITweeners.Get(_comment_animes, (int)PATTERN_EQUIP_CARDDETAIL.COMMENT_EXIST));


            _card_detail = new CardImageAssigner();
            _card_detail.Create(card_detail_sp, CardImageAssigner.Type.Detail, null, "card_L_empty");

            if (card_detail_sp != null)
            {
                // A tap on the card sprite reports the current card id through OnCardTap.
                _card_liner = UIEventListener.Get(card_detail_sp.gameObject);
                _card_liner.onClick += OnCardTap;
            }

            if (back_btn != null)
            {
                EventDelegate.Add(back_btn.onClick, OnBackBtnTap);
            }

            if (_grow_btn != null)
            {
                EventDelegate.Add(_grow_btn.onClick, OnDecideBtnTap);
            }
            
            // The panel starts hidden, so the first Show(false) is the call that plays the
            // backdrop in.
            _is_show = false;
        }

        public override void Destroy()
        {
            // Reset runs while _card_detail still exists, so the image is reset before it is
            // destroyed. Only after that are the references dropped and base.Destroy called.
            Reset();
            _back_btn_callback = null;
            _decide_btn_callback = null;
            _grow_btn = null;
            _card_tap_callback = null;

            _exp_bar_sp = null;
            _exp_num_label = null;
            _lv_num_label = null;
            _card_name_label = null;
            _costume_icon_go = null;
            _effect_objs = null;
            _comment_txt_label = null;
            _comment_none_animes = null;
            _comment_exist_animes = null;
            _card_liner = null;
            _comment_go = null;
            
            if (_card_detail != null)
            {
                _card_detail.Destroy();
            }

            _card_detail = null;
            _depth = 0;
            _is_show = false;

            base.Destroy();
        }

        // リセット //
        public void Reset()
        {
            if (_card_detail != null)
            {
                _card_detail.Reset();
            }
          
            // Until InitData stores a new id, the grow and card-tap callbacks report 0.
            _card_data_id = 0;
        }

        public void FinalReset()
        {
            // This is the IFinalReset hook. It clears the card state like Reset but keeps the
            // widget references.
            Reset();
        }

        /// <summary>
        /// Returns false when the card record is missing, its dataId is 0, the card table is
        /// unavailable, or lid lies outside 0 to GetSize() - 1. By then the grow button state and
        /// the stored id are already set, but nothing else has been filled in.
        /// </summary>
        public bool InitData(long target_card_data_id, bool is_exchage, LoadingHandleCancelManage cancel_ref)
        {
            Reset();
            if (_grow_btn != null)
            {
                // is_exchage only decides whether the grow button can be pressed.
                _grow_btn.isEnabled = is_exchage;
            }
            _card_data_id = target_card_data_id;

            UserInfoManger.CARD_DATA userCard = TBsingleton<UserInfoManger>.Instance.GetCardDataByDataid(_card_data_id);
            if (userCard == null)
            {
                return false;
            }
            if (userCard.dataId == 0)
            {
                return false;
            }

            if (TBsingleton<TBDBManager>.Instance._cardParamAccessor == null)
            {
                return false;
            }
            if (userCard.lid < 0 || userCard.lid >= TBsingleton<TBDBManager>.Instance._cardParamAccessor.GetSize())
            {
                return false;
            }

            // Loads the card image by lid; cancel_ref is handed on with the request.
            _card_detail.Set(userCard.lid, cancel_ref);


            if (_card_name_label != null)
            {
                ushort card_name_id = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_name(userCard.lid);

                _card_name_label.text = TBsingleton<MessageManager>.Instance.GetMessage(card_name_id);
            }

            int costume = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_costume(userCard.lid);
            bool is_costume = false;
            // Any nonzero costume value shows the costume icon.
            if (costume != 0)
            {
                is_costume = true;
            }
            else
            {
                is_costume = false;
            }
            if (_costume_icon_go != null)
            {
                _costume_icon_go.SetActive(is_costume);
            }


            if (_lv_num_label != null)
            {
                _lv_num_label.text = CardUtility.GetLv(userCard.lid, userCard.totalExp).ToString();
            }

            // コメント
            int rarity = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_rarity(userCard.lid);
            // The rarity threshold comes from the common key-value table. A card at or above it
            // shows its comment text: rarity 4 against a threshold of 4 shows the comment, while
            // rarity 3 hides the block.
            int comment_rarity = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value((uint)CommomKeyLock2.EQUIP_CARD_COMMENT_RARITY);

            if (rarity >= comment_rarity)
            {//コメントを表示
                ListAnimeSet(_comment_exist_animes, true);
                ListAnimeSet(_comment_none_animes, false);

                if (_comment_go != null)
                {
                    _comment_go.SetActive(true);
                }

                if (_comment_txt_label != null)
                {
                    ushort comment = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_comment(userCard.lid);
                    _comment_txt_label.text = TBsingleton<MessageManager>.Instance.GetMessage(comment);
                }
            }
            else
            {//コメントなし
                ListAnimeSet(_comment_exist_animes, false);
                ListAnimeSet(_comment_none_animes, true);
                if (_comment_go != null)
                {
                    _comment_go.SetActive(false);
                }
            }
            

            // A positive result is the total exp at which the next level begins. Zero is handled
            // as no further level, with 0 remaining and a full gauge. A negative result leaves the
            // exp label and the gauge as they were.
            int next_lv_total_exp = CardUtility.GetNextLvTotalExp(userCard.lid, userCard.totalExp);

            if (next_lv_total_exp > 0)
            {
                int next_lv_difference = next_lv_total_exp - userCard.totalExp;

                if (_exp_num_label != null)
                {
                    _exp_num_label.text = next_lv_difference.ToString();
                }

                // Level minus one is passed to get the total exp at which the current level began,
                // which serves as the gauge's start.
                int cur_lv = CardUtility.GetLv(userCard.lid, userCard.totalExp) - 1;

                int p_lv_total_exp = CardUtility.GetNextLvTotalExpByCardLid(userCard.lid, cur_lv);



                // This is the fraction of the way through the current level. With a start of 100,
                // the next level at 300 and totalExp 150, the gauge fills to (150 - 100) / (300 -
                // 100) = 0.25 and the label shows 150 remaining.
                float ex_per = (float)(userCard.totalExp - p_lv_total_exp) / (float)(next_lv_total_exp - p_lv_total_exp);

                if (_exp_bar_sp != null)
                {
                    _exp_bar_sp.fillAmount = ex_per;
                }

            }
            else if(next_lv_total_exp == 0)
            {
                if (_exp_num_label != null)
                {
                    _exp_num_label.text = "0";
                }

                if (_exp_bar_sp != null)
                {
                    _exp_bar_sp.fillAmount = 1f;
                }
            }
            else
            {
                //エラー
            }

            // Effect slots are filled last, after _card_data_id is stored, because SetupEffectData
            // looks the card up again by that id.
            SetupEffectData();

            return true;
        }
        /// <summary>
        /// Slot 0 shows the card's TP value when the card has a TP effect. Each slot i from 1 up
        /// shows effect_data[i - 1] for the current level. Any slot without data, including slot 0
        /// on a card with no TP effect, is switched to its empty look.
        /// </summary>
        void SetupEffectData()
        {
            UserInfoManger.CARD_DATA userCard = TBsingleton<UserInfoManger>.Instance.GetCardDataByDataid(_card_data_id);
            if(userCard == null)
            {
                return;
            }
            if(_effect_objs == null)
            {
                return;
            }
            bool have_tp_effect = CardUtility.HaveTpEffect(userCard.lid);

            int lv = CardUtility.GetLv(userCard.lid,userCard.totalExp);
            // The effect data depends on the level, which is computed from totalExp the same way
            // as the level label.
            CardUtility.EffectData[] effect_data = CardUtility.GetEffectData(new CardUtility.CardData(userCard.lid,lv));

            for(int i = 0; i < _effect_objs.Length;i++)
            {
                 CarDateilEffectObj obj = _effect_objs[i];
                
                if(obj != null)
                {
                    if(i == 0)
                    {
                        if(have_tp_effect)
                        {
                            obj.SetTpEnable(userCard.tp);
                            continue;
                        }
                    }
                    else if(effect_data != null && i-1 < effect_data.Length && i-1 >= 0)
                    {                    
                        CardUtility.EffectData data = effect_data[i-1];
                        if(effect_data!=null)
                        {
                            obj.SetEffectEnable(data);
                            continue;
                        }
                    }
                    obj.SetNoneEnable();
                }
            }
        }

        public override void Show(bool hide=false, int option=0)
        {
            // The method acts only when the request changes the state. Calling hide false while
            // hidden plays the backdrop in and shows the panel, and hide true while shown plays it
            // out and hides the panel. Repeating the same value does nothing.
            if(_is_show == hide)
            {
                if(hide == false)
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

        public override void Update()
        {
            base.Update();
        }

        public void SetBackBtnCallback(VoidDelegeteCallback callback)
        {
            _back_btn_callback = callback;
        }

        public void SetDecideBtnCallback(CardCallback callback)
        {
            _decide_btn_callback = callback;
        }
        public void SetCardTapCallback(CardCallback callback)
        {
            _card_tap_callback = callback;
        }

        /// <summary>
        /// When playing, each tween is enabled and played toward its end. When not playing, it is
        /// disabled where it stands without being reset.
        /// </summary>
        void ListAnimeSet(List<UITweener> list, bool play)
        {
            if (list == null)
            {
                return;
            }

            for (int i = 0; i < list.Count; i++)
            {
                UITweener tween = list[i];
                if (tween == null)
                {
                    continue;
                }

                if (play)
                {
                    tween.enabled = true;
                    tween.PlayForward();
                }
                else
                {
                    tween.enabled = false;
                }
            }
        }

        void OnBackBtnTap()
        {
            if (_back_btn_callback != null)
            {
                _back_btn_callback();
            }
        }

        void OnDecideBtnTap()
        {
            if (_decide_btn_callback != null)
            {
                // Passes the id stored by InitData, or 0 after Reset.
                _decide_btn_callback(_card_data_id);
            }
        }

        /// <summary>
        /// go is the tapped card sprite and is not used; the stored id is reported instead.
        /// </summary>
        void OnCardTap(GameObject go)
        {

            if (_card_tap_callback != null)
            {
                _card_tap_callback(_card_data_id);
            }
        }
    }
    
}
