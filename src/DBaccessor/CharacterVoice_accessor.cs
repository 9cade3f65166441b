// Accessor of the master table CharacterVoice (row = voice table; cells are sound labels).
namespace DBaccessor
{
	/// <summary>
	/// Each getter reads one int cell of row index through Num; skillCutIns, clearWords,
	/// gameResults and levelUps are array columns, and arrayIndex selects which element is
	/// returned.
	/// </summary>
	public class CharacterVoice_accessor : TableAccessorBase
	{
		public CharacterVoice_accessor(DBTable table) : base(table) {}

		public int get_title(int index) { return (int)Num(index, "title"); }
		public int get_catchPhrase(int index) { return (int)Num(index, "catchPhrase"); }
		public int get_formation(int index) { return (int)Num(index, "formation"); }
		public int get_enlist(int index) { return (int)Num(index, "enlist"); }
		public int get_gameStart(int index) { return (int)Num(index, "gameStart"); }
		public int get_skillCutIns(int index, int arrayIndex) { return (int)Num(index, "skillCutIns", arrayIndex); }
		public int get_skill3CharaCombo(int index) { return (int)Num(index, "skill3CharaCombo"); }
		public int get_skillResult(int index) { return (int)Num(index, "skillResult"); }
		public int get_clearWords(int index, int arrayIndex) { return (int)Num(index, "clearWords", arrayIndex); }
		public int get_gameResults(int index, int arrayIndex) { return (int)Num(index, "gameResults", arrayIndex); }
		public int get_levelUps(int index, int arrayIndex) { return (int)Num(index, "levelUps", arrayIndex); }
	}
}
