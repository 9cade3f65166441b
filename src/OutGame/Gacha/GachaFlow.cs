// OutGame.Gacha.GachaFlow: the gacha screen's flow.
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;

namespace OutGame.Gacha
{
	/// <summary>
	/// Flow of the gacha screen (FlowID.Gacha): the gacha list, the draw confirm, the draw request
	/// and the draw, result, lucky and rare panels that follow it.
	/// </summary>
	public class GachaFlow : TBflow
	{
		/// <summary>
		/// Click handler of one draw button: hands the button's data to the handler given.
		/// </summary>
		public class GachaButtonCallback
		{
			public delegate void OnExcute(NwoGachaButtonData button_data);

			private NwoGachaButtonData _button_data;
			private OnExcute _on_excute;

			public GachaButtonCallback(NwoGachaButtonData button_data, OnExcute on_excute)
			{
				_button_data = button_data;
				_on_excute = on_excute;
			}

			public void Excute()
			{
				if (_on_excute != null)
				{
					_on_excute(_button_data);
				}
			}
		}

		/// <summary>Draw button of the tutorial's gacha guide.</summary>
		public class TutorialGachaButtonCallback : ISimpleCallback
		{
			private GachaFlow _flow;

			public TutorialGachaButtonCallback(GachaFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.TutorialGachaPlay();
			}
		}

		/// <summary>Home button of the tutorial's gacha guide.</summary>
		public class TutorialHomeButtonCallback : ISimpleCallback
		{
			private GachaFlow _flow;

			public TutorialHomeButtonCallback(GachaFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.ReturnHome();
			}
		}

		/// <summary>A panel button that runs one of this flow's methods.</summary>
		private class ButtonCallback : ISimpleCallback
		{
			private System.Action _action;

			public ButtonCallback(System.Action action)
			{
				_action = action;
			}

			public void Excute()
			{
				_action();
			}
		}

		private enum STATE
		{
			LOAD,		// the gacha list is on its way
			MENU,		// the gacha menu
			BUSY,		// a dialog or the draw request is running
			DRAW,		// the draw, result, lucky and rare panels
			END,
		}

		public GachaResultPanel _gachaResultPanel;
		public GachaDrawLotteriesPanel _gachaDrawLotteriesPanel;
		public GachaLuckyPanel _gachaLuckyPanel;
		public GachaOpenRare3Panel _gachaOpenRare3Panel;
		public GachaOpenRare4Panel _gachaOpenRare4Panel;

		/// <summary>The cards of the last draw.</summary>
		public List<NwoGachaResultData> gachaResult;

		/// <summary>Card back per drawn card: 0 green, 1 gold, 2 rainbow.</summary>
		public int[] cardUraId;

		/// <summary>Glow per drawn card: 0 none, 1 white, 2 and up yellow.</summary>
		public int[] cardGlowColors;

		/// <summary>Whether the lucky panel plays before the cards open.</summary>
		public bool isJizou;

		private List<NwoGachaData> _gacha_datas = new List<NwoGachaData>();

		private STATE _state;
		private GachaPanel _gachaPanel;
		private GachaDrawLotteriesDaiza _daiza;
		private NwoGachaData _gachaData;			// the gacha of the running draw
		private NwoGachaButtonData _buttonData;		// its button
		private bool _isOne;
		private bool _isTutorial;					// the running draw is the tutorial's
		private bool _isAskMore;					// the "again?" dialog is open
		private bool _isOneMore;					// the running request is a draw again

		/// <summary>
		/// A dialog waiting to open; retried each frame while another dialog is still closing.
		/// </summary>
		private System.Func<bool> _dialogReq;

		public GachaFlow()
		{
		}

		public override bool Init()
		{
			OutGameManager ogm = TBsingleton<OutGameManager>.Instance;
			_gachaPanel = ogm.GetPanelInstance<GachaPanel>(OutGameManager.PanelID.GachaMain);
			_gachaDrawLotteriesPanel = null;
			_daiza = null;
			_gachaResultPanel = ogm.GetPanelInstance<GachaResultPanel>(OutGameManager.PanelID.GachaResult);
			_gachaLuckyPanel = ogm.GetPanelInstance<GachaLuckyPanel>(OutGameManager.PanelID.GachaLucky);
			_gachaOpenRare3Panel = ogm.GetPanelInstance<GachaOpenRare3Panel>(OutGameManager.PanelID.GachaOpenRare3Panel);
			_gachaOpenRare4Panel = ogm.GetPanelInstance<GachaOpenRare4Panel>(OutGameManager.PanelID.GachaOpenRare4Panel);
			gachaResult = null;
			cardUraId = null;
			cardGlowColors = null;
			isJizou = false;
			_gacha_datas.Clear();
			_gachaData = null;
			_buttonData = null;
			_isOne = false;
			_isTutorial = false;
			_isAskMore = false;
			_isOneMore = false;
			_dialogReq = null;
			_state = STATE.LOAD;

			if (ogm.IsHide(OutGameManager.PanelID.CommonHeader))
			{
				ogm.Show(OutGameManager.PanelID.CommonHeader);
			}
			ogm.Show(OutGameManager.PanelID.CommonButton);
			_gachaPanel.SetCallback(new ButtonCallback(ReturnHome), GachaPanel.Button.HOME);
			_gachaPanel.SetCallback(new ButtonCallback(ReturnHome), GachaPanel.Button.BACK);
			_gachaPanel.SetCallback(new ButtonCallback(ShowRates), GachaPanel.Button.CHECK_GACHA);
			_gachaPanel.SetOnGachaExcute(OnGachaExcute);

			TBsingleton<ConnectingAnime>.Instance.Play(true);
			TBsingleton<TaskWorker>.Instance.AddTask(new ApiGachaList().Connecting<ApiGachaList>(OnGachaList), false);
			return true;
		}

		public override void Update(float deltaTime)
		{
			if (_dialogReq != null && _dialogReq())
			{
				_dialogReq = null;
			}

			if (_state != STATE.DRAW)
			{
				return;
			}
			if (_gachaResultPanel._state == GachaResultPanel.State.ACTING_ASK_MORE && !_isAskMore)
			{
				_isAskMore = true;
				_dialogReq = () => ConfirmDialog(AskMoreYes, AskMoreNo);
			}
			if (_gachaDrawLotteriesPanel._state == GachaDrawLotteriesPanel.State.ONEMORE)
			{
				// The result panel has faded the screen out: draw the same button again.
				_gachaDrawLotteriesPanel._state = GachaDrawLotteriesPanel.State.PANEL_END;
				_state = STATE.BUSY;
				_isOneMore = true;
				Execute();
			}
			else if (_gachaDrawLotteriesPanel._state == GachaDrawLotteriesPanel.State.RETURN)
			{
				_gachaDrawLotteriesPanel._state = GachaDrawLotteriesPanel.State.PANEL_END;
				ReturnMenu();
			}
		}

		public override void Free()
		{
			_gachaPanel.PanelExit();
			if (_gachaDrawLotteriesPanel != null)
			{
				_gachaDrawLotteriesPanel.PanelExit();
				_daiza._gameObject.SetActive(false);
			}
			_gachaResultPanel.PanelExit();
			_gachaLuckyPanel.PanelExit();
			_gachaOpenRare3Panel.PanelExit();
			_gachaOpenRare4Panel.PanelExit();
		}

		public override void ExecFinalize()
		{
		}

		/// <summary>The gacha list; always the same list object.</summary>
		public List<NwoGachaData> GetGachaDatas()
		{
			return _gacha_datas;
		}

		/// <summary>
		/// Whether the result screen may offer the same ten-draw again: draws left on the button,
		/// room for the cards in the holder and enough stones (or tickets, cost type 4) for its cost.
		/// </summary>
		public bool CanTryMore()
		{
			if (_buttonData == null || _buttonData.obtain_card_num <= 1 || _buttonData.executable_count <= 0)
			{
				return false;
			}
			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			if (user.GetCardNum() + _buttonData.obtain_card_num > user.GetCardHolderNum())
			{
				return false;
			}
			if (_buttonData.cost_type == 4)
			{
				return user.GetItemNum(Ticket(_buttonData)) >= _buttonData.cost;
			}
			return user.GetDiamond() >= _buttonData.cost;
		}

		/// <summary>
		/// A draw button of the gacha menu: confirm, then draw.
		/// </summary>
		public void OnGachaExcute(NwoGachaButtonData button_data)
		{
			if (_state != STATE.MENU)
			{
				return;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
			_gachaData = _gacha_datas[_gachaPanel.GetNowPage()];
			_buttonData = button_data;
			_isTutorial = false;
			_state = STATE.BUSY;
			_dialogReq = () => ConfirmDialog(ConfirmYes, ConfirmNo);
		}

		/// <summary>
		/// Back and glow of the card backs of a draw, from the rarity of each card: rarity 3 gold,
		/// 4 rainbow, others green; rarity 2 a white glow, 3 and up yellow, 1 none. The lucky panel
		/// plays when a rarity 4 card is among them.
		/// </summary>
		public void SetCardLooks(List<NwoGachaResultData> result)
		{
			gachaResult = result;
			cardUraId = new int[result.Count];
			cardGlowColors = new int[result.Count];
			isJizou = false;
			for (int i = 0; i < result.Count; ++i)
			{
				int rarity = result[i].rarity;
				cardUraId[i] = rarity >= 4 ? 2 : (rarity == 3 ? 1 : 0);
				cardGlowColors[i] = rarity >= 3 ? 2 : (rarity == 2 ? 1 : 0);
				if (rarity >= 4)
				{
					isJizou = true;
				}
			}
		}

		private static int Ticket(NwoGachaButtonData button_data)
		{
			if (button_data.ticket_list != null && button_data.ticket_list.Length > 0)
			{
				return button_data.ticket_list[0];
			}
			return 0;
		}

		#region メニュー
		private void OnGachaList(ApiGachaList res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			if (_state == STATE.END)
			{
				return;
			}
			if (res.Result != ApiGachaList.RESULT_CODE.SUCCESS)
			{
				ErrorDialog(res._response, ReturnHome);
				return;
			}
			_gacha_datas.AddRange(res._response.respace.gacha_list);
			OpenMenu();
		}

		private void OpenMenu()
		{
			_state = STATE.MENU;
			if (_gacha_datas.Count > 0)
			{
				_gachaPanel.OpenPanel(this);
			}
			if (TutorialManager.IsTutorial(TutorialManager.Flow.Gacha))
			{
				TutorialManager.Instance.ShowDialg(this);
			}
		}

		/// <summary>The rates of the gacha on the page shown, as a web dialog.</summary>
		private void ShowRates()
		{
			if (_state != STATE.MENU || _gacha_datas.Count == 0)
			{
				return;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
			NwoGachaData gacha = _gacha_datas[_gachaPanel.GetNowPage()];
			_state = STATE.BUSY;
			_dialogReq = () => TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateWebDialogOk(
				OutGameMessage.getMsgData(gacha.title),
				gacha.provide_url,
				OutGameMessage.getMsgData(87),
				() => _state = STATE.MENU);
		}

		private void ReturnHome()
		{
			if (_state == STATE.END)
			{
				return;
			}
			_state = STATE.END;
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
			if (TBflowManager.Instance.GetFlowStackSize() > 1)
			{
				ReturnFlow();
			}
			else
			{
				TBflowManager.Instance.nextFlowID = FlowIDs.FlowID.MainMenu;
				TBflowManager.Instance.JumpFlow();
			}
		}

		private void TutorialGachaPlay()
		{
			if (_state != STATE.MENU || _gacha_datas.Count == 0)
			{
				return;
			}
			_gachaData = _gacha_datas[0];
			_buttonData = _gachaData.gacha_button.Find(b => b.obtain_card_num == 1) ?? _gachaData.gacha_button[0];
			_isTutorial = true;
			_state = STATE.BUSY;
			Execute();
		}
		#endregion

		#region 実行
		private bool ConfirmDialog(EventDelegate.Callback yes, EventDelegate.Callback no)
		{
			string cost = OutGameMessage.getMsgData(2304) + " " + OutGameMessage.getMsgData(336, _buttonData.cost);
			return TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogYesNo(
				OutGameMessage.getMsgData(_gachaData.title),
				cost,
				MessageManager.Instance.GetMessage(1),
				MessageManager.Instance.GetMessage(2),
				yes,
				no);
		}

		private void ConfirmYes()
		{
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.setAnimEndCallback(Execute);
		}

		private void ConfirmNo()
		{
			_state = STATE.MENU;
		}

		private void AskMoreYes()
		{
			_gachaResultPanel._state = GachaResultPanel.State.ACTING_ONEMORE_START_FADEOUT;
			_isAskMore = false;
		}

		private void AskMoreNo()
		{
			_gachaResultPanel._state = GachaResultPanel.State.ACTING_RETURN_MENU;
			_isAskMore = false;
		}

		private void Execute()
		{
			int ticket = _buttonData.cost_type == 4 ? Ticket(_buttonData) : 0;
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			ApiGachaExecute api = new ApiGachaExecute(_gachaData.gacha_id, _buttonData.button_id, ticket);
			TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiGachaExecute>(OnGachaExecute), false);
		}

		private void OnGachaExecute(ApiGachaExecute res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			bool again = _isOneMore;
			_isOneMore = false;
			if (res.Result != ApiGachaExecute.RESULT_CODE.SUCCESS)
			{
				if (again)
				{
					ErrorDialog(res._response, ReturnMenu);
				}
				else
				{
					ErrorDialog(res._response, () => _state = STATE.MENU);
				}
				return;
			}

			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			ApiGachaExecute.Respace respace = res._response.respace;
			long diamond = user.GetDiamond();
			user.SetItemList(respace.item_list);
			user.InitCardInfo(respace.card_info);
			user.SetFreeDiamond(respace.cashpoint.free_cash_point);
			user.SetPaymentDiamond(respace.cashpoint.paid_cash_point);
			_gacha_datas.Clear();
			_gacha_datas.AddRange(respace.gacha_list);
			NwoGachaData gacha = _gacha_datas.Find(g => g.gacha_id == _gachaData.gacha_id);
			if (gacha != null)
			{
				_gachaData = gacha;
				_buttonData = gacha.gacha_button.Find(b => b.button_id == _buttonData.button_id) ?? _buttonData;
			}
			SetCardLooks(res._response.update.result_list);

			Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.GachaStart, "Gacha", _gachaData.gacha_id);
			if (diamond > user.GetDiamond())
			{
				Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.StoneUse, "Stone", (int)(diamond - user.GetDiamond()));
			}
			if (_isTutorial)
			{
				TutorialManager.Instance.ClearTutorial(TutorialManager.No.GachaPlay);
			}

			_gachaPanel.PanelExit();
			TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.CommonButton, true);
			_isOne = _buttonData.obtain_card_num == 1;
			if (!again)
			{
				// The gold stage is for the premium gacha (gacha_type 2).
				bool gold = _gachaData.gacha_type == 2;
				OutGameManager ogm = TBsingleton<OutGameManager>.Instance;
				_gachaDrawLotteriesPanel = ogm.GetPanelInstance<GachaDrawLotteriesPanel>(gold ? OutGameManager.PanelID.GachaDrawLotteriesGold : OutGameManager.PanelID.GachaDrawLotteries);
				_daiza = ogm.GetPanelInstance<GachaDrawLotteriesDaiza>(gold ? OutGameManager.PanelID.GachaDrawLotteriesDaizaGold : OutGameManager.PanelID.GachaDrawLotteriesDaiza);
			}
			_gachaDrawLotteriesPanel.AtachDaiza(_daiza, _isOne);
			_gachaResultPanel.setFlowInstance(this, _isOne);
			_gachaDrawLotteriesPanel.setFlowInstance(this, _isOne);
			if (again)
			{
				FadeManager.Instance.Request(FadeManager.Type.Out);
			}
			_state = STATE.DRAW;
		}

		/// <summary>
		/// The draw is over: close its panels, then back to the gacha menu, or to Equip.
		/// </summary>
		private void ReturnMenu()
		{
			_gachaDrawLotteriesPanel.PanelExit();
			_gachaResultPanel.PanelExit();
			_daiza._gameObject.SetActive(false);
			if (_gachaDrawLotteriesPanel._isGoEquip)
			{
				_state = STATE.END;
				TBflowManager.Instance.nextFlowID = FlowIDs.FlowID.Equip;
				TBflowManager.Instance.JumpFlow();
				return;
			}
			TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.CommonButton);
			_gachaPanel.SetCallback(new ButtonCallback(ReturnHome), GachaPanel.Button.HOME);
			_gachaPanel.SetCallback(new ButtonCallback(ReturnHome), GachaPanel.Button.BACK);
			OpenMenu();
			FadeManager.Instance.Request(FadeManager.Type.Out);
		}

		/// <summary>
		/// The error dialog of a failed call; its control code says where to go after it (0 runs
		/// stay).
		/// </summary>
		private void ErrorDialog(ApiCore.ResponseCore response, System.Action stay)
		{
			_state = STATE.BUSY;
			ushort messageId = response.message_id;
			string resultCode = response.result_code;
			long controlCode = response.control_code;
			_dialogReq = () => TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialog(
				UIDialogManager.DialogType.Button_Ok,
				MessageManager.Instance.GetMessage(4715),
				ApiCore.GetNetworkErrorMessage(messageId, resultCode),
				() => ErrorDialogClose(controlCode, stay));
		}

		private void ErrorDialogClose(long controlCode, System.Action stay)
		{
			FlowNetwork.ErrorClose(controlCode, stay, ReturnHome, () => _state = STATE.END);
		}
		#endregion
	}
}
