// Stands in for the project's missing OutGame.RewardTree.MainFlow: the reward tree screen's flow.
using brivovio;
using Flow;

namespace OutGame.RewardTree
{
	/// <summary>
	/// Flow of the reward tree screen (FlowID.RewardTree), owner of UI.RewardTree.RewardTree.
	/// Bare for now.
	/// </summary>
	public class MainFlow : TBflow
	{
		public MainFlow()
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
		/// Leaves the tree screen for flowID. nextFlowID is set before returning, so the caller can
		/// still change the windows the next flow opens.
		/// </summary>
		public void BackFromWindow(FlowIDs.FlowID flowID)
		{
			TBflowManager.Instance.nextFlowID = flowID;
			TBflowManager.Instance.JumpFlow();
		}
	}
}
