// Accessor of the master table CardEffect (row = one effect of a card: its funcParam, and its value by level from level 1).
namespace DBaccessor
{
	public class CardEffect_accessor : TableAccessorBase
	{
		public CardEffect_accessor(DBTable table) : base(table) {}

		public int get_card(int index) { return (int)Num(index, "card"); }
		public int get_funcParam(int index) { return (int)Num(index, "funcParam"); }
		public int get_values(int index, int arrayIndex) { return (int)Num(index, "values", arrayIndex); }
	}
}
