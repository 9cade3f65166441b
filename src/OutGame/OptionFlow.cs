// The options flow (FlowID.Option) and its account-transfer steps.
using System;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;
using UnityEngine;

namespace OutGame
{
	/// <summary>
	/// The options screen: sound, text speed, profile, belongings, help, account transfer.
	/// </summary>
	public class OptionFlow : TBflow
	{
		/// <summary>
		/// The account-transfer steps and the passwords and code they share. The code last shown
		/// on this device is kept in the save data per uuid; having one means a password is
		/// registered, so the root menu opens instead of the first password setting.
		/// </summary>
		public class StateHanding
		{
			/// <summary>
			/// Each step's entry runs once in Update after Change. The panel steps open a transfer
			/// panel, the dialog steps show an OK dialog, and Mail opens a mail draft. The Mcng
			/// steps send a request with the stored passwords, and Exit drops the backdrop and
			/// marks the transfer finished.
			/// </summary>
			public enum IState
			{
				DialogRoot,
				DialogCheck,
				DialogPass,
				DialogHowUse,
				DialogCopy,
				Mail,
				McngCode,
				McngSet,
				McngChange,
				DialogError1,
				DialogError2,
				Exit,
			}

			private OptionFlow _flow;
			/// <summary>
			/// Exit as the starting value, with _enter false, leaves Update idle until Start or
			/// Change is called.
			/// </summary>
			private IState _state = IState.Exit;
			private bool _enter = false;		// the state's entry runs on the next Update
			private bool _halfBlack = false;	// the backdrop of the transfer panels is up
			/// <summary>
			/// True when no transfer is running: on construction, after Reset and after Exit.
			/// OptionFlow.Update returns to its main state once this is set.
			/// </summary>
			private bool _finished = true;

			private string _pass1 = string.Empty;
			private string _pass2 = string.Empty;
			private string _code = string.Empty;

			public StateHanding(OptionFlow flow)
			{
				_flow = flow;
			}

			public bool finished { get { return _finished; } }

			/// <summary>
			/// The key includes the user's uuid, so each account on the device keeps its own code.
			/// </summary>
			private static string CodeKey
			{
				get { return "MchangeCode_" + UserInfoManger.Instance.GetUUID(); }
			}

			public string getMchangeCode()
			{
				return _code;
			}

			/// <summary>
			/// Only stores the passwords. They are sent when a Mcng step is entered, so this call
			/// must come before the Change to that step.
			/// </summary>
			public void setPass(string pass1, string pass2)
			{
				_pass1 = pass1;
				_pass2 = pass2;
			}

			/// <summary>
			/// Called by Init, and by Free when a transfer was still open. It does not touch the
			/// panels or the backdrop itself.
			/// </summary>
			public void Reset()
			{
				_state = IState.Exit;
				_enter = false;
				_halfBlack = false;
				_finished = true;
				_pass1 = string.Empty;
				_pass2 = string.Empty;
				_code = string.Empty;
			}

			/// <summary>
			/// Opens the root menu when a password is registered, else the password setting alone.
			/// </summary>
			public void Start()
			{
				_code = SaveData.GetString(CodeKey, string.Empty);
				_finished = false;
				// With nothing saved under CodeKey, the string is empty and the password setting
				// opens. After ShowCode has saved a code, the root menu opens.
				Change(_code.Length > 0 ? IState.DialogRoot : IState.DialogPass);
			}

			public void Change(IState state)
			{
				_state = state;
				_enter = true;
			}

			/// <summary>
			/// Runs each frame while the flow is in its Handing state, but acts only once per
			/// Change, because _enter is cleared before the entry runs.
			/// </summary>
			public void Update()
			{
				if (!_enter) {
					return;
				}
				_enter = false;
				switch (_state) {
				case IState.DialogRoot:
					{
						var root = OutGameManager.Instance.GetPanelInstance<Option_McngRoot>(OutGameManager.PanelID.OptionMCngRoot);
						// The backdrop is requested only when none is up yet, so moving between
						// the root and password panels does not stack it.
						root.panelOpen(_flow, !_halfBlack);
						_halfBlack = true;
						root.Show(false);
					}
					break;
				case IState.DialogCheck:
					{
						var check = OutGameManager.Instance.GetPanelInstance<Option_McngCheck>(OutGameManager.PanelID.OptionMCngCheck);
						check.panelOpen(_flow);
						check.Show(false);
					}
					break;
				case IState.DialogPass:
					{
						var pass = OutGameManager.Instance.GetPanelInstance<Option_McngPass>(OutGameManager.PanelID.OptionMCngPass);
						// The third argument tells the panel whether a code is already saved, that
						// is, whether a password was registered before.
						pass.panelOpen(_flow, !_halfBlack, _code.Length > 0);
						_halfBlack = true;
						pass.Show(false);
					}
					break;
				case IState.DialogHowUse:
					// If the dialog cannot be created, _enter stays true and the entry is retried
					// on the next frame. The other dialog steps work the same way.
					_enter = !Dialog(251, OutGameMessage.getMsgData(88), OnHowUseClose);
					break;
				case IState.DialogCopy:
					// The code is put on the system clipboard before the dialog shows it.
					GUIUtility.systemCopyBuffer = _code;
					_enter = !Dialog(268, _code, null);
					break;
				case IState.Mail:
					// The subject and the code are URL-escaped so that spaces or symbols survive
					// the mailto link. This step sets no next step.
					Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(OutGameMessage.getMsgData(84)) + "&body=" + Uri.EscapeDataString(_code));
					break;
				case IState.DialogError1:
					// The 8 and 16 passed here are the same length bounds that checkPass enforces.
					_enter = !Dialog(258, OutGameMessage.getMsgData(261, 8, 16), null);
					break;
				case IState.DialogError2:
					_enter = !Dialog(258, OutGameMessage.getMsgData(263), null);
					break;
				case IState.McngCode:
					// The check panel gives no second password.
					_flow.Request(new ApiRemovalCode(_pass1, _pass2 ?? string.Empty).Connecting<ApiRemovalCode>(OnCode));
					break;
				case IState.McngSet:
					_flow.Request(new ApiRemovalSet(_pass1, _pass2).Connecting<ApiRemovalSet>(OnSet));
					break;
				case IState.McngChange:
					_flow.Request(new ApiRemovalChange(_pass1, _pass2).Connecting<ApiRemovalChange>(OnChange));
					break;
				case IState.Exit:
					// Ends the backdrop raised by the first panel and clears _halfBlack, so the
					// next Start raises it again.
					UIDialogManager.Instance.HalfBlackPlayOutAnime();
					_halfBlack = false;
					_finished = true;
					break;
				}
			}

			/// <summary>
			/// An OK dialog over the transfer panels, which keep their backdrop.
			/// </summary>
			private bool Dialog(ushort titleId, string message, EventDelegate.Callback close)
			{
				// Passing false keeps the transfer panels' half-black backdrop in place. The
				// button caption is the same message used by every OK dialog in this flow.
				return UIDialogManager.Instance.CreateDialogOk(OutGameMessage.getMsgData(titleId), message, OutGameMessage.getMsgData(87), close, false);
			}

			private void OnHowUseClose()
			{
				Change(IState.DialogRoot);
			}

			private void OnCode(ApiRemovalCode api)
			{
				ConnectingAnime.Instance.Stop();
				if (api.Result == ApiRemovalCode.RESULT_CODE.SUCCESS) {
					ShowCode(api._response.respace.code);
				} else {
					// The callback runs only when the error's control code lets the screen stay.
					// It reopens the password check so the user can try again.
					_flow.NetworkError(api._response, () => Change(IState.DialogCheck));
				}
			}

			private void OnSet(ApiRemovalSet api)
			{
				ConnectingAnime.Instance.Stop();
				if (api.Result == ApiRemovalSet.RESULT_CODE.SUCCESS) {
					ShowCode(api._response.respace.code);
				} else {
					// A failed set returns to the password setting, and so does a failed change
					// below.
					_flow.NetworkError(api._response, () => Change(IState.DialogPass));
				}
			}

			/// <summary>
			/// A new password keeps the code, which is shown again.
			/// </summary>
			private void OnChange(ApiRemovalChange api)
			{
				ConnectingAnime.Instance.Stop();
				if (api.Result == ApiRemovalChange.RESULT_CODE.SUCCESS) {
					// The saved _code goes back through ShowCode, which writes it to the save data
					// again unchanged.
					ShowCode(_code);
				} else {
					_flow.NetworkError(api._response, () => Change(IState.DialogPass));
				}
			}

			private void ShowCode(string code)
			{
				_code = code;
				// Saving here is what makes the next Start open the root menu instead of the first
				// password setting.
				SaveData.SetString(CodeKey, code);
				SaveData.Save();
				var panel = OutGameManager.Instance.GetPanelInstance<Option_McngCode>(OutGameManager.PanelID.OptionMCngCode);
				// The code panel opens directly, not through Change. _state therefore keeps the
				// request step, and Update does nothing until the next Change.
				panel.panelOpen(_flow);
				panel.Show(false);
			}
		}

		/// <summary>
		/// The main panel's buttons act only in Main. Help, Support and ItemList have no Update
		/// work and are left through OnBack or OnItemList. Leave makes Update idle.
		/// </summary>
		private enum State
		{
			Open,
			Main,
			User,
			Handing,
			ItemList,
			Inventory,
			Help,
			Support,
			Leave,
		}

		/// <summary>
		/// Created once in the constructor and reset in Init, so no transfer data carries over
		/// between openings.
		/// </summary>
		public StateHanding _stateHanding;

		private State _state = State.Open;
		private ApiCore.ResponseCore _error = null;	// a failed request whose dialog is not open yet
		private Action _errorClose = null;
		/// <summary>
		/// Copied from _error when its dialog opens, because _error is cleared then but
		/// OnErrorClose still needs the code.
		/// </summary>
		private long _errorControl = 0;

		public OptionFlow()
		{
			_stateHanding = new StateHanding(this);
		}

		public override bool Init()
		{
			_state = State.Open;
			_stateHanding.Reset();
			_error = null;
			_errorClose = null;
			_errorControl = 0;
			return true;
		}

		public override void Update(float deltaTime)
		{
			// A pending error blocks every other step, the transfer included. If the dialog cannot
			// be made yet, it is retried next frame. The last argument is false while a transfer
			// is open, as in Dialog, so the transfer backdrop stays.
			if (_error != null) {
				if (UIDialogManager.Instance.CreateDialogOk(MessageManager.Instance.GetMessage(4715), ApiCore.GetNetworkErrorMessage(_error.message_id, _error.result_code), OutGameMessage.getMsgData(87), OnErrorClose, _stateHanding.finished)) {
					_errorControl = _error.control_code;
					_error = null;
				}
				return;
			}
			switch (_state) {
			case State.Open:
				if (!OutGameManager.Instance.initialized) {
					break;
				}
				OutGameManager.Instance.Show(OutGameManager.PanelID.CommonHeader, false);
				OutGameManager.Instance.Show(OutGameManager.PanelID.CommonButton, false, (int)ogComBtn.Option.Back);
				// The back button and the help and support callbacks are wired each time the flow
				// opens, before the main panel is shown.
				OutGameManager.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton).SetButtonBack(OnBack);
				{
					var help = OutGameManager.Instance.GetPanelInstance<Option_HelpPanel>(OutGameManager.PanelID.OptionHelp);
					help.SetCallback1(OnHelpInquiry);
					help.SetCallback2(OnHelpTop);
					var support = OutGameManager.Instance.GetPanelInstance<Option_SupportPanel>(OutGameManager.PanelID.OptionSupport);
					support.SetCallback1(OnSupportTop);
					support.SetCallback2(OnSupportQandA);
					support.SetCallback3(OnSupportInquiry);
					support.SetCallback4(OnSupportPolicy);
					support.SetCallback5(OnSupportLicense);
				}
				var main = OutGameManager.Instance.GetPanelInstance<Option_mainPnl>(OutGameManager.PanelID.OptionMain);
				main.Show(false);
				main.PanelOpen(this);
				_state = State.Main;
				break;
			case State.User:
				if (OutGameManager.Instance.IsOptionUserFinished) {
					_state = State.Main;
				}
				break;
			case State.Handing:
				_stateHanding.Update();
				if (_stateHanding.finished) {
					_state = State.Main;
				}
				break;
			case State.Inventory:
				// Once the inventory window is hidden, the flow returns to Main.
				if (OutGameManager.Instance.IsHide(OutGameManager.PanelID.InventoryWindow)) {
					_state = State.Main;
				}
				break;
			}
		}

		public override void Free()
		{
			// Only panels still visible are hidden. Show with true hides a panel, as OnBack shows.
			OutGameManager.PanelID[] panels = {
				OutGameManager.PanelID.OptionMain,
				OutGameManager.PanelID.OptionHelp,
				OutGameManager.PanelID.OptionSupport,
				OutGameManager.PanelID.OptionMCngRoot,
				OutGameManager.PanelID.OptionMCngCheck,
				OutGameManager.PanelID.OptionMCngPass,
				OutGameManager.PanelID.OptionMCngCode,
			};
			foreach (var id in panels) {
				if (!OutGameManager.Instance.IsHide(id)) {
					OutGameManager.Instance.Show(id, true);
				}
			}
			// A transfer left open would leave its backdrop up, so the backdrop is dropped and the
			// step state is reset.
			if (!_stateHanding.finished) {
				UIDialogManager.Instance.HalfBlackPlayOutAnime();
				_stateHanding.Reset();
			}
			OutGameManager.Instance.Show(OutGameManager.PanelID.CommonButton, true);
		}

		public override void ExecFinalize()
		{
		}

		/// <summary>
		/// The main panel's buttons; each is false while the flow is busy.
		/// </summary>
		public bool userOpen()
		{
			// Every opener checks for Main, so a second tap, or a tap during another sub-screen,
			// is refused. twitterOpen alone leaves the state at Main.
			if (_state != State.Main) {
				return false;
			}
			OutGameManager.Instance.ShowOptionUser();
			_state = State.User;
			return true;
		}

		public bool handingOpen()
		{
			if (_state != State.Main) {
				return false;
			}
			_stateHanding.Start();
			_state = State.Handing;
			return true;
		}

		public bool itemListOpen()
		{
			if (_state != State.Main) {
				return false;
			}
			// The state stays ItemList until OnItemList answers.
			Request(new ApiItemList().Connecting<ApiItemList>(OnItemList));
			_state = State.ItemList;
			return true;
		}

		public bool supportOpen()
		{
			if (_state != State.Main) {
				return false;
			}
			OutGameManager.Instance.Show(OutGameManager.PanelID.OptionSupport, false);
			_state = State.Support;
			return true;
		}

		public bool helpOpen()
		{
			if (_state != State.Main) {
				return false;
			}
			OutGameManager.Instance.Show(OutGameManager.PanelID.OptionHelp, false);
			_state = State.Help;
			return true;
		}

		public bool twitterOpen()
		{
			if (_state != State.Main) {
				return false;
			}
			Application.OpenURL(GlobalData.twitter_url);
			Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.OptionLink);
			return true;
		}

		/// <summary>
		/// Moves the account transfer to the given step.
		/// </summary>
		public void setHandingState(StateHanding.IState state)
		{
			// Takes effect on the next frame through StateHanding.Update, and only while the flow
			// is in Handing.
			_stateHanding.Change(state);
		}

		/// <summary>
		/// A password is 8 to 16 ASCII letters or digits.
		/// </summary>
		public bool checkPass(string pass)
		{
			// For example, "abc12345" passes, "abc 1234" fails on the space, and any 17-character
			// string fails on length. Null fails as well.
			if (pass == null || pass.Length < 8 || 16 < pass.Length)
			{
				return false;
			}
			foreach (char c in pass)
			{
				if (!char.IsAsciiLetterOrDigit(c))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Back from help or support shows the main panel again; from the main panel it saves the
		/// settings and returns to the screen that opened the options.
		/// </summary>
		private void OnBack()
		{
			switch (_state) {
			case State.Help:
			case State.Support:
				// Show with true hides the sub-panel, and false shows the main panel again.
				OutGameManager.Instance.Show(_state == State.Help ? OutGameManager.PanelID.OptionHelp : OutGameManager.PanelID.OptionSupport, true);
				OutGameManager.Instance.Show(OutGameManager.PanelID.OptionMain, false);
				_state = State.Main;
				break;
			case State.Main:
				// The settings are saved before leaving, since Leave ends the flow at once.
				OutGameManager.Instance.GetPanelInstance<Option_mainPnl>(OutGameManager.PanelID.OptionMain).SetSaveData();
				Leave(FlowIDs.FlowID.MainMenu);
				break;
			}
		}

		private void Leave(FlowIDs.FlowID to)
		{
			// Setting Leave first stops Update from acting, because no case handles it. MainMenu
			// pops back to the opener, and any other id jumps.
			_state = State.Leave;
			if (to == FlowIDs.FlowID.MainMenu) {
				ReturnFlow();
			} else {
				TBflowManager.Instance.nextFlowID = to;
				TBflowManager.Instance.JumpFlow();
			}
		}

		private void Request(System.Collections.IEnumerator connecting)
		{
			// Each callback of a request sent here stops this animation first.
			ConnectingAnime.Instance.Play(true);
			TaskWorker.Instance.AddTask(connecting, false);
		}

		/// <summary>
		/// Shows the request's error; on closing, control code 1 goes to the title, 2 to the main
		/// menu, and 0 runs close.
		/// </summary>
		private void NetworkError(ApiCore.ResponseCore response, Action close)
		{
			// The dialog opens on a later Update, not here.
			_error = response;
			_errorClose = close;
		}

		private void OnErrorClose()
		{
			// Uses the control code saved when the dialog opened, because _error was already
			// cleared.
			FlowNetwork.ErrorClose(_errorControl, _errorClose, Leave);
		}

		private void OnItemList(ApiItemList api)
		{
			ConnectingAnime.Instance.Stop();
			if (api.Result == ApiItemList.RESULT_CODE.SUCCESS) {
				UserInfoManger.Instance.SetItemList(api._response.respace.item_list);
				OutGameManager.Instance.GetPanelInstance<InventoryWindow>(OutGameManager.PanelID.InventoryWindow).ViewWindow();
				_state = State.Inventory;
			} else {
				// When the error lets the screen stay, the flow returns to Main so the buttons
				// work again.
				NetworkError(api._response, () => _state = State.Main);
			}
		}

		// Web pages of the help and support buttons (which button opens which page is not in the
		// code; chosen by the buttons' captions).
		private void OnHelpInquiry() { OpenWeb(195, GlobalData.preinquiry_url); }
		private void OnHelpTop() { OpenWeb(228, GlobalData.helptop_url); }
		private void OnSupportTop() { OpenWeb(190, GlobalData.supporttop_url); }
		private void OnSupportQandA() { OpenWeb(191, GlobalData.q_and_a_url); }
		private void OnSupportInquiry() { OpenWeb(192, GlobalData.inquiry_url); }
		private void OnSupportPolicy() { OpenWeb(193, GlobalData.policy_url); }
		private void OnSupportLicense() { OpenWeb(3687, GlobalData.license_url); }

		/// <summary>
		/// The title ids are message ids. The page opens in a web dialog with the shared OK
		/// caption.
		/// </summary>
		private void OpenWeb(int titleId, string url)
		{
			UIDialogManager.Instance.CreateWebDialogOk(OutGameMessage.getMsgData(titleId), url, OutGameMessage.getMsgData(87));
		}
	}
}
