/*
 * Tutorial guide for the gacha screen's home button. Create binds the gacha flow's tutorial home
 * action to null_home/btn_home, then the external callback. Destroy marks the GachaHome tutorial
 * cleared and unbinds the button.
 */
using brivovio;
using UnityEngine;

using OutGame;
using OutGame.Gacha;

namespace UI
{
	/// <summary>
	/// チュートリアルガイド
	/// </summary>
	public class TutorialGuid09 : TutorialGuidBase
	{
		public override void Create(GameObject go)
		{
			base.Create(go);

			GameObject obj = _panel.transform.SearchAssignPass("null_home");
			obj = obj.transform.SearchAssignPass("btn_home");
			_button = obj.GetComponent<UIButton>();
			_simpleCallback = new GachaFlow.TutorialHomeButtonCallback ((GachaFlow)flow);
			EventDelegate.Set(_button.onClick, _simpleCallback.Excute );
			// Adds _callback as it is when Create runs, so SetCallback must come first.
			EventDelegate.Add(_button.onClick, _callback );
		}

		public override void Destroy ()
		{
			TBsingleton<TutorialManager>.Instance.ClearTutorial( TutorialManager.No.GachaHome );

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
