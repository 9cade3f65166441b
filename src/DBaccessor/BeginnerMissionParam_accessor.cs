// Accessor of the master table BeginnerMissionParam (row = beginner mission id).
namespace DBaccessor
{
	/// <summary>
	/// Every getter hands its row index and a column name to the base class's Num, then casts the
	/// number to its own return type; the string literal picks the column, not the method name.
	/// </summary>
	public class BeginnerMissionParam_accessor : TableAccessorBase
	{
		public BeginnerMissionParam_accessor(DBTable table) : base(table) {}

		public int get_targetValue(int index) { return (int)Num(index, "targetValue"); }
		public int get_message(int index) { return (int)Num(index, "message"); }
		public int get_rewardCategory(int index) { return (int)Num(index, "rewardCategory"); }
		public int get_rewardItem(int index) { return (int)Num(index, "rewardItem"); }
		public int get_rewardNum(int index) { return (int)Num(index, "rewardNum"); }
	}
}
