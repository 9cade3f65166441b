/*
 * Create finds the Txt_scenario_num and Txt_scenario_title labels under "scenario_start" and
 * clears them. The two setters then write caller text into those labels, so they work only after
 * Create has run.
 */
using UnityEngine;

namespace UI
{
	public class scenario_startPnl : PanelBase
	{
		private UILabel _subtitle = null;
		private UILabel _title = null;

		public override void Create(GameObject go)
		{
			base.Create(go);

			GameObject changeGrid = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "scenario_start");
			_subtitle = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(changeGrid.transform, "Txt_scenario_num");
			_subtitle.text = string.Empty;
			_title = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(changeGrid.transform, "Txt_scenario_title");
			_title.text = string.Empty;
		}

		public void SetTitle(string title)
		{
			_title.text = title;
			return;
		}
		
		public void SetSubtitle(string subtitle)
		{
			_subtitle.text = subtitle;
			return;
		}
	}
}
