// Accessor of the master table CardEffectFuncParam (row = card effect parameter).
namespace DBaccessor
{
	public class CardEffectFuncParam_accessor : TableAccessorBase
	{
		public CardEffectFuncParam_accessor(DBTable table) : base(table) {}

		public int get_func(int index) { return (int)Num(index, "func"); }
		public int get_funcParams(int index, int arrayIndex) { return (int)Num(index, "funcParams", arrayIndex); }
	}
}
