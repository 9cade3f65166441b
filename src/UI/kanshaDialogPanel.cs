/*
 * Shows the reward dialog that follows the thanks sequence and hands control back to ThanksFlow
 * when it is closed. Create fills the fixed texts and wires the close button. setFlowInstance then
 * fills in the character name and the reward icon, and it arms closing. Create must run first,
 * because every lookup goes through the "animation" object it finds. Both the close button and the
 * back key go through closeButtonCallback, which does nothing until setFlowInstance has stored a
 * flow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OutGame.Thanks;
using Caltenex.WebNetwork;
using brivovio;

namespace UI
{
	/**
	 * 感謝ダイアログ
	 */
	public class KanshaDialogPanel : PanelBase
	{
		private ThanksFlow _thanksFlow = null;			// フローインスタンス
		private	bool	_panelRun = false;
		private int _charaId = 0;								// キャラクターＩＤ
		private NwoThankTimeData _thank_time = null;
		private GameObject _animation = null;
		private UIButton _button = null;
		
		/**
		 * コンストラクタ
		 */
		public	KanshaDialogPanel() : base()
		{
		}
		
		/**
		 *	Panel生成
		 *	@param	go	生成対象のObject
		 */
		public override void Create(GameObject go)
		{
			base.Create(go);
			
			// Every later label and icon lookup in setFlowInstance and setItem starts from this
			// object.
			_animation = TBmonoBehaviour.SearchAssignPass(_panel.transform, "animation");
			
			// テキストメッセージ
			OutGameMessage.setMsgData(_animation, "Txt_index", 4001);
			OutGameMessage.setMsgData(_animation, "button/text", 318);
			
			_button = TBmonoBehaviour.SearchAssignPass<UIButton>(_animation.transform, "button");
			// EventDelegate.Set replaces any handlers already on the button instead of adding to
			// them.
			EventDelegate.Set(_button.onClick, closeButtonCallback);
			
			// Closing stays disarmed until setFlowInstance runs.
			_panelRun = false;
		}
		
		/**
		 *	ThanksFlowInstanceSet
		 *	@param	thanksFlow		ThanksFlowInstance
		 */
		public void setFlowInstance(ThanksFlow thanksFlow, NwoThankTimeData thank_time)
		{
			_thanksFlow = thanksFlow;
			_thank_time = thank_time;
			
			// The character is taken from OutGameManager's current character, not from thank_time,
			// and its name is a message id that is resolved through the message table.
			int _charaId = TBsingleton<OutGameManager>.Instance.getCurrentChara();
			int _charaName = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(_charaId);
			string _charaNameLabel = OutGameMessage.getMsgData(_charaName);
			
			// テキストメッセージ
			OutGameMessage.setMsgData(_animation, "Txt_char", 4002, _charaNameLabel);
			OutGameMessage.setMsgData(_animation, "Txt_sub", 4004);
			
			// Quantities from every entry are added up, but only entry 0's category and id pick
			// the icon. For example, entries of 3 and 2 show "×5" with the first entry's icon.
			List<NwoRewardItemData> _rewardItemList = thank_time.reward_item_list;
			// With a null or empty list no icon is set, and icn_item keeps whatever state the
			// prefab gave it.
			if(_rewardItemList != null && 0 < _rewardItemList.Count)
			{
				int _item_x = 0;
				
				for(int n=0; n<_rewardItemList.Count; n++)
				{
					_item_x += _rewardItemList[n].item_num;
				}
				
				setItem(_animation, _rewardItemList[0].category_id, _rewardItemList[0].item_id, _item_x);
			}
			
			_panelRun = true;
		}
		
		/**
		 *	毎フレームActionの取得
		 */
		public override void Update()
		{
			base.Update();
			
			if(active)
			{
				// The back key takes the same path as the close button, including its guard.
				if(SystemManager.downBackKey)
				{
					closeButtonCallback();
				}
			}
		}
		
		/**
		 *	Panel削除
		 */
		public override void Destroy()
		{
			base.Destroy();
		}
		
		/**
		 * ボタン：閉じる
		 */
		private void closeButtonCallback()
		{
			// A click that arrives before setFlowInstance has run falls through here without sound
			// or exit.
			if(_panelRun && _thanksFlow != null)
			{
				// 戻る
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
				_thanksFlow.kanshaExit();
			}
		}
		
		/**
		 * アイテムのセット
		 */
		private void setItem(GameObject panelObj, int categoryId, int itemId, int itemNum)
		{
			// A zero or negative item id shows nothing.
			if(itemId != 0 && 0 < itemId)
			{
				// Categories that are not listed below match no case, so nothing is shown for
				// them.
				switch((NwoRewardCategory)categoryId)
				{
					case NwoRewardCategory.ITEM:		// アイテム
					case NwoRewardCategory.ITEM_BAG_1:		// アイテム袋（小）
					case NwoRewardCategory.ITEM_BAG_2:		// アイテム袋（中）
					case NwoRewardCategory.ITEM_BAG_3:		// アイテム袋（大）
					case NwoRewardCategory.ITEM_BAG_4:		// アイテム袋（特大）
					case NwoRewardCategory.ITEM_MIX:		// アイテム袋（選択）
					{
						// Ids at or beyond the item table size are skipped, which leaves the icon
						// and the name unchanged.
						if(itemId < TBsingleton<TBDBManager>.Instance._itemParamAccessor.GetSize())
						{
							GameObject icnItem = TBmonoBehaviour.SearchAssignPass(panelObj.transform, "icn_item");
							icnItem.SetActive(true);
							
							UISprite sprite = icnItem.GetComponent<UISprite>();
							sprite.spriteName = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(itemId);
							
							// The same quantity text is written to both number labels.
							string _boxNumber = "×" + itemNum;
							OutGameMessage.setMsgData(panelObj, "icn_item/number_1", _boxNumber);
							OutGameMessage.setMsgData(panelObj, "icn_item/number_2", _boxNumber);
							
							int _itemName = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_name(itemId);
							string _itemNameLabel = OutGameMessage.getMsgData(_itemName);
							OutGameMessage.setMsgData(panelObj, "Txt_itemName", _itemNameLabel);
						}
					}	break;
				}
			}
		}
	}
}
