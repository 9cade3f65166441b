/*
 * Shared setup for tip balloons. Create finds the Txt_index and Txt_contents labels and colours
 * them white, and each setter puts MessageManager.blackCode in front of the caller's text.
 * SetParent moves the panel under another transform and keeps its local layout.
 */
using UnityEngine;

namespace UI
{
	public abstract class sys_TipsPnlBase : PanelBase
	{
		protected UILabel _balloonName = null;
		protected UILabel _tips = null;

		public override void Create(GameObject go)
		{
			base.Create(go);

			_balloonName = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "Txt_index");
			_balloonName.color = Color.white;
			_tips = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "Txt_contents");
			_tips.color = Color.white;

			return;
		}

		public void SetBalloonName(string name)
		{
			_balloonName.text = MessageManager.blackCode + name;
			return;
		}

		public void SetTips(string tips)
		{
			_tips.text = MessageManager.blackCode + tips;
			return;
		}

		public void SetParent(Transform parent)
		{
			_panel.transform.SetParent(parent, false);
			return;
		}
	}
}
