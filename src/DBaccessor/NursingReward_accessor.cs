// Accessor of the master table NursingReward (row = thanks reward).
namespace DBaccessor
{
	public class NursingReward_accessor : TableAccessorBase
	{
		public NursingReward_accessor(DBTable table) : base(table) {}

		public int get_character(int index) { return (int)Num(index, "character"); }
		public int get_characterSkinships(int index, int arrayIndex) { return (int)Num(index, "characterSkinships", arrayIndex); }
	}
}
