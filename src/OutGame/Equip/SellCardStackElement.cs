// Stands in for the project's missing OutGame.Equip.Main.SellCardStackElement: the element of the card sell window.
namespace OutGame.Equip
{
	using Flow;
	using Caltenex.WebNetwork;

	namespace Main
	{
		/// <summary>
		/// カード売却 スタック要素 (the caller has set the cards with SellCardWinIns.InitData). Yes
		/// sells them with ApiCardExchange; on success the owned list drops them and the window
		/// closes.
		/// </summary>
		public class SellCardStackElement : EquipElement
		{
			private enum State
			{
				Init,
				WaitShow,
				Update,
				DecideTap,
				NetworkWait,
				WaitHideNetwork,
				WaitOpenErrorDialog,
				ErrorDialogUpdate,
				CancelTap,
				WaitHide,
				End,
			}

			private State _state = State.Update;

			private long[] _card_data_ids;

			private NetWorkCardSellTask _task = null;

			private FlowIDs.FlowID _error_flow = FlowIDs.FlowID.Invalid;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public SellCardStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			public override void PushInit()
			{
				_state = State.Init;
			}

			public override void Update()
			{
				switch (_state)
				{
					case State.Init:
						SoundManager.Instance.PlaySE(3);
						SellCardWinIns.Show(false);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						if (SellCardWinIns.ready)
						{
							SellCardWinIns.SetDecideBtnCallback(OnDecideTap);
							SellCardWinIns.SetCancelBtnCallback(OnCancelTap);
							_state = State.Update;
						}
						break;
					case State.Update:
						if (SystemManager.downBackKey) { OnCancelTap(); }
						break;
					case State.DecideTap:
						{
							// The ids are longs, so they are joined as text rather than through
							// SetRequest(int[]).
							ApiCardExchange api = new ApiCardExchange(string.Join(",", _card_data_ids));
							_task = new NetWorkCardSellTask(api);
							TaskWorker.Instance.AddTask(api.Connecting<ApiCardExchange>(_task.Response));
							SetNetworkTapLock(_task);
							_state = State.NetworkWait;
						}
						break;
					case State.NetworkWait:
						if (_task == null)
						{
							_state = State.Update;
							return;
						}
						if (_task.IsNetworkEnd)
						{
							SellCardWinIns.SetDecideBtnCallback(null);
							SellCardWinIns.SetCancelBtnCallback(null);
							SellCardWinIns.Show(true);
							_state = State.WaitHideNetwork;
						}
						break;
					case State.WaitHideNetwork:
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
					case State.WaitOpenErrorDialog:
						{
							ushort message_id = 0;
							string code = string.Empty;
							if (_task != null && _task.GetApp() != null)
							{
								message_id = _task.GetApp()._response.message_id;
								code = _task.GetApp()._response.result_code;
							}
							if (UI.UIDialogManager.Instance.CreateDialog(UI.UIDialogManager.DialogType.Button_Ok,
								MessageManager.Instance.GetMessage(4715),
								ApiCore.GetNetworkErrorMessage(message_id, code),
								ErrorDlgClose))
							{
								SoundManager.Instance.PlaySE(3);
								_state = State.ErrorDialogUpdate;
							}
						}
						break;
					case State.ErrorDialogUpdate:
						break;
					case State.CancelTap:
						End();
						_state = State.WaitHide;
						break;
					case State.WaitHide:
						if (!SellCardWinIns.active)
						{
							_state = State.End;
						}
						break;
					case State.End:
						if (_error_flow == FlowIDs.FlowID.Invalid)
						{
							_stack.Pop(this);
						}
						else
						{
							_owner.SetNextFlow(_error_flow);
						}
						break;
				}
			}

			public override void PopInit()
			{
				End();
			}

			public override void End()
			{
				SellCardWinIns.Show(true);
				SellCardWinIns.SetDecideBtnCallback(null);
				SellCardWinIns.SetCancelBtnCallback(null);
				if (_task != null)
				{
					_task.Final();
				}
				_task = null;
			}

			/// <summary>control_code 0 closes back to the list, 1 goes to the title, 2 to the main menu, others to the title.</summary>
			private void ErrorDlgClose()
			{
				_error_flow = FlowIDs.FlowID.Invalid;
				if (_task != null && _task.GetApp() != null)
				{
					switch (_task.GetApp()._response.control_code)
					{
						case (long)NetWorkElement.ERROR_TYPE.ERROR_SAME:
							break;
						case (long)NetWorkElement.ERROR_TYPE.ERROR_TO_MAIN:
							_error_flow = FlowIDs.FlowID.MainMenu;
							break;
						default:
							_error_flow = FlowIDs.FlowID.ToTitle;
							break;
					}
				}
				_state = State.End;
				SoundManager.Instance.PlaySE(2);
			}

			private void OnDecideTap(long[] card_data_ids)
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				_card_data_ids = card_data_ids;
				_state = State.DecideTap;
			}

			private void OnCancelTap()
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(2);
				_state = State.CancelTap;
			}

			public override bool CanTap()
			{
				if (_state != State.Update)
				{
					return false;
				}
				return base.CanTap();
			}
		}
	}
}
