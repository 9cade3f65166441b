// Stands in for the project's missing OutGame.Equip.Main.EquipStackElement: the element of the card list that fills the equip slots.
namespace OutGame.Equip
{
	using Flow;
	using Caltenex.WebNetwork;

	namespace Main
	{
		/// <summary>
		/// 装備カード一覧 スタック要素
		/// </summary>
		public class EquipStackElement : EquipElement
		{
			/// <summary>
			/// Flow: show the list, let the player fill the slots, send the five slots with
			/// ApiUnitChangeDeck on decide, then hide and pop (or leave the flow after an error).
			/// </summary>
			private enum State
			{
				Init,
				WaitShow,
				Update,
				SortTap,
				CardLongPress,
				DecideTap,
				NetworkWait,
				WaitOpenErrorDialog,
				ErrorDialogUpdate,
				CloseTap,
				WaitHide,
				End,
			}

			private State _state = State.Update;

			/// <summary>決定されたスロットのカードIDs</summary>
			private long[] _decide_card_data_ids;

			/// <summary>長押しされたカードID</summary>
			private long _longpress_card_data_id;

			private NetWorkUnitChangeDeckTask _task = null;

			private FlowIDs.FlowID _error_flow = FlowIDs.FlowID.Invalid;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public EquipStackElement(StackManager stack, MainFlow owner)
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
						EquipCardListIns.Show(false, 0);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						if (EquipCardListIns.ready)
						{
							EquipCardListIns.SetBackBtnCallback(OnCloseTap);
							EquipCardListIns.SetDecideBtnCallback(OnDecideTap);
							EquipCardListIns.SetSortBtnCallback(OnSortTap);
							EquipCardListIns.SetCardLongPressCallback(OnCardLongPress);
							_state = State.Update;
						}
						break;
					case State.Update:
						if (SystemManager.downBackKey) { OnCloseTap(); }
						break;
					case State.SortTap:
						_state = State.Update;
						SortWinIns.Init(EquipCardListIns.SortCategory, EquipCardListIns.SortOrder);
						_stack.Push(new SortStackElement(_stack, _owner));
						break;
					case State.CardLongPress:
						_state = State.Update;
						CardDateilWinIns.InitData(_longpress_card_data_id, true, _owner.GetLoadCancelIns());
						_stack.Push(new DetailStackElement(_stack, _owner));
						break;
					case State.DecideTap:
						{
							_state = State.Update;
							int chara_id = OutGameManager.Instance.getCurrentChara();
							UserInfoManger.CHAR_DATA chara = UserInfoManger.Instance.GetCharData(chara_id);
							if (chara.id == 0 || chara.cardSlots == null)
							{
								return;
							}
							// The window reports -1 for a slot without a card, locked or not; the
							// server takes -1 for locked and 0 for empty.
							string[] ids = new string[_decide_card_data_ids.Length];
							for (int i = 0; i < ids.Length; i++)
							{
								long id = _decide_card_data_ids[i];
								if (id <= 0)
								{
									id = (i < chara.cardSlots.Length && chara.cardSlots[i] != -1) ? 0 : -1;
								}
								ids[i] = id.ToString();
							}
							ApiUnitChangeDeck api = new ApiUnitChangeDeck(chara.id, chara.costumeCardDataId, string.Join(",", ids));
							_task = new NetWorkUnitChangeDeckTask(api);
							EquipCardListIns.SetLock(true);
							TaskWorker.Instance.AddTask(api.Connecting<ApiUnitChangeDeck>(_task.Response));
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
							EquipCardListIns.SetLock(false);
							if (!_task.IsNetworkSucessed)
							{
								_state = State.WaitOpenErrorDialog;
								return;
							}
							EquipCardListIns.ResetPramaterBase();
							_state = State.CloseTap;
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
					case State.CloseTap:
						EquipCardListIns.Show(true, 0);
						ClearCallbacks();
						_state = State.WaitHide;
						break;
					case State.WaitHide:
						if (!EquipCardListIns.active)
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
				EquipCardListIns.Show(true, 0);
				EquipCardListIns.SetLock(false);
				ClearCallbacks();
				if (_task != null)
				{
					_task.Final();
				}
				_task = null;
			}

			private void ClearCallbacks()
			{
				EquipCardListIns.SetBackBtnCallback(null);
				EquipCardListIns.SetDecideBtnCallback(null);
				EquipCardListIns.SetSortBtnCallback(null);
				EquipCardListIns.SetCardLongPressCallback(null);
			}

			/// <summary>control_code 0 stays on the list, 1 goes to the title, 2 to the main menu, others to the title.</summary>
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
				_state = (_error_flow == FlowIDs.FlowID.Invalid) ? State.Update : State.CloseTap;
				SoundManager.Instance.PlaySE(2);
			}

			private void OnCloseTap()
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(2);
				_state = State.CloseTap;
			}

			private void OnDecideTap(long[] card_data_ids)
			{
				if (!CanTap() || card_data_ids == null)
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				_decide_card_data_ids = card_data_ids;
				_state = State.DecideTap;
			}

			private void OnSortTap()
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				_state = State.SortTap;
			}

			private void OnCardLongPress(long card_data_id)
			{
				if (!CanTap())
				{
					return;
				}
				_longpress_card_data_id = card_data_id;
				_state = State.CardLongPress;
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
