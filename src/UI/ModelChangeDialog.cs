/*
 * Loads a dialog prefab from an asset bundle, instantiates it under the dialog manager's object,
 * and wires two text inputs, a code and a password, plus two buttons. Setup runs as a queued
 * coroutine, so callers must wait for IsInitialize before calling Show. Show(true) empties the
 * inputs, rebuilds the opening and closing tween wrappers, and plays the opening one with a shade
 * one depth below. When the closing animation ends, those wrappers are torn down and the button
 * handlers are stripped, so button callbacks must be set again for each showing. Update enables
 * the left button only while both inputs have valid lengths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	public class ModelChangeDialog
	{
		/// <summary>
		/// Used both as the code input's characterLimit and as the minimum checked in Update, so a
		/// code enables the left button only when it is exactly 12 characters long.
		/// </summary>
		public const int CODE_MIN = 12;			// 最低文字数
		/// <summary>
		/// A password of 8 to 16 characters passes the Update check; the input itself stops
		/// accepting text at 16.
		/// </summary>
		public const int PASS_MIN = 8;			// パスの最低文字数
		public const int PASS_MAX = 16;			// パスの最大文字数

		GameObject _go;
		UIPanel
				_panel = null;
		GameObject
				_com_btn_R = null,
				_com_btn_L = null;
		UITWPlayerAndActiveCallbacker
				_inAnimeList = null,
				_outAnimeList = null;
		VoidDelegateCallback _outAnimeEndCallback = null;           // 終了アニメが終わった時に呼ばれる
		bool _initialize;

		UIInput _codeText;
		UILabel _inputCode;
		UIInput _passText;
		UILabel _inputPass;

		/// <summary>
		/// Holds the result of the shade call made in Show; when true, IsShow and IsHide also wait
		/// on the shade's own state.
		/// </summary>
		bool _callHalfBlack = false;
		/// <summary>
		/// True only from the end of the opening animation until the next PlayInAnime or
		/// PlayOutAnime; IsShow requires it.
		/// </summary>
		bool _ready = false;

		/// <summary>
		/// _panel is null until InitialSetupCoroutine has run, so read this only after IsInitialize
		/// returns true.
		/// </summary>
		public int depth { get { return _panel.depth; } }
		public bool IsInitialize() { return _initialize; }

		/// <summary>
		/// Returns while loading is still in progress; poll IsInitialize before Show, Update or
		/// GetCode touch the inputs.
		/// </summary>
		public static ModelChangeDialog CreateInstance()
		{
			ModelChangeDialog d = new ModelChangeDialog();
			d.Initialize();
			return d;
		}

		bool Initialize()
		{
			_initialize = false;
			//アセットのロード要求
			brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load( AssetBundleFileConfig._uiModelChangeDialog );
			// Queues the setup coroutine on TaskWorker; _initialize stays false until that
			// coroutine reaches its last line.
			brivovio.TBsingleton<TaskWorker>.Instance.AddTask( InitialSetupCoroutine() );
			return true;
		}

		IEnumerator InitialSetupCoroutine()
		{
			int errorno = 0;
			// Polls once per end of frame until the bundle reports that it is loaded.
			while( !brivovio.TBsingleton<AssetBundleFileManager>.Instance.IsLoaded( AssetBundleFileConfig._uiModelChangeDialog, out errorno ) )
				yield return TBUnityUtility.WaitForEndOfFrame;

			var modelChangeDialog = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( AssetBundleFileConfig._uiModelChangeDialog );

			_go = GameObject.Instantiate( modelChangeDialog ) as GameObject;
			_go.name = modelChangeDialog.name;
			// Parents the instance under UIDialogManager.GameObj, so the dialog manager must
			// already exist; passing false keeps the prefab's local transform values.
			_go.transform.SetParent( UIDialogManager.GameObj.transform, false );

			_panel = _go.GetComponent<UIPanel>();
			UILabel texts;
			texts = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( _go.transform, "Txt_index" );
			texts.text = brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 84 );
			texts = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( _go.transform, "Txt_contents" );
			texts.text = brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 88 );

			GameObject inputCodeObj = brivovio.TBmonoBehaviour.SearchAssignPass( _go.transform, "input_code" );
			texts = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( inputCodeObj.transform, "Txt_code" );
			texts.text = brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 89 );		// ユーザーコード

			inputCodeObj = brivovio.TBmonoBehaviour.SearchAssignPass( inputCodeObj.transform, "Txt_input_code" );
			_inputCode = inputCodeObj.GetComponent<UILabel>();
			_inputCode.text = String.Empty;
			_inputCode.maxLineCount = 1;
			// UIInput is added at runtime to the label found in the prefab, and that label is
			// bound as the input's display.
			_codeText = inputCodeObj.AddComponent<UIInput>();
			_codeText.label = _inputCode;
			_codeText.inputType = UIInput.InputType.Standard;					// 標準入力
			_codeText.keyboardType = UIInput.KeyboardType.ASCIICapable;
			_codeText.onReturnKey = UIInput.OnReturnKey.Submit;
			_codeText.Set( String.Empty, true );
			_codeText.caretColor = FontColor.black;
			_codeText.defaultColor = FontColor.black;
			_codeText.activeTextColor = FontColor.black;
			_codeText.characterLimit = CODE_MIN;
			List<EventDelegate> input1Callback;
			input1Callback = new List<EventDelegate>();
			// The return key submits through OnEnteryCode, which only drops focus; it does not
			// confirm the dialog.
			input1Callback.Add( new EventDelegate( this.OnEnteryCode ) );
			_codeText.onSubmit = input1Callback;

			GameObject inputPassObj = brivovio.TBmonoBehaviour.SearchAssignPass( _go.transform, "input_pass" );
			texts = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( inputPassObj.transform, "Txt_pass" );
			texts.text = brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 90 );	// パスワード

			inputPassObj = brivovio.TBmonoBehaviour.SearchAssignPass( inputPassObj.transform, "Txt_input_pass" );
			_inputPass = inputPassObj.GetComponent<UILabel>();
			_inputPass.text = String.Empty;
			_inputPass.maxLineCount = 1;
			_passText = inputPassObj.AddComponent<UIInput>();
			_passText.label = _inputPass;
			_passText.inputType = UIInput.InputType.Standard;					// 標準入力
			_passText.keyboardType = UIInput.KeyboardType.ASCIICapable;
			_passText.onReturnKey = UIInput.OnReturnKey.Submit;
			_passText.Set( String.Empty, true );
			_passText.caretColor = FontColor.black;
			_passText.defaultColor = FontColor.black;
			_passText.activeTextColor = FontColor.black;
			_passText.characterLimit = PASS_MAX;
			List<EventDelegate> input2Callback;
			input2Callback = new List<EventDelegate>();
			input2Callback.Add( new EventDelegate( this.OnEnteryPass ) );
			_passText.onSubmit = input2Callback;

			// Both buttons start hidden; SetBtnL_Callback and SetBtnR_Callback make them visible,
			// and the left one also starts disabled until Update sees valid lengths.
			_com_btn_R = brivovio.TBmonoBehaviour.SearchAssignPass( _go.transform, "com_btn_R" );
			_com_btn_R.SetActive( false );
			texts = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( _com_btn_R.transform, "Txt_btn_R" );
			texts.text = brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 87 );

			_com_btn_L = brivovio.TBmonoBehaviour.SearchAssignPass( _go.transform, "com_btn_L" );
			_com_btn_L.SetActive( false );
			texts = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( _com_btn_L.transform, "Txt_btn_L" );
			texts.text = brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 86 );
			UIButton btn = _com_btn_L.GetComponent<UIButton>();
			btn.isEnabled = false;

			// The instance stays inactive until PlayInAnime activates it.
			_go.SetActive( false );
			_initialize = true;
		}

		/// <summary>
		/// Collects every UITweener under the dialog and splits them into two groups through
		/// UITweeners.Get, wrapping one for opening and one for closing, each reporting completion
		/// to its own handler. Show(true) calls this every time because Clear destroys both
		/// wrappers.
		/// </summary>
		void CreateAnime()
		{
			List<UITweener> tweens = new List<UITweener>();
			brivovio.TBmonoBehaviour.SearchTrnasform<UITweener>( _go.transform, ref tweens );
			_inAnimeList = new UITWPlayerAndActiveCallbacker( UITweeners.Get( tweens, 1 ) );
			_inAnimeList.FastPlay( false );
			_inAnimeList.EventRegister( this.OnInAnimFinished );

			_outAnimeList = new UITWPlayerAndActiveCallbacker( UITweeners.Get( tweens, 2 ) );
			_outAnimeList.FastPlay( false );
			_outAnimeList.EventRegister( this.OnOutAnimFinished );
		}

		#region アニメーション関係
		void OnInAnimFinished()
		{
			_ready = true;
		}

		/// <summary>
		/// Runs when the closing tweens end; Clear then deactivates the object, which is the state
		/// IsHide checks.
		/// </summary>
		void OnOutAnimFinished()
		{
			Clear();
			if( _outAnimeEndCallback != null )
			{
				_outAnimeList.EventRemove( _outAnimeEndCallback );
				_outAnimeEndCallback = null;
			}
		}

		/// <summary>
		/// Removes all click handlers from both buttons, deactivates the right button and the whole
		/// dialog, and destroys both animation wrappers.
		/// </summary>
		void Clear()
		{
			UIButton btn = null;
			btn = _com_btn_R.GetComponent<UIButton>();
			btn.onClick.Clear();
			_com_btn_R.SetActive( false );

			btn = _com_btn_L.GetComponent<UIButton>();
			btn.onClick.Clear();
			_go.SetActive( false );

			if( _inAnimeList != null )
			{
				_inAnimeList.EventRemove( this.OnInAnimFinished );
				_inAnimeList.Destory();
				_inAnimeList = null;
			}
			if( _outAnimeList != null )
			{
				_outAnimeList.EventRemove( this.OnOutAnimFinished );
				_outAnimeList.Destory();
				_outAnimeList = null;
			}
		}
		#endregion


		/// <summary>
		/// Releases the instance and unloads its bundle; Show must not be called afterwards, since
		/// _go is null.
		/// </summary>
		public void Destroy()
		{
			if( _inAnimeList != null )
			{
				_inAnimeList.EventRemove( this.OnInAnimFinished );
				_inAnimeList.Destory();
				_inAnimeList = null;
			}
			if( _outAnimeList != null )
			{
				_outAnimeList.EventRemove( this.OnOutAnimFinished );
				_outAnimeList.Destory();
				_outAnimeList = null;
			}

			GameObject.Destroy( _go );
			_go = null;

			brivovio.TBsingleton<AssetBundleFileManager>.Instance.Unload( AssetBundleFileConfig._uiModelChangeDialog );
		}

		public void Show( bool show )
		{
			if( show == true )
			{
				// Empties both the labels and the input values, so a reopened dialog never shows
				// the previous code or password.
				_inputCode.text = String.Empty;
				_codeText.label = _inputCode;
				_codeText.Set( String.Empty, true );
				_inputPass.text = String.Empty;
				_passText.label = _inputPass;
				_passText.Set( String.Empty, true );
				CreateAnime();

				PlayInAnime();
				// Places the shade one depth below this panel so it draws behind the dialog.
				_callHalfBlack = TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime( depth - 1 );
			}
			else
			{
				// No end callback is passed, so the object is hidden only by OnOutAnimFinished
				// through Clear.
				PlayOutAnime();
				_callHalfBlack = TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
			}
		}

		public void Update()
		{
			// Called by the owner each frame. A 12-character code with an 8-character password
			// enables confirm; with 11 or 7 characters it stays disabled. Shorter input disables it
			// again.
			if( CODE_MIN <= _codeText.value.Length && PASS_MIN <= _passText.value.Length )
			{
				UIButton _btn = _com_btn_L.GetComponent<UIButton>();
				_btn.isEnabled = true;
			}
			else
			{
				UIButton _btn = _com_btn_L.GetComponent<UIButton>();
				_btn.isEnabled = false;
			}
		}

		/// <summary>
		/// True once the object is active, the opening animation has finished, and, if a shade was
		/// requested, the shade reports that it is shown.
		/// </summary>
		public bool IsShow()
		{
			bool hbFlg = true;
			if( _callHalfBlack )
			{
				hbFlg = TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsShowHalfBlack();
			}
			return (_go.activeSelf && _ready && hbFlg);
		}

		/// <summary>
		/// True once Clear has deactivated the object and, if a shade was requested, the shade
		/// reports that it is hidden.
		/// </summary>
		public bool IsHide()
		{
			bool hbFlg = true;
			if( _callHalfBlack )
			{
				hbFlg = TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsHideHalfBlack();
			}
			return (!_go.activeSelf && hbFlg);
		}

		/// <summary>
		/// EventDelegate.Set replaces any earlier handler, then CloseCallback is appended, so a
		/// click runs the caller's callback first and then closes the dialog. Update may still keep
		/// this button disabled.
		/// </summary>
		public void SetBtnL_Callback( EventDelegate.Callback callback )
		{
			_com_btn_L.SetActive( true );
			UIButton btn = _com_btn_L.GetComponent<UIButton>();
			EventDelegate.Set( btn.onClick, callback );
			EventDelegate.Add( btn.onClick, new EventDelegate.Callback( CloseCallback ) );
			btn.defaultColor = btn.defaultColor;
		}

		/// <summary>
		/// With no callback, a click plays a sound effect and then closes; with one, the callback
		/// runs and then the dialog closes.
		/// </summary>
		public void SetBtnR_Callback( EventDelegate.Callback callback = null )
		{
			_com_btn_R.SetActive( true );
			UIButton btn = _com_btn_R.GetComponent<UIButton>();
			if( callback == null )
			{
				EventDelegate.Set( btn.onClick, new EventDelegate.Callback( NoCallback ) );
			}
			else
			{
				EventDelegate.Set( btn.onClick, callback );
				EventDelegate.Add( btn.onClick, new EventDelegate.Callback( CloseCallback ) );
			}
			btn.defaultColor = btn.defaultColor;
		}

		void NoCallback()
		{
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( 2 );
			CloseCallback();
		}

		void CloseCallback()
		{
			// Closing through Show(false) also fades out the shade.
			Show( false );
		}

		// 開いていくアニメ
		void PlayInAnime()
		{
			_ready = false;
			_go.SetActive( true );
			_inAnimeList.Play();
		}

		// 閉じていくアニメ
		void PlayOutAnime( VoidDelegateCallback animEndCallback = null )
		{
			_ready = false;
			_outAnimeEndCallback = animEndCallback;
			if( _outAnimeList != null )
			{
				if( _outAnimeEndCallback != null )
				{
					_outAnimeList.EventRegister( _outAnimeEndCallback );
				}

				_outAnimeList.Play();
			}
		}
		
		// 決定ボタンを押さずにリターンキーが押下された場合、キーボードを閉じる
		void OnEnteryCode()
		{
			_codeText.isSelected = false;
		}
		void OnEnteryPass()
		{
			_passText.isSelected = false;
		}

		/// <summary>
		/// Returns the live input text even while the dialog is hidden; the values are reset only
		/// by Show(true).
		/// </summary>
		public string GetCode() { return _codeText.value; }
		public string GetPass() { return _passText.value; }
	}
}
