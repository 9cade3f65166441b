/*
 * Builds and fills the user-profile options panel: Create looks up its widgets by hierarchy path,
 * attaches a name-entry input and writes static texts, and each Show(false) refreshes name, level
 * gauge and play statistics from UserInfoManger and the TBDB tables. A name typed and submitted
 * goes through OnEnteryName and RequestChangeName to whatever listener SetSubmitCallback
 * installed, and ResetName restores the stored name when that listener refuses it. SetCallback
 * owns the single close-button delegate, which Destroy removes. Create must run before Show,
 * SetCallback or Destroy, since they all use the widgets it assigns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using brivovio;

namespace UI
{
    public class Option_UserPnl : PanelBase
    {
        /// <summary>
        /// UnityEvent subclass that carries the submitted name string to one listener at a time.
        /// </summary>
        [Serializable]
        private class SubmitEvent : UnityEngine.Events.UnityEvent<string>
        {
        }

        // name
        private UILabel _playerName;
        /// <summary>
        /// Added at run time to the name button object, with the existing name label as its
        /// display.
        /// </summary>
        private UIInput _inputName;
        private UIButton _btnChangeName;

        // close
        private UIButton _btnClose;

        // gauge
        private UISprite _gaugeBar;

        // data obj
        private GameObject userInfo;
        /// <summary>
        /// Roots of the two info sections, kept so Show can reach their child labels without
        /// searching from the panel root.
        /// </summary>
        private GameObject playInfo;
        private GameObject txtChara;
        private GameObject icnChara;

        // callback
        private EventDelegate _evClose = null;

        // other
        private SubmitEvent _submitEvent = new SubmitEvent();


        // public func
        public override void Create(GameObject go)
        {
            base.Create(go);

            // Reused for two different lookups: first the name label object, then the button
            // object that receives the input components.
            GameObject userBase = null;

            // user_base_01
            userBase = TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_User_info/user_base_01/input_name/Txt_input_name");

            _playerName = userBase.GetComponent<UILabel>();
            _playerName.text = UserInfoManger.Instance.GetName();
            // One line only, so a long name cannot wrap inside the name field.
            _playerName.maxLineCount = 1;

            userBase = TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_User_info/user_base_01/null_fn_btn_01/com_fn_btn_01");

            // Both UIInput and UIButton are added to the same button object, so tapping it starts
            // editing the label assigned below.
            _inputName = userBase.AddComponent<UIInput>();
            {
                _inputName.label = _playerName;
                _inputName.inputType = UIInput.InputType.Standard;
                _inputName.keyboardType = UIInput.KeyboardType.Default;
                // Return submits the input, which fires the onSubmit list set up below.
                _inputName.onReturnKey = UIInput.OnReturnKey.Submit;
                // Starts empty; Show later fills in the stored name each time the panel opens.
                _inputName.Set(string.Empty, true);
                _inputName.caretColor = FontColor.black;
                _inputName.defaultColor = FontColor.black;
                _inputName.activeTextColor = FontColor.black;
                // At most 12 characters can be typed.
                _inputName.characterLimit = 12;

                List<EventDelegate> inputSubmit = new List<EventDelegate>();
                inputSubmit.Add(new EventDelegate(OnEnteryName));
                // Replaces any existing submit handlers with OnEnteryName alone.
                _inputName.onSubmit = inputSubmit;
            }

            _btnChangeName = userBase.AddComponent<UIButton>();

            _gaugeBar = TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "null_User_info/user_base_02/gauge_base/gauge_bar");

            _btnClose = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "null_close_btn/com_btn_001");
            
            UILabel idLabel = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "null_User_info/user_base_03/Txt_ID");
            
            // An invite code of 0, which is also the default when none is saved, leaves the ID
            // label blank; any other value shows as "ID " followed by the number, e.g. 1234 gives
            // "ID 1234".
            int id = SaveData.GetInt("InviteCode", 0);
            if( id == 0 )
            {
                idLabel.text = string.Empty;
            }
            else
            {
                idLabel.text = string.Format( "ID {0}", id );
            }

            userInfo = TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_User_info");
            playInfo = TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_Play_info");

            txtChara  = TBmonoBehaviour.SearchAssignPass(playInfo.transform, "play_base_05/Txt_chara");
            icnChara     = TBmonoBehaviour.SearchAssignPass(playInfo.transform, "play_base_05/Icn_chara");

            long creatAt = UserInfoManger.Instance.GetCreatAt();
            // The account creation time is stored as Unix seconds and converted to local time so
            // the day shown matches the player's clock; its year, month and day fill the date
            // message below.
            System.DateTime creatAtDateTime = LocalTimeUtility.FromUnixTime(creatAt).ToLocalTime();

            OutGameMessage.setMsgData(_panel, "Txt_index", 175);
            OutGameMessage.setMsgData(userInfo, "user_base_01/Txt_user_01", 653);
            OutGameMessage.setMsgData(userInfo, "user_base_01/input_name/Txt_caution", 675);
            OutGameMessage.setMsgData(userInfo, "user_base_01/null_fn_btn_01/com_fn_btn_01/Txt_fn_btn_01", 1461);
            OutGameMessage.setMsgData(userInfo, "user_base_02/Txt_user_02", 1901);
            OutGameMessage.setMsgData(userInfo, "user_base_02/Txt_Lv", 1902);
            OutGameMessage.setMsgData(userInfo, "user_base_02/gauge_base/Txt_next_Lv", 1903);
            OutGameMessage.setMsgData(playInfo, "play_base_01/Txt_play_01", 1905);
            OutGameMessage.setMsgData(playInfo, "play_base_01/Txt_date", 1906, new object[] { creatAtDateTime.Year, creatAtDateTime.Month, creatAtDateTime.Day });
            OutGameMessage.setMsgData(playInfo, "play_base_02/Txt_play_02", 1907);
            // Written here once and again in every Show, so the value stays current after the
            // panel is reopened.
            OutGameMessage.setMsgData(playInfo, "play_base_02/Txt_num_02", UserInfoManger.Instance.GetPlayDays().ToString());
            OutGameMessage.setMsgData(playInfo, "play_base_02/Txt_unit_02", 1908);
            OutGameMessage.setMsgData(playInfo, "play_base_03/Txt_play_03", 1909);
            OutGameMessage.setMsgData(playInfo, "play_base_03/Txt_unit_03", 1910);
            OutGameMessage.setMsgData(playInfo, "play_base_04/Txt_play_04", 1911);
            OutGameMessage.setMsgData(playInfo, "play_base_04/Txt_unit_04", 1910);
            OutGameMessage.setMsgData(playInfo, "play_base_05/Txt_play_05", 1913);
            OutGameMessage.setMsgData(playInfo, "play_base_05/Txt_unit_05", 1910);
            OutGameMessage.setMsgData(_panel, "null_close_btn/com_btn_001/Txt_btn_close", 87);
        }

        /// <summary>
        /// Removes the close delegate registered through SetCallback before the base teardown; this
        /// assumes Create ran, since _btnClose is used without a null check.
        /// </summary>
        public override void Destroy()
        {
            EventDelegate.Remove(_btnClose.onClick, _evClose);
            _evClose = null;

            _btnClose = null;

            base.Destroy();
        }

        /// <summary>
        /// hide=false opens and refreshes the panel, hide=true closes it; the two branches undo
        /// each other's effects on the dimmer and enableSkinShip.
        /// </summary>
        public override void Show(bool hide = false, int option = 0)
        {
            base.Show(hide, option);

            if (!hide)
            {
                UIPanel panelInfo = _panel.GetComponent<UIPanel>();
                // The half-black dimmer is placed one depth below this panel so it covers what is
                // behind without covering the panel.
                UIDialogManager.Instance.HalfBlackPlayInAnime(panelInfo.depth - 1);

                // Switched off while the panel is open and back on in the hide branch.
                FavoriteCharacter.Instance.enableSkinShip = false;
                _inputName.Set(UserInfoManger.Instance.GetName(), true);
                
                UserInfoManger.USER_DATA userData = UserInfoManger.Instance.GetUserData();

                // Defaults to character 1's name in case no character data is found below.
                int maxUseChraId = TBDBManager.Instance._characterParamAccessor.get_name(1);
                string playChara = OutGameMessage.getMsgData(maxUseChraId);
                int maxIconChar = 1;
                // Starting at -1 lets the first character with data win even with a use count of
                // 0. The strict comparison keeps the first of equal counts: counts 0, 3, 3 pick
                // the second character. A final value of -1 or 0 hides the favourite-character row
                // below.
                int maxUseCount = -1;
                for (int i = 0; i < userData.charIdList.Count; ++i)
                {
                    UserInfoManger.CHAR_DATA charData = UserInfoManger.Instance.GetCharData(userData.charIdList[i]);
                    if (null != charData)
                    {
                        if(maxUseCount < charData.useCount)
                        {
                            maxUseCount = charData.useCount;
                            maxIconChar = userData.charIdList[i];
                            maxUseChraId = TBDBManager.Instance._characterParamAccessor.get_name(userData.charIdList[i]);
                            playChara = OutGameMessage.getMsgData(maxUseChraId);
                        }
                    }
                }

                int exp            = UserInfoManger.Instance.GetExp();
                int level          = UserInfoManger.Instance.GetLevel();
                uint lvSize         = TBDBManager.Instance._userExpTableAccessor.GetSize();
                // The maximum level is taken from the level column of the last row of the
                // experience table.
                int maxLv          = TBDBManager.Instance._userExpTableAccessor.get_level((int)lvSize - 1);

                GameObject nextT = TBmonoBehaviour.SearchAssignPass(userInfo.transform, "user_base_02/gauge_base/Txt_next");
                GameObject nextTxti = TBmonoBehaviour.SearchAssignPass(userInfo.transform, "user_base_02/gauge_base/Txt_next_exp");

                // Below the maximum level the gauge shows progress inside the current level. For
                // example, with table experience 100 at index level and 200 at index level+1 and a
                // current exp of 150, the fill is 50/100 = 0.5 and the remaining value shown is
                // 50.
                if(maxLv > level)
                {
                    int expBase = TBDBManager.Instance._userExpTableAccessor.get_exp(level);
                    int expNext = TBDBManager.Instance._userExpTableAccessor.get_exp(level + 1);

                    float nowExp  = exp - expBase;
                    float maxExp  = expNext - expBase;
                    float param   = nowExp / maxExp;

                    _gaugeBar.fillAmount = param;

                    OutGameMessage.setMsgData(nextT, string.Empty, 1904);
                    OutGameMessage.setMsgData(nextTxti, string.Empty, (expNext - exp).ToString());
                    // The remaining-exp number takes the colour of its caption; the max-level
                    // branch resets it to white.
                    nextTxti.GetComponent<UILabel>().color = nextT.GetComponent<UILabel>().color;
                }
                else
                {
                    _gaugeBar.fillAmount = 0.0f;
                    OutGameMessage.setMsgData(nextT, string.Empty, string.Empty);
                    OutGameMessage.setMsgData(nextTxti, string.Empty, 7662);
                    nextTxti.GetComponent<UILabel>().color = UnityEngine.Color.white;
                }

                OutGameMessage.setMsgData(userInfo, "user_base_02/Txt_Lv_Num", UserInfoManger.Instance.GetLevel().ToString());
                OutGameMessage.setMsgData(playInfo, "play_base_02/Txt_num_02", UserInfoManger.Instance.GetPlayDays().ToString() );
                OutGameMessage.setMsgData(playInfo, "play_base_03/Txt_num_03", UserInfoManger.Instance.GetPlayCount().ToString() );
                OutGameMessage.setMsgData(playInfo, "play_base_04/Txt_num_04", UserInfoManger.Instance.GetNursingCount().ToString() );
                // Clamped so a count of -1, when no character data was found, displays as 0.
                OutGameMessage.setMsgData(playInfo, "play_base_05/Txt_num_05", Math.Max(0, maxUseCount).ToString() );
                if(1 > maxUseCount)
                {
                    txtChara.SetActive(false);
                    icnChara.SetActive(false);
                }
                else
                {
                    txtChara.SetActive(true);
                    icnChara.SetActive(true);

                    OutGameMessage.setMsgData(playInfo, "play_base_05/Txt_chara", playChara );

                    UISprite bg = icnChara.GetComponent<UISprite>();
                    bg.spriteName = SpriteNameUtility.GetCharaIconSName( maxIconChar );
                }
            }
            else
            {
                FavoriteCharacter.Instance.enableSkinShip = true;
                UIDialogManager.Instance.HalfBlackPlayOutAnime();
            }
        }

        private void    OnChangeName()
        {
            if(0 < _inputName.value.Length)
            {
            }
        }

        /// <summary>
        /// Handles the input's submit: an empty entry puts the stored name back, anything else goes
        /// to the submit listener. Either way the input loses focus afterwards.
        /// </summary>
        void OnEnteryName ()
        {
            if(1 > _inputName.value.Length)
            {
                _inputName.Set(UserInfoManger.Instance.GetName(), true);
            }
            else
            {
                // Only the request is sent here; the label keeps the typed text until the listener
                // responds, for example by calling ResetName on refusal.
                RequestChangeName( _inputName.value ); 
            }

            _inputName.isSelected = false;
        }

        /// <summary>
        /// Puts the current name back in the input, after a refused rename.
        /// </summary>
        public void ResetName()
        {
            _inputName.Set(UserInfoManger.Instance.GetName(), true);
        }

        /// <summary>
        /// Keeps exactly one close handler from this class: the previous delegate is removed first,
        /// and the returned delegate is stored so the next call and Destroy can remove it.
        /// </summary>
        public void SetCallback(EventDelegate.Callback callback)
        {
            if (null != _evClose)
                EventDelegate.Remove(_btnClose.onClick, _evClose);

            _evClose = EventDelegate.Set(_btnClose.onClick, callback);
        }

        /// <summary>
        /// Clearing all listeners first means each call replaces the previous submit handler rather
        /// than adding to it.
        /// </summary>
        public void SetSubmitCallback(UnityEngine.Events.UnityAction<string> callback)
        {
            _submitEvent.RemoveAllListeners();
            _submitEvent.AddListener(callback);
        }

        void RequestChangeName(string name)
        {
            _submitEvent.Invoke(name);
        }
    }
}
