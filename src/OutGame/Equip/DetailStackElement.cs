// OutGame.Equip.Main.DetailStackElement: the element of the card detail window.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// カード詳細 スタック要素: back pops it, the grow button replaces it with the grow screen,
		/// and a tap on the card image opens the still art.
		/// </summary>
		public class DetailStackElement : WindowStackElement
		{
			private enum Step
			{
				GrowTap,
				CardTap,
			}

			private Step _step;

			private long _card_data_id;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public DetailStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			protected override UI.PanelBase Win
			{
				get { return CardDateilWinIns; }
			}

			protected override void SetCallbacks(bool set)
			{
				CardDateilWinIns.SetBackBtnCallback(set ? OnCloseTap : null);
				CardDateilWinIns.SetDecideBtnCallback(set ? OnGrowTap : null);
				CardDateilWinIns.SetCardTapCallback(set ? OnCardTap : null);
			}

			protected override void UpdateStep()
			{
				switch (_step)
				{
					case Step.GrowTap:
						// The grow screen takes this element's place; it waits for the detail
						// window to be hidden before it pops back to the screen below.
						CardGrowWinIns.InitData(_card_data_id, _owner.GetLoadCancelIns());
						_stack.Pop(this);
						_stack.Push(new GrowStackElement(_stack, _owner));
						break;
					case Step.CardTap:
						_state = State.Update;
						CardStillWinIns.InitData(_card_data_id, _owner.GetLoadCancelIns());
						_stack.Push(new StillStackElement(_stack, _owner));
						break;
				}
			}

			private void OnGrowTap(long card_data_id)
			{
				OnCardStep(card_data_id, Step.GrowTap);
			}

			private void OnCardTap(long card_data_id)
			{
				OnCardStep(card_data_id, Step.CardTap);
			}

			private void OnCardStep(long card_data_id, Step step)
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				_card_data_id = card_data_id;
				_step = step;
				_state = State.Step;
			}
		}
	}
}
