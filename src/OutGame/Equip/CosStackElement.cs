// Stands in for the project's missing OutGame.Equip.Main.CosStackElement: the element of the costume card list.
namespace OutGame.Equip
{
	using Flow;
	using Caltenex.WebNetwork;

	namespace Main
	{
		/// <summary>
		/// コスチューム一覧 スタック要素
		/// </summary>
		public class CosStackElement : EquipElement
		{
			/// <summary>
			/// Flow: show the list, let the player pick a costume card, send it with the current
			/// slots by ApiUnitChangeDeck on decide, then hide and pop (or leave the flow after an
			/// error).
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

			/// <summary>決定されたコスチュームカードID (0: 外す)</summary>
			private long _decide_card_data_id;

			/// <summary>長押しされたカードID</summary>
			private long _longpress_card_data_id;

			private NetWorkUnitChangeDeckTask _task = null;

			private FlowIDs.FlowID _error_flow = FlowIDs.FlowID.Invalid;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public CosStackElement(StackManager stack, MainFlow owner)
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
						CostumeListWinIns.Show(false, 0);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						if (CostumeListWinIns.ready)
						{
							CostumeListWinIns.SetBackBtnCallback(OnCloseTap);
							CostumeListWinIns.SetDecideBtnCallback(OnDecideTap);
							CostumeListWinIns.SetSortBtnCallback(OnSortTap);
							CostumeListWinIns.SetCardLongPressCallback(OnCardLongPress);
							_state = State.Update;
						}
						break;
					case State.Update:
						if (SystemManager.downBackKey) { OnCloseTap(); }
						break;
					case State.SortTap:
						_state = State.Update;
						SortWinIns.Init(CostumeListWinIns.SortCategory, CostumeListWinIns.SortOrder);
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
							string[] ids = new string[chara.cardSlots.Length];
							for (int i = 0; i < ids.Length; i++)
							{
								ids[i] = chara.cardSlots[i].ToString();
							}
							ApiUnitChangeDeck api = new ApiUnitChangeDeck(chara.id, _decide_card_data_id, string.Join(",", ids));
							_task = new NetWorkUnitChangeDeckTask(api);
							CostumeListWinIns.SetLock(true);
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
							CostumeListWinIns.SetLock(false);
							if (!_task.IsNetworkSucessed)
							{
								_state = State.WaitOpenErrorDialog;
								return;
							}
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
						CostumeListWinIns.Show(true, 0);
						ClearCallbacks();
						_state = State.WaitHide;
						break;
					case State.WaitHide:
						if (!CostumeListWinIns.active)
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
				CostumeListWinIns.Show(true, 0);
				CostumeListWinIns.SetLock(false);
				ClearCallbacks();
				if (_task != null)
				{
					_task.Final();
				}
				_task = null;
			}

			private void ClearCallbacks()
			{
				CostumeListWinIns.SetBackBtnCallback(null);
				CostumeListWinIns.SetDecideBtnCallback(null);
				CostumeListWinIns.SetSortBtnCallback(null);
				CostumeListWinIns.SetCardLongPressCallback(null);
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

			private void OnDecideTap(long card_data_id)
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				_decide_card_data_id = card_data_id;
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
