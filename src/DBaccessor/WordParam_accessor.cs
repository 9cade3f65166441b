// Accessor of the master table WordParam (row = word id).
namespace DBaccessor
{
	public class WordParam_accessor : TableAccessorBase
	{
		public WordParam_accessor(DBTable table) : base(table) {}

		public string get_sprite_name(int index) { return Text(index, "sprite_name"); }
	}
}
