// Stands in for the project's missing OutGame.Equip.Main.SortStackElement: the element of the sort window.
namespace OutGame.Equip
{
	using UI.Equip.Sort;

	namespace Main
	{
		/// <summary>
		/// 並び替え スタック要素: decide sorts the list of the element below (owned, equip or
		/// costume list), then the window closes.
		/// </summary>
		public class SortStackElement : EquipElement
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

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public SortStackElement(StackManager stack, MainFlow owner)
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
						SortWinIns.Show(false, 0);
						_state = State.WaitShow;
						break;
					case State.WaitShow:
						if (SortWinIns.ready)
						{
							SortWinIns.SetDecideBtnCallback(OnDecideTap);
							SortWinIns.SetCloseBtnCallback(OnCloseTap);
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
						if (!SortWinIns.active)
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
				SortWinIns.Show(true, 0);
				SortWinIns.SetDecideBtnCallback(null);
				SortWinIns.SetCloseBtnCallback(null);
			}

			private void OnDecideTap(CategoryType category, OrderType order)
			{
				if (!CanTap())
				{
					return;
				}
				SoundManager.Instance.PlaySE(1);
				BaseElement pre = _stack.GetPreElement();
				if (pre is HaveStackElement)
				{
					HaveCardListIns.SetSort(category, order);
				}
				else if (pre is EquipStackElement)
				{
					EquipCardListIns.SetSort(category, order);
				}
				else if (pre is CosStackElement)
				{
					CostumeListWinIns.SetSort(category, order);
				}
				_state = State.CloseTap;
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
