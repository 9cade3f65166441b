// Shared by CosStackElement and EquipStackElement: the element of a card list that sends the character's deck.
namespace OutGame.Equip
{
	using Flow;
	using Caltenex.WebNetwork;

	namespace Main
	{
		/// <summary>
		/// カード一覧 スタック要素 (costume or equip list). The subclass names the window, sets its
		/// callbacks and builds the ApiUnitChangeDeck request of the pick.
		/// </summary>
		public abstract class CardListStackElement : WindowStackElement
		{
			/// <summary>
			/// Steps after a tap: sort, detail, or send the pick with ApiUnitChangeDeck on decide,
			/// then hide and pop (or leave the flow after an error).
			/// </summary>
			private enum Step
			{
				SortTap,
				CardLongPress,
				DecideTap,
				NetworkWait,
			}

			private Step _step;

			/// <summary>長押しされたカードID</summary>
			private long _longpress_card_data_id;

			private NetWorkUnitChangeDeckTask _task = null;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			protected CardListStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			/// <summary>Locks the list's input while the request runs.</summary>
			protected abstract void SetListLock(bool is_lock);

			/// <summary>Gives the sort window the list's sort.</summary>
			protected abstract void InitSort();

			/// <summary>The request of the pick for the character (it has slots).</summary>
			protected abstract ApiUnitChangeDeck CreateDeckApi(UserInfoManger.CHAR_DATA chara);

			/// <summary>After the deck was changed, before the list closes.</summary>
			protected virtual void OnDeckChanged()
			{
			}

			protected override void UpdateStep()
			{
				switch (_step)
				{
					case Step.SortTap:
						_state = State.Update;
						InitSort();
						_stack.Push(new SortStackElement(_stack, _owner));
						break;
					case Step.CardLongPress:
						_state = State.Update;
						CardDateilWinIns.InitData(_longpress_card_data_id, true, _owner.GetLoadCancelIns());
						_stack.Push(new DetailStackElement(_stack, _owner));
						break;
					case Step.DecideTap:
						{
							_state = State.Update;
							int chara_id = OutGameManager.Instance.getCurrentChara();
							UserInfoManger.CHAR_DATA chara = UserInfoManger.Instance.GetCharData(chara_id);
							if (chara.id == 0 || chara.cardSlots == null)
							{
								return;
							}
							ApiUnitChangeDeck api = CreateDeckApi(chara);
							_task = new NetWorkUnitChangeDeckTask(api);
							SetListLock(true);
							Send(api, _task);
							_step = Step.NetworkWait;
							_state = State.Step;
						}
						break;
					case Step.NetworkWait:
						if (NetworkEnded(_task))
						{
							SetListLock(false);
							if (!_task.IsNetworkSucessed)
							{
								_state = State.WaitOpenErrorDialog;
								return;
							}
							OnDeckChanged();
							_state = State.CloseTap;
						}
						break;
				}
			}

			/// <summary>Close hides the list; the request ends with the element.</summary>
			protected override void Close()
			{
				base.End();
			}

			public override void End()
			{
				Win.Show(true, 0);
				SetListLock(false);
				SetCallbacks(false);
				if (_task != null)
				{
					_task.Final();
				}
				_task = null;
			}

			/// <summary>The reply of the request, or NoReply while there is none.</summary>
			protected override ApiCore.ResponseCore Reply
			{
				get { return (_task != null && _task.GetApp() != null) ? _task.GetApp()._response : NoReply; }
			}

			/// <summary>control_code 0 stays on the list; other codes close it and leave the flow.</summary>
			protected override State StateAfterError()
			{
				return (_error_flow == FlowIDs.FlowID.Invalid) ? State.Update : State.CloseTap;
			}

			/// <summary>Sends the pick the subclass has kept (after its CanTap).</summary>
			protected void Decide()
			{
				SoundManager.Instance.PlaySE(1);
				_step = Step.DecideTap;
				_state = State.Step;
			}

			protected void OnSortTap()
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				_step = Step.SortTap;
				_state = State.Step;
			}

			protected void OnCardLongPress(long card_data_id)
			{
				if (!CanTap())
				{
					return;
				}
				_longpress_card_data_id = card_data_id;
				_step = Step.CardLongPress;
				_state = State.Step;
			}
		}
	}
}
