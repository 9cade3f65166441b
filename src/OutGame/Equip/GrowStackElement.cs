/*
 * Runs card growth as a per-frame state machine. The decide callback stores the card and its
 * materials and opens a yes/no dialog. Yes sends the buildup request. On success, the grow window
 * and the card list beneath this element in the stack are refreshed, the stage animation plays,
 * and a result window is shown with the experience total from before growth. The flow then returns
 * to Update, so the player can grow again. Failure opens an error dialog, and ErrorDlgClose either
 * resumes or leaves through OnBackTap to a stored flow. End hides all three windows and releases
 * the task.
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
		/// カード育成　スタック要素
		/// </summary>
		public class GrowStackElement : EquipElement
		{
			/// <summary>
			/// OnBackTap, OnDeceideRun and OnResultOkTap are written by callbacks and carried out
			/// on the next Update. The ...DialogUpdate values are idle states that wait for a
			/// dialog callback.
			/// </summary>
			private enum State
			{
				Init,
				WaitShow,
				Update,
				ResultUpdate,
				NetworkWait,
				WaitAnimeStart,
				WaitAnimeEnd,
				AnimeEnd,
				WaitOpenDeceideDialog,
				DeceideDialogUpdate,
				WaitOpenErrorDialog,
				ErrorDialogUpdate,
				OnBackTap,
				OnDeceideBack,
				OnDeceideRun,
				OnResultOkTap,
				WaitShowResult,
				HideResult,
				WaitHide,
				End,
			}


			/// <summary>育成するカード</summary>
			private long _card_data_id;

			/// <summary>使用する素材</summary>
			private int[] _item_ids;

			/// <summary>状態</summary>
			private State _state = State.Update;

			/// <summary>通信タスク</summary>
			private NetWorkCardBuildupTask _task = null;

			/// <summary>エラーダイアログで指定されたFlowのID</summary>
			private FlowIDs.FlowID _error_flow = FlowIDs.FlowID.Invalid;

			/// <summary>育成前合計経験値</summary>
			private int _pre_total_exp;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public GrowStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			/// <summary>
			/// スタック要素が積まれた時に直ぐ呼ばれる
			/// </summary>
			public override void PushInit()
			{
				// The initializer value Update is replaced here, so each push starts by showing
				// the grow window.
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
						EquipElement.CardGrowWinIns.Show(false, 0);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						// The back and decide callbacks are attached only once the window is
						// ready.
						if (EquipElement.CardGrowWinIns.ready)
						{
							EquipElement.CardGrowWinIns.SetBackBtnCallback(OnBackTap);
							EquipElement.CardGrowWinIns.SetGrowDecideBtnCallback(OnDeceideTap);
							_state = State.Update;
						}
						break;
					case State.Update:
						// The back key goes through OnBackTap, so the CanTap check applies to it
						// as well.
						if (SystemManager.downBackKey) { OnBackTap(); }
						break;

					case State.OnBackTap:
						// The window is hidden and its callbacks are cleared together, so no tap
						// can arrive while it closes.
						EquipElement.CardGrowWinIns.Show(true, 0);
						EquipElement.CardGrowWinIns.SetBackBtnCallback(null);
						EquipElement.CardGrowWinIns.SetGrowDecideBtnCallback(null);
						_state = State.WaitHide;
						break;
					// This waits on CardGrowWinIns, which was the one hidden.
					case State.WaitHide:	
						//Windowが消えてれば
						if (!EquipElement.CardGrowWinIns.active)
						{
							_state = State.End;
						}
						break;
					case State.End:
						// Without an error flow the element pops itself. With one, the state stays
						// End and SetNextFlow is repeated on every frame.
						if (_error_flow == FlowIDs.FlowID.Invalid)
						{
							_stack.Pop(this);
						}
						else
						{
							_owner.SetNextFlow(_error_flow);
						}
						break;

					case State.OnDeceideRun:
						// The state is set back to Update first, so the early returns below leave
						// the element idle with no request sent. A missing card or a card whose
						// dataId is 0 aborts the growth.
						_state = State.Update;
						      
						UserInfoManger.CARD_DATA data = 
							UserInfoManger.Instance.GetCardDataByDataid(
								_card_data_id
						);
						if (data == null){return;}
						if (data.dataId == 0) { return; }

						_stack.isResetData = true;
						// The total is captured before the request, so the result window is later
						// given the value from before growth.
						_pre_total_exp = data.totalExp;
						_state = State.NetworkWait;

						// The card and materials stored by OnDeceideTap are used here, after the
						// player has confirmed in the dialog.
						ApiCardBuildup api = MainFlow.BuildupApiCreate(
							_card_data_id, 
							_item_ids
						);
						_task = new NetWorkCardBuildupTask(api);
						TaskWorker.Instance.AddTask(api.Connecting<ApiCardBuildup>(_task.Response));
						SetNetworkTapLock(_task);
						break;
					// The grow window stays open during the wait. Only the stage and result
					// windows are shown and hidden later.
					case State.NetworkWait:	
						//通信タスクがなければ
						if (_task == null)
						{
							_state = State.Update;
							return;
						}
						//通信が終了してたら
						if (_task.IsNetworkEnd)
						{
							//通信失敗したら
							if (!_task.IsNetworkSucessed)
							{
								_state = State.WaitOpenErrorDialog;
								return;
							}

							//通信成功したら
							if (_item_ids == null)
							{
								// With no material array there is nothing to refresh or animate,
								// so a success simply returns to Update.
								_state = State.Update;
								return;
							}

							//戻ったら、画面を更新する
							//＊＊＊ 情報ウィンドウに渡しておく ＊＊＊
							EquipElement.CardGrowWinIns.InitData(_card_data_id, _owner.GetLoadCancelIns());

							//前に出していたWindowのデータを更新する
							BaseElement pre_elem = _stack.GetPreElement();
							// Only the element directly beneath this one is examined. If it is a
							// costume, owned or equip list, that list window is rebuilt from a
							// fresh copy of the owner's card list. Any other type gets no refresh.
							CosStackElement pre_cos = pre_elem as CosStackElement;
							HaveStackElement pre_have = pre_elem as HaveStackElement;
							EquipStackElement pre_equip = pre_elem as EquipStackElement;
							if (pre_cos != null)
							{
								EquipElement.CostumeListWinIns.InitByUserData(
									_owner.GetNewCardListCopy(),
									_owner.GetLoadCancelIns()
								);
							}
							else if (pre_have != null)
							{
								EquipElement.HaveCardListIns.InitByUserData(
									_owner.GetNewCardListCopy(),
									_owner.GetLoadCancelIns()
								);
							}
							else if (pre_equip != null)
							{
								EquipElement.EquipCardListIns.InitByUserData(
									_owner.GetNewCardListCopy(),
									_owner.GetLoadCancelIns()
								);
							}

							//＊＊＊ 育成演出を準備 ＊＊＊
							EquipElement.CardGrowStageIns.Show(false, 0);
							//＊＊＊ 育成演出を開始 ＊＊＊
							bool[] bools = new bool[_item_ids.Length];
							// Marks which material slots are filled. For example, item IDs {12, 0,
							// 5} give {true, false, true}.
							for (int i = 0; i < _item_ids.Length; ++i)
							{
								bools[i] = (_item_ids[i] > 0) ? true: false;
							}
							EquipElement.CardGrowStageIns.InitData(_card_data_id, bools, _owner.GetLoadCancelIns());
							
							//アニメの開始を待つ
							_state = State.WaitAnimeStart;
						}
						break;








					case State.WaitAnimeStart:
						// The stage and the grow window start their animations on the same frame.
						// If the stage reports an error, it is hidden and the flow returns to
						// Update with no result window.
						if (EquipElement.CardGrowStageIns.CanAnimeStart())
						{
							EquipElement.CardGrowStageIns.AnimeStart();
							EquipElement.CardGrowWinIns.AnimeStart();

							_state = State.WaitAnimeEnd;
							return;
						}
						else if (EquipElement.CardGrowStageIns.IsAnimeError())
						{
							EquipElement.CardGrowStageIns.Show(true, 0);
							_state = State.Update;
							return;
						}
						break;
					case State.WaitAnimeEnd:	//終了を待つ
						// On a normal end the stage is hidden before the result window opens. On
						// an error the flow returns to Update, as in WaitAnimeStart.
						if (EquipElement.CardGrowStageIns.IsAnimeEnd())
						{
							EquipElement.CardGrowStageIns.Show(true, 0);
							_state = State.AnimeEnd;
							return;
						}
						else if (EquipElement.CardGrowStageIns.IsAnimeError())
						{
							EquipElement.CardGrowStageIns.Show(true, 0);
							_state = State.Update;
							return;
						}
						break;


						
					case State.AnimeEnd:
						SoundManager.Instance.PlaySE(3);
						// The result window receives the card and its total from before growth.
						EquipElement.CardGrowResultWinIns.InitData(_card_data_id, _pre_total_exp);

						EquipElement.CardGrowResultWinIns.Show(false, 0);
						_state = State.WaitShowResult;
						break;
					case State.WaitShowResult:
						// The OK callback is attached only once the result window is ready.
						if (EquipElement.CardGrowResultWinIns.ready)
						{
							EquipElement.CardGrowResultWinIns.SetOkBtnCallback(OnResultOkTap);
							_state = State.ResultUpdate;
						}
						break;
					case State.ResultUpdate:
						// While the result is shown, the back key acts as the OK button.
						if (SystemManager.downBackKey) { OnResultOkTap(); }
						break;
					case State.OnResultOkTap:
						EquipElement.CardGrowResultWinIns.Show(true, 0);
						EquipElement.CardGrowResultWinIns.SetOkBtnCallback(null);
						_state = State.HideResult;
						break;
					case State.HideResult:	
						//Windowが消えてれば
						if (!EquipElement.CardGrowResultWinIns.active)
						{
							// The state goes back to Update, not End, so the grow window stays in
							// use for another round.
							_state = State.Update;
						}
						break;




					case State.WaitOpenDeceideDialog:
						// Yes leads to OnDeceideRun and No to OnDeceideBack. If creation fails,
						// the state is unchanged and creation is tried again on the next frame.
						bool res3 = UIDialogManager.Instance.CreateDialog(
							UIDialogManager.DialogType.Button_Yes_No,
							OutGameMessage.getMsgData(4065),
							OutGameMessage.getMsgData(4066),
							OnDeceideRun,
							OnDeceideBack
						);
						if (res3)
						{
							SoundManager.Instance.PlaySE(3);
							_state = State.DeceideDialogUpdate;
						}
						break;
					// Nothing is done here until one of the dialog callbacks sets the state.
					case State.DeceideDialogUpdate:
						break;

					case State.WaitOpenErrorDialog:
						{
							ushort message_id = 0;
							string result_code = string.Empty;
							// If there is no response, message ID 0 and an empty result code are
							// passed on.
							if (_task != null && _task.GetApp() != null)
							{
								message_id = _task.GetApp()._response.message_id;
								result_code = _task.GetApp()._response.result_code;
							}

							bool res2 = UIDialogManager.Instance.CreateDialog(
								UIDialogManager.DialogType.Button_Ok,
								MessageManager.Instance.GetMessage(4715),
								ApiCore.GetNetworkErrorMessage(
									message_id,
									 new string[] { result_code }
								),
								ErrorDlgClose,
								null
							);
							if (res2)
							{
								SoundManager.Instance.PlaySE(3);
								_state = State.ErrorDialogUpdate;
							}
						}
						break;
					// Nothing is done here until ErrorDlgClose sets the state.
					case State.ErrorDialogUpdate:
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
				// All three windows are hidden and their callbacks cleared, whichever of them was
				// shown, and the stage is reset.
				EquipElement.CardGrowWinIns.Show(true, 0);
				EquipElement.CardGrowWinIns.SetBackBtnCallback(null);
				EquipElement.CardGrowWinIns.SetGrowDecideBtnCallback(null);

				EquipElement.CardGrowStageIns.Show(true, 0);
				EquipElement.CardGrowStageIns.Reset();

				EquipElement.CardGrowResultWinIns.Show(true, 0);
				EquipElement.CardGrowResultWinIns.SetOkBtnCallback(null);

				{//通信の解放
					// Final is called before the reference is dropped, and a null task makes
					// NetworkWait fall back to Update.
					if(_task!=null)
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
				// Unlike the holder-extend element, this one returns straight to Update because
				// the grow window is still open. A set flow goes through OnBackTap, which hides
				// the window first and only then reaches End and SetNextFlow.
				_error_flow = FlowIDs.FlowID.Invalid;
				if (_task != null && _task.GetApp() != null)
				{
					long control_code = _task.GetApp()._response.control_code;
					// The range test relies on enum order. Codes outside the range go to the
					// title. For example, DisposeCloseAndIntroInit sets MainMenu, then OnBackTap,
					// WaitHide and End follow, and finally SetNextFlow(MainMenu).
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
					// If there is no response or the code is Continue, the flow stays on this
					// screen with the window still open.
					_state = State.Update;
				}
				else
				{
					//戻る
					_state = State.OnBackTap;
				}
				SoundManager.Instance.PlaySE(2);
			}




			/// <summary>
			/// 戻るボタンをタップ
			/// </summary>
			private void OnBackTap()
			{
				// Taps are rejected unless the state is Update, so back does nothing during the
				// request, the animation or any dialog.
				if (!CanTap())
				{
					return;
				}

				SoundManager.Instance.PlaySE(2);
				_state = State.OnBackTap;
			}

			/// <summary>
			/// 育成決定ボタンをタップ
			/// </summary>
			private void OnDeceideTap(long card_data_id, int[] item_ids)
			{

				// The card and materials are stored only after the CanTap check passes. They are
				// sent once the player chooses Yes.
				if (!CanTap())
				{
					return;
				}
				_card_data_id = card_data_id;
				_item_ids = item_ids;
				_state = State.WaitOpenDeceideDialog;
			}

			/// <summary>
			/// 育成をやめる
			/// </summary>
			private void OnDeceideBack()
			{
				// Choosing No returns to Update with the stored card and materials left in place.
				// The next decide tap overwrites them.
				SoundManager.Instance.PlaySE(2);
				_state = State.Update;
			}

			/// <summary>
			/// 育成を実行する
			/// </summary>
			private void OnDeceideRun()
			{
				SoundManager.Instance.PlaySE(1);
				_state = State.OnDeceideRun;
			}

			/// <summary>
			/// 育成結果がでて、タップしたら
			/// </summary>
			private void OnResultOkTap()
			{
				// This callback is not gated by CanTap because the state is ResultUpdate while the
				// result is shown.
				SoundManager.Instance.PlaySE(2);
				_state = State.OnResultOkTap;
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
