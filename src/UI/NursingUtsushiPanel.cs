/*
 * Wraps a panel with one button. Create caches the button and attaches the helper component, and
 * SetButton later replaces the button's click handler.
 */
namespace UI
{

	using OutGame;
	using UnityEngine;

	/// <summary>
	/// パネル：お世話状態
	/// </summary>
	public class NursingUtsushiPanel : PanelBase
	{
		private UIButton _btnSelect  = null;
		private EventDelegate _evBtn = null;

		//------------------------------------------------------

		/// <summary>
		/// 生成
		/// </summary>
		public override void Create( GameObject go )
		{
			base.Create( go );
			var obj = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform ,"utusihude_button" );
			_btnSelect = obj.GetComponent<UIButton>();
			obj.AddComponent<brivovio.TBUIButtonAssistant>();

			// The HP label is filled once here, with message 7579 and argument 1, and nothing in
			// this class updates it again.
			OutGameMessage.setMsgData( _panel, "HP/text", 7579, 1);
		}

		/// <summary>
		/// ボタンコールバック設定
		/// </summary>
		/// <param name="click">ボタン選択時のコールバック</param>
		public void SetButton( EventDelegate.Callback click )
		{
			_evBtn = EventDelegate.Set( _btnSelect.onClick, click );
		}
	}
}
