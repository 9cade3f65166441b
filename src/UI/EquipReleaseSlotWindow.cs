/*
 * Confirmation window showing how many slot-expansion items it costs to open the current
 * character's first slot that holds -1. InitData fills the item icon, the counts before and after
 * and the cost message, and returns false when the character, its slots or a cost cannot be found.
 * The decide button is disabled when the user holds too few items. Decide and cancel taps go to
 * callbacks set by the owner, with decide receiving the id stored by InitData.
 */
using UnityEngine;
using brivovio;
using UI.Equip;

namespace UI
{
	public class EquipReleaseSlotWindow : ItemBaseWindow,IFinalReset
	{
		public delegate void CharaCallback (ulong chara_data_id);

		VoidDelegateCallback _cancel_btn_callback;
		CharaCallback _decide_btn_callback;
		
		/// <summary>
		/// Id handed to the decide callback; InitData stores it but reads slot data from the
		/// current character instead.
		/// </summary>
		ulong _chara_data_id;

		public EquipReleaseSlotWindow ()
		{
			;
		}
		
		public override void Create (GameObject go)
		{
			base.Create (go);
			
			// Fixed texts for the base window's labels.
			OutGameMessage.setLabelMessage(_title_label.gameObject, string.Empty, OutGameMessageIndexer.MENU_EQUIP4465);
			OutGameMessage.setLabelMessage(_yes_btn_name_label.gameObject, string.Empty, OutGameMessageIndexer.MENU_EQUIP4467);
			OutGameMessage.setLabelMessage(_no_btn_name_label.gameObject, string.Empty, OutGameMessageIndexer.MENU_EQUIP186);
			OutGameMessage.setMsgData(_item_num_x_label.gameObject, string.Empty, OutGameMessageIndexer.MENU_EQUIP4051);
			OutGameMessage.setMsgData(_arrow_label.gameObject, string.Empty, OutGameMessageIndexer.MENU_EQUIP4046);
		}

		public override void Destroy ()
		{
			Reset ();

			_cancel_btn_callback = null;
			_decide_btn_callback = null;
			
			base.Destroy ();
			
			return;
		}

		public void Reset ()
		{
			_chara_data_id = 0;

			return;
		}

		public void FinalReset ()
		{
			Reset ();
			
			return;
		}

		/// <summary>
		/// キャラクター枠の開放ウィンドウ
		/// </summary>
		public bool InitData (ulong chara_data_id)
		{
			Reset ();

			_chara_data_id = chara_data_id;

			// アイテムのアイコン設定
			if (_item_icon_sp != null) {
				string icon_sprite = string.Empty;
				
				if (TBsingleton<TBDBManager>.Instance._itemParamAccessor != null) {
					icon_sprite = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName ((int)ItemSys.ITEM_LID.IL_CARD_SLOT_EXPAND);
				}
				_item_icon_sp.spriteName = icon_sprite;
			}

			// 消費前の所持数
			int before_count = TBsingleton<UserInfoManger>.Instance.GetItemNum ((int)ItemSys.ITEM_LID.IL_CARD_SLOT_EXPAND);
			if (_num_before_label != null) {
				_num_before_label.text = before_count.ToString ();
			}
			
			//スロットの開放状態を取得
			OutGameManager out_game = TBsingleton<OutGameManager>.Instance;
			int cur_chara = out_game.getCurrentChara ();

			UserInfoManger.CHAR_DATA cur_chara_data = TBsingleton<UserInfoManger>.Instance.GetCharData (cur_chara);
			// Failing returns come after the icon and before-count are already written.
			if (cur_chara_data.id == 0) {
				return false;
			}

			if (cur_chara_data.cardSlots == null) {
				return false;
			}
			
			// The first slot holding -1 is the one to open; if none does, the index stays -1,
			// GetReleaseItemNum returns -1 and InitData returns false.
			int release_slot_index = -1;
			for (int i=0; i<cur_chara_data.cardSlots.Length; i++) {
				if (cur_chara_data.cardSlots [i] == -1) {
					release_slot_index = i;
					break;
				}
			}

			int use_item_num = GetReleaseItemNum (release_slot_index);
			if (use_item_num < 0) {
				return false;
			}

			// Example: holding 3 items with a cost of 5 gives -2, so the decide button is disabled
			// and the after-count shows 0.
			int after_count = before_count - use_item_num;
			if (after_count < 0) {
				_yes_btn.isEnabled = false;
				after_count = 0;
			} else {
				_yes_btn.isEnabled = true;
			}

			if (_num_after_label != null) {
				_num_after_label.text = after_count.ToString ();
			}

			OutGameMessage.setLabelMessage (_exchange_txt_label.gameObject, string.Empty, OutGameMessage.getMsgData (OutGameMessageIndexer.MENU_EQUIP4466, use_item_num));
			
			return true;
		}

		/// <summary>
		/// Cost of opening slot index 0 to 4, read from the five BREAK_CARDSLOT common keys in
		/// order, so index 2 reads BREAK_CARDSLOT_03; -1, a missing table or an index of 5 or more
		/// gives -1.
		/// </summary>
		public static int GetReleaseItemNum (int slot_index)
		{
			if (slot_index == -1) {
				return -1;
			}

			if (TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor == null) {
				return -1;
			}

			int[] item_nums = new int[] {
				TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value ((int)CommonKeyIndexer.BREAK_CARDSLOT_01),
				TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value ((int)CommonKeyIndexer.BREAK_CARDSLOT_02),
				TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value ((int)CommonKeyIndexer.BREAK_CARDSLOT_03),
				TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value ((int)CommonKeyIndexer.BREAK_CARDSLOT_04),
				TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value ((int)CommonKeyIndexer.BREAK_CARDSLOT_05) 
			};

			if (slot_index >= item_nums.Length) {
				return -1;
			}

			return item_nums [slot_index];
		}

		public void SetDecideBtnCallback (CharaCallback callback)
		{
			_decide_btn_callback = callback;
			
			return;
		}
		
		public void SetCancelBtnCallback (VoidDelegateCallback callback)
		{
			_cancel_btn_callback = callback;
			
			return;
		}
		
		/// <summary>
		/// Passes the id stored by InitData, which is 0 after Reset.
		/// </summary>
		protected override void OnDecideBtnTap ()
		{
			if (_decide_btn_callback != null) {
				_decide_btn_callback (_chara_data_id);
			}
			
			return;
		}
		
		protected override void OnCancelBtnTap ()
		{
			if (_cancel_btn_callback != null) {
				_cancel_btn_callback ();
			}
			
			return;
		}
	}
}
