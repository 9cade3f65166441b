// Equipment and card constants (global): message ids, key-value table keys, item ids, tween groups.
// Values marked "inferred" are not in the code; they only have to agree with data/.

/// <summary>funcParam ids of the card effect table (_cardEffectFuncParamAccessor). Inferred: the
/// equip list shows funcParams 1 to 6.</summary>
public enum CardFuncParam
{
	Score = 1,
	Skill = 2,
	SkillValue = 3,
	BombValue = 4,
	Dirty = 5,
	Experience = 6,
}

/// <summary>func ids of the card effect function table (_cardEffectFuncAccessor). Inferred.</summary>
public enum CardFunc
{
	DeltaProbability = 6,
}

/// <summary>tweenGroup ids of the gacha card preview's comment tweens. Inferred.</summary>
public enum CardPreviewAnimeTag
{
	COMMENT_NONE_IN = 41,
	COMMENT_EXIST_IN = 42,
}

/// <summary>tweenGroup ids of the card detail window's comment tweens. Inferred.</summary>
public enum PATTERN_EQUIP_CARDDETAIL
{
	NONE_COMMENT = 41,
	COMMENT_EXIST = 42,
}

/// <summary>tweenGroup id of the grow stage tweens. Inferred.</summary>
public enum PATTERN_EQUIP_CARDGROW
{
	STAGE = 51,
}

/// <summary>tweenGroup ids of a grow item row: item held or not. Inferred.</summary>
public enum PATTERN_EQUIP_CARDGROW_RESULT_LIST
{
	HAVE = 61,
	NO_HAVE = 62,
}

/// <summary>Common key-value table key of the lowest rarity whose comment the detail shows (the
/// gacha preview reads the same key 13).</summary>
public enum CommomKeyLock2
{
	EQUIP_CARD_COMMENT_RARITY = 13,
}

/// <summary>Common key-value table keys: items needed to unlock card slots 1 to 5, and the lowest
/// rarity that gets the sell warning. Inferred (free keys).</summary>
public enum CommonKeyIndexer
{
	BREAK_CARDSLOT_01 = 18,
	BREAK_CARDSLOT_02 = 19,
	BREAK_CARDSLOT_03 = 20,
	BREAK_CARDSLOT_04 = 21,
	BREAK_CARDSLOT_05 = 22,
	DISASSEMBLE_RARITY = 23,
}

/// <summary>Common key-value table key of the most of one grow item used at once. Inferred (free
/// key).</summary>
public enum COMMON_PARAM_TABLE_INDEX
{
	EXP_ITEM_MAX_USE_NUM = 24,
}

/// <summary>Message ids of the equip windows; MENU_EQUIPnnnn is message nnnn.</summary>
public static class OutGameMessageIndexer
{
	public const ushort MENU_EQUIP186 = 186;
	public const ushort MENU_EQUIP686 = 686;
	public const ushort MENU_EQUIP1401 = 1401;
	public const ushort MENU_EQUIP4046 = 4046;
	public const ushort MENU_EQUIP4051 = 4051;
	public const ushort MENU_EQUIP4061 = 4061;
	public const ushort MENU_EQUIP4451 = 4451;
	public const ushort MENU_EQUIP4465 = 4465;
	public const ushort MENU_EQUIP4466 = 4466;
	public const ushort MENU_EQUIP4467 = 4467;
	public const ushort MENU_EQUIP4471 = 4471;
	public const ushort MENU_EQUIP4472 = 4472;
	public const ushort MENU_EQUIP4473 = 4473;
	public const ushort MENU_EQUIP_4681 = 4681;
	/// <summary>The sell window's yes label. Inferred.</summary>
	public const ushort SERVICE1 = 4474;
}

/// <summary>Item ids.</summary>
public static class ItemSys
{
	public enum ITEM_LID
	{
		/// <summary>The coin the grow costs (item 1) and the sale pays.</summary>
		IL_BRILLIANCE_COIN = 1,
		/// <summary>The item a card slot unlock costs.</summary>
		IL_CARD_SLOT_EXPAND = 14,
	}
}

/// <summary>Item ids of the inventory.</summary>
public static class ItemNoElement
{
	public enum EnmItemNo
	{
		/// <summary>The diamond (stone) row of the item table.</summary>
		STONE = 2,
	}
}
