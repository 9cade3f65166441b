/*
 * Runs the confirm window for unlocking a character's card slot, along with the server request
 * behind it, advancing one state per Update call. Once the window opens and binds its buttons, a
 * decide tap stores the character data id and sends the unlock API through TaskWorker. When the
 * task ends, the window closes and either a success dialog or an error dialog follows. Cancel, the
 * back key and a confirmed success all reach the End state, which pops this element. An error
 * dialog instead maps the response's control code to a flow switch or reopens the window for
 * another try. End releases the callbacks, closes the window and finalizes any pending task.
 */
using UnityEngine;
using System;
using OutGame.Equip;
using OutGame;
using brivovio;

namespace OutGame.Equip.Main
{
	/// <summary>
	/// メイン画面フロー内で動作するスタック要素
	/// </summary>
	public class ReleaseSlotStackElement : EquipElement
	{
		#region プロパティ

		private enum State
		{
			Init,
			WaitShow,
			Update,
			OnDecideTap,
			OnCancelTap,
			NetworkWait,
			WaitHideNetwork,
			WaitOpenErrorDialog,
			ErrorDialogUpdate,
			WaitOpenScucessDialog,
			SucessDialogUpdate,
			OnSucessDialogTap,
			WaitHide,
			End,
		}

		/// <summary>
		/// Pending unlock request; kept after the network ends so the error path can read its
		/// response, and finalized by End.
		/// </summary>
		private NetWorkUnitExtendSlotTask _task = null;

		/// <summary>
		/// 状態
		/// </summary>
		private State _state = State.Update;

		/// <summary>
		/// Character data id handed over by the decide button and sent with the request.
		/// </summary>
		private UInt64 _chara_data_id;

		#endregion
		
		/// <summary>
		/// Flow chosen when an error dialog closes; Invalid means no flow switch, so the element
		/// pops or retries.
		/// </summary>
		private Flow.FlowIDs.FlowID _error_flow = Flow.FlowIDs.FlowID.Invalid;
		
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ReleaseSlotStackElement(StackManager stack, OutGame.Equip.Main.MainFlow owner)
			: base(stack, owner)
		{
		}
		
		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void PushInit()
		{
			_state = State.Init;
		}
		
		/// <summary>
		/// 更新処理
		/// </summary>
		public override void Update()
		{
			switch(_state)
			{
				case State.Init:
				{
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(3);
					ReleaseSlotWinIns.Show(false);
					_state = State.WaitShow;
				}
				break;
				case State.WaitShow:
				{
					if(ReleaseSlotWinIns.ready == true)
					{
						ReleaseSlotWinIns.SetDecideBtnCallback(OnDecideTap);
						ReleaseSlotWinIns.SetCancelBtnCallback(OnCancelTap);
						_state = State.Update;
					}
				}
				break;
				case State.Update:
				{
					// The device back key acts like the cancel button while the window is idle.
					if (SystemManager.downBackKey)
					{
						OnCancelTap();
					}
				}
				break;
				case State.OnDecideTap:
				{
					// Leaving Update first makes CanTap refuse further taps while the request
					// runs.
					_state = State.NetworkWait;
					Caltenex.WebNetwork.ApiUnitExtendSlot api = new Caltenex.WebNetwork.ApiUnitExtendSlot(_chara_data_id);
					_task = new NetWorkUnitExtendSlotTask(api);
					TaskWorker.Instance.AddTask(api.Connecting<Caltenex.WebNetwork.ApiUnitExtendSlot>(_task.Response), false);
					SetNetworkTapLock(_task);
				}
				break;
				case State.OnCancelTap:
				{
					ReleaseSlotWinIns.SetCancelBtnCallback(null);
					ReleaseSlotWinIns.SetDecideBtnCallback(null);
					ReleaseSlotWinIns.Show(true);
					_state = State.WaitHide;
				}
				break;
				case State.WaitHide:
				{
					// The End state is reached only once the window reports inactive, so the pop
					// happens after it has closed.
					if(ReleaseSlotWinIns.active == false)
					{
						_state = State.End;
					}
					
				}
				break;
				case State.End:
				{
					// With no error flow the element pops itself back to the one below; otherwise
					// it asks the owner to switch flow.
					if(_error_flow == Flow.FlowIDs.FlowID.Invalid)
					{
						_stack.Pop(this);
					}
					else
					{
						_owner.SetNextFlow(_error_flow);
					}
				}
				break;
				case State.NetworkWait:
				{	// ネットワーク通信待ち
					// Without a task there is nothing to wait on, so the element returns to idle.
					if(_task == null)
					{	// 一応チェックはしておく
						_state = State.Update;
						return;
					}
					if(_task.IsNetworkEnd == true)
					{
						ReleaseSlotWinIns.SetCancelBtnCallback(null);
						ReleaseSlotWinIns.SetDecideBtnCallback(null);
						ReleaseSlotWinIns.Show(true);
						_state = State.WaitHideNetwork;
					}
				}
				break;
				case State.WaitHideNetwork:
				{	// ネットワーク通信待ち
					if(ReleaseSlotWinIns.active == false)
					{
						// A finished but unsuccessful request goes to the error dialog instead of
						// the success path.
						if(_task.IsNetworkSucessed == false)
						{	// エラーがあったら通信失敗
							_state = State.WaitOpenErrorDialog;
							return;
						}

						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(27);
						
						// The main panel is re-read only when the element below is the main
						// screen, so the newly opened slot appears there.
						BaseElement stack_element = _stack.GetPreElement();
						MainStackElement main_element = stack_element as MainStackElement;
						if(main_element != null)
						{
							MainPanelIns.InitByUserData(_owner.GetLoadCancelIns());
						}
						_state = State.WaitOpenScucessDialog;

					}
				}
				break;
				case State.WaitOpenErrorDialog:
				{	// エラーダイアログ表示待ち
					UInt16 message_id = 0;
					string code = string.Empty;
					// Without a response, the default id and code are used to build the error
					// text.
					if(_task != null &&
						_task.GetApp() != null )
					{
						message_id = _task.GetApp()._response.message_id;
						code = _task.GetApp()._response.result_code;
					}
					bool active = UI.UIDialogManager.Instance.CreateDialog(UI.UIDialogManager.DialogType.Button_Ok,
					                                                    TBsingleton<MessageManager>.Instance.GetMessage(4715),
					                                                    Caltenex.WebNetwork.ApiCore.GetNetworkErrorMessage(message_id,code),
					                                                    ErrorDlgClose);
					// CreateDialog is retried on each Update until it returns true; only then does
					// the element wait for the close callback.
					if(active == true)
					{
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(3);
						_state = State.ErrorDialogUpdate;
					}
				}
				break;
				// Nothing happens here; ErrorDlgClose moves the state on when the dialog closes.
				case State.ErrorDialogUpdate:
				{
					
				}
				break;
				case State.WaitOpenScucessDialog:
				{
					bool active = UI.UIDialogManager.Instance.CreateDialog(UI.UIDialogManager.DialogType.Button_Ok,
					                                                    OutGameMessage.getMsgData(4465),
					                                                    OutGameMessage.getMsgData(3080),
					                                                    OnSucessDialogTap);
					if(active == true)
					{
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(3);
						_state = State.SucessDialogUpdate;
					}
				}
				break;
				// Waits for OnSucessDialogTap to move the state on.
				case State.SucessDialogUpdate:
				{
				}
				break;
				case State.OnSucessDialogTap:
				{
					_state = State.End;
				}
				break;
			}
		}
		
		/// <summary>
		/// 終了処理
		/// </summary>
		public override void PopInit()
		{
			End();
		}
		
		/// <summary>
		/// 終了処理
		/// </summary>
		public override void End()
		{
			ReleaseSlotWinIns.SetDecideBtnCallback(null);
			ReleaseSlotWinIns.SetCancelBtnCallback(null);
			ReleaseSlotWinIns.Show(true);
			if(_task != null)
			{
				_task.Final();
			}
			_task = null;
		}
		
		/// <summary>
		/// Maps the response's control code to the next flow: to title, to main menu, or stay; any
		/// other code goes to title.
		/// </summary>
		private void ErrorDlgClose()
		{
			_error_flow = Flow.FlowIDs.FlowID.Invalid;
			if(_task != null &&
			   _task.GetApp() != null )
			{
				long control_code = _task.GetApp()._response.control_code;
				switch(control_code)
				{
					case (long)NetWorkElement.ERROR_TYPE.ERROR_TO_TITLE:
						_error_flow = Flow.FlowIDs.FlowID.ToTitle;
					break;
					case (long)NetWorkElement.ERROR_TYPE.ERROR_TO_MAIN:
					_error_flow = Flow.FlowIDs.FlowID.MainMenu;
					break;
					case (long)NetWorkElement.ERROR_TYPE.ERROR_SAME:
					_error_flow = Flow.FlowIDs.FlowID.Invalid;
					break;
					default:
					_error_flow = Flow.FlowIDs.FlowID.ToTitle;
					break;
				}
			}
			// ERROR_SAME or no response reopens the window for a retry; title and menu
			// errors end via the End state.
			if(_error_flow == Flow.FlowIDs.FlowID.Invalid)
			{
				// Init replays the open sound and reopens the window through the full WaitShow
				// sequence.
				_state = State.Init;
			}
			else
			{
				_state = State.End;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
		}

		/// <summary>
		/// The window passes the character data id along with the decide tap.
		/// </summary>
		private void OnDecideTap(ulong chara_data_id)
		{
			if (CanTap() == false)
			{
				return;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
			_chara_data_id = chara_data_id;
			_state = State.OnDecideTap;
		}

		private void OnErrorTap()
		{
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
			_state = State.
				End;
		}

		private void OnCancelTap()
		{
			if (CanTap() == false)
			{
				return;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
			_state = State.OnCancelTap;
		}

		/// <summary>
		/// No CanTap check here, because the state is SucessDialogUpdate while the dialog is open
		/// and CanTap would refuse it.
		/// </summary>
		private void OnSucessDialogTap()
		{
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
			_state = State.OnSucessDialogTap;
		}
		
		/// <summary>
		/// Only the idle state accepts taps, so decide and cancel cannot both be queued.
		/// </summary>
		public override bool CanTap()
		{
			if (_state != State.
				Update)
			{
				return false;
			}
			return base.CanTap ();
		}
		#endregion
	}
}
