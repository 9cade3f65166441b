// Stands in for the missing mission round flow (FlowID.InGame); bare for now.
using System.Collections.Generic;
using brivovio;

namespace InGame
{
	/// <summary>
	/// One round of a mission, then its results.
	/// </summary>
	public class InGameFlow : TBflow
	{
		/// <summary>
		/// The results step that ResultPanel drives.
		/// </summary>
		public class StateResult
		{
			public void ChangeCreateEventRewardDialog()
			{
			}

			public void ChangeCheckCharLevelUp()
			{
			}

			public void ChangeCreateDirtMaxDialog(List<int> charIds)
			{
			}

			public void ChangeCheckUserLevelUp()
			{
			}
		}

		/// <summary>
		/// Run when the pause button is hit or the app loses focus.
		/// </summary>
		public UI.ISimpleCallback _pauseButtonCallback;

		public UI.BotPanel BotPanel { get; private set; }
		public UI.FramePanel FramePanel { get; private set; }
		public int ScoreValue { get; private set; }
		public int AchieveWord { get; private set; }

		public InGameFlow()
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
	}
}
