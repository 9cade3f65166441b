/*
 * Holds two equip-screen helpers. CharaStand loads the stand prefab for a character costume from
 * an asset bundle and instantiates it under a given transform. It then hides the prefab's
 * children, lowers it by half its sprite height, and tints the widgets under the stand position
 * with a colour taken from tween groups, chosen by ownership. Create must come before Set for
 * anything to appear, and Reset unloads the task and destroys the instance. The static Common
 * class supplies shared helpers: reparenting with a reset local transform, mapping a card-effect
 * drop to an icon sprite name, and playing or stopping a list of tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using brivovio;

namespace UI.Equip
{
    /// <summary> キャラスタンド関係 </summary>
    public class CharaStand
    {
        ABLoadTask _task;
        int _costume_card_lid;
        /// <summary>
        /// Ownership flag stored by Set and read only when the load finishes, to pick the stand
        /// colour.
        /// </summary>
        bool _is_have;

        /// <summary>
        /// キャラスタンド表示場所
        /// </summary>
        Transform _chara_stand_pos;

        /// <summary>
        /// キャラスタンドカラーアニメ
        /// </summary>
        List<UITweener> _chara_stand_color_animes;

        /// <summary>
        /// Instance created in End; Reset destroys it, so each Set leaves at most one stand.
        /// </summary>
        GameObject _stand_gobj;

        public CharaStand()
        {
        }

        public void Create(Transform chara_stand_pos, List<UITweener> chara_stand_color_animes)
        {
            // Drops any earlier load and stand before the new transform and tween list are kept.
            Destroy();

            _chara_stand_pos = chara_stand_pos;
            _chara_stand_color_animes = chara_stand_color_animes;
        }

        public void Destroy()
        {
            Reset();

            _chara_stand_pos = null;
            _chara_stand_color_animes = null;
        }

        public void Reset()
        {
            if(_task != null)
            {
                _task.UnloadIfNeed();
            }
            _task = null;
            if(_stand_gobj != null)
            {
                GameObject.Destroy(_stand_gobj);
                _stand_gobj = null;
            }
        }

        /// <summary>
        /// カードに対応したキャラスタンドのセットを開始する
        /// </summary>
        /// <param name="chara_cos_lid">キャラクターコスチュームLID</param>
        public void Set(int chara_cos_lid, bool isHave, LoadingHandleCancelManage cancel_ref)
        {
            // Values are stored before Reset because Reset only touches the task and the stand
            // instance.
            _costume_card_lid = chara_cos_lid;
            _is_have = isHave;

            Reset();

            // The stand bundle id comes from the costume table for this costume lid.
            int ab_id = TBsingleton<TBDBManager>.Instance._characterCostumeAccessor.get_StandBase01Set( chara_cos_lid );
            _task = new ABLoadTask(ab_id, End, cancel_ref, null);
            _task.LoadStart();
        }


        void End(bool error, int ab_id, AssetBundleFileHandle load_handle, object id_data)
        {
            if(error)
            {
                return;
            }

            // キャラスタンド
            if(_chara_stand_pos != null)
            {
                // Fetches the loaded prefab by bundle id from the bundle manager instead of
                // through load_handle.
                var standbase = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(ab_id, false);
                _stand_gobj = GameObject.Instantiate( standbase ) as GameObject;
                if(_stand_gobj == null)
                {
                    return;
                }
                // Parents the stand under the stand position with zero local position, identity
                // rotation and unit scale.
                Common.InitTrans( _chara_stand_pos, _stand_gobj.transform);

                // 子供はoffにしておく
                GameObject[] stand_child = _stand_gobj.GetChildren(true);
                // Every returned child is deactivated, leaving only the root object active.
                if(stand_child != null)
                {
                    for(int i = 0; i < stand_child.Length; ++i )
                    {
                        stand_child[i].SetActive(false);
                    }
                }

                {
                    // 少しキャラの高さ分下げる
                    UISprite sp = _stand_gobj.GetComponent<UISprite>();
                    if(sp != null)
                    {
                        // Moves the stand down by half the sprite height; for example, height 400
                        // gives y -200. Assigning a Vector2 also sets z to 0.
                        Vector2 pos = new Vector2(0.0f, -1.0f * sp.height/2);
                        _stand_gobj.transform.localPosition = pos;
                    }
                }
            }

            // キャラスタンドの色
            ChangeStandColor(_is_have);
        }

        /// <summary>
        /// キャラスタンドの色変更
        /// </summary>
        void ChangeStandColor(bool is_have)
        {
            // Reached after any load without error, even when the stand set-up was skipped; it
            // needs both the tween list and the stand position.
            if(_chara_stand_color_animes == null)
            {
                return;
            }

            if(_chara_stand_pos != null)
            {
                // Both colours default to white. A TweenColor in group 11 supplies the owned
                // colour and one in group 12 the other, and when several match, the last one in
                // the list wins.
                Color have_color = Color.white;
                Color lose_color = Color.white;
                for (int i = 0; i < _chara_stand_color_animes.Count; i++)
                {
                    TweenColor anime = _chara_stand_color_animes[i] as TweenColor;
                    if(anime != null)
                    {
                        int group = anime.tweenGroup;
                        if(group == 11)
                        {
                            have_color = anime.to;
                        }
                        else if(group == 12)
                        {
                            lose_color = anime.to;
                        }
                    }
                }

                List<UIWidget> widgets = new List<UIWidget>();
                // Collects the widgets under the stand position, which include the instantiated
                // stand, and gives all of them the same colour.
                TBmonoBehaviour.SearchTrnasform(_chara_stand_pos.transform, ref widgets);
                for (int i = 0; i < widgets.Count; i++)
                {
                    widgets[i].color = is_have ? have_color : lose_color;
                }
            }
        }
    }

    /// <summary> 装備画面共通処理 </summary>
    public static class Common
    {
        /// <summary> 長押し判定時間(秒) </summary>
        public const float LONG_PRESS_LIMIT_SEC = 0.2f;

        /// <summary>
        /// 親子付けしてローカル座標を初期化する
        /// </summary>
        public static void InitTrans(Transform parent, Transform child)
        {
            // Does nothing when either transform is missing.
            if(parent == null || child == null)
            {
                return;
            }

            // Local position, rotation and scale are reset after parenting so the child sits
            // exactly on the parent.
            child.parent = parent.transform;
            child.localPosition = Vector3.zero;
            child.localRotation = Quaternion.identity;
            child.localScale = Vector3.one;
        }

        /// <summary>
        /// カード効果：ドロップアイコンのスプライト名を取得
        /// </summary>
        public static string GetCardEffectDropSpriteName(int funcParamId)
        {
            // Returns an empty string whenever the table is absent, the effect function is not 6,
            // or the drop type is not one of the listed cases.
            var func_accessor = TBsingleton<TBDBManager>.Instance._cardEffectFuncParamAccessor;
            if(func_accessor == null)
            {
                return string.Empty;
            }

            int func = func_accessor.get_func(funcParamId);
            if(func != 6)
            {
                return string.Empty;
            }

            // Parameter 0 is the drop type and parameter 1 the drop id.
            int drop_type = func_accessor.get_funcParams(funcParamId, 0);
            int drop_id = func_accessor.get_funcParams(funcParamId, 1);
            switch(drop_type)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 13:
                case 18:
                    {
                        var item_accessor = TBsingleton<TBDBManager>.Instance._itemParamAccessor;
                        if(item_accessor == null)
                        {
                            return string.Empty;
                        }
                        // The drop id must be above 0 and below the item table size; otherwise no
                        // icon is returned.
                        if(drop_id <= 0 || drop_id >= item_accessor.GetSize())
                        {
                            return string.Empty;
                        }
                        int sprite_id = item_accessor.get_cardSlotDropSpriteId(drop_id);
                        // The format pads the id to three digits, so sprite id 7 gives
                        // icn_drop_item_007.
                        return string.Format("icn_drop_item_{0:000}", sprite_id);
                    }
                case 14:
                    {
                        // Drop type 14 reads the icon id from the item category table, passing the
                        // drop type, and does not use the drop id.
                        int sprite_id = TBsingleton<TBDBManager>.Instance._itemCategoryParamAccessor.get_cardSlotDropIconSpriteId(drop_type);
                        return string.Format("icn_drop_item_{0:000}", sprite_id);
                    }
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// アニメリストの再生・停止
        /// </summary>
        public static void ListAnimeSet(List<UITweener> list, bool play = true)
        {
            if(list == null)
            {
                return;
            }

            // Null entries are skipped.
            for(int i = 0; i < list.Count; ++i)
            {
                UITweener tween = list[i];
                if(tween == null)
                {
                    continue;
                }
                if(play)
                {
                    tween.enabled = true;
                    tween.PlayForward();
                }
                else
                {
                    // Stopping only disables the tween without rewinding it, so the widget keeps
                    // whatever tweened state it had reached.
                    tween.enabled = false;
                }
            }
        }
    }
}
