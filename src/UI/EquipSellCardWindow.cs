/*
 * Confirmation window for selling a set of cards for the coin item. InitData checks each card,
 * adds up their sell prices and finds the highest rarity. It then shows the coin count before and
 * after, with the after value capped at the stock limit, and picks one of two messages by a rarity
 * threshold. The decide callback receives the same array given to InitData.
 */
using UnityEngine;
using brivovio;
using UI.Equip;

namespace UI
{
	public class EquipSellCardWindow : ItemBaseWindow,IFinalReset
	{
		public delegate void SellCardsCallback (long[] card_data_ids);

		VoidDelegateCallback _cancel_btn_callback;
		SellCardsCallback _decide_btn_callback;
		
		/// <summary>
		/// Holds the caller's array itself, not a copy.
		/// </summary>
		long[] _card_data_ids;

		public EquipSellCardWindow ()
		{
			;
		}
		
		public override void Create (GameObject go)
		{
			base.Create (go);

			OutGameMessage.setLabelMessage(_title_label.gameObject, string.Empty, OutGameMessageIndexer.MENU_EQUIP4471);
			OutGameMessage.setLabelMessage(_yes_btn_name_label.gameObject, string.Empty, OutGameMessageIndexer.SERVICE1);
			OutGameMessage.setLabelMessage(_no_btn_name_label.gameObject, string.Empty, OutGameMessageIndexer.MENU_EQUIP186);
			OutGameMessage.setMsgData(_item_num_x_label.gameObject, string.Empty, OutGameMessageIndexer.MENU_EQUIP4051);
			OutGameMessage.setMsgData(_arrow_label.gameObject, string.Empty, OutGameMessageIndexer.MENU_EQUIP_4681);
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
			_card_data_ids = null;
			
			return;
		}
		
		public void FinalReset ()
		{
			Reset ();
			
			return;
		}

		/// <summary>
		/// カードを売却するウィンドウ
		/// </summary>
		public bool InitData (long[] target_card_data_ids)
		{
			Reset ();

			_card_data_ids = target_card_data_ids;
			// Only null is rejected here; an empty array returns true with a sum of 0, but
			// OnDecideBtnTap then never calls back.
			if (_card_data_ids == null) {
				return false;
			}

			long sell_price_sum = 0;
			int max_rarity = 0;

			// Any card that fails a check returns false before the labels are touched.
			for (int i=0; i<_card_data_ids.Length; i++) {
				long cur_data_id = _card_data_ids[i];
				UserInfoManger.CARD_DATA card_data = TBsingleton<UserInfoManger>.Instance.GetCardDataByDataid (cur_data_id);
				if (card_data == null) {
					return false;
				}

				if (card_data.dataId == 0) {
					return false;
				}
				
				if (TBsingleton<TBDBManager>.Instance._cardParamAccessor == null) {
					return false;
				}
				
				// The lid must index into the card parameter table.
				if (card_data.lid < 0 || card_data.lid >= TBsingleton<TBDBManager>.Instance._cardParamAccessor.GetSize ()) {
					return false;
				}
				
				int sell_price = CardUtility.GetSellPrice (card_data.lid, card_data.totalExp, card_data.tp);
				// A negative price from CardUtility.GetSellPrice aborts the whole window.
				if (sell_price < 0) {
					return false;
				}
				sell_price_sum	+= sell_price;
				
				int rarity = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_rarity (card_data.lid);
				if (rarity > max_rarity) {
					max_rarity = rarity;
				}
			}

			// アイテムのアイコン設定
			if (_item_icon_sp != null) {
				string icon_sprite = string.Empty;
				
				if (TBsingleton<TBDBManager>.Instance._itemParamAccessor != null) {
					icon_sprite = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName ((int)ItemSys.ITEM_LID.IL_BRILLIANCE_COIN);
				}
				_item_icon_sp.spriteName = icon_sprite;
			}
			
			// アイテム数景品
			int now_item_count = TBsingleton<UserInfoManger>.Instance.GetItemNum ((int)ItemSys.ITEM_LID.IL_BRILLIANCE_COIN);
			int stock_limit = 0;
			
			if (TBsingleton<TBDBManager>.Instance._itemParamAccessor != null) {
				stock_limit = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_stockLimit ((int)ItemSys.ITEM_LID.IL_BRILLIANCE_COIN);
			}

			// Example: 900 coins, a sum of 300 and a limit of 1000 give 1200, shown as 1000.
			long is_next = now_item_count + sell_price_sum;
			if (is_next > stock_limit) {
				is_next = stock_limit;
			}
			
			if (_num_before_label != null) {
				_num_before_label.text = now_item_count.ToString ();
			}

			if (_num_after_label != null) {
				_num_after_label.text = is_next.ToString ();
			}
			
			// The message gets the card count and the price sum.
			int value = target_card_data_ids.Length;
			int require_rarity_for_disasemble = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value ((int)CommonKeyIndexer.DISASSEMBLE_RARITY);
			// When the highest rarity reaches the DISASSEMBLE_RARITY value, the message also shows
			// that threshold.
			if (max_rarity >= require_rarity_for_disasemble) {
				OutGameMessage.setLabelMessage (_exchange_txt_label.gameObject, string.Empty, OutGameMessage.getMsgData (OutGameMessageIndexer.MENU_EQUIP4473, value, sell_price_sum, require_rarity_for_disasemble));
			} else {
				OutGameMessage.setLabelMessage (_exchange_txt_label.gameObject, string.Empty, OutGameMessage.getMsgData (OutGameMessageIndexer.MENU_EQUIP4472, value, sell_price_sum));
			}

			return true;
		}
		
		public void SetDecideBtnCallback (SellCardsCallback callback)
		{
			_decide_btn_callback = callback;
			
			return;
		}
		
		public void SetCancelBtnCallback (VoidDelegateCallback callback)
		{
			_cancel_btn_callback = callback;
			
			return;
		}
		
		protected override void OnDecideBtnTap ()
		{
			// Fires only with a non-empty card list.
			if (_decide_btn_callback != null && _card_data_ids != null && _card_data_ids.Length > 0) {
				_decide_btn_callback (_card_data_ids);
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
