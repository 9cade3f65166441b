/*
 * Square-type codes as int constants: NONE zero, START one, LARGE two, SMALL three.
 */
namespace UI.RewardTree
{
	public struct SquareType
	{
		public const int NONE = 0;
		public const int START = 1;
		public const int LARGE = 2;
		public const int SMALL = 3;
	}
}
