// Accessor of the master table DifficultyTable (row = difficulty id).
namespace DBaccessor
{
	public class DifficultyTable_accessor : TableAccessorBase
	{
		public DifficultyTable_accessor(DBTable table) : base(table) {}

		public int get_ap(int index) { return (int)Num(index, "ap"); }
		public ushort get_description(int index) { return (ushort)Num(index, "description"); }
		public int get_partition(int index, int arrayIndex) { return (int)Num(index, "partition", arrayIndex); }
	}
}
