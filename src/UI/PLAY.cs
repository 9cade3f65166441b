namespace UI
{
	/// <summary>
	/// Animation kinds handed to PanelBase.PlayAnimation.
	/// </summary>
	public static class PLAY
	{
		public const int INIT = 0;
		public const int LOOP = 1;
		public const int FINISH = 2;
	}
}
