/*
 * Drives the main options panel: Create reads saved settings and sound volumes into sliders and
 * toggle buttons and wires six menu buttons to handlers, while Update pushes slider positions to
 * SoundManager as they change. Push-notification and message-speed toggles only change fields and
 * labels until SetSaveData writes them, with the volumes, to SaveData. The menu handlers forward
 * to the OptionFlow given in PanelOpen, which must be called before any of those buttons is
 * pressed.
 */
using UnityEngine;
using brivovio;

namespace UI
{
    public class Option_mainPnl : PanelBase
    {

        /// <summary>
        /// Both settings are read from SaveData in Create and written back only in SetSaveData.
        /// </summary>
        private bool _pushNotify = false;
        private int _msgSpeed    = 1;

        // slider
        private UISlider[] _sliders        = new UISlider[3];
        /// <summary>
        /// Index 0 is push notification and index 1 message speed; only those two slots are filled.
        /// </summary>
        private UIButton[]     _buttonPushs    = new UIButton[3];
        private UILabel[]      _btnLabelPushs  = new UILabel[3];
        private UIButton[]     _buttonOthers   = new UIButton[7];
        private UILabel[]      _btnLabelOthers = new UILabel[7];
        private GameObject[]   _sliderBtn      = new GameObject[3];
        /// <summary>
        /// Per-slider flag set while a handle is held, so Update can act once on release.
        /// </summary>
        private bool[]         _sliderBtnTouch = new bool[3];

        // callback
        private global::OutGame.OptionFlow _optionFlow = null;

        // item get check
        private bool _isRequestItemList = false;

        // public func
        public override void Create(GameObject go)
        {
            base.Create(go);
            {
                GameObject null_volume = TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_volume");

                GameObject slider_01   = TBmonoBehaviour.SearchAssignPass(null_volume.transform, "slider_01");
                GameObject slider_02   = TBmonoBehaviour.SearchAssignPass(null_volume.transform, "slider_02");
                GameObject slider_03   = TBmonoBehaviour.SearchAssignPass(null_volume.transform, "slider_03");
                
                OutGameMessage.setMsgData(slider_01, "Txt_slider_01",   3 );
                OutGameMessage.setMsgData(slider_02, "Txt_slider_02",   4 );
                OutGameMessage.setMsgData(slider_03, "Txt_slider_03",   5 );

                _sliders[0] = TBmonoBehaviour.SearchAssignPass<UISlider>(slider_01.transform, "slider_base_01");
                // Slider order is fixed: 0 is BGM, 1 is sound effects, 2 is voice, matching Update
                // and SetSaveData.
                _sliders[0].value = SoundManager.Instance.GetBGMVolume();

                _sliders[1] = TBmonoBehaviour.SearchAssignPass<UISlider>(slider_02.transform, "slider_base_02");
                _sliders[1].value = SoundManager.Instance.GetSEVolume();

                _sliders[2] = TBmonoBehaviour.SearchAssignPass<UISlider>(slider_03.transform, "slider_base_03");
                _sliders[2].value = SoundManager.Instance.GetVoiceVolume();

                // Only the SE and voice handles are looked up, because only those sliders apply on
                // release.
                _sliderBtn[1] = TBmonoBehaviour.SearchAssignPass(slider_02.transform, "slider_base_02/slider_handle_02");
                _sliderBtn[2] = TBmonoBehaviour.SearchAssignPass(slider_03.transform, "slider_base_03/slider_handle_03");

                _sliderBtnTouch[1] = false;
                _sliderBtnTouch[2] = false;
            }
            {
                // A missing key defaults to 1, so notifications read as on; any non-zero stored
                // value counts as on.
                int pushNotify = SaveData.GetInt("PushNotify", 1);
                _pushNotify = pushNotify == 0 ? false : true;

                _msgSpeed = SaveData.GetInt("MsgSpeed", 1);

                GameObject null_push = TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_function");
                GameObject stringV = TBmonoBehaviour.SearchAssignPass(null_push.transform, "push");
                OutGameMessage.setMsgData(stringV, "Txt_function_01", 6 );
                stringV = TBmonoBehaviour.SearchAssignPass(stringV.transform, "com_fn_btn_01");
                _buttonPushs[0] = stringV.GetComponent<UIButton>();
                EventDelegate.Set(_buttonPushs[0].onClick, PushNotify);
                _btnLabelPushs[0] = TBmonoBehaviour.SearchAssignPass<UILabel>(stringV.transform, "Txt_fn_btn_01");
                _btnLabelPushs[0].text = PushNotifyMsg();
                {
                    stringV = TBmonoBehaviour.SearchAssignPass(null_push.transform, "message");
                    OutGameMessage.setMsgData(stringV, "Txt_function_02", 7 );
                    stringV = TBmonoBehaviour.SearchAssignPass(stringV.transform, "com_fn_btn_02");
                    _buttonPushs[1] = stringV.GetComponent<UIButton>();
                    EventDelegate.Set(_buttonPushs[1].onClick, MsgSpeed);
                    _btnLabelPushs[1] = TBmonoBehaviour.SearchAssignPass<UILabel>(stringV.transform, "Txt_fn_btn_02");
                    _btnLabelPushs[1].text = MsgSpeedMsg();
                }
            }

            // other
            {
                GameObject null_other = TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_other");

                // Buttons are found by number: ii=0 looks for "com_btn_001" and
                // "Txt_other_btn_001", up to ii=5 with "006".
                for( int ii = 0; ii < 6; ++ii )
                {
                    GameObject stringV  = TBmonoBehaviour.SearchAssignPass(null_other.transform, string.Format("com_btn_{0:D3}", (ii + 1)) );
                    _buttonOthers[ii] = stringV.GetComponent<UIButton>();
                    _btnLabelOthers[ii] = TBmonoBehaviour.SearchAssignPass<UILabel>(stringV.transform, string.Format("Txt_other_btn_{0:D3}", (ii + 1)) );

                    switch (ii) 
                    {
                    case 0:                        // USER
                        EventDelegate.Set(_buttonOthers[0].onClick , OpenUserPnl);
                            // Uses message 175, the same id the user panel uses for its title.
                            _btnLabelOthers[0].text = OutGameMessage.getMsgData(175);
                        break;
                    case 1:                        // HANDING
                        EventDelegate.Set(_buttonOthers[1].onClick , OpenHandingPnl);
                        _btnLabelOthers[1].text = OutGameMessage.getMsgData(84);
                        break;
                    case 2:                        // BELONGINGS
                        EventDelegate.Set(_buttonOthers[2].onClick , OpenBelongingsPnl);
                        _btnLabelOthers[2].text = OutGameMessage.getMsgData(177);
                        break;
                    case 3:                        // SUPPORT
                        EventDelegate.Set(_buttonOthers[3].onClick , OpenSupportPnl);
                        _btnLabelOthers[3].text = OutGameMessage.getMsgData(178);
                        break;
                    case 4:                        // HELP
                        EventDelegate.Set(_buttonOthers[4].onClick , OpenHelpPnl);
                        _btnLabelOthers[4].text = OutGameMessage.getMsgData(179);
                        break;
                    case 5:                        // TWITTER
                        EventDelegate.Set(_buttonOthers[5].onClick , OpenTwitter);
                        _btnLabelOthers[5].text = OutGameMessage.getMsgData(180);
                        break;
                    default:
                        break;
                    }
                }
            }
        }
        
        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// While active, BGM volume follows the slider on every frame, whereas SE and voice are
        /// applied only when their handle is released.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if(active)
            {
                SoundManager.Instance.SetBGMVolume( Mathf.Clamp( _sliders[0].value, 0.0f, 1.0f ) );

                // A handle scale above 1.0 is treated as being held; the first frame it returns to
                // 1.0 or less after being held counts as the release.
                if( 1.0f < _sliderBtn[1].transform.localScale.x )
                {
                    _sliderBtnTouch[1] = true;
                }
                else if( _sliderBtnTouch[1] )
                {
                    _sliderBtnTouch[1] = false;
                    // Applying on release, with a sample cue, lets the player hear the new level
                    // once instead of repeating the sound on every frame of a drag.
                    SoundManager.Instance.SetSEVolume( Mathf.Clamp( _sliders[1].value, 0.0f, 1.0f ) );
                    SoundManager.Instance.PlaySE( (int)SoundManager.SeCueName.SE_TAP );
                }

                if( 1.0f < _sliderBtn[2].transform.localScale.x )
                {
                    _sliderBtnTouch[2] = true;
                }
                else if( _sliderBtnTouch[2] )
                {
                    _sliderBtnTouch[2] = false;
                    SoundManager.Instance.SetVoiceVolume( Mathf.Clamp( _sliders[2].value, 0.0f, 1.0f ) );
                    SoundManager.Instance.PlayVoice( (int)SoundManager.VoiceCueName.VOICE_FD_01 );
                }
            }
        }

        // public func
        
        // --- callback
        public void PanelOpen(global::OutGame.OptionFlow optionFlow) {
            _optionFlow = optionFlow;
        }

        /// <summary>
        /// Persists every option this panel holds: the two toggles and the three volumes clamped to
        /// 0..1, under the keys "PushNotify", "MsgSpeed", "Voice", "SE" and "Volume". The
        /// push-notification switch runs after SaveData.Save.
        /// </summary>
        public void SetSaveData() {
            SaveData.SetInt("PushNotify", _pushNotify ? 1 : 0);
            SaveData.SetInt("MsgSpeed", _msgSpeed);
            SaveData.SetFloat("Voice", Mathf.Clamp(_sliders[2].value, 0.0f, 1.0f) );
            SaveData.SetFloat("SE", Mathf.Clamp(_sliders[1].value, 0.0f, 1.0f) );
            SaveData.SetFloat("Volume", Mathf.Clamp(_sliders[0].value, 0.0f, 1.0f) );

            SaveData.Save();

            SystemManager.Instance.FireBaseController.SwitchPushNotification();
        }

        /// <summary>
        /// Flips the flag and relabels the button; nothing is saved until SetSaveData.
        /// </summary>
        void PushNotify()
        {
            _pushNotify = !_pushNotify;
            _btnLabelPushs[0].text = PushNotifyMsg();
            SoundManager.Instance.PlaySE( (int)SoundManager.SeCueName.SE_APPLICATION_APPEAR );
        }

        void MsgSpeed()
        {
            // Cycles through speeds and wraps: the value after the last one below TextSpeed.Max is
            // 0.
            _msgSpeed = (_msgSpeed + 1) % (int)SaveDataValues.TextSpeed.Max;
            _btnLabelPushs[1].text = MsgSpeedMsg();
            SoundManager.Instance.PlaySE( (int)SoundManager.SeCueName.SE_APPLICATION_APPEAR );
        }

        /// <summary>
        /// Each menu handler dereferences _optionFlow, so PanelOpen must have been called first;
        /// the sound plays only when the flow accepts the request.
        /// </summary>
        void OpenUserPnl() {
            if (_optionFlow.userOpen()) {
                SoundManager.Instance.PlaySE( (int)SoundManager.SeCueName.SE_TAP );
            }
        }

        void OpenHandingPnl() {
            if (_optionFlow.handingOpen()) {
                SoundManager.Instance.PlaySE( (int)SoundManager.SeCueName.SE_TAP );
            }
        }

        void OpenBelongingsPnl() {
            if(_optionFlow.itemListOpen())
            {
                SoundManager.Instance.PlaySE((int)SoundManager.SeCueName.SE_TAP);
            }
        }

        void OpenSupportPnl() {
            if (_optionFlow.supportOpen()) {
                SoundManager.Instance.PlaySE( (int)SoundManager.SeCueName.SE_APPLICATION_APPEAR );
                // For support and help only, this panel is also hidden once the flow opens the
                // next screen.
                Show(true);
            }
        }


        void OpenHelpPnl() {
            if (_optionFlow.helpOpen()) {
                SoundManager.Instance.PlaySE( (int)SoundManager.SeCueName.SE_APPLICATION_APPEAR );
                Show(true);
            }
        }

        void OpenTwitter() {
            if (_optionFlow.twitterOpen()) {
                SoundManager.Instance.PlaySE((int)SoundManager.SeCueName.SE_APPLICATION_APPEAR);
            }
        }

        /// <summary>
        /// Returns message 29 when notifications are on, otherwise message 30.
        /// </summary>
        string PushNotifyMsg()
        {
            string stringV = MessageManager.Instance.GetMessage( 30 );
            if(_pushNotify)
            {
                stringV = MessageManager.Instance.GetMessage( 29 );
            }

            return stringV;
        }

        string MsgSpeedMsg()
        {
            return TextMsgSpeedMsg((SaveDataValues.TextSpeed)_msgSpeed);
        }

        string TextMsgSpeedMsg(SaveDataValues.TextSpeed speed)
        {
            // Starts at the Normal id, so any speed value not listed below shows the Normal text.
            ushort tableId = 3116;
            switch(speed)
            {
                case SaveDataValues.TextSpeed.Slow:
                    tableId = 3115;
                    break;
                case SaveDataValues.TextSpeed.Normal:
                    tableId = 3116;
                    break;
                case SaveDataValues.TextSpeed.Fast:
                    tableId = 3117;
                    break;
                case SaveDataValues.TextSpeed.Bulk:
                    tableId = 3118;
                    break;
            }

            return MessageManager.Instance.GetMessage( tableId );
        }
    }
}
