// Stands in for the project's missing CardUtility (global): card levels, prices and effects, and their display names.
// The card level, experience, price and effect tables are not in the code: the members below that need
// them are bare (every card is at level 1, its max; no effects; grow items add nothing and cost nothing).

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

	/// <summary>Level of a card with this total experience, at least 1. Bare: always 1.</summary>
	public static int GetLv(int card_lid, int total_exp)
	{
		return 1;
	}

	/// <summary>Total experience the next level needs; 0 at the max level. Bare: always 0.</summary>
	public static int GetNextLvTotalExp(int card_lid, int total_exp)
	{
		return 0;
	}

	/// <summary>Total experience level lv+1 needs (0 for lv 0). Bare: always 0.</summary>
	public static int GetNextLvTotalExpByCardLid(int card_lid, int lv)
	{
		return 0;
	}

	/// <summary>Total experience of the max level. Bare: always 0.</summary>
	public static int GetLvMaxTotalExp(int card_lid)
	{
		return 0;
	}

	/// <summary>Experience one grow item adds. Bare: always 0.</summary>
	public static int GetAddExp(int item_id)
	{
		return 0;
	}

	/// <summary>Coins one grow item costs. Bare: always 0.</summary>
	public static int GetExpupCostNum(int item_id)
	{
		return 0;
	}

	/// <summary>
	/// Coins a card sells for; negative for a card not in the card table. Bare: 0 for every known
	/// card.
	/// </summary>
	public static int GetSellPrice(int card_lid, int total_exp, int tp)
	{
		if (TBDBManager.Instance._cardParamAccessor == null ||
			card_lid < 0 || card_lid >= TBDBManager.Instance._cardParamAccessor.GetSize())
		{
			return -1;
		}
		return 0;
	}

	/// <summary>Effects of a card at a level. Bare: none.</summary>
	public static EffectData[] GetEffectData(CardData data)
	{
		return new EffectData[0];
	}

	/// <summary>Whether the card shows its TP: every user card carries one (CARD_DATA.tp).</summary>
	public static bool HaveTpEffect(int card_lid)
	{
		return true;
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
