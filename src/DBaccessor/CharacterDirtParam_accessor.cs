// Accessor of the master table CharacterDirtParam (row = dirt table id; dirtTables holds the 60 cells).
namespace DBaccessor
{
	public class CharacterDirtParam_accessor : TableAccessorBase
	{
		public CharacterDirtParam_accessor(DBTable table) : base(table) {}

		public int get_dirtTables(int index, int arrayIndex) { return (int)Num(index, "dirtTables", arrayIndex); }
	}
}
