// Accessor of the master table CharacterSkinshipParam (touch reactions).
namespace DBaccessor
{
	/// <summary>
	/// Numeric columns go through Num and are cast to each getter's type; the four date and time
	/// columns come back from Text as raw strings, so any comparison with the clock is left to the
	/// caller.
	/// </summary>
	public class CharacterSkinshipParam_accessor : TableAccessorBase
	{
		public CharacterSkinshipParam_accessor(DBTable table) : base(table) {}

		public int get_character(int index) { return (int)Num(index, "character"); }
		public int get_trigger(int index) { return (int)Num(index, "trigger"); }
		public byte get_eventType(int index) { return (byte)Num(index, "eventType"); }
		public int get_dirtLevel(int index) { return (int)Num(index, "dirtLevel"); }
		/// <summary>
		/// expRange is an array column; arrayIndex picks the element of row index, returned as a
		/// byte.
		/// </summary>
		public byte get_expRange(int index, int arrayIndex) { return (byte)Num(index, "expRange", arrayIndex); }
		public int get_faceID(int index) { return (int)Num(index, "faceID"); }
		public int get_isEyeCatch(int index) { return (int)Num(index, "isEyeCatch"); }
		public ushort get_message(int index) { return (ushort)Num(index, "message"); }
		public int get_soundLabel(int index) { return (int)Num(index, "soundLabel"); }
		public string get_startDate(int index) { return Text(index, "startDate"); }
		public string get_endDate(int index) { return Text(index, "endDate"); }
		public string get_startTime(int index) { return Text(index, "startTime"); }
		public string get_endTime(int index) { return Text(index, "endTime"); }
	}
}
