/*
 * Runs a two-field password entry with confirmation inside the option flow. Create wires two
 * buttons and turns two labels into input fields at runtime. panelOpen stores the flow and the
 * root flag, may play a half-black backdrop, clears the fields only when root is set, and disables
 * the left button. Update enables the left button once both fields hold at least eight characters.
 * The left button checks both entries, then either stores them and leaves after hiding, or opens
 * an error dialog. The root flag chooses the target state on both exits.
 */
namespace UI
{
	using UnityEngine;

	public class Option_McngPass : PanelBase
	{
		private global::OutGame.OptionFlow _optionFlow     = null;
		private global::OutGame.OptionFlow.StateHanding _stateHanding;
		/// <summary>
		/// Set in panelOpen. When true, OK goes to McngChange and cancel to DialogRoot; when false,
		/// OK goes to McngSet and cancel to Exit.
		/// </summary>
		private bool _root = false;

		private UIInput _pass1Text   = null;
		private UILabel _input1Pass  = null;

		private UIInput _pass2Text   = null;
		private UILabel _input2Pass  = null;

		private UIButton _btnL  = null;
		private UIButton _btnR  = null;

		public override void Create( GameObject go )
		{
			base.Create( go );

			global::OutGameMessage.setLabelMessage( _panel, "animation/Txt_index", 258);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_01/Txt_contents", 259);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_01/input_pass_01/Txt_pass_01", 260);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_01/input_pass_01/Txt_caution_01", 261, 8, 16);

			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_01/input_pass_02/Txt_pass_02", 262);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_contents_01/input_pass_02/Txt_caution_02", 263);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_btn_set/com_btn_002/Txt_btn", 298);
			global::OutGameMessage.setLabelMessage( _panel, "animation/null_btn_set/com_btn_003/Txt_btn", 186);

	        _btnL = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_btn_set/com_btn_002" );
	        _btnR = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/null_btn_set/com_btn_003" );
	 
	        EventDelegate.Set(_btnL.onClick, lButtonCallback);
	        EventDelegate.Set(_btnR.onClick, rButtonCallback);

            var uiInput = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform, "animation/null_contents_01/input_pass_01/Txt_input_pass_01" );
            _input1Pass = uiInput.GetComponent<UILabel>();
			_input1Pass.maxLineCount = 1;
			_input1Pass.text = string.Empty;
            _pass1Text = uiInput.AddComponent<UIInput>();
            _pass1Text.label = _input1Pass;
            _pass1Text.inputType = UIInput.InputType.Standard;
            _pass1Text.keyboardType = UIInput.KeyboardType.ASCIICapable;
            _pass1Text.onReturnKey = UIInput.OnReturnKey.Submit;
            _pass1Text.Set(string.Empty, true);
            _pass1Text.caretColor = FontColor.black;
            _pass1Text.defaultColor = FontColor.black;
            _pass1Text.activeTextColor = FontColor.black;
            _pass1Text.characterLimit = 16;

            _pass1Text.onSubmit.Add(new EventDelegate(onEnteryPass1));


            uiInput = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform, "animation/null_contents_01/input_pass_02/Txt_input_pass_02" );
			_input2Pass = uiInput.GetComponent<UILabel>();
			_input2Pass.maxLineCount = 1;
			_input2Pass.text = string.Empty;
            _pass2Text = uiInput.AddComponent<UIInput>();
            _pass2Text.label = _input2Pass;
            _pass2Text.inputType = UIInput.InputType.Standard;
            _pass2Text.keyboardType = UIInput.KeyboardType.ASCIICapable;
            _pass2Text.onReturnKey = UIInput.OnReturnKey.Submit;
            _pass2Text.Set(string.Empty, true);
            _pass2Text.caretColor = FontColor.black;
            _pass2Text.defaultColor = FontColor.black;
            _pass2Text.activeTextColor = FontColor.black;
            _pass2Text.characterLimit = 16;

            _pass2Text.onSubmit.Add(new EventDelegate(onEnteryPass2));
		}

		public void panelOpen( global::OutGame.OptionFlow optionFlow, bool halhBlack, bool root )
		{
			_optionFlow = optionFlow;
			_root = root;
			_stateHanding = _optionFlow._stateHanding;

            var panel = _panel.GetComponent<UIPanel>();
			if ( halhBlack )
			{
	            // The backdrop is placed one depth below this panel's UIPanel, so it draws behind
	            // the dialog; a panel depth of 10 puts it at 9.
	            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime( panel.depth - 1 );
			}

			// When root is false the fields keep any earlier text. The button is still disabled
			// below, and Update turns it back on in the next frame if both fields are already long
			// enough.
			if ( root )
			{
				_input1Pass.text = string.Empty;
	            _pass1Text.label = _input1Pass;
	            _pass1Text.Set(string.Empty, true);
				_input2Pass.text = string.Empty;
	            _pass2Text.label = _input2Pass;
	            _pass2Text.Set(string.Empty, true);
			}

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
				// Both fields must reach eight characters, so lengths of 8 and 7 leave the button
				// off. Nothing disables it again if the text is later shortened.
				if ( 8 <= _pass1Text.value.Length )
				{
					if ( 8 <= _pass2Text.value.Length )
					{
						_btnL.isEnabled = true;
					}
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
			// An error of 0 means valid, 1 means checkPass rejected either entry, and 2 means both
			// passed but differ. The checks run in order, so a rejected first entry gives 1 even
			// if the two entries also differ. Two entries that each pass checkPass but differ in
			// their last character give 2.
			int error = 0;
			if ( _optionFlow.checkPass( _pass1Text.value ) == false )
			{
				error = 1;
			} else if ( _optionFlow.checkPass( _pass2Text.value ) == false )
			{
				error = 1;
			} else if ( _pass1Text.value != _pass2Text.value )
			{
				error = 2;
			}

			if ( error == 0 )
			{
				// Both entries are stored before the hide starts, so the next state can read them
				// from the state handler.
				_stateHanding.setPass(_pass1Text.value, _pass2Text.value);
				TBsingletonMonoBehaviour<global::SoundManager>.Instance.PlaySE((int)SoundManager.SE_Game.System01);
				SetUserCallback(null, outAnimEndCallBackL);
				Show( true, 0);
			} else
			{
				if ( error == 1 )
				{
					// The error dialogs open at once without hiding this panel, and the typed text
					// stays in both fields.
					_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.DialogError1 );
				} else
				{
					_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.DialogError2 );
				}
			}
		}
		private void outAnimEndCallBackL()
		{
			// The callback is cleared first, so it cannot fire again on a later hide.
			SetUserCallback(null, null);
			if ( _root )
			{
				_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.McngChange );
			} else
			{
				_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.McngSet );
			}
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
			if ( _root )
			{
				_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.DialogRoot );
			} else
			{
				_optionFlow.setHandingState( global::OutGame.OptionFlow.StateHanding.IState.Exit );
			}
		}

		////////////////////
		// イベント

		private void onEnteryPass1()
		{
			// Return submits, and deselecting ends editing of this field only.
			_pass1Text.isSelected = false;
		}

		private void onEnteryPass2()
		{
			_pass2Text.isSelected = false;
		}
	}
}
