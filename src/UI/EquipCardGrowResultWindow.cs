/*
 * Shows the result dialog after a card growth. InitData compares the card's total exp from before
 * the growth, which is passed in, with the total exp now held in the user's card record. It then
 * fills the before and after level labels, the exp gauge and remaining exp, the title sprite, and
 * four effect slots that pair each old effect with its new value. Create locates the widgets and
 * binds the OK button, which reports to the callback given to SetOkBtnCallback. Show toggles the
 * panel with a half-black backdrop one depth below it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UI.Equip;
using brivovio;

namespace UI
{
    public class EquipCardGrowResultWindow : PanelBase,IFinalReset
    {
        VoidDelegeteCallback _ok_btn_callback = null;
         int _depth=0; //閉じる時の描画順（以前の深度を保存）

        /// <summary>
        /// The slots are effect01 to effect04, and slot i shows effect index i at both the old and
        /// the new level.
        /// </summary>
        const int EFFECT_OBJ_NUM = 4;
        CarGrowEffectObj[] _effect_objs = null;

        UILabel _lv_before_label = null;
        UILabel _lv_after_label = null;
        UISprite _exp_bar_sp = null;
        UILabel _exp_num_label = null;

        UIButton _ok_btn = null;
        UISprite _title_sp = null;

        bool _is_show = false;
        public EquipCardGrowResultWindow()
        {

        }

        public override void Create(GameObject go)
        {
            Destroy();
            base.Create(go);

            if (_panel != null)
            {
                UIPanel panel = _panel.GetComponent<UIPanel>();
                if (panel != null)
                {
                    // The depth is kept so that Show can draw the backdrop at _depth - 1.
                    _depth = panel.depth;
                }
            }
            OutGameMessage.setMsgData(_panel, "animation/header_lv/title", 3988);
            OutGameMessage.setMsgData(_panel, "animation/header_effect/title", 4041);
            OutGameMessage.setMsgData(_panel, "animation/Container/lv_arrow", 4046);
            OutGameMessage.setMsgData(_panel, "animation/Container/exp_next", 1904);
            OutGameMessage.setMsgData(_panel, "animation/Container/exp", 4045);
            OutGameMessage.setLabelMessage(_panel, "animation/com_btn_C/Txt_btn_C", 4049);


            _effect_objs = new CarGrowEffectObj[EFFECT_OBJ_NUM];

            for (int i = 0; i < EFFECT_OBJ_NUM; i++)
            {
                Transform trans = _panel.transform.Find("animation/effect" + (i + 1).ToString("D2"));
                if (trans != null)
                {
                    _effect_objs[i] = new CarGrowEffectObj(trans);
                }
            }

            _lv_before_label = _panel.transform.SearchAssignPass<UILabel>("animation/Container/lv_before");
            if (_lv_before_label != null)
            {
                // Both level labels start blank until InitData fills them.
                _lv_before_label.text = string.Empty;
            }

            _lv_after_label = _panel.transform.SearchAssignPass<UILabel>("animation/Container/lv_after");
            if (_lv_after_label != null)
            {
                _lv_after_label.text = string.Empty;
            }

            _exp_bar_sp = _panel.transform.SearchAssignPass<UISprite>("animation/Container/gage_bar");
            _exp_num_label = _panel.transform.SearchAssignPass<UILabel>("animation/Container/exp_num");

            _title_sp = _panel.transform.SearchAssignPass<UISprite>("animation/title");

            _ok_btn = _panel.transform.SearchAssignPass<UIButton>("animation/com_btn_C");
            if (_ok_btn != null)
            {
                EventDelegate.Add(_ok_btn.onClick, OnOkBtnTap);
            }

            _is_show = false;
        }

        public override void Destroy()
        {

            // Reset clears nothing in this window; the widget references are dropped and
            // base.Destroy runs last.
            Reset();

            _effect_objs = null;

            _lv_before_label = null;
            _lv_after_label = null;
            _exp_bar_sp = null;
            _exp_num_label = null;

            _ok_btn = null;
            _depth = 0;
            _title_sp = null;
            _is_show = false;
            base.Destroy();
        }

        // リセット //
        public void Reset()
        {

        }
        public void FinalReset()
        {
            Reset();
        }

        /// <summary>
        /// pre_total_exp is the card's total exp before the growth. Returns false only when the
        /// card record is missing or its dataId is 0.
        /// </summary>
        public bool InitData(long target_card_data_id, int pre_total_exp)
        {
            Reset();


            UserInfoManger.CARD_DATA userCard = TBsingleton<UserInfoManger>.Instance.GetCardDataByDataid(target_card_data_id);
            if (userCard == null)
            {
                return false;
            }
            if (userCard.dataId == 0)
            {
                return false;
            }

            int card_lid = userCard.lid;
            int pre_card_total_exp = pre_total_exp;
            int cur_card_total_exp = userCard.totalExp;

            // Both levels use the same lid, so any difference between them comes only from the two
            // exp totals.
            int pre_lv = CardUtility.GetLv(card_lid, pre_card_total_exp);
            int cur_lv = CardUtility.GetLv(card_lid, cur_card_total_exp);


            
            int next_lv_total_exp = CardUtility.GetNextLvTotalExp(card_lid, cur_card_total_exp);

            if (next_lv_total_exp > 0)
            {
                int next_lv_difference = next_lv_total_exp - cur_card_total_exp;

                if (_exp_num_label != null)
                {
                    // The remaining exp is never shown below 0.
                    if (next_lv_difference > 0)
                    {
                        _exp_num_label.text = next_lv_difference.ToString();
                    }
                    else
                    {
                        _exp_num_label.text = "0";
                    }
                }

                // Level minus one gives the total exp at which the current level began. For
                // example, a start of 100, the next level at 300 and a current total of 250 fill
                // the gauge to (250 - 100) / 200 = 0.75, with 50 remaining.
                int p_cur_lv = CardUtility.GetLv(card_lid, cur_card_total_exp) - 1;

                int p_lv_total_exp = CardUtility.GetNextLvTotalExpByCardLid(card_lid, p_cur_lv);



                float ex_per = (float)(cur_card_total_exp - p_lv_total_exp) / (float)(next_lv_total_exp - p_lv_total_exp);

                if (_exp_bar_sp != null)
                {
                    _exp_bar_sp.fillAmount = ex_per;
                }

            }
            else if(next_lv_total_exp == 0)
            {
                // When the result is zero, only the remaining label is set to 0; the gauge keeps
                // its previous fill.
                if (_exp_num_label != null)
                {
                    _exp_num_label.text = "0";
                }
            }
            else
            {
                //エラー
            }
            
            if (_lv_before_label != null)
            {
                _lv_before_label.text = pre_lv.ToString();
            }

            // Any increase from pre_lv to cur_lv counts as a level-up. Equal levels count as
            // growth without a level-up.
            bool lv_up = false;
            if (cur_lv > pre_lv)
            {
                lv_up = true;
            }
            else
            {
                lv_up = false;
            }

            if (_title_sp != null)
            {
                // The sprite name is kept up to its last underscore and the suffix is swapped. A
                // name such as base_titleGrow becomes base_titleLvup on a level-up, and the
                // reverse happens otherwise.
                string update_text = _title_sp.spriteName;
                int index = update_text.LastIndexOf("_");
                string prefex = update_text.Remove(index);
                _title_sp.spriteName = (lv_up) ? prefex + "_titleLvup" : prefex + "_titleGrow";
            }

            if (_lv_after_label != null)
            {
                if (lv_up)
                {
                    // On a level-up, the new level is formatted through message 2667 instead of
                    // being shown as the plain number.
                    OutGameMessage.setLabelMessage(_lv_after_label.gameObject, string.Empty, OutGameMessage.getMsgData(2667, cur_lv.ToString()));
                }
                else
                {
                    OutGameMessage.setLabelMessage(_lv_after_label.gameObject, string.Empty, cur_lv.ToString());
                }
            }


            // Effect data is looked up for both levels so that each slot can show the old effect
            // next to its new value.
            CardUtility.EffectData[] pre_effect_data = CardUtility.GetEffectData(new CardUtility.CardData(card_lid, pre_lv));
            CardUtility.EffectData[] cur_effect_data = CardUtility.GetEffectData(new CardUtility.CardData(card_lid, cur_lv));

            for (int i = 0; i < _effect_objs.Length; i++)
            {
                CarGrowEffectObj obj = _effect_objs[i];

                if (obj != null)
                {
                    // A slot is filled only when both arrays have an entry at i; otherwise it
                    // switches to its empty look.
                    if (pre_effect_data != null && cur_effect_data != null && (i < pre_effect_data.Length && i < cur_effect_data.Length))
                    {
                        CardUtility.EffectData pre_data = pre_effect_data[i];
                        CardUtility.EffectData cur_data = cur_effect_data[i];

                        if (pre_effect_data != null && cur_effect_data != null)
                        {
                            obj.SetEffectEnable(pre_data, cur_data.value);
                            continue;
                        }
                    }
                    obj.SetNoneEnable();
                }
            }
            return true;
        }
        public override void Show(bool hide = false, int option = 0)
        {
            // As in the detail dialog, only a change of state plays the backdrop and toggles the
            // panel.
            if(_is_show == hide)
            {
                if (hide == false)
                {
                    TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_depth - 1);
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

        public void SetOkBtnCallback(VoidDelegeteCallback callback)
        {
            _ok_btn_callback = callback;
        }

        void OnOkBtnTap()
        {
            // Pressing OK before a callback is set does nothing.
            if (_ok_btn_callback != null)
            {
                _ok_btn_callback();
            }
        }
    }
    
}
