// Stands in for the project's missing still-art element of the equip screen: the card's still art, closed by a tap.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// カードスチル スタック要素 (the caller has set the card with CardStillWinIns.InitData).
		/// </summary>
		public class StillStackElement : EquipElement
		{
			private enum State
			{
				Init,
				WaitShow,
				Update,
				CloseTap,
				WaitHide,
				End,
			}

			private State _state = State.Update;

			public StillStackElement(StackManager stack, MainFlow owner)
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
						CardStillWinIns.Show(false, 0);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						if (CardStillWinIns.ready)
						{
							CardStillWinIns.SetTapCallback(OnCloseTap);
							_state = State.Update;
						}
						break;
					case State.Update:
						if (SystemManager.downBackKey) { OnCloseTap(); }
						break;
					case State.CloseTap:
						End();
						_state = State.WaitHide;
						break;
					case State.WaitHide:
						if (!CardStillWinIns.active)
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
				CardStillWinIns.Show(true, 0);
				CardStillWinIns.SetTapCallback(null);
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
