/*
 * Shows a code taken from the option flow's state handler, with three actions. Create fills the
 * fixed labels and wires two function buttons and a close button. panelOpen stores the flow and
 * its state handler, then writes the current code string into the code label. The function buttons
 * change the flow state at once, to DialogCopy or Mail. The close button first hides the panel and
 * moves to DialogRoot only from the registered end callback.
 */
namespace UI
{
	using UnityEngine;

	public class Option_McngCode : PanelBase
	{

		private global::OutGame.OptionFlow _optionFlow     = null;
		/// <summary>
		/// Cached from the flow in panelOpen and used there to fetch the code.
		/// </summary>
		private global::OutGame.OptionFlow.StateHanding _stateHanding;

		public override void Create( GameObject go )
		{
			base.Create( go );

			global::OutGameMessage.setLabelMessage( _panel, "animation/Txt_index", 7417);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_02/code_base/Txt_code_index", 89);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_02/null_fn_btn_01/com_fn_btn_01/Txt_fn_btn_01", 268);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_02/null_fn_btn_02/com_fn_btn_02/Txt_fn_btn_02", 269);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_02/Txt_caution", 270);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_btn_set/com_btn_002/Txt_btn", 87);

			var btnF1 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_contents_02/null_fn_btn_01/com_fn_btn_01" );
	        var btnF2 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_contents_02/null_fn_btn_02/com_fn_btn_02" );
	        EventDelegate.Set(btnF1.onClick, f1ButtonCallback);
	        EventDelegate.Set(btnF2.onClick, f2ButtonCallback);

	        UIButton btnC = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_btn_set/com_btn_003" );
	        EventDelegate.Set(btnC.onClick, cButtonCallback);
		}


		public void panelOpen( global::OutGame.OptionFlow optionFlow )
		{
			_optionFlow   = optionFlow;
			_stateHanding = _optionFlow._stateHanding;

			// The code is read again on each opening, so a new code appears whenever the panel is
			// reopened.
			string code = _stateHanding.getMchangeCode();
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_02/code_base/Txt_code",code);
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}


		/// <summary>
		/// ボタン(F1)
		/// </summary>
		private void f1ButtonCallback()
		{
			TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.System01);
			// Unlike the close button, this panel starts no hide before the state change.
			_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.DialogCopy );
		}

		/// <summary>
		/// ボタン(F2)
		/// </summary>
		private void f2ButtonCallback()
		{
			TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.System01);
			_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.Mail );
		}

		/// <summary>
		/// ボタン(右)
		/// </summary>
		public void cButtonCallback()
		{
			TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.SEcommonCancel);
			SetUserCallback(null, outAnimEndCallBackC);
			Show( true, 0);

		}
		private void outAnimEndCallBackC()
		{
			// The callback is cleared first, so a later hide of this panel does not switch the
			// state again.
			SetUserCallback(null, null);
			_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.DialogRoot );
		}
	}
}
