// Accessor of the master table CharacterExpTable (bond exp per level).
namespace DBaccessor
{
	public class CharacterExpTable_accessor : TableAccessorBase
	{
		public CharacterExpTable_accessor(DBTable table) : base(table) {}

		public int get_level(int index) { return (int)Num(index, "level"); }
		public int get_exp(int index) { return (int)Num(index, "exp"); }
		public int get_scoreBonus(int index) { return (int)Num(index, "scoreBonus"); }
	}
}
