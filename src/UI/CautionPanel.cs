/*
 * Sets up a caution panel by finding its caution label under the animation node and, when that
 * label exists, colouring it white and filling it with message 188.
 */
using brivovio;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Caution panel.
	/// </summary>
	public class CautionPanel : PanelBase
	{
		/// <summary>
		/// Create the specified go.
		/// </summary>
		/// <param name="go">Go.</param>
		public override void Create(GameObject go)
		{
			base.Create(go);
			GameObject animation = TBmonoBehaviour.SearchAssignPass(_panel.transform, "animation");
			UILabel Txt_caution = TBmonoBehaviour.SearchAssignPass<UILabel>(animation.transform, "Txt_caution");
			if( null != Txt_caution)
			{
				Txt_caution.color = UnityEngine.Color.white;
				Txt_caution.text = TBsingleton<MessageManager>.Instance.GetMessage( 188 );
			}
		}
	}
}
