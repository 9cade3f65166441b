// The story flow (FlowID.Story, StoryMain, StoryBoy, StoryEvent): the story lists and the reading of a story.
using System;
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;
using UnityEngine;

namespace OutGame.Story
{
	/// <summary>
	/// The story lists (main, characters, event) and the reading of a story.
	/// </summary>
	public class StoryFlow : TBflow
	{
		/// <summary>
		/// The list the flow opens on; one shared instance serves the four flow ids.
		/// </summary>
		public enum StartMode
		{
			Normal,
			Main,
			Boys,
			Event,
		}

		/// <summary>
		/// The root panel's groups that carry a new mark.
		/// </summary>
		public enum PanelID
		{
			main,
			kizuna,
			sub,
			unlock,
			evt,
		}

		/// <summary>
		/// The scenario table's type of a story.
		/// </summary>
		public enum StoryKind
		{
			Main = 1,
			Mission = 2,
			Couple = 3,
			Boys = 4,
			Event = 5,
		}

		/// <summary>
		/// An episode's read state as the server sends it: 0 locked (not in the list), 1 new, 2 read.
		/// </summary>
		public enum NewBoy
		{
			enClose = 0,
			enOpen = 1,
			enRead = 2,
		}

		private enum State
		{
			None,
			WaitList,
			List,
			WaitRead,
			LoadScenario,
			PlayScenario,
			EndScenario,
			ErrorDialog,
		}

		/// <summary>
		/// The list on screen; its story buttons answer only while it is the current one.
		/// </summary>
		private enum ListPanel
		{
			None,
			Root,
			Main,
			Chara,
			Event,
		}

		private const ushort MSG_LOCKED = 3111;		// the story is not open yet
		private const ushort MSG_OK = 87;

		private State _state = State.None;
		private ListPanel _listPanel = ListPanel.None;
		/// <summary>
		/// Read state by episode id (the scenario table's uid).
		/// </summary>
		private Dictionary<int, int> _readData = new Dictionary<int, int>();

		private ApiCore.ResponseCore _error;
		private State _errorBack;

		private int _readRow;
		private ListPanel _readList;
		private int _startBg;
		private AssetBundleFileHandle _fadeHandle;
		private sys_fadePnl _fadePnl;
		private Scenario _scenario;

		public StartMode startMode { get; set; }

		public StoryFlow()
		{
		}

		public override bool Init()
		{
			_state = State.WaitList;
			_listPanel = ListPanel.None;
			_readData.Clear();
			_scenario = null;
			_fadePnl = null;
			_fadeHandle = null;

			OutGameManager manager = OutGameManager.Instance;
			manager.GetPanelInstance<story_rootPnl>(OutGameManager.PanelID.StoryRoot).SetMainClick(OnMainClick);
			manager.GetPanelInstance<story_rootPnl>(OutGameManager.PanelID.StoryRoot).SetCharClick(OnCharClick);
			manager.GetPanelInstance<story_rootPnl>(OutGameManager.PanelID.StoryRoot).SetEventClick(OnEventClick);
			MainPnl.SetStoryButtonCallback(OnStoryButton);
			CharaPnl.SetStoryButtonCallback(OnStoryButton);
			EventPnl.SetStoryButtonCallback(OnStoryButton);
			ShowCommon(true);

			Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.StoryOpen);
			FlowNetwork.Request(new ApiStoryList(), () => _state != State.None, OnStoryList);
			return true;
		}

		public override void Update(float deltaTime)
		{
			switch (_state)
			{
			case State.LoadScenario:
				{
					int errorno;
					if (!_fadeHandle.isLoaded() || !AssetBundleFileManager.Instance.IsLoaded2(_startBg, out errorno))
					{
						break;
					}
					PlayScenario();
					break;
				}
			case State.PlayScenario:
				{
					if (!ScenarioPnl.ready)
					{
						break;
					}
					if (!_scenario.Update(deltaTime))
					{
						EndScenario();
					}
					break;
				}
			case State.EndScenario:
				{
					// The scenario panel hides part by part; the list comes back once it is gone.
					if (ScenarioPnl.active)
					{
						break;
					}
					ShowCommon(true);
					// The main and event lists scroll to the story read; the character list keeps
					// its character (it reads the scenario id as a row, as the reward tree sets it).
					OpenList(_readList, _readList != ListPanel.Chara);
					_state = State.List;
					break;
				}
			case State.ErrorDialog:
				{
					UIDialogManager.NetworkDialogConfig config = new UIDialogManager.NetworkDialogConfig.Builder(UIDialogManager.DialogType.Button_Ok)
						.messageId(_error.message_id)
						.resultCode(_error.result_code)
						.btnMessageId(MSG_OK)
						.callback(OnErrorClose)
						.build();
					if (UIDialogManager.Instance.CreateNetworkDialog(config))
					{
						_state = State.None;
					}
					break;
				}
			}
		}

		public override void Free()
		{
			_state = State.None;
			HideList();
			_listPanel = ListPanel.None;
		}

		public override void ExecFinalize()
		{
		}

		/// <summary>
		/// The read state of the scenario table's row.
		/// </summary>
		public int getReadData(int row)
		{
			int state;
			if (_readData.TryGetValue(TBDBManager.Instance._scnarioAccessor.get_uid(row), out state))
			{
				return state;
			}
			return (int)NewBoy.enClose;
		}

		/// <summary>
		/// True when the group holds a new episode.
		/// </summary>
		public bool getUnread(PanelID panelID)
		{
			StoryKind kind;
			switch (panelID)
			{
			case PanelID.main:   kind = StoryKind.Main; break;
			case PanelID.kizuna: kind = StoryKind.Boys; break;
			case PanelID.sub:    kind = StoryKind.Mission; break;
			case PanelID.unlock: kind = StoryKind.Couple; break;
			default:             kind = StoryKind.Event; break;
			}
			uint size = TBDBManager.Instance._scnarioAccessor.GetSize();
			for (int i = 0; i < size; i++)
			{
				if (TBDBManager.Instance._scnarioAccessor.get_type(i) == (int)kind && getReadData(i) == (int)NewBoy.enOpen)
				{
					return true;
				}
			}
			return false;
		}

		public bool isMainPanel()
		{
			return _state == State.List && _listPanel == ListPanel.Main;
		}

		public bool isCharaPanel()
		{
			return _state == State.List && _listPanel == ListPanel.Chara;
		}

		public bool isEventPanel()
		{
			return _state == State.List && _listPanel == ListPanel.Event;
		}

		/// <summary>
		/// The character panel was closed with no character chosen.
		/// </summary>
		public void Cancel()
		{
			_listPanel = ListPanel.None;
			Back();
		}

		//--------------------
		// Lists

		private static story_mainPnl MainPnl
		{
			get { return OutGameManager.Instance.GetPanelInstance<story_mainPnl>(OutGameManager.PanelID.StoryMain); }
		}

		private static story_charaPnl CharaPnl
		{
			get { return OutGameManager.Instance.GetPanelInstance<story_charaPnl>(OutGameManager.PanelID.StoryChar); }
		}

		private static story_eventPnl EventPnl
		{
			get { return OutGameManager.Instance.GetPanelInstance<story_eventPnl>(OutGameManager.PanelID.StoryEvent); }
		}

		private static story_scenarioPnl ScenarioPnl
		{
			get { return OutGameManager.Instance.GetPanelInstance<story_scenarioPnl>(OutGameManager.PanelID.StoryScenario); }
		}

		private void SetStoryList(List<NwoStoryData> list)
		{
			_readData.Clear();
			uint unread = 0;
			if (list != null)
			{
				foreach (NwoStoryData data in list)
				{
					_readData[data.episode_id] = data.state;
					if (data.state == (int)NewBoy.enOpen)
					{
						unread++;
					}
				}
			}
			UserInfoManger.Instance.SetUnreadStoryNum(unread);
		}

		private void OpenStart()
		{
			switch (startMode)
			{
			case StartMode.Main:  OpenList(ListPanel.Main, true); break;
			case StartMode.Boys:  OpenList(ListPanel.Chara, true); break;
			case StartMode.Event: OpenList(ListPanel.Event, true); break;
			default:              OpenList(ListPanel.Root, false); break;
			}
		}

		private void OpenList(ListPanel list, bool scrollTarget)
		{
			OutGameManager manager = OutGameManager.Instance;
			switch (list)
			{
			case ListPanel.Root:
				story_rootPnl root = manager.GetPanelInstance<story_rootPnl>(OutGameManager.PanelID.StoryRoot);
				root.panelOpen(this);
				root.Show(false, 0);
				root.panelStart();
				break;
			case ListPanel.Main:
				MainPnl.panelOpen(this, scrollTarget);
				MainPnl.Show(false, 0);
				break;
			case ListPanel.Chara:
				// Set first: the character popup may open at once and its buttons ask for it.
				_listPanel = list;
				CharaPnl.panelOpen(this, scrollTarget);
				CharaPnl.Show(false, 0);
				CharaPnl.panelStart();
				break;
			case ListPanel.Event:
				EventPnl.panelOpen(this, scrollTarget);
				EventPnl.Show(false, 0);
				break;
			}
			_listPanel = list;
		}

		private void HideList()
		{
			OutGameManager manager = OutGameManager.Instance;
			OutGameManager.PanelID[] ids = {
				OutGameManager.PanelID.StoryRoot, OutGameManager.PanelID.StoryMain, OutGameManager.PanelID.StoryChar,
				OutGameManager.PanelID.StoryEvent, OutGameManager.PanelID.StoryPopup,
			};
			foreach (OutGameManager.PanelID id in ids)
			{
				if (!manager.IsHide(id))
				{
					if (id == OutGameManager.PanelID.StoryPopup)
					{
						UIDialogManager.Instance.HalfBlackPlayOutAnime();
					}
					manager.Show(id, true, 0);
				}
			}
		}

		private void OnMainClick()
		{
			OpenFromRoot(ListPanel.Main);
		}

		private void OnCharClick()
		{
			OpenFromRoot(ListPanel.Chara);
		}

		private void OnEventClick()
		{
			OpenFromRoot(ListPanel.Event);
		}

		private void OpenFromRoot(ListPanel list)
		{
			if (_state != State.List || _listPanel != ListPanel.Root)
			{
				return;
			}
			SoundManager.Instance.PlaySE(1);
			HideList();
			OpenList(list, false);
		}

		/// <summary>
		/// Back: a list opened from the root goes back to it, anything else leaves for home.
		/// </summary>
		private void Back()
		{
			if (_state != State.List)
			{
				return;
			}
			if (startMode == StartMode.Normal && _listPanel != ListPanel.Root)
			{
				SoundManager.Instance.PlaySE(2);
				HideList();
				OpenList(ListPanel.Root, false);
				return;
			}
			Leave(FlowIDs.FlowID.MainMenu);
		}

		private void Home()
		{
			if (_state == State.List)
			{
				Leave(FlowIDs.FlowID.MainMenu);
			}
		}

		private void Leave(FlowIDs.FlowID to)
		{
			_state = State.None;
			HideList();
			_listPanel = ListPanel.None;
			ShowCommon(false);
			TBflowManager.Instance.nextFlowID = to;
			TBflowManager.Instance.JumpFlow();
		}

		private void ShowCommon(bool show)
		{
			OutGameManager manager = OutGameManager.Instance;
			if (show)
			{
				manager.Show(OutGameManager.PanelID.CommonHeader, false, 0);
				manager.Show(OutGameManager.PanelID.CommonButton, false, 3);
				ogComBtn buttons = manager.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
				buttons.SetButtonBack(Back);
				buttons.SetButtonHome(Home);
			}
			else
			{
				manager.Show(OutGameManager.PanelID.CommonButton, true, 3);
			}
		}

		//--------------------
		// Reading

		/// <summary>
		/// A story button: a locked row shows its dialog, an open one is read.
		/// </summary>
		private void OnStoryButton(int row, bool locked, StartMode mode)
		{
			if (_state != State.List)
			{
				return;
			}
			MessageManager messages = MessageManager.Instance;
			if (locked)
			{
				UIDialogManager.Instance.CreateDialogOk(messages.GetMessage(TBDBManager.Instance._scnarioAccessor.get_title(row)), messages.GetMessage(MSG_LOCKED), messages.GetMessage(MSG_OK));
				return;
			}
			_readRow = row;
			_readList = _listPanel;
			int episode = TBDBManager.Instance._scnarioAccessor.get_uid(row);
			Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.StoryReadStart, "Story", episode);
			_state = State.WaitRead;
			FlowNetwork.Request(new ApiStoryRead(episode, getReadData(row)), () => _state != State.None, OnStoryRead);
		}

		private void OnStoryList(ApiStoryList api)
		{
			if (api.Result != ApiStoryList.RESULT_CODE.SUCCESS)
			{
				// With no list there is nothing to stay on: a stay goes back home.
				ShowError(api._response, State.None);
				return;
			}
			SetStoryList(api._response.respace.story_list);
			_state = State.List;
			OpenStart();
		}

		private void OnStoryRead(ApiStoryRead api)
		{
			if (api.Result != ApiStoryRead.RESULT_CODE.SUCCESS)
			{
				ShowError(api._response, State.List);
				return;
			}
			ApplyRead(api._response);
			StartScenario();
		}

		private void ApplyRead(ApiStoryRead.Response response)
		{
			SetStoryList(response.respace.story_list);
			UserInfoManger.USER_DATA user = UserInfoManger.Instance.GetUserData();
			user.freeDiamond = response.respace.cashpoint.free_cash_point;
			user.paymentDiamond = response.respace.cashpoint.paid_cash_point;
			// The first-read reward is stones, already counted in the cash point above.
			if (response.update != null && response.update.reward_list != null)
			{
				foreach (NwoRewardItemData reward in response.update.reward_list)
				{
					Debug.Log("StoryFlow: first-read reward " + reward.category_id + "/" + reward.item_id + " x" + reward.item_num);
				}
			}
			// The list scrolls back to this story.
			UserInfoManger.Instance.SetScenarioId(TBDBManager.Instance._scnarioAccessor.get_uid(_readRow));
		}

		/// <summary>
		/// Hides the lists and loads the start background and the fade panel.
		/// </summary>
		private void StartScenario()
		{
			HideList();
			ShowCommon(false);
			OutGameManager.Instance.Show(OutGameManager.PanelID.CommonHeader, true, 0);
			_startBg = TBDBManager.Instance._scnarioAccessor.get_startBG(_readRow);
			AssetBundleFileManager.Instance.Load(_startBg);
			_fadeHandle = AssetBundleFileManager.Instance.Load(AssetBundleFileConfig._fadePnl, true);
			_state = State.LoadScenario;
		}

		private void PlayScenario()
		{
			_fadePnl = new sys_fadePnl();
			_fadePnl.Create(_fadeHandle.GetAsset<GameObject>());

			OutGameManager manager = OutGameManager.Instance;
			story_scenarioPnl panel = ScenarioPnl;
			panel.ChangeBG(AssetBundleFileManager.Instance.Get<GameObject>(_startBg, false).GetComponent<UIAtlas>());

			_scenario = new Scenario();
			Scenario.Config config = new Scenario.Config.Builder(_readRow)
				.sysFadePnl(_fadePnl)
				.storyScenarioPnl(panel)
				.scenarioStartPnl(manager.GetPanelInstance<scenario_startPnl>(OutGameManager.PanelID.ScenarioStart))
				.scenarioEndPnl(manager.GetPanelInstance<scenario_endPnl>(OutGameManager.PanelID.ScenarioEnd))
				.build();
			_scenario.Initialize(config);
			panel.Show(false, 0);
			Debug.Log("StoryFlow: playing scenario " + _readRow);
			_state = State.PlayScenario;
		}

		private void EndScenario()
		{
			int episode = TBDBManager.Instance._scnarioAccessor.get_uid(_readRow);
			bool skipped = ScenarioPnl.skipMessage;
			Kpi.KpiManager.sendKPI(skipped ? Kpi.KpiManager.EVENT.StoryReadCancel : Kpi.KpiManager.EVENT.StoryReadEnd, "Story", episode);
			Debug.Log("StoryFlow: scenario " + _readRow + (skipped ? " skipped" : " played to the end"));

			_scenario.Final();
			_scenario = null;
			AssetBundleFileManager.Instance.Unload(_startBg);
			OutGameManager manager = OutGameManager.Instance;
			// ScenarioTask leaves the end card up.
			if (!manager.IsHide(OutGameManager.PanelID.ScenarioEnd))
			{
				manager.Show(OutGameManager.PanelID.ScenarioEnd, true, 0);
			}
			_fadePnl.Destroy();
			_fadePnl = null;
			AssetBundleFileManager.Instance.Unload(_fadeHandle);
			_fadeHandle = null;
			ScenarioPnl.Show(true, 0);
			_state = State.EndScenario;
		}

		//--------------------
		// Network

		private void ShowError(ApiCore.ResponseCore response, State back)
		{
			_error = response;
			_errorBack = back;
			_state = State.ErrorDialog;
		}

		/// <summary>
		/// The reply's control code: 0 stays, 2 goes home, any other value goes back to the title.
		/// </summary>
		private void OnErrorClose()
		{
			SoundManager.Instance.PlaySE(2);
			FlowNetwork.ErrorClose(_error.control_code, () => {
				_state = _errorBack;
				if (_errorBack == State.None)
				{
					Leave(FlowIDs.FlowID.MainMenu);
				}
			}, Leave);
		}
	}
}
