// Accessor of the master table LoginBonusDistribution (row = login bonus reward).
namespace DBaccessor
{
	/// <summary>
	/// Every getter returns one int cell of row index through Num; date_n, like the other columns,
	/// is read as a number here, not as a date string.
	/// </summary>
	public class LoginBonusDistribution_accessor : TableAccessorBase
	{
		public LoginBonusDistribution_accessor(DBTable table) : base(table) {}

		public int get_reason(int index) { return (int)Num(index, "reason"); }
		public int get_date_n(int index) { return (int)Num(index, "date_n"); }
		public int get_item_category(int index) { return (int)Num(index, "item_category"); }
		public int get_item_id(int index) { return (int)Num(index, "item_id"); }
		public int get_item_num(int index) { return (int)Num(index, "item_num"); }
	}
}
