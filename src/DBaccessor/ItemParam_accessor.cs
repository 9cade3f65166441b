// Accessor of the master table ItemParam (row = item id).
namespace DBaccessor
{
	/// <summary>
	/// Numeric cells come through Num with the getter's cast; spriteName and treeSpriteName come
	/// back as raw strings from Text.
	/// </summary>
	public class ItemParam_accessor : TableAccessorBase
	{
		public ItemParam_accessor(DBTable table) : base(table) {}

		public int get_uid(int index) { return (int)Num(index, "uid"); }
		public ushort get_name(int index) { return (ushort)Num(index, "name"); }
		public ushort get_description(int index) { return (ushort)Num(index, "description"); }
		public ushort get_itemDetail(int index) { return (ushort)Num(index, "itemDetail"); }
		public string get_spriteName(int index) { return Text(index, "spriteName"); }
		public string get_treeSpriteName(int index) { return Text(index, "treeSpriteName"); }
		public int get_itemPriority(int index) { return (int)Num(index, "itemPriority"); }
		public int get_stockLimit(int index) { return (int)Num(index, "stockLimit"); }
		/// <summary>
		/// values is an array column; arrayIndex picks which element of row index is returned, as
		/// an int.
		/// </summary>
		public int get_values(int index, int arrayIndex) { return (int)Num(index, "values", arrayIndex); }
		public int get_gachaSpriteId(int index) { return (int)Num(index, "gachaSpriteId"); }
		public int get_cardSlotDropSpriteId(int index) { return (int)Num(index, "cardSlotDropSpriteId"); }
	}
}
