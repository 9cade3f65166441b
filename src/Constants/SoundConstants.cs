// The sound label classes that panels pass to SoundManager.PlaySE (1 decide, 2 cancel, 3 dialog).

public enum SE
{
	SE_SYS01 = 1,
}

public static class SFEnm
{
	public enum MenuSeType
	{
		svSe = 2,
		seGachaPr = 3,
	}
}

public enum SOUND_LABEL
{
	SOUND_LABEL_SE_HOME_140 = 140,
	SOUND_LABEL_SE_HOME_148 = 148,
}

public enum CueSheetFile_SystemSE
{
	SYSTEM_DIALOG_OPEN_00 = 3,
}

public static class ResouceManager
{
	public enum SE_LABEL
	{
		USER_RANK_UP = 14,
		SUCCESS_RANK_UP = 15,
	}
}

public enum SoundFile
{
	SE_TAP = 1,
	SE_WINDOW_BACK = 2,
	SE_WINDOW_OPEN = 3,
}
