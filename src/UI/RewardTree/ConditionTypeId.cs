/*
 * Condition-type codes held as plain int constants, NONE at zero through CHARA_FATE at three.
 */
namespace UI.RewardTree
{
	public struct ConditionTypeId
	{
		public const int NONE = 0;
		public const int ITEM_ONLY = 1;
		public const int ITEM_AND_CHARA_FATE = 2;
		public const int CHARA_FATE = 3;
	}
}
