/*
 * Shows the owned-card list and turns its sort, back, long-press and sell callbacks into states
 * that Update handles on the next frame. Sorting, card detail and selling each push a child stack
 * element on top of this one. Before each push the state is set back to Update, so this element is
 * ready for taps again once the child is popped. Back hides the list and pops this element. End
 * clears every callback.
 */
namespace OutGame.Equip
{
	using UI;
	using UI.Equip.Sort;

	namespace Main
	{
		/// <summary>
		/// 所持カード一覧 スタック要素
		/// </summary>
		public class HaveStackElement : EquipElement
		{
			private enum State
			{
				Init,
				WaitShow,
				Update,
				SortTap,
				SellDecideTap,
				CardLongPress,
				CloseTap,
				WaitHide,
				End,
			}

			/// <summary>長押しされたカードID</summary>
			private long _longpress_card_data_id;

			/// <summary>選択したカードIDs</summary>
			private long[] _sell_card_data_ids;

			/// <summary>状態</summary>
			private State _state = State.Update;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成者</param>
			public HaveStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			/// <summary>
			/// スタック要素が積まれた時に直ぐ呼ばれる
			/// </summary>
			public override void PushInit()
			{
				// Each push starts by showing the list again.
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
						EquipElement.HaveCardListIns.Show(false, 0);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						// All four callbacks are attached only once the list window is ready, so
						// no tap reaches this element while the list is opening.
						if (EquipElement.HaveCardListIns.ready)
						{
							EquipElement.HaveCardListIns.SetSortBtnCallback(SortTap);
							EquipElement.HaveCardListIns.SetBackBtnCallback(CloseTap);
							EquipElement.HaveCardListIns.SetCardDetailPressCallback(CardLongPress);
							EquipElement.HaveCardListIns.SetSellCardsCallback(SellCardsDecide);
							_state = State.Update;
						}
						break;
					case State.Update:
						// The back key goes through CloseTap, so the CanTap check and the sound
						// apply to it as well.
						if(SystemManager.downBackKey) { CloseTap(); }
						break;
					case State.SortTap:
						// The state is reset before the push so that this element resumes in
						// Update after SortStackElement is popped. Sorting defaults to Rarity
						// ascending if there is no list.
						_state = State.Update;
					
						CategoryType sort_category = CategoryType.Rarity;
						OrderType sort_order = OrderType.ASC;
						if (EquipElement.HaveCardListIns != null)
						{
							sort_category = EquipElement.HaveCardListIns.SortCategory;
							sort_order = EquipElement.HaveCardListIns.SortOrder;
						}

						EquipElement.SortWinIns.Init(sort_category, sort_order);
						_stack.Push(new SortStackElement(_stack, _owner));
						break;
					case State.CardLongPress:
						_state = State.Update;

					     // The detail window's sell button is turned off when the list is in Sell
					     // mode.
					     bool is_sell_btn_active = 
								(EquipElement.HaveCardListIns.GetMode() == UI.EquipHaveCardListWindow.Mode.Sell) 
								? false : true;
						 EquipElement.CardDateilWinIns.InitData(
						     _longpress_card_data_id,
							 is_sell_btn_active,
						     _owner.GetLoadCancelIns());	
						
						// DetailStackElement is pushed after InitData, so the detail window
						// already holds the long-pressed card.
						_stack.Push(new DetailStackElement(_stack, _owner));
						break;
					case State.CloseTap:
						// The sell callback is not cleared here. End clears it.
						EquipElement.HaveCardListIns.Show(true, 0);
						EquipElement.HaveCardListIns.SetSortBtnCallback(null);
						EquipElement.HaveCardListIns.SetBackBtnCallback(null);
                        EquipElement.HaveCardListIns.SetCardDetailPressCallback(null);
						_state = State.WaitHide;
						break;
					case State.SellDecideTap:
						// The state is reset before the push, and the stored IDs are handed to the
						// sell window first.
						_state = State.Update;

						EquipElement.SellCardWinIns.InitData(_sell_card_data_ids);

						_stack.Push(new SellCardStackElement(_stack, _owner));
						break;
					case State.WaitHide:	
						//Windowが消えてれば
						if (!EquipElement.HaveCardListIns.active)
						{
							_state = State.End;
						}
						break;
					case State.End:	
						// Unlike the grow element, this element has no error flow, so End always
						// pops it.
						_stack.Pop(this);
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
				// All five callbacks are cleared, so a list window reused later does not call back
				// into this element.
				EquipElement.HaveCardListIns.Show(true, 0);
				EquipElement.HaveCardListIns.SetSortBtnCallback(null);
				EquipElement.HaveCardListIns.SetBackBtnCallback(null);
				EquipElement.HaveCardListIns.SetCardDetailPressCallback(null);
				EquipElement.HaveCardListIns.SetSellCardsCallback(null);
			}



			/// <summary>
			/// 上に他のスタック要素が置かれて
			/// 上のが消えた時に呼ばれる
			/// </summary>
			public override void PeekInit()
			{
			}


			/// <summary>
			/// 並び替えボタンをタップ
			/// </summary>
			private void SortTap()
			{
				if (!CanTap())
				{
					return;
				}
				_state = State.SortTap;
			}
			/// <summary>
			/// 閉じボタンをタップ
			/// </summary>
			private void CloseTap()
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(2);
				_state = State.CloseTap;
			}


            /// <summary>
            /// カードを長押し
            /// </summary>
			private void CardLongPress(long card_data_id)
			{
				// The card ID is stored only if the tap is accepted, and it is used on the next
				// Update.
				if (!CanTap())
				{
					return;
				}
				_longpress_card_data_id = card_data_id;
				_state = State.CardLongPress;
			}


			/// <summary>
            /// カードを売却
            /// </summary>
		   private void SellCardsDecide(long[] sell_card_data_ids)
			{
				if (!CanTap())
				{
					return;
				}

				// A null selection is ignored. An empty array is still accepted and passed to the
				// sell window.
				if (sell_card_data_ids == null)
				{
					return;
				}

				_sell_card_data_ids = sell_card_data_ids;

				_state = State.SellDecideTap;
			}

			/// <summary>
			/// 押せるかどうか
			/// </summary>
			public override bool CanTap()
			{
				// While a child element is on top, this element stays in Update, so the outcome
				// then depends on the base class check.
				if (_state != State.Update) 
				{ 
					return false; 
				}

				return base.CanTap();
			}

		}

	}

}
