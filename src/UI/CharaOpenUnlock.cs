// The owner of StatusWindow's unlock callback: the unit release request and the CharaOpenPanel reveal after it.
using System.Collections;
using brivovio;
using Caltenex.WebNetwork;
using Flow;

namespace UI
{
	/// <summary>
	/// Unlock button of the status window's locked view: ApiUnitRelease for the character the
	/// window handed to CharaOpenPanel, then the reveal. The new character joins UserInfoManger,
	/// and the window closes (through its back callbacks) as the reveal starts.
	/// </summary>
	public class CharaOpenUnlock : ISimpleCallback
	{
		private EventDelegate.Callback _closeWindow;
		private bool _busy;

		public CharaOpenUnlock(EventDelegate.Callback closeWindow)
		{
			_closeWindow = closeWindow;
			_busy = false;
		}

		public void Excute()
		{
			if (_busy)
			{
				return;
			}
			_busy = true;
			CharaOpenPanel panel = TBsingleton<OutGameManager>.Instance.GetPanelInstance<CharaOpenPanel>(OutGameManager.PanelID.CharaOpenPanel);
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			ApiUnitRelease api = new ApiUnitRelease().SetRequest(panel.CharacterId);
			TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiUnitRelease>(OnUnitRelease), false);
		}

		private void OnUnitRelease(ApiUnitRelease res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			if (res.Result != ApiUnitRelease.RESULT_CODE.SUCCESS)
			{
				long controlCode = res._response.control_code;
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialog(
					UIDialogManager.DialogType.Button_Ok,
					MessageManager.Instance.GetMessage(4715),
					ApiCore.GetNetworkErrorMessage(res._response.message_id, res._response.result_code),
					() => ErrorDialogClose(controlCode));
				return;
			}

			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			user.SetItemList(res._response.respace.item_list);
			foreach (NwoUnitData unit in res._response.respace.unit_list)
			{
				if (user.GetCharIdList().Contains(unit.unit_id))
				{
					continue;
				}
				user.SetCharData(unit);
				Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.UnitGet, "Charactor", TBDBManager.Instance._characterParamAccessor.get_uid(unit.unit_id));
			}

			_closeWindow();
			TBsingleton<TaskWorker>.Instance.AddTask(Reveal(), false);
		}

		/// <summary>
		/// Loads the character, plays the cut-ins until the tap prompt, and on a tap plays the white
		/// out and closes the panel.
		/// </summary>
		private IEnumerator Reveal()
		{
			CharaOpenPanel panel = TBsingleton<OutGameManager>.Instance.GetPanelInstance<CharaOpenPanel>(OutGameManager.PanelID.CharaOpenPanel);
			panel.SetCharacterTask();
			while (!panel.EndAssetBundleLoad)
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			panel.Show(false);
			while (!panel.IsPlayed)
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			while (TBinput.GetTouchPhase(0) != TBinput.TouchPhase.Ended)
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
			panel.PlayOpen04Anime();
			while (!panel.IsWhiteFade)
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			panel.Show(true);
			_busy = false;
		}

		/// <summary>0 stays on the window, 1 goes to the title, 2 back to the home screen.</summary>
		private void ErrorDialogClose(long controlCode)
		{
			_busy = false;
			global::OutGame.FlowNetwork.ErrorClose(controlCode, () => { }, () => TBflowManager.Instance.ReturnFlow(FlowIDs.FlowID.MainMenu), () => { });
		}
	}
}
