/*
 * Tutorial guide for the nursing screen's sumi button. Create shows a cost read from the common
 * key-value table and binds the nursing flow's purify action, then the external callback. Destroy
 * marks the Sumi tutorial cleared and unbinds the button.
 */
using brivovio;
using UnityEngine;

using OutGame;
using OutGame.Nursing;


namespace UI
{
	/// <summary>
	/// チュートリアルガイド、炭の浄化 説明追加ガイド
	/// </summary>
	public class TutorialGuid05 : TutorialGuidBase
	{
		public override void Create(GameObject go)
		{
			base.Create(go);
			GameObject obj = _panel.transform.SearchAssignPass("null_sumi");
			obj = obj.transform.SearchAssignPass("null_sumi_btn");
			obj = obj.transform.SearchAssignPass("sumi_btn");
			_button = obj.GetComponent<UIButton>();

			int EnhancementCost = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value( 2 ) ;
			// Formats message 4559 with the value stored under key 2 into the button's HP/text
			// label.
			OutGameMessage.setMsgData(	_panel, "null_sumi/null_sumi_btn/HP/text", 4559, EnhancementCost );

			_simpleCallback = new NursingFlow.PurifButtonCallback ((NursingFlow)flow);
			EventDelegate.Set(_button.onClick, _simpleCallback.Excute );
			// Adds _callback as it is when Create runs, so SetCallback must come first.
			EventDelegate.Add(_button.onClick, _callback );
		}
		
		public override void Destroy ()
		{
			TBsingleton<TutorialManager>.Instance.ClearTutorial( TutorialManager.No.Sumi );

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
