// Stands in for the missing scenario script holder that ScenarioTask reads.

/// <summary>
/// One scenario script: scnarioId is the scenario table's row, _scenarioDataAccessor its records.
/// </summary>
public class ScenarioData
{
	/// <summary>
	/// The script's records. Each record has character slots, a speaker, a message and ten task
	/// slots; get_nextMessage is the record that follows, 0 at the end.
	/// </summary>
	public class ScenarioDataAccessor
	{
		public int get_characters(int record, int slot)
		{
			return 0;
		}

		public ushort get_speaker(int record)
		{
			return 0;
		}

		public ushort get_message(int record)
		{
			return 0;
		}

		public float get_waitLetter(int record)
		{
			return 0.0f;
		}

		public int get_nextMessage(int record)
		{
			return 0;
		}

		public int get_task(int record, int slot)
		{
			return 0;
		}

		public int get_taskParam(int record, int slot)
		{
			return 0;
		}

		public float get_valueParam(int record, int slot)
		{
			return 0.0f;
		}

		public int get_soundLabel(int record, int slot)
		{
			return 0;
		}
	}

	public ScenarioDataAccessor _scenarioDataAccessor = new ScenarioDataAccessor();
	public int scnarioId;
}
