/*
 * Tutorial guide for the nursing screen's home button. Create binds the nursing flow's home action
 * to null_home/btn_home, then the external callback. Destroy marks the Home tutorial cleared and
 * unbinds the button.
 */
using brivovio;
using UnityEngine;

using OutGame;
using OutGame.Nursing;

namespace UI
{
	/// <summary>
	/// チュートリアルガイド
	/// </summary>
	public class TutorialGuid06 : TutorialGuidBase
	{
		public override void Create(GameObject go)
		{
			base.Create(go);

			GameObject obj = _panel.transform.SearchAssignPass("null_home");
			obj = obj.transform.SearchAssignPass("btn_home");
			_button = obj.GetComponent<UIButton>();
			_simpleCallback = new NursingFlow.HomeButtonCallback ((NursingFlow)flow);
			EventDelegate.Set(_button.onClick, _simpleCallback.Excute );
			// Adds _callback as it is when Create runs, so SetCallback must come first.
			EventDelegate.Add(_button.onClick, _callback );
		}

		public override void Destroy ()
		{
			TBsingleton<TutorialManager>.Instance.ClearTutorial( TutorialManager.No.Home );

			_button.onClick.Clear();
			_button = null;
			_simpleCallback = null;

			base.Destroy();
		}
		public override void SetCallback(EventDelegate.Callback callback)
		{
			_callback = callback;
		}
		
		
		private EventDelegate.Callback _callback;
		private UIButton _button;
		private UILabel _buttonText;
		private ISimpleCallback _simpleCallback;
	}

}
