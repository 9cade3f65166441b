/*
 * On show, plays the half-black overlay one depth below this panel and routes overlay taps to the
 * onClick event. On hide, removes that handler and then plays the overlay out. The empty default
 * delegate lets onClick fire even with no subscribers.
 */
using UnityEngine;

namespace UI
{
	public class scenario_endPnl : PanelBase
	{
		public event System.Action onClick = delegate { return; };
		public override void Show(bool hide = false, int option = 0)
		{
			base.Show(hide, option);
			if (hide == false)
			{
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(depth - 1);
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.SetHalfBlackOnClick(this.OnClick);
			}
			else
			{
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.ClearHalfBlackOnClick(this.OnClick);
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
			}
			return;
		}
		private void OnClick()
		{
			this.onClick();
		}
	}
}
