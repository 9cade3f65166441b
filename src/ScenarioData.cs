// The scenario script holder that ScenarioTask reads.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DBaccessor;

/// <summary>
/// One scenario script: scnarioId is the scenario table's row, _scenarioDataAccessor its records.
/// </summary>
public class ScenarioData
{
	/// <summary>
	/// The script's records, one table row each (the master table text format, table name
	/// ScenarioData). Columns: characters (character ids by slot), speaker and message (message
	/// ids), waitLetter (seconds a letter), nextMessage (the record that follows, 0 at the end),
	/// and per task slot (ten, comma-separated) task, taskParam, valueParam (seconds) and
	/// soundLabel.
	/// </summary>
	public class ScenarioDataAccessor : TableAccessorBase
	{
		public ScenarioDataAccessor(DBTable table) : base(table) {}

		public int get_characters(int record, int slot) { return (int)Num(record, "characters", slot); }
		public ushort get_speaker(int record) { return (ushort)Num(record, "speaker"); }
		public ushort get_message(int record) { return (ushort)Num(record, "message"); }
		public float get_waitLetter(int record) { return ToFloat(Text(record, "waitLetter")); }
		public int get_nextMessage(int record) { return (int)Num(record, "nextMessage"); }
		public int get_task(int record, int slot) { return (int)Num(record, "task", slot); }
		public int get_taskParam(int record, int slot) { return (int)Num(record, "taskParam", slot); }
		public float get_valueParam(int record, int slot) { return ToFloat(Text(record, "valueParam", slot)); }
		public int get_soundLabel(int record, int slot) { return (int)Num(record, "soundLabel", slot); }

		static float ToFloat(string s)
		{
			return s.Length == 0 ? 0.0f : float.Parse(s, CultureInfo.InvariantCulture);
		}
	}

	public ScenarioDataAccessor _scenarioDataAccessor;
	public int scnarioId;

	/// <summary>
	/// Reads the script from the bundle's bytes (plain text, or encrypted as message groups are).
	/// </summary>
	public void Load(byte[] data)
	{
		if (TBcrypto.IsEncryptedBytes(data))
		{
			data = TBcrypto.DecryptBytes(data);
		}
		Dictionary<string, DBTable> tables = DBTable.ParseAll(Encoding.UTF8.GetString(data));
		_scenarioDataAccessor = new ScenarioDataAccessor(tables["ScenarioData"]);
	}
}
