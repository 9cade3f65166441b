/*
 * Fills one effect row on a prefab instance. The constructor finds the effectname and num labels
 * and the dropitem_icn sprite among the object's children. The two Init methods then write a name,
 * an icon and a number into those widgets.
 */
using UnityEngine;

namespace UI
{
	namespace Equip
	{
		public class EffectDataObj
		{
			UILabel _name_label;
			UILabel _num_label;
			UISprite _item_sp;

			public EffectDataObj(GameObject go)
			{
				_name_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(go.transform, "effectname");
				_num_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(go.transform, "num");
				_item_sp = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(go.transform, "dropitem_icn");
			}

			public void InitByTp(int tp)
			{
                _name_label.text = CardUtility.GetTpName();
				// TP rows have no drop icon, so the sprite name is cleared.
				_item_sp.spriteName = string.Empty;
				_num_label.text = tp.ToString();
			}

			public void InitByEffectData(int funcParam, int value)
			{
				_name_label.text = GetFuncName(funcParam);
				_item_sp.spriteName = GetItemSpriteName(funcParam);
				_num_label.text = value.ToString();
			}

			string GetFuncName(int funcParamId)
			{
				string name = CardUtility.GetEffectName(funcParamId);
				return name;
			}

			string GetItemSpriteName(int funcParamId)
			{
				return Common.GetCardEffectDropSpriteName(funcParamId);
			}
		}
	}
}
