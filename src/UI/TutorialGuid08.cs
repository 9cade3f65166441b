/*
 * Tutorial guide for the gacha play button. Create binds the gacha flow's tutorial gacha action,
 * then the external callback.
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
	public class TutorialGuid08 : TutorialGuidBase
	{
		public override void Create(GameObject go)
		{
			base.Create(go);

			GameObject obj = _panel.transform.SearchAssignPass("null_gacha_play/1_btnSet");
			obj = obj.transform.SearchAssignPass("1_btn");
			_button = obj.GetComponent<UIButton>();
			_simpleCallback = new GachaFlow.TutorialGachaButtonCallback ((GachaFlow)flow);
			EventDelegate.Set(_button.onClick, _simpleCallback.Excute );
			EventDelegate.Add(_button.onClick, _callback );
		}

		/// <summary>
		/// Unlike the other guides, this Destroy marks no tutorial as cleared; it only unbinds the
		/// button.
		/// </summary>
		public override void Destroy ()
		{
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
