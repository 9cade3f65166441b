/*
 * Wraps one cloned login bonus icon. Create fills its count labels, picks the item or card sprite
 * from the reward category, and collects tweeners from the icon and from its stamp_anime,
 * kira_yellow and kira_rainbow children into four lists. PlayAnime resets and plays one
 * combination of those lists and remembers the Once-style tween that ends last, which IsAnimeEnd
 * then polls. IsCreated reports whether a card image set up for category 14 has finished. Destroy
 * releases the card assigner and drops every reference; after that, IsAnimeEnd returns true and
 * SetGOActive does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI.LoginBonus {
    public class LoginBonusIconObj {

        /// <summary>
        /// Created only for category 14 when a "card" sprite exists. Otherwise it stays null, which
        /// makes IsCreated return true.
        /// </summary>
        private Equip.CardImageAssigner _card_assigner = null;

        /// <summary>
        /// Tweeners found anywhere under the clone, narrowed by UITweeners.Get.
        /// </summary>
        private List<UITweener> _in_anime_list = null;
        private List<UITweener> _anime_stamp_list = null;
        private List<UITweener> _normal_kirakira_list = null;
        private List<UITweener> _total_kirakira_list = null;

        /// <summary>
        /// Tween chosen by InnerPlayAnimes as the one that finishes last; null when nothing was
        /// played.
        /// </summary>
        private UITweener _last_anime = null;
        /// <summary>
        /// The clone passed to Create, kept so SetGOActive can toggle it.
        /// </summary>
        private GameObject _cache_go = null;

        /// <summary>
        /// NormalIn and TotalIn share the in tweeners and differ only in which sparkle list plays;
        /// Stamp plays only the stamp list.
        /// </summary>
        public enum AnimeType {
            NormalIn,
            TotalIn,
            Stamp,
        }

        public LoginBonusIconObj() {
        }

        public void Create(
            GameObject icon_clone,
            int item_cate,
            int item_id,
            int item_num,
            bool is_stamp) {

            /// 取っておき
            _cache_go = icon_clone;

            /// ごり押し
            UILabel num_label1 = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(icon_clone.transform, "item/number_1");
            if (num_label1 != null) {
                // Both number labels get the same text from message 7427 with item_num. Either
                // label may be missing.
                num_label1.text = OutGameMessage.getMsgData(7427, item_num); ;
            }
            UILabel num_label2 = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(icon_clone.transform, "item/number_2");
            if (num_label2 != null) {
                num_label2.text = OutGameMessage.getMsgData(7427, item_num); ;
            }

            GameObject stamp_wait = brivovio.TBmonoBehaviour.SearchAssignPass(icon_clone.transform, "stamp_wait");
            if (stamp_wait != null) {
                // The wait marker is shown only when is_stamp is true.
                stamp_wait.SetActive(is_stamp);
            }
            _in_anime_list = new List<UITweener>();
            // Collects every UITweener under the whole clone, including those under the stamp and
            // sparkle children, before UITweeners.Get filters the list with 101.
            brivovio.TBmonoBehaviour.SearchTrnasform<UITweener>(icon_clone.transform, ref _in_anime_list);
            _in_anime_list = UITweeners.Get(_in_anime_list, 101);
            
            GameObject stamp_anime = brivovio.TBmonoBehaviour.SearchAssignPass(icon_clone.transform, "stamp_anime");

            _anime_stamp_list = new List<UITweener>();
            if (stamp_anime != null) {
                // If stamp_anime is missing, this list stays empty, so Stamp plays nothing and
                // IsAnimeEnd returns true at once.
                brivovio.TBmonoBehaviour.SearchTrnasform<UITweener>(stamp_anime.transform, ref _anime_stamp_list);
            }

            if (stamp_anime != null) {
                // Activated here because InnerPlayAnimes skips tweens whose objects are inactive.
                stamp_anime.SetActive(true);
            }
            _anime_stamp_list = UITweeners.Get(_anime_stamp_list, 5);

            GameObject normal_kirakira_anime = brivovio.TBmonoBehaviour.SearchAssignPass(icon_clone.transform, "kira_yellow");
            _normal_kirakira_list = new List<UITweener>();
            if (normal_kirakira_anime != null) {
                // Activated before its tweeners are gathered. Both sparkle lists are filtered with
                // the same value, 6.
                normal_kirakira_anime.SetActive(true);
                brivovio.TBmonoBehaviour.SearchTrnasform<UITweener>(normal_kirakira_anime.transform, ref _normal_kirakira_list);
            }
            _normal_kirakira_list = UITweeners.Get(_normal_kirakira_list, 6);

            GameObject total_kirakira_anime = brivovio.TBmonoBehaviour.SearchAssignPass(icon_clone.transform, "kira_rainbow");
            _total_kirakira_list = new List<UITweener>();
            if (total_kirakira_anime != null) {
                total_kirakira_anime.SetActive(true);
                brivovio.TBmonoBehaviour.SearchTrnasform<UITweener>(total_kirakira_anime.transform, ref _total_kirakira_list);
            }
            _total_kirakira_list = UITweeners.Get(_total_kirakira_list, 6);

            // 画像はいれる
            UISprite static_item_sprite = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(icon_clone.transform, "item");
            UISprite static_card_sprite = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(icon_clone.transform, "card");

            // Without an "item" sprite the whole switch is skipped, so even category 14 sets no
            // card image.
            if (static_item_sprite != null) {
                switch (item_cate) {
                    case 2 /*EnmRewardCategory.EnmRewardCategory_Item*/:
                    case 3 /*EnmRewardCategory.EnmRewardCategory_Equip*/:
                    case 4 /*EnmRewardCategory.EnmRewardCategory_Rank1 */:
                    case 5 /*EnmRewardCategory.EnmRewardCategory_Rank2 */:
                    case 6 /*EnmRewardCategory.EnmRewardCategory_Rank3 */:
                    case 13 /*EnmRewardCategory.EnmRewardCategory_Platinum */:
                    case 16 /*EnmRewardCategory.EnmRewardCategory_Sozai */:
                    case 18 /*EnmRewardCategory.EnmRewardCategory_Sozai_Platinum */:
                        // Item-type categories: the card sprite is hidden, and the item sprite
                        // shows the sprite name stored for item_id.
                        if (static_card_sprite != null) {
                            static_card_sprite.enabled = false;
                        }
                        if (static_item_sprite != null) {
                            static_item_sprite.enabled = true;
                            var sprite_name = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(item_id);
                            static_item_sprite.spriteName = sprite_name;
                        }
                        break;
                    // Category 14: item_id is used as the card id, and CardImageAssigner fills the
                    // thumbnail, with "card_L_empty" as its empty sprite. Setting the image may
                    // finish later; see IsCreated.
                    case 14 /* EnmRewardCategory.EnmRewardCategory_Char*/:
                        if (static_item_sprite != null) {
                            static_item_sprite.enabled = false;
                        }
                        if (static_card_sprite != null) {
                            static_card_sprite.enabled = true;

                            _card_assigner = new Equip.CardImageAssigner();
                            _card_assigner.Create(static_card_sprite, Equip.CardImageAssigner.Type.Thumbnail, none_sprite_name: "card_L_empty");
                            _card_assigner.Set(costume_card_lid: item_id);
                        }
                        break;
                    // These categories hide both sprites. Categories not listed, such as 11, leave
                    // both sprites as they were.
                    case 0 /* EnmRewardCategory.EnmRewardCategory_None*/:
                    case 1 /* EnmRewardCategory.EnmRewardCategory_Stone */:
                    case 7 /* EnmRewardCategory.EnmRewardCategory_Cost */:
                    case 8 /* EnmRewardCategory.EnmRewardCategory_Exp */:
                    case 9 /* EnmRewardCategory.EnmRewardCategory_LvUpExp */:
                    case 10 /* EnmRewardCategory.EnmRewardCategory_Coin*/:
                    case 12 /* EnmRewardCategory.EnmRewardCategory_Myroom*/:
                    case 15 /* EnmRewardCategory.EnmRewardCategory_Money */:
                    case 17 /* EnmRewardCategory.EnmRewardCategory_Money_Platinum */:
                        if (static_item_sprite != null) {
                            static_item_sprite.enabled = false;
                        }
                        if (static_card_sprite != null) {
                            static_card_sprite.enabled = false;
                        }
                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// Callers can poll this after Create. It is true unless a card image is still being set.
        /// </summary>
        public bool IsCreated() {
            if (_card_assigner != null) {
                return _card_assigner.IsEndedCardSet;
            }
            return true;
        }

        /// <summary>
        /// A second call finds only null references, so it does nothing more.
        /// </summary>
        public void Destroy() {
            if (_card_assigner != null) {
                _card_assigner.Destroy();
            }
            _card_assigner = null;

            _in_anime_list = null;
            _anime_stamp_list = null;
            _normal_kirakira_list = null;
            _total_kirakira_list = null;

            _last_anime = null;
            _cache_go = null;
        }

        public void SetGOActive(bool active) {
            if (_cache_go != null) {
                _cache_go.SetActive(active);
            }
        }

        public void PlayAnime(AnimeType type) {

            // Cleared first so that a type which plays nothing leaves IsAnimeEnd returning true.
            _last_anime = null;

            switch (type) {
                case AnimeType.NormalIn: {
                        // All three entry lists are reset and disabled before either in type
                        // plays, so a sparkle left running by the other type stops at its start.
                        RestTartgetAnimeList(_in_anime_list);
                        RestTartgetAnimeList(_normal_kirakira_list);
                        RestTartgetAnimeList(_total_kirakira_list);

                        // A new list joins the two lists, so one InnerPlayAnimes call picks the
                        // last-ending tween across both.
                        List<UITweener> _list = new List<UITweener>();
                        _list.AddRange(_in_anime_list);
                        _list.AddRange(_normal_kirakira_list);

                        _last_anime = InnerPlayAnimes(_list);
                    }
                    break;
                case AnimeType.TotalIn: {
                        RestTartgetAnimeList(_in_anime_list);
                        RestTartgetAnimeList(_normal_kirakira_list);
                        RestTartgetAnimeList(_total_kirakira_list);

                        List<UITweener> _list = new List<UITweener>();
                        _list.AddRange(_in_anime_list);
                        _list.AddRange(_total_kirakira_list);

                        _last_anime = InnerPlayAnimes(_list);
                    }
                    break;
                case AnimeType.Stamp: {
                        // Only the stamp list is reset; the in and sparkle tweens keep their
                        // current state.
                        RestTartgetAnimeList(_anime_stamp_list);
                        _last_anime = InnerPlayAnimes(_anime_stamp_list);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true when there is nothing to wait on: no tracked tween, its object inactive, or
        /// the tween disabled. Otherwise the tween counts as playing while tweenFactor is below 1.
        /// </summary>
        public bool IsAnimeEnd() {

            if (_last_anime == null) {
                return true;
            }

            var go = _last_anime.gameObject;
            if (!go.activeSelf || !go.activeInHierarchy) {
                return true;
            }
            if (!_last_anime.enabled) {
                return true;
            }

            if (_last_anime.tweenFactor < 1.0f) {
                return false;
            }

            return true;
        }

        // 内部用メソッド
        private UITweener InnerPlayAnimes(List<UITweener> list){

            if (list == null) {
                return null;
            }

            // Starts every non-null tween whose object is active and returns the Once-style tween
            // with the largest delay plus duration. E.g. A (delay 0.2, duration 0.5) ends at 0.7
            // and B (delay 0, duration 1.0) ends at 1.0, so B is returned. On a tie the earlier
            // tween is kept. Other styles are started but never returned.
            UITweener ret = null;

            for (int i = 0; i < list.Count; i++) {
                UITweener anime = list[i];

                if (anime == null) {
                    continue;
                }

                var go = anime.gameObject;
                if (go.activeSelf && go.activeInHierarchy) {
                    // Reset before PlayForward so that a replay starts from the first frame.
                    anime.ResetToBeginning();
                    anime.PlayForward();

                    if (anime.style == UITweener.Style.Once) {
                        if (ret == null) {
                            ret = anime;
                        } else {
                            float pre_end = ret.delay + ret.duration;
                            float cur_end = anime.delay + anime.duration;

                            if (cur_end > pre_end) {
                                ret = anime;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 内部用メソッド
        private void RestTartgetAnimeList(List<UITweener> anime_list) {

            // Puts each non-null tween back at its start and disables it, so it holds that pose
            // until it is played again.
            if (anime_list == null) {
                return;
            }

            for (int i = 0; i < anime_list.Count; i++) {
                if (anime_list[i] == null) {
                    continue;
                }
                anime_list[i].ResetToBeginning();
                anime_list[i].enabled = false;
            }
        }
    }
}
