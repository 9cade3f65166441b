// Accessor of the master table RewardTreeInfoTable (row = tree id (row 0 unused)).
namespace DBaccessor
{
	public class RewardTreeInfoTable_accessor : TableAccessorBase
	{
		public RewardTreeInfoTable_accessor(DBTable table) : base(table) {}

		public int get_uid(int index) { return (int)Num(index, "uid"); }
		public int get_CharaId(int index) { return (int)Num(index, "CharaId"); }
		public ushort get_treeTitle(int index) { return (ushort)Num(index, "treeTitle"); }
	}
}
