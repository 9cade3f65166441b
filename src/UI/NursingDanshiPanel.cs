/*
 * Wraps a single selection button on a panel. Create finds the button, adds the button assistant
 * and switches off its 'new' and 'count' children, and SetButton attaches the click handler.
 */
using UnityEngine;

namespace UI
{
	public class NursingDanshiPanel : PanelBase
	{
		public NursingDanshiPanel () : base ()
		{
		}

		/**
		 *	Initialize Panel.
		 */
		public override void Create( UnityEngine.GameObject go )
		{
			base.Create(go);

			GameObject button = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform, "danshi_sentaku_button" );
			_btnSelect = button.GetComponent<UIButton>();
			button.AddComponent< brivovio.TBUIButtonAssistant >();

			OutGameMessage.setGameObjectOff(button, "new");
			OutGameMessage.setGameObjectOff(button, "count");
		}

		public void SetButton( EventDelegate.Callback click )
		{
			// Set replaces any earlier handler, and the returned delegate is kept in _evBtn.
			_evBtn = EventDelegate.Set( _btnSelect.onClick, click );
		}
		
		private UIButton _btnSelect;
		private EventDelegate _evBtn;
	}
}
