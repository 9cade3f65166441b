/*
 * Keeps one persistent object that owns a standard message dialog, a web dialog and a shared
 * half-black shade, all built from asset bundles. CreateInstance creates that object once,
 * requests the three bundles and parents the object under the UI root. The Start coroutine waits
 * for the bundles, builds the three wrappers and then sets the initialized flag, after which
 * Update advances both dialogs each frame. The Create methods refuse while either dialog is
 * showing; otherwise they set text, buttons and callbacks, play the opening animation and may
 * request the shade. The show and hide queries combine each dialog's state with the shade's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using UnityEngine;

namespace UI
{
	public class UIDialogManager : TBsingletonMonoBehaviour<UIDialogManager>
	{
		/// <summary>
		/// Chooses, in CreateDialog and CreateWebDialog, between a single centre button and a
		/// left/right button pair.
		/// </summary>
		public enum DialogType : int
		{
			Button_Ok,				// OKボタンのダイアログ
			Button_Yes_No,			// Yes,Noボタンのダイアログ
		}

		/// <summary>
		/// Read-only settings for CreateNetworkDialog, filled through the nested Builder's chained
		/// setters and then build().
		/// </summary>
		public struct NetworkDialogConfig {
			internal class Builder {
				internal DialogType _dialogType;
				/// <summary>
				/// This title id is used unless titleMessageId is called; unset message ids stay 0
				/// and unset callbacks stay null.
				/// </summary>
				internal ushort _titleMessageId = 4715;
				internal ushort _messageId;
				/// <summary>
				/// Passed as the only format argument to ApiCore.GetNetworkErrorMessage.
				/// </summary>
				internal string _resultCode = string.Empty;
				internal ushort _btnMessageId;
				internal ushort _btnRMessageId;
				internal EventDelegate.Callback _callback;
				internal EventDelegate.Callback _callbackR;
				
				public Builder( DialogType type ) {
					this._dialogType = type;
				}

				public Builder titleMessageId( ushort messageId ) {
					this._titleMessageId = messageId;
					return this;
				}

				public Builder messageId( ushort messageId ) {
					this._messageId = messageId;
					return this;
				}
				
				public Builder resultCode( string resultCode ) {
					this._resultCode = resultCode;
					return this;
				}
				
				public Builder btnMessageId( ushort btnMessageId ) {
					this._btnMessageId = btnMessageId;
					return this;
				}
				
				public Builder btnRMessageId( ushort messageId ) {
					this._btnRMessageId = messageId;
					return this;
				}
				
				public Builder callback( EventDelegate.Callback callback ) {
					this._callback = callback;
					return this;
				}
				
				public Builder callbackR( EventDelegate.Callback callback ) {
					this._callbackR = callback;
					return this;
				}
				
				public NetworkDialogConfig build() {
					return new NetworkDialogConfig( this ); 
				}
			}
			
			/// <summary>
			/// Private, so code outside the struct gets a filled config through Builder.build,
			/// which copies each builder field once.
			/// </summary>
			private NetworkDialogConfig( Builder builder ) {
				dialogType = builder._dialogType;
				titleMessageId = builder._titleMessageId;
				messageId = builder._messageId;
				resultCode = builder._resultCode;
				btnMessageId = builder._btnMessageId;
				btnRMessageId = builder._btnRMessageId;
				callback = builder._callback;
				callbackR = builder._callbackR;
			}
			
			public DialogType dialogType { get; private set; }
			public ushort titleMessageId { get; private set; }
			public ushort messageId { get; private set; }
			public string resultCode { get; private set; }
			public ushort btnMessageId { get; private set; }
			public ushort btnRMessageId { get; private set; }
			public EventDelegate.Callback callback { get; private set; }
			public EventDelegate.Callback callbackR { get; private set; }
		}

		bool _initialize;

		HalfBlack _halfBlack;
		Dialog _dialog;
		WebDialog _webDialog;

		Color _titleDefColor;			// タイトル文字のデフォルトカラー
		Color _contentsDefColor;		// メッセージ文字のデフォルトカラー

		/// <summary>
		/// Shared by both dialogs: it records whether the last CreateDialog or CreateWebDialog
		/// started the shade, and IsShowDialog and IsShowWebDialog wait on the shade only when it
		/// is true.
		/// </summary>
		bool _callHalfBlack = false;
		/// <summary>
		/// Static so that other dialogs, such as ModelChangeDialog, can parent to it; it is null
		/// until CreateInstance runs.
		/// </summary>
		static GameObject _dlgMgrObj;

		public static GameObject GameObj { get { return _dlgMgrObj; } }
		public bool IsInitialize() { return _initialize; }

		/// <summary>
		/// Only the first call creates the object; later calls return the existing instance.
		/// DontDestroyOnLoad keeps the dialogs across scene loads, and the UI root manager must
		/// already exist because its root becomes the parent.
		/// </summary>
		public static UIDialogManager CreateInstance()
		{
			if (TBsingletonMonoBehaviour<UIDialogManager>.InstanceExist() == false)
			{
				_dlgMgrObj = new GameObject("UIDialogManger");
				UIDialogManager component = _dlgMgrObj.AddComponent<UIDialogManager>();
				component.Initialize();
				UnityEngine.Object.DontDestroyOnLoad(_dlgMgrObj);

				_dlgMgrObj.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);
			}

			return TBsingletonMonoBehaviour<UIDialogManager>.Instance;
		}

		/// <summary>
		/// Only requests the loads; Start does the waiting.
		/// </summary>
		bool Initialize()
		{
			_initialize = false;
			//アセットのロード要求
			brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load( AssetBundleFileConfig._uiHalfBlack );
			brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load( AssetBundleFileConfig._uiDialog );
			brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load( AssetBundleFileConfig._uiWebDialog );
			return true;
		}

		/// <summary>
		/// Unity runs this as a coroutine. The bundles are awaited one after another, and _dialog
		/// and _webDialog stay null until the end, so callers must wait for IsInitialize before any
		/// Create or query method.
		/// </summary>
		IEnumerator Start()
		{
			int errorno = 0;
			while( !brivovio.TBsingleton<AssetBundleFileManager>.Instance.IsLoaded( AssetBundleFileConfig._uiHalfBlack, out errorno ) )
				yield return TBUnityUtility.WaitForEndOfFrame;
			while( !brivovio.TBsingleton<AssetBundleFileManager>.Instance.IsLoaded( AssetBundleFileConfig._uiDialog, out errorno ) )
				yield return TBUnityUtility.WaitForEndOfFrame;
			while( !brivovio.TBsingleton<AssetBundleFileManager>.Instance.IsLoaded( AssetBundleFileConfig._uiWebDialog, out errorno ) )
				yield return TBUnityUtility.WaitForEndOfFrame;

			var halfBlackPrefab = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(AssetBundleFileConfig._uiHalfBlack);
			_halfBlack = new HalfBlack( halfBlackPrefab );
			var dialogPrefab = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(AssetBundleFileConfig._uiDialog);
			_dialog = new Dialog( dialogPrefab );
			var webDialog = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(AssetBundleFileConfig._uiWebDialog);
			_webDialog = new WebDialog( webDialog, null );
			// Captures the prefab's default label colours so CreateDialog can restore them after a
			// message that switched to white.
			_titleDefColor = _dialog.GetTitleColor();
			_contentsDefColor = _dialog.GetContentsColor();
			_initialize = true;
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		void Update()
		{
			if ( !_initialize ) return;

			// Does nothing before initialization, which also keeps it from touching the still-null
			// dialogs.
			_dialog.Execute(Time.deltaTime);
			_webDialog.Execute(Time.deltaTime);
		}

		// ダイアログの生成
		public bool CreateDialog( DialogType state, string title, string mes, EventDelegate.Callback callback = null, EventDelegate.Callback callback2 = null, bool halfBlackFlg = true )
		{
			// Returns false without changing anything while either dialog is up, so only one
			// dialog is shown at a time and the caller must retry later.
			if( _dialog.IsShow() == true )
			{	// 既にダイアログが作られているので保留
				return false;
			}
			if( _webDialog.IsShow() == true )
			{	// WebDialogが終了していないので保留
				return false;
			}
			// Any '[' counts as inline markup; for example, the title "x[y" gives IndexOf 1, which
			// is at least 0, so the base colour becomes white and MessageManager.blackCode is put
			// in front. The colour is set again on every call, so an earlier white setting does
			// not carry over.
			if( 0 <= title.IndexOf( "[" ) )
			{	// "[??????]"指定があった時色を白に変更する
				_dialog.SetTitleColor( Color.white );
				title = MessageManager.blackCode + title;
			}
			else
			{	// 上記以外であれば色を標準に戻す
				_dialog.SetTitleColor( _titleDefColor );
			}
			if( 0 <= mes.IndexOf( "[" ) )
			{	// "[??????]"指定があった時色を白に変更する
				_dialog.SetContentsColor( Color.white );
				mes = MessageManager.blackCode + mes;
			}
			else
			{	// 上記以外であれば色を標準に戻す
				_dialog.SetContentsColor( _contentsDefColor );
			}
			_dialog.SetTitleLabel( title );
			_dialog.SetContentsLabel( mes );
			// Stored on the dialog; IsHideDialog and IsHideWebDialog read it to decide whether to
			// wait for the shade.
			_dialog.HalfBlackFlg = halfBlackFlg;

			switch ( state )
			{
			case DialogType.Button_Ok:		// OKボタンのダイアログ
				// Button_Ok binds callback to the centre button, while Yes/No binds callback to
				// the left button and callback2 to the right. Both cases use labels from the
				// message table, which the wrapper methods may overwrite afterwards.
				_dialog.SetBtnC_Callback( callback );
				_dialog.SetCBtnLabel( brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 87 ) );
				break;
			case DialogType.Button_Yes_No:	// Yes,Noボタンのダイアログ
				_dialog.SetBtnL_Callback( callback );
				_dialog.SetBtnR_Callback( callback2 );
				_dialog.SetLBtnLabel( brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 1 ) );
				_dialog.SetRBtnLabel( brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 2 ) );
				break;
			}

			_dialog.PlayInAnime();
			// Reset first so that a dialog without a shade never waits on one started earlier.
			_callHalfBlack = false;
			if ( halfBlackFlg )
			{
				// The shade sits one depth below the dialog so it draws behind it.
				_callHalfBlack = this.HalfBlackPlayInAnime( _dialog.depth-1 );
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( 3 );

			return true;
		}

		// ダイアログの生成
		public bool CreateDialogYesNo( string title, string mes, string btnL, string btnR, EventDelegate.Callback callback = null, EventDelegate.Callback callback2 = null, bool halfBlackFlg = true )
		{
			// Labels are replaced only on success; a refused request leaves the dialog already on
			// screen untouched.
			if ( this.CreateDialog(DialogType.Button_Yes_No, title, mes, callback, callback2, halfBlackFlg) )
			{
				_dialog.SetLBtnLabel( btnL );
				_dialog.SetRBtnLabel( btnR );
				return true;
			}

			return false;
		}

		/// <summary>
		/// Presses the right button of an open dialog; the return value is always false.
		/// </summary>
		public bool CancelDialogYesNo()
		{
			if( _dialog.IsShow() == true )
			{
				_dialog.CallBtnRCall();
			}
			return false;
		}
		// ダイアログの生成
		public bool CreateDialogYesDisabled( string title, string mes, string btnL, string btnR, EventDelegate.Callback callback=null, bool halfBlackFlg = true )
		{
			// The left button gets no callback and is disabled, so only the right button, bound to
			// callback, can be used.
			if ( this.CreateDialog(DialogType.Button_Yes_No, title, mes, null, callback, halfBlackFlg) )
			{
				_dialog.SetLBtnLabel( btnL );
				_dialog.SetRBtnLabel( btnR );
				_dialog.SetBtnLDisabled();
				return true;
			}
			return false;
		}

		public bool CreateNetworkDialog( NetworkDialogConfig config ) {
			// The result code becomes the single format argument of the network error message.
			string mes = ApiCore.GetNetworkErrorMessage( config.messageId, new string[]{ config.resultCode } );
			// CreateDialog runs with null callbacks, default labels and the default shade, and
			// then the config's callbacks and label ids replace them.
			if ( this.CreateDialog( config.dialogType, brivovio.TBsingleton<MessageManager>.Instance.GetMessage( config.titleMessageId ), mes, null, null ) ) {
				switch ( config.dialogType ) {
				case DialogType.Button_Ok:
					_dialog.SetBtnC_Callback( config.callback );
					_dialog.SetCBtnLabel( brivovio.TBsingleton<MessageManager>.Instance.GetMessage( config.btnMessageId ) );
					break;
				case DialogType.Button_Yes_No:
					_dialog.SetBtnL_Callback( config.callback );
					_dialog.SetBtnR_Callback( config.callbackR );
					_dialog.SetLBtnLabel( brivovio.TBsingleton<MessageManager>.Instance.GetMessage( config.btnMessageId ) );
					_dialog.SetRBtnLabel( brivovio.TBsingleton<MessageManager>.Instance.GetMessage( config.btnRMessageId ) );
					break;
				}

				return true;	
			}
			return false;
		}

		// ダイアログの生成
		public bool CreateDialogOk( string title, string mes, string btn, EventDelegate.Callback callback = null, bool halfBlackFlg = true )
		{
			if ( this.CreateDialog( DialogType.Button_Ok, title, mes, callback, null, halfBlackFlg ) )
			{
				_dialog.SetCBtnLabel( btn );
				return true;
			}

			return false;
		}

		/// <summary>
		/// Follows the same refusal rules as CreateDialog, but it always requests the shade,
		/// placing it one below the standard dialog's depth.
		/// </summary>
		bool CreateWebDialog( DialogType state, string title, string url, EventDelegate.Callback callback = null, EventDelegate.Callback callback2 = null )
		{
			if( _dialog.IsShow() == true )
			{	// 既にダイアログが作られているので保留
				return false;
			}
			if( _webDialog.IsShow() == true )
			{	// 既にWebDialogが作られているので保留
				return false;
			}
			_webDialog.setUrl( title, url );

			switch ( state )
			{
			case DialogType.Button_Ok:		// OKボタンのダイアログ
				_webDialog.SetBtnC_Callback( callback );
				break;
			case DialogType.Button_Yes_No:	// Yes,Noボタンのダイアログ
				_webDialog.SetBtnL_Callback( callback );
				_webDialog.SetBtnR_Callback( callback2 );
				break;
			}

			_webDialog.PlayInAnime();
			_callHalfBlack = this.HalfBlackPlayInAnime( _dialog.depth-1 );

			// WebDialogを開いた時にスキンシップを切る
			brivovio.TBsingleton<FavoriteCharacter>.Instance.enableSkinShip = false;

			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( 3 );

			return true;
		}

		public bool CreateWebDialogOk( string title, string url, string btn, EventDelegate.Callback callback = null )
		{
			if ( this.CreateWebDialog( DialogType.Button_Ok, title, url, callback, null ) )
			{
				_webDialog.SetCBtnLabel( btn );
				return true;
			}

			return false;
		}

		public bool CreateWebDialogYesNo( string title, string url, string btnL, string btnR, EventDelegate.Callback callback = null, EventDelegate.Callback callback2 = null )
		{
			if ( this.CreateWebDialog( DialogType.Button_Yes_No, title, url, callback, callback2 ) )
			{
				_webDialog.SetLBtnLabel( btnL );
				_webDialog.SetRBtnLabel( btnR );
				return true;
			}

			return false;
		}

		#region ハーフブラック関係
		/// <summary>
		/// Moves the shade to the given depth before playing it; callers store the returned flag to
		/// decide later whether to wait on the shade.
		/// </summary>
		public bool HalfBlackPlayInAnime( int depth )
		{
			_halfBlack.SetDepth( depth );
			return _halfBlack.PlayInAnime();
		}

		public bool HalfBlackPlayOutAnime()
		{
			return _halfBlack.PlayOutAnime();
		}

		public bool IsShowHalfBlack()
		{
			return _halfBlack.IsShow();
		}

		public bool IsHideHalfBlack()
		{
			return _halfBlack.IsHide();
		}

		/// <summary>
		/// Combines with +=, so adding the same delegate twice calls it twice and needs two
		/// ClearHalfBlackOnClick calls to remove it.
		/// </summary>
		public void SetHalfBlackOnClick( Action task )
		{
			_halfBlack.onClick += task;
		}

		public void ClearHalfBlackOnClick( Action task )
		{
			_halfBlack.onClick -= task;
		}
		#endregion

		/// <summary>
		/// Forwards to the standard dialog only; the web dialog is not affected.
		/// </summary>
		public void setAnimEndCallback( VoidDelegateCallback animEndCallback )
		{
			_dialog.setAnimEndCallback( animEndCallback );
		}

		public bool IsShowDialog()
		{
			bool hbFlg = true;
			if( _callHalfBlack )
			{
				hbFlg = TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsShowHalfBlack();
			}
			return (_dialog.IsShow() && hbFlg);
		}

		/// <summary>
		/// Goes by the shade flag stored by the last CreateDialog; passing false skips the shade
		/// check entirely.
		/// </summary>
		public bool IsHideDialog( bool checkHalfBack = true )
		{
			bool hbFlg = true;
			if( _dialog.HalfBlackFlg && checkHalfBack  )
			{
				hbFlg = TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsHideHalfBlack();
			}
			return (!_dialog.IsShow() && hbFlg);
		}

		public bool IsShowWebDialog()
		{
			bool hbFlg = true;
			if( _callHalfBlack )
			{
				hbFlg = TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsShowHalfBlack();
			}
			return (_webDialog.IsShow() && hbFlg);
		}

		/// <summary>
		/// Reads the standard dialog's HalfBlackFlg, not _callHalfBlack, to decide whether to wait
		/// for the shade.
		/// </summary>
		public bool IsHideWebDialog()
		{
			bool hbFlg = true;
			if( _dialog.HalfBlackFlg )
			{
				hbFlg = TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsHideHalfBlack();
			}
			return (!_webDialog.IsShow() && hbFlg);
		}
	}
}
