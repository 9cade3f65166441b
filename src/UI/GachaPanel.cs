/*
 * Shows the gacha menu as a horizontally paged banner scroller. OpenPanel stores the GachaFlow and
 * rebuilds everything from its gacha data: each entry gets a banner, a page marker, a button group
 * and an optional balloon, held in index-parallel lists. The banner textures are downloaded by a
 * coroutine task. Update moves from INIT to WAIT to MENU, which it reaches only once _pageMarkList
 * exists. In MENU it tracks the current page from the scroll clip offset and refreshes the arrows,
 * markers, buttons and texts. Gacha button presses reach the handler given to SetOnGachaExcute.
 * PanelExit and Destroy tear the objects down, cancel the download and destroy the textures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using brivovio;
using Caltenex.WebNetwork;
using OutGame.Gacha;

namespace UI
{
	/// <summary>
	/// ガチャメニューパネル
	/// </summary>
	public class GachaPanel : PanelBase
	{
		/// <summary>
		/// Sound effect id passed to PlaySE when either page arrow is pressed.
		/// </summary>
		private const int _selectArrowSE = 1;

		/// <summary>
		/// 進捗状況列挙子
		/// </summary>
		public enum State
		{
			INIT = 0,					//				初期化をするための1DUMMYフレーム
			WAIT,						//				何かを待っている状態
			MENU,						//				ガチャメニューの時間
			DRAWLOTTERIES_START,		//				抽選開始
			STANDBY,					//				待機中
			PANEL_END					//				終了
		}
		public State _state;						// 進捗状況

		/// <summary>
		/// コールバックを差し込めるボタンの定義
		/// </summary>
		public enum Button
		{
			HOME,						//				ホームボタンシーン遷移
			BACK,						//				戻るボタンシーン遷移
			CHECK_GACHA					//				確率表を見る画面への遷移
		}

		private GachaFlow _flow;//				ガチャコントローラーへの参照
		private UIButton _btnL;						// ボタン左
		private UIButton _btnR;						// ボタン右
		private UIButton _btnCheckGacha;			// ボタン確率を見る
		private UISprite _btnLspr;					// ボタン左
		private UISprite _btnRspr;					// ボタン右
		private EventDelegate _evCheckGacha;		// ボタンデリゲート(確率を見る)

		private GameObject _scrollView;
		private UIGrid _grid;						// スクロールビューグリット
		private GameObject _bannerBase;				// スクロールビューベースObj
		private UIGrid _pageGrid;					// ページ管理グリット
		private GameObject _pageBase;				// ページベースObj
		private GameObject _uiset;					// パネル内の所定位置にくっつける為の親
		private GameObject[] _poss;					// パネル内の所定位置にくっつける為の親
		private GameObject[] _btnSetBase;			// ボタンセット

		/// <summary>
		/// Task id returned by TaskWorker.AddTask; 0 means no download is running, so
		/// CanselAndUnloadBanner skips the cancel.
		/// </summary>
		private uint _banner_task = 0;							// 画像取得処理用
		private List<GameObject> _bannerList;					//設置直後はページ数が判定れないのでスクロール時判定するのはココ参照
		/// <summary>
		/// Each entry is { image file name, UITexture, attempted flag, error picture GameObject or
		/// null }, one per banner in banner order.
		/// </summary>
		private List<object[]> _texList = null;
		private List<GameObject> _pageMarkList = null;			//単なるページ数
		private List<GameObject> _buttonsList = null;			//ガチャ用ボタン
		private List<GameObject> _balloonsList = null;			//吹き出し

		private const float WIDTH = 640;						// ページ幅

		int oldPage;											//直前のページ切り替え番号-リセット目的


		private GachaFlow.GachaButtonCallback.OnExcute _onGachaExcute;

		/// <summary>
		/// 生成
		/// </summary>
		/// <param name="go"></param>
		public override void Create(GameObject go)
		{
			// 親生成
			base.Create(go);
			
			// オブジェクト取得
			_uiset = _panel.transform.SearchAssignPass("UIset");

			// Three hidden position templates, null_btnpos_1 to null_btnpos_3, chosen in
			// addBanners by the number of buttons in a gacha.
			_poss = new GameObject[3];
			for ( var i = 0 ; i < _poss.Length ; ++i )
			{
				_poss[i] = _uiset.transform.SearchAssignPass( "null_btnpos_" + (i+1).ToString() );
				_poss[i].SetActive( false );
			}
			
			GameObject btnSets = _uiset.transform.SearchAssignPass( "btnSets" );
			int  btnSetCount = btnSets.transform.childCount;
			// One hidden template per child of btnSets, found by name; with four children these
			// are btnSet001 to btnSet004.
			_btnSetBase = new GameObject[btnSetCount];
			
			for ( var i = 0 ; i < btnSetCount ; ++i )
			{
				_btnSetBase[ i ] = btnSets.transform.SearchAssignPass( "btnSet" + (i+1).ToString("D3") );
				_btnSetBase[i].SetActive( false );	
			}
			
			// 左ボタン
			_btnL = _panel.transform.SearchAssignPass<UIButton>("UIset/arrowPanel/arrow_left");
			_btnLspr = _panel.transform.SearchAssignPass<UISprite>("UIset/arrowPanel/arrow_left");
			// EventDelegate.Set replaces any existing onClick handlers, so calling Create again
			// does not stack callbacks.
			EventDelegate.Set(_btnL.onClick, LeftButtonCallback);
			
			// 右ボタン
			_btnR = _panel.transform.SearchAssignPass<UIButton>("UIset/arrowPanel/arrow_right");
			_btnRspr = _panel.transform.SearchAssignPass<UISprite>("UIset/arrowPanel/arrow_right");
			EventDelegate.Set(_btnR.onClick, RightButtonCallback);
			
			// ページコントロール
			_pageGrid = _panel.transform.SearchAssignPass<UIGrid>("UIset/pageControl");
			_pageBase =  _panel.transform.SearchAssignPass("UIset/page_off_01");
			_pageBase.SetActive(false);

			// 確率を見るボタン
			_btnCheckGacha = _panel.transform.SearchAssignPass<UIButton>("UIset/list_btn");
				
			// スクロールビュー
			_scrollView = _panel.transform.SearchAssignPass("UIset/Scroll/Scroll View");
			UIScrollView scroll = _scrollView.GetComponent<UIScrollView>();
			scroll.contentPivot = UIWidget.Pivot.TopLeft;
			_grid = _scrollView.transform.SearchAssignPass<UIGrid>("Grid");
			_grid.pivot = UIWidget.Pivot.TopLeft;
			
			// バナーベース
			_bannerBase = _scrollView.transform.SearchAssignPass("null_event_top");
			_bannerBase.transform.localPosition = new Vector3(0,0,0);
			// Kept inactive as a clone source; addBanners activates each copy.
			_bannerBase.SetActive(false);
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <param name="hide">表示、非表示</param>
		/// <param name="option">表示、非表示タイプ(認識番号)</param>
		public override void Show(bool hide = false, int option = 0)
		{
			base.Show(hide, option);
		}
		
		public void panelOff()
		{
		}
		
		/// <summary>
		/// シーン開始
		/// </summary>
		/// <param name="flow">フローからもってくる</param>
		public void OpenPanel(GachaFlow flow)
		{
			// -1 never matches a real page, so the first MENU frame always calls RefreshPageInfo.
			oldPage = -1;
			
			_flow = flow;

			Show(false,0);

			_state = State.INIT;
			
			getGachaListRes( );
		}
		private void getGachaListRes()
		{		
			// バナーリストの取得
			CanselAndUnloadBanner();
			addBanners();

			// The coroutine reads _texList, so it has to be started after addBanners has filled
			// it.
			_banner_task = brivovio.TBsingleton<TaskWorker>.Instance.AddTask( BannerLoadCoroutine(), false );
		}

		/// <summary>
		/// バナーリスト表示を生成
		/// グリットに設置
		/// </summary>
		private void addBanners()
		{
			List<NwoGachaData> datas = _flow.GetGachaDatas ();
			
			// With null data no lists are built, so on a first open or after PanelExit Update
			// stays in WAIT.
			if( datas != null )
			{
				_bannerList = new List<GameObject>();
				_texList = new List<object[]>();
				//ピンの場所
				_pageMarkList = new List<GameObject>();
				_buttonsList = new List<GameObject>();
				_balloonsList = new List<GameObject>();
				for(int i=0;i<datas.Count;i++)
				{
					//バナー枠設置
					GameObject banner = UnityEngine.Object.Instantiate( _bannerBase);
					banner.transform.localPosition = new Vector3(0,0,0);
					banner.transform.SetParent( _grid.transform, false);
					banner.SetActive(true);
					_bannerList.Add(banner);

					//バナー設置
					UITexture tex = banner.transform.Find("DownloadTex").gameObject.GetComponent<UITexture>();

					//画像リクエスト時に必要
					GameObject errorPicture = TBmonoBehaviour.SearchAssignPass( banner.transform, "LoadFailed" );
					if( errorPicture != null )
					{
						errorPicture.SetActive( false );
					}                    

					// The false slot is set to true by BannerLoadCoroutine once this banner's
					// download has been attempted.
					_texList.Add(new object[]{ datas[i].top_image_url, tex, false, (object)errorPicture });
                   
					//下のページマーカー
					GameObject _base = UnityEngine.Object.Instantiate( _pageBase);
					_base.name = "page_off_"+(i+1).ToString("D2");
					_base.transform.SetParent( _pageGrid.transform, false);
					_base.SetActive(true);
					GameObject[] cs = _base.GetChildren( false );
					// Child 0 is the lit marker; it starts off, and UpdateScrollViewLooks turns it
					// on only for the current page.
					cs[0].SetActive(false);
					_pageMarkList.Add(_base);

					//ボタン設置
					GameObject btn = UnityEngine.Object.Instantiate( _poss[Mathf.Max(datas[i].gacha_button.Count-1,0)],_uiset.transform);
					btn.name = "p"+i.ToString();
					_buttonsList.Add(btn);
					btn.SetActive(false);

					GameObject[] goChildren = btn.GetChildren( false );

					GameObject baloon = null;

					// Child j of the chosen template holds gacha_button[j], so the template is
					// expected to have one child per button.
					for( int j = 0; j < goChildren.Length; ++j )
					{
						//アクティベートするまえにボタンに割り振りする
						//Get Resource
						
						int buttonNum = ( datas[i].gacha_button[ j ].sprite_id - 1 ) % 100;
						
						// For example, sprite_id 102 gives (101 % 100) = 1, which is btnSet002.
						// Any index past the last template falls back to btnSet001.
						if( buttonNum >= _btnSetBase.Length )
						{
							buttonNum = 0;
						}
						
						GameObject temp = UnityEngine.Object.Instantiate( _btnSetBase[ buttonNum ], goChildren[ j ].transform );
						temp.SetActive( true );
						temp.transform.localPosition = new Vector3( 0f, 0f, 0f );
						
						//Button sprite
						var set_item_icn = temp.transform.Find("item_icn").gameObject;
						var uispr_item_icn = set_item_icn.GetComponent<UISprite>();
						// Cost types map to icons as 0→1, 3→2 and 4→3. With a ticket id greater
						// than 0 and below the item table size, type 4 uses that item's gacha
						// sprite id instead. So cost_type 3 shows "ui_gachaMain_item_02".
						int resource_id = (datas [i].gacha_button [j].cost_type == 0 ? 1 : datas [i].gacha_button [j].cost_type);//0が有効な参照にならないので安全範囲の1を開いておく
						if(resource_id == 3)			//Jewelってあるけど宝石じゃない
						{
							resource_id = 2;
						}
						if(resource_id == 4)
						{
							resource_id = 3;
							if(datas[i].gacha_button[j].ticket_list != null && datas[i].gacha_button[j].ticket_list.Length > 0)
							{
								int ticket = datas [i].gacha_button [j].ticket_list [0];
								//参照可能なチケットの場合のみ画像を差し替える
								if (ticket < brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.GetSize () && ticket > 0)
								{
									resource_id = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_gachaSpriteId (ticket);
								}
							}
						}
						uispr_item_icn.spriteName = "ui_gachaMain_item_" + resource_id.ToString("D2");
						
						//Button label
						var set_num = temp.transform.Find("num").gameObject;
						var uilbl_num = set_num.GetComponent<UILabel>();
						uilbl_num.text = datas [i].gacha_button [j].cost.ToString ();
						
						GameObject buttonObj = null;

						// The click is bound to the first child from GetChildren(true) that
						// carries a UIButton.
						foreach( GameObject child in temp.GetChildren( true ) )
						{
							if(child.GetComponent<UIButton> () != null )
							{
								buttonObj = child;
								break;
							}
						}
						
						SetPushGachaButtonCallback(
							buttonObj.GetComponent<UIButton>()
							, datas[i].gacha_button[j]);

						// If several button sets have a balloon, the last one found becomes the
						// banner's balloon; the entry stays null when none has one.
						var baloonTrans = temp.transform.Find ("balloon");
						if(baloonTrans != null)
						{
							baloon = baloonTrans.gameObject;
						}
					}

					_balloonsList.Add(baloon);
				}
				
				// グリッド更新
				_grid.repositionNow = true;
				_pageGrid.repositionNow = true;

				_grid.Reposition ();
				_pageGrid.Reposition ();

				SetPage(GetNowPage());
			}
		}

		/// <summary>
		/// バナー読み込み
		/// </summary>
		IEnumerator BannerLoadCoroutine()
		{
			// A single DownloadImage is reused for every banner, one request at a time, in
			// _texList order.
			DownloadImage dlimage = DownloadImage.MakeInstance();

			for( int i = 0; i < _texList.Count; ++i )
			{
				string file = _texList[i][0] as string;
				UITexture tex = _texList[i][1] as UITexture;
				// The URL is GlobalData.banner_url, a slash and the file name, e.g. banner_url +
				// "/top.png".
				System.Text.StringBuilder strBuild = new System.Text.StringBuilder(GlobalData.banner_url);
				strBuild.Append("/");
				strBuild.Append(file);
				string dlFile = strBuild.ToString();
				dlimage.Request( dlFile );

				// Yields one frame after the request before the first poll of IsFinished.
				yield return TBUnityUtility.WaitForEndOfFrame;

				// ダウンロードが終わるまでウェイト
				while( !dlimage.IsFinished )
				{
					if( dlimage.IsError )
					{
						break;
					}
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
				// A failed download leaves the texture unset and shows the banner's LoadFailed
				// picture, if it exists.
				if(!dlimage.IsError)
				{
					tex.mainTexture = dlimage.texture;
				}
				else
				{
					GameObject errorPicture = _texList[i][3] as GameObject;
					
					//エラー画像を出す
					if( errorPicture != null )
					{
						errorPicture.SetActive( true );
					}                    
				}
						
				dlimage.Dispose ();
				// Marks the entry as attempted whether or not the download succeeded.
				_texList[i][2] = true;
			}

			dlimage.Destroy();
			dlimage = null;
			// Cleared at the end so a later CanselAndUnloadBanner does not cancel a task that
			// already finished.
			_banner_task = 0;

			yield break;
		}

		/// <summary>
		/// グリッドをクリーンアップ
		/// </summary>
		/// <param name="g">Gridオブジェクト</param>
		private void DestroyGridChild(UIGrid g)
		{
			List<Transform> list = g.GetChildList ();
			for( int i = 0;i < list.Count;i++ )
			{
				// Object.Destroy is deferred to the end of the frame, so the child is unparented
				// and removed from the grid first; otherwise a Reposition in the same frame would
				// still lay it out.
				list[i].parent = null;//外した
				g.RemoveChild(list[i]);//リストから外した
				UnityEngine.Object.Destroy (list[i].gameObject);
			}
			list.Clear ();
		}

		/// <summary>
		/// 破棄地点を整理すると呼び出す
		/// </summary>
		private void clearGameObjects()
		{
			DestroyGridChild(_grid);
			DestroyGridChild(_pageGrid);
			
			// Banners and page markers were already destroyed through their grids above; these
			// passes also drop the list references so later code sees null.
			if(_bannerList != null)
			{
				for(int i=0;i<_bannerList.Count;i++)
				{
					_grid.RemoveChild(_bannerList[i].transform);
					UnityEngine.Object.Destroy(_bannerList[i]);
					_bannerList[i] = null;
				}
				_bannerList.Clear();
				_bannerList = null;
			}
			
			if(_pageMarkList != null)
			{
				for(int i=0;i<_pageMarkList.Count;i++)
				{
					_pageGrid.RemoveChild(_pageMarkList[i].transform);
					UnityEngine.Object.Destroy(_pageMarkList[i]);
					_pageMarkList[i] = null;
				}
				_pageMarkList.Clear();
				_pageMarkList = null;
			}

			if(_buttonsList != null)
			{
				for(int i=0;i<_buttonsList.Count;i++)
				{
					UnityEngine.Object.Destroy(_buttonsList[i]);
					_buttonsList[i] = null;
				}
				_buttonsList.Clear();
				_buttonsList = null;
			}

			// Balloons live inside the button groups destroyed above, so only the references are
			// cleared here.
			if(_balloonsList != null)
			{
				for(int i=0;i<_balloonsList.Count;i++)
				{
					_balloonsList[i] = null;
				}
				_balloonsList = null;
			}
			
			var scrollView = _scrollView.GetComponent<UIScrollView>();
			// Scrolls back to the start so a rebuilt list opens on page 0.
			scrollView.ResetPosition();
			_grid.Reposition();
		}
		
		/// <summary>
		/// 常時処理
		/// </summary>
		public override void Update()
		{
			if ( this.active == false )
			{
				return;
			}
			
			switch ( _state )
			{
				// Spends one frame in INIT before checking for data in WAIT.
				case State.INIT:				//	初期化
					_state = State.WAIT;
					break;
				case State.WAIT:				//	待機中

					if(_pageMarkList != null)
					{
						_state = State.MENU;//	メニュー状態へ
					}
					break;
				case State.MENU:				//	メニュー状態
					UpdateScrollViewLooks();
					break;
				case State.STANDBY:				//	待機
					break;
				case State.PANEL_END:			//	終了
					break;
			}
		}

		/// <summary>
		/// スクロールビューの表示内容を更新する
		/// </summary>
		private void UpdateScrollViewLooks()
		{
			if(_pageMarkList == null)
			{
				return;
			}
			
			// RefreshPageInfo runs only on the frame the page changes, while the arrows and
			// markers update every frame.
			int page = GetNowPage();
			if (page != oldPage)
			{
				oldPage = page;
				RefreshPageInfo (page);//イマココ
			}
			
			// With three pages, page 0 hides the left arrow and page 2 hides the right one by
			// alpha alone.
			_btnLspr.alpha = (page>0?1.0f:0.0f);
			_btnRspr.alpha = (page<(_pageMarkList.Count-1)?1.0f:0.0f);
			
			//ページマーカー点灯制御
			for(int i=0;i<_pageMarkList.Count;i++)
			{
				// Lights child 0 of the current page's marker and turns off the others.
				GameObject[] cs = _pageMarkList [i].GetChildren (true);
				if(cs.Length > 0)
				{
					cs[0].SetActive(i==page);
				}
			}
		}
		
		/// <summary>
		/// 破棄
		/// </summary>
		public override void Destroy()
		{
			// テクスチャ破棄
			clearGameObjects();
			
			CanselAndUnloadBanner();
			
			// パネル破棄
			base.Destroy();
		}

		/// <summary>
		/// コールバック設定
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		public void SetCallback( ISimpleCallback callback, Button state )
		{
			switch( state )
			{
			case Button.HOME:			// ホーム
				ogComBtn combtn = TBsingleton<OutGameManager>.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
				if( callback != null )
				{
					combtn.SetButtonHome( callback.Excute );
				}
				else
				{
					combtn.SetButtonHome( null );
				}
				break;

			case Button.BACK:			// 戻る
				ogComBtn combtn2 = TBsingleton<OutGameManager>.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
				if( callback != null )
				{
					combtn2.SetButtonBack( callback.Excute );
				}
				else
				{
					combtn2.SetButtonBack( null );
				}
				break;

			case Button.CHECK_GACHA:		//	確率を見る
				if( callback != null )
				{
					// NGUI's EventDelegate.Set clears onClick before adding, so only the latest
					// callback runs; null removes them all.
					_evCheckGacha = EventDelegate.Set( _btnCheckGacha.onClick, callback.Excute);
				}
				else
				{
					_evCheckGacha = null;
					_btnCheckGacha.onClick.Clear();
				}
				break;

			default:
				break;
			}
		}
		
		public void SetOnGachaExcute( GachaFlow.GachaButtonCallback.OnExcute onGachaExcute ) 
		{
			_onGachaExcute = onGachaExcute;
		}

		/// <summary>
		/// Reads _onGachaExcute when a button is pressed, so a handler set after the buttons were
		/// built still applies.
		/// </summary>
		private void OnOnGachaExcute( NwoGachaButtonData bd )
		{
			if( _onGachaExcute != null )
			{
				_onGachaExcute( bd );
			}
		}

		private EventDelegate SetPushGachaButtonCallback( UIButton btn
		                                                , NwoGachaButtonData btnData )
		{
			EventDelegate ret;

			// Binds this button's data and OnOnGachaExcute into a GachaButtonCallback whose Excute
			// becomes the click handler.
			GachaFlow.GachaButtonCallback cb = new GachaFlow.GachaButtonCallback
				( btnData
				, this.OnOnGachaExcute
			);

			ret = EventDelegate.Set(btn.onClick, cb.Excute);
			return ret;
		}

		/// <summary>
		///　ページの左ボタンを押した
		/// </summary>
		private void LeftButtonCallback()
		{
			//一つ戻して
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(_selectArrowSE);
			// SetPage clamps the target, so pressing left on page 0 stays on page 0.
			SetPage(GetNowPage()-1);
		}

		/// <summary>
		///　ページの右ボタンを押した
		/// </summary>
		private void RightButtonCallback()
		{
			//一つ進める
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(_selectArrowSE);
			SetPage(GetNowPage()+1);
		}

		/// <summary>
		/// ページ取得
		/// </summary>
		/// <returns>page</returns>
		public int GetNowPage()
		{
			//ピンとページ数
			UIPanel porttest = _scrollView.GetComponent<UIPanel>();
			// The page comes from the scroll panel's clip offset, so it follows dragging as well
			// as the arrow buttons.
			return OffsetxToPage(porttest.clipOffset.x);
		}

		/// <summary>
		/// ページ計算
		/// </summary>
		/// <param name="ofsx">現在座標</param>
		/// <returns>ページ</returns>
		private int OffsetxToPage(float ofsx)
		{
			//clipOffsetは自分の座標ではなく-320されたオフセットなので補正する
			UIPanel porttest = _scrollView.GetComponent<UIPanel>();
			// Adds 320 and divides by the 640 page width, then truncates and clamps to the page
			// range; for example, an x of 960 gives 1280 / 640 = page 2, and an x of 300 gives
			// page 0.
			int page = (int)((ofsx+320) / WIDTH);
			page = Mathf.Min(Mathf.Max(page,0), _pageMarkList.Count-1);
			return page;
		}

		/// <summary>
		/// ページ設定
		/// </summary>
		/// <param name="page">ページ数</param>
		private void SetPage(int page)
		{
			UICenterOnChild COC = _grid.GetComponent<UICenterOnChild>();
			// Clamped the same way as OffsetxToPage. RefreshPageInfo is called here directly so
			// the texts change before the centering scroll finishes.
			page = Mathf.Min(Mathf.Max(page,0), _pageMarkList.Count-1);
			COC.CenterOn(_bannerList[page].transform);
			RefreshPageInfo (page);
		}
		
		/// <summary>
		/// ページ情報更新
		/// </summary>
		/// <param name="page">ページ数</param>
		private void RefreshPageInfo(int page)
		{ 
			List<NwoGachaData> gdatas = _flow.GetGachaDatas ();
			for(int i=0;i<_buttonsList.Count;i++)
			{
				// Only the current page's button group is active, so only its balloon can show,
				// even though every balloon receives this page's mascot text.
				_buttonsList[i].SetActive(i==page);
				if(_balloonsList[i] != null)
				{
					string txt = null;
					if( page < gdatas.Count )
					{
						txt = OutGameMessage.getMsgData (gdatas [page].mascot_text);
					}

					if(!string.IsNullOrEmpty(txt))
					{
						_balloonsList[i].SetActive (true);
						OutGameMessage.setMsgData (_balloonsList[i], "txt_balloon", txt);
					}
					else
					{
						_balloonsList[i].SetActive (false);
					}
				}
			}
			// The title and explanation labels are written only when the page has a matching gacha
			// entry.
			if( page < gdatas.Count )
			{
				OutGameMessage.setMsgData (_panel, "UIset/title_txt", gdatas [page].title);
				OutGameMessage.setLabelMessage (_panel, "UIset/info_txt", (ushort)gdatas [page].explain_text);
			}
		}

		/// <summary>
		/// ガチャメニューパネルを終了させる
		/// </summary>
		public void PanelExit()
		{
			// PANEL_END makes Update stop refreshing before the lists are nulled.
			_state = State.PANEL_END;
			Show(true,0);
			// Runs before CanselAndUnloadBanner; because Destroy is deferred, the UITextures
			// referenced in _texList can still be read there.
			clearGameObjects();
			CanselAndUnloadBanner();
		}

		private void CanselAndUnloadBanner()
		{
			// Stops a download still running so it cannot write into textures that are being torn
			// down.
			if( _banner_task != 0 ) {
				brivovio.TBsingleton<TaskWorker>.Instance.Cancel( _banner_task );
				_banner_task = 0;
			}

			if( _texList != null ) {
				for( int i = 0; i < _texList.Count; ++i )
				{
					UITexture tex = _texList[i][1] as UITexture;
					if( tex != null && tex.mainTexture != null ) {
						// Downloaded textures are separate Unity objects that are not freed with
						// their UITexture, so each is destroyed explicitly.
						UnityEngine.Object.Destroy( tex.mainTexture );
						tex.mainTexture = null;
					}
				}
				_texList.Clear();
				_texList = null;
			}
		}
	}
}
