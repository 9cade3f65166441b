/*
 * Wraps one item row of the card growth screen. The constructor looks up the row's plus and minus
 * buttons, labels and tweens once. Create binds the buttons and stores the caller's callbacks
 * together with a row index. Init and SetData then refresh the owned count, the chosen count and
 * the button states. A tap forwards the stored index to the matching callback, so the caller can
 * tell the rows apart, and Destory unbinds everything again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI.Equip
{
    public class CardGrowItemUI
    {
        /// <summary>
        /// The int passed in is the row index stored by Create.
        /// </summary>
        public delegate void ItemTapCallback(int id);

        ItemTapCallback _plus_callback = null;
        ItemTapCallback _minus_callback = null;

        UIButton _plus_btn = null;
        UIButton _minus_btn = null;

        UILabel _item_name_label = null;
        UILabel inventry_name_label = null;

        UILabel _use_num_label = null;
        UILabel _inventry_num_label = null;

        List<UITweener> _have_animes = null;
        List<UITweener> _no_have_animes = null;

        int _index = 0;

        public CardGrowItemUI(Transform trans)
        {
            OutGameMessage.setLabelMessage(trans.gameObject, "inventry", 294);

            _plus_btn = trans.SearchAssignPass<UIButton>("plus_btn");
            _minus_btn =trans.SearchAssignPass<UIButton>("minus_btn");

            _item_name_label = trans.SearchAssignPass<UILabel>("itemname");

            _use_num_label = trans.SearchAssignPass<UILabel>("use_num");
            _inventry_num_label = trans.SearchAssignPass<UILabel>("inventry_num");

            List<UITweener> anime_list = new List<UITweener>();
            trans.SearchTrnasform<UITweener>(ref anime_list);


            // Tweens under the row are split into HAVE and NO_HAVE groups so that Init can switch
            // between the two looks.
            _have_animes = UITweeners.Get(anime_list, (int)PATTERN_EQUIP_CARDGROW_RESULT_LIST.HAVE);
            _no_have_animes = UITweeners.Get(anime_list, (int)PATTERN_EQUIP_CARDGROW_RESULT_LIST.NO_HAVE);
        }

        public void Create(int index, string item_name, ItemTapCallback plus_callback, ItemTapCallback minus_callback)
        {
            // Unbinding first keeps a repeated Create from registering the tap handlers twice on
            // the same buttons, which would fire each callback twice per tap.
            Destory();
            _index = index;

            // A null name keeps whatever text the label already shows.
            if(item_name !=null)
            {
                _item_name_label.text = item_name;
            }

            if (_plus_btn!= null)
            {
                EventDelegate.Add(_plus_btn.onClick,OnPlusBtnTap);
            }
            if (_minus_btn != null)
            {
                EventDelegate.Add(_minus_btn.onClick,OnMinusBtnTap);
            }

            _plus_callback = plus_callback;
            _minus_callback = minus_callback;

        }

        public void Destory()
        {
            // After this the index is 0 and both callbacks are null, so taps do nothing until
            // Create runs again.
            _index = 0;
            if (_plus_btn != null)
            {
                EventDelegate.Remove(_plus_btn.onClick, OnPlusBtnTap);
            }
            if (_minus_btn != null)
            {
                EventDelegate.Remove(_minus_btn.onClick, OnMinusBtnTap);
            }

            _plus_callback = null;
            _minus_callback = null;

        }

        public void Init(bool is_have, int have_num)
        {
            // Exactly one of the two tween groups is switched on, depending on whether the item is
            // owned.
            if (is_have)
            {
                Common.ListAnimeSet(_have_animes, true);
                Common.ListAnimeSet(_no_have_animes, false);
            }
            else
            {
                Common.ListAnimeSet(_have_animes, false);
                Common.ListAnimeSet(_no_have_animes, true);
            }

            if (_inventry_num_label != null)
            {
                _inventry_num_label.text = have_num.ToString();
            }
        }

        /// <summary>
        /// Button limits are decided by the caller; this method only applies the two flags and the
        /// chosen count.
        /// </summary>
        public void SetData(int use_num, bool enable_plaus, bool enable_minus)
        {
            if (_use_num_label != null)
            {
                _use_num_label.text = use_num.ToString();
            }

            if (_plus_btn != null)
            {
                _plus_btn.isEnabled = enable_plaus;
            }
            if (_minus_btn != null)
            {
                _minus_btn.isEnabled = enable_minus;
            }

        }

        void OnPlusBtnTap()
        {
            // The null check makes a tap that arrives after Destory do nothing.
            if (_plus_callback != null)
            {
                _plus_callback(_index);
            }

        }
        void OnMinusBtnTap()
        {
            if (_minus_callback != null)
            {
                _minus_callback(_index);
            }
        }
    }
}
