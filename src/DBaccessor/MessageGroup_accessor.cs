// Accessor of the master table MessageGroup (message group -> asset-bundle label per language).
namespace DBaccessor
{
	public class MessageGroup_accessor : TableAccessorBase
	{
		public MessageGroup_accessor(DBTable table) : base(table) {}

		public int get_assetBundleFileLable(int index, int arrayIndex) { return (int)Num(index, "assetBundleFileLable", arrayIndex); }
	}
}
