// Accessor of the master table CardParam (row = card id).
namespace DBaccessor
{
	/// <summary>
	/// Each getter reads one cell of row index through Num and casts it: ushort for name, comment
	/// and costume, uint for resourceId, int for the rest.
	/// </summary>
	public class CardParam_accessor : TableAccessorBase
	{
		public CardParam_accessor(DBTable table) : base(table) {}

		public ushort get_name(int index) { return (ushort)Num(index, "name"); }
		public ushort get_comment(int index) { return (ushort)Num(index, "comment"); }
		public int get_rarity(int index) { return (int)Num(index, "rarity"); }
		public ushort get_costume(int index) { return (ushort)Num(index, "costume"); }
		/// <summary>
		/// charas is an array column: arrayIndex picks the element within row index, read through
		/// the three-argument Num.
		/// </summary>
		public int get_charas(int index, int arrayIndex) { return (int)Num(index, "charas", arrayIndex); }
		public uint get_resourceId(int index) { return (uint)Num(index, "resourceId"); }
		public int get_thumbAtlas(int index) { return (int)Num(index, "thumbAtlas"); }
		public int get_detailAtlas(int index) { return (int)Num(index, "detailAtlas"); }
		public int get_stillAtlas(int index) { return (int)Num(index, "stillAtlas"); }
		public int get_tp(int index) { return (int)Num(index, "tp"); }
	}
}
