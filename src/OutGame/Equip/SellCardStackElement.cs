// OutGame.Equip.Main.SellCardStackElement: the element of the card sell window.
namespace OutGame.Equip
{
	using Caltenex.WebNetwork;

	namespace Main
	{
		/// <summary>
		/// カード売却 スタック要素 (the caller has set the cards with SellCardWinIns.InitData). Yes
		/// sells them with ApiCardExchange; on success the owned list drops them and the window
		/// closes. After an error, control_code 0 closes back to the list; others leave the flow.
		/// </summary>
		public class SellCardStackElement : WindowStackElement
		{
			private enum Step
			{
				DecideTap,
				NetworkWait,
				WaitHideNetwork,
			}

			private Step _step;

			private long[] _card_data_ids;

			private NetWorkCardSellTask _task = null;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public SellCardStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			protected override UI.PanelBase Win
			{
				get { return SellCardWinIns; }
			}

			protected override void SetCallbacks(bool set)
			{
				SellCardWinIns.SetDecideBtnCallback(set ? OnDecideTap : null);
				SellCardWinIns.SetCancelBtnCallback(set ? OnCloseTap : null);
			}

			protected override void UpdateStep()
			{
				switch (_step)
				{
					case Step.DecideTap:
						{
							// The ids are longs, so they are joined as text rather than through
							// SetRequest(int[]).
							ApiCardExchange api = new ApiCardExchange(string.Join(",", _card_data_ids));
							_task = new NetWorkCardSellTask(api);
							Send(api, _task);
							_step = Step.NetworkWait;
						}
						break;
					case Step.NetworkWait:
						if (NetworkEnded(_task))
						{
							SetCallbacks(false);
							SellCardWinIns.Show(true);
							_step = Step.WaitHideNetwork;
						}
						break;
					case Step.WaitHideNetwork:
						if (!SellCardWinIns.active)
						{
							if (!_task.IsNetworkSucessed)
							{
								_state = State.WaitOpenErrorDialog;
								return;
							}
							if (_stack.GetPreElement() is HaveStackElement)
							{
								HaveCardListIns.SellUpdateByData();
							}
							_state = State.End;
						}
						break;
				}
			}

			public override void End()
			{
				base.End();
				if (_task != null)
				{
					_task.Final();
				}
				_task = null;
			}

			/// <summary>The reply of the sale, or NoReply while there is none.</summary>
			protected override ApiCore.ResponseCore Reply
			{
				get { return (_task != null && _task.GetApp() != null) ? _task.GetApp()._response : NoReply; }
			}

			private void OnDecideTap(long[] card_data_ids)
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				_card_data_ids = card_data_ids;
				_step = Step.DecideTap;
				_state = State.Step;
			}
		}
	}
}
