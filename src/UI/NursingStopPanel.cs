/*
 * Wraps the panel's one "btn" button: Create finds it, SetButton attaches the click callback, and
 * setBtnEnabled toggles it. Create must run before the other two.
 */
using UnityEngine;
using brivovio;

namespace UI
{
	//お風呂洗浄のストップボタンパネル
	public class NursingStopPanel : PanelBase
	{
		private UIButton _btnSelect;
		private EventDelegate	_evBtn;
		
		public NursingStopPanel() : base()
		{
		}
		
		public override void Create( GameObject go )
		{
			base.Create( go );

			//戻るボタン
			var obj = TBmonoBehaviour.SearchAssignPass( _panel.transform, "btn" );
			_btnSelect = obj.GetComponent<UIButton>();
			obj.AddComponent<TBUIButtonAssistant>();
		}

		public void setBtnEnabled( bool sw )
		{
			_btnSelect.enabled = sw;
			// A disabled button is dimmed to half-grey instead of being hidden.
			float c = sw ? 1.0f : 0.5f;
			_btnSelect.defaultColor = new Color( c, c, c );
		}

		public void SetButton( EventDelegate.Callback click )
		{
			_evBtn = EventDelegate.Set( _btnSelect.onClick, click );
		}
		
	}
}
