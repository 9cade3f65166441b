/*
 * Wraps a support panel with five buttons. Create fills six labels with fixed messages and caches
 * the buttons, and SetCallback1 to SetCallback5 then replace each button's click handler. Create
 * must run before any SetCallback call, because those methods use the cached buttons.
 */
namespace UI
{
	using UnityEngine;

	public class Option_SupportPanel : PanelBase
	{
		private UIButton _btn1 = null;
		private UIButton _btn2 = null;
		private UIButton _btn3 = null;
		private UIButton _btn4 = null;
		private UIButton _btn5 = null;

		public override void Create( GameObject go )
		{
			base.Create( go );

			global::OutGameMessage.setMsgData( _panel, "null_support/inquiry_base/Txt_inquiry", 189 );
			global::OutGameMessage.setMsgData( _panel, "null_support/com_btn_001/Txt_other_btn_001", 190  );
			global::OutGameMessage.setMsgData( _panel, "null_support/com_btn_002/Txt_other_btn_002", 191  );
			global::OutGameMessage.setMsgData( _panel, "null_support/com_btn_003/Txt_other_btn_003", 192  );
			global::OutGameMessage.setMsgData( _panel, "null_support/com_btn_005/Txt_other_btn_005", 193  );
			global::OutGameMessage.setMsgData( _panel, "null_support/com_btn_004/Txt_other_btn_004", 3687  );

			_btn1 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "null_support/com_btn_001" );
			_btn2 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "null_support/com_btn_002" );
			_btn3 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "null_support/com_btn_003" );
			// The fourth and fifth fields cross over: _btn4 is com_btn_005 and _btn5 is
			// com_btn_004, so SetCallback4 wires com_btn_005.
			_btn4 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "null_support/com_btn_005" );
			_btn5 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "null_support/com_btn_004" );

		}

		public void SetCallback1(EventDelegate.Callback callback)
		{
			// EventDelegate.Set replaces any handler already on the button, so calling this again
			// swaps the callback instead of adding a second one.
			EventDelegate.Set(_btn1.onClick, callback);
		}

		public void SetCallback2(EventDelegate.Callback callback)
		{
			EventDelegate.Set(_btn2.onClick, callback);
		}

		public void SetCallback3(EventDelegate.Callback callback)
		{
			EventDelegate.Set(_btn3.onClick, callback);
		}

		public void SetCallback4(EventDelegate.Callback callback)
		{
			EventDelegate.Set(_btn4.onClick, callback);
		}

		public void SetCallback5(EventDelegate.Callback callback)
		{
			EventDelegate.Set(_btn5.onClick, callback);
		}
	}
}
