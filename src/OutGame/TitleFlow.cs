/*
 * Runs the title screen as a state machine: Update polls bundles, timers, taps and fades, while
 * server calls queued on TaskWorker move the state on from their callbacks. ChangeState resets the
 * shared _time, so each timed state counts from its own entry. After the tap and the title voice,
 * CheckDownload either hands over to the download flow, which returns through OnComeBack, or goes
 * straight to the account step. A saved UUID leads to login; without one, the user is created and
 * asked for a name and a birth date first. A successful login is applied through ApplyLogin, then
 * the screen fades in and jumps to game initialisation.
 */
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;
using UnityEngine;

namespace OutGame
{
	/// <summary>
	/// Title screen: logo, caution, title, app init, the tap and title voice, the download check,
	/// a new account with name and birth date on a first launch, login, then game initialisation.
	/// </summary>
	public class TitleFlow : TBflow
	{
		/// <summary>
		/// AppInit, Download, CreateUser, InputName, InputBirthday and Login have no case in
		/// Update; they only mark that a callback or a dialog decides the next step.
		/// </summary>
		enum State
		{
			Load,
			Logo,
			Caution,
			Title,
			AppInit,
			WaitTap,
			TitleVoice,
			Download,
			CreateUser,
			InputName,
			InputBirthday,
			Login,
			FadeIn,
			Wait,
		}

		/// <summary>
		/// Seconds the logo and the caution stay up.
		/// </summary>
		const float SHOW_TIME = 1.5f;
		const int BGM_CH = 0;

		/// <summary>
		/// Every bundle here is loaded in Init, waited for in Load and unloaded in Free; a panel
		/// that CreatePanel builds in Load needs its bundle in this list.
		/// </summary>
		static readonly string[] _resources = {
			AssetBundleFileConfig._uiLogoPanel,
			AssetBundleFileConfig._uiCautionPanel,
			AssetBundleFileConfig._uiTitlePanel,
			AssetBundleFileConfig._uiInputName,
			AssetBundleFileConfig._uiInputBirthday,
		};

		State _state;
		/// <summary>
		/// Grows by deltaTime every frame and is reset to zero by ChangeState, so it measures time
		/// in the current state.
		/// </summary>
		float _time;
		LogoPanel _logoPanel;
		CautionPanel _cautionPanel;
		TitlePanel _titlePanel;
		Name_Dialog _nameDialog;
		ShopAgeDialogPanel _birthdayDialog;
		ModelChangeDialog _modelChangeDialog;
		TitleCallVoice _titleCallVoice;
		/// <summary>
		/// Stays null until a cache clear is confirmed; while it exists and is unfinished, WaitTap
		/// ignores taps.
		/// </summary>
		Downloader _downloader;

		public TitleFlow()
		{
		}

		/// <summary>
		/// Both the model change dialog and the title voice must report initialised before Load
		/// moves on, along with all bundles.
		/// </summary>
		public override bool Init()
		{
			Debug.Log("Title: version " + TBversion.GetAppVersion());
			_state = State.Load;
			_time = 0f;
			_downloader = null;
			foreach (string resource in _resources) {
				AssetBundleFileManager.Instance.Load(resource);
			}
			_modelChangeDialog = ModelChangeDialog.CreateInstance();
			_titleCallVoice = TitleCallVoice.CreateInstance(TitleCallVoice.Mode.PlayVoice);
			return true;
		}

		public override void Update(float deltaTime)
		{
			// Advanced before the switch so the timed states see this frame's time.
			_time += deltaTime;
			switch (_state) {
			case State.Load:
				int errorno;
				foreach (string resource in _resources) {
					// Returns on the first bundle not yet loaded; errorno is not read.
					if (!AssetBundleFileManager.Instance.IsLoaded(resource, out errorno)) {
						return;
					}
				}
				if (!_modelChangeDialog.IsInitialize() || !_titleCallVoice.initialized) {
					return;
				}
				// Panels are created only here, after every bundle and helper is ready, because
				// CreatePanel takes the loaded prefab.
				_logoPanel = CreatePanel(new LogoPanel(), AssetBundleFileConfig._uiLogoPanel);
				_cautionPanel = CreatePanel(new CautionPanel(), AssetBundleFileConfig._uiCautionPanel);
				_titlePanel = CreatePanel(new TitlePanel(), AssetBundleFileConfig._uiTitlePanel);
				_nameDialog = CreatePanel(new Name_Dialog(), AssetBundleFileConfig._uiInputName);
				_birthdayDialog = CreatePanel(new ShopAgeDialogPanel(), AssetBundleFileConfig._uiInputBirthday);
				_titlePanel.SetCallback(TitlePanel.Button.CLEAR_CACHE, OnClearCache);
				_titlePanel.SetCallback(TitlePanel.Button.CHANGE_MODEL, OnChangeModel);
				_titlePanel.SetCallback(TitlePanel.Button.TWITTER, OnTwitter);
				_nameDialog.SetButtonCallbackL(OnNameDecide);
				_birthdayDialog.SetButtonCallbackL(OnBirthdayDecide);
				FadeManager.Instance.Request(FadeManager.Type.Out);
				_logoPanel.Show();
				ChangeState(State.Logo);
				break;
			case State.Logo:
				// With SHOW_TIME at 1.5, the logo hides on the first frame where at least 1.5 s
				// have passed since entering Logo; ChangeState resets the clock, so Caution gets
				// its own 1.5 s.
				if (SHOW_TIME <= _time) {
					_logoPanel.Show(true);
					_cautionPanel.Show();
					ChangeState(State.Caution);
				}
				break;
			case State.Caution:
				if (SHOW_TIME <= _time) {
					_cautionPanel.Show(true);
					_titlePanel.Show();
					SoundManager.Instance.PlayBGM(AssetBundleFileConfig._bgmTitle, BGM_CH);
					// The state becomes AppInit before the request, so Update idles until
					// OnAppInit moves it to WaitTap.
					ChangeState(State.AppInit);
					RequestAppInit();
				}
				break;
			case State.WaitTap:
				// The model change dialog is updated by hand every frame while the title waits for
				// a tap.
				_modelChangeDialog.Update();
				// No tap is taken while a cache clear is still deleting files.
				if (_titlePanel.isTouch && !UIDialogManager.Instance.IsShowDialog() && _modelChangeDialog.IsHide() && (_downloader == null || _downloader.IsFinished)) {
					_titlePanel.EnableButton(false);
					SoundManager.Instance.PlayInstantSE(AssetBundleFileConfig._seTitle);
					_titleCallVoice.Play();
					ChangeState(State.TitleVoice);
				}
				// Cleared every frame, so a tap only counts on the frame it arrives; a tap made
				// while a dialog or a cache clear blocks it is dropped, not kept.
				_titlePanel.isTouch = false;
				break;
			case State.TitleVoice:
				// Waits more than 0.1 s after the tap and then until the voice stops;
				// CheckDownload always leaves TitleVoice, so it runs only once.
				if (0.1f < _time && !_titleCallVoice.isPlay) {
					CheckDownload();
				}
				break;
			case State.FadeIn:
				// The jump is made only after the fade-in finishes; Wait then does nothing.
				if (FadeManager.Instance.fadeEnd) {
					TBflowManager.Instance.nextFlowID = FlowIDs.FlowID.InitializeGame;
					TBflowManager.Instance.JumpFlow();
					ChangeState(State.Wait);
				}
				break;
			}
		}

		/// <summary>
		/// Builds a panel from its already loaded bundle and returns it typed, so each field keeps
		/// its own panel type.
		/// </summary>
		T CreatePanel<T>(T panel, string resource) where T : PanelBase
		{
			panel.Create(AssetBundleFileManager.Instance.Get<GameObject>(resource));
			return panel;
		}

		void ChangeState(State state)
		{
			_state = state;
			_time = 0f;
		}

		/// <summary>
		/// A failed call shows its message; OK runs the retry.
		/// </summary>
		void ShowNetworkError(ushort messageId, string resultCode, EventDelegate.Callback retry)
		{
			// A null retry gives a dialog that only closes; both title and button use fixed
			// message ids.
			UIDialogManager.Instance.CreateNetworkDialog(
				new UIDialogManager.NetworkDialogConfig.Builder(UIDialogManager.DialogType.Button_Ok)
					.titleMessageId(4715)
					.messageId(messageId)
					.resultCode(resultCode)
					.btnMessageId(87)
					.callback(retry)
					.build());
		}

		#region app init
		void RequestAppInit()
		{
			// Also used as its own retry from OnAppInit, so a failed init can be repeated from the
			// error dialog until it succeeds.
			TaskWorker.Instance.AddTask(new ApiAppInit().Connecting<ApiAppInit>(OnAppInit));
		}

		void OnAppInit(ApiAppInit api)
		{
			if (api.Result != ApiAppInit.RESULT_CODE.SUCCESS) {
				ShowNetworkError(api._response.message_id, api._response.result_code, RequestAppInit);
				return;
			}
			ApiAppInit.Respace respace = api._response.respace;
			// These URLs are global and used later, for example twitter_url in OnTwitter and
			// banner_url for mission select banners.
			GlobalData.url = respace.url;
			GlobalData.res_url = respace.res_url;
			GlobalData.res_version = respace.res_version;
			GlobalData.banner_url = respace.banner_url;
			GlobalData.notice_url = respace.notice_url;
			GlobalData.agreement_url = respace.agreement_url;
			GlobalData.settlement_url = respace.settlement_url;
			GlobalData.legally_url = respace.legally_url;
			GlobalData.helptop_url = respace.helptop_url;
			GlobalData.howtoplay_url = respace.howtoplay_url;
			GlobalData.supporttop_url = respace.supporttop_url;
			GlobalData.preinquiry_url = respace.preinquiry_url;
			GlobalData.q_and_a_url = respace.q_and_a_url;
			GlobalData.policy_url = respace.policy_url;
			GlobalData.license_url = respace.license_url;
			GlobalData.inquiry_url = respace.inquiry_url;
			GlobalData.twitter_url = respace.twitter_url;
			// A tap made before the app init reply came back is dropped, so WaitTap starts clean.
			_titlePanel.isTouch = false;
			ChangeState(State.WaitTap);
		}
		#endregion

		#region title buttons
		void OnClearCache()
		{
			UIDialogManager.Instance.CreateDialogYesNo(
				MessageManager.Instance.GetMessage(85), MessageManager.Instance.GetMessage(91),
				MessageManager.Instance.GetMessage(1), MessageManager.Instance.GetMessage(2),
				() => {
					// The downloader is kept in the field so WaitTap can wait until the clear has
					// finished.
					_downloader = Downloader.MakeInstance(SystemManager.DownloadDataPath);
					_downloader.RequestClearCacheData();
				});
		}

		void OnChangeModel()
		{
			_modelChangeDialog.SetBtnL_Callback(OnChangeModelDecide);
			// SetBtnR_Callback is called with no argument, and OnChangeModelDecide is set as the
			// left button's action.
			_modelChangeDialog.SetBtnR_Callback();
			_modelChangeDialog.Show(true);
		}

		void OnChangeModelDecide()
		{
			string code = _modelChangeDialog.GetCode();
			string pass = _modelChangeDialog.GetPass();
			// The code and password are checked first; only a successful check sends the removal
			// with a fresh GUID. A failure at either step shows the error with no retry.
			TaskWorker.Instance.AddTask(new ApiRemovalCheck().SetRequest(code, pass).Connecting<ApiRemovalCheck>(api => {
				if (api.Result != ApiRemovalCheck.RESULT_CODE.SUCCESS) {
					ShowNetworkError(api._response.message_id, api._response.result_code, null);
					return;
				}
				TaskWorker.Instance.AddTask(new ApiRemovalRemoval(System.Guid.NewGuid().ToString(), code, pass).Connecting<ApiRemovalRemoval>(OnRemoval));
			}));
		}

		void OnRemoval(ApiRemovalRemoval api)
		{
			if (api.Result != ApiRemovalRemoval.RESULT_CODE.SUCCESS) {
				ShowNetworkError(api._response.message_id, api._response.result_code, null);
				return;
			}
			// The UUID from the reply is saved and set on the user, so a later CreateUser finds it
			// and logs in with the moved account.
			SaveData.SetString(ApiCore.uuidKey, api._response.respace.uuid);
			SaveData.Save();
			UserInfoManger.Instance.SetUUID(api._response.respace.uuid);
			UIDialogManager.Instance.CreateDialogOk(MessageManager.Instance.GetMessage(84), MessageManager.Instance.GetMessage(92), MessageManager.Instance.GetMessage(87));
		}

		void OnTwitter()
		{
			// Uses the URL stored by OnAppInit.
			Application.OpenURL(GlobalData.twitter_url);
		}
		#endregion

		#region download
		/// <summary>
		/// Downloads when the app or resource version differs from the saved one, or when the
		/// download manifest is missing; OnComeBack goes on.
		/// </summary>
		void CheckDownload()
		{
			// A download is needed when the saved app version differs from TBversion, when the
			// saved resource version differs from the one app init returned, or when the download
			// manifest is missing.
			if (SaveData.GetString(ApiCore.appVersionKey, string.Empty) != TBversion.GetAppVersion()
				|| SaveData.GetString(ApiCore.resVersionKey, string.Empty) != GlobalData.res_version
				|| !AssetBundleFileManager.Instance.DownloadManifestExists()) {
				ChangeState(State.Download);
				// Setting the Download state first is what lets OnComeBack continue to CreateUser
				// when the download flow returns.
				CallFlowFast(FlowIDs.FlowID.Download);
				return;
			}
			CreateUser();
		}

		/// <summary>
		/// Acts only when coming back from the download step; a return in any other state is
		/// ignored.
		/// </summary>
		public override void OnComeBack(FlowIDs.FlowID test)
		{
			if (_state == State.Download) {
				CreateUser();
			}
		}
		#endregion

		#region account
		void CreateUser()
		{
			// A saved UUID logs in straight away. Otherwise a new GUID is set on the user and
			// created on the server, and it is saved only after that succeeds.
			string uuid = SaveData.GetString(ApiCore.uuidKey, string.Empty);
			if (uuid != string.Empty) {
				UserInfoManger.Instance.SetUUID(uuid);
				Login();
				return;
			}
			ChangeState(State.CreateUser);
			uuid = System.Guid.NewGuid().ToString();
			UserInfoManger.Instance.SetUUID(uuid);
			TaskWorker.Instance.AddTask(new ApiUserCreate().SetRequest(uuid).Connecting<ApiUserCreate>(OnUserCreate));
		}

		void OnUserCreate(ApiUserCreate api)
		{
			if (api.Result != ApiUserCreate.RESULT_CODE.SUCCESS) {
				// The retry is CreateUser itself, which makes a new GUID because none was saved.
				ShowNetworkError(api._response.message_id, api._response.result_code, CreateUser);
				return;
			}
			SaveData.SetString(ApiCore.uuidKey, UserInfoManger.Instance.GetUUID());
			SaveData.Save();
			ChangeState(State.InputName);
			_nameDialog.Show();
		}

		void OnNameDecide()
		{
			// The dialog hides while the name is sent; a failure's OK reopens it so the name can
			// be entered again.
			_nameDialog.Show(true);
			TaskWorker.Instance.AddTask(new ApiUserChangeName().SetRequest(_nameDialog.userName).Connecting<ApiUserChangeName>(OnChangeName));
		}

		void OnChangeName(ApiUserChangeName api)
		{
			if (api.Result != ApiUserChangeName.RESULT_CODE.SUCCESS) {
				ShowNetworkError(api._response.message_id, api._response.result_code, () => _nameDialog.Show());
				return;
			}
			// The reply's user data replaces the local one before the birth date step.
			UserInfoManger.Instance.SetUserData(api._response.respace.user_info);
			ShowBirthday();
		}

		void ShowBirthday()
		{
			// Reached after the name, after a failed birth date call, and when login reports the
			// birth date is not set.
			ChangeState(State.InputBirthday);
			_birthdayDialog.Show();
		}

		void OnBirthdayDecide()
		{
			_birthdayDialog.Show(true);
			// The year, month and day are read from the dialog at the moment it is confirmed.
			TaskWorker.Instance.AddTask(new ApiPaymentAge().SetRequest(_birthdayDialog.year, _birthdayDialog.month, _birthdayDialog.day).Connecting<ApiPaymentAge>(api => {
				if (api.Result != ApiPaymentAge.RESULT_CODE.SUCCESS) {
					ShowNetworkError(api._response.message_id, api._response.result_code, ShowBirthday);
					return;
				}
				// A successful birth date always goes on to login.
				Login();
			}));
		}
		#endregion

		#region login
		void Login()
		{
			ChangeState(State.Login);
			TaskWorker.Instance.AddTask(new ApiUserLogin().Connecting<ApiUserLogin>(OnLogin));
		}

		void OnLogin(ApiUserLogin api)
		{
			// Without a birth date, login sends the user to the birthday dialog, whose confirm
			// calls Login again.
			if (api.Result == ApiUserLogin.RESULT_CODE.ERROR_BIRTHDAY_NOT_SET) {
				ShowBirthday();
				return;
			}
			// Control code 0 asks again; any other (the account moved to another device, ...) starts
			// the title again: nothing of the out-game is up yet for ToTitle to tear down.
			if (api.Result != ApiUserLogin.RESULT_CODE.SUCCESS) {
				ShowNetworkError(api._response.message_id, api._response.result_code, api._response.control_code == 0 ? (EventDelegate.Callback)Login : () => {
					TBflowManager.Instance.nextFlowID = FlowIDs.FlowID.Title;
					TBflowManager.Instance.JumpFlow();
				});
				return;
			}
			// The reply is applied before the fade-in starts, so user data is set before FadeIn
			// can jump to game initialisation.
			ApplyLogin(api._response.respace);
			Debug.Log(string.Format("Login: {0}, level {1}, {2} units, {3} items", UserInfoManger.Instance.GetName(),
				UserInfoManger.Instance.GetLevel(), api._response.respace.unit_list.Count, api._response.respace.item_list.Count));
			FadeManager.Instance.Request(FadeManager.Type.In);
			ChangeState(State.FadeIn);
		}

		/// <summary>
		/// Hands the login reply to its holders. The units go first: the user's favourite is
		/// looked up among them.
		/// </summary>
		public static void ApplyLogin(ApiUserLogin.Respace respace)
		{
			UserInfoManger user = UserInfoManger.Instance;
			// Each unit from the reply is set on the user first.
			foreach (NwoUnitData unit in respace.unit_list) {
				user.SetCharData(unit);
			}
			user.SetUserData(respace.user_info);
			// The invite code is also kept in local save data and written at once.
			SaveData.SetInt("InviteCode", respace.user_info.invite_code);
			SaveData.Save();

			List<int> voices = new List<int>();
			foreach (NwoVoiceData voice in respace.fav_unit_voice_list) {
				voices.Add(voice.voice_id);
			}
			user.SetFavoriteCharVoliceList(voices);
			user.SetPresentNum(respace.present_num);
			user.SetItemList(respace.item_list);
			// The participation status is set on the object GetUserData returns, so it must follow
			// SetUserData or the update would go to the old user data.
			user.GetUserData().participateStatusData.SetDataInLogin(respace.participate_status);
			user.InitCardInfo(respace.card_info);
			// Only the first party becomes the deck; its member DB ids are turned into character
			// ids after the units were set above. An empty party list leaves the deck unchanged.
			if (0 < respace.party_list.Count) {
				List<int> deck = new List<int>();
				foreach (ulong member in respace.party_list[0].member) {
					deck.Add(user.DBIdToCharacteId(member));
				}
				user.SetDeck(deck);
			}
			user.SetFreeDiamond(respace.cashpoint.free_cash_point);
			user.SetPaymentDiamond(respace.cashpoint.paid_cash_point);
			user.SetUnreadStoryNum(respace.unread_story);
			user.SetTutorialProgress(respace.tutorial_progress);

			// RequestInfo comes before the popups are added, and RequestDownloadImage after all of
			// them.
			PopupManager.Instance.RequestInfo();
			foreach (NwoEventPopup popup in respace.event_popup) {
				PopupManager.Instance.AddInfo(new PopupManager.Info(popup.uid, popup.priority, popup.type, popup.urn, popup.message, popup.start_date, popup.end_date));
			}
			PopupManager.Instance.RequestDownloadImage();

			// The store starts again only when the list brings a product it was not started with.
			bool added = false;
			foreach (NwoProductData product in respace.product_list) {
				// Uses |= rather than || so SetProuct runs for every product even after one has
				// already returned true.
				added |= PurchasingManager.Instance.SetProuct(product.identifier_in_pf);
			}
			if (added) {
				PurchasingManager.Instance.InitPurchasing();
			}

			// The login KPI sends the user id and the birth year.
			Kpi.KpiManager.sendKpiLogin(respace.user_info.user_id, respace.user_info.birthday.year);
		}
		#endregion

		public override void Free()
		{
			// Destroys every panel and dialog Load created or Init made, stops the title BGM, then
			// unloads the bundles they came from.
			_titlePanel.Destroy();
			_logoPanel.Destroy();
			_cautionPanel.Destroy();
			_nameDialog.Destroy();
			_birthdayDialog.Destroy();
			_modelChangeDialog.Destroy();
			SoundManager.Instance.StopBGM();
			foreach (string resource in _resources) {
				AssetBundleFileManager.Instance.Unload(resource);
			}
		}

		public override void ExecFinalize()
		{
		}
	}
}
