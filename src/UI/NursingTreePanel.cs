/*
 * Wraps a panel with one button, found by the name "btn". Create caches the button and adds the
 * helper component, and SetButton then replaces the button's click handler with the given
 * callback. SetButton depends on Create having run first.
 */
namespace UI
{

	using OutGame;
	using UnityEngine;

	/// <summary>
	/// パネル：お世話状態
	/// </summary>
	public class NursingTreePanel : PanelBase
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
			var obj = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform ,"btn" );
			_btnSelect = obj.GetComponent<UIButton>();
			obj.AddComponent<brivovio.TBUIButtonAssistant>();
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
