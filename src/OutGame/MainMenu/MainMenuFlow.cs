// The home screen flow (FlowID.MainMenu): home info, favourite character, login bonus, presents,
// beginner missions, notices and the buttons that leave for the other screens.
using System;
using System.Collections.Generic;
using System.Text;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;

namespace OutGame.MainMenu
{
	/// <summary>
	/// The home screen. Its buttons leave for the other screens; FlowFactory keeps one instance, so
	/// Init resets every field.
	/// </summary>
	public class MainMenuFlow : TBflow
	{
		/// <summary>
		/// Lets the START button reach Leave. Leave ignores the tap unless the screen is idle.
		/// </summary>
		public class StartButtonCallback : UI.ISimpleCallback
		{
			private MainMenuFlow _flow;

			public StartButtonCallback(MainMenuFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.Leave(FlowIDs.FlowID.MissionSelect);
			}
		}

		public class CureButtonCallback : UI.ISimpleCallback
		{
			private MainMenuFlow _flow;

			public CureButtonCallback(MainMenuFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.Leave(FlowIDs.FlowID.Nursing);
			}
		}

		public class GachaButtonCallback : UI.ISimpleCallback
		{
			private MainMenuFlow _flow;

			public GachaButtonCallback(MainMenuFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.Leave(FlowIDs.FlowID.Gacha);
			}
		}

		/// <summary>
		/// States with an empty case (PresentOpen, WaitPresentResult, NoticeOpen and the like) wait
		/// for a panel or dialog callback to move on. The other states poll something each frame.
		/// </summary>
		private enum State
		{
			None,
			Enter,
			WaitManager,
			WaitHomeInfo,
			WaitCharacter,
			LoginBonus,
			WaitLoginBonus,
			Ready,
			Idle,
			WaitPresentList,
			LoadPresentCards,
			PresentOpen,
			WaitPresentReceipt,
			PresentResult,
			WaitPresentResult,
			ClosePresent,
			WaitBeginnerList,
			BeginnerOpen,
			WaitBeginnerReply,
			BeginnerResult,
			WaitBeginnerResult,
			CloseBeginner,
			Notice,
			NoticeOpen,
			ErrorDialog,
			WaitErrorDialog,
			WaitOut,
		}

		private const ushort MSG_ERROR_TITLE = 4715;
		private const ushort MSG_PRESENT_TITLE = 289;
		/// <summary>
		/// Same id as Message.LinkID.CLOSE.
		/// </summary>
		private const ushort MSG_CLOSE = 87;

		private State _state;
		/// <summary>
		/// State to go back to when the error reply's control code keeps the user on this screen.
		/// </summary>
		private State _errorBack;
		private MainMenuPanel _panel;
		/// <summary>
		/// Target chosen by Leave; WaitOut reads it once the character has gone out.
		/// </summary>
		private FlowIDs.FlowID _leaveTo;

		/// <summary>
		/// Filled by each request's callback. States poll for non-null, then TakeReply clears it.
		/// </summary>
		private ApiCore _reply;
		private ApiCore.ResponseCore _error;

		/// <summary>
		/// Indexes coming from the present panel refer to this list.
		/// </summary>
		private List<NwoPresentList> _presents;
		/// <summary>
		/// Non-null means a receipt has just happened and its result dialog is due once the cards
		/// reload.
		/// </summary>
		private List<NwoReceiptedData> _received;
		private NwoRewardItemData _beginnerReward;
		/// <summary>
		/// While true, every Update hands newly downloaded banner images to the panel.
		/// </summary>
		private bool _bannerWait;
		/// <summary>
		/// Set when the favourite changes mid-screen, so the character is shown once
		/// FavoriteCharacter reports it.
		/// </summary>
		private bool _charaWait;

		public MainMenuFlow()
		{
		}

		/// <summary>
		/// Because the instance is reused, every field is reset here. Update then starts again from
		/// Enter.
		/// </summary>
		public override bool Init()
		{
			_state = State.Enter;
			_errorBack = State.Idle;
			_panel = null;
			_leaveTo = FlowIDs.FlowID.Invalid;
			_reply = null;
			_presents = new List<NwoPresentList>();
			_received = null;
			_beginnerReward = null;
			_bannerWait = false;
			_charaWait = false;
			return true;
		}

		/// <summary>
		/// One state step runs per frame. The banner and character polls below it run in every
		/// state.
		/// </summary>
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
				// Setup fetches panels from both managers, so it waits until they are initialized.
				if (OutGameManager.Instance.initialized && UIDialogManager.Instance.IsInitialize())
				{
					Setup();
					_state = State.WaitHomeInfo;
				}
				break;
			case State.WaitHomeInfo:
				if (_reply != null)
				{
					// Taking the reply clears _reply, so the next request's reply cannot be
					// mistaken for this one.
					ApiHomeInfo api = (ApiHomeInfo)TakeReply();
					if (api.Result == ApiHomeInfo.RESULT_CODE.SUCCESS)
					{
						ApplyHomeInfo(api._response.respace);
						_state = State.WaitCharacter;
					}
					else
					{
						// After the dialog the screen can still go on to WaitCharacter, just
						// without the home info applied.
						ShowError(api._response, State.WaitCharacter);
					}
				}
				break;
			case State.WaitCharacter:
				// Setup's ShowFavorite started the character; the panel shows it only once
				// FavoriteCharacter reports it shown.
				if (FavoriteCharacter.Instance.IsShowCharacter())
				{
					_panel.ShowCharacter(true);
					FavoriteCharacter.Instance.enableSkinShip = true;
					_state = State.LoginBonus;
				}
				break;
			case State.LoginBonus:
				{
					UserInfoManger.PARTICIPATE_STATUS_DATA status = UserInfoManger.Instance.GetUserData().participateStatusData;
					LoginBonusWindow window = OutGameManager.Instance.GetPanelInstance<LoginBonusWindow>(OutGameManager.PanelID.LoginBonusWin);
					// The window opens only when the bonus has not been displayed yet and
					// ShowStart accepts the data. Otherwise the flag is set at once, so later
					// visits skip the bonus.
					if (!status.IsDisplayed && window.ShowStart(status.GetReceivedData()))
					{
						_state = State.WaitLoginBonus;
					}
					else
					{
						status.SetDisplyedFlagOn();
						_state = State.Ready;
					}
				}
				break;
			case State.WaitLoginBonus:
				if (!OutGameManager.Instance.GetPanelInstance<LoginBonusWindow>(OutGameManager.PanelID.LoginBonusWin).active)
				{
					// The displayed flag is set only after the window has closed.
					UserInfoManger.Instance.GetUserData().participateStatusData.SetDisplyedFlagOn();
					_state = State.Ready;
				}
				break;
			case State.Ready:
				if (TutorialManager.IsTutorial(TutorialManager.Flow.MainMenu))
				{
					TutorialManager.Instance.ShowDialg(this);
				}
				// Coming back from a screen opened by the status window (the reward tree) reopens
				// it for the same character.
				if (TBflowManager.Instance.nextFlowNeedOpenWindows == OutGameManager.PanelID.StatusWindow)
				{
					// The request is reset, so the status window reopens only on the first return.
					TBflowManager.Instance.nextFlowNeedOpenWindows = OutGameManager.PanelID.CommonHeader;
					StatusWindow status = OutGameManager.Instance.GetPanelInstance<StatusWindow>(OutGameManager.PanelID.StatusWindow);
					status.TargetCharId = OutGameManager.Instance.getCurrentChara();
					OutGameManager.Instance.Show(OutGameManager.PanelID.StatusWindow, false, 0);
				}
				_state = State.Idle;
				break;
			// Leave and every opener check for Idle, so buttons act only here.
			case State.Idle:
				break;
			case State.WaitPresentList:
				if (_reply != null)
				{
					ApiPresentList api = (ApiPresentList)TakeReply();
					if (api.Result == ApiPresentList.RESULT_CODE.SUCCESS)
					{
						LoadPresents(api._response.respace.present_list);
					}
					else
					{
						ShowError(api._response, State.Idle);
					}
				}
				break;
			case State.LoadPresentCards:
				{
					PresentPanel present = PresentPanelIns;
					// Waits for the card resources that LoadPresents asked for.
					if (present.IsCardResoceLoad())
					{
						present.panelReset(_presents);
						if (!present.active)
						{
							OutGameManager.Instance.Show(OutGameManager.PanelID.PresentMain, false, 0);
						}
						// After a receipt the list reloads first and then the result dialog shows.
						// A first open goes straight to PresentOpen.
						_state = (_received != null) ? State.PresentResult : State.PresentOpen;
					}
				}
				break;
			case State.PresentOpen:
				break;
			case State.WaitPresentReceipt:
				if (_reply != null)
				{
					ApiPresentReceipt api = (ApiPresentReceipt)TakeReply();
					if (api.Result == ApiPresentReceipt.RESULT_CODE.SUCCESS)
					{
						ApplyPresentReceipt(api._response.respace);
					}
					else
					{
						// On a failed receipt the list stays as it was.
						ShowError(api._response, State.PresentOpen);
					}
				}
				break;
			case State.PresentResult:
				// While CreateDialog returns false the state stays put, so the dialog is tried
				// again next frame.
				if (UIDialogManager.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, MessageManager.Instance.GetMessage(MSG_PRESENT_TITLE), ReceivedText(), OnPresentResultClose))
				{
					_state = State.WaitPresentResult;
				}
				break;
			case State.WaitPresentResult:
				break;
			case State.ClosePresent:
				// Show with true hides the panel; Idle waits until the hide has finished.
				if (PresentPanelIns.IsHide())
				{
					_state = State.Idle;
				}
				break;
			case State.WaitBeginnerList:
				if (_reply != null)
				{
					ApiBeginnerList api = (ApiBeginnerList)TakeReply();
					if (api.Result == ApiBeginnerList.RESULT_CODE.SUCCESS)
					{
						// The list is built before the window is shown.
						BeginnerIns.CreateMissionList(api._response.respace.mission_list);
						OutGameManager.Instance.Show(OutGameManager.PanelID.BeginnerMissionWindow, false, 0);
						_state = State.BeginnerOpen;
					}
					else
					{
						ShowError(api._response, State.Idle);
					}
				}
				break;
			case State.BeginnerOpen:
				break;
			case State.WaitBeginnerReply:
				if (_reply != null)
				{
					// Handles both the receipt reply and the manual achieve reply.
					ApplyBeginnerReply(TakeReply());
				}
				break;
			case State.BeginnerResult:
				{
					string name = GameInfo.LoginBonusUtility.GetRewardName(_beginnerReward.category_id, _beginnerReward.item_id, _beginnerReward.item_num);
					if (UIDialogManager.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, MessageManager.Instance.GetMessage((ushort)MessageType.CrewsMissionGet02), name, OnBeginnerResultClose))
					{
						_state = State.WaitBeginnerResult;
					}
				}
				break;
			case State.WaitBeginnerResult:
				break;
			case State.CloseBeginner:
				// Waits for both the window and the half-black background to be hidden.
				if (!BeginnerIns.active && UIDialogManager.Instance.IsHideHalfBlack())
				{
					_state = State.Idle;
				}
				break;
			case State.Notice:
				if (UIDialogManager.Instance.CreateWebDialogOk(string.Empty, GlobalData.notice_url, MessageManager.Instance.GetMessage(MSG_CLOSE), OnNoticeClose))
				{
					_state = State.NoticeOpen;
				}
				break;
			case State.NoticeOpen:
				break;
			case State.ErrorDialog:
				// The error text is built from the failed response's message_id and result_code.
				if (UIDialogManager.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, MessageManager.Instance.GetMessage(MSG_ERROR_TITLE), ApiCore.GetNetworkErrorMessage(_error.message_id, _error.result_code), OnErrorClose))
				{
					_state = State.WaitErrorDialog;
				}
				break;
			case State.WaitErrorDialog:
				break;
			case State.WaitOut:
				// The character's out animation must end before the panels hide and the next flow
				// starts.
				if (_panel.outFinished)
				{
					FavoriteCharacter.Instance.enableSkinShip = false;
					FavoriteCharacter.Instance.HideFavoriteCharacter();
					OutGameManager.Instance.Show(OutGameManager.PanelID.MainMenu, true, 0);
					OutGameManager.Instance.Show(OutGameManager.PanelID.CommonCharInfo, true, 0);
					// None also turns false the condition given to FlowNetwork.Request, which
					// reports whether this flow is still running.
					_state = State.None;
					// ToTitle and MainMenu go through JumpFlow. Every other target is entered with
					// CallFlow.
					if (_leaveTo == FlowIDs.FlowID.ToTitle || _leaveTo == FlowIDs.FlowID.MainMenu)
					{
						TBflowManager.Instance.JumpFlow();
					}
					else
					{
						CallFlow(_leaveTo);
					}
				}
				break;
			}

			// Runs in every state, so banner images keep arriving while a sub window is open.
			if (_bannerWait)
			{
				UpdateBanners();
			}
			if (_charaWait && FavoriteCharacter.Instance.IsShowCharacter())
			{
				_charaWait = false;
				_panel.ShowCharacter(true);
			}
		}

		public override void Free()
		{
			// Turns false the condition given to pending requests, and drops any reply not yet
			// taken.
			_state = State.None;
			_reply = null;
		}

		public override void ExecFinalize()
		{
		}

		/// <summary>
		/// Leaves the home screen for another one; only from the idle home screen.
		/// </summary>
		public void Leave(FlowIDs.FlowID flowID)
		{
			// A leave while a window, dialog or request is busy, or during a flow transition, is
			// ignored.
			if (_state != State.Idle || TBflowManager.Instance.transitionFlow)
			{
				return;
			}
			// Set at once, so TBUIButtonAssistant greys the buttons while the character goes out.
			TBflowManager.Instance.nextFlowID = flowID;
			_leaveTo = flowID;
			FavoriteCharacter.Instance.enableSkinShip = false;
			_panel.ShowCharacter(false);
			// WaitOut finishes the leave once the panel reports outFinished.
			_state = State.WaitOut;
		}

		//--------------------
		// Setup

		private void Setup()
		{
			OutGameManager manager = OutGameManager.Instance;
			_panel = manager.GetPanelInstance<MainMenuPanel>(OutGameManager.PanelID.MainMenu);

			// Every home button is routed to Leave or to one of the openers below, and each of
			// those checks for Idle.
			_panel.SetCallback(new StartButtonCallback(this), MainMenuPanel.Button.START);
			_panel.SetCallback(new CureButtonCallback(this), MainMenuPanel.Button.CURE);
			_panel.SetCallback(new GachaButtonCallback(this), MainMenuPanel.Button.GACHA);
			_panel.SetCallback(new ActionCallback(() => Leave(FlowIDs.FlowID.Option)), MainMenuPanel.Button.CONFIG);
			_panel.SetCallback(new ActionCallback(() => Leave(FlowIDs.FlowID.Story)), MainMenuPanel.Button.SOTRY);
			_panel.SetCallback(new ActionCallback(() => Leave(FlowIDs.FlowID.Shop)), MainMenuPanel.Button.SHOP);
			_panel.SetCallback(new ActionCallback(() => Leave(FlowIDs.FlowID.Formation)), MainMenuPanel.Button.FORMATION);
			_panel.SetCallback(new ActionCallback(OpenNotice), MainMenuPanel.Button.NOTICE);
			_panel.SetCallback(new ActionCallback(OpenPresents), MainMenuPanel.Button.PRESENT);
			_panel.SetCallback(new ActionCallback(OpenBeginner), MainMenuPanel.Button.BEGINNER);
			_panel.SetBannerClickCallback(OnBannerClick);

			manager.GetPanelInstance<ogComHeader>(OutGameManager.PanelID.CommonHeader).SetButtonClick(() => Leave(FlowIDs.FlowID.Shop));

			StatusWindow status = manager.GetPanelInstance<StatusWindow>(OutGameManager.PanelID.StatusWindow);
			status.SetTreeButtonCallback(new ActionCallback(() => Leave(FlowIDs.FlowID.RewardTree)));
			status.SetEquipButtonCallback(new ActionCallback(() => Leave(FlowIDs.FlowID.Equip)));

			PresentPanel present = PresentPanelIns;
			present.SetCallback(ClosePresents);
			present.SetAllReceiveCallback(ReceiveAllPresents);
			present.SetReceiveButtonCallback(ReceivePresent);

			BeginnerMissionWindow beginner = BeginnerIns;
			beginner.SetCallback(CloseBeginner);
			beginner.SetMissionButtonCallback(OnBeginnerMission);

			// In Show, false shows a panel and true hides it.
			manager.Show(OutGameManager.PanelID.MainMenu, false, 0);
			manager.Show(OutGameManager.PanelID.CommonHeader, false, 0);
			manager.Show(OutGameManager.PanelID.CommonCharInfo, false, 0);
			// A common button panel left active by another screen is hidden here.
			if (manager.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton).active)
			{
				manager.Show(OutGameManager.PanelID.CommonButton, true, 0);
			}
			ShowFavorite();

			// The reply lands in _reply, where WaitHomeInfo picks it up.
			Request(new ApiHomeInfo(), (ApiHomeInfo api) => _reply = api);
		}

		/// <summary>
		/// Shows the favourite character and its name; also run after the favourite changes.
		/// </summary>
		public void ShowFavorite()
		{
			// The name, the nickname and the character all follow the current favourite id.
			int favId = UserInfoManger.Instance.GetFavoriteCharId();
			ogComChrInfo info = OutGameManager.Instance.GetPanelInstance<ogComChrInfo>(OutGameManager.PanelID.CommonCharInfo);
			info.SetCharName(favId);
			info.SetCharNickName(UserInfoManger.Instance.GetCharData(favId).nickName);

			// ShowCharacter lowers the anchor by half the stand, so it starts from the top each time.
			_panel.GetCharaPosCharaTransform.localPosition = _panel.GetPosCharaTop;
			FavoriteCharacter.Instance.ShowCharacter(FavoriteCharacter.ShowScene.Main, favId, _panel.GetBGTransform, _panel.GetCharaPosCharaTransform, _panel.GetPosHiraganaTransfrom);
		}

		/// <summary>
		/// Shows the new favourite on the home screen when it is the screen showing.
		/// </summary>
		public void OnFavoriteChanged()
		{
			// Before Setup the panel is null, and during WaitOut the character is going out, so
			// the change is ignored then.
			if (_state == State.None || _state == State.WaitManager || _state == State.WaitOut)
			{
				return;
			}
			ShowFavorite();
			// During WaitHomeInfo and WaitCharacter, the WaitCharacter case shows the character
			// anyway. _charaWait is needed only after that.
			_charaWait = (_state != State.WaitHomeInfo && _state != State.WaitCharacter);
		}

		private void ApplyHomeInfo(ApiHomeInfo.Respace res)
		{
			UserInfoManger.Instance.SetPresentNum(res.present_num);
			UserInfoManger.Instance.SetBeginnerNum(res.beginner_num);
			// The beginner button stays while beginner_all_received is 0.
			_panel.ShowBeginnerButton(res.beginner_all_received == 0);
			if (res.shop_sale != null)
			{
				_panel.SetSale(res.shop_sale.start_date, res.shop_sale.end_date, res.shop_sale.balloon_text);
			}

			BannerManager banners = BannerManager.Instance;
			// False means the list was fetched under a minute ago and is kept with its images.
			if (banners.RequestInfo() && res.event_banner != null)
			{
				for (int i = 0; i < res.event_banner.Count; i++)
				{
					NwoEventBanner b = res.event_banner[i];
					banners.AddInfo(new BannerManager.Info(b.priority, b.transition, b.disp_time, b.banner_file, b.urn, b.start_date, b.end_date));
				}
				// Image downloads start only for a freshly fetched list.
				banners.RequestDownloadImage();
			}
			// Slots are made from the counts before any image arrives; UpdateBanners fills them in
			// later.
			_panel.CreateBanner(banners.numOfRotation);
			_panel.CreateSmallBanner(banners.numOfSmall);
			_bannerWait = true;
		}

		/// <summary>
		/// Hands each downloaded image to its slot: rotating banners (transit 1, 2) and small ones
		/// (3, 4) are numbered in the manager's order.
		/// </summary>
		private void UpdateBanners()
		{
			BannerManager banners = BannerManager.Instance;
			int rotation = 0;
			int small = 0;
			bool done = true;
			// Counters move on even for unfinished images, so slot numbers stay fixed. For
			// example, transits 1,3,2,4 map index 0 to rotation 0, 1 to small 0, 2 to rotation 1
			// and 3 to small 1.
			for (int i = 0; i < banners.numOfInfo; i++)
			{
				int transit = banners.GetInfo(i)._transit;
				bool isRotation = (transit == 1 || transit == 2);
				bool isSmall = (transit == 3 || transit == 4);
				// A banner of any other transit gets no slot, but polling still waits for it to
				// finish.
				if (!banners.IsRequestFinished(i))
				{
					done = false;
				}
				else if (isRotation)
				{
					_panel.SetBanner(rotation, i, banners.GetTexture(i));
				}
				else if (isSmall)
				{
					_panel.SetSmallBanner(small, i, banners.GetTexture(i));
				}
				if (isRotation) rotation++;
				if (isSmall) small++;
			}
			_bannerWait = !done;
		}

		/// <summary>
		/// A banner whose urn names a screen opens that screen; any other urn is a page shown in the
		/// web dialog.
		/// </summary>
		private void OnBannerClick(int transit, string urn)
		{
			FlowIDs.FlowID flowID;
			// The urn must parse as a screen name other than Invalid or Num.
			if (Enum.TryParse(urn, out flowID) && flowID != FlowIDs.FlowID.Invalid && flowID != FlowIDs.FlowID.Num)
			{
				Leave(flowID);
				// Mission select entered from a banner opens on its event page (SetEventFocus).
				if (_state == State.WaitOut && _leaveTo == FlowIDs.FlowID.MissionSelect)
				{
					OutGameManager.Instance.GetPanelInstance<MissionSelectPanel>(OutGameManager.PanelID.MissionSelect).ClickBanner();
				}
			}
			else if (_state == State.Idle && !string.IsNullOrEmpty(urn))
			{
				SoundManager.Instance.PlaySE(1);
				UIDialogManager.Instance.CreateWebDialogOk(string.Empty, urn, MessageManager.Instance.GetMessage(MSG_CLOSE), OnNoticeClose);
				_state = State.NoticeOpen;
			}
		}

		//--------------------
		// Network

		private void Request<T>(T api, Action<T> callback) where T : ApiCore
		{
			// _reply is cleared before sending, so a stale reply is never taken for this one.
			_reply = null;
			FlowNetwork.Request(api, () => _state != State.None, callback);
		}

		private ApiCore TakeReply()
		{
			ApiCore reply = _reply;
			_reply = null;
			return reply;
		}

		private void ShowError(ApiCore.ResponseCore response, State back)
		{
			_error = response;
			_errorBack = back;
			_state = State.ErrorDialog;
		}

		/// <summary>
		/// The reply's control code: 0 stays, 1 goes back to the title, 2 restarts the home screen,
		/// any other value goes back to the title.
		/// </summary>
		private void OnErrorClose()
		{
			// The first callback keeps the user here by restoring _errorBack. The second hides the
			// sub windows and sets Idle so that Leave's guard lets the jump through.
			FlowNetwork.ErrorClose(_error.control_code, () => _state = _errorBack, to => {
				HideSubWindows();
				_state = State.Idle;
				Leave(to);
			});
		}

		private void HideSubWindows()
		{
			// Only panels still active are hidden.
			if (PresentPanelIns.active)
			{
				OutGameManager.Instance.Show(OutGameManager.PanelID.PresentMain, true, 0);
			}
			if (BeginnerIns.active)
			{
				OutGameManager.Instance.Show(OutGameManager.PanelID.BeginnerMissionWindow, true, 0);
			}
		}

		//--------------------
		// Presents

		private PresentPanel PresentPanelIns
		{
			get { return OutGameManager.Instance.GetPanelInstance<PresentPanel>(OutGameManager.PanelID.PresentMain); }
		}

		private void OpenPresents()
		{
			if (_state != State.Idle || TBflowManager.Instance.transitionFlow)
			{
				return;
			}
			SoundManager.Instance.PlaySE(1);
			// A null here makes the card load go to PresentOpen rather than to the result.
			_received = null;
			_state = State.WaitPresentList;
			Request(new ApiPresentList(), (ApiPresentList api) => _reply = api);
		}

		private void LoadPresents(List<NwoPresentList> list)
		{
			// A null list counts as empty.
			_presents = list ?? new List<NwoPresentList>();
			PresentPanelIns.CardResoceLoad(_presents);
			_state = State.LoadPresentCards;
		}

		private void ReceivePresent(int index)
		{
			// Taps outside PresentOpen or outside the list are ignored.
			if (_state != State.PresentOpen || index < 0 || index >= _presents.Count)
			{
				return;
			}
			StartReceipt(_presents[index].id.ToString());
		}

		/// <summary>
		/// Every present of the list, as one comma-separated id list.
		/// </summary>
		private void ReceiveAllPresents()
		{
			if (_state != State.PresentOpen || _presents.Count == 0)
			{
				return;
			}
			// For example, presents with ids 5 and 9 are sent as "5,9".
			string[] ids = new string[_presents.Count];
			for (int i = 0; i < _presents.Count; i++)
			{
				ids[i] = _presents[i].id.ToString();
			}
			StartReceipt(string.Join(",", ids));
		}

		private void StartReceipt(string ids)
		{
			SoundManager.Instance.PlaySE(1);
			_state = State.WaitPresentReceipt;
			Request(new ApiPresentReceipt(ids), (ApiPresentReceipt api) => _reply = api);
		}

		private void ApplyPresentReceipt(ApiPresentReceipt.Respace res)
		{
			UserInfoManger user = UserInfoManger.Instance;
			user.SetItemList(res.item_list);
			if (res.cashpoint != null)
			{
				user.SetFreeDiamond(res.cashpoint.free_cash_point);
				user.SetPaymentDiamond(res.cashpoint.paid_cash_point);
			}
			if (res.card_list != null)
			{
				user.InitCardList(res.card_list);
			}
			List<NwoPresentList> list = res.present_list ?? new List<NwoPresentList>();
			// The badge count becomes the number of presents still left in the list.
			user.SetPresentNum((uint)list.Count);
			// Non-null even when empty, so LoadPresentCards still routes to the result dialog.
			_received = res.receipted_list ?? new List<NwoReceiptedData>();
			LoadPresents(list);
		}

		private string ReceivedText()
		{
			StringBuilder text = new StringBuilder();
			// One reward name per line.
			for (int i = 0; i < _received.Count; i++)
			{
				if (i > 0)
				{
					text.Append("\n");
				}
				text.Append(GameInfo.LoginBonusUtility.GetRewardName(_received[i].category_id, _received[i].item_id, _received[i].item_num));
			}
			return text.ToString();
		}

		private void OnPresentResultClose()
		{
			// Clearing it means the next reload of the list goes to PresentOpen.
			_received = null;
			_state = State.PresentOpen;
		}

		private void ClosePresents()
		{
			// Ignored while a receipt or its result dialog is in progress.
			if (_state != State.PresentOpen)
			{
				return;
			}
			SoundManager.Instance.PlaySE(2);
			OutGameManager.Instance.Show(OutGameManager.PanelID.PresentMain, true, 0);
			_state = State.ClosePresent;
		}

		//--------------------
		// Beginner missions

		private BeginnerMissionWindow BeginnerIns
		{
			get { return OutGameManager.Instance.GetPanelInstance<BeginnerMissionWindow>(OutGameManager.PanelID.BeginnerMissionWindow); }
		}

		private void OpenBeginner()
		{
			if (_state != State.Idle || TBflowManager.Instance.transitionFlow)
			{
				return;
			}
			SoundManager.Instance.PlaySE(1);
			_state = State.WaitBeginnerList;
			Request(new ApiBeginnerList(), (ApiBeginnerList api) => _reply = api);
		}

		/// <summary>
		/// An achieved mission is received; an unachieved one is achieved by hand, as nothing on
		/// the client counts its progress.
		/// </summary>
		private void OnBeginnerMission(int index)
		{
			BeginnerMissionWindow window = BeginnerIns;
			// Taps are accepted only while the window is open and idle, and only for an index
			// inside the list.
			if (_state != State.BeginnerOpen || index < 0 || index >= window._missionList.Count)
			{
				return;
			}
			NwoBeginnerData mission = window._missionList[index];
			// Missions in any other state, such as received, do nothing.
			if (mission.state == NwoBeginnerData.STATE_ACHIEVED)
			{
				SoundManager.Instance.PlaySE(1);
				_state = State.WaitBeginnerReply;
				Request(new ApiBeginnerReceipt(mission.id), (ApiBeginnerReceipt api) => _reply = api);
			}
			else if (mission.state == NwoBeginnerData.STATE_UNACHIEVED)
			{
				SoundManager.Instance.PlaySE(1);
				_state = State.WaitBeginnerReply;
				Request(new ApiBeginnerManualAchieve(mission.mission_id), (ApiBeginnerManualAchieve api) => _reply = api);
			}
		}

		private void ApplyBeginnerReply(ApiCore reply)
		{
			// The reply's type picks the branch; any reply that is not a receipt is treated as a
			// manual achieve.
			ApiBeginnerReceipt receipt = reply as ApiBeginnerReceipt;
			if (receipt != null)
			{
				if (receipt.Result != ApiBeginnerReceipt.RESULT_CODE.SUCCESS)
				{
					ShowError(receipt._response, State.BeginnerOpen);
					return;
				}
				ApiBeginnerReceipt.Respace res = receipt._response.respace;
				UserInfoManger.Instance.SetItemList(res.item_list);
				if (res.cashpoint != null)
				{
					UserInfoManger.Instance.SetFreeDiamond(res.cashpoint.free_cash_point);
					UserInfoManger.Instance.SetPaymentDiamond(res.cashpoint.paid_cash_point);
				}
				SetMissions(res.mission_list);
				_beginnerReward = res.reward_info;
				// The result dialog shows only when the reply carries a reward.
				_state = (_beginnerReward != null) ? State.BeginnerResult : State.BeginnerOpen;
				return;
			}
			ApiBeginnerManualAchieve achieve = (ApiBeginnerManualAchieve)reply;
			if (achieve.Result != ApiBeginnerManualAchieve.RESULT_CODE.SUCCESS)
			{
				ShowError(achieve._response, State.BeginnerOpen);
				return;
			}
			SetMissions(achieve._response.respace.mission_list);
			_state = State.BeginnerOpen;
		}

		/// <summary>
		/// Rebuilds the list and the badge (missions achieved and not received yet).
		/// </summary>
		private void SetMissions(List<NwoBeginnerData> missions)
		{
			// A null list leaves the window and the badge as they were.
			if (missions == null)
			{
				return;
			}
			BeginnerIns.CreateMissionList(missions);
			uint achieved = 0;
			bool allReceived = true;
			for (int i = 0; i < missions.Count; i++)
			{
				// For example, states achieved, received and unachieved give a badge of 1, and the
				// button stays because not all are received.
				if (missions[i].state == NwoBeginnerData.STATE_ACHIEVED) achieved++;
				if (missions[i].state != NwoBeginnerData.STATE_RECEIVED) allReceived = false;
			}
			UserInfoManger.Instance.SetBeginnerNum(achieved);
			_panel.ShowBeginnerButton(!allReceived);
		}

		private void OnBeginnerResultClose()
		{
			// Clearing the reward and returning to BeginnerOpen lets the window take taps again.
			_beginnerReward = null;
			_state = State.BeginnerOpen;
		}

		private void CloseBeginner()
		{
			if (_state != State.BeginnerOpen)
			{
				return;
			}
			SoundManager.Instance.PlaySE(2);
			OutGameManager.Instance.Show(OutGameManager.PanelID.BeginnerMissionWindow, true, 0);
			_state = State.CloseBeginner;
		}

		//--------------------
		// Notices

		private void OpenNotice()
		{
			// Only sets the state; the dialog opens on the next Update.
			if (_state != State.Idle || TBflowManager.Instance.transitionFlow)
			{
				return;
			}
			_state = State.Notice;
		}

		private void OnNoticeClose()
		{
			// The web dialog turned the touch reactions off when it opened.
			FavoriteCharacter.Instance.enableSkinShip = true;
			// Both the notice and the banner web page return here.
			_state = State.Idle;
		}
	}
}
