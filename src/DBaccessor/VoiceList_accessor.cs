// Accessor of the master table VoiceList (row = voice of the status screen).
namespace DBaccessor
{
	public class VoiceList_accessor : TableAccessorBase
	{
		public VoiceList_accessor(DBTable table) : base(table) {}

		public int get_character(int index) { return (int)Num(index, "character"); }
		public int get_voice(int index) { return (int)Num(index, "voice"); }
		public ushort get_title(int index) { return (ushort)Num(index, "title"); }
		public ushort get_description(int index) { return (ushort)Num(index, "description"); }
		public int get_locked(int index) { return (int)Num(index, "locked"); }
	}
}
