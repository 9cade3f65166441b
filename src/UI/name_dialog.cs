/*
 * Builds the name entry dialog. Create sets the message texts, then adds a one-line UIInput to the
 * name label, limited to 12 characters, and disables the confirm button. OnChangeName enables the
 * button only while the field has text. The caller attaches the confirm handler through
 * SetButtonCallbackL and reads userName. Show also fades in a half-black backdrop behind the
 * dialog, or fades it out when hiding.
 */
using UnityEngine;
using brivovio;

namespace UI
{
	/**
	 * 名前入力ダイアログ
	 */
	public class Name_Dialog : PanelBase
	{
		private UIButton _btnL = null;
		private GameObject _goInputName = null;
		private UILabel _textName = null;
		private UIInput _inputName = null;

		/// <summary>
		/// Returns the label's displayed text, not _inputName.value.
		/// </summary>
		public string userName { get { return _textName.text; } }

		/**
		 *	Panelの生成(基本処理より)
		 *	@param	go	生成対象のObject
		 */
		public override void Create(GameObject go)
		{
			base.Create(go);

			// メッセージ設定
			OutGameMessage.setLabelMessage(_panel, "animation/Txt_index", 3748);
			OutGameMessage.setLabelMessage(_panel, "animation/Txt_contents", 3749);
			OutGameMessage.setLabelMessage(_panel, "animation/Txt_caution", 3752);
			OutGameMessage.setMsgData(_panel, "animation/com_btn_L/Txt_btn_L", 298);

			// テキスト部分
			_goInputName = TBmonoBehaviour.SearchAssignPass(_panel.transform, "animation/input_name/Txt_input_name");
			_textName = _goInputName.GetComponent<UILabel>();

			// 入力部分
			_textName.text = string.Empty;
			_textName.maxLineCount = 1;
			// The UIInput is added at runtime to the label's object and uses that label to display
			// typed text.
			_inputName = _goInputName.AddComponent<UIInput>();
			_inputName.label = _textName;
			_inputName.inputType = UIInput.InputType.Standard;
			_inputName.keyboardType = UIInput.KeyboardType.Default;
			_inputName.onReturnKey = UIInput.OnReturnKey.Submit;
			_inputName.Set(string.Empty, true);
			_inputName.caretColor = FontColor.black;
			_inputName.defaultColor = FontColor.black;
			_inputName.activeTextColor = FontColor.black;
			_inputName.characterLimit = 12;
			// Add keeps any other onChange handlers that are already registered.
			EventDelegate.Add(_inputName.onChange, OnChangeName);

			// ボタン
			_btnL = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "animation/com_btn_L");
			// The button starts disabled because the field starts empty.
			_btnL.isEnabled = false;
		}
		
		/**
		 * Show
		 */
		public override void Show(bool hide=false, int option=0)
		{
			base.Show(hide, option);
			if (!hide)
			{
				// Playing the backdrop at depth - 1 places it just behind this dialog.
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(depth - 1);
			}
			else
			{
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
			}
		}

		/*
		 * 実行ボトンにコールバックをセットする
		 */
		public void SetButtonCallbackL(EventDelegate.Callback callback)
		{
			// Set replaces any handler attached earlier.
			EventDelegate.Set(_btnL.onClick, callback);
		}

		/*
		 * 名前を変更した
		 */
		private void OnChangeName()
		{
			// The button state is rechecked on every change, so clearing the field disables the
			// button again.
			_btnL.isEnabled = false;
			if(0 < _inputName.value.Length)
			{
				_btnL.isEnabled = true;
			}
		}
	}
}
