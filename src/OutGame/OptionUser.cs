// The profile (user name) step that OutGameManager runs beside the flows: the user panel opened
// from the header or the options, and its rename request.
using System;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;

namespace OutGame
{
	/// <summary>
	/// The profile panel opened from the header or the options, and its rename request; isFinished
	/// is true once the panel is closed.
	/// </summary>
	public class OptionUser
	{
		private enum State
		{
			Idle,
			Open,
			Wait,
			ErrorDialog,
			WaitErrorDialog,
			Closing,
		}

		private State _state;
		private ApiUserChangeName.Response _error;

		public bool isFinished { get { return _state == State.Idle; } }

		public OptionUser()
		{
			_state = State.Idle;
		}

		public void Show()
		{
			if (_state != State.Idle)
			{
				return;
			}
			Option_UserPnl panel = Panel;
			panel.SetCallback(Close);
			panel.SetSubmitCallback(Submit);
			OutGameManager.Instance.Show(OutGameManager.PanelID.OptionUser, false, 0);
			_state = State.Open;
		}

		public void Execute(float deltaTime)
		{
			switch (_state)
			{
			case State.ErrorDialog:
				{
					string mes = ApiCore.GetNetworkErrorMessage(_error.message_id, _error.result_code);
					if (UIDialogManager.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, MessageManager.Instance.GetMessage(4715), mes, OnErrorClose))
					{
						_state = State.WaitErrorDialog;
					}
				}
				break;
			case State.Closing:
				if (!Panel.active)
				{
					_state = State.Idle;
				}
				break;
			}
		}

		private Option_UserPnl Panel
		{
			get { return OutGameManager.Instance.GetPanelInstance<Option_UserPnl>(OutGameManager.PanelID.OptionUser); }
		}

		private void Close()
		{
			if (_state != State.Open)
			{
				return;
			}
			SoundManager.Instance.PlaySE(2);
			OutGameManager.Instance.Show(OutGameManager.PanelID.OptionUser, true, 0);
			_state = State.Closing;
		}

		private void Submit(string name)
		{
			if (_state != State.Open)
			{
				return;
			}
			_state = State.Wait;
			ConnectingAnime.Instance.Play(true);
			TaskWorker.Instance.AddTask(new ApiUserChangeName(name).Connecting<ApiUserChangeName>(OnChangeName), false);
		}

		private void OnChangeName(ApiUserChangeName api)
		{
			ConnectingAnime.Instance.Stop();
			if (api.Result == ApiUserChangeName.RESULT_CODE.SUCCESS)
			{
				UserInfoManger.Instance.SetUserData(api._response.respace.user_info);
				_state = State.Open;
			}
			else
			{
				Panel.ResetName();
				_error = api._response;
				_state = State.ErrorDialog;
			}
		}

		/// <summary>
		/// The reply's control code: 0 stays, 1 goes back to the title, 2 to the home screen, any
		/// other value to the title.
		/// </summary>
		private void OnErrorClose()
		{
			_state = State.Open;
			if (_error.control_code == 0)
			{
				return;
			}
			Close();
			TBflowManager.Instance.nextFlowID = (_error.control_code == 2) ? FlowIDs.FlowID.MainMenu : FlowIDs.FlowID.ToTitle;
			TBflowManager.Instance.JumpFlow();
		}
	}
}
