/*
 * Shows the title screen. It sets a version label, shows the saved invite code, gives two buttons
 * their message texts, and records a touch anywhere through UIRootPanelManager.onClick into
 * isTouch. Callers poll isTouch, attach button handlers through SetCallback, and switch the two
 * labelled buttons on or off with EnableButton. Create subscribes to onClick and Destroy
 * unsubscribes, so each Create must be matched by a Destroy.
 */
using UnityEngine;
using brivovio;

namespace UI
{
	/**
	 * タイトル
	 */
	public class TitlePanel : PanelBase
	{
		/// タッチボタンの種別
		public enum Button
		{
			CLEAR_CACHE	= 0,	///< データ引継
			CHANGE_MODEL,		///< 機種変更
			TWITTER,			///< ツイッター
		}

		private UIButton	_clearCacheButton	= null;
		private UIButton	_changeModelButton	= null;
		private UIButton	_twitterButton		= null;

		/// <summary>
		/// OnClick sets this to true, and inside this class only Create clears it, so a caller that
		/// polls it must reset it itself.
		/// </summary>
		public		bool	isTouch	{ get; set; }

		/**
		 * コンストラクタ
		 */
		public TitlePanel() : base()
		{
		}

		/**
		 * 初期化
		 */
		public override void Create(GameObject go)
		{
			base.Create(go);

			// クリア
			isTouch = false;

			// バージョン表記
			UILabel versionLabel = TBmonoBehaviour.SearchAssignPass< UILabel >(_panel.transform, "Txt_version");
			versionLabel.text = "ver " + TBversion.GetAppVersion();

			// id表記
			UILabel id = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "Txt_ID");
			int invitecode = SaveData.GetInt("InviteCode", 0);
			// A saved value of 0 means there is no code, and the ID label is left blank.
			if(0 == invitecode)
			{
				id.text = string.Empty;
			}
			else
			{
				id.text = string.Format("ID {0}", invitecode);
			}

			/// データ引継ボタン
			_clearCacheButton = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "com_btn_001");
			UILabel textClearCacheButton = TBmonoBehaviour.SearchAssignPass< UILabel >(_clearCacheButton.transform, "Txt_btn_001");
			textClearCacheButton.text = TBsingleton<MessageManager>.Instance.GetMessage(85);
			_clearCacheButton.enabled = true;

			/// 機種変更ボタン
			_changeModelButton = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "com_btn_002");
			// The label variable is reused for the second button's text.
			textClearCacheButton = TBmonoBehaviour.SearchAssignPass< UILabel >(_changeModelButton.transform, "Txt_btn_002");
			textClearCacheButton.text = TBsingleton<MessageManager>.Instance.GetMessage(84);
			_changeModelButton.enabled = true;

			/// ツイッターボタン
			_twitterButton = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "Twitter_btn");
			// The Twitter button has no label set here, and EnableButton leaves it alone.
			_twitterButton.enabled = true;

            // タッチイベント追加
            TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.onClick += OnClick;
		}

		/**
		 * 破棄
		 */
		public override void Destroy()
		{
            // タッチイベント解除
            TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.onClick -= OnClick;

			// The onClick handler is removed above before base.Destroy runs.
			base.Destroy();
		}

		/**
		 * ボタンイベント設定
		 */
		public void SetCallback(Button state, EventDelegate.Callback callback)
		{
			// A value outside the three cases attaches nothing.
			switch(state)
			{
			case Button.CLEAR_CACHE:
				EventDelegate.Set(_clearCacheButton.onClick, callback);
				break;
			case Button.CHANGE_MODEL:
				EventDelegate.Set(_changeModelButton.onClick, callback);
				break;
			case Button.TWITTER:
				EventDelegate.Set(_twitterButton.onClick, callback);
				break;
			}
		}

		/// 押せる？
		public void EnableButton(bool enable)
		{
			// Only the two labelled buttons are toggled; the Twitter button keeps its state.
			_clearCacheButton.enabled = enable;
			_changeModelButton.enabled = enable;
		}

		/// タッチされたら
		private void OnClick()
		{
			// Stays true until a caller clears it.
			isTouch = true;
		}
	}
}
