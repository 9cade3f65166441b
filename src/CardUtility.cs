// CardUtility (global): card levels, prices and effects, and their display names.
// The formulas are not in the code: levels, grow items and prices are computed from master-table values in
// data/ (common keys 40-43, the grow items' ItemParam values); effects from the CardEffect table and CardParam's tp.

/// <summary>
/// Card rules from the master data.
/// </summary>
public static class CardUtility
{
	/// <summary>A card at a level, to look its effects up.</summary>
	public class CardData
	{
		public int lid;
		public int lv;

		public CardData(int lid, int lv)
		{
			this.lid = lid;
			this.lv = lv;
		}
	}

	/// <summary>One effect of a card: a funcParam id and its value.</summary>
	public class EffectData
	{
		public int funcParam;
		public int value;
	}

	/// <summary>Common key-value table keys of the card level and price rules. Inferred (free keys).</summary>
	const int KEY_EXP_PER_LV = 40;
	const int KEY_LV_MAX_BASE = 41;
	const int KEY_LV_MAX_PER_RARITY = 42;
	const int KEY_SELL_PER_RARITY_LV = 43;

	static int KeyValue(int key)
	{
		return TBDBManager.Instance._commonKeyValueTableAccessor.get_value(key);
	}

	/// <summary>Max level of a card: key 41 + key 42 per rarity.</summary>
	static int GetLvMax(int card_lid)
	{
		return KeyValue(KEY_LV_MAX_BASE) + KeyValue(KEY_LV_MAX_PER_RARITY) * TBDBManager.Instance._cardParamAccessor.get_rarity(card_lid);
	}

	/// <summary>Level of a card with this total experience: one level per key 40 exp, from 1 up to the max.</summary>
	public static int GetLv(int card_lid, int total_exp)
	{
		int per = KeyValue(KEY_EXP_PER_LV);
		int lv = 1 + ((per > 0) ? total_exp / per : 0);
		return System.Math.Max(1, System.Math.Min(GetLvMax(card_lid), lv));
	}

	/// <summary>Total experience the next level needs; 0 at the max level.</summary>
	public static int GetNextLvTotalExp(int card_lid, int total_exp)
	{
		int lv = GetLv(card_lid, total_exp);
		if (lv >= GetLvMax(card_lid))
		{
			return 0;
		}
		return GetNextLvTotalExpByCardLid(card_lid, lv);
	}

	/// <summary>Total experience level lv+1 needs (0 for lv 0).</summary>
	public static int GetNextLvTotalExpByCardLid(int card_lid, int lv)
	{
		return System.Math.Max(0, lv) * KeyValue(KEY_EXP_PER_LV);
	}

	/// <summary>Total experience of the max level.</summary>
	public static int GetLvMaxTotalExp(int card_lid)
	{
		return GetNextLvTotalExpByCardLid(card_lid, GetLvMax(card_lid) - 1);
	}

	/// <summary>Experience one grow item adds: the item's values[0].</summary>
	public static int GetAddExp(int item_id)
	{
		return TBDBManager.Instance._itemParamAccessor.get_values(item_id, 0);
	}

	/// <summary>Coins (item 1) one grow item costs: the item's values[1].</summary>
	public static int GetExpupCostNum(int item_id)
	{
		return TBDBManager.Instance._itemParamAccessor.get_values(item_id, 1);
	}

	/// <summary>
	/// Coins a card sells for: key 43 per rarity per level; negative for a card not in the card
	/// table.
	/// </summary>
	public static int GetSellPrice(int card_lid, int total_exp, int tp)
	{
		if (TBDBManager.Instance._cardParamAccessor == null ||
			card_lid < 0 || card_lid >= TBDBManager.Instance._cardParamAccessor.GetSize())
		{
			return -1;
		}
		return KeyValue(KEY_SELL_PER_RARITY_LV) * TBDBManager.Instance._cardParamAccessor.get_rarity(card_lid) * GetLv(card_lid, total_exp);
	}

	/// <summary>Effects of a card at a level: its CardEffect rows in order, each the funcParam and values[lv-1].</summary>
	public static EffectData[] GetEffectData(CardData data)
	{
		DBaccessor.CardEffect_accessor effects = TBDBManager.Instance._cardEffectAccessor;
		System.Collections.Generic.List<EffectData> list = new System.Collections.Generic.List<EffectData>();
		for (int i = 1; i < effects.GetSize(); i++)
		{
			if (effects.get_card(i) == data.lid)
			{
				list.Add(new EffectData { funcParam = effects.get_funcParam(i), value = effects.get_values(i, data.lv - 1) });
			}
		}
		return list.ToArray();
	}

	/// <summary>Whether the card shows its TP (CARD_DATA.tp): CardParam's tp is not 0.</summary>
	public static bool HaveTpEffect(int card_lid)
	{
		return TBDBManager.Instance._cardParamAccessor.get_tp(card_lid) != 0;
	}

	/// <summary>
	/// Name of an effect: the name message of the function its funcParam belongs to. Empty when
	/// the tables are not loaded or the function has no name.
	/// </summary>
	public static string GetEffectName(int func_param)
	{
		if (TBDBManager.Instance._cardEffectFuncParamAccessor == null ||
			TBDBManager.Instance._cardEffectFuncAccessor == null)
		{
			return string.Empty;
		}
		int func = TBDBManager.Instance._cardEffectFuncParamAccessor.get_func(func_param);
		ushort msg_id = TBDBManager.Instance._cardEffectFuncAccessor.get_name(func);
		if (msg_id == 0)
		{
			return string.Empty;
		}
		return MessageManager.Instance.GetMessage(msg_id);
	}

	/// <summary>Label of TP. Bare: its message id is not in the code.</summary>
	public static string GetTpName()
	{
		return string.Empty;
	}

	/// <summary>Label of the rarity sort. Bare: its message id is not in the code.</summary>
	public static string GetRarityName()
	{
		return string.Empty;
	}

	/// <summary>Label of the level sort. Bare: its message id is not in the code.</summary>
	public static string GetLevelName()
	{
		return string.Empty;
	}

	/// <summary>Label of the acquisition sort. Bare: its message id is not in the code.</summary>
	public static string GetGetName()
	{
		return string.Empty;
	}
}
