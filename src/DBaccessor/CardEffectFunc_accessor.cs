// Accessor of the master table CardEffectFunc (row = card effect function).
namespace DBaccessor
{
	public class CardEffectFunc_accessor : TableAccessorBase
	{
		public CardEffectFunc_accessor(DBTable table) : base(table) {}

		public ushort get_name(int index) { return (ushort)Num(index, "name"); }
	}
}
