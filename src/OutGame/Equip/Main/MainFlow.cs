// OutGame.Equip.Main.MainFlow: the equip screen's flow, owner of its stack elements.
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;

namespace OutGame.Equip.Main
{
	/// <summary>
	/// Flow of the equip screen: loads the user's cards (ApiCardInfo), then runs the stack of
	/// screens from MainStackElement. The common back and home buttons leave it while the main
	/// screen is on top.
	/// </summary>
	public class MainFlow : TBflow
	{
		private enum Phase
		{
			CardInfoRequest,
			CardInfoWait,
			WaitOpenErrorDialog,
			ErrorDialogUpdate,
			Update,
		}

		private Phase _phase = Phase.CardInfoRequest;

		/** 画面のスタック */
		private StackManager _stack = null;

		/** 読み込み中ハンドルのキャンセル管理 */
		private UI.Equip.LoadingHandleCancelManage _load_cancel = null;

		/** カード情報の通信 */
		private ApiCardInfo _card_info_api = null;

		public MainFlow()
		{
		}

		public override bool Init()
		{
			_stack = new StackManager();
			_load_cancel = new UI.Equip.LoadingHandleCancelManage();
			_card_info_api = null;
			_phase = Phase.CardInfoRequest;

			UI.ogComBtn com_btn = OutGameManager.Instance.GetPanelInstance<UI.ogComBtn>(OutGameManager.PanelID.CommonButton);
			com_btn.SetButtonBack(OnBackTap);
			com_btn.SetButtonHome(OnHomeTap);
			OutGameManager.Instance.Show(OutGameManager.PanelID.CommonButton, false, 0);
			return true;
		}

		public override void Update(float deltaTime)
		{
			_load_cancel.Update();
			switch (_phase)
			{
				case Phase.CardInfoRequest:
					_phase = Phase.CardInfoWait;
					_card_info_api = new ApiCardInfo();
					TaskWorker.Instance.AddTask(_card_info_api.Connecting<ApiCardInfo>(OnCardInfo));
					break;
				case Phase.WaitOpenErrorDialog:
					if (UI.UIDialogManager.Instance.CreateDialog(UI.UIDialogManager.DialogType.Button_Ok,
						MessageManager.Instance.GetMessage(4715),
						ApiCore.GetNetworkErrorMessage(_card_info_api._response.message_id, _card_info_api._response.result_code),
						OnErrorDialogClose))
					{
						SoundManager.Instance.PlaySE(3);
						_phase = Phase.ErrorDialogUpdate;
					}
					break;
				case Phase.Update:
					_stack.Update();
					break;
			}
		}

		public override void Free()
		{
			if (_stack != null)
			{
				_stack.Clear();
			}
			UI.Equip.IFinalReset[] panels = new UI.Equip.IFinalReset[]
			{
				EquipElement.MainPanelIns, EquipElement.CostumeListWinIns, EquipElement.EquipCardListIns,
				EquipElement.HaveCardListIns, EquipElement.CardDateilWinIns, EquipElement.CardStillWinIns,
				EquipElement.CardGrowWinIns, EquipElement.CardGrowStageIns, EquipElement.CardGrowResultWinIns,
				EquipElement.SortWinIns, EquipElement.SellCardWinIns, EquipElement.ReleaseSlotWinIns,
				EquipElement.ExtendHaveNumWinIns,
			};
			foreach (UI.Equip.IFinalReset panel in panels)
			{
				if (panel != null)
				{
					panel.FinalReset();
				}
			}
		}

		public override void ExecFinalize()
		{
		}

		private void OnCardInfo(ApiCardInfo api)
		{
			if (api.Result != ApiCardInfo.RESULT_CODE.SUCCESS)
			{
				_phase = Phase.WaitOpenErrorDialog;
				return;
			}
			UserInfoManger.Instance.InitCardInfo(api._response.respace.card_info);
			_stack.Push(new MainStackElement(_stack, this));
			_phase = Phase.Update;
		}

		/// <summary>control_code 0 asks again, 1 goes to the title, 2 to the main menu, others to the title.</summary>
		private void OnErrorDialogClose()
		{
			SoundManager.Instance.PlaySE(2);
			FlowNetwork.ErrorClose(_card_info_api._response.control_code, () => _phase = Phase.CardInfoRequest, SetNextFlow);
		}

		/// <summary>Whether the main screen is on top and idle, the only time back and home act.</summary>
		private bool CanLeave()
		{
			MainStackElement main = (_stack != null) ? _stack.Peek() as MainStackElement : null;
			return main != null && main.CanTap();
		}

		/// <summary>Back (button or key): to the flow the screen came from, reopening its status window on the main menu.</summary>
		private void OnBackTap()
		{
			if (!CanLeave())
			{
				return;
			}
			SoundManager.Instance.PlaySE(2);
			FlowIDs.FlowID flow_id = TBflowManager.Instance.GetPrevFrowID();
			if (flow_id == FlowIDs.FlowID.Invalid || flow_id == FlowIDs.FlowID.Equip)
			{
				flow_id = FlowIDs.FlowID.MainMenu;
			}
			SetNextFlow(flow_id);
			if (flow_id == FlowIDs.FlowID.MainMenu)
			{
				TBflowManager.Instance.nextFlowNeedOpenWindows = OutGameManager.PanelID.StatusWindow;
			}
		}

		private void OnHomeTap()
		{
			if (!CanLeave())
			{
				return;
			}
			SoundManager.Instance.PlaySE(2);
			SetNextFlow(FlowIDs.FlowID.MainMenu);
		}

		public UI.Equip.LoadingHandleCancelManage GetLoadCancelIns()
		{
			return _load_cancel;
		}

		/// <summary>
		/// A copy of the user's new-card ids, so a window can keep it while the user data changes.
		/// </summary>
		public List<long> GetNewCardListCopy()
		{
			List<long> list = UserInfoManger.Instance.GetNewCardList();
			return (list != null) ? new List<long>(list) : new List<long>();
		}

		/// <summary>
		/// Leaves the equip screen for flowID. Elements call it every frame once they end, so only
		/// the first call starts the jump.
		/// </summary>
		public void SetNextFlow(FlowIDs.FlowID flowID)
		{
			if (TBflowManager.Instance.transitionFlow)
			{
				return;
			}
			TBflowManager.Instance.nextFlowID = flowID;
			TBflowManager.Instance.JumpFlow();
		}

		/// <summary>
		/// The grow request for one card, the item counts sent joined by commas ("2,0,1").
		/// </summary>
		public static ApiCardBuildup BuildupApiCreate(long card_data_id, int[] use_item_nums)
		{
			ApiCardBuildup api = new ApiCardBuildup();
			api.request.card_id = card_data_id;
			api.request.item_nums = string.Join(",", use_item_nums);
			return api;
		}
	}
}
