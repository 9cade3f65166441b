// CharacterDefine and ColorId (global): character release and word colour values.

public static class CharacterDefine
{
	/// <summary>CharacterParam release column: 1 = the character is in the game.</summary>
	public enum CCharacterReleaseType
	{
		CCharacterRelease_ON = 1,
	}
}

public static class ColorId
{
	/// <summary>Word and skill colours, 0 to 2 (InGame.WordManager uses 3 for none).</summary>
	public enum COLOR_ID
	{
		RED = 0,
		GREEN = 1,
		BLUE = 2,
	}
}
