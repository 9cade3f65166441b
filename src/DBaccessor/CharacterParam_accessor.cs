// Accessor of the master table CharacterParam (row = character id).
namespace DBaccessor
{
	/// <summary>
	/// Each getter passes row index and its column name to Num and casts the number: byte for
	/// height, ushort for name and the profile columns, uint for vowel_id, int for the rest.
	/// </summary>
	public class CharacterParam_accessor : TableAccessorBase
	{
		public CharacterParam_accessor(DBTable table) : base(table) {}

		public int get_uid(int index) { return (int)Num(index, "uid"); }
		public ushort get_name(int index) { return (ushort)Num(index, "name"); }
		public int get_word_id(int index) { return (int)Num(index, "word_id"); }
		public uint get_vowel_id(int index) { return (uint)Num(index, "vowel_id"); }
		public int get_release(int index) { return (int)Num(index, "release"); }
		public int get_unlockCondition(int index) { return (int)Num(index, "unlockCondition"); }
		/// <summary>
		/// birthday is read through Text and returned as the raw string, with no date parsing here.
		/// </summary>
		public string get_birthday(int index) { return Text(index, "birthday"); }
		public byte get_height(int index) { return (byte)Num(index, "height"); }
		public ushort get_hobby(int index) { return (ushort)Num(index, "hobby"); }
		public ushort get_favorite(int index) { return (ushort)Num(index, "favorite"); }
		public ushort get_skill(int index) { return (ushort)Num(index, "skill"); }
		public ushort get_description(int index) { return (ushort)Num(index, "description"); }
		public ushort get_catchPhrase(int index) { return (ushort)Num(index, "catchPhrase"); }
		/// <summary>
		/// member is an array column; arrayIndex chooses the element of row index, which is
		/// returned as a byte.
		/// </summary>
		public byte get_member(int index, int arrayIndex) { return (byte)Num(index, "member", arrayIndex); }
		public int get_costume(int index) { return (int)Num(index, "costume"); }
		public int get_voiceTable(int index) { return (int)Num(index, "voiceTable"); }
		public int get_dirtTable(int index) { return (int)Num(index, "dirtTable"); }
		/// <summary>
		/// InGameFlow.Init adds miniAtlas, cutIn01Atlas, cutIn03Atlas and StandBase02Set of each
		/// non-empty deck member to the bundle ids it loads, and Free unloads them, so these cells
		/// are used as asset bundle ids.
		/// </summary>
		public int get_miniAtlas(int index) { return (int)Num(index, "miniAtlas"); }
		public int get_statusAtlas(int index) { return (int)Num(index, "statusAtlas"); }
		public int get_cutIn01Atlas(int index) { return (int)Num(index, "cutIn01Atlas"); }
		public int get_cutIn03Atlas(int index) { return (int)Num(index, "cutIn03Atlas"); }
		public int get_StandBase01Set(int index) { return (int)Num(index, "StandBase01Set"); }
		public int get_StandBase02Set(int index) { return (int)Num(index, "StandBase02Set"); }
	}
}
