// Accessor of the master table ScenarioParam (scenario task codes and resources).
namespace DBaccessor
{
	public class ScenarioParam_accessor : TableAccessorBase
	{
		public ScenarioParam_accessor(DBTable table) : base(table) {}

		public int get_value(int index) { return (int)Num(index, "value"); }
		public int get_assetBundleFile(int index) { return (int)Num(index, "assetBundleFile"); }
		public string get_stringData(int index) { return Text(index, "stringData"); }
	}
}
