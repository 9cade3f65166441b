/*
 * Pairs a reward ItemData with a day count; holds data only.
 */
namespace UI.LoginBonus
{
	public class StampData
	{
        public ItemData dist;
		public int normal_days;
	}
}
