// The in-game constant classes that the HUD panels use.

/// <summary>
/// Tween groups of the in-game prefabs.
/// </summary>
public static class AnimeTabType
{
	public enum BotPanel
	{
		COUNT_DOWN = 2,
	}

	public enum Word
	{
		DESTORY = 1,
	}

	public enum CorrectWord
	{
		END = 1,
	}
}

/// <summary>
/// Asset bundle labels of the in-game prefabs and effects.
/// </summary>
public static class AssetBundleNo
{
	public enum UIPanel
	{
		DOWN = 157,
	}

	public enum PrefabUI
	{
		HUD_COMBO_COUNTER = 158,
	}

	public enum EffectInGame
	{
		IN_GAME_THREE_SKILL_IN_EFFECT = 177,
		IN_GAME_COLOR_RED_SKILL_IN_EFFECT = 181,
		IN_GAME_COLOR_GREEN_SKILL_IN_EFFECT = 182,
		IN_GAME_COLOR_BLUE_SKILL_IN_EFFECT = 184,
	}
}

public static class AssetBundleDataType
{
	/// <summary>
	/// The word tile prefab's label.
	/// </summary>
	public const int PrefabWord200 = 159;
}

public static class ValueConst
{
	public const int COMBO_DIGIT_NUM_2 = 2;
	public const int COMBO_DIGIT_NUM_3 = 3;
	public const int COUNT_NUM_0 = 0;
	public const float TRANSFORM_LOCALSCALE_1 = 1.0f;
}

/// <summary>
/// Sound labels of the in-game panels.
/// </summary>
public static class SoundConst
{
	public enum UIPanel
	{
		COUNT_DOWN = 77,
	}
}

public static class SoundData
{
	public const int InGameSeWordFlutter = 58;
}

/// <summary>
/// Tween groups of the result panel.
/// </summary>
public enum GROUP_ALL
{
	GROUP_1 = 1,
	GROUP_3 = 3,
	GROUP_4 = 4,
	GROUP_5 = 5,
}
