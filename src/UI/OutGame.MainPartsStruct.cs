/*
 * Drives the home menu panel. Create looks up the header, footer, balloon, background and banner
 * objects under the panel root by path, caches their buttons and labels, and prepares the tween
 * lists and two background effects. Show and Update then keep the panel current. While the panel
 * is active, each Update refreshes the present and beginner badge counts, advances the large
 * banner carousel, polls FavoriteCharacter for a balloon message and redraws the shop sale icon
 * from the values given to SetSale. CreateBanner and CreateSmallBanner build banners from pooled
 * objects, SetBanner and SetSmallBanner fill them, and every banner click goes through one
 * UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using System ;
using System.Collections;
using System.Collections.Generic;
using brivovio;

namespace UI
{
	public class MainMenuPanel : PanelBase
	{
        //==========================================
        // 開始ボタン、設定ボタン、ストーリーボタン、EXバトルボタン、修復ボタン、ガチャボタン、
        // ショップボタン、編成ボタン、お知らせボタン、プレゼントBOXボタン、ビギナーズガイド、バナー
        // お知らせバッチ
        public enum Button
		{
            START,
            CONFIG,
            SOTRY,
            /// <summary>
            /// SetCallback accepts EX but wires nothing to it, since the panel holds no button for
            /// it.
            /// </summary>
            EX,
            CURE,
            SHOP,
            GACHA,
            FORMATION,
            NOTICE,
            PRESENT,
			BEGINNER,
		}
		
        /// <summary>背景のタイム</summary>
		private enum BGTime
		{
            /// <summary>NONE TIME ( なし )</summary>
            NoneTime	= -1,
            /// <summary>DAY TIME</summary>
			DayTime		= 0,
            /// <summary>NIGHT TIME</summary>
            NightTime	= 1,
        }
        //====================================
        // バナークラス情報
        private class BannerInfo
        {
            /// <summary>
            /// Pairs a banner object with the index later passed to BannerManager.GetInfo.
            /// CreateBanner and CreateSmallBanner start each entry at 0, and SetBanner or
            /// SetSmallBanner overwrite it once the content is known.
            /// </summary>
            public BannerInfo( int index, GameObject obj ) {
                _infoIndex = index ;
                _obj = obj ;
            }

            public int          _infoIndex	;
            public GameObject   _obj		;
        }
        // 背景
        private GameObject _bgPanel ;
        // 背景（キャラ）
        private Vector3 _posCharaTop ;				// 位置情報
        /// <summary>
        /// Root of the character tweens. Create saves its starting local position in _posCharaTop
        /// before any tween has moved it.
        /// </summary>
        private GameObject _posChara ;				// 位置情報
        private GameObject _posHiragana ;			// 位置情報
        /// <summary>
        /// A 2x2 sprite that Create builds under the background panel; Destroy removes its UISprite
        /// and then the object.
        /// </summary>
        private GameObject _effectDummyObj ;		// エフェクトダミー

        // タップしてからの時間（継続しているかどうか）
        private float _skinshipDeltaTime = 0.0f ;

        // ふきだし
        private GameObject _ballon ;
        private GameObject _ballonMessage ;
        private UILabel _labelMessage ;
        // 開始ボタン
        private UIButton _startButton ;
        // 設定ボタン
        private UIButton _configButton ;
        // ストーリーボタン
        private UIButton _storyButton ;
        // 修復ボタン
        private UIButton _cureButton ;
        // ショップボタン
        private UIButton _shopButton ;
        // ガチャボタン
        private UIButton _gachaButton ;
        // 編成ボタン
        private UIButton _formationButton ;
        // お知らせボタン
        private UIButton _noticeButton ;
        // プレゼントBOXボタン
        private UIButton _presentButton ;
        // ビギナーズガイド
        private UIButton _beginnerButton ;

        // お知らせバッチ（タックスの表示は通常時と一緒らしい）
        private GameObject _noticeBadgeObj ;
        /// <summary>
        /// The present count label. It and _noticeBadgeObj are shown together only while
        /// GetPresentNum is above 0; _presentNum is the UILabel on this object.
        /// </summary>
        private GameObject _numOfNoticeObj ;
        private UILabel _presentNum ;

        // ビギナーズガイドバッチ
        private GameObject _beginnerBadgeObj ;
        /// <summary>
        /// The beginner guide count label. It and _beginnerBadgeObj are shown only while
        /// GetBeginnerNum is above 0, following the same rule as the present badge.
        /// </summary>
        private GameObject _numOfBeginnerObj ;
        private UILabel _beginnerNum ;

        // 背景エフェクト
        private Effect.MainBG00Effect _mainBG00Effect = null ;
        /// <summary>
        /// The night counterpart of _mainBG00Effect. SetBG plays one of the two and switches the
        /// other off, so they never run together.
        /// </summary>
        private Effect.MainBG00Effect _mainBG01Effect = null ;
        /// <summary>
        /// Base render queue for both effects. Show and Update add the small banner count, plus 1
        /// while the balloon is up: with 3 small banners the queue is 3009, or 3010 with the
        /// balloon showing.
        /// </summary>
        private const int _effectRenderQueue = 3006;

        // アローボタンを押したり、バナーをクリックした
		private GameObject _arrowLeft ;
		/// <summary>
		/// CreateBanner shows both arrows only when it builds more than one banner.
		/// </summary>
		private GameObject _arrowRight ;

		// スクロールビュー
		private UIScrollView _scrollView ;
		private UIPanel  _scrollPanel ;
		/// <summary>
		/// Grid cell width. CreateBanner places banner i at i * width, and CalcCurrentPage divides
		/// the clip offset by it to get a page number.
		/// </summary>
		private float _scrollCellWidth ;
		private GameObject _bannerGrid ;
		private UICenterOnChild _bannerGridCenterOn ;
		private GameObject _bannerOrgObj ;
		private GameObject _pageGrid ;
		private GameObject _pageOrgObj ;
		/// <summary>
		/// _bannerObjs and _pageObjs are kept the same length and order. CreateBanner adds one page
		/// dot per banner, and DeleteBanner and DestroyBanner index both lists with the same i.
		/// </summary>
		private List<BannerInfo> _bannerObjs = new List<BannerInfo> ();
		private List<GameObject> _pageObjs = new List<GameObject> ();
		/// <summary>
		/// Seconds the current page has been shown. BannerMove compares it with the banner's
		/// _dispTime and parks it at -100000 after an auto-advance.
		/// </summary>
		private float _bannerDispTime ;
		/// <summary>
		/// The page last drawn in the page dots. Show sets it to -1, which matches no page, so the
		/// next BannerMove redraws the dots.
		/// </summary>
		private int _beforePage ;
		/// <summary>
		/// 0 when idle, -1 or 1 while an arrow move runs, and 2 after DeleteBanner. The arrow
		/// handlers act only at 0, and only OnCenterFinished sets it back to 0.
		/// </summary>
		private int _bannerMove ;

		/// <summary>
		/// Pools of hidden banner and page objects. DeleteBanner pushes into them, CreateBanner
		/// pops from them before instantiating new copies, and CreateBanner destroys whatever is
		/// left over.
		/// </summary>
		private Stack<GameObject> _stackBannerObj = new Stack<GameObject> ();
        private Stack<GameObject> _stackPageObj = new Stack<GameObject>();

        private GameObject _smallBannerGrid ;
		/// <summary>
		/// Hidden template cloned for small banners. Create moves it out of the grid so UIGrid does
		/// not lay it out alongside the clones.
		/// </summary>
		private GameObject _smallBannerOrgObj ;
		private List<BannerInfo> _smallBannerObjs = new List<BannerInfo> ();
        /// <summary>
        /// The one or two digit sprites of the shop sale countdown. ShopSeleIcon rebuilds them only
        /// when the digit count changes.
        /// </summary>
        private List<GameObject> _shopIconNumObj = new List<GameObject>();
        private Stack<GameObject> _stackSmallBannerObj = new Stack<GameObject>();

        //ショップバナー情報
        private long _saleStartDate;
        /// <summary>
        /// Sale window as Unix timestamps, plus its label text. SetSale stores them and Update
        /// reads them every frame; an end of 0 keeps the sale icon hidden.
        /// </summary>
        private long _saleEndDate;
        private string _saleMessage;

        /// <summary>
        /// NoneTime never equals a computed time, so setting it makes the next SetBG reload the
        /// background and restart the effects.
        /// </summary>
        private BGTime _bgTime ;

        //==========================================
        // 変数
		private uint _beforePrezentNum = 0;
		/// <summary>
		/// Counts last shown on the badges. SetNotice and SetBeginner touch the UI only when a
		/// fresh count differs from these.
		/// </summary>
		private uint _beforeBeginnerNum = 0;

        // 非表示になったか？
        private bool _outFinished = false;

        // ふきだしアニメーション
        private int _countInBallon ;
        /// <summary>
        /// Balloon tween progress. Each counter rises once per finished tweener in its list, and
        /// the matching flag turns true when the count reaches the list size.
        /// </summary>
        private bool _inBallonFinished ;
        private int _countOutBallon ;
        private bool _outBallonFinished ;

        // トゥイーン
        private List<UITweener> _twChara = new List<UITweener>();
        /// <summary>
        /// Tween lists filled in Create from pos_chara, pos_hiragana and null_Ballon, then played
        /// by ShowCharacter, ShowBallon and OnClick.
        /// </summary>
        private List<UITweener> _twCharaIn = new List<UITweener>();
        private List<UITweener> _twCharaOut = new List<UITweener>();
        private List<UITweener> _twHiraganaIn = new List<UITweener>();
        private List<UITweener> _twHiraganaOut = new List<UITweener>();
        private List<UITweener> _twBallonIn = new List<UITweener>();
        private List<UITweener> _twBallonOut = new List<UITweener>();

        /// <summary>背景の取得</summary>
        public Transform GetBGTransform {
            get { return _bgPanel.transform; }
        }

        /// <summary>キャラの位置( Top から数えて )</summary>
        public Vector3 GetPosCharaTop {
            get { return _posCharaTop; }
        }

        public Transform GetCharaPosCharaTransform
        {
            get { return _posChara.transform; }
        }

        public Transform GetPosHiraganaTransfrom
        {
            get { return _posHiragana.transform; }
        }

		/// <summary>
		/// スタート処理
		/// </summary>
		public override void Create( GameObject go )
		{
			base.Create (go) ;

			// Clearing first keeps a repeated Create from appending a second copy of each tweener,
			// which would skew the balloon finish counters.
			_twChara.Clear();
			_twCharaIn.Clear();
			_twCharaOut.Clear();
			_twHiraganaIn.Clear();
			_twHiraganaOut.Clear();
			_twBallonIn.Clear();
			_twBallonOut.Clear();
			
			// 背景
			_bgPanel = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "BGPanel") ;
            // 背景（入力位置）
            _posChara = brivovio.TBmonoBehaviour.SearchAssignPass(_bgPanel.transform, "pos_chara");
            // Read before any tween has played, so it holds the layout position of pos_chara.
            _posCharaTop = _posChara.transform.localPosition ;

            // The character and hiragana out lists share the OnOutFinished callback. No counter is
            // kept for them, so a single callback sets _outFinished.
            AddAllTweenr( _posChara, 3, _twCharaIn , 0.0f );
            AddAllTweenr( _posChara, 4, _twCharaOut, 1.0f, new EventDelegate.Callback(OnOutFinished) );
            // Played by OnClick whenever the character is tapped while not in hiragana form.
            AddAllTweenr( _posChara, 11, _twChara);

            _posHiragana = brivovio.TBmonoBehaviour.SearchAssignPass(_bgPanel.transform, "pos_hiragana");
            AddAllTweenr(_posHiragana, 3, _twHiraganaIn, 0.0f);
            AddAllTweenr(_posHiragana, 4, _twHiraganaOut, 1.0f, new EventDelegate.Callback(OnOutFinished));

			//===========================================
			// ヘッダー
			GameObject header = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "Header") ;
			// お知らせ
			// タブレットの場合分けしないといけないか？
			GameObject noticeGo = brivovio.TBmonoBehaviour.SearchAssignPass( header.transform, "null_Notice/NoticeIcon" );
			_noticeButton = noticeGo.GetComponent<UIButton>() ;
           
            noticeGo.AddComponent<brivovio.TBUIButtonAssistant>();

            // プレゼントボックス
            noticeGo = brivovio.TBmonoBehaviour.SearchAssignPass( header.transform, "null_present/Present" );
			_presentButton = noticeGo.GetComponent<UIButton>() ;
           
            noticeGo.AddComponent<brivovio.TBUIButtonAssistant>();

            //前回の表示数
            _beforePrezentNum = 0;
            // These badge lookups run under the present button, because noticeGo was reassigned to
            // it just above.
            _noticeBadgeObj = brivovio.TBmonoBehaviour.SearchAssignPass(noticeGo.transform, "NoticeBadge");
			_numOfNoticeObj = brivovio.TBmonoBehaviour.SearchAssignPass(noticeGo.transform, "NumOfNotice");
			_presentNum = _numOfNoticeObj.GetComponent<UILabel>() ;
			// Starts at 0 with both badge objects hidden, matching _beforePrezentNum, so SetNotice
			// changes the UI only once the count leaves 0.
			_presentNum.text = _beforePrezentNum.ToString();
			_noticeBadgeObj.SetActive( false );
			_numOfNoticeObj.SetActive( false );

			// コンフィグレーション
			GameObject configGo = brivovio.TBmonoBehaviour.SearchAssignPass( header.transform, "null_Config/Config" );
			_configButton = configGo.GetComponent<UIButton>() ;
           
            configGo.AddComponent<brivovio.TBUIButtonAssistant>();

            // ビギナーズガイド
            GameObject  beginnerGo          = null;
            beginnerGo                      = TBmonoBehaviour.SearchAssignPass( header.transform, "null_Beginner/Beginner" );
            _beginnerButton                 = beginnerGo.GetComponent<UIButton>() ;
            beginnerGo.AddComponent<brivovio.TBUIButtonAssistant>();

            _beforeBeginnerNum              = 0;
            _beginnerBadgeObj               = TBmonoBehaviour.SearchAssignPass(beginnerGo.transform, "NoticeBadge");
            _numOfBeginnerObj               = TBmonoBehaviour.SearchAssignPass(beginnerGo.transform, "NumOfNotice");
            _beginnerNum                    = _numOfBeginnerObj.GetComponent<UILabel>() ;
            _beginnerNum.text               = _beforeBeginnerNum.ToString();

            _beginnerBadgeObj.SetActive(false);
            _numOfBeginnerObj.SetActive(false);

			//================================================
			// ふきだし
			_ballon = TBmonoBehaviour.SearchAssignPass( _panel.transform, "null_Ballon" );
			// The balloon starts hidden. ShowBallon activates it and OnOutBallonFinished hides it
			// again.
			_ballon.SetActive( false ) ;
			_ballonMessage = TBmonoBehaviour.SearchAssignPass( _ballon.transform, "BallonMessage" );
			_labelMessage = _ballonMessage.GetComponent<UILabel>() ;
			_labelMessage.color          = Color.white;
			// supportEncoding makes the label parse NGUI encoding codes in the text that Update
			// assigns.
			_labelMessage.supportEncoding= true;

            // Each callback counts finished tweeners against its list size; see OnInBallonFinished
            // and OnOutBallonFinished.
            AddAllTweenr( _ballon, 3, _twBallonIn, 0.0f, new EventDelegate.Callback(OnInBallonFinished) );
            AddAllTweenr( _ballon, 4, _twBallonOut, 1.0f, new EventDelegate.Callback(OnOutBallonFinished) );

			//==============================================
			// フッター
			GameObject footer = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform, "Footer" ) ;

			// カモメを飛ばすボタン( スタートボタンの令 )
			GameObject nullStartButton		= TBmonoBehaviour.SearchAssignPass( footer.transform, "null_start/StartButton" );
			_startButton					= nullStartButton.GetComponent<UIButton>();
            
            nullStartButton.AddComponent<brivovio.TBUIButtonAssistant>();
            
            // フッターのボタングリッド
            GameObject buttonGrid	        = TBmonoBehaviour.SearchAssignPass( footer.transform, "ButtonGrid" );
            // ストーリーボタン
            GameObject nullStoryButton      = TBmonoBehaviour.SearchAssignPass( buttonGrid.transform, "Story" );
			_storyButton					= nullStoryButton.GetComponent<UIButton>();
            
            nullStoryButton.AddComponent<brivovio.TBUIButtonAssistant>();

            // 修復ボタン
            GameObject nullCureButton       = TBmonoBehaviour.SearchAssignPass( buttonGrid.transform, "Nursing" );
			_cureButton						= nullCureButton.GetComponent<UIButton>();

            nullCureButton.AddComponent<brivovio.TBUIButtonAssistant>();

            // 編成ボタン
            GameObject formationGo      = TBmonoBehaviour.SearchAssignPass( buttonGrid.transform, "Formation" );
			_formationButton			= formationGo.GetComponent<UIButton>();

            formationGo.AddComponent<brivovio.TBUIButtonAssistant>();
			// ガチャボタン
			GameObject gachaGo          = TBmonoBehaviour.SearchAssignPass( buttonGrid.transform, "Gacha" );
            _gachaButton                = gachaGo.GetComponent<UIButton>();
            
            gachaGo.AddComponent<brivovio.TBUIButtonAssistant>();

            // ショップボタン
            GameObject shopGo           = TBmonoBehaviour.SearchAssignPass( buttonGrid.transform, "Shop" );
            _shopButton                 = shopGo.GetComponent<UIButton>();
            
            shopGo.AddComponent<brivovio.TBUIButtonAssistant>();

			//==========================================
			// バナー
			_arrowLeft = TBmonoBehaviour.SearchAssignPass( _panel.transform, "BannerPlate/ArrowLeft" ) ;
            UIButton l_uibutton = _arrowLeft.GetComponent<UIButton>();
            // EventDelegate.Set replaces any existing onClick delegates, so only the arrow handler
            // remains.
            EventDelegate.Set( l_uibutton.onClick, new EventDelegate.Callback( OnArrowLeftClick ) );
			_arrowLeft.SetActive( false ) ;
			_arrowRight = TBmonoBehaviour.SearchAssignPass( _panel.transform, "BannerPlate/ArrowRight" ) ;
			l_uibutton = _arrowRight.GetComponent<UIButton>();
			EventDelegate.Set( l_uibutton.onClick, new EventDelegate.Callback( OnArrowRightClick ) );
			_arrowRight.SetActive( false ) ;

            GameObject nullScrollView = TBmonoBehaviour.SearchAssignPass(_panel.transform, "BannerPlate/Scroll View") ;
			_scrollPanel = nullScrollView.GetComponent<UIPanel>() ;
			_scrollView = nullScrollView.GetComponent<UIScrollView>() ;
			// With no drag effect there is no momentum or elastic pull; page snapping is left to
			// UICenterOnChild.
			_scrollView.dragEffect = UIScrollView.DragEffect.None ;
			_bannerGrid = TBmonoBehaviour.SearchAssignPass(_panel.transform, "BannerPlate/Scroll View/Grid");			// グリッド
			UIGrid grid = _bannerGrid.GetComponent<UIGrid>() ;
			_scrollCellWidth = grid.cellWidth ;
			_bannerGridCenterOn = _bannerGrid.GetComponent<UICenterOnChild>();
			_bannerGridCenterOn.springStrength = 40.0f ;
			// Its onFinished is the only place _bannerMove returns to 0, which re-enables the
			// arrows and auto-advance.
			_bannerGridCenterOn.nextPageThreshold = 1.0f ;
			_bannerGridCenterOn.onFinished += OnCenterFinished ;
			
			_bannerOrgObj = TBmonoBehaviour.SearchAssignPass(_panel.transform, "BannerPlate/Scroll View/Grid/null_Banner");	// バナーオリジナルオブジェクト
			// Moving the template to the grid's parent keeps UIGrid.Reposition from placing it
			// among the clones; hiding it keeps it off screen.
			_bannerOrgObj.transform.parent = _bannerGrid.transform.parent ;
			_bannerOrgObj.SetActive( false ) ;

			_pageGrid = TBmonoBehaviour.SearchAssignPass(_panel.transform, "BannerPlate/PageGrid");					// ページグリッド
			_pageOrgObj = TBmonoBehaviour.SearchAssignPass(_panel.transform, "BannerPlate/page_off_01");			// バナーオリジナルオブジェクト
			_pageOrgObj.SetActive( false ) ;
			
			_smallBannerGrid = TBmonoBehaviour.SearchAssignPass(_panel.transform, "banner_S/Grid_banner_S");		// スモールバナーグリッド
			_smallBannerOrgObj = TBmonoBehaviour.SearchAssignPass(_panel.transform, "banner_S/Grid_banner_S/null_Banner");		// スモールバナーオリジナルオブジェクト
			_smallBannerOrgObj.transform.parent = _smallBannerGrid.transform.parent ;
			_smallBannerOrgObj.SetActive( false ) ;
			
			//================================================
			// エフェクト用ダミー
			_effectDummyObj = new GameObject( "EffectDummyObj" ) ;
			_effectDummyObj.transform.parent			= _bgPanel.transform ;
			// Placed at (400, 400) local under the background panel at unit scale.
			_effectDummyObj.transform.localPosition		= new Vector3( 400.0f, 400.0f, 0.0f ) ;
			_effectDummyObj.transform.localScale		= TBUnityUtility.Vector3One ;
			UISprite effectDummySprite = _effectDummyObj.AddComponent<UISprite>();
			effectDummySprite.width = 2 ;
			effectDummySprite.height = 2 ;

			UISprite uisprite = TBmonoBehaviour.SearchAssignPass<UISprite> ( footer.transform, "null_start/StartButton" ) ;
			effectDummySprite.atlas						= uisprite.atlas ;
			effectDummySprite.spriteName				= "notice_badge" ;
			UISprite bgWindow = TBmonoBehaviour.SearchAssignPass<UISprite> ( _bgPanel.transform, "Window" ) ;
			// Depth one below the background Window sprite, so it draws beneath it. The atlas is
			// taken from the start button sprite.
			effectDummySprite.depth						= bgWindow.depth - 1 ;

			// 背景
			_bgTime = BGTime.NoneTime;
			// エフェクト
			_mainBG00Effect = new Effect.MainBG00Effect( _panel.transform, 82 );
			_mainBG00Effect.SetRenderQueue( _effectRenderQueue );
			_mainBG01Effect = new Effect.MainBG00Effect( _panel.transform, 83 );
			_mainBG01Effect.SetRenderQueue( _effectRenderQueue );
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void Destroy()
		{
			// Only the template references are dropped. The templates stay in the hierarchy as
			// children of the panel.
			_smallBannerOrgObj = null ;
			_pageOrgObj = null ;
			_bannerOrgObj = null ;
			// バナー
			DestroySmallBanner() ;
			// These act on the active lists only; objects parked in the pool stacks are not
			// touched here.
			DestroyBanner() ;

            shoSeleIconDelete();

			// エフェクト用ダミー
			if ( null != _effectDummyObj ) {
				GameObjectExtensions.RemoveComponent<UISprite>( _effectDummyObj );
				GameObject.Destroy( _effectDummyObj );
			}
			_effectDummyObj = null ;

			// エフェクト
			_mainBG01Effect.Destroy();
			_mainBG01Effect = null ;
			_mainBG00Effect.Destroy();
			_mainBG00Effect = null ;
			
			base.Destroy() ;
		}

		/// <summary>
		/// 表示
		/// </summary>
		public override void Show( bool hide = false, int option = 0 )
		{
			base.Show( hide, option ) ;


			// A real show resets the background, banner timing, balloon flags and effect queues. A
			// hide only stops the effects and removes the sale digits.
			if ( hide == false ) {
				_skinshipDeltaTime = 0.0f ;
				// Forces SetBG to reload even when the time of day has not changed since the last
				// show.
				_bgTime = BGTime.NoneTime;
				SetBG();

				// バナーの動き
				_beforePage = -1 ;
				_bannerDispTime = 0.0f ;
				_scrollView.enabled = true ;
                // Both flags start true, so IsBallonAnimation is false and Update can poll for a
                // balloon message at once.
                _inBallonFinished = true;
                _outBallonFinished = true;
                _mainBG00Effect.SetRenderQueue(_effectRenderQueue + _smallBannerObjs.Count);
                _mainBG01Effect.SetRenderQueue(_effectRenderQueue + _smallBannerObjs.Count);

                //物語の未読ステータス表示
                bool l_unreadStatus = (0u < (TBsingleton<UserInfoManger>.Instance.GetUnreadStoryNum())) ? true : false;
                OutGameMessage.setGameObjectActive(_panel, "Footer/ButtonGrid/Story/badge", l_unreadStatus);

                // Called with its defaults, an end of 0, so the sale icon is hidden here; the next
                // Update redraws it from SetSale's values.
                ShopSeleIcon();

            } else {
				// エフェクトは非表示に
				_mainBG01Effect.SetActiveFalse();
				_mainBG00Effect.SetActiveFalse();
                shoSeleIconDelete();

            }
		}
		
		/// <summary>
		/// 背景の更新
		/// </summary>
		private void SetBG()
		{
			// Daytime is [06:00, 18:00) on today's local date. For example, 06:00 and 17:59 count
			// as day, while 05:59 and 18:00 count as night.
			long currentUnixTime = LocalTimeUtility.GetNowUnixTimeStamp() ;
            System.DateTime nowTime = LocalTimeUtility.GetNowTimeStamp();
            System.DateTime dayDate = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 6, 0, 0, DateTimeKind.Local);
            System.DateTime nightDate = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 18, 0, 0, DateTimeKind.Local);
            long dayHour   = LocalTimeUtility.ToUnixTime(dayDate);
            long nightHour = LocalTimeUtility.ToUnixTime(nightDate);

            var currentBGTime = BGTime.DayTime ;
            if (dayHour <= currentUnixTime && currentUnixTime < nightHour)
            {
                currentBGTime = BGTime.DayTime ;
            } else {
				currentBGTime = BGTime.NightTime ;
			}
			// Nothing is reloaded while the time bucket is unchanged, so calling this every show
			// is cheap.
			if ( _bgTime == currentBGTime ) { return ; }
			_bgTime = currentBGTime ;
			
			//==========================================
			// 背景とエフェクト
			GameObject atlasGo = null ;
			if ( _bgTime == BGTime.NightTime ) {
				// Night loads one atlas and plays _mainBG01Effect; day loads the other and plays
				// _mainBG00Effect. The other effect is switched off in each case.
				atlasGo = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( 191, false ) ;
				_mainBG00Effect.SetActiveFalse();
				_mainBG01Effect.PlayEffect();
			} else {
				atlasGo = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( 189, false ) ;
				_mainBG01Effect.SetActiveFalse();
				_mainBG00Effect.PlayEffect();
			}

			UISprite bgSprite = TBmonoBehaviour.SearchAssignPass<UISprite> ( _bgPanel.transform, "BG" ) ;
			if ( null != bgSprite ) {
				UIAtlas atlas = atlasGo.GetComponent<UIAtlas>();
				bgSprite.atlas				= atlas ;
				// The background uses the first sprite in the loaded atlas.
				bgSprite.spriteName			= atlas.spriteList[ 0 ].name ;
			}
		}

		/// <summary>
		/// お知らせの件数の更新
		/// </summary>
		private void SetNotice()
		{
			uint presentNum = TBsingleton<UserInfoManger>.Instance.GetPresentNum() ;
			// The UI changes only when the count moves. For example, going from 3 to 0 hides both
			// badge objects, and going from 0 to 5 shows them with "5".
			if ( _beforePrezentNum != presentNum ) {
				if ( 0 < presentNum ) {
                    _presentNum.text = presentNum.ToString();
                    _noticeBadgeObj.SetActive(true);
					_numOfNoticeObj.SetActive( true );
				} else {
					_noticeBadgeObj.SetActive( false );
					_numOfNoticeObj.SetActive( false );
				}
				_beforePrezentNum = presentNum ;
			}
		}

		/// <summary>
		/// ビギナーズガイドの件数の更新
		/// </summary>
		private void SetBeginner()
		{
			// Same change-only rule as SetNotice, applied to the beginner guide badge.
			uint beginnerNum = TBsingleton<UserInfoManger>.Instance.GetBeginnerNum() ;
			if ( _beforeBeginnerNum != beginnerNum ) {
				if ( 0 < beginnerNum ) {
					_beginnerNum.text = beginnerNum.ToString();
					_beginnerBadgeObj.SetActive( true );
					_numOfBeginnerObj.SetActive( true );
				} else {
					_beginnerBadgeObj.SetActive( false );
					_numOfBeginnerObj.SetActive( false );
				}
				_beforeBeginnerNum = beginnerNum ;
			}
		}

		/// <summary>
		/// ボタンの押下コールバック
		/// </summary>
		public void SetCallback( ISimpleCallback callback, Button state ) 
		{
			// EventDelegate.Set replaces earlier delegates, so calling this again for the same
			// button keeps only the latest callback.
			switch ( state ) {
			case Button.START:					EventDelegate.Set (  _startButton.onClick, callback.Excute ) ;			break ;		// スタートボタン
			case Button.CONFIG:					EventDelegate.Set (  _configButton.onClick, callback.Excute ) ;			break ;		// コンフィグボタン
			case Button.SOTRY:					EventDelegate.Set (  _storyButton.onClick, callback.Excute ) ;			break ;		// ストーリーボタン
			case Button.EX:																								break ;		// EXボタン
			case Button.CURE:					EventDelegate.Set (  _cureButton.onClick, callback.Excute ) ;			break ;		// 修復ボタン
			case Button.SHOP:					EventDelegate.Set (  _shopButton.onClick, callback.Excute ) ;			break ;		// ショップボタン
			case Button.GACHA:					EventDelegate.Set (  _gachaButton.onClick, callback.Excute ) ;			break ;		// ガチャボタン
			case Button.FORMATION:				EventDelegate.Set (  _formationButton.onClick, callback.Excute ) ;		break ;		// 編成ボタン
			case Button.NOTICE:					EventDelegate.Set (  _noticeButton.onClick, callback.Excute ) ;			break ;		// お知らせボタン
			case Button.PRESENT:				EventDelegate.Set (  _presentButton.onClick, callback.Excute ) ;		break ;		// プレゼントボタン
			case Button.BEGINNER:                EventDelegate.Set(_beginnerButton.onClick, callback.Excute); break;		    // ビギナーズガイドボタン
            default: break ;
			}
		}
		
		//============================================
		// バナー
		
		private int CalcCurrentPage()
		{
			// Maps the clip offset to a page in [0, numOfRotation), or -1 when there is nothing to
			// rotate.
			int numOfRotation = TBsingleton<BannerManager>.Instance.numOfRotation ;
			if ( numOfRotation == 0 ) {
				return -1 ;
			}

			// Example with cellWidth 600 and 3 banners: an offset of -5280 gives z = 8.8. (int)8.8
			// / 3 = 2, so currentX = 8.8 - 6 = 2.8, which rounds to 3 and wraps to page 0.
			float z = Mathf.Abs( _scrollPanel.clipOffset.x / _scrollCellWidth ) ;
			int ofsCount = (int)z / numOfRotation ;
			float currentX = z - ( ofsCount * numOfRotation ) ;
			int currentPage = (int)Mathf.Round( currentX ) ;
			// Rounding can reach numOfRotation itself, which is folded back to the first page.
			currentPage = ( numOfRotation <= currentPage ? 0 : currentPage ) ;
			return currentPage ;
		}

		//============================================
		// モニター

		public override void Update()
		{
			base.Update () ;
			// Nothing below runs while the panel is inactive, so badges, banners and the sale icon
			// are left as they were when it was hidden.
			if ( _panel.activeSelf == false ) {
				return ;
			}
			
			// お知らせの件数の更新
			SetNotice() ;

			// 報酬受取遊撃隊の更新
            SetBeginner();
			
			// バナーの更新
			BannerMove() ;

			// ふきだし表示
			if ( IsBallonAnimation() == false ) {
				ushort message ;
				// EventSkinShip is polled only while no balloon tween runs. A true result with
				// message 0 closes the balloon; any other id is looked up and shown.
				if ( TBsingleton<FavoriteCharacter>.Instance.EventSkinShip( out message ) ) {
					if ( 0 == message ) {
						ShowBallon( false ) ;
						_mainBG00Effect.SetRenderQueue( _effectRenderQueue + _smallBannerObjs.Count ) ;
						_mainBG01Effect.SetRenderQueue( _effectRenderQueue + _smallBannerObjs.Count ) ;
					} else {
						// The message is prefixed with MessageManager.blackCode before being
						// shown.
						_labelMessage.text = MessageManager.blackCode + TBsingleton<MessageManager>.Instance.GetMessage( message ) ;
						ShowBallon( true ) ;
						// The effects go one queue step higher while the balloon is visible and
						// drop back when it closes.
						_mainBG00Effect.SetRenderQueue( _effectRenderQueue + _smallBannerObjs.Count + 1 ) ;
						_mainBG01Effect.SetRenderQueue( _effectRenderQueue + _smallBannerObjs.Count + 1 ) ;
					}
				}
			}

            // Redrawn every frame so the remaining time and the on or off state follow the clock.
            ShopSeleIcon(_saleStartDate, _saleEndDate, _saleMessage);

        }

        public void SetSale( long startDate ,long endDate ,string msg )
        {
            // Only stored here. The next Update draws the sale icon from these values.
            _saleStartDate = startDate;
            _saleEndDate = endDate;
            _saleMessage = msg;
        }


        void ShopSeleIcon(long startDate = 0, long endDate = 0, string msg = null)
        {
            GameObject iconObj = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "Footer/ButtonGrid/Shop_news");

            long nowDate = LocalTimeUtility.GetNowUnixTimeStamp();

            // Shown only strictly inside the window and only when an end is set; at exactly the
            // start or end timestamp it stays hidden.
            if (0 < endDate && startDate < nowDate && endDate > nowDate)
            {
                iconObj.SetActive(true);
                OutGameMessage.setMsgData(iconObj, "news/Label", msg);

                //残り期間から残日数又は時間を求め表示する
                UISprite frame = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(iconObj.transform, "time/time");
                UISprite src = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(iconObj.transform, "time/num");
                GameObject gridBase = brivovio.TBmonoBehaviour.SearchAssignPass(iconObj.transform, "time/Grid_num");
                // Remaining time from now to the sale end.
                TimeSpan rTime = LocalTimeUtility.FromUnixTime(endDate) - LocalTimeUtility.GetNowTimeStamp();

                int remainTime = rTime.Days;
                frame.spriteName = "time_day";

                // Whole days are shown while at least one day remains, then hours. For example, 2
                // days 5 hours shows "2" with time_day, and 0 days 15 hours shows "15" with
                // time_hour.
                if (1 > rTime.Days) {
                    remainTime = rTime.Hours;
                    frame.spriteName = "time_hour";
                }

                // One sprite for 0 to 9, two for 10 and above.
                int digit = (10 > remainTime) ? 1 : 2;

                // Digit sprites are rebuilt only when the digit count changes; otherwise the
                // existing ones are just renamed below.
                if (digit != _shopIconNumObj.Count)
                {
                    shoSeleIconDelete();

                    UIGrid grid = gridBase.GetComponent<UIGrid>();
                    grid.repositionNow = true;

                    for (int i = 0; i < digit; i++)
                    {
                        UISprite sprite = GameObject.Instantiate<UISprite>(src);
                        sprite.transform.SetParent(gridBase.transform, false);
                        sprite.gameObject.SetActive(true);
                        _shopIconNumObj.Add(sprite.gameObject);
                    }
                    grid.Reposition();
                }

                // Sprite names are built as "time_num_" plus a digit. For 15 this gives time_num_1
                // then time_num_5.
                if (10 > remainTime)
                {
                    _shopIconNumObj[0].GetComponent<UISprite>().spriteName = "time_num_" + remainTime;
                }
                else
                {
                    _shopIconNumObj[0].GetComponent<UISprite>().spriteName = "time_num_" + remainTime / 10;
                    _shopIconNumObj[1].GetComponent<UISprite>().spriteName = "time_num_" + remainTime % 10;
                }
            }
            else {
                iconObj.SetActive(false);
            }
        }

        void shoSeleIconDelete()
        {
            // Destroys every digit sprite and empties the list, so the next ShopSeleIcon call
            // recreates them from the template.
            for( int i = 0; i < _shopIconNumObj.Count; i++) {
                if (null != _shopIconNumObj[i]) {
                    GameObject.Destroy(_shopIconNumObj[i]);
                    _shopIconNumObj[i] = null;
                }
            }
            _shopIconNumObj.Clear();
        }
        
        // キャラクターのタッチイベント
        void OnClick()
        {
            // Runs through the callback that ShowCharacter registers with FavoriteCharacter.
            // TouchAction fires only while the balloon is hidden.
            if (false == _ballon.activeSelf)
            {
                // The tap notice animation below plays only when the character is not in hiragana
                // form.
                brivovio.TBsingleton<FavoriteCharacter>.Instance.TouchAction();
            }

            //ひらがな化してる時はTAP告知しない
            if (!brivovio.TBsingleton<FavoriteCharacter>.Instance.IsHiragana())
            {
                //告知演出開始
                PlayAnimation(11, _twChara);
            }
        }

        // キャラ表示
        public void ShowCharacter(bool show)
        {
            // The hiragana state picks which tween list to play, for both showing and hiding.
            bool hiragana = brivovio.TBsingleton<FavoriteCharacter>.Instance.IsHiragana();
            if (show) {
                if ( !hiragana )
                {
                    PlayAnimation(3, _twCharaIn);
                }
                else
                {
                    PlayAnimation(3, _twHiraganaIn);
                }
                // Taps reach OnClick only between ShowCharacter(true) and ShowCharacter(false).
                brivovio.TBsingleton<FavoriteCharacter>.Instance.SetCharTouchCallback(new UnityEngine.Events.UnityAction(this.OnClick));
            }
            else{
                brivovio.TBsingleton<FavoriteCharacter>.Instance.SetCharTouchCallback(null);
                // Cleared before the out tweens start. The outFinished property stays false until
                // OnOutFinished runs and the balloon has closed.
                _outFinished = false;
                if(!hiragana)
                {
                    PlayAnimation(4, _twCharaOut); 
                }
                else
                {
                    PlayAnimation(4, _twHiraganaOut); 
                }

                // Closes the balloon as well, so outFinished also waits for its out animation.
                ShowBallon(false);
            }
        }
        
        /// <summary>
        /// ふきだしの表示をする
        /// </summary>
        /// <param name="show"></param>
        private void ShowBallon(bool show)
        {
            // Showing resets the in counter and flag. Hiding plays the out tweens only if the
            // balloon is active.
            if(show){
				_ballon.SetActive( true ) ;
                _inBallonFinished = false;
                _countInBallon = 0;
                //告知ふきだし演出開始
				PlayAnimation(3, _twBallonIn) ;
            }else if(_ballon.activeSelf){
                // Cleared until every out tweener has reported back.
                _outBallonFinished = false;
                _countOutBallon = 0;
                PlayAnimation(4, _twBallonOut);
            }else{
                // With no balloon on screen there is nothing to animate, so it is marked done at
                // once and neither outFinished nor IsBallonAnimation waits for it.
                _outBallonFinished = true;
            }
		}

        /// <summary>
        /// アニメーション終了判定
        /// </summary>
        private void OnOutFinished()
        {
            _outFinished = true ;
        }

        /// <summary>
        /// 非表示になったか
        /// </summary>
        public bool outFinished
        {
            // True only after the character out tween has called back and the balloon has finished
            // closing or was never shown.
            get { return _outFinished && _outBallonFinished ; }
        }

        // 吹き出し演出が完了したかどうかの判定
        private bool IsBallonAnimation()
        {
            // True while either the in or the out balloon tween is still running.
            return (_inBallonFinished == false) || (_outBallonFinished == false);
        }

        /// <summary>
        /// 開始アニメーション終了判定
        /// ふきだしの表示も兼ねている
        /// </summary>
        private void OnInBallonFinished()
        {
            // Called once per tweener. With 3 tweeners in _twBallonIn, the flag turns true on the
            // third call.
            if ((++_countInBallon) >= _twBallonIn.Count){
                _inBallonFinished = true;
            }
        }

        /// <summary>
        /// 終了アニメーション終了判定
        /// </summary>
        private void OnOutBallonFinished()
        {
            // The balloon object is hidden only after the last out tweener finishes.
            if ((++_countOutBallon) >= _twBallonOut.Count){
                _outBallonFinished = true;
                _ballon.SetActive( false ) ;
            }
        }

        //=========================================
		// 小バナー

        /// <summary>
        /// バナー生成
        /// </summary>
        public void CreateSmallBanner( int numOfBanner )
		{
			// Earlier small banners are parked in the pool first, then reused below before any new
			// clone is made.
			DeleteSmallBanner();

			UIGrid grid = _smallBannerGrid.GetComponent<UIGrid>() ;
			grid.transform.localPosition = TBUnityUtility.Vector3Zero ;

			// Only the first four small banners get a click handler; later ones keep whatever
			// onClick their reused object already had.
			EventDelegate.Callback[] callback = new EventDelegate.Callback[]{ OnSmallBannerClick1, OnSmallBannerClick2, OnSmallBannerClick3, OnSmallBannerClick4 } ;
			for ( int i = 0 ; i < numOfBanner ; i ++ ) {
				GameObject obj = null ;
				// A pooled object is used first, and the template is instantiated only when the
				// pool is empty.
				if ( 0 < _stackSmallBannerObj.Count ) {
					obj = _stackSmallBannerObj.Pop() ;
				}
				if ( null == obj ) {
					obj = GameObject.Instantiate( _smallBannerOrgObj ) as GameObject ;
				}
				
				obj.SetActive( true ) ;
				obj.name = _smallBannerOrgObj.name ;
				obj.transform.parent = _smallBannerGrid.transform ;
				obj.transform.localScale = TBUnityUtility.Vector3One ;

				UIEventTrigger uiEventTrigger = obj.GetComponent<UIEventTrigger>() ;
				// The trigger and the collider assistant are added only once per object, so reused
				// objects do not stack duplicates.
				if ( null == uiEventTrigger ) {
					uiEventTrigger = obj.AddComponent<UIEventTrigger>() ;
					obj.AddComponent<brivovio.TBBoxColliderAssistant>();
				}
				if ( i < callback.Length ) {
					EventDelegate.Set( uiEventTrigger.onClick, callback[i] ) ;
				}

				GameObject loadingObj = TBmonoBehaviour.SearchAssignPass( obj.transform, "Loading" ) ;
				GameObject loadFailedObj = TBmonoBehaviour.SearchAssignPass( obj.transform, "LoadFailed" ) ;
				UITexture downloadTex = TBmonoBehaviour.SearchAssignPass<UITexture>( obj.transform, "DownloadTex" ) ;

				// Each banner shows Loading with no texture until SetSmallBanner delivers an image
				// or a failure.
				loadingObj.SetActive( true ) ;
				loadFailedObj.SetActive( false ) ;
				downloadTex.mainTexture = null ;
				
				List<UITweener> twList = new List<UITweener>();
				// The banner's tweens restart from the beginning each time it is built.
				AddAllTweenr( obj, 0, twList, 0.0f );
				for( var j = 0 ; j < twList.Count ; j ++ ) {
					UITweener tw = twList[ j ] ;
					tw.enabled = true ;
					tw.ResetToBeginning() ;
					tw.PlayForward();
				}
                _smallBannerObjs.Add(new BannerInfo(0, obj));
            }

			// 余ったオブジェクトを削除を削除する
			while ( 0 < _stackSmallBannerObj.Count ) {
				GameObject deleteObj = _stackSmallBannerObj.Pop() ;
				if ( null == deleteObj ) {
					continue ;
				}
				deleteObj.transform.parent = null ;
				
				UIEventTrigger uiEventTrigger = deleteObj.GetComponent<UIEventTrigger>() ;
				if ( null == uiEventTrigger ) {
					GameObjectExtensions.RemoveComponent<brivovio.TBBoxColliderAssistant>( deleteObj );
					GameObjectExtensions.RemoveComponent<UIEventTrigger>( deleteObj );
				}

				GameObject.Destroy( deleteObj ) ;
				deleteObj = null ;
			}
			_stackSmallBannerObj.Clear();
			// Lays out the new children of the small banner grid.
			grid.Reposition() ;
		}

		/// <summary>
		/// バナーの一時破棄
		/// </summary>
		private void DeleteSmallBanner()
		{
			// Hides each banner and moves it under the panel root so it leaves the grid, then
			// pushes it to the pool for CreateSmallBanner.
			for ( int i = 0 ; i < _smallBannerObjs.Count ; i ++ ) {
				BannerInfo info = _smallBannerObjs[i] ;
				info._obj.SetActive( false );
				info._obj.transform.parent = _panel.transform ;
				_stackSmallBannerObj.Push( info._obj ) ;
				_smallBannerObjs[i] = null ;
			}
			_smallBannerGrid.GetComponent<UIGrid>().Reposition() ;
			_smallBannerObjs.Clear();
		}

		/// <summary>
		/// バナーの破棄
		/// </summary>
		private void DestroySmallBanner()
		{
			// Destroys each active small banner outright and empties the list.
			for ( int i = 0 ; i < _smallBannerObjs.Count ; i ++ ) {
				BannerInfo info = _smallBannerObjs[i] ;
				if ( null != info._obj ) {
					info._obj.transform.parent = null ;
					
					UIEventTrigger uiEventTrigger = info._obj.GetComponent<UIEventTrigger>() ;
					if ( null == uiEventTrigger ) {
						GameObjectExtensions.RemoveComponent<brivovio.TBBoxColliderAssistant>( info._obj );
						GameObjectExtensions.RemoveComponent<UIEventTrigger>( info._obj );
					}
					
					GameObject.Destroy( info._obj ) ;
					info._obj = null ;
				}
				_smallBannerObjs[i] = info ;
			}
			_smallBannerGrid.GetComponent<UIGrid>().Reposition() ;
			_smallBannerObjs.Clear();
		}

		/// <summary>
		/// バナーの明示設定
		/// </summary>
		public void SetSmallBanner( int index, int infoIndex, Texture texture )
		{
			// An index past the built banners is ignored, so a late result for a removed banner
			// does nothing.
			if ( _smallBannerObjs.Count <= index ) {
				return ;
			}

			BannerInfo info = _smallBannerObjs[index] ;
			info._infoIndex = infoIndex ;
			_smallBannerObjs[index] = info ;

			GameObject obj = info._obj ;
			
			GameObject loadingObj = TBmonoBehaviour.SearchAssignPass( obj.transform, "Loading" ) ;
			GameObject loadFailedObj = TBmonoBehaviour.SearchAssignPass( obj.transform, "LoadFailed" ) ;
			UITexture downloadTex = TBmonoBehaviour.SearchAssignPass<UITexture>( obj.transform, "DownloadTex" ) ;
			
			// A null texture shows LoadFailed and leaves DownloadTex without an image. In both
			// cases Loading is hidden.
			if ( null == texture ) {
				loadFailedObj.SetActive( true );
			} else {
				loadFailedObj.SetActive( false ) ;
				downloadTex.mainTexture = texture ;
			}
			loadingObj.SetActive( false );
		}

		/// <summary>
		/// バナー生成
		/// </summary>
		public void CreateBanner( int numOfBanner )
		{
			// Parks the current banners and page dots in the pools, disables the scroll view and
			// sets _bannerMove to 2.
			DeleteBanner() ;
			
			// グリッドのリセット
			_scrollPanel.transform.localPosition = TBUnityUtility.Vector3Zero  ;
			// Resetting the position, the clip offset and any SpringPanel target puts
			// CalcCurrentPage back at page 0 for the new set.
			_scrollPanel.clipOffset = new Vector2( 0.0f, 0.0f ) ;
			UIGrid grid = _bannerGrid.GetComponent<UIGrid>() ;
			grid.transform.localPosition = TBUnityUtility.Vector3Zero ;

			// スプリングパネルのリセット
			SpringPanel springPanel = _scrollPanel.GetComponent<SpringPanel>() ;
			if ( null != springPanel ) {
				springPanel.target = TBUnityUtility.Vector3Zero ;
			}
			
			UIGrid pageGrid = _pageGrid.GetComponent<UIGrid>() ;

			// 実際にバナーとページを生成する
			for ( int i = 0 ; i < numOfBanner ; i ++ ) {
				GameObject obj = null ;
				if ( 0 < _stackBannerObj.Count ) {
					obj = _stackBannerObj.Pop() ;
				}
				if ( null == obj ) {
					obj = GameObject.Instantiate( _bannerOrgObj ) as GameObject ;
				}
				
				obj.SetActive( true ) ;
				obj.name = _bannerOrgObj.name ;
				obj.transform.parent = _bannerGrid.transform ;
				// Banners are laid out left to right one cell apart, which is the spacing
				// CalcCurrentPage relies on.
				obj.transform.localPosition = new Vector3( i * _scrollCellWidth, 0.0f, 0.0f ) ;
				obj.transform.localScale = TBUnityUtility.Vector3One ;

				UIEventTrigger uiEventTrigger = obj.GetComponent<UIEventTrigger>() ;
				if ( null == uiEventTrigger ) {
					uiEventTrigger = obj.AddComponent<UIEventTrigger>() ;
					obj.AddComponent<brivovio.TBBoxColliderAssistant>();
				}
				// Every large banner uses the same handler, which resolves the banner from the
				// current page rather than from the object clicked.
				EventDelegate.Set( uiEventTrigger.onClick, OnBannerClick ) ;

				GameObject loadingObj = TBmonoBehaviour.SearchAssignPass( obj.transform, "Loading" ) ;
				GameObject loadFailedObj = TBmonoBehaviour.SearchAssignPass( obj.transform, "LoadFailed" ) ;
				UITexture downloadTex = TBmonoBehaviour.SearchAssignPass<UITexture>( obj.transform, "DownloadTex" ) ;

				loadingObj.SetActive( true ) ;
				loadFailedObj.SetActive( false ) ;
				downloadTex.mainTexture = null ;
				
				List<UITweener> twList = new List<UITweener>();
				AddAllTweenr( obj, 0, twList, 0.0f );
				for( var j = 0 ; j < twList.Count ; j ++ ) {
					UITweener tw = twList[ j ] ;
					tw.enabled = true ;
					tw.ResetToBeginning() ;
					tw.PlayForward();
				}
				_bannerObjs.Add(new BannerInfo(0, obj));


	    		// ページを生成する
				obj = null ;
				if ( 0 < _stackPageObj.Count ) {
					obj = _stackPageObj.Pop() ;
				}
				if ( null == obj ) {
					obj = GameObject.Instantiate( _pageOrgObj ) as GameObject ;
				}

	    		obj.SetActive( true ) ;
				obj.name = _pageOrgObj.name ;
				obj.transform.parent = _pageGrid.transform ;
				obj.transform.localScale = TBUnityUtility.Vector3One ;
				
				GameObject onObj = TBmonoBehaviour.SearchAssignPass( obj.transform, "page_on_01" ) ;
				// Only the first page dot starts lit, matching the reset scroll position.
				if ( 0 == i ) {
					onObj.SetActive( true ) ;
				} else {
					onObj.SetActive( false ) ;
				}
				_pageObjs.Add( obj ) ;
			}
			
			// 余ったオブジェクトを削除を削除する
			bool isChange = false ;
			// Leftover pooled banners are destroyed. If any were destroyed, UIWrapContent re-sorts
			// its children afterwards.
			while ( 0 < _stackBannerObj.Count ) {
				GameObject deleteObj = _stackBannerObj.Pop() ;
				if ( null == deleteObj ) {
					continue ;
				}
				deleteObj.transform.parent = null ;
				
				UIEventTrigger uiEventTrigger = deleteObj.GetComponent<UIEventTrigger>() ;
                if ( null == uiEventTrigger ) {
					GameObjectExtensions.RemoveComponent<brivovio.TBBoxColliderAssistant>( deleteObj );
					GameObjectExtensions.RemoveComponent<UIEventTrigger>( deleteObj );
				}

				GameObject.Destroy( deleteObj ) ;
				deleteObj = null ;
				isChange = true ;
			}
			_stackBannerObj.Clear() ;
			if ( isChange == true ) {
				UIWrapContent wrapContent = _bannerGrid.GetComponent<UIWrapContent>() ;
				wrapContent.SortBasedOnScrollMovement() ;
			}
			grid.Reposition() ;
			while ( 0 < _stackPageObj.Count ) {
				GameObject deleteObj = _stackPageObj.Pop() ;
				if ( null == deleteObj ) {
					continue ;
				}
				deleteObj.transform.parent = null ;
				
				GameObject.Destroy( deleteObj ) ;
				deleteObj = null ;
			}
			_stackPageObj.Clear() ;
			pageGrid.Reposition() ;

			// The arrows are shown only when there is more than one banner to step through.
			if ( 1 < numOfBanner ) {
				_arrowLeft.SetActive( true ) ;
				_arrowRight.SetActive( true ) ;
			} else {
				_arrowLeft.SetActive( false ) ;
				_arrowRight.SetActive( false ) ;
			}
		}

		/// <summary>
		/// バナーの一時破棄
		/// </summary>
		private void DeleteBanner()
		{
			// 2 blocks the arrow handlers and the auto-advance until OnCenterFinished resets it to
			// 0.
			_bannerMove = 2 ; 	//動かさない
			
			// The spring is stopped and the scroll view disabled while the banners are rebuilt;
			// Show enables it again.
			_scrollView.DisableSpring() ;
			_scrollView.enabled = false ;

			// Indexes _pageObjs with the banner index, relying on CreateBanner having added one
			// page dot per banner.
			for ( int i = 0 ; i < _bannerObjs.Count ; i ++ ) {
				_pageObjs[i].SetActive( false ) ;
				_pageObjs[i].transform.parent = _panel.transform ;
				_stackPageObj.Push( _pageObjs[i] ) ;
				_pageObjs[i] = null ;
				BannerInfo info = _bannerObjs[i] ;
				info._obj.SetActive( false ) ;
				info._obj.transform.parent = _panel.transform ;
				_stackBannerObj.Push( info._obj ) ;
				_bannerObjs[i] = null ;
			}
			_bannerGrid.GetComponent<UIGrid>().Reposition() ;
			_pageGrid.GetComponent<UIGrid>().Reposition() ;
			_pageObjs.Clear() ;
			_bannerObjs.Clear();
		}

		/// <summary>
		/// バナーの破棄
		/// </summary>
		private void DestroyBanner() 
		{
			// Destroys each active banner and its page dot together and empties both lists; the
			// pools are left as they are.
			for ( int i = 0 ; i < _bannerObjs.Count ; i ++ ) {
				BannerInfo info = _bannerObjs[i] ;
				if ( null != info._obj ) {
					info._obj.transform.parent = null ;
					
					UIEventTrigger uiEventTrigger = info._obj.GetComponent<UIEventTrigger>() ;
					if ( null == uiEventTrigger ) {
						GameObjectExtensions.RemoveComponent<brivovio.TBBoxColliderAssistant>( info._obj );
						GameObjectExtensions.RemoveComponent<UIEventTrigger>( info._obj );
					}
					
					GameObject.Destroy( info._obj ) ;
					info._obj = null ;
				}
				_bannerObjs[i] = info ;
				GameObject obj = _pageObjs[i] ;
				if ( null != obj ) {
					obj.transform.parent = null ;
					GameObject.Destroy( obj ) ;
					obj = null ;
				}
				_pageObjs[i] = obj ;
			}
			_bannerGrid.GetComponent<UIGrid>().Reposition() ;
			_pageGrid.GetComponent<UIGrid>().Reposition() ;
			_pageObjs.Clear() ;
			_bannerObjs.Clear();
		}

		/// <summary>
		/// バナーの明示設定
		/// bannerDataはUIWatcherの管理である
		/// </summary>
		public void SetBanner( int index, int infoIndex, Texture texture )
		{
			// Same rules as SetSmallBanner, applied to the large carousel.
			if ( _bannerObjs.Count <= index ) {
				return ;
			}

			BannerInfo info = _bannerObjs[index] ;
			info._infoIndex = infoIndex ;
			_bannerObjs[index] = info ;

			GameObject obj = info._obj ;
			
			GameObject loadingObj = TBmonoBehaviour.SearchAssignPass( obj.transform, "Loading" ) ;
			GameObject loadFailedObj = TBmonoBehaviour.SearchAssignPass( obj.transform, "LoadFailed" ) ;
			UITexture downloadTex = TBmonoBehaviour.SearchAssignPass<UITexture>( obj.transform, "DownloadTex" ) ;
			
			if ( null == texture ) {
				loadFailedObj.SetActive( true );
			} else {
				loadFailedObj.SetActive( false ) ;
				downloadTex.mainTexture = texture ;
			}
			loadingObj.SetActive( false );
		}
		
		private void OnArrowLeftClick()
		{
			// Ignored while a move is running or after DeleteBanner, until OnCenterFinished sets
			// _bannerMove back to 0.
			if ( _bannerMove != 0 ) {
				return ;
			}
			_bannerMove = -1 ;
			// Nudges the scroll view a small step in the move direction before centering on the
			// target banner.
			_scrollView.Scroll( 0.01f * _bannerMove ) ;
			int currentPage = CalcCurrentPage() + _bannerMove ;
			// Wraps both ways. For example, with 4 banners, going left from page 0 gives -1, which
			// becomes 3.
			currentPage = ( 0 > currentPage ? _bannerObjs.Count - 1 : currentPage ) ;
			currentPage = ( _bannerObjs.Count - 1 < currentPage ? 0 : currentPage ) ;
			GameObject obj = _bannerObjs[ currentPage ]._obj ;	// -1を求めて、配列数-1を超える時は０にする
			_bannerGridCenterOn.CenterOn( obj.transform ) ;	
		}

		private void OnArrowRightClick()
		{
			if ( _bannerMove != 0 ) {
				return ;
			}
			_bannerMove = 1 ;
			_scrollView.Scroll( 0.01f * _bannerMove ) ;
			int currentPage = CalcCurrentPage() + _bannerMove ;
			currentPage = ( 0 > currentPage ? _bannerObjs.Count - 1 : currentPage ) ;
			currentPage = ( _bannerObjs.Count - 1 < currentPage ? 0 : currentPage ) ;
			GameObject obj = _bannerObjs[ currentPage ]._obj ;	// -1を求めて、配列数-1を超える時は０にする
			_bannerGridCenterOn.CenterOn( obj.transform ) ;
		}

		/// <summary>
		/// 自動移動
		/// </summary>
		private void BannerMove()
		{
			// Does nothing until CreateBanner has built at least one banner.
			if ( _bannerObjs.Count == 0 ) {
				return ;
			}
			
			// _pageObjsをfor文で回して一個一個に対して処理するのが楽だね
			int page = CalcCurrentPage() ;				// プレイントヘッダ -1 が値の場合エラー
			// On a page change the dots are redrawn, only the dot at the current page stays lit,
			// and the display timer restarts.
			if ( _beforePage != page ) {
				for ( int i = 0 ; i < _pageObjs.Count ; i ++ ) {
					GameObject pageObj = _pageObjs[i] ;		// if文で　pageObj.SetActive(true)の奴がpageならpage以外falseにすればいいんだね
					if ( page == i ) {
						GameObject obj = TBmonoBehaviour.SearchAssignPass( pageObj.transform, "page_on_01" ) ;
						obj.SetActive( true ) ;
					} else {
						GameObject obj = TBmonoBehaviour.SearchAssignPass( pageObj.transform, "page_on_01" ) ;
						obj.SetActive( false ) ;
					}
				}
				_beforePage = page ;
				_bannerDispTime = 0.0f ;
			} else if ( 0 <= page ) {
				// The timer runs only on a valid page; -1 from CalcCurrentPage skips this branch.
				_bannerDispTime += Time.deltaTime ;
				int currentPage = CalcCurrentPage() ;

				BannerInfo info = _bannerObjs[ currentPage ] ;      //「バナーの表示時間を求めるのはGetInfoで_infoIndex」
				// The display time comes from BannerManager for the stored info index. With a
				// _dispTime of 5, the carousel moves right after 5 seconds on one page.
				if ( TBsingleton<BannerManager>.Instance.GetInfo( info._infoIndex )._dispTime <= _bannerDispTime ) {
					OnArrowRightClick() ;
					// Parked far below zero so the same page cannot trigger again; the next page
					// change resets the timer to 0.
					_bannerDispTime = -100000.0f ;
				}
			}
		}

		private void OnCenterFinished()
		{
			// UICenterOnChild reports the snap is done, so the arrows and the auto-advance can act
			// again.
			_bannerMove = 0 ;
		}

		private void OnBannerClick()
		{
			// The banner is picked from the page index, which CalcCurrentPage wraps by
			// BannerManager.numOfRotation.
			int currentPage = CalcCurrentPage() ;
			BannerInfo info = _bannerObjs[ currentPage ] ;
			BannerManager.Info bannerInfo = TBsingleton<BannerManager>.Instance.GetInfo( info._infoIndex ) ;
			_onBannerClick.Invoke( bannerInfo._transit, bannerInfo._urn ) ;
		}

		private BannerClickEvent _onBannerClick = new BannerClickEvent();
		[System.Serializable]
		private class BannerClickEvent : UnityEvent<int, string> {}

		public void SetBannerClickCallback( UnityEngine.Events.UnityAction<int, string> action )
		{
			// Removing all listeners first means only the most recent action receives the transit
			// id and urn from both large and small banners.
			_onBannerClick.RemoveAllListeners() ;
			_onBannerClick.AddListener( action ) ;
		}

		private void OnSmallBannerClick1()
		{
			// Returns quietly when fewer small banners exist than this handler's position;
			// handlers 2 to 4 follow the same rule.
			if ( 1 > _smallBannerObjs.Count ) {
				return ;
			}
			
			BannerInfo info = _smallBannerObjs[0] ;
			BannerManager.Info bannerInfo = TBsingleton<BannerManager>.Instance.GetInfo( info._infoIndex ) ;
			_onBannerClick.Invoke( bannerInfo._transit, bannerInfo._urn ) ;
		}

		private void OnSmallBannerClick2()
		{
			if ( 2 > _smallBannerObjs.Count ) {
				return ;
			}
			
			BannerInfo info = _smallBannerObjs[1] ;
			BannerManager.Info bannerInfo = TBsingleton<BannerManager>.Instance.GetInfo( info._infoIndex ) ;
			_onBannerClick.Invoke( bannerInfo._transit, bannerInfo._urn ) ;
		}

		private void OnSmallBannerClick3()
		{
			if ( 3 > _smallBannerObjs.Count ) {
				return ;
			}
			
			BannerInfo info = _smallBannerObjs[2] ;
			BannerManager.Info bannerInfo = TBsingleton<BannerManager>.Instance.GetInfo( info._infoIndex ) ;
			_onBannerClick.Invoke( bannerInfo._transit, bannerInfo._urn ) ;
		}

		private void OnSmallBannerClick4()
		{
			if ( 4 > _smallBannerObjs.Count ) {
				return ;
			}
			
			BannerInfo info = _smallBannerObjs[3] ;
			BannerManager.Info bannerInfo = TBsingleton<BannerManager>.Instance.GetInfo( info._infoIndex ) ;
			_onBannerClick.Invoke( bannerInfo._transit, bannerInfo._urn ) ;
		}

		/// <summary>
		/// ビギナーズガイドボタン設定状態の反映
		/// </summary>
		public void ShowBeginnerButton( bool active )
		{
			// Shows or hides the whole beginner guide button, badge objects included.
			_beginnerButton.gameObject.SetActive( active ) ;
		}
	}
}
//EOF
