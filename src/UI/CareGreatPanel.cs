/**
 * CareGreatPanel.cs
 */

using System;
using UnityEngine;

namespace UI
{
	public class CareGreatPanel : PanelBase
	{
		public CareGreatPanel () : base ()
		{
		}
		/**
		 *	Initialize Panel.
		 */
		public override void Create( UnityEngine.GameObject go )
		{
			base.Create(go);

			// Create must run before setText, since it resolves the 'Object' child and then the
			// 'Txt_num_exp' label beneath it that setText writes to.
			GameObject obj = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform, "Object" );

			txtNumExp = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( obj.transform, "Txt_num_exp" );
		}

		/// <summary>
		/// Replaces the label text as given.
		/// </summary>
		public void setText(string text) {
			this.txtNumExp.text = text;
		}

		private UILabel txtNumExp;
	}
}
