// The out-game constant classes that the panels use.

public static class CharaCall
{
	public enum CCharaID
	{
		CCharaID_INVALID = -1,
	}
}

/// <summary>
/// The beginner mission reward category shown with the sickle icon.
/// </summary>
public enum MissionRewardType
{
	Sickle = 7,
}

/// <summary>
/// Message ids of the beginner mission window.
/// </summary>
public enum MessageType : ushort
{
	CrewsMissionGet01 = 0,
	CrewsMissionGet02 = 0,
	ResultButtonClose = 87,
}

/// <summary>
/// Tween groups of a party slot's dirt icon.
/// </summary>
public enum EffectTweenProcess
{
	NURSING = 0,
	NURSING_END = 5,
	NURSING_END_ALL = 4,
}

public static class NursingController
{
	/// <summary>
	/// Dirt levels: from NORMAL dirty, WARNING the last cleanable one, MAX the dirty form.
	/// </summary>
	public enum DIRT_LEVEL
	{
		NORMAL = 1,
		WARNING = 4,
		MAX = 5,
	}
}

/// <summary>
/// Asset bundle labels of the care effects, preloaded by OutGameManager.
/// </summary>
public static class EfAssetList
{
	public static class EFFECT_LIST_IDX
	{
		public const int EF_NURSING_BG = 54;
		public const int EF_NURSING_CLEAR01 = 55;
		public const int EF_NURSING_DUST00 = 56;
		public const int EF_NURSING_FIN_00 = 57;
		public const int EF_NURSING_FIN_01 = 58;
		public const int EF_NURSING_CHANGE = 59;
		public const int EF_NURSING_KIZUNA_UP = 60;
		public const int EF_NURSING_INK = 61;
	}
}

public static class DataDefine
{
	/// <summary>
	/// Asset bundle labels of replaceable prefabs.
	/// </summary>
	public enum replacedata
	{
		NULL_BALLON = 50,
	}
}

/// <summary>
/// Tween groups of a panel: 0 loops, 1 plays in, 2 plays out.
/// </summary>
public static class UIdefines
{
	public enum TWEEN_ID
	{
		LOOP = 0,
		IN = 1,
		OUT = 2,
	}
}

/// <summary>
/// Message ids; 0 where src does not tell the id.
/// </summary>
public enum DefaultMessage : ushort
{
	EP6_PACK_INCREASE = 0,
	POPUP_I_YES = 298,
	COM_NO = 186,
}

/// <summary>
/// Message ids; 0 where src does not tell the id.
/// </summary>
public static class MessageTable
{
	public static class ID
	{
		public const ushort CHOUSEN_COMMON_00007 = 87;
		public const ushort REWARD_HEAD_02 = 3069;
		public const ushort event_reward_txt_00 = 0;
		public const ushort reward_head_00 = 0;
		public const ushort event_ranking_point_01 = 0;
		public const ushort order_button_asc = 0;
		public const ushort order_button_desc = 0;
		public const ushort ent_param_0 = 0;
		public const ushort lvex_00 = 0;
	}
}

/// <summary>
/// Keys of the common key-value table.
/// </summary>
public static class KeyValueTable
{
	public enum EnumType
	{
		CARD_EXTEND_MAX = 15,
		CARD_EXTEND_NUM = 16,
		CARD_EXTEND_DIAMOND = 17,
	}
}

/// <summary>
/// Message ids that the result panel names.
/// </summary>
public static class eft
{
	public const ushort wid_7662 = 7662;
}
