// OutGame.RewardTree.MainFlow: the reward tree screen's flow.
using brivovio;
using Caltenex.WebNetwork;
using Flow;

namespace OutGame.RewardTree
{
	/// <summary>
	/// Flow of the reward tree screen (FlowID.RewardTree), owner of UI.RewardTree.RewardTree:
	/// loads the user's opened squares (ApiTreeList), then shows the tree list of the current
	/// character and runs the tree's state machine.
	/// </summary>
	public class MainFlow : TBflow
	{
		private enum Phase
		{
			TreeListRequest,
			TreeListWait,
			WaitOpenErrorDialog,
			ErrorDialogUpdate,
			Update,
		}

		private Phase _phase = Phase.TreeListRequest;

		private ApiTreeList _tree_list_api = null;

		private UI.RewardTree.RewardTree _tree = null;

		public MainFlow()
		{
		}

		public override bool Init()
		{
			_phase = Phase.TreeListRequest;
			_tree_list_api = null;
			_tree = null;
			RewardTreeDBUtility.Initialize();
			return true;
		}

		public override void Update(float deltaTime)
		{
			switch (_phase)
			{
				case Phase.TreeListRequest:
					_phase = Phase.TreeListWait;
					_tree_list_api = new ApiTreeList();
					TaskWorker.Instance.AddTask(_tree_list_api.Connecting<ApiTreeList>(OnTreeList), false);
					break;
				case Phase.WaitOpenErrorDialog:
					if (UI.UIDialogManager.Instance.CreateDialog(UI.UIDialogManager.DialogType.Button_Ok,
						MessageManager.Instance.GetMessage(4715),
						ApiCore.GetNetworkErrorMessage(_tree_list_api._response.message_id, _tree_list_api._response.result_code),
						OnErrorDialogClose))
					{
						SoundManager.Instance.PlaySE(3);
						_phase = Phase.ErrorDialogUpdate;
					}
					break;
				case Phase.Update:
					_tree.OnUpdate(deltaTime);
					break;
			}
		}

		public override void Free()
		{
			_tree = null;
			_tree_list_api = null;
		}

		public override void ExecFinalize()
		{
		}

		private void OnTreeList(ApiTreeList api)
		{
			if (api.Result != ApiTreeList.RESULT_CODE.SUCCESS)
			{
				_phase = Phase.WaitOpenErrorDialog;
				return;
			}
			UserInfoManger.Instance.GetUserData().treeData.Update(api._response.respace.tree_list);
			_tree = new UI.RewardTree.RewardTree(this);
			_tree.StartSelectTreeView(OutGameManager.Instance.getCurrentChara());
			_phase = Phase.Update;
		}

		/// <summary>control_code 0 asks again, 1 goes to the title, 2 to the main menu, others to the title.</summary>
		private void OnErrorDialogClose()
		{
			SoundManager.Instance.PlaySE(2);
			FlowNetwork.ErrorClose(_tree_list_api._response.control_code, () => _phase = Phase.TreeListRequest, BackFromWindow);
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
