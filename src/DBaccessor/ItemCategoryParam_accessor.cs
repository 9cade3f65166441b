// Accessor of the master table ItemCategoryParam (row = item category).
namespace DBaccessor
{
	public class ItemCategoryParam_accessor : TableAccessorBase
	{
		public ItemCategoryParam_accessor(DBTable table) : base(table) {}

		public int get_cardSlotDropIconSpriteId(int index) { return (int)Num(index, "cardSlotDropIconSpriteId"); }
	}
}
