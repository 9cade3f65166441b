// The character status requests (nickname, favourite, voice list) that OutGameManager runs beside
// the flows for the status window.
using System;
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;

namespace OutGame
{
	/// <summary>
	/// The requests the status window makes; isFinished is true when none is running and no error
	/// dialog is open.
	/// </summary>
	public class Status
	{
		private enum State
		{
			Idle,
			Wait,
			ErrorDialog,
			WaitErrorDialog,
		}

		private State _state;
		private ApiCore.ResponseCore _error;
		private Action _onRefused;

		public bool isFinished { get { return _state == State.Idle; } }

		public Status()
		{
			_state = State.Idle;
		}

		public void Execute(float deltaTime)
		{
			if (_state == State.ErrorDialog)
			{
				string mes = ApiCore.GetNetworkErrorMessage(_error.message_id, _error.result_code);
				if (UIDialogManager.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, MessageManager.Instance.GetMessage(4715), mes, OnErrorClose))
				{
					_state = State.WaitErrorDialog;
				}
			}
		}

		public void StartChangeNickname(ulong unitId, string name)
		{
			if (_state != State.Idle)
			{
				return;
			}
			Request(new ApiUnitChangeNickname(unitId, name), (ApiUnitChangeNickname api) => {
				if (api.Result == ApiUnitChangeNickname.RESULT_CODE.SUCCESS)
				{
					SetUnits(api._response.respace.unit_list);
					Window.ChangeNicknameSuccess();
					_state = State.Idle;
				}
				else
				{
					// The field shows the stored name again.
					Refused(api._response, Window.ChangeNicknameSuccess);
				}
			});
		}

		/// <summary>
		/// The window has already made the character the favourite; a refusal puts the old one back.
		/// </summary>
		public void StartUserChangeFavorite(ulong unitId)
		{
			if (_state != State.Idle)
			{
				return;
			}
			Request(new ApiUserChangeFavorite(unitId), (ApiUserChangeFavorite api) => {
				if (api.Result == ApiUserChangeFavorite.RESULT_CODE.SUCCESS)
				{
					UserInfoManger.Instance.SetUserData(api._response.respace.user_info);
					List<int> voices = new List<int>();
					if (api._response.respace.fav_unit_voice_list != null)
					{
						for (int i = 0; i < api._response.respace.fav_unit_voice_list.Count; i++)
						{
							voices.Add(api._response.respace.fav_unit_voice_list[i].voice_id);
						}
					}
					UserInfoManger.Instance.SetFavoriteCharVoliceList(voices);
					Window.UserChangeFavoriteSuccess();
					_state = State.Idle;

					OutGame.MainMenu.MainMenuFlow home = TBflowManager.Instance.GetTopFlow() as OutGame.MainMenu.MainMenuFlow;
					if (home != null)
					{
						home.OnFavoriteChanged();
					}
				}
				else
				{
					Refused(api._response, Window.UserChangeFavoriteFailed);
				}
			});
		}

		public void StartGetVoiceList(int charId)
		{
			if (_state != State.Idle)
			{
				return;
			}
			Request(new ApiVoiceList(charId), (ApiVoiceList api) => {
				if (api.Result == ApiVoiceList.RESULT_CODE.SUCCESS)
				{
					Window.GetVoiceListSuccess(api._response.respace.voice_list ?? new List<NwoVoiceData>());
					_state = State.Idle;
				}
				else
				{
					Refused(api._response, null);
				}
			});
		}

		private StatusWindow Window
		{
			get { return OutGameManager.Instance.GetPanelInstance<StatusWindow>(OutGameManager.PanelID.StatusWindow); }
		}

		private void Request<T>(T api, Action<T> callback) where T : ApiCore
		{
			_state = State.Wait;
			FlowNetwork.Request(api, () => true, callback);
		}

		private void Refused(ApiCore.ResponseCore response, Action onRefused)
		{
			_error = response;
			_onRefused = onRefused;
			_state = State.ErrorDialog;
		}

		/// <summary>
		/// The reply's control code: 0 stays, 1 goes back to the title, 2 to the home screen, any
		/// other value to the title.
		/// </summary>
		private void OnErrorClose()
		{
			_state = State.Idle;
			if (_onRefused != null)
			{
				_onRefused();
			}
			_onRefused = null;
			if (_error.control_code == 0)
			{
				return;
			}
			OutGameManager.Instance.Show(OutGameManager.PanelID.StatusWindow, true, 0);
			TBflowManager.Instance.nextFlowID = (_error.control_code == 2) ? FlowIDs.FlowID.MainMenu : FlowIDs.FlowID.ToTitle;
			TBflowManager.Instance.JumpFlow();
		}

		/// <summary>
		/// Copies the units of a reply into the user's characters, as the nursing reply does.
		/// </summary>
		private static void SetUnits(List<NwoUnitData> units)
		{
			if (units == null)
			{
				return;
			}
			for (int i = 0; i < units.Count; i++)
			{
				UserInfoManger.Instance.SetCharData(units[i]);
			}
		}
	}
}
