// The character list id that TopPanel compares deck slots with.
namespace wvcore
{
	public enum CHARALIST_ID
	{
		NONE = 0,
	}
}
