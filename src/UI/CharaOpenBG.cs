using brivovio;

namespace UI
{
	/// <summary>
	/// Charaopen panel.
	/// </summary>
	public class CharaOpenBG : PanelBase
	{
	}
}
