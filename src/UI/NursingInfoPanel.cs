/*
 * Shows one text label: Create locates the 'text' label, and setText, which needs Create to have
 * run, replaces its contents.
 */
using UnityEngine;

namespace UI
{
	public class NursingInfoPanel : PanelBase
	{
		public NursingInfoPanel () : base ()
		{
		}
		/**
		 *	Initialize Panel.
		 */
		public override void Create( UnityEngine.GameObject go )
		{
			base.Create(go);

			_text = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( _panel.transform, "text" );
		}

		public void setText(string text) {
			this._text.text = text;
		}

		private UILabel _text;
	}
}
