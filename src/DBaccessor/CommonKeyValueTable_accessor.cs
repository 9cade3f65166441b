// Accessor of the master table CommonKeyValueTable (row = key). Callers pass the key as int or uint.
namespace TBdb
{
	public class _CommonKeyValueTableAccesser : DBaccessor.TableAccessorBase
	{
		public _CommonKeyValueTableAccesser(DBaccessor.DBTable table) : base(table) {}

		public int get_value(long key) { return (int)Num((int)key, "value"); }
	}
}
