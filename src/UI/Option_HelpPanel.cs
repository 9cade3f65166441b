/*
 * Wraps a help panel with two buttons. Create fills four labels with fixed messages and caches
 * both buttons, and SetCallback1 and SetCallback2 then replace their click handlers.
 */
namespace UI
{
	using UnityEngine;

	public class Option_HelpPanel : PanelBase
	{
		private UIButton _btn1 = null;
		private UIButton _btn2 = null;

		public override void Create( GameObject go )
		{
			base.Create( go );

			global::OutGameMessage.setMsgData( _panel, "null_help/inquiry_base/Txt_inquiry", 194 );
			global::OutGameMessage.setMsgData( _panel, "null_help/com_btn_001/Txt_other_btn_001", 195 );
			global::OutGameMessage.setMsgData( _panel, "null_help/help_base/Txt_help", 209 );
			global::OutGameMessage.setMsgData( _panel, "null_help/Scroll View/Grid/com_btn_001/Txt_other_btn_001", 228 );

			_btn1 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "null_help/com_btn_001" );
			// Both buttons have the object name com_btn_001 and differ only by parent path; _btn2
			// is the one inside the scroll view grid.
			_btn2 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "null_help/Scroll View/Grid/com_btn_001" );


		}

		public void SetCallback1(EventDelegate.Callback callback)
		{
			EventDelegate.Set(_btn1.onClick, callback);
		}

		public void SetCallback2(EventDelegate.Callback callback)
		{
			EventDelegate.Set(_btn2.onClick, callback);
		}
	}
}
