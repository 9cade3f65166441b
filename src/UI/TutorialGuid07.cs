/*
 * Tutorial guide for the main-menu gacha button. Create binds the menu flow's gacha action to
 * null_gacha/Gacha, then the external callback. Destroy marks the Gacha tutorial cleared and
 * unbinds the button.
 */
using brivovio;
using UnityEngine;

using OutGame;
using OutGame.MainMenu;

namespace UI
{
	/// <summary>
	/// チュートリアルガイド、ガチャ
	/// </summary>
	public class TutorialGuid07 : TutorialGuidBase
	{
		public override void Create(GameObject go)
		{
			base.Create(go);

			GameObject obj = _panel.transform.SearchAssignPass("null_gacha");
			obj = obj.transform.SearchAssignPass("Gacha");
			_button = obj.GetComponent<UIButton>();
			_simpleCallback = new MainMenuFlow.GachaButtonCallback ((MainMenuFlow)flow);
			EventDelegate.Set(_button.onClick, _simpleCallback.Excute );
			// Adds _callback as it is when Create runs, so SetCallback must come first.
			EventDelegate.Add(_button.onClick, _callback );
		}

		public override void Destroy ()
		{
			TBsingleton<TutorialManager>.Instance.ClearTutorial( TutorialManager.No.Gacha );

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
