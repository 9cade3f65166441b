// Accessor of the master table LoginBonusTable (row = login bonus event id).
namespace DBaccessor
{
	/// <summary>
	/// Each getter reads one named column of the row at index, through the base class's Num for
	/// numbers and Text for strings.
	/// </summary>
	public class LoginBonusTable_accessor : TableAccessorBase
	{
		public LoginBonusTable_accessor(DBTable table) : base(table) {}

		public int get_disply_type(int index) { return (int)Num(index, "disply_type"); }
		public int get_ui_id(int index) { return (int)Num(index, "ui_id"); }
		public int get_num_days(int index) { return (int)Num(index, "num_days"); }
		public int get_repeat(int index) { return (int)Num(index, "repeat"); }
		/// <summary>
		/// Start and end times come back as unparsed text, picked by array slot.
		/// </summary>
		public string get_start_datetime(int index, int arrayIndex) { return Text(index, "start_datetime", arrayIndex); }
		public string get_end_datetime(int index, int arrayIndex) { return Text(index, "end_datetime", arrayIndex); }
	}
}
