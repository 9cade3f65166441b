/*
 * Tutorial guide for the main-menu nursing button. Create binds the menu flow's cure action to
 * null_nursing/Nursing, then the external callback. Destroy marks the Nursing tutorial cleared and
 * unbinds the button.
 */
using brivovio;
using UnityEngine;

using OutGame;
using OutGame.MainMenu;

namespace UI
{
	/// <summary>
	/// チュートリアル、看護ガイド
	/// </summary>
	public class TutorialGuid04 : TutorialGuidBase
	{
		public override void Create(GameObject go)
		{
			base.Create(go);

			GameObject obj = _panel.transform.SearchAssignPass("null_nursing");
			obj = obj.transform.SearchAssignPass("Nursing");
			_button = obj.GetComponent<UIButton>();
			_simpleCallback = new MainMenuFlow.CureButtonCallback ((MainMenuFlow)flow);
			EventDelegate.Set(_button.onClick, _simpleCallback.Excute );
			// Adds _callback as it is when Create runs, so SetCallback must come first.
			EventDelegate.Add(_button.onClick, _callback );
		}

		public override void Destroy ()
		{
			TBsingleton<TutorialManager>.Instance.ClearTutorial( TutorialManager.No.Nursing );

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
