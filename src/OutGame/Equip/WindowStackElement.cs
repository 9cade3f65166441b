// Shared by the equip screen's window elements: show the window, wait for a tap, hide it and pop.
namespace OutGame.Equip
{
	using Flow;
	using Caltenex.WebNetwork;

	namespace Main
	{
		/// <summary>
		/// スタック要素 of one window. On push it shows the window and sets its callbacks once it is
		/// ready; taps count only in Update; back closes it; once the window is hidden it pops (or
		/// leaves the flow after an error). The subclass's own steps run in UpdateStep while the
		/// state is Step; a failed request goes to WaitOpenErrorDialog.
		/// </summary>
		public abstract class WindowStackElement : EquipElement
		{
			protected enum State
			{
				Init,
				WaitShow,
				Update,
				Step,
				WaitOpenErrorDialog,
				ErrorDialogUpdate,
				CloseTap,
				WaitHide,
				End,
			}

			protected State _state = State.Update;

			/** エラー後の遷移先 (Invalid: pop) */
			protected FlowIDs.FlowID _error_flow = FlowIDs.FlowID.Invalid;

			/** Stands for the reply of a request that has none: message 0, no result code, control_code 0. */
			protected static readonly ApiCore.ResponseCore NoReply = new ApiCore.ResponseCore { result_code = string.Empty };

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			protected WindowStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			/// <summary>The window of the element.</summary>
			protected abstract UI.PanelBase Win { get; }

			/// <summary>Sets the window's callbacks (set), or clears them.</summary>
			protected abstract void SetCallbacks(bool set);

			/// <summary>The subclass's step while the state is Step.</summary>
			protected virtual void UpdateStep()
			{
			}

			/// <summary>The sound of the window opening.</summary>
			protected virtual void PlayOpenSE()
			{
				SoundManager.Instance.PlaySE(3);
			}

			/// <summary>The reply the error dialog shows, or NoReply while there is none.</summary>
			protected virtual ApiCore.ResponseCore Reply
			{
				get { return NoReply; }
			}

			/// <summary>The state after the error dialog, once _error_flow is set.</summary>
			protected virtual State StateAfterError()
			{
				return State.End;
			}

			/// <summary>Sends the request; task takes its reply, and taps wait for it.</summary>
			protected void Send(ApiCore api, NetWorkTask task)
			{
				TaskWorker.Instance.AddTask(api.Connecting<ApiCore>(task.Response));
				SetNetworkTapLock(task);
			}

			/// <summary>Whether task's reply has come; with no task the window takes taps again.</summary>
			protected bool NetworkEnded(NetWorkTask task)
			{
				if (task == null)
				{
					_state = State.Update;
					return false;
				}
				return task.IsNetworkEnd;
			}

			/// <summary>Back or close: hides the window before the element pops.</summary>
			protected virtual void Close()
			{
				End();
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
						PlayOpenSE();
						Win.Show(false, 0);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						if (Win.ready)
						{
							SetCallbacks(true);
							_state = State.Update;
						}
						break;
					case State.Update:
						if (SystemManager.downBackKey) { OnCloseTap(); }
						break;
					case State.Step:
						UpdateStep();
						break;
					case State.WaitOpenErrorDialog:
						if (UI.UIDialogManager.Instance.CreateDialog(UI.UIDialogManager.DialogType.Button_Ok,
							MessageManager.Instance.GetMessage(4715),
							ApiCore.GetNetworkErrorMessage(Reply.message_id, Reply.result_code),
							ErrorDlgClose))
						{
							SoundManager.Instance.PlaySE(3);
							_state = State.ErrorDialogUpdate;
						}
						break;
					case State.ErrorDialogUpdate:
						break;
					case State.CloseTap:
						Close();
						_state = State.WaitHide;
						break;
					case State.WaitHide:
						if (!Win.active)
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
				Win.Show(true, 0);
				SetCallbacks(false);
			}

			/// <summary>control_code 0 stays (Invalid), 1 goes to the title, 2 to the main menu, others to the title.</summary>
			private void ErrorDlgClose()
			{
				FlowNetwork.ErrorClose(Reply.control_code, () => _error_flow = FlowIDs.FlowID.Invalid, to => _error_flow = to);
				_state = StateAfterError();
				SoundManager.Instance.PlaySE(2);
			}

			protected void OnCloseTap()
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(2);
				_state = State.CloseTap;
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
