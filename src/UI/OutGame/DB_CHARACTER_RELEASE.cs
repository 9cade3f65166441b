// The character release state that NursingPanel compares get_release with.
namespace UI.OutGame
{
	public enum DB_CHARACTER_RELEASE
	{
		GET = 1,
	}
}
