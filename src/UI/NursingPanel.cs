/*
 * Drives the nursing screen in Unity. It shows the selected character and runs a per-frame state
 * machine through menu, purification, character selection and timed character-change sequences. It
 * also passes button presses and server results between the nursing sub-panels,
 * NursingPurification and NursingFlow. Create must run first: it finds child objects, builds the
 * tween lists and constructs NursingPurification. setFlowInstance then supplies the flow, picks
 * the starting character and sets _panelRun, and Update does nothing until that flag is true.
 * Several public entry points only set _state, and Update then does that state's timed work;
 * character in/out animation is requested through _charaAnimStateReq and applied each frame by
 * charaAnimState.
 */
using System.Collections.Generic;
using UnityEngine;
using brivovio;
using OutGame.Nursing;

namespace UI
{
	public class NursingPanel : PanelBase
	{
        //--------------------------------------------------------------
        //--------------------------------------------------------------
        private const int BOY_CHARA_NUM = 8;

        //--------------------------------------------------------------
        //--------------------------------------------------------------
        public enum State
        {
            /// <summary>
            /// Update leaves this state on the first frame after _panelRun becomes true and moves
            /// to WAIT.
            /// </summary>
            INIT,
            /// <summary>
            /// No work happens here; the panel stays idle until a caller sets another state.
            /// </summary>
            WAIT,
            /// <summary>
            /// The only state in which UpdateStates handles skin-ship balloons and in which
            /// charaTouch reacts. Entering it through setState starts the one-second skin-ship
            /// delay.
            /// </summary>
            MENU,
            /// <summary>
            /// The selection grid is open. Update refreshes the page markers, and only in this
            /// state do icon presses and the close button take effect.
            /// </summary>
            SELECT,
            /// <summary>
            /// Purification is running. purificationButton and purificationCancelButton choose
            /// their dialog from the dirt level while in this state.
            /// </summary>
            DIRT,
            /// <summary>
            /// Update only ticks NursingPurification here; no call in this class sets this state.
            /// </summary>
            BUCKET,
            /// <summary>
            /// Update polls RecoveryApPanel and returns to MENU once that panel is no longer
            /// active.
            /// </summary>
            APRECOVERY,
            /// <summary>
            /// Set by purificationExit when thank-time rewards arrived. Update has no case for it,
            /// so the panel idles until the flow sets another state.
            /// </summary>
            THANKS,
            /// <summary>
            /// One frame long: hides the utsushi, danshi and tree panels, disables status display,
            /// then moves on to BOYCOMM.
            /// </summary>
            BOYSTART,
            /// <summary>
            /// Waits with only NursingPurification ticking until returnBoyEnd or returnBoyError is
            /// called.
            /// </summary>
            BOYCOMM,
            /// <summary>
            /// One frame long: records the starting dirt value, starts the purification change
            /// effect and loads a 2.66 second timer.
            /// </summary>
            BOYCHANGE,
            /// <summary>
            /// After 2.66 seconds, swaps in the character's new appearance, plays the change sound
            /// and loads a 2 second timer.
            /// </summary>
            BOYCHANGE1,
            /// <summary>
            /// After 2 seconds, calls NursingToMan, requests the In animation and loads a 3 second
            /// timer.
            /// </summary>
            BOYCHANGE2,
            /// <summary>
            /// Leaves only when the 3 second timer has run out and the character is shown,
            /// whichever of the two comes later.
            /// </summary>
            BOYEND,
            /// <summary>
            /// Ends on the first touch or as soon as no voice is playing, then restores the menu
            /// panels and reports success to the flow.
            /// </summary>
            BOYENDVOICEWAIT,
            /// <summary>
            /// One frame long: the same restore as BOYENDVOICEWAIT, but it reports failure to the
            /// flow and also exits the purification change effect.
            /// </summary>
            BOYERROR,
            /// <summary>
            /// Waits until every sub-panel is inactive and both out animations have finished, then
            /// deactivates the panel and stops Update.
            /// </summary>
            FADE,   
            /// <summary>
            /// Update has no case for this state; homeButton and FADE use it as the final state.
            /// </summary>
            PANEL_END,
        }

        /// <summary>
        /// Current step of the Update state machine. Within this class it is assigned only in
        /// setState. SelectBoyButtonCallback reads it to ignore presses outside SELECT.
        /// </summary>
        public State       _state;
        /// <summary>
        /// Seconds left in the current timed step (BOYCHANGE1, BOYCHANGE2 or BOYEND). Each frame
        /// subtracts Time.deltaTime, and each step reloads the timer before it advances.
        /// </summary>
        private float      _stateWait;

        private GameObject _charaPanel;
        private GameObject _boySelPanel;
        private GameObject _ballonPanel;
        private UILabel    _labelMessage;
        private UIButton   _boySelCloseButton;
        private UI.ogComChrInfo     _ogComChrInfo;
        private NursingDanshiPanel  _nursingDanshiPanel;
        private NursingSumiPanel    _nursingSumiPanel;
        private NursingStopPanel    _nursingStopPanel;
        private NursingTreePanel    _nursingTreePanel;
        private NursingInfoPanel    _nursingInfoPanel;
        private NursingUtsushiPanel _nursingUtsushiPanel;
        /// <summary>
        /// Cached result of getUtsushiFude, refreshed in setFlowInstance and again on every
        /// utsusifudeButton press.
        /// </summary>
        private bool       _utsushiFudeStatus;
        /// <summary>
        /// Set by SelectBoyButtonCallback. The actual character switch then runs in Update after
        /// the state switch, not inside the click handler.
        /// </summary>
        private bool       _boySelReq;
        /// <summary>
        /// Gate for Update and charaAnimState. setFlowInstance sets it true; it returns to false
        /// when FADE completes or when panelOff is called.
        /// </summary>
        private bool       _panelRun;

        private UserInfoManger.USER_DATA _userData;
        private UserInfoManger.CHAR_DATA _currentCharData;
        /// <summary>
        /// Thank-time data from the latest receiveDirtData. purificationStart clears it, so
        /// purificationExit only sees data that arrived during the current run.
        /// </summary>
        private Caltenex.WebNetwork.NwoThankTimeData _thank_time;
        /// <summary>
        /// Dirt value of the current character, recorded when a character is selected and again
        /// when a change sequence starts.
        /// </summary>
        private int        _startDirtValue;
        /// <summary>
        /// Id of the character being shown. It is also set from an icon's callback before selectBoy
        /// runs.
        /// </summary>
        private int        _selectCharaId;

        /// <summary>
        /// Owns the dirt panel and pot effects. Most states tick it each frame, and many of the
        /// public methods here forward to it.
        /// </summary>
        public NursingPurification  _nursingPurification;
        private NursingFlow         _nursingFlow;

        private bool       _boyDetaileWindow;

        /// <summary>
        /// Local position of Chr_position recorded in Create. The in/out tweens move that object,
        /// so it is put back here before each ShowCharacter.
        /// </summary>
        private Vector3    _CharaTopPos;
        private GameObject _CharaPos;
        private GameObject _HiraganaPos;

        /// <summary>
        /// Tweener lists filled in Create by AddAllTweenr, one per object and animation. The in
        /// lists start at factor 0 and the out lists at factor 1.
        /// </summary>
        private List<UITweener>   _twChara       = new List<UITweener>();
        private List<UITweener>   _twCharaIn     = new List<UITweener>();
        private List<UITweener>   _twCharaOut    = new List<UITweener>();
        private List<UITweener>   _twHiraganaIn  = new List<UITweener>();
        private List<UITweener>   _twHiraganaOut = new List<UITweener>();
        private List<UITweener>   _twBallonIn    = new List<UITweener>();
        private List<UITweener>   _twBallonOut   = new List<UITweener>();
        /// <summary>
        /// Requested animation. charaAnimState applies it only when it differs from
        /// _charaAnimState, so asking twice for the same state plays it once unless _charaAnimState
        /// is reset to None.
        /// </summary>
        private CharaAnimState    _charaAnimStateReq;
        private CharaAnimState    _charaAnimState;
        /// <summary>
        /// Becomes true when any character in tweener finishes (inTweenrCallBack). Touches are
        /// ignored until then, and the Out animation clears it again.
        /// </summary>
        private bool              _charaAnimStart;
        private enum CharaAnimState
        {
            None,
            In,
            Out,
            Touch,
        }
        /// <summary>
        /// Seconds left before skin-ship is enabled after entering MENU. setState loads 1.0, and
        /// Update counts it down only while the panel is active and the character is shown.
        /// </summary>
        private float             _enableSkinShipWait;

        /// <summary>
        /// One UIGrid per selection page; the list index equals the page number, which setPageIcon
        /// and the arrow callbacks rely on.
        /// </summary>
        private List<UIGrid>      _gridList;
        private UIScrollView      _scrollView;
        private SpringPanel       _springPnl;
        private GameObject        _grid;
        private GameObject        _boxIcon;
        private UIGrid            _scrollGrid;
        /// <summary>
        /// Every icon cloned into the grids, kept so delSelectBoyIcon can destroy them.
        /// </summary>
        private List<GameObject>  _gridObjList;
        private UIGrid            _pageGrid;
        private GameObject        _pageBase;
        /// <summary>
        /// The page_on_01 child of each page marker. setPageIcon keeps only the current page's
        /// child active.
        /// </summary>
        private List<GameObject>  _pageList;
        /// <summary>
        /// Horizontal spacing between page grids: page i is placed at x = i * 630, and setPageIcon
        /// divides by the same value to recover the page.
        /// </summary>
        private const float       NEXT_GRID_POSITION_X = 630.0f;
        /// <summary>
        /// Page whose marker and colliders are currently active. setSelectBoyIcon sets it to -1 so
        /// the first setPageIcon pass always applies.
        /// </summary>
        private int               _nowPage;
        private UIButton          _left;
        private UIButton          _right;

        /// <summary>
        /// Holds each SelectBoyButtonCallback created for an icon. Destroy nulls the entries and
        /// drops the list.
        /// </summary>
        private List<ISimpleCallback> _callBackList;

        /// <summary>
        /// Save keys are built as top + charaId + suffix; for example, charaId 12 gives
        /// "nursing12value" and "nursing12data".
        /// </summary>
        private string     SaveKeyTop = "nursing";
        private string     SaveKeyDirtValue = "value";
        private string     SaveKeyDirtData = "data";

        /// <summary>
        /// Cancel flag from the last sendDirtData. receiveDirtData uses it to pick the -1 reaction
        /// no matter what result the server sent.
        /// </summary>
        private bool       _sendDirtCancel;

        //--------------------------------------------------------------
        // public
        //--------------------------------------------------------------
        public NursingPanel()
		{
        }

        
        /// <summary>
        /// Setup that must run before setFlowInstance or Update. If no UIRoot is found it returns
        /// early and leaves every later field unset.
        /// </summary>
        public override void Create(GameObject go)
		{
            base.Create(go);

			UIRoot mUiRoot = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot();
			if (null == mUiRoot)
			{
				debLog( "NursingPanel UIRoot UIRoot NG" );
				return;
			}

            // Both the initial selection and the current character come from the user's favourite;
            // setFlowInstance may pick another one later.
            _userData = UserInfoManger.Instance.GetUserData();
            _selectCharaId = _userData.favoriteCharId;
            _currentCharData = UserInfoManger.Instance.GetCharData(_selectCharaId);
            OutGameManager.Instance.setCurrentChara(_selectCharaId);
            // Copies each list id into its CHAR_DATA.charaId. setSelectBoyIcon and receiveDirtData
            // compare against that field, so it must be filled first.
            for (int index = 0; index < _userData.charIdList.Count; index++)
            {
                UserInfoManger.CHAR_DATA charData = UserInfoManger.Instance.GetCharData(_userData.charIdList[index]);

                if (charData != null)
                {
                    charData.charaId = _userData.charIdList[index];
                }
            }

            // Clearing first stops a repeated Create from adding duplicate tweeners to the lists.
            _twChara.Clear();
            _twCharaIn.Clear();
            _twCharaOut.Clear();
            _twHiraganaIn.Clear();
            _twHiraganaOut.Clear();
            _twBallonIn.Clear();
            _twBallonOut.Clear();
            _charaPanel    = TBmonoBehaviour.SearchAssignPass(_panel.transform, "Character");
            _CharaPos      = TBmonoBehaviour.SearchAssignPass(_charaPanel.transform, "Chr_position");
            // Recorded before any tween moves the object, so it holds the resting position.
            _CharaTopPos   = _CharaPos.transform.localPosition;
            // Group 3 tweeners start at factor 0 and report to inTweenrCallBack; group 4 start at
            // 1 and report to OnOutFinished; group 11 is the touch animation and reports nowhere.
            AddAllTweenr(_CharaPos, 3, _twCharaIn,  0.0f, inTweenrCallBack);
            AddAllTweenr(_CharaPos, 4, _twCharaOut, 1.0f, OnOutFinished);
            AddAllTweenr(_CharaPos, 11, _twChara,  0.0f, null);
            _HiraganaPos   = TBmonoBehaviour.SearchAssignPass(_charaPanel.transform, "Hiragana_position");
            AddAllTweenr(_HiraganaPos, 3, _twHiraganaIn  , 0.0f, inTweenrCallBack);
            AddAllTweenr(_HiraganaPos, 4, _twHiraganaOut , 1.0f, OnOutFinished);
            _charaAnimStart    = false;

            _nursingDanshiPanel = OutGameManager.Instance.GetPanelInstance<NursingDanshiPanel>(OutGameManager.PanelID.NursingDanshi);
            _nursingSumiPanel   = OutGameManager.Instance.GetPanelInstance<NursingSumiPanel>(OutGameManager.PanelID.NursingSumi);
            _nursingStopPanel   = OutGameManager.Instance.GetPanelInstance<NursingStopPanel>(OutGameManager.PanelID.NursingStop);
            _nursingTreePanel   = OutGameManager.Instance.GetPanelInstance<NursingTreePanel>(OutGameManager.PanelID.NursingTree);
            _nursingUtsushiPanel = OutGameManager.Instance.GetPanelInstance<NursingUtsushiPanel>(OutGameManager.PanelID.NursingUtsushi);
            _nursingInfoPanel   = OutGameManager.Instance.GetPanelInstance<NursingInfoPanel>(OutGameManager.PanelID.NursingInfo);
            _ogComChrInfo       = OutGameManager.Instance.GetPanelInstance<ogComChrInfo>(OutGameManager.PanelID.CommonCharInfo);
            // The danshi panel's button opens character selection through
            // mSelectBoyButtonCallback, which acts only in MENU.
            _nursingDanshiPanel.SetButton(new EventDelegate.Callback(mSelectBoyButtonCallback));

            // The balloon is instantiated under the UI root rather than under _panel, so Destroy
            // removes it itself.
            _ballonPanel = Object.Instantiate<GameObject>(AssetBundleFileManager.Instance.Get<GameObject>((int)DataDefine.replacedata.NULL_BALLON));
            _ballonPanel.transform.SetParent(mUiRoot.transform, false);
            _labelMessage = TBmonoBehaviour.SearchAssignPass<UILabel>(_ballonPanel.transform, "null_Ballon/BallonMessage");
            _labelMessage.color = Color.white;
            _labelMessage.supportEncoding = true;
            // Stays hidden until ShowBallon(true) activates it.
            _ballonPanel.SetActive(false);
            // Each finished in or out tweener calls its handler once, and the handlers count calls
            // against the list sizes.
            AddAllTweenr(_ballonPanel, 3, _twBallonIn,  0.0f, OnInBallonFinished);
            AddAllTweenr(_ballonPanel, 4, _twBallonOut, 1.0f, OnOutBallonFinished);
            
            _boySelPanel = TBmonoBehaviour.SearchAssignPass(_panel.transform, "DanshiPanel");
            _boySelCloseButton = TBmonoBehaviour.SearchAssignPass<UIButton>(_boySelPanel.transform, "close");
            EventDelegate.Set(_boySelCloseButton.onClick, danshiCloseButtonCallback);
            OutGameMessage.setMsgData(_panel, "DanshiPanel/bg/text",    185);
            OutGameMessage.setMsgData(_panel, "DanshiPanel/close/text",  87);

            _scrollView = TBmonoBehaviour.SearchAssignPass<UIScrollView>(_boySelPanel.transform, "GameObject/Scroll View");
            // This container is hidden; the chara_Grid_01 grid and ogComChrSele_01 icon inside it
            // are templates that setSelectBoyIcon clones.
            GameObject listData = TBmonoBehaviour.SearchAssignPass(_boySelPanel.transform, "GameObject/null_chara_btn");
            listData.SetActive(false);
            _grid = TBmonoBehaviour.SearchAssignPass(listData.transform, "chara_Grid_01");
            _scrollGrid = _grid.GetComponent<UIGrid>();
            _boxIcon = TBmonoBehaviour.SearchAssignPass(listData.transform, "ogComChrSele_01");
            _pageGrid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_boySelPanel.transform, "GameObject/page_Grid");
            _pageBase = TBmonoBehaviour.SearchAssignPass(_boySelPanel.transform, "GameObject/null_page/page_off_01");
            _left = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "DanshiPanel/left");
            _right = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "DanshiPanel/right");
            // Comes after the balloon is created because setState(…, true) calls
            // ShowBallon(false), which reads _ballonPanel.
            setState(State.INIT, true);

            // Built after the child lookups so it can use the same _panel. It is reset and its
            // dirt panel turned off until a character is selected.
            _nursingPurification = new NursingPurification( this, _panel );
            _nursingPurification.resetDirtPanel();
            _nursingPurification.dirtPanelOff();

            _callBackList = new List<ISimpleCallback>();

            _utsushiFudeStatus = false;

            _boyDetaileWindow = false;

			_charaAnimStateReq = _charaAnimState = CharaAnimState.None;
            _boySelReq = false;

            _panelRun = false;

            // The base-class tween lists are emptied and refilled from _panel's tweeners in groups
            // 0, 1 and 2.
            _uiTwLoops.Clear();
            _uiTwIns.Clear();
            _uiTwOuts.Clear();

            AddInOutTweenr(_panel, _uiTwIns, _uiTwOuts, _uiTwLoops);
        }

        /// <summary>
        /// Only a false hide argument does anything. It then activates the panel and marks both
        /// balloon animations finished, so IsBallonAnimation starts out false.
        /// </summary>
        public override void Show(bool hide = false, int option = 0)
        {
            if (!hide)
            {
                _ready = true;
                _panel.SetActive( true );
                _inBallonFinished = true;
                _outBallonFinished = true;
                if (TutorialManager.IsTutorial(TutorialManager.Flow.Nursing))
                {
                    _ogComChrInfo.setStatusDisable( true );
                }
            }
        }

        /// <summary>
        /// Second setup step, called by the flow after Create. It stores the flow, shows the panel,
        /// chooses the character and finally sets _panelRun.
        /// </summary>
        public void setFlowInstance(NursingFlow nursingFlow)
        {
            _nursingFlow = nursingFlow;

            Show( false, 0 );
            // Both animation fields go back to None so the In request made by selectBoy is treated
            // as new.
            _charaAnimStateReq = _charaAnimState = CharaAnimState.None;
            _charaAnimStart    = false;

            int selectBoyID = _userData.favoriteCharId;
            // When returning from RewardTree or Thanks, the character last set on OutGameManager
            // is kept if its id is positive; otherwise the favourite is used.
            if (TBflowManager.Instance.GetPrevFrowID() == Flow.FlowIDs.FlowID.RewardTree ||
                TBflowManager.Instance.GetPrevFrowID() == Flow.FlowIDs.FlowID.Thanks)
            {
                int charaID = OutGameManager.Instance.getCurrentChara();
                if (0 < charaID)
                {
                    selectBoyID = charaID;
                }
            }

            _utsushiFudeStatus = getUtsushiFude();
            _selectCharaId = selectBoyID;
            _currentCharData = UserInfoManger.Instance.GetCharData(_selectCharaId);
            OutGameManager.Instance.setCurrentChara(_selectCharaId);
            _boySelReq = false;
            // The init flag stops selectBoy from calling _nursingFlow.endBoySelect, because no
            // selection was open.
            selectBoy( _selectCharaId, true );

            EventDelegate.Set( _left.onClick, LeftButtonCallback );
            EventDelegate.Set( _right.onClick, RightButtonCallback );
            // The arrows stay hidden until setPageIcon works out which neighbouring pages exist.
            _left.gameObject.SetActive( false );
            _right.gameObject.SetActive( false );

            _panelRun = true;
        }

        // (PanelBase)
        public override void Update()
        {
            // Nothing runs before setFlowInstance or after the fade ends or panelOff, including
            // the animation and skin-ship handling below.
            if (!_panelRun)
            {
                return;
            }
            switch (_state)
            {
                case State.INIT:
                    // INIT lasts exactly one running frame.
                    setState( State.WAIT );
                    break;

                case State.WAIT:
                  break;

                case State.MENU:
                    _nursingPurification.Update();
                    // Balloon handling runs only in MENU; other states leave the balloon as
                    // setState left it.
                    UpdateStates();
                    break;

                case State.SELECT:
                    _nursingPurification.Update();
                    // Polls every frame because swipes and arrow presses move the scroll view's
                    // SpringPanel target outside this class.
                    setPageIcon();
                    break;

                case State.DIRT:
                    _nursingPurification.Update();
                    break;

                case State.BUCKET:
                    _nursingPurification.Update();
                    break;

                case State.APRECOVERY:
                    RecoveryApPanel recoveryApPanel = OutGameManager.Instance.GetPanelInstance<RecoveryApPanel>(OutGameManager.PanelID.RecoveryAp);
                    // The recovery panel was shown by apRecovery; its closing is detected by
                    // polling here.
                    if (!recoveryApPanel.active)
                    {
                        setState(State.MENU);
                    }
                    break;

                case State.BOYSTART:
                    _nursingPurification.Update();
                    // setStatusDisable(true) here is undone by BOYENDVOICEWAIT or BOYERROR.
                    _ogComChrInfo.setStatusDisable(true);
                    _nursingUtsushiPanel.Show(true, 0);
                    _nursingDanshiPanel.Show(true, 0);
                    _nursingTreePanel.Show(true, 0);
                    setState( State.BOYCOMM );
                    break;

                case State.BOYCOMM:
                    _nursingPurification.Update();
                    break;

                case State.BOYCHANGE:
                    _nursingPurification.Update();
                    // The value is recorded before boyChangeStart starts the change.
                    _startDirtValue = _currentCharData.dirtValue;
                    _nursingPurification.boyChangeStart();
                    // BOYCHANGE1 waits this long before swapping the character.
                    _stateWait = 2.66f;
                    setState( State.BOYCHANGE1 );
                    break;

                    
                case State.BOYCHANGE1:
                    _nursingPurification.Update();
                    _stateWait -= Time.deltaTime;
                    if (0.0f >= _stateWait)
                    {
                        // Purification's character data is cleared and the character is reshown at
                        // its resting position before the change sound plays.
                        _nursingPurification.clearCharData();
                        _CharaPos.transform.localPosition = _CharaTopPos;
                        FavoriteCharacter.Instance.ShowCharacter(FavoriteCharacter.ShowScene.Nursing, _currentCharData.charaId, _charaPanel.transform, _CharaPos.transform, _HiraganaPos.transform);
                        TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SEEnum.NURSING_CHANGE);
                        _stateWait = 2.0f;
                        setState( State.BOYCHANGE2 );
                    }
                    break;

                case State.BOYCHANGE2:
                    _nursingPurification.Update();
                    _stateWait -= Time.deltaTime;
                    if (0.0f >= _stateWait)
                    {
                        // _charaAnimState is reset to None before the In request, so In plays even
                        // if In was the last state applied.
                        FavoriteCharacter.Instance.NursingToMan();
                        _charaAnimState = CharaAnimState.None;
                        setCharaAnim( CharaAnimState.In );
                        _stateWait = 3.0f;
                        // false keeps the skin-ship flag and the balloon as they are during the
                        // last wait.
                        setState( State.BOYEND, false );
                    }
                    break;

                case State.BOYEND:
                    _nursingPurification.Update();
                    _stateWait -= Time.deltaTime;
                    // Both conditions must hold; if the character is not shown yet, the step keeps
                    // waiting past 3 seconds.
                    if( (0.0f >= _stateWait) && FavoriteCharacter.Instance.IsShowCharacter() ) {
                        setState(State.BOYENDVOICEWAIT, false);
                        _nursingPurification.boyChangeExit();
                    }
                    break;

				case State.BOYENDVOICEWAIT:
                    {
                        bool change = false;
                        // A touch on the first finger skips the voice wait and also hides the
                        // balloon.
                        TBinput.TouchPhase phase = TBinput.GetTouchPhase(0);
				        if (TBinput.TouchPhase.Began == phase )
				        {
                            FavoriteCharacter.Instance.enableSkinShip = false;
					        ShowBallon(false);
                            change = true;
				        }
                        // If no voice is playing, the state ends on the same frame it is entered.
                        if (!TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayVoice())
                        {
                            change = true;
                        }

                        if (change)
                        {
                            _ogComChrInfo.setStatusDisable(false);
                            _nursingDanshiPanel.Show(false, 0);
                            _nursingTreePanel.Show(false, 0);
                            setUtsushiText();
                            _nursingSumiPanel.setEnabled( true );
                            // false reports a successful change; BOYERROR passes true.
                            _nursingFlow.returnBoyEnd( false );
                            setState(State.MENU);
                        }
                    }
					break;

                case State.BOYERROR:
                    _ogComChrInfo.setStatusDisable(false);
                    _nursingDanshiPanel.Show(false, 0);
                    _nursingTreePanel.Show(false, 0);
                    setUtsushiText();
                    _nursingSumiPanel.setEnabled( true );
                    _nursingFlow.returnBoyEnd( true );
                    // Unlike the normal path, the purification change effect is exited here
                    // because BOYEND was never reached.
                    _nursingPurification.boyChangeExit();
                    setState(State.MENU);
                    break;

                case State.FADE:
                    // フェード中
                    if (!_ogComChrInfo.active && 
                        !_nursingSumiPanel.active &&
                        !_nursingDanshiPanel.active &&
                        !_nursingInfoPanel.active && 
                        !_nursingStopPanel.active && 
                        !_nursingTreePanel.active && 
                        !_nursingUtsushiPanel.active &&
                        outFinished)
                    {
                        _panel.SetActive(false);
                        setState(State.PANEL_END);
                        // Clearing the flag also stops the selection request, animation and
                        // skin-ship handling that follow the switch.
                        _panelRun = false;
                    }
                    break;
            }

            // Handled after the switch so a press in SELECT switches the character on the same
            // frame and selectBoy ends in MENU.
            if (_boySelReq)
            {
                _boySelReq = false;
                selectBoy(_selectCharaId, false);
            }

            // キャラアニメーション管理
            charaAnimState();


            // Skin-ship is enabled once, when the timer crosses zero, and never during the nursing
            // tutorial. Example: MENU entered with 1.0, sixty frames of about 0.0167 s reach 0 and
            // enable it.
            if ((_panel.activeSelf) && (FavoriteCharacter.Instance.IsShowCharacter())) {
                if( 0.0f < _enableSkinShipWait ) {
                    _enableSkinShipWait -= Time.deltaTime;
                    if( 0.0f >= _enableSkinShipWait ) {
                        _enableSkinShipWait = 0.0f;
                        if (!TutorialManager.IsTutorial(TutorialManager.Flow.Nursing)) {
                            FavoriteCharacter.Instance.enableSkinShip = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every state change goes through here. Entering MENU starts the one-second skin-ship
        /// delay; any other state turns skin-ship off and hides the balloon unless skinShipOff is
        /// false.
        /// </summary>
        public void setState(State state, bool skinShipOff = true )
		{
            _state = state;
            if (_state == State.MENU)
            {
                _enableSkinShipWait = 1.0f;
            }
            else
            {
                if( skinShipOff ) {
                    FavoriteCharacter.Instance.enableSkinShip = false;
                    ShowBallon( false );
                }
            }
		}

		
		/// <summary>
		/// Releases what Create built, in order: purification, the selection grid (which also
		/// resets the scroll view and plays the half-black out animation), the balloon and the
		/// callback list, then the base panel.
		/// </summary>
		public override void Destroy()
		{
            if (_nursingPurification != null)
            {
                _nursingPurification.Destroy();
                _nursingPurification = null;
            }

            delSelectBoyIcon();

            if (null != _ballonPanel)
            {
                Object.Destroy(_ballonPanel);
                _ballonPanel = null;
            }

            if (_callBackList != null)
            {
                for (int index = 0; index < _callBackList.Count; index++)
                {
                    _callBackList[index] = null;
                }
                _callBackList = null;
            }

            base.Destroy();
		}

        //--------------------------------------------------------------
        // private
		//--------------------------------------------------------------
        private void UpdateStates()
        {
            // Runs only from the MENU case, and only while the panel is active and a character is
            // shown.
            if ((_panel.activeSelf) && (FavoriteCharacter.Instance.IsShowCharacter()))
            {
                // Events are not read while a balloon tween is running, so the message is not
                // replaced halfway through an open or close.
                if (!IsBallonAnimation())
                {
                    ushort msg = 0;
                    // EventSkinShip returns true when there is a result. A zero message id closes
                    // the balloon; any other id sets the label text and opens it.
                    if (FavoriteCharacter.Instance.EventSkinShip(out msg))
                    {
                        if (msg == 0)
                        {
                            ShowBallon(false);
                        }
                        else
                        {
                            // 吹出し オープン
                            _labelMessage.text = MessageManager.blackCode + MessageManager.Instance.GetMessage(msg);
                            ShowBallon(true);
                        }
                    }
                }
            }
        }

        // キャラアニメーション
        private void setCharaAnim(CharaAnimState sta)
        {
            // Only records the request; charaAnimState applies it on a later Update.
            _charaAnimStateReq = sta;
        }
        /// <summary>
        /// Applies a changed request once per change, and only while the panel is active and the
        /// character shown; a request made while the character is hidden waits until it appears.
        /// </summary>
        private void charaAnimState()
        {
            if (!_panelRun)
            {
                return;
            }
            if ((_panel.activeSelf) && (FavoriteCharacter.Instance.IsShowCharacter()))
            {
                if (_charaAnimState != _charaAnimStateReq)
                {
                    _charaAnimState = _charaAnimStateReq;
                    switch (_charaAnimState)
                    {
                        case CharaAnimState.In:
                            // The hiragana and character versions use separate tween lists, so the
                            // right one is picked for the current form.
                            if( !FavoriteCharacter.Instance.IsHiragana () ) {
                                PlayAnimation(3, _twCharaIn);
                            }
                            else {
                                PlayAnimation(3, _twHiraganaIn);
                            }
                            // Touch input is accepted only while the character is in; the Out
                            // branch removes the callback.
                            FavoriteCharacter.Instance.SetCharTouchCallback(charaTouchCallback);
                            break;

                        case CharaAnimState.Out:
                            FavoriteCharacter.Instance.SetCharTouchCallback( null );
                            // Cleared before the out tweens play, so FADE waits until
                            // OnOutFinished sets it again.
                            _outFinished = false;
                            if( !FavoriteCharacter.Instance.IsHiragana () ) {
                                PlayAnimation(4, _twCharaOut);
                            }
                            else {
                                PlayAnimation(4, _twHiraganaOut);
                            }
                            ShowBallon(false);
                            _charaAnimStart   = false;
                            break;

                        case CharaAnimState.Touch:
                            // Touch plays only after the in tween has finished. Resetting the
                            // request to None makes the next frame apply None, so a later Touch
                            // request differs again and replays.
                            if (_charaAnimStart)
                            {
                                _charaAnimStateReq = CharaAnimState.None;
                                PlayAnimation(11, _twChara);
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Shared by every group-3 tweener on both the character and hiragana objects, so the first
        /// one to finish enables touches.
        /// </summary>
        private void inTweenrCallBack()
        {
            _charaAnimStart = true;
        }

        /// <summary>
        /// Opening always restarts the in tween and its counter. Closing plays the out tween only
        /// if the balloon is visible; otherwise it just marks closing as finished so
        /// IsBallonAnimation does not stay true.
        /// </summary>
        private void ShowBallon(bool show)
        {
            if (show)
            {
                _ballonPanel.SetActive(true);
                _inBallonFinished = false;
                _countInBallon = 0;
                PlayAnimation(3, _twBallonIn);
            }
            else if (_ballonPanel.activeSelf)
            {
                _outBallonFinished = false;
                _countOutBallon = 0;
                PlayAnimation(4, _twBallonOut);
            }
            else
            {
                _outBallonFinished = true;
            }
        }
        /// <summary>
        /// True while either the open or the close tween is still running; UpdateStates uses it to
        /// hold back new skin-ship events.
        /// </summary>
        private bool IsBallonAnimation()
        {
            return (!_inBallonFinished) || (!_outBallonFinished);
        }
        private bool _inBallonFinished;
        private int _countInBallon;
        /// <summary>
        /// Counts finished in tweeners and reports done once all have reported; with three tweeners
        /// it becomes true on the third call.
        /// </summary>
        private void OnInBallonFinished()
        {
            _countInBallon++;
            if (_countInBallon >= _twBallonIn.Count)
            {
                _inBallonFinished = true;
            }
        }
        
        private bool _outBallonFinished;
        private int _countOutBallon;
        /// <summary>
        /// Like the in counter, but after the last out tweener it also deactivates the balloon.
        /// </summary>
        private void OnOutBallonFinished()
        {
            _countOutBallon++;
            if (_countOutBallon >= _twBallonOut.Count)
            {
                _outBallonFinished = true;
                _ballonPanel.SetActive(false);
            }
        }
               
        private bool _outFinished;
        /// <summary>
        /// Set by any group-4 tweener on the character or hiragana objects; the Out request clears
        /// it again.
        /// </summary>
        private void OnOutFinished()
        {
            _outFinished = true;
        }

        /// <summary>
        /// FADE needs the character out tween done and the balloon closed before the panel is
        /// turned off.
        /// </summary>
        public bool outFinished
        {
            get
            {
                return _outFinished && _outBallonFinished;
            }
        }

        // キャラクタータッチ
        private void charaTouch()
        {
            // Touches count only while running, after the in tween, in MENU and with skin-ship
            // enabled; the enabled flag is set one second after entering MENU.
            if (_panelRun && _charaAnimStart && (_state == State.MENU) &&
                FavoriteCharacter.Instance.enableSkinShip)
            {
                // The touch action runs only when no balloon is showing; the touch animation runs
                // only for the non-hiragana form.
                if (!_ballonPanel.activeSelf)
                {
                    FavoriteCharacter.Instance.TouchAction();
                }
                if (!FavoriteCharacter.Instance.IsHiragana ())
                {
                    setCharaAnim(CharaAnimState.Touch);
                }
            }
        }

        // ボーイセレクトボタン
        public void danshiCloseButtonCallback()
        {
            // In any state other than SELECT the close button does nothing.
            if( _state == State.SELECT )
            {
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SoundManager.SEEnum.CANCEL );
                cancelSelectBoy();
            }
        }

        // ボーイセレクトボタン
        private void mSelectBoyButtonCallback()
        {
            // Selection opens only from MENU, so a press during purification or a change sequence
            // is ignored.
            if (_state == State.MENU)
            {
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SoundManager.SEEnum.DECIDE );
                initSelectBoy();
            }
        }

        /// <summary>
        /// Chooses which sub-panel button SetCallback wires.
        /// </summary>
        public enum Buttion
        {
            HOME,
            PURIF,
            PURIF_CANCEL,
            UTSUSIFUDE,
            TREE,
        }
        /// <summary>
        /// Hooks callback.Excute onto the chosen sub-panel's button by looking the panel up in
        /// OutGameManager; any other value does nothing.
        /// </summary>
        public void SetCallback(ISimpleCallback callback, Buttion state)
        {
            switch (state)
            {
                case Buttion.HOME:
                    ogComBtn ogcombtn = OutGameManager.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
                    ogcombtn.SetButtonHome(callback.Excute);
                    break;

                case Buttion.PURIF:
                      NursingSumiPanel nursingSumiPanel = OutGameManager.Instance.GetPanelInstance<NursingSumiPanel>(OutGameManager.PanelID.NursingSumi);
                      nursingSumiPanel.SetButton(callback.Excute );
                    break;

                case Buttion.PURIF_CANCEL:
                    NursingStopPanel nursingStopPanel = OutGameManager.Instance.GetPanelInstance<NursingStopPanel>(OutGameManager.PanelID.NursingStop);
                    nursingStopPanel.SetButton( callback.Excute );
                    break;

                case Buttion.UTSUSIFUDE:
                    NursingUtsushiPanel nursingUtsushiPanel = OutGameManager.Instance.GetPanelInstance<NursingUtsushiPanel>(OutGameManager.PanelID.NursingUtsushi);
                    nursingUtsushiPanel.SetButton( callback.Excute );
                    break;
                
                case Buttion.TREE:
                    NursingTreePanel NursingTreePanel = OutGameManager.Instance.GetPanelInstance<NursingTreePanel>(OutGameManager.PanelID.NursingTree);
                    NursingTreePanel.SetButton( callback.Excute );
                    break;

                default:
                    break;
            }
        }

        // ボーイセレクト準備
        private void initSelectBoy()
        {
            // Each sub-panel gets Show(true, 0) before the selection panel is activated.
            _ogComChrInfo.Show( true, 0 );
            _nursingDanshiPanel.Show( true, 0 );
            _nursingUtsushiPanel.Show( true, 0 );
            _nursingSumiPanel.Show( true, 0 );
            _nursingInfoPanel.Show( true, 0 );
            _nursingTreePanel.Show( true, 0 );

            _boySelPanel.SetActive( true );

            // Character out is requested before the grid is built; it plays on a later Update
            // while the character is still shown.
            setCharaAnim( CharaAnimState.Out );

            // グリッド
            setSelectBoyIcon();

            // setState(SELECT) turns skin-ship off and hides the balloon.
            setState( State.SELECT );

            _nursingPurification.resetDirtPanel();

            UIPanel uiPanel = _boySelPanel.GetComponent<UIPanel>();
            // The half-black layer is placed one depth below the selection panel so it sits behind
            // it; delSelectBoyIcon plays the matching out animation.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(uiPanel.depth - 1);
            
            _nursingFlow.startBoySelect();
        }
        
        /// <summary>
        /// Builds one grid per page of up to BOY_CHARA_NUM icons, then one page marker per grid.
        /// The order follows the database index, and the database index is used as the character
        /// id.
        /// </summary>
        private void setSelectBoyIcon()
        {
            List<int> charaIDList = new List<int>();
            List<int> charaIds = UserInfoManger.Instance.GetCharIdList();
            DBaccessor.CharacterParam_accessor accessor = TBDBManager.Instance._characterParamAccessor;
            uint dbCharaMax = accessor.GetSize();
            // An index is listed only if the database marks it as GET and the user owns that id.
            // Each owned id is matched at most once thanks to the break.
            for (int index = 0; index < dbCharaMax; index++)
            {
                if (accessor.get_release(index) == (int)OutGame.DB_CHARACTER_RELEASE.GET)
                {
                    for (int selectIndex = 0; selectIndex < charaIds.Count; selectIndex++)
                    {
                        if (index == charaIds[selectIndex])
                        {
                            charaIDList.Add( index ); 
                            break;
                        }
                    }
                }
            }

            _gridList = new List<UIGrid>();
            _gridObjList = new List<GameObject>();
            // Ceiling division. Example: 19 characters give (19 + 7) / 8 = 3 pages, and 16 give
            // exactly 2.
            int pageNum = (charaIDList.Count + BOY_CHARA_NUM - 1) / BOY_CHARA_NUM;
            for (int index = 0; index < pageNum; index++)
            {
                GameObject listData = Object.Instantiate<GameObject>(_grid);
                listData.transform.SetParent(_scrollView.transform, false);
                // Page index 2 lands at x = 1260, the same spacing setPageIcon divides by.
                listData.transform.localPosition = new Vector3(index * NEXT_GRID_POSITION_X, 0.0f, 0.0f);
                listData.SetActive(true);
                UIGrid listUiGrid = listData.GetComponent<UIGrid>();
                int createNum = BOY_CHARA_NUM;

                // Only a partial last page is shortened. Example: 19 characters leave 19 % 8 = 3
                // icons on page 3; with 16 the remainder is 0 and every page holds 8.
                if ((index == pageNum - 1) && (charaIDList.Count % BOY_CHARA_NUM != 0))
                {
                    createNum = charaIDList.Count % BOY_CHARA_NUM;
                }
                for (int createIndex = BOY_CHARA_NUM * index; createIndex < BOY_CHARA_NUM * index + createNum; createIndex++)
                {
                    UserInfoManger.CHAR_DATA charData = UserInfoManger.Instance.GetCharData(charaIDList[createIndex]);
                    // Ids without CHAR_DATA are skipped, so a page can hold fewer icons than
                    // planned.
                    if (charData != null)
                    {
                        GameObject gridData = Object.Instantiate<GameObject>(_boxIcon);
                        gridData.transform.SetParent(listData.transform, false);
                        gridData.SetActive(true);
                        bool select = false;
                        // The current character is drawn as selected only when more than one
                        // character is listed; a lone character gets the normal icon with a press
                        // callback.
                        if ((_currentCharData.charaId == charData.charaId) && (1 < charaIDList.Count) )
                        {
                            select = true;
                        }

                        int dirtLevel = NursingData.getDirtLevel(charData.dirtValue);
                        setCharIcon( gridData, charData.charaId, select, dirtLevel );

                        _gridObjList.Add(gridData);
                    }
                }

                listUiGrid.Reposition();
                _gridList.Add(listUiGrid);
            }

            // With one page (or none) scrolling is turned off.
            if (2 > pageNum)
            {
                _scrollView.enabled = false;
            }
            else
            {
                _scrollView.enabled = true;
            }

            // Cleared so setPageIcon fetches the SpringPanel again, because the scroll view may
            // have gained or lost that component.
            _springPnl = null;

            _pageList = new List<GameObject>();
            for (int index = 0; index < pageNum; index++)
            {
                GameObject pageData = Object.Instantiate<GameObject>(_pageBase);
                pageData.transform.SetParent(_pageGrid.transform, false);
                GameObject onObj = TBmonoBehaviour.SearchAssignPass(pageData.transform, "page_on_01");
                onObj.SetActive(false);
                // Only the first marker starts lit; setPageIcon takes over after the -1 reset
                // below.
                if (0 == index)
                {
                    onObj.SetActive(true);
                }

                _pageList.Add(onObj);
            }
            _nowPage = -1;
            _pageGrid.Reposition();
        }

        /// <summary>
        /// Hides the dirt, sin and lock badges, then sets the icon sprite. Only unselected,
        /// non-zero ids get a dirt badge and a press callback; all four button sprite states get
        /// the same name.
        /// </summary>
        private void setCharIcon(GameObject target, int charaId, bool select, int dirtLevel)
        {
            GameObject dirtObj = TBmonoBehaviour.SearchAssignPass(target.transform, "icon_yogore_01");
            GameObject sinObj  = TBmonoBehaviour.SearchAssignPass(target.transform, "icon_sin_01");
            GameObject lockObj = TBmonoBehaviour.SearchAssignPass(target.transform, "icon_lock_01");
            UISprite uiSprite = target.GetComponent<UISprite>();
            UIButton uiBtn    = target.GetComponent<UIButton>();
            dirtObj.SetActive(false);
            sinObj.SetActive(false);
            lockObj.SetActive(false);
            uiBtn.enabled = false;

            string spriteName = SpriteNameUtility.GetMiniCharaBtnSpName(charaId);
            // charaId 0 keeps the base sprite and gets neither a badge nor a callback.
            if (0 != charaId)
            {
                if (select)
                {
                    spriteName = SpriteNameUtility.GetMiniCharaBtnSelectSpName(charaId);                    
                }
                else
                {
                    dirtObj.SetActive(true);
                    UISprite dirtUiSprite = dirtObj.GetComponent<UISprite>();
                    int tweenGroup = 0;
                    // Level 0 or below and levels 1 to 3 use tween group 0; level 4 uses group 6
                    // and level 5 or above group 5. Example: level 2 shows ui_yogore_level_003
                    // with group 0.
                    if (0 >= dirtLevel)
                    {
                        dirtUiSprite.spriteName = "ui_yogore_level_001";
                    }
                    else if (4 > dirtLevel)
                    {
                        dirtUiSprite.spriteName = "ui_yogore_level_003";
                    }
                    else if (4 == dirtLevel)
                    {
                        dirtUiSprite.spriteName = "ui_yogore_level_002";
                        tweenGroup = 6;
                    }
                    else
                    {
                        dirtUiSprite.spriteName = "ui_yogore_level_004";
                        tweenGroup = 5;
                    }
                    UITweener[] dirtUiTweener = dirtObj.GetComponents<UITweener>();
                    // Only tweeners in the chosen group are played and enabled; all the others on
                    // the badge are disabled.
                    for( int index = 0; index < dirtUiTweener.Length; index++ ) {
                        if( tweenGroup == dirtUiTweener[index].tweenGroup ) {
                            dirtUiTweener[index].Play(true);
                            dirtUiTweener[index].enabled = true;
                        }
                        else {
                            dirtUiTweener[index].enabled = false;
                        }
                    }

                    uiBtn.enabled = true;
                    // Each icon gets its own callback object holding its id; the list keeps a
                    // reference to it.
                    ISimpleCallback callback = new SelectBoyButtonCallback(this, charaId);
                    _callBackList.Add(callback);
                    EventDelegate.Set(uiBtn.onClick, callback.Excute);
                }
            }

            uiSprite.spriteName = spriteName;
            uiBtn.normalSprite = spriteName;
            uiBtn.hoverSprite = spriteName;
            uiBtn.pressedSprite = spriteName;
            uiBtn.disabledSprite = spriteName;
            // Re-enabled for every icon, including selected and id-0 icons, after being disabled
            // above.
            uiBtn.enabled = true;
        }
        
        /// <summary>
        /// Destroys icons, page grids and page markers. Each list is null-checked so repeated calls
        /// skip destruction, but the scroll reset and half-black out animation run on every call.
        /// </summary>
        private void delSelectBoyIcon()
        {
            if (_gridObjList != null)
            {
                for (int index = 0; index < _gridObjList.Count; index++)
                {
                    Object.Destroy(_gridObjList[index]);
                }
            }
            _gridObjList = null;
            if (_gridList != null)
            {
                for (int index = 0; index < _gridList.Count; index++)
                {
                    // A page grid's children are detached and destroyed before the grid itself.
                    destroyGridChild(_gridList[index]);
                    Object.Destroy(_gridList[index].gameObject);
                    _gridList[index] = null;
                }
                _gridList.Clear();
            }
            _gridList = null;

            if (_pageList != null)
            {
                for (int index = 0; index < _pageList.Count; index++)
                {
                    Object.Destroy(_pageList[index]);
                }
                _pageList = null;
            }

            // Also clears any marker clones still parented to the page grid.
            destroyGridChild(_pageGrid);

            _scrollView.ResetPosition();
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
        }

        /// <summary>
        /// Works out the centred page from the SpringPanel target. When it changes, only that
        /// page's marker and icon colliders are turned on and the arrows are updated.
        /// </summary>
        private void setPageIcon()
        {
            if (_pageList != null)
            {
                if (null == _springPnl)
                {
                    // Fetched lazily because the SpringPanel exists only after the scroll view has
                    // been dragged or centred; until then nothing here changes.
                    _springPnl = _scrollView.GetComponent<SpringPanel>();
                }
                if (null != _springPnl)
                {
                    // Adding 315, half the page width, rounds to the nearest page. Example:
                    // target.x = -400 gives (400 + 315) / 630 = 1.13, so page 1; -300 gives 0.98,
                    // so page 0.
                    int newPage = (int)((-_springPnl.target.x + 315.0f) / NEXT_GRID_POSITION_X);
                    if (_nowPage != newPage)
                    {
                        _nowPage = newPage;
                        for (int index = 0; index < _pageList.Count; index++)
                        {
                            // Colliders on the other pages are disabled so hidden icons cannot be
                            // tapped.
                            BoxCollider[] colliders = _gridList[index].GetComponentsInChildren<BoxCollider>();
                            if (index == newPage)
                            {
                                _pageList[index].SetActive(true);
                                for (int chaIndex = 0; chaIndex < colliders.Length; chaIndex++)
                                {
                                    colliders[chaIndex].enabled = true;
                                }
                                
                            }
                            else
                            {
                                _pageList[index].SetActive(false);
                                for (int chaIndex = 0; chaIndex < colliders.Length; chaIndex++)
                                {
                                    colliders[chaIndex].enabled = false;
                                }
                            }
                        }

                        // 左右矢印の表示、非表示設定
                        bool isLeftenabled = false;
                        bool isRightenabled = false;

                        // Left shows after the first page and right before the last; a single page
                        // shows neither.
                        if (0 < _nowPage)
                        {
                            isLeftenabled = true;
                        }
                        if ((_pageList.Count - 1) > _nowPage)
                        {
                            isRightenabled = true;
                        }
                        _right.gameObject.SetActive(isRightenabled);
                        _left.gameObject.SetActive(isLeftenabled);
                    }
                }
            }
        }

        // 左矢印が押された時の処理
        private void LeftButtonCallback()
        {
            // Centres the previous grid. setPageIcon then notices the new SpringPanel target and
            // updates _nowPage.
            if (0 < _nowPage)
            {
                UIPanel uiPanel = _scrollView.GetComponent<UIPanel>();
                UICenterOnChild centerPanel = _scrollView.GetComponent<UICenterOnChild>();
                centerPanel.CenterOn(_gridList[_nowPage - 1].transform);
            }
        }
        // 右矢印が押された時の処理
        private void RightButtonCallback()
        {
            // Same as the left arrow, centring the next grid when one exists.
            if ((_pageList.Count - 1) > _nowPage)
            {
                UIPanel uiPanel = _scrollView.GetComponent<UIPanel>();
                UICenterOnChild centerPanel = _scrollView.GetComponent<UICenterOnChild>();
                centerPanel.CenterOn(_gridList[_nowPage + 1].transform);
            }
        }

        /// <summary>
        /// Children are detached and removed from the grid before Destroy, because Unity destroys
        /// objects only at the end of the frame and the grid would otherwise still list them.
        /// </summary>
        private void destroyGridChild(UIGrid grid)
        {
            List<Transform> childList = grid.GetChildList();
            for (int index = 0; index < childList.Count; index++)
            {
                childList[index].parent = null;
                grid.RemoveChild(childList[index]);
                Object.Destroy(childList[index].gameObject);
            }
            // Only the local copy returned by GetChildList is cleared.
            childList.Clear();
        }

        // ボーイセレクト 解除
        private void cancelSelectBoy()
        {
            // Closing selection without a choice reselects the current character, which restores
            // the panels, returns to MENU and calls endBoySelect on the flow.
            _boySelPanel.SetActive(false);
            _ogComChrInfo.Show( false, 0 );
            _nursingDanshiPanel.Show( false, 0 );
            _nursingTreePanel.Show( false, 0 );
            selectBoy( _selectCharaId, false );
            setUtsushiText();
            delSelectBoyIcon();
        }

        // ボーイ変更
        private void selectBoy(int selectCharaId, bool init = false)
        {
            // Switches everything to the given character: manager state, displayed model, dirt
            // data, info panel and purify button. It then closes selection and ends in MENU.
            _selectCharaId = selectCharaId;
            _currentCharData = UserInfoManger.Instance.GetCharData(_selectCharaId);
            OutGameManager.Instance.setCurrentChara(selectCharaId);

            // The position is restored before ShowCharacter because the last out tween may have
            // moved it.
            _CharaPos.transform.localPosition = _CharaTopPos;
            FavoriteCharacter.Instance.ShowCharacter(FavoriteCharacter.ShowScene.Nursing, selectCharaId, _charaPanel.transform, _CharaPos.transform, _HiraganaPos.transform);
            setCharaAnim( CharaAnimState.In );
            // Set after the request so In is always treated as a change and plays, even when In
            // was the last state applied.
            _charaAnimState = CharaAnimState.None;
            // NursingPurification must get the new character's dirt data before setHPAnim reads
            // its dirt levels.
            _nursingPurification.setDirtData( _currentCharData );

            OutGameManager.Instance.Show(OutGameManager.PanelID.CommonCharInfo, false, 0);
            _startDirtValue = _currentCharData.dirtValue;
            _nursingDanshiPanel.Show(false, 0);
            _nursingTreePanel.Show( false, 0 );
            setHPAnim();
            setUtsushiText();
            _ogComChrInfo.SetCharName(_currentCharData.charaId);
            _ogComChrInfo.SetCharNickName(_currentCharData.nickName);
            delSelectBoyIcon();

            _boySelPanel.SetActive(false);
    
            // Only a selection opened by initSelectBoy is reported as ended; setFlowInstance
            // passes init = true.
            if (!init)
            {
                _nursingFlow.endBoySelect();
            }
            setState( State.MENU );
        }

        private void setUtsushiText()
        {
            // Below dirt level 5 the utsushi panel gets Show(true, 0) and the sumi panel
            // Show(false, 0); at level 5 or more the arguments are swapped.
            int currentLevel = NursingData.getDirtLevel( _currentCharData.dirtValue );
            if (5 > currentLevel)
            {
                // 写し筆
                _nursingUtsushiPanel.Show( true, 0 );
                _nursingSumiPanel.Show( false, 0 );
            }
            else
            {
                _nursingUtsushiPanel.Show( false, 0 );
                _nursingSumiPanel.Show( true, 0 );
            }
            _nursingInfoPanel.setText( OutGameMessage.getMsgData( 654 ) );
        }

        /// <summary>
        /// HP highlighting needs some dirt (dirtLevel100 above 0), dirtLevel5 below 5 and at least
        /// the AP amount from table key 2. The purify button is disabled only when dirtLevel5
        /// equals 5.
        /// </summary>
        private void setHPAnim()
        {
            // HPの数字が光る条件、ボーイが表示されていて清めるが使える状態
            bool hpAnim = false;
            if ((0 < _nursingPurification.dirtLevel100) &&
                (5 > _nursingPurification.dirtLevel5))
            {
                int ap = TBDBManager.Instance._commonKeyValueTableAccessor.get_value(2);
                if (ap <= UserInfoManger.Instance.GetAp())
                {
                    hpAnim = true;
                }
            }
            _nursingSumiPanel.setHPAnim(hpAnim);

            bool purifButton = true;
            if (5 == _nursingPurification.dirtLevel5)
            {
                purifButton = false;
            }
            _nursingSumiPanel.setEnabled( purifButton );
        }

        /// <summary>
        /// Accepted only in MENU: it requests the out animation, gives every sub-panel Show(true,
        /// 0) and moves to PANEL_END, returning true; otherwise it returns false.
        /// </summary>
        public bool homeButton()
        {
			if (_state == State.MENU) 
			{
                setCharaAnim(CharaAnimState.Out);
                outButtorn();
				setState(State.PANEL_END );
				return true;
			}
			return false;
        }
        /// <summary>
        /// Passes true to all seven sub-panels. FADE later waits for every one of them to report
        /// inactive.
        /// </summary>
        private void outButtorn()
        {
            _ogComChrInfo.Show(true, 0);
            _nursingSumiPanel.Show(true, 0);
            _nursingDanshiPanel.Show(true, 0);
            _nursingInfoPanel.Show(true, 0);
            _nursingStopPanel.Show(true, 0);
            _nursingTreePanel.Show( true, 0 );
            _nursingUtsushiPanel.Show( true, 0 );
        }
        /// <summary>
        /// Stops at once without a fade; _panelRun is cleared, so Update and the animation handling
        /// stop here.
        /// </summary>
        public void panelOff()
        {
            _nursingPurification.resetDirtPanel();
            _nursingPurification.dirtPanelOff();
            outButtorn();
            _panelRun = false;
        }
        /// <summary>
        /// Unlike panelOff, it keeps Update running in FADE until the out tweens finish and the
        /// sub-panels close.
        /// </summary>
        public void CharPanelOff()
        {
            setCharaAnim(CharaAnimState.Out);
            _nursingPurification.resetDirtPanel();
            outButtorn();
            setState(State.FADE);
        }


		// みがくボタン前処理
		public NursingFlow.StateUpdate.IState purificationButton()
		{
			// Returns None unless the state and dirt data call for a dialog.
			NursingFlow.StateUpdate.IState state = NursingFlow.StateUpdate.IState.None;
			if (_state == State.MENU) 
			{
				// Counts non-zero dirt entries. Zero entries (an empty list included) give
				// NoDirtDialog.
				List<byte> dirt = _currentCharData.dirtData;
				int dirtNum = 0;
				for( int cnt = 0; cnt < dirt.Count; cnt ++ ) {
					if( 0 < dirt[cnt] ) {
						dirtNum ++;
					}
				}
				if( 0 == dirtNum ) {
                    state = NursingFlow.StateUpdate.IState.NoDirtDialog;
				}
				else if( 5 > _nursingPurification.dirtLevel5 )
				{
					// APが足りているかチェック
					int ap = TBDBManager.Instance._commonKeyValueTableAccessor.get_value(2);
					// Example: if table key 2 holds 10, then 10 AP or more gives CareDialog and 9
					// gives CareNGDialog.
					if (ap <= UserInfoManger.Instance.GetAp())
					{
                        state = NursingFlow.StateUpdate.IState.CareDialog;
					}
					else
					{
                        state = NursingFlow.StateUpdate.IState.CareNGDialog;
					}
				}
			}
            else if (_state == State.DIRT)
            {
                // While purifying, any remaining dirt asks for confirmation before cancelling;
                // with none left it exits directly.
                if (0 < _nursingPurification.dirtLevel100)
                {
                    state = NursingFlow.StateUpdate.IState.CareCancelDialog;
                }
                else
                {
                    state = NursingFlow.StateUpdate.IState.CareExit;
                }
            }
			return state;
		}
		// 止めるボタン前処理
		public NursingFlow.StateUpdate.IState purificationCancelButton()
		{
			// Only DIRT returns a dialog; the same dirtLevel100 test as purificationButton decides
			// between cancel and exit.
			NursingFlow.StateUpdate.IState state = NursingFlow.StateUpdate.IState.None;
            if (_state == State.DIRT)
            {
                if (0 < _nursingPurification.dirtLevel100)
                {
                    state = NursingFlow.StateUpdate.IState.CareCancelDialog;
                }
                else
                {
                    state = NursingFlow.StateUpdate.IState.CareExit;
                }
            }
			return state;
		}
		// 写し筆ボタン前処理
		public NursingFlow.StateUpdate.IState utsusifudeButton()
		{
			// The item count is checked on every press. Without the item the result is
			// ReturnBoyNGDialog; with it, the result is ReturnBoyDialog only when dirtLevel5 is 5,
			// and None otherwise.
			NursingFlow.StateUpdate.IState state = NursingFlow.StateUpdate.IState.None;
			_utsushiFudeStatus = getUtsushiFude();
			if (_utsushiFudeStatus)
			{
				// 写し筆持ってる
				if (null != _currentCharData)
				{
					if (5 == _nursingPurification.dirtLevel5)
					{
						// キレイになったので以降できない
                        state = NursingFlow.StateUpdate.IState.ReturnBoyDialog;
					}
				}
			}
			else
			{
				// 持ってないダイアログ表示
                state = NursingFlow.StateUpdate.IState.ReturnBoyNGDialog;
			}
			return state;
		}
        // 終了ボタン
        public void purificationEnd()
        {
            // Gives the stop panel Show(true, 0) and changes nothing else.
            _nursingStopPanel.Show( true, 0 );
        }
        // 清め開始後の処理
        public void purificationStart()
        {
            // 状態を清め中にする
            setState(State.DIRT);
            // Entering DIRT turns skin-ship off and hides the balloon; the sub-panel Show calls
            // that follow switch the visible buttons for purifying.
            _nursingDanshiPanel.Show(true, 0);
            _nursingSumiPanel.Show(true, 0);
            _nursingTreePanel.Show( true, 0 );
            _nursingInfoPanel.Show( false, 0 );
            _nursingStopPanel.Show( false, 0 );

            // 中止ボタンのボタン制御
            if (TutorialManager.IsTutorial(TutorialManager.Flow.Nursing))
            {
                // During the nursing tutorial the stop button is disabled.
                _nursingStopPanel.setBtnEnabled( false );
            }
            else
            {
                _nursingStopPanel.setBtnEnabled( true );
            }

            // 鍋演出スタート
            _nursingPurification.purificationStart();
            // The pot effect starts before the status display is disabled.
            _ogComChrInfo.setStatusDisable( true );

            // Cleared so purificationExit reacts only to thank-time data received during this run.
            _thank_time = null;

            Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.UnitNursing);
        }

        // 清め終了
        public void purificationExit()
        {
            // The thanks path needs a positive reward id and a non-empty item list; otherwise the
            // normal exit restores the menu.
            if (_thank_time != null && 
                0 < _thank_time.reward_id &&
                _thank_time.reward_item_list != null &&
                0 < _thank_time.reward_item_list.Count)
            {
                // On the thanks path the flow receives the data and character id, and the panel
                // waits in THANKS instead of returning to MENU.
                _nursingPurification.purificationExit(true);
                _nursingFlow.kanshaStart(_thank_time,_selectCharaId);
                _ogComChrInfo.setStatusDisable( false );
                setState(State.THANKS);
            }
            else
            {
                _nursingDanshiPanel.Show(false, 0);
                _nursingSumiPanel.Show(false, 0);
                _nursingTreePanel.Show( false, 0 );
                _nursingStopPanel.Show(true, 0);
                _nursingInfoPanel.Show(true, 0);
                _nursingPurification.purificationExit(false);
                _nursingFlow.purificationExit();
                // setHPAnim runs after the purification exit so it reads the updated dirt levels.
                setHPAnim();
                _ogComChrInfo.setStatusDisable( false );

                setState(State.MENU);
            }
        }
        // 清め　鍋中断
        public void purificationPause()
        {
            // Only forwarded to NursingPurification; _state does not change.
            _nursingPurification.purificationPause();
        }

        // 清め　鍋再開
        public void purificationContinue()
        {
            _nursingPurification.purificationContinue();
        }
        // 清め　鍋中止
        public void purificationCancel()
        {
            // Cancels in NursingPurification and gives the stop and info panels Show(true, 0);
            // _state does not change here.
            _nursingPurification.purificationCancel();
            _nursingStopPanel.Show(true, 0 );
            _nursingInfoPanel.Show(true, 0 );
        }

		// 帰す開始
        public void returnBoyStart()
        {
            // Update starts the change sequence on the next frame.
            setState(State.BOYSTART);
        }

		// 帰す終了
        public void returnBoyEnd()
        {
            // Starts the timed change: BOYCHANGE, BOYCHANGE1 (2.66 s), BOYCHANGE2 (2 s), BOYEND
            // (at least 3 s), BOYENDVOICEWAIT.
            setState(State.BOYCHANGE);
        }

        // 帰すボーイで失敗
        public void returnBoyError()
        {
            // Update restores the menu on the next frame and reports failure to the flow.
            setState(State.BOYERROR);
        }

        // 回復
        public void apRecovery()
        {   
            // Shows the recovery panel; APRECOVERY then returns to MENU once it closes.
            RecoveryApPanel recoveryApPanel = OutGameManager.Instance.GetPanelInstance<RecoveryApPanel>(OutGameManager.PanelID.RecoveryAp);
            recoveryApPanel.Show(false, 0);
            setState(State.APRECOVERY);
        }
        /// <summary>
        /// Registered with FavoriteCharacter when In is applied and removed when Out is applied.
        /// </summary>
        private void charaTouchCallback()
        {
            charaTouch();
        }

		//--------------------------------------------------------------
		// Server Connect
		//--------------------------------------------------------------
        public void getDirtData(UserInfoManger.CHAR_DATA charData)
        {
            // Missing keys give a dirt value of 0 and an empty dirt list.
            string key = SaveKeyTop + charData.charaId;
            charData.dirtValue = SaveData.GetInt(key + SaveKeyDirtValue, 0);
            charData.dirtData = SaveData.GetList<byte>(key + SaveKeyDirtData, new List<byte>());
        }
        public void saveCharaData(UserInfoManger.CHAR_DATA charData)
        {
            string key = SaveKeyTop + charData.charaId;
            // Writes both keys with the same prefix getDirtData reads, then saves.
            SaveData.SetInt(key + SaveKeyDirtValue, charData.dirtValue);
            SaveData.SetList<byte>(key + SaveKeyDirtData, charData.dirtData);
            SaveData.Save();
        }
		public void sendDirtData(int val, string json, bool cancel)
		{
            // Without a current character nothing is sent and the cancel flag keeps its previous
            // value.
            if (_currentCharData != null)
            {
                _sendDirtCancel = cancel;
                _nursingFlow.sendDirtData(_currentCharData.id, val, json, cancel);
            }
		}
        /// <summary>
        /// Copies each returned unit into the matching CHAR_DATA and records a bond level-up only
        /// for the selected character. It then updates purification, sets the result message and
        /// stores the thank-time data.
        /// </summary>
        public void receiveDirtData(int success, int tie_exp, List<Caltenex.WebNetwork.NwoUnitData> unit_list, Caltenex.WebNetwork.NwoThankTimeData thank_time)
        {
            OutGame.Rankup_kizunaPnl.CharaData bondsLevelUpChara = null;

            for (int unitDataIndex = 0; unitDataIndex < unit_list.Count; unitDataIndex++)
            {
                int setCharaId = unit_list[unitDataIndex].unit_id;
                for (int charIndex = 0; charIndex < _userData.charIdList.Count; charIndex++)
                {
                    // charList is indexed by the ids in charIdList; the match uses the charaId
                    // field filled in Create.
                    UserInfoManger.CHAR_DATA charData = _userData.charList[_userData.charIdList[charIndex]];
                    if (charData != null)
                    {
                        if (setCharaId == charData.charaId)
                        {
                            if (setCharaId == _selectCharaId)
                            {
                                // 絆ランクアップ
                                int newBondsLevel = unit_list[unitDataIndex].tie_level;
                                int oldBondsLevel = charData.bondsLevel;
                                // Only an increase counts; equal or lower levels leave
                                // bondsLevelUpChara null.
                                if (oldBondsLevel < newBondsLevel)
                                {
                                    bondsLevelUpChara = new OutGame.Rankup_kizunaPnl.CharaData();
                                    bondsLevelUpChara.charId   = setCharaId;
                                    bondsLevelUpChara.oldLevel = oldBondsLevel;
                                    bondsLevelUpChara.newLevel = newBondsLevel;
                                }
                            }
                            charData.id = unit_list[unitDataIndex].id;
                            charData.nickName = unit_list[unitDataIndex].nickname;
                            charData.bondsLevel = unit_list[unitDataIndex].tie_level;
                            charData.bondsExp = unit_list[unitDataIndex].tie_exp;
                            charData.useCount = unit_list[unitDataIndex].use_count;
                            charData.dirtValue = unit_list[unitDataIndex].dirt_value;
                            // dirt_data is converted by NursingPurification into a byte list that
                            // replaces the old one.
                            charData.dirtData = _nursingPurification.getJson2DirtData(unit_list[unitDataIndex].dirt_data);
                            break;
                        }
                    }
                }
            }
            // Called after the CHAR_DATA updates, so purification sees the new values.
            _nursingPurification.receiveDirtData( success, tie_exp, bondsLevelUpChara );

            ushort msg = 0;
            // A cancelled send always uses reaction -1 whatever the result; otherwise 0 is a normal
            // success and any other value a great one.
            if( !_sendDirtCancel ) {
                if (0 == success)
                {
                    // normal
                    msg = FavoriteCharacter.Instance.NursingResultAction(0);
                }
                else
                {
                    // great
                    msg = FavoriteCharacter.Instance.NursingResultAction(1);
                }
            }
            else {
                msg = FavoriteCharacter.Instance.NursingResultAction(-1);
            }

            // A zero message id leaves the label text unchanged; this only sets the text and does
            // not open the balloon.
            if( 0 < msg ) {
                _labelMessage.text = MessageManager.blackCode + MessageManager.Instance.GetMessage(msg);
            }

            // Stored last; purificationExit reads it to choose the thanks path.
            _thank_time = thank_time;
        }

        private bool getUtsushiFude()
        {
            // The panel treats the utsushi brush as owned when item id 4 has a positive count.
            int itemId = 4;
            if (0 < UserInfoManger.Instance.GetItemNum(itemId))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Updates matching CHAR_DATA after the utsushi brush is used, playing the sound once for
        /// each unit whose bond exp went up.
        /// </summary>
        public void receiveUtsusifudeData(List<Caltenex.WebNetwork.NwoUnitData> unit_list)
        {
            for (int unitDataIndex = 0; unitDataIndex < unit_list.Count; unitDataIndex++)
            {
                bool bondsFlg = false;
                for (int charIndex = 0; charIndex < _userData.charIdList.Count; charIndex++)
                {
                    int setCharaId = unit_list[unitDataIndex].unit_id;
                    UserInfoManger.CHAR_DATA charData = _userData.charList[_userData.charIdList[charIndex]];
                    if (charData != null)
                    {
                        if (setCharaId == charData.charaId)
                        {
                            if (charData.bondsExp < unit_list[unitDataIndex].tie_exp)
                            {
                                bondsFlg = true;
                            }
                            charData.id = unit_list[unitDataIndex].id;
                            charData.nickName = unit_list[unitDataIndex].nickname;
                            charData.bondsExp = unit_list[unitDataIndex].tie_exp;
                            charData.useCount = unit_list[unitDataIndex].use_count;
                            charData.dirtValue = unit_list[unitDataIndex].dirt_value;
                            // When dirt_data is null or shorter than 10 characters, the existing
                            // list is zeroed in place and keeps its length; otherwise it is
                            // replaced by the parsed list.
                            if ((null == unit_list[unitDataIndex].dirt_data) || (10 > unit_list[unitDataIndex].dirt_data.Length))
                            {
                                for (int index = 0; index < charData.dirtData.Count; index++)
                                {
                                    charData.dirtData[index] = 0;
                                }
                            }
                            else
                            {
                                charData.dirtData = _nursingPurification.getJson2DirtData(unit_list[unitDataIndex].dirt_data);
                            }
                            break;
                        }
                    }
                }
                if (bondsFlg)
                {
                    TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SEEnum.MIYABI);
                }
            }
        }


        //--------------------------------------------------------------
        // IN/OUT公開メソッドを設定
        //--------------------------------------------------------------
        private void AddInOutTweenr(GameObject go, List<UITweener> twIns, List<UITweener> twOuts, List<UITweener> twLoops)
        {
            // Groups 0, 1 and 2 go to the loop, in and out lists; only the out list starts at
            // factor 1.
            AddTweener(go, 0, twLoops, 0.0f);
            AddTweener(go, 1, twIns, 0.0f);
            AddTweener(go, 2, twOuts, 1.0f);
        }
        
        /// <summary>
        /// Every tweener on the object is disabled and set to follow time scale, even those outside
        /// twGroup; only matching ones get the factor and are added. A null or empty component
        /// array is skipped.
        /// </summary>
        private void AddTweener(GameObject go, int twGroup, List<UITweener> uiTws, float twFactor)
        {
            UITweener[] uiTweeners = go.GetComponents<UITweener>();
            if ((null != uiTweeners) && (0 < uiTweeners.Length))
            {
                for (int twIndex = 0; twIndex < uiTweeners.Length; twIndex++)
                {
                    UITweener uiTweener = uiTweeners[twIndex];
                    uiTweener.enabled = false;
                    uiTweener.ignoreTimeScale = false;
                    if (twGroup == uiTweener.tweenGroup)
                    {
                        uiTweener.tweenFactor = twFactor;
                        uiTws.Add(uiTweener);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the CHAR_DATA last set by Create, setFlowInstance or selectBoy.
        /// </summary>
        public UserInfoManger.CHAR_DATA getCurrentCharData()
        {
            return _currentCharData;
        }

        /// <summary>
        /// One instance per selectable icon. It records the chosen id and sets _boySelReq, so the
        /// switch happens inside Update rather than in the click handler.
        /// </summary>
        private class SelectBoyButtonCallback : ISimpleCallback
        {
            public SelectBoyButtonCallback(NursingPanel target, int charaId)
            {
                nursingPanel = target;
                selectCharaId = charaId;
            }
            public void Excute()
            {
                // Presses outside SELECT are ignored, so an icon tapped during the closing tween
                // has no effect.
                if (nursingPanel._state == State.SELECT)
                {
                    TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SoundManager.SEEnum.DECIDE );
                    nursingPanel._selectCharaId = selectCharaId;
                    nursingPanel._boySelReq = true;
                }
            }
            private NursingPanel nursingPanel;
            private int selectCharaId;
        }

        /// <summary>
        /// The body is empty, so calls such as the one in Create have no effect.
        /// </summary>
        private void debLog( string log )
        {
        }
    }
}
