// Accessor of the master table MissionWordParam (row = mission word record; words = dictionary row per colour).
namespace DBaccessor
{
	public class MissionWordParam_accessor : TableAccessorBase
	{
		public MissionWordParam_accessor(DBTable table) : base(table) {}

		public int get_words(int index, int arrayIndex) { return (int)Num(index, "words", arrayIndex); }
	}
}
