// Stands in for the missing mission select flow (FlowID.MissionSelect); bare for now.
using brivovio;

namespace OutGame.MissionSelect
{
	/// <summary>
	/// Mission select: difficulty, event page, start of a mission.
	/// </summary>
	public class MissionSelectFlow : TBflow
	{
		public MissionSelectFlow()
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
		/// The tutorial guide's start button.
		/// </summary>
		public void RequestTutorialMissionStart()
		{
		}
	}
}
