/*
 * Tutorial guide for the main-menu start button. Create binds the menu flow's start action to
 * null_start/StartButton, then the external callback. Destroy marks the Start tutorial cleared and
 * unbinds the button.
 */
using brivovio;
using UnityEngine;
using OutGame;
using OutGame.MainMenu;

namespace UI
{
	/// <summary>
	/// チュートリアル初期ガイド
	/// </summary>
	public class TutorialGuid01 : TutorialGuidBase
	{
		public override void Create(GameObject go)
		{
			base.Create(go);

			GameObject obj = _panel.transform.SearchAssignPass("null_start");
			_button = obj.transform.SearchAssignPass<UIButton>("StartButton");
			_simpleCallback = new MainMenuFlow.StartButtonCallback ((MainMenuFlow)flow);
			EventDelegate.Set( _button.onClick, _simpleCallback.Excute );
			// The delegate held in _callback when Create runs is the one added, so SetCallback and
			// flow must be set before Create.
			EventDelegate.Add( _button.onClick, _callback );
		}

		public override void Destroy ()
		{
			TBsingleton<TutorialManager>.Instance.ClearTutorial( TutorialManager.No.Start );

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
		private ISimpleCallback _simpleCallback;
	}

}
