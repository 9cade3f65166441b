/*
 * A popup that asks whether to spend diamonds to raise the card holder capacity. Create finds the
 * labels and buttons under the panel's "animation" node, sets the fixed texts from message ids,
 * and wires the two buttons to private handlers that forward to callbacks registered through
 * SetDecideBtnCallback and SetCancelBtnCallback. InitDataByUserData reads the user's holder count
 * and diamonds plus the key-value table limits, then fills the before/after counts and the cost
 * text, or returns false when no extension is possible. Show shows or hides the panel together
 * with a half-black backdrop, and uses _is_show to ignore repeated calls.
 */
using System.IO;
using UnityEngine;

namespace UI
{
	public class EquipExtendHaveNumWindow : PanelBase, Equip.IFinalReset
	{
		public EquipExtendHaveNumWindow(){}

		public override void Create(GameObject go)
		{
			// Clears callbacks, cached references and the shown flag left from an earlier Create
			// before the new lookups.
			Destroy();
			base.Create(go);

			if(_panel != null)
			{
				UIPanel panel = _panel.GetComponent<UIPanel>();
				if(panel != null)
				{
					// The panel depth is kept so Show can place the half-black backdrop one step
					// below this panel (_depth - 1).
					_depth = panel.depth;
				}
			}
			_extend_txt_label = _panel.transform.SearchAssignPass<UILabel>("animation/extend_txt");
			_num_after_label = _panel.transform.SearchAssignPass<UILabel>("animation/num_after");
			_num_before_label = _panel.transform.SearchAssignPass<UILabel>("animation/num_before");
			{
				UILabel label = _panel.transform.SearchAssignPass<UILabel>("animation/arrow");
				if(label != null)
				{
					OutGameMessage.setMsgData(label.gameObject, string.Empty, 4046);
				}
			}
			{
				UILabel label = _panel.transform.SearchAssignPass<UILabel>("animation/title_btn/Txt_index");
				if(label != null)
				{
                    OutGameMessage.setLabelMessage(label.gameObject, string.Empty, (ushort)DefaultMessage.EP6_PACK_INCREASE);
				}
			}
			//OKボタン
			_yes_btn = _panel.transform.SearchAssignPass<UIButton>("animation/title_btn/button_L");
			//キャンセルボタン
			UIButton cancel_btn = _panel.transform.SearchAssignPass<UIButton>("animation/title_btn/button_R");
			//OKボタンテキスト.
			UILabel yes_btn_text = _panel.transform.SearchAssignPass<UILabel>("animation/title_btn/button_L/text");
			if(yes_btn_text != null)
			{
                OutGameMessage.setLabelMessage(yes_btn_text.gameObject, string.Empty, (ushort)DefaultMessage.POPUP_I_YES);
			}
			//キャンセルボタンテキスト
			UILabel cancel_btn_text = _panel.transform.SearchAssignPass<UILabel>("animation/title_btn/button_R/text");
			if(cancel_btn_text != null)
			{
                OutGameMessage.setLabelMessage(cancel_btn_text.gameObject, string.Empty, (ushort)DefaultMessage.COM_NO);
			}
			if(_yes_btn != null)
			{
				EventDelegate.Add(_yes_btn.onClick, OnDecideBtnTap);
			}
			if(cancel_btn != null)
			{
				EventDelegate.Add(cancel_btn.onClick, OnCancelBtnTap);
			}
			// Starting as hidden lets the first Show(false) pass the guard in Show.
			_is_show = false;
		}

		public override void Destroy()
		{
			Reset();
			_cancel_btn_callback = null;
			_decide_btn_callback = null;

			_extend_txt_label = null;
			_num_after_label = null;
			_num_before_label = null;
			_yes_btn = null;
			_depth = 0;
			_is_show = false;
			base.Destroy();
		}

		public void Reset()
		{

		}

		public void FinalReset()
		{
			Reset();
		}

		/// <summary>
		/// 現在保持数・拡張カードの値を基に表示を更新.
		/// </summary>
        /// <returns>falseなら拡張不可.</returns>
		public bool InitDataByUserData()
		{
			Reset();

			TBdb._CommonKeyValueTableAccesser key_value = TBDBManager.Instance._commonKeyValueTableAccessor;
			// A missing table accessor returns false, the same result as "cannot extend", so the
			// caller cannot tell the two apart.
			if(key_value == null)
			{
                return false;
			}

			long user_diamond_num = UserInfoManger.Instance.GetDiamond();
			int CARD_EXTEND_DIAMOND = key_value.get_value((uint)KeyValueTable.EnumType.CARD_EXTEND_DIAMOND);
			int user_cardholder_num = (int)(UserInfoManger.Instance.GetUserData().cardHolderNum);
			int CARD_EXTEND_NUM = key_value.get_value((uint)KeyValueTable.EnumType.CARD_EXTEND_NUM);
			int CARD_EXTEND_MAX = key_value.get_value((uint)KeyValueTable.EnumType.CARD_EXTEND_MAX);


			// A holder already at or above the maximum cannot be extended.
			if(user_cardholder_num >= CARD_EXTEND_MAX)
			{
                return false;
			}

			// 拡張後の保持数
			int user_extended_cardholder_num = user_cardholder_num + CARD_EXTEND_NUM;
			// The extension is all or nothing: with CARD_EXTEND_NUM 10 and MAX 100, a count of 90
			// gives 100 and is allowed, while 95 gives 105 and is refused, even though 5 slots
			// remain.
			if(user_extended_cardholder_num > CARD_EXTEND_MAX)
			{
				return false;
			}

			//カード拡張テキスト.
			if(_num_before_label != null)
			{
				_num_before_label.text = user_cardholder_num.ToString();
			}
			if(_num_after_label != null)
			{
				_num_after_label.text = user_extended_cardholder_num.ToString();
			}
			bool is_yes_btn_enabled = true;
			// Too few diamonds only disables the yes button, and the method still returns true, so
			// the dialog can open with the counts filled in but no way to confirm.
			if(user_diamond_num < CARD_EXTEND_DIAMOND)
			{
				is_yes_btn_enabled = false;
			}
			if(_yes_btn != null)
			{
				_yes_btn.isEnabled = is_yes_btn_enabled;
			}
			if(_extend_txt_label != null)
			{
				// Message 4479 is formatted with the diamond cost and the maximum count.
				OutGameMessage.setLabelMessage(_extend_txt_label.gameObject, string.Empty, OutGameMessage.getMsgData(4479, new object[]{CARD_EXTEND_DIAMOND, CARD_EXTEND_MAX}));
			}
			return true;
		}

		public override void Show(bool hide = false, int option = 0)
		{
			// Acts only on a real change. From hidden, Show(false) plays the backdrop in and sets
			// _is_show to true, and a second Show(false) then fails the test and is ignored.
			// Show(true) works the same way in the other direction.
			if(_is_show == hide)
			{
				if(false == hide)
				{
					// 背面にハーフブラック再生
					UIDialogManager.Instance.HalfBlackPlayInAnime(_depth - 1);					
				}
				else
				{
					// 背面のハーフブラック再生
					UIDialogManager.Instance.HalfBlackPlayOutAnime();
				}

				base.Show(hide, option);
				_is_show = !hide;
			}				
		}

		public override void Update()
		{
			base.Update();
		}

		public void SetDecideBtnCallback(VoidDelegateCallback callback)
		{
			_decide_btn_callback = callback;
		}

		public void SetCancelBtnCallback(VoidDelegateCallback callback)
		{
			_cancel_btn_callback = callback;
		}

		/// <summary>
		/// YesBtnTouch
		/// </summary>
		private void OnDecideBtnTap()
		{
			if(_decide_btn_callback != null)
			{
				_decide_btn_callback();
			}
		}

		/// <summary>
		/// NoBtnTouch
		/// </summary>
		private void OnCancelBtnTap()
		{
			if(_cancel_btn_callback != null)
			{
				_cancel_btn_callback();
			}
		}

		/// <summary>
		/// Either callback may be unset, so the tap handlers check for null before calling it.
		/// </summary>
		private VoidDelegateCallback _cancel_btn_callback;		//!< キャンセルボタン時コールバック.
		private VoidDelegateCallback _decide_btn_callback;		//!< 決定ボタン時コールバック.
		private int _depth;
		private UILabel _extend_txt_label;
		private UILabel _num_after_label;
		private UILabel _num_before_label;
		private UILabel arrow_label;
		private UIButton _yes_btn;
		private bool _is_show;
	}
}
