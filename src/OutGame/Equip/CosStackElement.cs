// OutGame.Equip.Main.CosStackElement: the element of the costume card list.
namespace OutGame.Equip
{
	using Caltenex.WebNetwork;

	namespace Main
	{
		/// <summary>
		/// コスチューム一覧 スタック要素: the picked costume card is sent with the current slots.
		/// </summary>
		public class CosStackElement : CardListStackElement
		{
			/// <summary>決定されたコスチュームカードID (0: 外す)</summary>
			private long _decide_card_data_id;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public CosStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			/// <summary>
			/// The costume list window is the panel this element drives.
			/// </summary>
			protected override UI.PanelBase Win
			{
				get { return CostumeListWinIns; }
			}

			/// <summary>
			/// With set false every handler becomes null, so the window stops calling into this
			/// element.
			/// </summary>
			protected override void SetCallbacks(bool set)
			{
				CostumeListWinIns.SetBackBtnCallback(set ? OnCloseTap : null);
				CostumeListWinIns.SetDecideBtnCallback(set ? OnDecideTap : null);
				CostumeListWinIns.SetSortBtnCallback(set ? OnSortTap : null);
				CostumeListWinIns.SetCardLongPressCallback(set ? OnCardLongPress : null);
			}

			protected override void SetListLock(bool is_lock)
			{
				CostumeListWinIns.SetLock(is_lock);
			}

			protected override void InitSort()
			{
				SortWinIns.Init(CostumeListWinIns.SortCategory, CostumeListWinIns.SortOrder);
			}

			/// <summary>
			/// Sends the character's current slots unchanged, plus the picked costume. For example,
			/// slots {12, 0, 34} become "12,0,34".
			/// </summary>
			protected override ApiUnitChangeDeck CreateDeckApi(UserInfoManger.CHAR_DATA chara)
			{
				string[] ids = new string[chara.cardSlots.Length];
				for (int i = 0; i < ids.Length; i++)
				{
					ids[i] = chara.cardSlots[i].ToString();
				}
				return new ApiUnitChangeDeck(chara.id, _decide_card_data_id, string.Join(",", ids));
			}

			/// <summary>
			/// Taps are ignored while CanTap is false.
			/// </summary>
			private void OnDecideTap(long card_data_id)
			{
				if (!CanTap())
				{
					return;
				}
				// Stored before Decide, because CreateDeckApi reads it when the request is built.
				// A value of 0 takes the costume off.
				_decide_card_data_id = card_data_id;
				Decide();
			}
		}
	}
}
