/*
 * Drives a character status panel's tree, voice and equip buttons and its nickname field. The
 * constructor finds the buttons under common_button/Grid, sets up the nickname input and routes
 * Enter to PushEnter. SetCharData fills the field either from the user's saved nickname or from
 * the master-data name. PushEnter hands the entered text to the out-game manager's Status through
 * RequestChangeNickname, and ChangeNicknameSuccess reloads the data so the field and the shared
 * info panel agree. _characterId is the shared state, and 0 means no character is loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace UI.Status
{
    public class Status
    {
        private GameObject _go;
        private UIButton _treeButton;
        private UIButton _voiceButton;
        private UIButton _equipButton;
        private UIInput _inputNickName; //!< ニックネーム入力
        /// <summary>
        /// Clear resets this to 0, and RequestChangeNickname sends nothing while it is 0.
        /// </summary>
        private int _characterId;

        public Status(GameObject tergetObject)
        {
            _go = tergetObject;

			GameObject common_go = brivovio.TBmonoBehaviour.SearchAssignPass(_go.transform, "common_button");
			GameObject grid_go = brivovio.TBmonoBehaviour.SearchAssignPass(common_go.transform, "Grid");

			// 系統樹
			_treeButton = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(grid_go.transform, "tree_button");
			// ボイス
			_voiceButton = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(grid_go.transform, "voice_button");
			// 装備
			_equipButton = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(grid_go.transform, "equip_button");

            var nickNameLabel = brivovio.TBmonoBehaviour.SearchAssignPass <UILabel>(_go.transform, "nickname/nickname");
            _inputNickName = brivovio.TBmonoBehaviour.SearchAssignPass<UIInput>(_go.transform, "nickname/pen");
            _inputNickName.Set("", true);
            _inputNickName.caretColor = FontColor.black;
            _inputNickName.defaultColor = FontColor.black;
            _inputNickName.activeTextColor = FontColor.black;
            _inputNickName.onReturnKey = UIInput.OnReturnKey.Submit;
            nickNameLabel.maxLineCount = 1;

            //最大値 デフォルト8文字
            if (_inputNickName.characterLimit == 0)
            {
                _inputNickName.characterLimit = 8;
            }

            //リターンキーが押されたときのコールバック
            List<EventDelegate> callbacks = new List<EventDelegate>();
            callbacks.Add(new EventDelegate(PushEnter));
            // Assigning a new list drops any earlier submit handlers, so Enter runs only
            // PushEnter.
            _inputNickName.onSubmit = callbacks;
        }

		public void Destroy()
		{
			GameObject.Destroy( _go );
			_go = null;
		}

        public void Clear()
        {
            _characterId = 0;
            _inputNickName.Set("", true);
        }
		public void SetTreeButtonCallback( EventDelegate.Callback callback )
		{
            if (_treeButton == null) {
                return;
            }

			// Set replaces earlier click handlers and Add then appends ClickCallback, so the
			// caller's callback runs first, followed by sound 1 and the status window; calling
			// this again does not stack handlers.
			EventDelegate.Set( _treeButton.onClick, callback );
            EventDelegate.Add( _treeButton.onClick, ClickCallback);
		}
        public void SetEquipButtonCallback(EventDelegate.Callback callback)
        {
            if (_equipButton == null) {
                return;
            }

            EventDelegate.Set(_equipButton.onClick, callback);
            EventDelegate.Add(_equipButton.onClick, ClickCallback);
        }
        public void SetVoiceButtonCallback(EventDelegate.Callback callback)
        {
            // Unlike the tree and equip buttons, this attaches only the caller's callback, with no
            // sound and no window change.
            EventDelegate.Set(_voiceButton.onClick, callback);
        }
        private void ClickCallback()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
			brivovio.TBsingleton<OutGameManager>.Instance.Show( OutGameManager.PanelID.StatusWindow, true, 0 );
        }

        public void SetCharData(int characterId,bool isNotRelease) {

            // Released character: shows the saved nickname, or the master-data name when that is
            // empty, and mirrors it in the common character info panel.
            if(isNotRelease == false) {
                var userData = brivovio.TBsingleton<UserInfoManger>.Instance.GetCharData(characterId);

                String name = userData.nickName;
                if (name == String.Empty) {
                    var uid = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(characterId);
                    name = OutGameMessage.getMsgData(uid);
                }

                _inputNickName.Set(name, true);

                ogComChrInfo com_info = brivovio.TBsingleton<OutGameManager>.Instance.GetPanelInstance<ogComChrInfo>(OutGameManager.PanelID.CommonCharInfo);
                com_info.SetCharNickName(name);
                _characterId = characterId;
            } else {
                // Otherwise only the label is set to the master-data name, and _characterId keeps
                // its previous value.
                var uid = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(characterId);
                OutGameMessage.setMsgData(_go, "nickname/nickname", uid);
            }
        }

        /// <summary>
        /// ボタンの有効・無効を切り替える
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetEnabled(bool isEnabled) {

            // The equip button is not changed here.
            var encryption_go = brivovio.TBmonoBehaviour.SearchAssignPass(_go.transform, "common_button/icon");
            encryption_go.SetActive(isEnabled);
            _treeButton.isEnabled = isEnabled;
            _voiceButton.isEnabled = isEnabled;

            var EditButton = _inputNickName.GetComponent<UIButton>();
            EditButton.isEnabled = isEnabled;

        }

        void PushEnter()
        {
            // An emptied field is refilled with the default name first, so the request carries
            // that name rather than an empty string.
            if (_inputNickName.value.Length < 1) {
                var uid = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(_characterId);
                _inputNickName.Set(OutGameMessage.getMsgData(uid), true);
            }

            //入力が二度される不具合の対策
            _inputNickName.isSelected = false;

            RequestChangeNickname();
        }

        public void RequestChangeNickname()
        {
            // The id sent is the user data's id, not the character id, and it goes along with the
            // current input text.
            if (_characterId != 0) {
                var userData = brivovio.TBsingleton<UserInfoManger>.Instance.GetCharData(_characterId);
                brivovio.TBsingleton<OutGameManager>.Instance.Status.StartChangeNickname( userData.id, _inputNickName.value );
            }
        }

        public void ChangeNicknameSuccess()
        {
            // Reloads from user data so that the field and the info panel both show the stored
            // nickname.
            SetCharData(_characterId, false);
        }
    }
}
