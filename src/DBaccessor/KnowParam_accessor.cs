// Accessor of the master table KnowParam (row = know task id).
namespace DBaccessor
{
	/// <summary>
	/// Each getter reads one int cell of row index through Num; the column is chosen by the string
	/// literal, not by the method name.
	/// </summary>
	public class KnowParam_accessor : TableAccessorBase
	{
		public KnowParam_accessor(DBTable table) : base(table) {}

		public int get_type(int index) { return (int)Num(index, "type"); }
		public int get_target_value(int index) { return (int)Num(index, "target_value"); }
		public int get_description(int index) { return (int)Num(index, "description"); }
		public int get_word_count(int index) { return (int)Num(index, "word_count"); }
		public int get_rewardItem(int index) { return (int)Num(index, "rewardItem"); }
	}
}
