/*
 * Runs the holder-extend window as a per-frame state machine that the stack drives through
 * PushInit, Update and PopInit. Button callbacks only record a state, and the next Update acts on
 * it. Confirming sends the extend request, waits for it, hides the window and then opens a success
 * or error dialog. Closing the error dialog either shows the window again from Init or stores a
 * flow ID. End then pops this element or asks the owner to switch to that flow. End and PopInit
 * clear the callbacks, hide the window and release the network task.
 */
namespace OutGame.Equip
{
	using UI;
	using UI.Equip.Sort;
	using Flow;
	using Caltenex.WebNetwork;

	namespace Main
	{
		/// <summary>
		/// 保有上限数拡張　スタック要素
		/// </summary>
		public class ExtendNumStackElement : EquipElement
		{
			/// <summary>
			/// The OnDecideTap, OnCancelTap and OnSucessDialogTap values are set inside callbacks
			/// and consumed by the next Update, so the UI and network work always happens on the
			/// frame loop.
			/// </summary>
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

			/// <summary>状態</summary>
			private State _state = State.Update;

			/// <summary>通信タスク</summary>
			private NetWorkCardHolderExtendTask _task = null;

			/// <summary>エラーダイアログで指定されたFlowのID</summary>
			private FlowIDs.FlowID _error_flow = FlowIDs.FlowID.Invalid;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public ExtendNumStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			/// <summary>
			/// スタック要素が積まれた時に直ぐ呼ばれる
			/// </summary>
			public override void PushInit()
			{
				// Init is also the state ErrorDlgClose returns to for a retry, because by then the
				// window has been hidden and must be shown again.
				_state = State.Init;
			}

			/// <summary>
			/// 毎フレーム呼ばれる
			/// </summary>
			public override void Update()
			{
				switch (_state)
				{
					case State.Init:
						SoundManager.Instance.PlaySE(3);
						EquipElement.ExtendHaveNumWinIns.Show(false, 0);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						// Callbacks are attached only once the window reports ready, so this
						// element receives no decide or cancel taps while the window is still
						// opening.
						if (EquipElement.ExtendHaveNumWinIns.ready) {
							EquipElement.ExtendHaveNumWinIns.SetDecideBtnCallback(OnDecideTap);
							EquipElement.ExtendHaveNumWinIns.SetCancelBtnCallback(OnCancelTap);
							_state = State.Update;
						}
						break;
					case State.Update:
						// The back key goes through OnCancelTap, so it passes the same CanTap
						// check as the cancel button.
						if (SystemManager.downBackKey) 
						{ 
							OnCancelTap(); 
						}
						break;
					case State.OnDecideTap:
						// The state is moved off OnDecideTap before the request is built, so the
						// request is issued only once even if Update is called again.
						_state = State.NetworkWait;
						ApiCardHolderExtend api = new ApiCardHolderExtend();
						_task = new NetWorkCardHolderExtendTask(api);
						TaskWorker.Instance.AddTask(api.Connecting<ApiCardHolderExtend>(_task.Response));
						SetNetworkTapLock(_task);
						break;
					case State.OnCancelTap:
						// Callbacks are cleared before hiding so that a tap during the hide cannot
						// set a new state.
						EquipElement.ExtendHaveNumWinIns.SetDecideBtnCallback(null);
						EquipElement.ExtendHaveNumWinIns.SetCancelBtnCallback(null);
						EquipElement.ExtendHaveNumWinIns.Show(true, 0);
						_state = State.WaitHide;
						break;
					case State.WaitHide:
						if (!EquipElement.ExtendHaveNumWinIns.active)
						{
							_state = State.End;
						}
						break;
					case State.End:
						// With no error flow the element pops itself. Otherwise the state stays
						// End, so SetNextFlow is called again on every frame for as long as this
						// element is still updated.
						if (_error_flow == FlowIDs.FlowID.Invalid)
						{
							_stack.Pop(this);
						}
						else
						{
							_owner.SetNextFlow(_error_flow);
						}
						break;

					case State.NetworkWait:
						// Falls back to Update if the task was released, for example by End, so
						// the element does not wait forever.
						if (_task == null)
						{
							_state = State.Update;
							return;
						}

						// The window is hidden after success and after failure alike, and the
						// result dialog opens only once it is gone.
						if (_task.IsNetworkEnd)
						{
							//ボタンをさわれないようする
							EquipElement.ExtendHaveNumWinIns.SetDecideBtnCallback(null);
							EquipElement.ExtendHaveNumWinIns.SetCancelBtnCallback(null);

							//windowを消す
							EquipElement.ExtendHaveNumWinIns.Show(true, 0);

							//消えるのを待ち
							_state = State.WaitHideNetwork;
						}
						break;
					case State.WaitHideNetwork:
						if (!EquipElement.ExtendHaveNumWinIns.active)
						{
							//通信失敗したら
							if (!_task.IsNetworkSucessed)
							{
								_state = State.WaitOpenErrorDialog;
								return;
							}

							//通信成功したら
							_state = State.WaitOpenScucessDialog;
							
						}
						break;

					case State.WaitOpenErrorDialog:
						{
							// If there is no response, message ID 0 and an empty result code are
							// still passed on to build the error text.
							ushort message_id = 0;
							string result_code = string.Empty;
							if (_task != null && _task.GetApp() != null)
							{
								message_id = _task.GetApp()._response.message_id;
								result_code = _task.GetApp()._response.result_code;
							}

							bool res = UIDialogManager.Instance.CreateDialog(
								UIDialogManager.DialogType.Button_Ok,
								MessageManager.Instance.GetMessage(4715),
								ApiCore.GetNetworkErrorMessage(
									message_id,
									 new string[] { result_code }
								),
								ErrorDlgClose,
								null
							);
							// When CreateDialog returns false the state does not change, so the
							// dialog is requested again on the next frame.
							if (res)
							{
								SoundManager.Instance.PlaySE(3);
								_state = State.ErrorDialogUpdate;
							}
						}
						break;
					// Nothing is done here, and the state stays put until ErrorDlgClose changes
					// it.
					case State.ErrorDialogUpdate:
						break;
					case State.WaitOpenScucessDialog:
						{
							//獲得した情報より
							int card_num = UserInfoManger.Instance.GetCardNum();
							// Both counts are read from UserInfoManger when the dialog opens,
							// which is after the request has succeeded.
							int card_holder_num = UserInfoManger.Instance.GetCardHolderNum();
							bool res = UIDialogManager.Instance.CreateDialog(
								UIDialogManager.DialogType.Button_Ok,
								OutGameMessage.getMsgData(4478),
								OutGameMessage.getMsgData(3084, card_num,card_holder_num),
								OnSucessDialogTap,
								null
							);
							if (res)
							{
								SoundManager.Instance.PlaySE(3);
								_state = State.SucessDialogUpdate;
							}
						}
						break;
					// Nothing is done here until OnSucessDialogTap sets the next state.
					case State.SucessDialogUpdate:
						break;

					case State.OnSucessDialogTap:
						// After success _error_flow is still Invalid, so End pops the element.
						_state = State.End;
						break;
				}
			}

			/// <summary>
			/// スタックから取り除かれた時に呼ばれる
			/// </summary>
			public override void PopInit()
			{
				//解放処理をして終了
				End();
			}
	
			/// <summary>
			/// 終了処理
			/// </summary>
			public override void End()
			{
				//ボタンをさわれないようする
				EquipElement.ExtendHaveNumWinIns.SetDecideBtnCallback(null);
				EquipElement.ExtendHaveNumWinIns.SetCancelBtnCallback(null);

				//windowを消す
				EquipElement.ExtendHaveNumWinIns.Show(true, 0);
				{//通信の解放
					// Final is called before the reference is dropped. Leaving the field null also
					// makes a later NetworkWait fall back to Update.
					if (_task != null)
					{
						_task.Final();
					}
					_task = null;
				}
			}

			

			/// <summary>
			/// エラーダイアログが閉じたら
			/// </summary>
			private void ErrorDlgClose()
			{
				// If there is no response, the result is Invalid, so the window is shown again from
				// Init and the player may retry.
				_error_flow = FlowIDs.FlowID.Invalid;
				if (_task != null && _task.GetApp() != null)
				{
					long control_code = _task.GetApp()._response.control_code;
					// The range test relies on the order of the enum values. Any code outside
					// Continue..DisposeCountDown sends the player to the title. For example,
					// Restart sets ToTitle, State.End follows and the owner gets
					// SetNextFlow(ToTitle). A code inside the range but not listed in the switch
					// stays Invalid and leads to a retry.
					if (control_code >= (long)ApiCore.NetWorkReturnStatusCode.Continue &&
						control_code <= (long)ApiCore.NetWorkReturnStatusCode.DisposeCountDown)
					{
						switch ((ApiCore.NetWorkReturnStatusCode)control_code)
						{
							case ApiCore.NetWorkReturnStatusCode.Restart:
								_error_flow = FlowIDs.FlowID.ToTitle;
								break;
							case ApiCore.NetWorkReturnStatusCode.DisposeCloseAndIntroInit:
								_error_flow = FlowIDs.FlowID.MainMenu;
								break;
							case ApiCore.NetWorkReturnStatusCode.Continue:
								_error_flow = FlowIDs.FlowID.Invalid;
								break;
						}
					}
					else
					{
						_error_flow = FlowIDs.FlowID.ToTitle;
					}
				}
				else
				{
				}

				if (_error_flow == FlowIDs.FlowID.Invalid)
				{
					_state = State.Init;
				}
				else
				{
				  // End then calls SetNextFlow instead of popping, because _error_flow is no
				  // longer Invalid.
				  _state = State.End;
				}
				SoundManager.Instance.PlaySE(2);
			}




			/// <summary>
			/// 決定ボタンをタップ
			/// </summary>
			private void OnDecideTap()
			{
				// CanTap is true only in Update, so a tap during the network wait, a dialog or a
				// show or hide transition is ignored.
				if (!CanTap())
				{
					return;
				}

				SoundManager.Instance.PlaySE(1);
				_state = State.OnDecideTap;
			}

			/// <summary>
			/// キャンセルボタンをタップ
			/// </summary>
			private void OnCancelTap()
			{
				if (!CanTap())
				{
					return;
				}

				SoundManager.Instance.PlaySE(2);
				_state = State.OnCancelTap;
			}

			/// <summary>
			/// 成功ダイアログをタップ
			/// </summary>
			private void OnSucessDialogTap()
			{
				// This callback is not gated by CanTap, because the state is SucessDialogUpdate
				// while the dialog is open and CanTap would reject it.
				SoundManager.Instance.PlaySE(1);
				_state = State.OnSucessDialogTap;
			}

			/// <summary>
			/// 押せるかどうか
			/// </summary>
			public override bool CanTap()
			{
				// Any state other than Update blocks taps. In Update the decision is left to the
				// base class check.
				if (_state != State.Update)
				{
					return false;
				}

				return base.CanTap();
			}
		}
	}
}
