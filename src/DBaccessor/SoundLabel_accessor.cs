// Accessor of the master table SoundLabel (sound label -> asset-bundle label).
namespace DBaccessor
{
	public class SoundLabel_accessor : TableAccessorBase
	{
		public SoundLabel_accessor(DBTable table) : base(table) {}

		public int get_assetBundleFileID(int index) { return (int)Num(index, "assetBundleFileID"); }
	}
}
