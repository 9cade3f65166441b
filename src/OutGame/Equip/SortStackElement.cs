// OutGame.Equip.Main.SortStackElement: the element of the sort window.
namespace OutGame.Equip
{
	using UI.Equip.Sort;

	namespace Main
	{
		/// <summary>
		/// 並び替え スタック要素: decide sorts the list of the element below (owned, equip or
		/// costume list), then the window closes.
		/// </summary>
		public class SortStackElement : WindowStackElement
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public SortStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			protected override UI.PanelBase Win
			{
				get { return SortWinIns; }
			}

			protected override void SetCallbacks(bool set)
			{
				SortWinIns.SetDecideBtnCallback(set ? OnDecideTap : null);
				SortWinIns.SetCloseBtnCallback(set ? OnCloseTap : null);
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
		}
	}
}
