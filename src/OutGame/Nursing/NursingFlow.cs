// The care flow (FlowID.Nursing): drives UI.NursingPanel, its dialogs and the care and restore calls.
using System;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;

namespace OutGame.Nursing
{
	/// <summary>
	/// The care screen: clean a character, restore one, go to thanks, tree or home. FlowFactory
	/// keeps one instance, so Init resets every field.
	/// </summary>
	public class NursingFlow : TBflow
	{
		/// <summary>
		/// The dialog step a panel button asks for.
		/// </summary>
		public class StateUpdate
		{
			public enum IState
			{
				None,
				NoDirtDialog,
				CareDialog,
				CareNGDialog,
				CareCancelDialog,
				CareExit,
				ReturnBoyDialog,
				ReturnBoyNGDialog,
			}
		}

		public class PurifButtonCallback : UI.ISimpleCallback
		{
			private NursingFlow _flow;

			public PurifButtonCallback(NursingFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.purificationButton();
			}
		}

		public class HomeButtonCallback : UI.ISimpleCallback
		{
			private NursingFlow _flow;

			public HomeButtonCallback(NursingFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.homeButton();
			}
		}

		private enum State
		{
			None,
			Enter,
			WaitManager,
			Idle,
			Dialog,
			Busy,
			ErrorDialog,
			WaitErrorDialog,
			Out,
			WaitOut,
		}

		// Message ids of the care dialogs; 0 where src does not tell the id.
		private const ushort MSG_NURSING_TITLE = 0;
		private const ushort MSG_NO_DIRT = 0;
		private const ushort MSG_CARE = 0;
		private const ushort MSG_CARE_NG = 0;
		private const ushort MSG_CARE_CANCEL = 0;
		private const ushort MSG_RETURN_BOY = 0;
		private const ushort MSG_RETURN_BOY_NG = 0;
		private const ushort MSG_ERROR_TITLE = 4715;

		private State _state;
		private NursingPanel _panel;
		private FlowIDs.FlowID _leaveTo;

		private Action _answer;
		private bool _answered;

		private ApiCore.ResponseCore _error;
		private bool _errorLeave;

		public NursingFlow()
		{
		}

		public override bool Init()
		{
			_state = State.Enter;
			_panel = null;
			_leaveTo = FlowIDs.FlowID.Invalid;
			_answer = null;
			_answered = false;
			_errorLeave = false;
			return true;
		}

		public override void Update(float deltaTime)
		{
			switch (_state)
			{
			case State.Enter:
				// One frame lets the screen left behind finish hiding the character (a task), so
				// it does not hide the one shown here.
				_state = State.WaitManager;
				break;
			case State.WaitManager:
				if (OutGameManager.Instance.initialized && UIDialogManager.Instance.IsInitialize())
				{
					Setup();
					_state = State.Idle;
					if (TutorialManager.IsTutorial(TutorialManager.Flow.Nursing))
					{
						TutorialManager.Instance.ShowDialg(this);
					}
				}
				break;
			case State.Dialog:
				// The answer runs once the dialog and its backdrop are gone, so a panel it opens
				// keeps its own backdrop.
				if (_answered && UIDialogManager.Instance.IsHideDialog())
				{
					Action answer = _answer;
					_answer = null;
					_answered = false;
					_state = State.Idle;
					if (answer != null)
					{
						answer();
					}
				}
				break;
			case State.ErrorDialog:
				if (UIDialogManager.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, MessageManager.Instance.GetMessage(MSG_ERROR_TITLE), ApiCore.GetNetworkErrorMessage(_error.message_id, _error.result_code), OnErrorClose))
				{
					_state = State.WaitErrorDialog;
				}
				break;
			case State.Out:
				// A frame after the request, since the panel sets its own state after calling
				// kanshaStart.
				_panel.CharPanelOff();
				OutGameManager.Instance.Show(OutGameManager.PanelID.CommonButton, true, (int)ogComBtn.Option.Home);
				_state = State.WaitOut;
				break;
			case State.WaitOut:
				if (_panel._state == NursingPanel.State.PANEL_END)
				{
					_state = State.None;
					GoOut();
				}
				break;
			}
		}

		public override void Free()
		{
			_state = State.None;
			if (_panel != null)
			{
				_panel.panelOff();
			}
		}

		public override void ExecFinalize()
		{
		}

		private void Setup()
		{
			OutGameManager manager = OutGameManager.Instance;
			_panel = manager.GetPanelInstance<NursingPanel>(OutGameManager.PanelID.Nursing);

			manager.Show(OutGameManager.PanelID.CommonHeader, false, 0);
			manager.Show(OutGameManager.PanelID.CommonButton, false, (int)ogComBtn.Option.Home);
			manager.Show(OutGameManager.PanelID.NursingInfo, false, 0);
			manager.Show(OutGameManager.PanelID.NursingStop, true, 0);

			_panel.setFlowInstance(this);
			_panel.SetCallback(new HomeButtonCallback(this), NursingPanel.Buttion.HOME);
			_panel.SetCallback(new PurifButtonCallback(this), NursingPanel.Buttion.PURIF);
			_panel.SetCallback(new ActionCallback(purificationCancelButton), NursingPanel.Buttion.PURIF_CANCEL);
			_panel.SetCallback(new ActionCallback(utsusifudeButton), NursingPanel.Buttion.UTSUSIFUDE);
			_panel.SetCallback(new ActionCallback(treeButton), NursingPanel.Buttion.TREE);

			TBsingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SoundManager.BGM_ID.NURSING_MAIN_BGM, true, 1.0f);
		}

		//--------------------
		// Buttons

		/// <summary>
		/// The clean button.
		/// </summary>
		public void purificationButton()
		{
			if (_state != State.Idle)
			{
				return;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SEEnum.DECIDE);
			switch (_panel.purificationButton())
			{
			case StateUpdate.IState.NoDirtDialog:
				OpenDialog(UIDialogManager.DialogType.Button_Ok, MSG_NO_DIRT, null, null);
				break;
			case StateUpdate.IState.CareDialog:
				OpenDialog(UIDialogManager.DialogType.Button_Yes_No, MSG_CARE, _panel.purificationStart, null);
				break;
			case StateUpdate.IState.CareNGDialog:
				OpenDialog(UIDialogManager.DialogType.Button_Yes_No, MSG_CARE_NG, _panel.apRecovery, null);
				break;
			case StateUpdate.IState.CareCancelDialog:
				OpenCancelDialog();
				break;
			}
		}

		/// <summary>
		/// The stop button during a care. CareExit (nothing wiped off yet counts as the wipe
		/// finishing) needs no answer.
		/// </summary>
		private void purificationCancelButton()
		{
			if (_state != State.Idle)
			{
				return;
			}
			if (_panel.purificationCancelButton() == StateUpdate.IState.CareCancelDialog)
			{
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SEEnum.DECIDE);
				OpenCancelDialog();
			}
		}

		private void OpenCancelDialog()
		{
			_panel.purificationPause();
			OpenDialog(UIDialogManager.DialogType.Button_Yes_No, MSG_CARE_CANCEL, _panel.purificationCancel, _panel.purificationContinue);
		}

		/// <summary>
		/// The copy brush button: restores a character in its dirty form.
		/// </summary>
		private void utsusifudeButton()
		{
			if (_state != State.Idle || _panel._state != NursingPanel.State.MENU)
			{
				return;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SEEnum.DECIDE);
			switch (_panel.utsusifudeButton())
			{
			case StateUpdate.IState.ReturnBoyDialog:
				OpenDialog(UIDialogManager.DialogType.Button_Yes_No, MSG_RETURN_BOY, returnBoyStart, null);
				break;
			case StateUpdate.IState.ReturnBoyNGDialog:
				OpenDialog(UIDialogManager.DialogType.Button_Ok, MSG_RETURN_BOY_NG, null, null);
				break;
			}
		}

		private void treeButton()
		{
			if (_state != State.Idle || _panel._state != NursingPanel.State.MENU)
			{
				return;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SEEnum.DECIDE);
			Leave(FlowIDs.FlowID.RewardTree);
		}

		/// <summary>
		/// The home button.
		/// </summary>
		public void homeButton()
		{
			if (_state != State.Idle)
			{
				return;
			}
			if (_panel.homeButton())
			{
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SEEnum.CANCEL);
				Leave(FlowIDs.FlowID.MainMenu);
			}
		}

		/// <summary>
		/// A yes/no or OK dialog; the answer runs once the dialog has closed.
		/// </summary>
		private void OpenDialog(UIDialogManager.DialogType type, ushort messageId, Action yes, Action no)
		{
			_answer = null;
			_answered = false;
			EventDelegate.Callback onYes = () => { _answer = yes; _answered = true; };
			EventDelegate.Callback onNo = () => { _answer = no; _answered = true; };
			if (UIDialogManager.Instance.CreateDialog(type, MessageManager.Instance.GetMessage(MSG_NURSING_TITLE), MessageManager.Instance.GetMessage(messageId), onYes, onNo))
			{
				_state = State.Dialog;
			}
			else if (no != null)
			{
				no();
			}
		}

		//--------------------
		// Care

		/// <summary>
		/// Sends the care result (ApiNursingCare); cancel is a care stopped midway.
		/// </summary>
		public void sendDirtData(ulong unitId, int dirtValue, string json, bool cancel)
		{
			ApiNursingCare api = new ApiNursingCare(unitId, cancel ? 1 : 0, dirtValue, json);
			if (TutorialManager.IsTutorial(TutorialManager.Flow.Nursing))
			{
				api.SetTutorialFlag(1);
			}
			_state = State.Busy;
			FlowNetwork.Request(api, () => _state != State.None, OnCare);
		}

		private void OnCare(ApiNursingCare api)
		{
			if (api.Result != ApiNursingCare.RESULT_CODE.SUCCESS)
			{
				// The panel waits for this reply with no way back, so a failed care leaves the
				// screen.
				ShowError(api._response, true);
				return;
			}
			ApiNursingCare.Respace res = api._response.respace;
			ApplyUser(res.user_info, res.item_list);
			_state = State.Idle;
			_panel.receiveDirtData(res.success, res.tie_exp, res.unit_list, res.thank_time);
		}

		/// <summary>
		/// The care earned a thanks scene for the character.
		/// </summary>
		public void kanshaStart(NwoThankTimeData thank_time, int charaId)
		{
			OutGameManager.Instance.GetPanelInstance<KanshaPanel>(OutGameManager.PanelID.KanshaPanel).setThanksTimeData(thank_time, charaId);
			Leave(FlowIDs.FlowID.Thanks);
		}

		/// <summary>
		/// The care result is over; the screen is idle again.
		/// </summary>
		public void purificationExit()
		{
			if (TutorialManager.IsTutorial(TutorialManager.Flow.Nursing))
			{
				TutorialManager.Instance.ShowDialg(this);
			}
		}

		//--------------------
		// Restore

		private void returnBoyStart()
		{
			UserInfoManger.CHAR_DATA charData = _panel.getCurrentCharData();
			_panel.returnBoyStart();
			_state = State.Busy;
			FlowNetwork.Request(new ApiNursingRestore(charData.id), () => _state != State.None, OnRestore);
		}

		private void OnRestore(ApiNursingRestore api)
		{
			if (api.Result != ApiNursingRestore.RESULT_CODE.SUCCESS)
			{
				_panel.returnBoyError();
				ShowError(api._response, false);
				return;
			}
			ApiNursingRestore.Respace res = api._response.respace;
			ApplyUser(res.user_info, res.item_list);
			_panel.receiveUtsusifudeData(res.unit_list);
			_panel.returnBoyEnd();
		}

		/// <summary>
		/// The restore is over; error is true when it failed.
		/// </summary>
		public void returnBoyEnd(bool error)
		{
			if (_state == State.Busy)
			{
				_state = State.Idle;
			}
		}

		//--------------------
		// Character picker

		/// <summary>
		/// The character picker opens.
		/// </summary>
		public void startBoySelect()
		{
			OutGameManager.Instance.Show(OutGameManager.PanelID.CommonButton, true, (int)ogComBtn.Option.Home);
		}

		/// <summary>
		/// The character picker closes.
		/// </summary>
		public void endBoySelect()
		{
			OutGameManager.Instance.Show(OutGameManager.PanelID.CommonButton, false, (int)ogComBtn.Option.Home);
			_panel.SetCallback(new HomeButtonCallback(this), NursingPanel.Buttion.HOME);
		}

		//--------------------
		// Leaving

		private void Leave(FlowIDs.FlowID to)
		{
			_leaveTo = to;
			_state = State.Out;
		}

		/// <summary>
		/// Home returns to the home screen below this one; the tree comes back here by the previous
		/// flow id, and thanks by ReturnFlow.
		/// </summary>
		private void GoOut()
		{
			if (_leaveTo != FlowIDs.FlowID.Thanks)
			{
				FavoriteCharacter.Instance.HideFavoriteCharacter();
			}
			if (_leaveTo == FlowIDs.FlowID.Thanks)
			{
				CallFlow(FlowIDs.FlowID.Thanks);
			}
			else if (_leaveTo == FlowIDs.FlowID.MainMenu && TBflowManager.Instance.GetFlowStackSize() > 1)
			{
				ReturnFlow();
			}
			else
			{
				TBflowManager.Instance.nextFlowID = _leaveTo;
				TBflowManager.Instance.JumpFlow();
			}
		}

		//--------------------
		// Network

		/// <summary>
		/// The user record (AP, care count) and, when sent, the items.
		/// </summary>
		private void ApplyUser(NwoUserData user, System.Collections.Generic.List<NwoItemData> items)
		{
			UserInfoManger.Instance.SetUserData(user);
			OutGameManager.Instance.InitRecovery();
			if (items != null)
			{
				UserInfoManger.Instance.SetItemList(items);
			}
		}

		private void ShowError(ApiCore.ResponseCore response, bool leave)
		{
			_error = response;
			_errorLeave = leave;
			_state = State.ErrorDialog;
		}

		/// <summary>
		/// The reply's control code: 0 stays (or goes home when the screen cannot go on), 2 goes
		/// home, any other value goes back to the title.
		/// </summary>
		private void OnErrorClose()
		{
			FlowNetwork.ErrorClose(_error.control_code, () => {
				if (_errorLeave)
				{
					Leave(FlowIDs.FlowID.MainMenu);
				}
				else
				{
					_state = State.Idle;
				}
			}, Leave);
		}
	}
}
