// Accessor of the master table CharacterUnlock (row = unlock condition).
namespace DBaccessor
{
	public class CharacterUnlock_accessor : TableAccessorBase
	{
		public CharacterUnlock_accessor(DBTable table) : base(table) {}

		public int get_costItem(int index) { return (int)Num(index, "costItem"); }
		public int get_costNum(int index) { return (int)Num(index, "costNum"); }
	}
}
