/*
 * Shows a menu inside the option flow with three function buttons and a close button. Create fills
 * the labels and wires all four buttons. panelOpen stores the flow and its state handler, and may
 * play a half-black backdrop behind the panel. The first, second and close buttons hide the panel
 * and switch state only from the end callback, to DialogCheck, DialogPass or Exit. The third
 * button starts the hide and switches to DialogHowUse in the same call.
 */
namespace UI
{
	using UnityEngine;

	public class Option_McngRoot : PanelBase
	{

		private global::OutGame.OptionFlow _optionFlow       = null;
		private global::OutGame.OptionFlow.StateHanding _stateHanding;

		public override void Create( GameObject go )
		{
			base.Create( go );

			global::OutGameMessage.setLabelMessage( _panel, "animation/Txt_index", 229);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_04/Txt_contents", 230);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_04/null_fn_btn_01/com_fn_btn_01/Txt_fn_btn_01", 249);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_04/null_fn_btn_02/com_fn_btn_02/Txt_fn_btn_02", 250);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_04/null_fn_btn_03/com_fn_btn_03/Txt_fn_btn_03", 251);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_btn_set/com_btn_001/Txt_btn_close", 87);

			var btn01 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_contents_04/null_fn_btn_01/com_fn_btn_01" );
	        var btn02 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_contents_04/null_fn_btn_02/com_fn_btn_02" );
	        var btn03 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_contents_04/null_fn_btn_03/com_fn_btn_03" );
	        var btnC  = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_btn_set/com_btn_003" );
	        EventDelegate.Set(btn01.onClick, button01Callback);
	        EventDelegate.Set(btn02.onClick, button02Callback);
	        EventDelegate.Set(btn03.onClick, button03Callback);
	        EventDelegate.Set(btnC.onClick , cButtonCallback);
		}

		public void panelOpen( global::OutGame.OptionFlow optionFlow, bool halhBlack)
		{
			_optionFlow    = optionFlow;
			_stateHanding = _optionFlow._stateHanding;

            var panel = _panel.GetComponent<UIPanel>();
			if ( halhBlack )
			{
	            // One depth below this panel's UIPanel puts the backdrop behind the dialog, so a
	            // depth of 20 gives 19. When halhBlack is false, no backdrop is started here.
	            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime( panel.depth - 1 );
			}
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
		private void button01Callback()
		{
			TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.System01);
			// Each choice waits for the hide animation, then clears the end callback so it fires
			// once before switching state. The callback is set before hiding, since a panel with
			// no out tween hides and calls back at once.
			SetUserCallback(null, out01AnimEndCallBack);
			Show( true, 0);
		}
		private void out01AnimEndCallBack()
		{
			// The callback is cleared first, so a later hide does not reopen DialogCheck.
			SetUserCallback(null, null);
			_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.DialogCheck );
		}

		/// <summary>
		/// ボタン(F2)
		/// </summary>
		private void button02Callback()
		{
			TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.System01);
			SetUserCallback(null, out02AnimEndCallBack);
			Show( true, 0);
		}
		private void out02AnimEndCallBack()
		{
			// As with the first button, the callback was cleared just before the state change, so
			// it fires only once per press.
			SetUserCallback(null, null);
			_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.DialogPass );

		}


		/// <summary>
		/// ボタン(F3)
		/// </summary>
		private void button03Callback()
		{
			TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.System01);
			// No end callback is registered here, so the state switches right after the hide
			// starts, not after it finishes.
			Show( true, 0);
			_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.DialogHowUse );

		}


		/// <summary>
		/// ボタン(右)
		/// </summary>
		public void cButtonCallback()
		{
			TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.SEcommonCancel);
			// Exit is reached only from the end callback, after this panel has finished hiding.
			SetUserCallback(null, outAnimEndCallBackC);
			Show( true, 0);
		}
		private void outAnimEndCallBackC()
		{
			SetUserCallback(null, null);
			_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.Exit );
		}
		
	}
}
