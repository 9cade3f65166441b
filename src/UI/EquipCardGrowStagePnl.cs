/*
 * Runs the card growth stage animation. Create finds three item markers, the large card image, the
 * STAGE tweens and two sound tweens. InitData loads the card image and shows the markers for the
 * items used. The caller then waits for CanAnimeStart, calls AnimeStart and polls IsAnimeEnd.
 * AnimeStart restarts every stage tween and remembers the one-shot tween that ends last, and that
 * tween's progress marks the end of the whole sequence.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI.Equip;
using brivovio;

namespace UI
{
    public class EquipCardGrowStagePnl : PanelBase, IFinalReset
    {
        CardImageAssigner _card_detail = null;
        List<UITweener> _stage_animes = null;

        long _card_data_id = 0;

        /// <summary>
        /// The markers are back/item01 to back/item03, matched to used_items by index.
        /// </summary>
        Transform[] _item_trans_arry = null;

        /// <summary>
        /// This tween's end marks the end of the stage; when it is null, IsAnimeEnd reports
        /// finished at once.
        /// </summary>
        UITweener _last_anime = null;

        bool _is_show = false;
        public EquipCardGrowStagePnl()
        {

        }

        public override void Create(GameObject go)
        {
            Destroy();
            base.Create(go);

            _item_trans_arry = new Transform[3];

            for (int i = 0; i < _item_trans_arry.Length; i++)
            {
                Transform trans = _panel.transform.Find("back/item" + (i + 1).ToString("D2"));
                if (trans != null)
                {
                    _item_trans_arry[i] = trans;
                }
            }

            UISprite card_detail_sp = _panel.transform.SearchAssignPass<UISprite>("back/card/card_L");
            if (card_detail_sp != null)
            {
                card_detail_sp.spriteName = string.Empty;
            }

            _card_detail = new CardImageAssigner();
            _card_detail.Create(card_detail_sp, CardImageAssigner.Type.Detail, null, "card_L_empty");


            List<UITweener> _grow_animes = new List<UITweener>();
            _panel.transform.SearchTrnasform<UITweener>(ref _grow_animes);
            _stage_animes = UITweeners.Get(_grow_animes, (int)PATTERN_EQUIP_CARDGROW.STAGE);

            _is_show = false;

            // These tweens act only as timers: when one finishes, Sound1 or Sound2 plays a sound
            // effect.
            _sound_1_play = _panel.transform.SearchAssignPass<UITweener>("null_sound_1");
            _sound_2_play = _panel.transform.SearchAssignPass<UITweener>("null_sound_2");
        }

        public override void Destroy()
        {
            // Reset clears the card image, the id and the tracked tween before the sound tween
            // references are dropped.
            Reset();

            _stage_animes = null;

            _is_show = false;
            _sound_1_play = null;
            _sound_2_play = null;
            base.Destroy();
        }

        // リセット //
        public void Reset()
        {
            if (_card_detail != null)
            {
                _card_detail.Reset();
            }
            _card_data_id = 0;

            _last_anime = null;
        }
        public void FinalReset()
        {
            Reset();
        }

        /// <summary>
        /// A true used_items[i] shows marker i, and a null or shorter array hides the rest. For
        /// example, {true, false} shows item01 and hides item02 and item03. Returns false when the
        /// card record is missing or its dataId is 0, and in that case the markers are left
        /// unchanged.
        /// </summary>
        public bool InitData(long target_card_data_id, bool[] used_items, LoadingHandleCancelManage cancel_ref)
        {
            Reset();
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

            _card_detail.Set(userCard.lid, cancel_ref);

            for (int i = 0; i < _item_trans_arry.Length; i++)
            {
                if (_item_trans_arry[i] == null)
                {
                    continue;
                }
                if (used_items != null && i < used_items.Length && used_items[i])
                {
                    _item_trans_arry[i].gameObject.SetActive(true);
                }
                else
                {
                    _item_trans_arry[i].gameObject.SetActive(false);
                }
            }

            return true;
        }


        /// <summary>
        /// Returns true only when the panel is active, stage tweens exist and the card image
        /// reports that it has been set, so the stage does not start over an unset card frame.
        /// </summary>
        public bool CanAnimeStart()
        {
            if (IsAnimeError())
            {
                return false;
            }


            if (_card_detail == null)
            {
                return false;
            }

            if (_card_detail.IsEndedCardSet)
            {
                return true;
            }

            return false;
        }

        public bool IsAnimeError()
        {
            if (_panel == null)
            {
                return true;
            }
            if (!_panel.gameObject.activeSelf)
            {
                return true;
            }
            if (_stage_animes == null)
            {
                return true;
            }

            return false;
        }
        UITweener _sound_1_play = null;
        UITweener _sound_2_play = null;

        public bool AnimeStart()
        {
            if (!CanAnimeStart())
            {
                return false;
            }
            if (_stage_animes == null)
            {
                return false;
            }

            // The finish handlers are attached and the sound tweens restarted on every call, so
            // each run plays both sounds again.
            if(_sound_1_play != null)
            {
                _sound_1_play.SetOnFinished(Sound1);
                _sound_1_play.ResetToBeginning();
                _sound_1_play.PlayForward();

            }

            if (_sound_2_play != null)
            {
                _sound_2_play.SetOnFinished(Sound2);
                _sound_2_play.ResetToBeginning();
                _sound_2_play.PlayForward();

            }

            int last_play_anime_index = -1;
            float last_end_time = 0f;
            for (int i = 0; i < _stage_animes.Count; i++)
            {
                if (_stage_animes[i] == null)
                {
                    continue;
                }

                // The end time is delay plus duration, and only Once tweens are considered,
                // because a looping tween's factor keeps cycling. With ends of 1.2 and 1.0, the
                // first is kept; on a tie the earlier tween stays because the comparison is
                // strict.
                float end_time = _stage_animes[i].delay + _stage_animes[i].duration;
                if (last_end_time < end_time && _stage_animes[i].style == UITweener.Style.Once)
                {
                    last_play_anime_index = i;
                    last_end_time = end_time;

                }

                // Every stage tween is enabled and restarted from its beginning, including looping
                // ones that are not tracked.
                _stage_animes[i].enabled = true;
                _stage_animes[i].ResetToBeginning();
                _stage_animes[i].PlayForward();
            }

            // When no Once tween exists, the tweens still play, but false is returned and
            // _last_anime stays null.
            if (last_play_anime_index == -1)
            {
                return false;
            }

            _last_anime = _stage_animes[last_play_anime_index];
            return true;
        }

        void Sound1()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SOUND_LABEL.SOUND_LABEL_SE_HOME_148);
        }
        void Sound2()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SOUND_LABEL.SOUND_LABEL_SE_HOME_140);
        }


        /// <summary>
        /// Returns true once the tracked tween's tweenFactor reaches 1. It also returns true at
        /// once when no tween is tracked, such as after Reset or an AnimeStart that returned false.
        /// </summary>
        public bool IsAnimeEnd()
        {
            if (_last_anime != null)
            {
                if (_last_anime.tweenFactor >= 1f)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// No backdrop is used here. The same state check as in the dialogs makes repeated calls
        /// with the same value do nothing.
        /// </summary>
        public override void Show(bool hide=false, int option=0)
        {
            if(_is_show == hide)
            {
                base.Show(hide, option);
                _is_show = !hide;
            }
        }

        public override void Update()
        {
            base.Update();
        }
    }
    
}
