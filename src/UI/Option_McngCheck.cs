/*
 * Runs a one-field password entry dialog inside the option flow. Create fills the labels, wires
 * both buttons and turns a label into an input field at runtime. panelOpen stores the flow, clears
 * the field and disables the left button, and Update enables that button once the entry has eight
 * characters. The left button passes the entered text to the flow's state handler and moves to
 * McngCode after the panel hides; the right button hides the panel and returns to DialogRoot.
 * panelOpen must run before either button is pressed, because both callbacks go through
 * _optionFlow.
 */
namespace UI
{
	using UnityEngine;

	public class Option_McngCheck : PanelBase
	{

		private global::OutGame.OptionFlow _optionFlow     = null;

		private UIInput _passText   = null;
		private UILabel _inputPass  = null;

		private UIButton _btnL  = null;
		private UIButton _btnR  = null;

		public override void Create( GameObject go )
		{
			base.Create( go );

			global::OutGameMessage.setLabelMessage( _panel, "animation/Txt_index", 252);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_03/Txt_contents", 253);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_03/input_pass_01/Txt_pass_01", 254);
			// The extra arguments 8 and 16 are the same as the minimum length checked in Update
			// and the characterLimit set below.
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_03/input_pass_01/Txt_caution_01", 255,8, 16);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_btn_set/com_btn_002/Txt_btn", 298);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_btn_set/com_btn_003/Txt_btn", 186);

	        _btnL = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_btn_set/com_btn_002" );
	        _btnR = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_btn_set/com_btn_003" );
	 
	        EventDelegate.Set(_btnL.onClick, lButtonCallback);
	        EventDelegate.Set(_btnR.onClick, rButtonCallback);

            var uiInput = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform, "animation/null_contents_03/input_pass_01/Txt_input_pass_01" );
            _inputPass = uiInput.GetComponent<UILabel>();
			_inputPass.maxLineCount = 1;
			_inputPass.text = string.Empty;
            // The input component is added at runtime and bound to the label, so the label shows
            // the typed text. characterLimit 16 caps how much can be typed.
            _passText = uiInput.AddComponent<UIInput>();
            _passText.label = _inputPass;
            _passText.inputType = UIInput.InputType.Standard;
            _passText.keyboardType = UIInput.KeyboardType.ASCIICapable;
            _passText.onReturnKey = UIInput.OnReturnKey.Submit;
            _passText.Set(string.Empty, true);
            _passText.caretColor = FontColor.black;
            _passText.defaultColor = FontColor.black;
            _passText.activeTextColor = FontColor.black;
            _passText.characterLimit = 16;

            _passText.onSubmit.Add(new EventDelegate(onEnteryPass));
		}

		public void panelOpen( global::OutGame.OptionFlow optionFlow )
		{
			_optionFlow = optionFlow;

			// Clears both the label and the input, so text from an earlier opening does not count
			// toward the length check.
			_inputPass.text = string.Empty;
            _passText.label = _inputPass;
            _passText.Set(string.Empty, true);

			_btnL.isEnabled = false;
		}

		public override void Show( bool hide = false, int option = 0 )
		{
			base.Show( hide, option );
		}

		public override void Update()
		{
			if (ready)
			{
				// Nothing here disables the button again, so after eight characters have been
				// typed it stays enabled until panelOpen runs.
				if ( 8 <= _passText.value.Length )
				{
					_btnL.isEnabled = true;
				}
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
		/// ボタン(左)
		/// </summary>
		private void lButtonCallback()
		{
			TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.System01);
			SetUserCallback(null, outAnimEndCallBackL);
			Show( true, 0);
		}
		private void outAnimEndCallBackL()
		{
			SetUserCallback(null, null);
			// Only the first password slot is filled; the second is null because this dialog has a
			// single field.
			_optionFlow._stateHanding.setPass(_passText.value, null);
			_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.McngCode );
		}

		/// <summary>
		/// ボタン(右)
		/// </summary>
		public void rButtonCallback()
		{
			TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.SEcommonCancel);
			SetUserCallback(null, outAnimEndCallBackR);
			Show( true, 0);
		}
		private void outAnimEndCallBackR()
		{
			SetUserCallback(null, null);
			_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.DialogRoot );
		}

		////////////////////
		// イベント

		private void onEnteryPass()
		{
			// Return submits the field, and deselecting the input ends editing there.
			_passText.isSelected = false;
		}
	}
}
