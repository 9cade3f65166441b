// Accessor of the master table DirtParam (row = dirt level).
namespace DBaccessor
{
	public class DirtParam_accessor : TableAccessorBase
	{
		public DirtParam_accessor(DBTable table) : base(table) {}

		public int get_threshold(int index) { return (int)Num(index, "threshold"); }
	}
}
