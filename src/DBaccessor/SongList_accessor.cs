// Accessor of the master table SongList (row = song).
namespace DBaccessor
{
	/// <summary>
	/// Getters read single cells of row index through Num; title and description are cast to
	/// ushort, Song and locked to int.
	/// </summary>
	public class SongList_accessor : TableAccessorBase
	{
		public SongList_accessor(DBTable table) : base(table) {}

		public int get_Song(int index) { return (int)Num(index, "Song"); }
		public ushort get_title(int index) { return (ushort)Num(index, "title"); }
		public ushort get_description(int index) { return (ushort)Num(index, "description"); }
		public int get_locked(int index) { return (int)Num(index, "locked"); }
	}
}
