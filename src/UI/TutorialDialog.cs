/*
 * Shows a paged, image-only tutorial, where tutorialNo picks a Resource entry from a static table
 * of per-page arrays: atlas asset labels, sprite names, and title and description message IDs.
 * Show queues ShowProc on the task worker. ShowProc loads and awaits every atlas bundle, fills
 * page 0, decides which bottom buttons appear and then reveals the panel over a half-black
 * backdrop. L and R move _nowPage between 0 and _maxPage through NextPage and PrevPage, each
 * refreshing the image and button states. Close queues CloseProc, which hides the panel, unloads
 * the bundles, may clear the tutorial and finally sets isHide.
 */
using System.Collections;
using System.Collections.Generic;
using brivovio;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// 画像のみ特化したチュートリアルダイアログ
	/// </summary>
	public class TutorialDialog : PanelBase
	{
		/// <summary>
		/// Indexes into _buttons, _buttonCaptions and _buttonObjs. Enter is the red centre button
		/// object (button_C_red), and NUM is the array length, 4.
		/// </summary>
		private enum Button
		{
			L		= 0,
			C		,
			R		,
			Enter	,
			NUM		,
		}

		#region pointer

		/// <summary>チュートリアル画像</summary>
		private UISprite _tutoImage;

		#endregion


		/// <summary>	 非表示状態か？ のプロパティ</summary>
		public bool isHide {	  get;	private set;}


		/// <summary>	 Panel初期化</summary>
		public override void Create(GameObject go)
		{
			base.Create(go);
			// Reset here and in ShowDlg(true); only CloseProc sets it to true, so callers can poll
			// it to learn that a close has finished.
			isHide = false;

			//	animation/under_btn/■
			GameObject obj = _panel.transform.SearchAssignPass("animation");
			// Every button lookup below is relative to animation/under_btn, so all four button
			// objects must exist under that node.
			GameObject obj_base = obj.transform.SearchAssignPass("under_btn");

			{
				_buttonObjs[0] = obj_base.transform.SearchAssignPass("button_L");
				// All four buttons start inactive; ShowProc decides which ones become visible for
				// the chosen tutorial.
				_buttonObjs[0].SetActive(false);
				_buttons[0] = _buttonObjs[0].GetComponent<UIButton>();
				_buttonCaptions[0] = _buttonObjs[0].transform.SearchAssignPass<UILabel>("text");
				_buttonCaptions[0].text = TBsingleton<MessageManager>.Instance.GetMessage( 3693 );
			}
			{
				_buttonObjs[1] = obj_base.transform.SearchAssignPass("button_C");
				_buttonObjs[1].SetActive(false);
				_buttons[1] = _buttonObjs[1].GetComponent<UIButton>();
				// Both centre buttons close the dialog by default. SetButtonC with a callback
				// replaces this binding and then appends Close after it.
				EventDelegate.Set(_buttons[1].onClick, new EventDelegate.Callback(Close));
				_buttonCaptions[1] = _buttonObjs[1].transform.SearchAssignPass<UILabel>("text");
				_buttonCaptions[1].text = TBsingleton<MessageManager>.Instance.GetMessage( 87 );
			}
			{
				_buttonObjs[2] = obj_base.transform.SearchAssignPass("button_R");
				_buttonObjs[2].SetActive(false);
				_buttons[2] = _buttonObjs[2].GetComponent<UIButton>();
				_buttonCaptions[2] = _buttonObjs[2].transform.SearchAssignPass<UILabel>("text");
				_buttonCaptions[2].text = TBsingleton<MessageManager>.Instance.GetMessage( 300 );
			}
			{
				_buttonObjs[3] = obj_base.transform.SearchAssignPass("button_C_red");
				_buttonObjs[3].SetActive(false);
				_buttons[3] = _buttonObjs[3].GetComponent<UIButton>();
				EventDelegate.Set(_buttons[3].onClick, new EventDelegate.Callback(Close));
				_buttonCaptions[3] = _buttonObjs[3].transform.SearchAssignPass<UILabel>("text");
				_buttonCaptions[3].text = TBsingleton<MessageManager>.Instance.GetMessage( 2296 );
			}

			//	images
			obj_base = obj.transform.SearchAssignPass("tutorial");
			// The sprite whose atlas and sprite name ShowProc, SetSprite and the SetImage methods
			// swap for each page.
			_tutoImage = obj_base.transform.SearchAssignPass<UISprite>("tuto_images");

		}


		/// <summary>	 表示</summary>
		public override void Show(bool hide = false, int option = 0)
		{
			// With hide set, Show routes to Close, so it is the entry point for both opening and
			// closing.
			if (!hide)
			{
				// Page state and the L/R bindings are reset before ShowProc runs, because ShowProc
				// adds to _maxPage instead of assigning it and rebinds L/R only when there is more
				// than one page.
				_maxPage		  = 0;
				_nowPage		  = 0;
				SetButtonL( null );
				SetButtonR( null );

				TBsingleton<TaskWorker>.Instance.AddTask( ShowProc(), false );
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// Key into _tutroalSprites, read again by ShowProc, SetSprite and CloseProc. It must be
		/// set before Show and kept until CloseProc ends, or the bundles unloaded will not be the
		/// ones that were loaded.
		/// </summary>
		public TutorialManager.No tutorialNo	{  get; set; }


		/// <summary>	 Renderer 有効／無効化 </summary>
		private void ShowDlg(bool show)
		{
			// The base Show takes a hide flag, hence the negation: ShowDlg(true) calls
			// base.Show(false, 0).
			base.Show(!show, 0);
			if (show)
			{
				UIPanel	  panel				   = _panel.GetComponent<UIPanel>();
				// The backdrop goes one depth below the dialog's UIPanel, so it darkens what lies
				// behind the dialog without covering the dialog. The returned flag decides whether
				// ShowProc waits for the backdrop to appear.
				_callHalfBlackAnimation			= TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime( panel.depth - 1 );
				isHide							 = false;
			}
			else
			{
				// The returned flag decides whether CloseProc waits for the backdrop to disappear.
				_callHalfBlackAnimation			= TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
			}
		}



		/// <summary>	 戻るボタン</summary>
		private void Close()
		{
			// Closing is asynchronous; isHide turns true only once CloseProc completes.
			TBsingleton<TaskWorker>.Instance.AddTask( CloseProc(), false );
		}

		private void NextPage()
		{
			// Clamping keeps the index in range at either end. For example, with _maxPage 2 and
			// _nowPage 2, NextPage computes Clamp(3, 0, 2) and stays on page 2.
			_nowPage = Mathf.Clamp( _nowPage + 1, 0, _maxPage );
			SetSprite();
			EnableButtons();
		}

		private void PrevPage()
		{
			_nowPage = Mathf.Clamp( _nowPage - 1, 0, _maxPage );
			SetSprite();
			EnableButtons();
		}

		private void SetSprite()
		{
			Resource res;
			// An unknown tutorialNo leaves the current image and texts as they are.
			if (!_tutroalSprites.TryGetValue( tutorialNo, out res ))
			{
				return;
			}

			// This page's atlas bundle must already be loaded; ShowProc loads every label of the
			// entry before any page button is bound.
			GameObject obj = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( res._atlases[_nowPage] );
			_tutoImage.atlas		= obj.GetComponent<UIAtlas>();
			_tutoImage.spriteName = res._sprites[_nowPage];

			SetTitle( res._titles[_nowPage] );
			SetDescription( res._descriptions[_nowPage] );
			// The caution text uses the same message ID for every page and every tutorial.
			SetCaoution( 2303 );
		}

		private void EnableButtons()
		{
			// On the last page the centre button becomes usable and R is disabled. Leaving the
			// last page re-enables R but does not disable C again, so once the last page has been
			// seen, C stays enabled.
			if (_maxPage == _nowPage)
			{
				_buttons[1].isEnabled = true;
				_buttons[2].isEnabled = false;
			}
			else
			{
				_buttons[2].isEnabled = true;
			}

			// L is disabled only on page 0.
			if (_nowPage==0)
			{
				_buttons[0].isEnabled = false;
			}
			else
			{
				_buttons[0].isEnabled = true;
			}
		}

		/// <summary>	 タイトルの設定</summary>
		public void SetTitle(ushort msgId)
		{
			OutGameMessage.setMsgData(	_panel, "animation/tutorial/Txt_index", msgId);
		}
		/// <summary>	 説明の設定</summary>
		public void SetDescription(ushort msgId)
		{
			OutGameMessage.setMsgData(	_panel, "animation/tutorial/Txt_description", msgId);
		}
		/// <summary>	 注意書きの設定</summary>
		public void SetCaoution(ushort msgId)
		{
			OutGameMessage.setMsgData(	_panel, "animation/tutorial/Txt_caution", msgId);
		}
		/// <summary>	 イメージのアトラスの設定(直アトラス)</summary>
		public void SetImageAtlas(UIAtlas atlas)
		{
			_tutoImage.atlas	= atlas;
		}
		/// <summary>	 イメージのスプライトの設定</summary>
		public void SetImageSprite(string name)
		{
			_tutoImage.spriteName	= name;
		}

		
		
		/// <summary>	 Button設定</summary>
		private void SetButton(int index, EventDelegate.Callback callback)
		{
			// A null callback empties the click list. Otherwise EventDelegate.Set replaces
			// whatever was bound, so exactly one handler remains.
			if (callback == null)
			{
				_buttons[index].onClick.Clear();
			}
			else
			{
				EventDelegate.Set(_buttons[index].onClick, callback );
			}
		}
		
		/// <summary>	 左ボタン</summary>
		public void SetButtonL(EventDelegate.Callback callback)
		{
			SetButton( (int)Button.L, callback );
		}
		
		/// <summary>	 中ボタン ※基本、クリック時に"Close"イベント追加</summary>
		public void SetButtonC(EventDelegate.Callback callback)
		{
			if (callback == null)
			{
				_buttons[(int)Button.C].onClick.Clear();
			}
			else
			{
				EventDelegate.Set(_buttons[(int)Button.C].onClick, callback );
				// Close is appended after the caller's handler, so the handler runs first and the
				// dialog then closes.
				EventDelegate.Add(_buttons[(int)Button.C].onClick, new EventDelegate.Callback(Close));
			}
		}
		
		/// <summary>	 右ボタン</summary>
		public void SetButtonR(EventDelegate.Callback callback)
		{
			SetButton( (int)Button.R, callback );
		}



		#region 静的メンバ変数 - アトラス設定

		/// <summary>アトラス設定 - チュートリアル(初心者)</summary>
		private static readonly int[] _tutorial01Atlas =	new int[]
															{
																10,
															};

		/// <summary>アトラス設定 - チュートリアル(ゲーム開始1回目)</summary>
		private static readonly int[] _tutorial02Atlas =	new int[]
															{
																11,
																12,
																13,
															};

		/// <summary>アトラス設定 - チュートリアル(インゲーム1回目)</summary>
		private static readonly int[] _tutorial03Atlas =	new int[]
															{
															};

		/// <summary>アトラス設定 - チュートリアル(看護1回目)</summary>
		private static readonly int[] _tutorial04Atlas =	new int[]
															{
																14,
															};
		
		/// <summary>アトラス設定 - チュートリアル(炭獲得後1回目)</summary>
		private static readonly int[] _tutorial05Atlas =	new int[]
															{
															};
		
		/// <summary>アトラス設定 - チュートリアル(ホーム画面1回目)</summary>
		private static readonly int[] _tutorial06Atlas =	new int[]
															{
															};

		/// <summary>アトラス設定 - チュートリアル(ガチャ)</summary>
		private static readonly int[] _tutorial07Atlas =	new int[]
															{
																15,
															};

		/// <summary>アトラス設定 - チュートリアル(ガチャ)</summary>
		private static readonly int[] _tutorial08Atlas =	new int[]
															{
																16,
															};
		/// <summary>アトラス設定 - 開発者ショートカット</summary>
		private static readonly int[] _tutorial09Atlas =	new int[]
															{
																17,
															};
		#endregion

		#region 静的メンバ変数 - スプライト名設定

		/// <summary>スプライト設定 - チュートリアル(初心者)</summary>
		private static readonly string[] _tutorial01Sprite =	new string[]
																{
																	"ui_tuto_images_001_000",
																};
		
		/// <summary>スプライト設定 - チュートリアル(ゲーム開始1回目)</summary>
		private static readonly string[] _tutorial02Sprite =	new string[]
																{
																	"ui_tuto_images_002_000",
																	"ui_tuto_images_003_000",
																	"ui_tuto_images_004_000",
																};
		
		/// <summary>スプライト設定 - チュートリアル(インゲーム1回目)</summary>
		private static readonly string[] _tutorial03Sprite =	new string[]
																{
																};
		
		/// <summary>スプライト設定 - チュートリアル(看護1回目)</summary>
		private static readonly string[] _tutorial04Sprite =	new string[]
																{
																	"ui_tuto_images_005_000",
																};
		
		/// <summary>スプライト設定 - チュートリアル(炭獲得後1回目)</summary>
		private static readonly string[] _tutorial05Sprite =	new string[]
																{
																};
		
		/// <summary>スプライト設定 - チュートリアル(ホーム画面1回目)</summary>
		private static readonly string[] _tutorial06Sprite =	new string[]
																{
																};
		/// <summary>スプライト設定 - チュートリアル(ガチャ)</summary>
		private static readonly string[] _tutorial07Sprite =	new string[]
																{
																	"ui_tuto_images_006_000",
																};
		/// <summary>スプライト設定 - チュートリアル(ガチャ)</summary>
		private static readonly string[] _tutorial08Sprite =	new string[]
																{
																	"ui_tuto_images_007_000",
																};
		/// <summary>スプライト設定 - 開発者ショートカット</summary>
		private static readonly string[] _tutorial09Sprite =	new string[]
																{
																	"ui_tuto_images_008_000",
																};
		#endregion

		#region 静的メンバ変数 - タイトルメッセージID設定

		/// <summary>タイトルメッセージID設定 - チュートリアル(初心者)</summary>
		private static readonly ushort[] _tutorial01Title =	new ushort[]
															{
																3694,
															};

		/// <summary>タイトルメッセージID設定 - チュートリアル(ゲーム開始1回目)</summary>
		private static readonly ushort[] _tutorial02Title =	new ushort[]
															{
																3696,
																3698,
																3700,
															};
		/// <summary>タイトルメッセージID設定 - チュートリアル(インゲーム1回目)</summary>
		private static readonly ushort[] _tutorial03Title =	new ushort[]
															{
															};
		/// <summary>タイトルメッセージID設定 - チュートリアル(看護1回目)</summary>
		private static readonly ushort[] _tutorial04Title =	new ushort[]
															{
																313,
															};
		/// <summary>タイトルメッセージID設定 - チュートリアル(炭獲得後1回目)</summary>
		private static readonly ushort[] _tutorial05Title =	new ushort[]
															{
															};
		/// <summary>タイトルメッセージID設定 - チュートリアル(ホーム画面1回目)</summary>
		private static readonly ushort[] _tutorial06Title =	new ushort[]
															{
															};
		/// <summary>タイトルメッセージID設定 - チュートリアル(ガチャ1回目)</summary>
		private static readonly ushort[] _tutorial07Title =	new ushort[]
															{
																316,
															};
		/// <summary>タイトルメッセージID設定 - チュートリアル(ガチャ)</summary>
		private static readonly ushort[] _tutorial08Title =	new ushort[]
															{
																322,
															};
		/// <summary>タイトルメッセージID設定 - 開発者ショートカット</summary>
		private static readonly ushort[] _tutorial09Title =	new ushort[]
															{
																3119,
															};
		#endregion

		#region 静的メンバ変数 - 説明メッセージID設定

		/// <summary>説明メッセージID設定 - チュートリアル(初心者)</summary>
		private static readonly ushort[] _tutorial01Description =	new ushort[]
																	{
																		3695,
																	};
		/// <summary>説明メッセージID設定 - チュートリアル(ゲーム開始1回目)</summary>
		private static readonly ushort[] _tutorial02Description =	new ushort[]
																	{
																		3697,
																		3699,
																		3701,
																	};
		/// <summary>説明メッセージID設定 - チュートリアル(インゲーム1回目)</summary>
		private static readonly ushort[] _tutorial03Description =	new ushort[]
																	{
																	};
		/// <summary>説明メッセージID設定 - チュートリアル(看護1回目)</summary>
		private static readonly ushort[] _tutorial04Description =	new ushort[]
																	{
																		315,
																	};
		/// <summary>説明メッセージID設定 - チュートリアル(炭獲得後1回目)</summary>
		private static readonly ushort[] _tutorial05Description =	new ushort[]
																	{
																	};
		/// <summary>説明メッセージID設定 - チュートリアル(ホーム画面1回目)</summary>
		private static readonly ushort[] _tutorial06Description =	new ushort[]
																	{
																	};
		/// <summary>説明メッセージID設定 - チュートリアル(ガチャ)</summary>
		private static readonly ushort[] _tutorial07Description =	new ushort[]
																	{
																		321,
																	};
		/// <summary>説明メッセージID設定 - チュートリアル(ガチャ)</summary>
		private static readonly ushort[] _tutorial08Description =	new ushort[]
																	{
																		323,
																	};
		/// <summary>説明メッセージID設定 - 開発者ショートカット</summary>
		private static readonly ushort[] _tutorial09Description =	new ushort[]
																	{
																		3992,
																	};
		#endregion



		#region 静的メンバ変数 - テーブル

		/// <summary>
		/// One tutorial's page data as four parallel arrays. Index i of every array belongs to page
		/// i, so all four need the same length. Loading and unloading skip atlas labels of zero or
		/// below, and an entry with empty arrays yields no page at all.
		/// </summary>
		private class Resource
		{
			public Resource(int[] atlases, string[] sprites,
							ushort[] titles, ushort[] descriptions)
			{
				_atlases		= atlases;
				_sprites		= sprites;
				_titles			= titles;
				_descriptions	= descriptions;
			}

			public int[]	_atlases;
			public string[]	_sprites;
			public ushort[]	_titles;
			public ushort[]	_descriptions;
		}

		/// <summary>チュートリアルNo ⇒ リソース テーブル</summary>
		private static readonly Dictionary<TutorialManager.No, Resource> _tutroalSprites
			= new Dictionary<TutorialManager.No, Resource>()
			{
				{ TutorialManager.No.Start, new Resource( _tutorial01Atlas, _tutorial01Sprite,
															_tutorial01Title, _tutorial01Description ) },
				{ TutorialManager.No.Mission,   new Resource( _tutorial02Atlas, _tutorial02Sprite,
															_tutorial02Title, _tutorial02Description ) },
				{ TutorialManager.No.InGame,   new Resource( _tutorial03Atlas, _tutorial03Sprite,
															_tutorial03Title, _tutorial03Description ) },
				{ TutorialManager.No.Nursing,   new Resource( _tutorial04Atlas, _tutorial04Sprite,
															_tutorial04Title, _tutorial04Description ) },
				{ TutorialManager.No.Sumi,   new Resource( _tutorial05Atlas, _tutorial05Sprite,
															_tutorial05Title, _tutorial05Description ) },
				{ TutorialManager.No.Home,      new Resource( _tutorial06Atlas, _tutorial06Sprite,
															_tutorial06Title, _tutorial06Description ) },
				{ TutorialManager.No.Gacha,   new Resource( _tutorial07Atlas, _tutorial07Sprite,
															_tutorial07Title, _tutorial07Description ) },
				{ TutorialManager.No.Equipment, new Resource( _tutorial08Atlas, _tutorial08Sprite,
															_tutorial08Title, _tutorial08Description ) },
				{ TutorialManager.No.Beginner,  new Resource( _tutorial09Atlas, _tutorial09Sprite,
															_tutorial09Title, _tutorial09Description ) },


			};
		#endregion

		private AssetBundleFileHandle _abfhTutorImage;

		/// <summary>
		/// Holds the flag returned by the half-black calls in ShowDlg. When true, the coroutines
		/// block until the backdrop has fully appeared or disappeared.
		/// </summary>
		private bool _callHalfBlackAnimation;


		#region CoRoutine

		/// <summary>	 表示処理</summary>
		private	IEnumerator ShowProc()
		{
			Resource res;
			if (!_tutroalSprites.TryGetValue( tutorialNo, out res ))
			{
				// With no table entry for tutorialNo the coroutine ends here, and the panel is
				// never shown.
				yield break;
			}
			// ロード
			for (int i=0; i<res._atlases.Length; i++)
			{
				int assetLabel  = res._atlases[i];
				// Labels of zero or below are skipped here, in the wait loop below and in
				// CloseProc.
				if (0 < assetLabel)
				{
					TBsingleton<AssetBundleFileManager>.Instance.Load( assetLabel );
				}
			}
			// 1フレ待ち
			yield return TBUnityUtility.WaitForEndOfFrame;

			// Every load has been requested before the first wait begins. Each label is then
			// polled once per frame until IsLoaded2 returns true.
			for (int i=0; i<res._atlases.Length; i++)
			{
				int assetLabel  = res._atlases[i];
				if (0 < assetLabel)
				{
					int		errorno = 0;
					// ローディングの終了待ち
					while (!TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2( assetLabel, out errorno ))
					{
						yield return TBUnityUtility.WaitForEndOfFrame;
					}

				}
			}

			// Page 0 is shown directly; an entry with empty arrays, such as InGame, has no page to fill in.
			if (0 < res._atlases.Length)
			{
				GameObject obj = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( res._atlases[0] );
				_tutoImage.atlas		= obj.GetComponent<UIAtlas>();
				_tutoImage.spriteName	= res._sprites[0];

				SetTitle( res._titles[0] );
				SetDescription( res._descriptions[0] );
				SetCaoution(2303);
			}

			// 初回時は戻るの代わりに決定を表示
			_buttonObjs[(int)Button.R].SetActive(false);
			// Paging buttons start hidden and are shown below only when the entry has more than
			// one page.
			_buttonObjs[(int)Button.L].SetActive(false);

			// The Beginner tutorial shows the red Enter button in place of the centre button;
			// Create bound both to Close.
			if (tutorialNo==TutorialManager.No.Beginner)
			{
				_buttonObjs[(int)Button.Enter].SetActive(true);
				_buttons[(int)Button.Enter].isEnabled = true;

				_buttonObjs[(int)Button.C].SetActive(false);
				_buttons[(int)Button.C].isEnabled = false;
			}
			else
			{
				_buttonObjs[(int)Button.Enter].SetActive(false);
				_buttons[(int)Button.Enter].isEnabled = false;

				_buttonObjs[(int)Button.C].SetActive(true);
				_buttons[(int)Button.C].isEnabled = true;
			}


			// Show zeroed _maxPage, so this gives the last page index. Mission's three sprites
			// give 0 + 3 - 1 = 2, a single sprite gives 0, and an empty entry such as InGame gives
			// -1, which skips the paging setup.
			_maxPage += res._sprites.Length-1;
			if (0 < _maxPage)
			{
				SetButtonR( new EventDelegate.Callback(NextPage) );
				SetButtonL( new EventDelegate.Callback(PrevPage) );
				_buttonObjs[(int)Button.R].SetActive(true);
				_buttonObjs[(int)Button.L].SetActive(true);

				_buttons[(int)Button.R].isEnabled = true;
				_buttons[(int)Button.L].isEnabled = false;
				// The centre button stays disabled while pages remain, so in a multi-page tutorial
				// it becomes usable only on the last page, where EnableButtons enables it.
				_buttons[(int)Button.C].isEnabled = false;
			}


			// Page 0 and the buttons are set up before the panel is made visible, so the first
			// shown frame is already complete.
			ShowDlg( true );


			// 半黒画面の状態を確認するコルーチン
			if (_callHalfBlackAnimation)
			{
				// The coroutine ends only after the dialog manager reports the backdrop fully
				// shown.
				while (!TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsShowHalfBlack())
				{
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
			}
			yield break;
		}


		/// <summary>	 破棄処理</summary>
		private	IEnumerator CloseProc()
		{
			// The panel and backdrop start hiding before any bundle is unloaded.
			ShowDlg( false );
			int		assetLabel = 0;

			Resource res;
			if (!_tutroalSprites.TryGetValue( tutorialNo, out res ))
			{
				// An unknown tutorialNo ends the close here, after hiding but before isHide is
				// set, so isHide stays false.
				yield break;
			}

			for (int i=0; i<res._atlases.Length; i++)
			{
				assetLabel  = res._atlases[i];
				if (0 < assetLabel)
				{
					TBsingleton<AssetBundleFileManager>.Instance.Unload( assetLabel );
				}
			}
			// 1フレ待ち
			yield return TBUnityUtility.WaitForEndOfFrame;

			// All unloads are requested first. Each label is then polled once per frame until
			// IsLoaded2 reports it gone, except label 10, the Start entry's atlas in the table,
			// which is not waited on.
			for (int i=0; i<res._atlases.Length; i++)
			{
				assetLabel  = res._atlases[i];
				if (0<assetLabel && assetLabel!=10)
				{
					int		errorno = 0;
					// ローディングの終了待ち
					while (TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2( assetLabel, out errorno ))
					{
						yield return TBUnityUtility.WaitForEndOfFrame;
					}
				}
			}

			//説明画面が閉じられた際にStepを進める処理
			//中や上のButtonで処理しようとしたが、TutorialGiudとButtonのCallbackが
			//競合する事でシナリオの進行が不安定になる場面があるため、StepIndexが初期値(チュートリアル開始)
			//とゲームスタート直後のチュートリアルだけは下で進行させる。
			if(tutorialNo == TutorialManager.No.Equipment || tutorialNo == TutorialManager.No.Beginner)
			{
				TBsingleton<TutorialManager>.Instance.ClearTutorial( tutorialNo );
			}

			// 半黒画面の状態を確認するコルーチン
			if (_callHalfBlackAnimation)
			{
				// Waits for the backdrop to fade out only when the hide call in ShowDlg returned
				// true.
				while (!TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsHideHalfBlack())
				{
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
			}
			// Set last, so true means the unload waits and the backdrop wait have both finished.
			isHide	= true;
			yield break;
		}

		#endregion

		/// <summary>
		/// Filled once in Create and indexed with the Button enum.
		/// </summary>
		private UIButton[]	_buttons		= new UIButton[(int)Button.NUM];
		private UILabel[]	_buttonCaptions	= new UILabel[(int)Button.NUM];
		private GameObject[]	_buttonObjs		= new GameObject[(int)Button.NUM];

		/// <summary>
		/// Last valid page index for the current tutorial; _nowPage is moved only through the
		/// clamped NextPage and PrevPage.
		/// </summary>
		private int _maxPage;
		private int _nowPage;
	}

}
