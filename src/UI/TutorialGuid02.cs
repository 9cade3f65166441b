/*
 * Tutorial guide for starting the tutorial mission. Create labels the null_mission/start button
 * and binds the mission-select flow's tutorial start, followed by the external callback. Destroy
 * marks the Mission tutorial cleared and unbinds the button.
 */
using brivovio;
using UnityEngine;
using OutGame;
using OutGame.MissionSelect;


namespace UI
{
	/// <summary>
	/// チュートリアルガイド
	/// </summary>
	public class TutorialGuid02 : TutorialGuidBase
	{
		public override void Create(GameObject go)
		{
			base.Create(go);

			GameObject	obj = _panel.transform.SearchAssignPass( "null_mission" );
			obj = obj.transform.SearchAssignPass( "start" );
			_button = obj.GetComponent<UIButton>();
			// Attaches TBUIButtonAssistant to the start button object.
			obj.AddComponent<TBUIButtonAssistant>();

			obj = obj.transform.SearchAssignPass( "text" );
			_buttonText = obj.GetComponent<UILabel>();
			_buttonText.text = TBsingleton<MessageManager>.Instance.GetMessage( 3155 );

			MissionSelectFlow flows = (MissionSelectFlow)flow;
			EventDelegate.Set( _button.onClick, flows.RequestTutorialMissionStart );
			// Set replaces any existing handlers, and Add appends, so the flow request runs before
			// _callback; _callback must be set before Create.
			EventDelegate.Add( _button.onClick, _callback );
		}

		public override void Destroy ()
		{
			TBsingleton<TutorialManager>.Instance.ClearTutorial( TutorialManager.No.Mission );

			_button.onClick.Clear();
			_button = null;

			base.Destroy();
		}

		public override void SetCallback(EventDelegate.Callback callback)
		{
			_callback = callback;
		}
		
		private EventDelegate.Callback _callback;
		private UIButton _button;
		private UILabel _buttonText;

	}

}
