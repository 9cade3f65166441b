// The mission select flow (FlowID.MissionSelect): know tasks, event page, songs and the start of a mission.
using System.Collections;
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;
using UnityEngine;

namespace OutGame.MissionSelect
{
	/// <summary>
	/// Mission select: difficulty, event page, start of a mission.
	/// </summary>
	public class MissionSelectFlow : TBflow
	{
		/// <summary>
		/// Most button handlers act only in MAIN, so a tap while a call runs or after Jump does
		/// nothing; HardLocked has no such check.
		/// </summary>
		private enum State
		{
			WAIT_MANAGER,	// OutGameManager still creating its panels
			INFO,			// ApiMissionInfo running
			MAIN,			// the panel is up
			CONNECTING,		// a start, receipt or song call is running
			END,			// leaving the flow
		}

		/// <summary>The main party; organization and start use the same one.</summary>
		public const int PARTY_ID = 0;
		/// <summary>mission_type of a main mission start.</summary>
		private const int MISSION_TYPE_NORMAL = 1;
		/// <summary>Message of the locked-hard dialog (the unlock level is its parameter).</summary>
		private const int MSG_HARD_LOCK = 3165;

		/// <summary>
		/// Shared between Update and the network callbacks: set to CONNECTING before a request and
		/// back to MAIN in its reply, in ErrorDialog or in ShowRecoveryAp.
		/// </summary>
		private State _state;
		/// <summary>
		/// Null until SetupPanel runs; Free and LoadBanner check it before use.
		/// </summary>
		private MissionSelectPanel _panel;
		/// <summary>
		/// Filled by OnMissionInfo; StartMission reads its id for a normal start.
		/// </summary>
		private NwoNormalMissionData _normalMission;
		/// <summary>
		/// Set to null by OnMissionInfo when the reply has no event (id 0), so the event buttons'
		/// null checks mean there is no event.
		/// </summary>
		private NwoEventMissionData _eventMission;

		public MissionSelectFlow()
		{
		}

		public override bool Init()
		{
			// Every field is reset, so Update starts again from WAIT_MANAGER with no panel and no
			// mission data.
			_state = State.WAIT_MANAGER;
			_panel = null;
			_normalMission = null;
			_eventMission = null;
			return true;
		}

		public override void Update(float deltaTime)
		{
			// Only WAIT_MANAGER does work here; every later state is moved on by button or network
			// callbacks.
			switch (_state) {
			case State.WAIT_MANAGER:
				// Polled every frame until the manager has built its panels, since SetupPanel
				// takes its panel instances from it.
				if (!OutGameManager.Instance.initialized) {
					return;
				}
				SetupPanel();
				// INFO is set on the same frame, so the setup and the request run only once.
				_state = State.INFO;
				TBsingleton<ConnectingAnime>.Instance.Play(true);
				ApiMissionInfo api = new ApiMissionInfo();
				// OnMissionInfo stops the connecting animation on both success and failure.
				TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiMissionInfo>(OnMissionInfo), false);
				break;
			}
		}

		public override void Free()
		{
			// Hides only what a finished SetupPanel showed; the song and reward windows are hidden
			// only if they are still up.
			if (_panel != null) {
				OutGameManager.Instance.Show(OutGameManager.PanelID.MissionSelect, true);
				OutGameManager.Instance.Show(OutGameManager.PanelID.CommonButton, true);
				if (!OutGameManager.Instance.IsHide(OutGameManager.PanelID.SongSelectWindow)) {
					OutGameManager.Instance.Show(OutGameManager.PanelID.SongSelectWindow, true);
				}
				if (!OutGameManager.Instance.IsHide(OutGameManager.PanelID.EventRewardWindow)) {
					OutGameManager.Instance.Show(OutGameManager.PanelID.EventRewardWindow, true);
				}
			}
			_panel = null;
		}

		public override void ExecFinalize()
		{
		}

		/// <summary>
		/// The tutorial guide's start button.
		/// </summary>
		public void RequestTutorialMissionStart()
		{
			// Goes through StartMission, so the MAIN check also holds for the tutorial's start
			// button.
			StartMission();
		}

		private void SetupPanel()
		{
			// Each panel button is bound to a handler in this flow; the know buttons pass the slot
			// index to ReceiveKnow.
			_panel = OutGameManager.Instance.GetPanelInstance<MissionSelectPanel>(OutGameManager.PanelID.MissionSelect);
			_panel.SetCallback(StartMission, MissionSelectPanel.Button.START);
			_panel.SetCallback(OpenFormation, MissionSelectPanel.Button.HENSEI);
			_panel.SetCallback(OpenSongList, MissionSelectPanel.Button.SONG);
			_panel.SetCallback(OpenEventDetail, MissionSelectPanel.Button.DETAIL);
			_panel.SetCallback(OpenEventReward, MissionSelectPanel.Button.REWARD);
			_panel.SetCallback(OpenEventStory, MissionSelectPanel.Button.EVENT_STORY);
			_panel.SetLockButtonCallback(HardLocked);
			_panel.SetKnowButtonCallback(ReceiveKnow);

			OutGameManager.Instance.Show(OutGameManager.PanelID.CommonHeader);
			OutGameManager.Instance.Show(OutGameManager.PanelID.CommonButton);
			ogComBtn buttons = OutGameManager.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
			// Back and Home both go through ToMainMenu, so both are ignored outside MAIN.
			buttons.SetButtonBack(ToMainMenu);
			buttons.SetButtonHome(ToMainMenu);
		}

		private void OnMissionInfo(ApiMissionInfo res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			if (res.Result != ApiMissionInfo.RESULT_CODE.SUCCESS) {
				ErrorDialog(res._response.message_id, res._response.result_code, res._response.control_code);
				return;
			}

			// The normal and event data are kept for the start and the event buttons.
			_normalMission = res._response.respace.normal_mission;
			_eventMission = res._response.respace.event_mission;

			// A missing list becomes empty; the range is capped at three, so 5 tasks give the
			// first 3 and 2 tasks give both.
			List<NwoKnowData> knows = _normalMission.know_list ?? new List<NwoKnowData>();
			// The panel has three task slots.
			_panel.SetKnowDataList(knows.GetRange(0, Mathf.Min(3, knows.Count)));

			// An event with id 0 is treated as no event, and the event area is hidden.
			if (_eventMission != null && _eventMission.id != 0) {
				_panel.SetEventData(_eventMission);
				// The banner loads in the background; the panel is shown without waiting for it.
				TBsingleton<TaskWorker>.Instance.AddTask(LoadBanner(_eventMission.banner_file), false);
			}
			else {
				_eventMission = null;
				_panel.ViewEvent(false);
			}

			OutGameManager.Instance.Show(OutGameManager.PanelID.MissionSelect);
			_panel.SetEventFocus();
			// MAIN is set only after the panel is filled and shown, so buttons work from here on.
			_state = State.MAIN;

			if (TutorialManager.IsTutorial(TutorialManager.Flow.MissionSelect)) {
				// The tutorial dialog's start button comes back through
				// RequestTutorialMissionStart.
				TutorialManager.Instance.ShowDialg(this);
			}
		}

		private IEnumerator LoadBanner(string file)
		{
			// Waits one frame after the request, then polls each frame until the image finishes or
			// fails. A failure sets a null banner, and the image is destroyed either way.
			DownloadImage image = DownloadImage.MakeInstance();
			image.Request(GlobalData.banner_url + "/" + file);
			yield return TBUnityUtility.WaitForEndOfFrame;
			while (!image.IsFinished && !image.IsError) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			// The flow may have been freed while the download ran, so the banner is set only if
			// the panel is still held.
			if (_panel != null) {
				_panel.SetBanner(image.IsError ? null : image.texture);
			}
			image.Destroy();
		}

		#region start
		private void StartMission()
		{
			// The state goes to CONNECTING at once, so a second tap cannot start the mission
			// twice.
			if (_state != State.MAIN) {
				return;
			}
			_state = State.CONNECTING;
			TBsingleton<ConnectingAnime>.Instance.Play(true);

			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			// Category 2 with an event uses the event start; any other case, including category 2
			// with no event, uses the normal start with the user's stored difficulty.
			if (_panel.MissionCategory == 2 && _eventMission != null) {
				// FramePanel and the results read the difficulty from the user, so the event's
				// difficulty goes there.
				user.SetDifficultyId(_panel.EventDifficultyId);
				ApiMissionStartEvent api = new ApiMissionStartEvent(PARTY_ID, _eventMission.id);
				TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiMissionStartEvent>(OnStartEvent), false);
			}
			else {
				// Uses the normal mission id that OnMissionInfo stored.
				ApiMissionStartNormal api = new ApiMissionStartNormal(PARTY_ID, MISSION_TYPE_NORMAL, _normalMission.id, user.GetDifficultyId());
				TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiMissionStartNormal>(OnStartNormal), false);
			}
		}

		private void OnStartNormal(ApiMissionStartNormal res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			// Lack of AP opens the recovery panel instead of an error dialog; ShowRecoveryAp puts
			// the state back to MAIN.
			if (res.Result == ApiMissionStartNormal.RESULT_CODE.ERROR_AP_LACK) {
				ShowRecoveryAp();
				return;
			}
			if (res.Result != ApiMissionStartNormal.RESULT_CODE.SUCCESS) {
				ErrorDialog(res._response.message_id, res._response.result_code, res._response.control_code);
				return;
			}
			ApiMissionStartNormal.Respace r = res._response.respace;
			// The reply's item list is stored before going in-game; the event reply has no such
			// step.
			TBsingleton<UserInfoManger>.Instance.SetItemList(r.item_list);
			GoInGame(r.result_id, r.word_id, r.add_time, r.user_info, 1);
		}

		private void OnStartEvent(ApiMissionStartEvent res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			// A cost shortage on an event also opens the AP recovery panel.
			if (res.Result == ApiMissionStartEvent.RESULT_CODE.ERROR_COST_SHORTAGE) {
				ShowRecoveryAp();
				return;
			}
			if (res.Result != ApiMissionStartEvent.RESULT_CODE.SUCCESS) {
				ErrorDialog(res._response.message_id, res._response.result_code, res._response.control_code);
				return;
			}
			ApiMissionStartEvent.Respace r = res._response.respace;
			// Category 2 marks an event mission for the in-game side, 1 a normal one.
			GoInGame(r.result_id, r.word_id, r.add_time, r.user_info, 2);
		}

		private void GoInGame(ulong resultId, int wordId, int addTime, NwoUserData userInfo, int category)
		{
			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			// Stores what the in-game flow reads: result id, word id, time boost, refreshed user
			// data and mission category.
			user.SetResultId(resultId);
			InGame.WordManager.Instance.Recode = wordId;
			InGame.WordManager.Instance.InGameTimeBoost = addTime;
			user.SetUserData(userInfo);
			OutGameManager.Instance.InitRecovery();
			user.SetMissionCategory(category);
			Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.MissionStart);

			OutGameManager.Instance.Show(OutGameManager.PanelID.CommonHeader, true);
			// Jump sets END, so no button of this panel acts after the start.
			Jump(FlowIDs.FlowID.InGame);
		}

		private void ShowRecoveryAp()
		{
			_state = State.MAIN;
			// Opened with false and 0; the state goes back to MAIN first so the panel buttons work
			// again.
			RecoveryApPanel panel = OutGameManager.Instance.GetPanelInstance<RecoveryApPanel>(OutGameManager.PanelID.RecoveryAp);
			panel.Show(false, 0);
		}
		#endregion

		#region buttons
		private void HardLocked()
		{
			// The unlock level is read from the common key-value table and passed as the message
			// parameter.
			int level = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(26);
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(string.Empty, OutGameMessage.getMsgData(MSG_HARD_LOCK, level), OutGameMessage.getMsgData(318));
		}

		private void ReceiveKnow(int index)
		{
			// An index past the current list is ignored, for example slot 2 when only 2 tasks are
			// shown.
			if (_state != State.MAIN || index >= _panel._knowDataList.Count) {
				return;
			}
			_state = State.CONNECTING;
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			ApiKnowReceipt api = new ApiKnowReceipt();
			// The request carries the id of the task shown in that slot.
			api.SetRequest(_panel._knowDataList[index].id);
			TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiKnowReceipt>(OnKnowReceipt), false);
		}

		private void OnKnowReceipt(ApiKnowReceipt res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			// MAIN is restored before the result check, so the panel works again after success or
			// failure.
			_state = State.MAIN;
			if (res.Result != ApiKnowReceipt.RESULT_CODE.SUCCESS) {
				ErrorDialog(res._response.message_id, res._response.result_code, res._response.control_code);
				return;
			}
			List<NwoKnowData> knows = res._response.respace.know_list;
			// The slots are refilled from the reply, capped at three like in OnMissionInfo.
			_panel.SetKnowDataList(knows.GetRange(0, Mathf.Min(3, knows.Count)));
			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			// Both diamond counts are refreshed from the reply's cash points.
			user.SetFreeDiamond(res._response.respace.cashpoint.free_cash_point);
			user.SetPaymentDiamond(res._response.respace.cashpoint.paid_cash_point);
			Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.KnowAchievement);
		}

		private void OpenFormation()
		{
			if (_state != State.MAIN) {
				return;
			}
			Jump(FlowIDs.FlowID.Formation);
		}

		private void OpenSongList()
		{
			if (_state != State.MAIN) {
				return;
			}
			// The window opens only from OnSongList, after the song list has arrived.
			_state = State.CONNECTING;
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			ApiSongList api = new ApiSongList();
			TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiSongList>(OnSongList), false);
		}

		private void OnSongList(ApiSongList res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			_state = State.MAIN;
			if (res.Result != ApiSongList.RESULT_CODE.SUCCESS) {
				ErrorDialog(res._response.message_id, res._response.result_code, res._response.control_code);
				return;
			}
			SongSelectWindow window = OutGameManager.Instance.GetPanelInstance<SongSelectWindow>(OutGameManager.PanelID.SongSelectWindow);
			// The close callback is set before Show, so the first close already hides the window.
			window.SetCallback(CloseSongList);
			window.CreateInventoryList(res._response.respace.song_list);
			window.Show();
		}

		private void CloseSongList()
		{
			// Hiding the window brings the menu BGM back.
			OutGameManager.Instance.Show(OutGameManager.PanelID.SongSelectWindow, true);
		}

		private void OpenEventDetail()
		{
			if (_state != State.MAIN || _eventMission == null) {
				return;
			}
			// Opens the event's detail URL in a web dialog; the state stays MAIN.
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateWebDialogOk(string.Empty, _eventMission.detail_url, OutGameMessage.getMsgData(318));
		}

		private void OpenEventReward()
		{
			if (_state != State.MAIN || _eventMission == null) {
				return;
			}
			// CONNECTING blocks other buttons while the card bundles load; no connecting animation
			// is shown.
			_state = State.CONNECTING;
			TBsingleton<TaskWorker>.Instance.AddTask(ShowEventReward(), false);
		}

		private IEnumerator ShowEventReward()
		{
			// SetRewardList fills CardAssetBundleList; a copy is taken so the close callback owns
			// its own list.
			EventRewardWindow window = OutGameManager.Instance.GetPanelInstance<EventRewardWindow>(OutGameManager.PanelID.EventRewardWindow);
			window.SetRewardList(_eventMission.reward_list, _eventMission.reward_message_id);
			List<int> bundles = new List<int>(window.CardAssetBundleList);
			// All loads start first and are then awaited one by one, so they overlap instead of
			// running in turn.
			for (int i = 0; i < bundles.Count; i++) {
				TBsingleton<AssetBundleFileManager>.Instance.Load(bundles[i]);
			}
			for (int i = 0; i < bundles.Count; i++) {
				int errorno = 0;
				// errorno is not read; each bundle is waited on until IsLoaded2 reports it loaded.
				while (!TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(bundles[i], out errorno)) {
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
			}
			// The closure keeps the same list, so closing unloads exactly the bundles loaded here.
			window.SetCallback(() => CloseEventReward(bundles));
			window.CreateRewardList();
			window.Show();
			// MAIN is set only after the window is shown.
			_state = State.MAIN;
		}

		private void CloseEventReward(List<int> bundles)
		{
			// Hides the window, then unloads each card bundle loaded for it.
			OutGameManager.Instance.Show(OutGameManager.PanelID.EventRewardWindow, true);
			for (int i = 0; i < bundles.Count; i++) {
				TBsingleton<AssetBundleFileManager>.Instance.Unload(bundles[i]);
			}
		}

		private void OpenEventStory()
		{
			if (_state != State.MAIN || _eventMission == null) {
				return;
			}
			Jump(FlowIDs.FlowID.StoryEvent);
		}

		private void ToMainMenu()
		{
			if (_state != State.MAIN) {
				return;
			}
			Jump(FlowIDs.FlowID.MainMenu);
		}
		#endregion

		private void Jump(FlowIDs.FlowID next)
		{
			// END is set first, so callbacks that arrive after the jump find the state outside
			// MAIN and do nothing.
			_state = State.END;
			TBflowManager.Instance.nextFlowID = next;
			TBflowManager.Instance.JumpFlow();
		}

		/// <summary>
		/// The server's message in a dialog; control code 1 goes back to the title, 2 to the main
		/// menu, 0 stays.
		/// </summary>
		private void ErrorDialog(int messageId, string resultCode, long controlCode)
		{
			// MAIN is restored before the dialog; with no matching control code the callback stays
			// null and OK only closes it.
			_state = State.MAIN;
			EventDelegate.Callback after = null;
			if (controlCode == 1) {
				after = () => Jump(FlowIDs.FlowID.ToTitle);
			}
			else if (controlCode == 2) {
				after = () => Jump(FlowIDs.FlowID.MainMenu);
			}
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateNetworkDialog(
				new UIDialogManager.NetworkDialogConfig.Builder(UIDialogManager.DialogType.Button_Ok)
					.messageId((ushort)messageId).resultCode(resultCode).btnMessageId(318).callback(after).build());
		}
	}
}
