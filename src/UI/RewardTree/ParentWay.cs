/*
 * Parent-direction codes as int constants: NONE is zero, then CENTER, LEFT, RIGHT as 1 to 3.
 */
namespace UI.RewardTree
{
	public struct ParentWay
	{
		public const int NONE = 0;
		public const int CENTER = 1;
		public const int LEFT = 2;
		public const int RIGHT = 3;
	}
}
