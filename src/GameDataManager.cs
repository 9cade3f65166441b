/// <summary>
/// Game settings that the Unity inspector would have set. destHost, the game server's base URL,
/// is given by the start (the host reads it from a setting); no address is written here.
/// </summary>
public static class GameDataManager
{
	public static string destHost = string.Empty;
	public static bool enableEncrypt = false;

	/// <summary>
	/// Copied into Time.timeScale every frame; 0 would stop FixedUpdate.
	/// </summary>
	public static float playSpeed = 1.0f;

	public static OutGameDataScriptableObject outGameDataScriptableObject;

	public static bool beginnerFlg = false;
	public static bool disableInGameTimer = false;

	/// <summary>
	/// Multipliers of the wait per letter for the slow and fast message speeds.
	/// </summary>
	public static float messageSpeedSlowMag = 2.0f;
	public static float messageSpeedFastMag = 0.5f;

	/// <summary>
	/// Seconds a new tile waits before it can be played.
	/// </summary>
	public static float playWaitTime = 1.0f;

	/// <summary>
	/// Seconds of a mission round, before added time.
	/// </summary>
	public static int remitTime = 60;

	public static float skinshipDispTime = 5.0f;
	public static float skinshipIdleTime = 10.0f;
	public static float storyAutoFeedWaitTime = 2.0f;
	public static float voicListDuckingVolume = 0.3f;
}
