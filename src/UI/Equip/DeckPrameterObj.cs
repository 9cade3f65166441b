/*
 * Drives one parameter row of a deck screen: a title label, a value label and optional up and down
 * arrow icons, all looked up by child name under the transform passed to Create. Create caches
 * those references and the tweeners beneath them, and the Set methods then touch only what was
 * found, so missing children are skipped without error. SetStatusNumValueType and
 * SetStatusArrowIconType take the same DeckPameterType and are called separately: one steers the
 * value label's tween sets, the other picks which arrow is visible. Destroy only drops references
 * and leaves the scene objects alone.
 */
using UnityEngine;
using System.Collections.Generic;

using brivovio;


namespace UI.Equip
{
    public class DeckPrameterObj
    {
        UILabel _title = null;
        UILabel _num = null;

        GameObject _arrow_up_icon_go = null;

        List<UITweener> _arrow_up_anime = null;

        GameObject _arrow_down_icon_go = null;

        List<UITweener> _arrow_down_anime = null;

        List<UITweener> _num_up_anime = null;
        List<UITweener> _num_down_anime = null;


        /// <summary>
        /// Colour the value label had when Create ran; the None state writes it back. Black is used
        /// until Create finds a label.
        /// </summary>
        Color _init_num_col = Color.black;

        public DeckPrameterObj()
        {

        }

        public void Create(Transform trans)
        {
            // A null transform leaves the previous references untouched, because the return comes
            // before Destroy.
            if (trans == null)
            {
                return;
            }

            // Clears earlier references so that a row whose new transform lacks a child does not
            // keep pointing at the old one.
            Destroy();

            _title = trans.SearchAssignPass<UILabel>("title");
            _num = trans.SearchAssignPass<UILabel>("num");

			_arrow_up_icon_go = trans.SearchAssignPass("arrow_up");

			if (_arrow_up_icon_go != null)
			{
				// The arrow tween lists exist only when the icon exists; otherwise they stay null,
				// which AnimeFactorReset ignores.
				_arrow_up_anime = new List<UITweener>();
				_arrow_up_icon_go.transform.SearchTrnasform<UITweener>(ref _arrow_up_anime);
			}


			_arrow_down_icon_go = trans.SearchAssignPass("arrow_down");

			if (_arrow_down_icon_go != null)
			{
				_arrow_down_anime = new List<UITweener>();
				_arrow_down_icon_go.transform.SearchTrnasform<UITweener>(ref _arrow_down_anime);
			}


            if (_num != null)
            {
                // Captured before any tween on the label is started from here, so it is the colour
                // that None returns to.
                _init_num_col = _num.color;
                List<UITweener> num_ans = new List<UITweener>();
                _num.transform.SearchTrnasform<UITweener>(ref num_ans);

                // Splits the label's tweeners into two sets chosen by UI.UITweeners.Get with keys
                // 11 and 12, used for the Up and Down states.
                _num_up_anime = UI.UITweeners.Get(num_ans, 11);
                _num_down_anime = UI.UITweeners.Get(num_ans, 12);
            }
            else
            {

            }
        }

        public void Destroy()
        {
            _title = null;
            _num = null;

            _arrow_up_icon_go = null;
            _arrow_down_icon_go = null;

            _init_num_col = Color.black;

            _num_up_anime = null;
            _num_down_anime = null;

            _arrow_up_anime = null;
            _arrow_down_anime = null;
        }

        public void SetStatusTitle(string title_text)
        {
            if (_title != null)
            {
                _title.text = title_text;
            }
        }

        public void SetStatusNum(string num_text)
        {
            if (_num != null)
            {
                _num.text = num_text;
            }
        }

        public void SetStatusNumValueType(DeckPameterType type)
        {
            switch (type)
            {
                // Down and Up each start one set and stop the other, so the two never run
                // together; None stops both and restores the starting colour. Any other value
                // changes nothing.
                case DeckPameterType.Down:
                    if (_num_down_anime != null)
                    {
                        Common.ListAnimeSet(_num_down_anime, true);
                    }

                    if (_num_up_anime != null)
                    {
                        Common.ListAnimeSet(_num_up_anime, false);
                    }
                    break;

                case DeckPameterType.Up:
                    if (_num_down_anime != null)
                    {
                        Common.ListAnimeSet(_num_down_anime, false);
                    }

                    if (_num_up_anime != null)
                    {
                        Common.ListAnimeSet(_num_up_anime, true);
                    }
                    break;

                case DeckPameterType.None:
                    if (_num_down_anime != null)
                    {
                        Common.ListAnimeSet(_num_down_anime, false);
                    }

                    if (_num_up_anime != null)
                    {
                        Common.ListAnimeSet(_num_up_anime, false);
                    }

                    if (_num != null)
                    {
                        _num.color = _init_num_col;
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Rewinds each tweener to its start by setting tweenFactor to 0, skipping null entries, so
        /// an arrow shown again begins its animation from the start rather than from where it
        /// stopped.
        /// </summary>
        private void AnimeFactorReset(List<UITweener> animes)
        {
            if (animes == null)
            {
                return;
            }

            for (int i = 0; i < animes.Count; ++i)
            {
                if (animes[i] == null)
                {
                    continue;
                }

                animes[i].tweenFactor = 0f;
            }
        }

		/// <summary>
		/// Shows at most one arrow: the chosen one is activated and rewound, the other hidden; None
		/// hides both.
		/// </summary>
		public void SetStatusArrowIconType(DeckPameterType type)
        {
            switch (type)
            {
                case DeckPameterType.Down:
                    if (_arrow_down_icon_go != null)
                    {
                        _arrow_down_icon_go.SetActive(true);

                        AnimeFactorReset(_arrow_down_anime);
                    }

                    if (_arrow_up_icon_go != null)
                    {
                        _arrow_up_icon_go.SetActive(false);
                    }
                    break;

                case DeckPameterType.Up:
                    if (_arrow_down_icon_go != null)
                    {
                        _arrow_down_icon_go.SetActive(false);
                    }

                    if (_arrow_up_icon_go != null)
                    {
                        _arrow_up_icon_go.SetActive(true);

                        AnimeFactorReset(_arrow_up_anime);
                    }
                    break;

                case DeckPameterType.None:
                    if (_arrow_down_icon_go != null)
                    {
                        _arrow_down_icon_go.SetActive(false);
                    }

                    if (_arrow_up_icon_go != null)
                    {
                        _arrow_up_icon_go.SetActive(false);
                    }
                    break;

                default:
                    break;
            }
        }
    }

}
