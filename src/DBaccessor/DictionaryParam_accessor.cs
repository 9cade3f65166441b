// Accessor of the master table DictionaryParam (row = dictionary entry; word = word ids ended by 0).
namespace DBaccessor
{
	public class DictionaryParam_accessor : TableAccessorBase
	{
		public class Record
		{
			public sbyte[] word;
		}

		public DictionaryParam_accessor(DBTable table) : base(table) {}

		public int get_word(int index, int arrayIndex) { return (int)Num(index, "word", arrayIndex); }
		public string get_main(int index) { return Text(index, "main"); }
		public string get_sub(int index) { return Text(index, "sub"); }

		/// <summary>
		/// Splits the word cell's text on commas only to count elements, then reads each element
		/// through Num and casts it to sbyte; a cell of 5,9,0 gives three reads and word = {5, 9,
		/// 0}.
		/// </summary>
		public Record this[int index]
		{
			get {
				string[] items = Text(index, "word").Split(',');
				Record record = new Record();
				record.word = new sbyte[items.Length];
				for (int i = 0; i < items.Length; i++) {
					record.word[i] = (sbyte)Num(index, "word", i);
				}
				return record;
			}
		}
	}
}
