// Accessor of the master table UserExpTable (row = user level).
namespace DBaccessor
{
	public class UserExpTable_accessor : TableAccessorBase
	{
		public UserExpTable_accessor(DBTable table) : base(table) {}

		public int get_level(int index) { return (int)Num(index, "level"); }
		public int get_exp(int index) { return (int)Num(index, "exp"); }
		public int get_ap(int index) { return (int)Num(index, "ap"); }
	}
}
