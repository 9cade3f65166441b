/*
 * Holds one card slot's values: card data id, lid, level, tp and whether the selected effect is
 * on. The constructor goes through Set, so both paths store the same fields, and SetSelectedEffect
 * changes only the flag. Set takes the effect flag before the tp value.
 */
using UnityEngine;



namespace UI.Equip
{
    public class DeckSlotData
    {
        long _card_data_id = 0L;
        int _card_lid = 0;

        int _card_lv = 0;

        int _card_tp = 0;

        bool _selected_effect = false;

        public DeckSlotData(long card_data_id, int card_lid, int card_lv, bool effect_enable, int card_tp)
        {
            Set(card_data_id, card_lid, card_lv, effect_enable, card_tp);
        }

        public long CardDataId { get { return _card_data_id; } }
        public int CardLid { get { return _card_lid; } }

        public int CardLv { get { return _card_lv; } }

        public int CardTp { get { return _card_tp; } }

        public bool SelectedEffect { get { return _selected_effect; } }

        public void Set(long card_data_id, int card_lid, int card_lv, bool effect_enable, int card_tp)
        {
            _card_data_id = card_data_id;
            _card_lid = card_lid;
            _card_lv = card_lv;
            _selected_effect = effect_enable;
            _card_tp = card_tp;
        }

        public void SetSelectedEffect(bool enable)
        {
            _selected_effect = enable;
        }
    }

}
