/*
 * Square-state codes as int constants: NONE zero, LOCK one, CLEARED two.
 */
namespace UI.RewardTree
{
	public struct SquareState
	{
		public const int NONE = 0;
		public const int LOCK = 1;
		public const int CLEARED = 2;
	}
}
