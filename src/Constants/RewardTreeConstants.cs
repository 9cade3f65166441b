// Reward constants (global): reward categories, tree square types and conditions.
// Values marked "inferred" are not in the code; they only have to agree with data/ and stubs/GameServer.

/// <summary>Reward category ids (reward tree squares, shop product sets). Items are 4 and cards
/// 14, as the reward dialogs use them; the others are inferred free ids.</summary>
public enum RewardKind
{
	idTypeCharater = 1,
	idTypeItem = 4,
	idTypeExtFace = 7,
	idtypeLoveOpt = 8,
	idTypeCard = 14,
}

/// <summary>Reward categories of a server reward that are items. Inferred from the item
/// categories the reward dialogs handle.</summary>
public enum NwoRewardCategory
{
	ITEM = 4,
	ITEM_BAG_1 = 5,
	ITEM_BAG_2 = 6,
	ITEM_BAG_3 = 13,
	ITEM_BAG_4 = 16,
	ITEM_MIX = 18,
}

/// <summary>Square types of the reward tree (as UI.RewardTree.SquareType).</summary>
public enum eTreeSquareType
{
	MAIN = 1,
	HERO = 2,
	NORMAL = 3,
}

/// <summary>Release conditions that need a bond level (as UI.RewardTree.ConditionTypeId).</summary>
public enum eReleaseCondition
{
	AS = 2,
	TK = 3,
}

/// <summary>numHideFlag value that hides a square's number.</summary>
public enum eInvisible : byte
{
	INVISIBLE = 1,
}

/// <summary>Reward categories whose square shows no count. Inferred (free ids).</summary>
public static class ItemCategoryType
{
	public const int NOMI = 19;
	public const int KEY_CHALLENGE = 20;
}
