// Accessor of the master table AssetBundleFile (asset-bundle label -> bundle path).
namespace DBaccessor
{
	public class AssetBundleFile_accessor : TableAccessorBase
	{
		public AssetBundleFile_accessor(DBTable table) : base(table) {}

		public string get_filePath(int index) { return Text(index, "filePath"); }
	}
}
