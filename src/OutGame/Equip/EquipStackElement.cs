// OutGame.Equip.Main.EquipStackElement: the element of the card list that fills the equip slots.
namespace OutGame.Equip
{
	using Caltenex.WebNetwork;

	namespace Main
	{
		/// <summary>
		/// 装備カード一覧 スタック要素: the five slots the player filled are sent with the current
		/// costume card.
		/// </summary>
		public class EquipStackElement : CardListStackElement
		{
			/// <summary>決定されたスロットのカードIDs</summary>
			private long[] _decide_card_data_ids;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public EquipStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			protected override UI.PanelBase Win
			{
				get { return EquipCardListIns; }
			}

			protected override void SetCallbacks(bool set)
			{
				EquipCardListIns.SetBackBtnCallback(set ? OnCloseTap : null);
				EquipCardListIns.SetDecideBtnCallback(set ? OnDecideTap : null);
				EquipCardListIns.SetSortBtnCallback(set ? OnSortTap : null);
				EquipCardListIns.SetCardLongPressCallback(set ? OnCardLongPress : null);
			}

			protected override void SetListLock(bool is_lock)
			{
				EquipCardListIns.SetLock(is_lock);
			}

			protected override void InitSort()
			{
				SortWinIns.Init(EquipCardListIns.SortCategory, EquipCardListIns.SortOrder);
			}

			protected override ApiUnitChangeDeck CreateDeckApi(UserInfoManger.CHAR_DATA chara)
			{
				// The window reports -1 for a slot without a card, locked or not; the
				// server takes -1 for locked and 0 for empty.
				string[] ids = new string[_decide_card_data_ids.Length];
				for (int i = 0; i < ids.Length; i++)
				{
					long id = _decide_card_data_ids[i];
					if (id <= 0)
					{
						id = (i < chara.cardSlots.Length && chara.cardSlots[i] != -1) ? 0 : -1;
					}
					ids[i] = id.ToString();
				}
				return new ApiUnitChangeDeck(chara.id, chara.costumeCardDataId, string.Join(",", ids));
			}

			protected override void OnDeckChanged()
			{
				EquipCardListIns.ResetPramaterBase();
			}

			private void OnDecideTap(long[] card_data_ids)
			{
				if (!CanTap() || card_data_ids == null)
				{
					return;
				}
				_decide_card_data_ids = card_data_ids;
				Decide();
			}
		}
	}
}
