// Stands in for the missing story flow (FlowID.Story, StoryMain, StoryBoy, StoryEvent); bare for now.
using brivovio;

namespace OutGame.Story
{
	/// <summary>
	/// The story lists (main, characters, event) and the reading of a story.
	/// </summary>
	public class StoryFlow : TBflow
	{
		/// <summary>
		/// The list the flow opens on; one shared instance serves the four flow ids.
		/// </summary>
		public enum StartMode
		{
			Normal,
			Main,
			Boys,
			Event,
		}

		/// <summary>
		/// The root panel's groups that carry a new mark.
		/// </summary>
		public enum PanelID
		{
			main,
			kizuna,
			sub,
			unlock,
			evt,
		}

		/// <summary>
		/// The scenario table's type of a character story (1 is main, 5 is event).
		/// </summary>
		public enum StoryKind
		{
			Mission = 2,
			Couple = 3,
			Boys = 4,
		}

		/// <summary>
		/// An episode's read state: 0 locked, 1 new.
		/// </summary>
		public enum NewBoy
		{
			enClose = 0,
			enOpen = 1,
		}

		public StartMode startMode { get; set; }

		public StoryFlow()
		{
		}

		public override bool Init()
		{
			return true;
		}

		public override void Update(float deltaTime)
		{
		}

		public override void Free()
		{
		}

		public override void ExecFinalize()
		{
		}

		/// <summary>
		/// The read state of the scenario table's row.
		/// </summary>
		public int getReadData(int row)
		{
			return 0;
		}

		/// <summary>
		/// True when the group holds a new episode.
		/// </summary>
		public bool getUnread(PanelID panelID)
		{
			return false;
		}

		public bool isMainPanel()
		{
			return false;
		}

		public bool isCharaPanel()
		{
			return false;
		}

		public bool isEventPanel()
		{
			return false;
		}

		/// <summary>
		/// The character panel was closed with no character chosen.
		/// </summary>
		public void Cancel()
		{
		}
	}
}
