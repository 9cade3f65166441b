// Accessor of the master table RewardSquareIdTable (row = square label (row 0 unused)).
namespace DBaccessor
{
	/// <summary>
	/// Each getter reads one cell of row index through Num, cast to uint for treeId, squareId,
	/// parentSquare and rewardItemNum, to byte for numHideFlag and to int for the rest; iconSprite
	/// comes back as text.
	/// </summary>
	public class RewardSquareIdTable_accessor : TableAccessorBase
	{
		public RewardSquareIdTable_accessor(DBTable table) : base(table) {}

		public uint get_treeId(int index) { return (uint)Num(index, "treeId"); }
		public uint get_squareId(int index) { return (uint)Num(index, "squareId"); }
		public int get_type(int index) { return (int)Num(index, "type"); }
		public uint get_parentSquare(int index) { return (uint)Num(index, "parentSquare"); }
		public int get_parentSquareWay(int index) { return (int)Num(index, "parentSquareWay"); }
		/// <summary>
		/// x, y, wayW and wayH are plain int cells; no layout arithmetic is done with them here.
		/// </summary>
		public int get_x(int index) { return (int)Num(index, "x"); }
		public int get_y(int index) { return (int)Num(index, "y"); }
		public int get_wayW(int index) { return (int)Num(index, "wayW"); }
		public int get_wayH(int index) { return (int)Num(index, "wayH"); }
		public int get_releaseCondition(int index) { return (int)Num(index, "releaseCondition"); }
		/// <summary>
		/// ItemCondParam and ItemCondNum are array columns; each getter returns the int element
		/// arrayIndex selects within row index.
		/// </summary>
		public int get_ItemCondParam(int index, int arrayIndex) { return (int)Num(index, "ItemCondParam", arrayIndex); }
		public int get_ItemCondNum(int index, int arrayIndex) { return (int)Num(index, "ItemCondNum", arrayIndex); }
		public int get_specialCondNum(int index) { return (int)Num(index, "specialCondNum"); }
		public int get_rewardItemCategory(int index) { return (int)Num(index, "rewardItemCategory"); }
		public int get_rewardItemType(int index) { return (int)Num(index, "rewardItemType"); }
		public uint get_rewardItemNum(int index) { return (uint)Num(index, "rewardItemNum"); }
		public string get_iconSprite(int index) { return Text(index, "iconSprite"); }
		public int get_secretFlag(int index) { return (int)Num(index, "secretFlag"); }
		public byte get_numHideFlag(int index) { return (byte)Num(index, "numHideFlag"); }
	}
}
