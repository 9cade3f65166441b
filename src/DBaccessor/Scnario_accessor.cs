// Accessor of the master table Scnario (row = story episode).
namespace DBaccessor
{
	/// <summary>
	/// Every getter reads one cell of row index through Num, cast to int except title and subtitle,
	/// which are cast to ushort.
	/// </summary>
	public class Scnario_accessor : TableAccessorBase
	{
		public Scnario_accessor(DBTable table) : base(table) {}

		public int get_uid(int index) { return (int)Num(index, "uid"); }
		public int get_type(int index) { return (int)Num(index, "type"); }
		public int get_personal(int index) { return (int)Num(index, "personal"); }
		public ushort get_title(int index) { return (ushort)Num(index, "title"); }
		public ushort get_subtitle(int index) { return (ushort)Num(index, "subtitle"); }
		public int get_miniBGSprite(int index) { return (int)Num(index, "miniBGSprite"); }
		public int get_startBG(int index) { return (int)Num(index, "startBG"); }
	}
}
