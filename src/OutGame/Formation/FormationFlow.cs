// The party editing flow (FlowID.Formation): shows UI.FormationWindow2 and saves the party with ApiPartyOrganization.
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;

namespace OutGame.Formation
{
	/// <summary>
	/// Party editing; it returns to the screen that called it.
	/// </summary>
	public class FormationFlow : TBflow
	{
		private enum State
		{
			LOAD,		// the window's mini atlases loading
			MAIN,		// the window is up
			CONNECTING,	// ApiPartyOrganization running, or its dialog open
			END,
		}

		private class CloseCallback : ISimpleCallback
		{
			private FormationFlow _flow;

			public CloseCallback(FormationFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.Close();
			}
		}

		private State _state;
		private FormationWindow2 _window;
		private FlowIDs.FlowID _returnFlowId;

		public FormationFlow()
		{
		}

		public override bool Init()
		{
			_state = State.LOAD;
			_window = OutGameManager.Instance.GetPanelInstance<FormationWindow2>(OutGameManager.PanelID.FormationWindow);
			_returnFlowId = _window.GetFlowId();
			if (_returnFlowId == FlowIDs.FlowID.Invalid) {
				_returnFlowId = FlowIDs.FlowID.MainMenu;
			}
			_window.ResorceLoad();
			return true;
		}

		public override void Update(float deltaTime)
		{
			if (_state == State.LOAD && _window.IsResorceLoad()) {
				_window.SetCloseCallback(new CloseCallback(this));
				_window.SetSaveCallback(Save);
				// The status window opened from a member: its tree and equip buttons leave from here.
				StatusWindow status = OutGameManager.Instance.GetPanelInstance<StatusWindow>(OutGameManager.PanelID.StatusWindow);
				status.SetTreeButtonCallback(new ActionCallback(() => Leave(FlowIDs.FlowID.RewardTree)));
				status.SetEquipButtonCallback(new ActionCallback(() => Leave(FlowIDs.FlowID.Equip)));
				_window.Show();
				_state = State.MAIN;
			}
		}

		public override void Free()
		{
			_window.Show(true);
			_window.ResorceUnLoad();
		}

		public override void ExecFinalize()
		{
		}

		private void Close()
		{
			Leave(_returnFlowId);
		}

		private void Leave(FlowIDs.FlowID flowId)
		{
			if (_state != State.MAIN) {
				return;
			}
			_state = State.END;
			TBflowManager.Instance.nextFlowID = flowId;
			TBflowManager.Instance.JumpFlow();
		}

		/// <summary>
		/// Sends the slots as unit ids (0 for an empty slot); a party with no member is refused
		/// with a dialog.
		/// </summary>
		private void Save()
		{
			if (_state != State.MAIN) {
				return;
			}
			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			List<ulong> unitIds = new List<ulong>();
			bool anyMember = false;
			for (int i = 0; i < _window.NowDeck.Count; i++) {
				if (_window.NowDeck[i] == 0) {
					unitIds.Add(0);
					continue;
				}
				unitIds.Add(user.GetCharData(_window.NowDeck[i]).id);
				anyMember = true;
			}
			if (!anyMember) {
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(string.Empty, OutGameMessage.getMsgData(236), OutGameMessage.getMsgData(318));
				return;
			}

			_state = State.CONNECTING;
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			ApiPartyOrganization api = new ApiPartyOrganization(OutGame.MissionSelect.MissionSelectFlow.PARTY_ID, unitIds);
			TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiPartyOrganization>(OnSaved), false);
		}

		private void OnSaved(ApiPartyOrganization res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			if (res.Result != ApiPartyOrganization.RESULT_CODE.SUCCESS) {
				_state = State.MAIN;
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateNetworkDialog(
					new UIDialogManager.NetworkDialogConfig.Builder(UIDialogManager.DialogType.Button_Ok)
						.messageId((ushort)res._response.message_id).resultCode(res._response.result_code).btnMessageId(318).build());
				return;
			}

			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			List<int> deck = new List<int>();
			ulong[] members = res._response.respace.party_list[0].member;
			for (int i = 0; i < members.Length; i++) {
				deck.Add(user.DBIdToCharacteId(members[i]));
			}
			user.SetDeck(deck);

			// Back to the calling screen once the saved dialog is closed.
			_state = State.MAIN;
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(string.Empty, OutGameMessage.getMsgData(1485), OutGameMessage.getMsgData(87), Close);
		}
	}
}
