// Stands in for the project's missing OutGame.Equip.Main.DetailStackElement: the element of the card detail window.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// カード詳細 スタック要素: back pops it, the grow button replaces it with the grow screen,
		/// and a tap on the card image opens the still art.
		/// </summary>
		public class DetailStackElement : EquipElement
		{
			private enum State
			{
				Init,
				WaitShow,
				Update,
				GrowTap,
				CardTap,
				BackTap,
				WaitHide,
				End,
			}

			private State _state = State.Update;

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
						CardDateilWinIns.Show(false, 0);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						if (CardDateilWinIns.ready)
						{
							CardDateilWinIns.SetBackBtnCallback(OnBackTap);
							CardDateilWinIns.SetDecideBtnCallback(OnGrowTap);
							CardDateilWinIns.SetCardTapCallback(OnCardTap);
							_state = State.Update;
						}
						break;
					case State.Update:
						if (SystemManager.downBackKey) { OnBackTap(); }
						break;
					case State.GrowTap:
						// The grow screen takes this element's place; it waits for the detail
						// window to be hidden before it pops back to the screen below.
						CardGrowWinIns.InitData(_card_data_id, _owner.GetLoadCancelIns());
						_stack.Pop(this);
						_stack.Push(new GrowStackElement(_stack, _owner));
						break;
					case State.CardTap:
						_state = State.Update;
						CardStillWinIns.InitData(_card_data_id, _owner.GetLoadCancelIns());
						_stack.Push(new StillStackElement(_stack, _owner));
						break;
					case State.BackTap:
						End();
						_state = State.WaitHide;
						break;
					case State.WaitHide:
						if (!CardDateilWinIns.active)
						{
							_state = State.End;
						}
						break;
					case State.End:
						_stack.Pop(this);
						break;
				}
			}

			public override void PopInit()
			{
				End();
			}

			public override void End()
			{
				CardDateilWinIns.Show(true, 0);
				CardDateilWinIns.SetBackBtnCallback(null);
				CardDateilWinIns.SetDecideBtnCallback(null);
				CardDateilWinIns.SetCardTapCallback(null);
			}

			private void OnBackTap()
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(2);
				_state = State.BackTap;
			}

			private void OnGrowTap(long card_data_id)
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				_card_data_id = card_data_id;
				_state = State.GrowTap;
			}

			private void OnCardTap(long card_data_id)
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				_card_data_id = card_data_id;
				_state = State.CardTap;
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
