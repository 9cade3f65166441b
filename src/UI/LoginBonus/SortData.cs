/*
 * Pairs a day count with an lid value; holds data only.
 */
namespace UI.LoginBonus
{
	public class SortData
	{
		public int normal_days;
		public int lid;
	}
}
