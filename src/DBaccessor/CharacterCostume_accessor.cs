// Accessor of the master table CharacterCostume (row = costume id).
namespace DBaccessor
{
	public class CharacterCostume_accessor : TableAccessorBase
	{
		public CharacterCostume_accessor(DBTable table) : base(table) {}

		public int get_StandBase01Set(int index) { return (int)Num(index, "StandBase01Set"); }
	}
}
