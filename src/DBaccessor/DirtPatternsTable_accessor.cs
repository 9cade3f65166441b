// Accessor of the master table DirtPatternsTable (row = dirt pattern).
namespace DBaccessor
{
	/// <summary>
	/// Each getter reads one cell of row index through Num and casts it; pattern comes back as a
	/// byte, alpha, degree and scale as int.
	/// </summary>
	public class DirtPatternsTable_accessor : TableAccessorBase
	{
		public DirtPatternsTable_accessor(DBTable table) : base(table) {}

		public byte get_pattern(int index) { return (byte)Num(index, "pattern"); }
		public int get_alpha(int index) { return (int)Num(index, "alpha"); }
		public int get_degree(int index) { return (int)Num(index, "degree"); }
		public int get_scale(int index) { return (int)Num(index, "scale"); }
	}
}
