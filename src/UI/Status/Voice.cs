/*
 * Shows one character's voice list in a scroll view, reusing a pool of at most MAX_OBJECT_NUM
 * rows. SetCharData picks the character and its face sprite. View ducks the BGM and requests the
 * unlocked voices, and GetVoiceListSuccess stores them and builds the rows through SetVoiceList
 * and ResetPosition. While the view is shown, Update moves rows that scroll out of a band to the
 * other end and rebinds them to the next or previous voice, and it silences BGM while a voice
 * plays. Each voice key has one PauseButtonCallback that plays the voice and records it as played.
 * Close restores the volume, and Clear destroys the rows and saves the played list for that
 * character.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using DBaccessor;

namespace UI.Status
{
	public class Voice
	{
        //ボタンの数が変更時はここの数を変更する必要あり
        private const int MAX_OBJECT_NUM = 10;

        private GameObject _go;
        private GameObject _voiceBase;
        private UIPanel _panel;
        private UIScrollView _scrollView;
        private UIGrid _grid;
        private UIButton _btnVoice_01;
        private UIButton _btnVoice_02;
        private UISprite _faceSprite;

        private VoiceList_accessor _accessor;
        private List<GameObject> _voiceList;
        /// <summary>
        /// Holds the accessor row indices whose character matches the current one; each index is
        /// the voice key used by the other lists and the callback map.
        /// </summary>
        private List<int> _voiceIdList;
        /// <summary>
        /// Voice keys unlocked according to the reply passed to GetVoiceListSuccess.
        /// </summary>
        private List<int> _releaseVoiceList;
        /// <summary>
        /// Voice values already played; SetVoiceList loads it from SaveData under _saveKeyStr,
        /// Clear saves it, and it is null when no list is built.
        /// </summary>
        private List<int> _isPlayVoiceList;
        /// <summary>
        /// Keyed by voice key and kept while rows are recycled, so throttling and new-mark state
        /// follow the voice rather than the row.
        /// </summary>
        private Dictionary<int, PauseButtonCallback> _callBackDic;

        private int _characterId;
        /// <summary>
        /// _topIndex and _bottomIndex are the positions in _voiceIdList shown by the first and last
        /// pooled rows.
        /// </summary>
        private int _topIndex;
        private int _bottomIndex;
        /// <summary>
        /// BGM volume read in View and restored in Close.
        /// </summary>
        private float _oldBGMVolume;
        private Vector2 _oldOffset = new Vector2();
        private Vector3 _oldPosition = new Vector3();
        private bool _isView;
        private bool _isPlayVoice;
        private string _saveKeyStr = string.Empty;

		public Voice( GameObject teras_go )
		{
            _go = teras_go;
            _go.SetActive(false);

            GameObject button_go = brivovio.TBmonoBehaviour.SearchAssignPass(_go.transform, "button");
            _btnVoice_01 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(button_go.transform, "voice_01");
            _btnVoice_01.gameObject.SetActive(false);
            _btnVoice_02 = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(button_go.transform, "voice_02");
            _btnVoice_02.gameObject.SetActive(false);

            _faceSprite = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "pos_CharaFace_Panel/Chr_face");

            _panel = brivovio.TBmonoBehaviour.SearchAssignPass<UIPanel>(_go.transform, "Scroll View_01");
            _scrollView = brivovio.TBmonoBehaviour.SearchAssignPass<UIScrollView>(_go.transform, "Scroll View_01");
            // The initial scroll position and clip offset, which ResetPosition restores each time
            // a list is built.
            _oldPosition = _panel.transform.localPosition;
            _oldOffset = _panel.clipOffset;

            _grid = brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(_scrollView.transform, "Grid");
            _voiceBase = brivovio.TBmonoBehaviour.SearchAssignPass(_scrollView.transform, "voice_01");
            // Hidden template row that SetVoiceList clones.
            _voiceBase.SetActive(false);
            _accessor = brivovio.TBsingleton<TBDBManager>.Instance._voiceListAccessor;

            _voiceList = new List<GameObject>();
            _releaseVoiceList = new List<int>();
            _voiceIdList = new List<int>();
            _callBackDic = new Dictionary<int, PauseButtonCallback>();
            _saveKeyStr = string.Empty;

            _isView = false;
            _isPlayVoice = false;
		}

        public bool IsView
        {
            get { return _isView; }
        }

		public void Destroy()
		{
            Clear();

            _voiceList = null;
            _releaseVoiceList = null;
            _voiceIdList = null;
            _callBackDic = null;
			GameObject.Destroy( _go );
			_go = null;
		}

        public void Clear()
        {
            for (int i = 0; i < _voiceList.Count; i++)
            {
                GameObject.Destroy(_voiceList[i]);
            }
            _voiceList.Clear();

            for (int i = 0; i < _callBackDic.Count; i++)
            {
                if (_callBackDic.ContainsKey(_voiceIdList[i]))
                {
                    _callBackDic[_voiceIdList[i]] = null;
                }
            }
            _callBackDic.Clear();
            _voiceIdList.Clear();
            _releaseVoiceList.Clear();

            // The played list is saved only if SetVoiceList loaded it and set a key, so a Clear
            // before any list is built writes nothing.
            if(_isPlayVoiceList != null && _saveKeyStr != string.Empty)
            {
                SaveData.SetList<int>(_saveKeyStr, _isPlayVoiceList);
                SaveData.Save();
            }
            _isPlayVoiceList = null;
            _saveKeyStr = string.Empty;
        }

		public void Update()
		{
			if ( _isView )
			{
                // A row is moved once it leaves a band from two cells above to nine cells below
                // the clip offset; e.g. cellHeight 100 and clipOffset.y -500 give topPos -300 and
                // bottomPos -1400.
                float topPos = _panel.clipOffset.y + _grid.cellHeight * 2.0f;
                float bottomPos = _panel.clipOffset.y - _grid.cellHeight * 9.0f;
                
                for (int i = 0; i < _voiceList.Count; i++)
                {
                    if (topPos < _voiceList[i].transform.localPosition.y)
                    {
                        // A row that scrolled above the band drops by ten cells (1000 with
                        // cellHeight 100) and shows the next key; this stops once the last voice
                        // is on screen.
                        if(_bottomIndex + 1 < _voiceIdList.Count)
                        {
                            _topIndex++;
                            _bottomIndex++;
                            Vector3 vector = _voiceList[i].transform.localPosition;
                            float y = vector.y - (_grid.cellHeight * (MAX_OBJECT_NUM));
                            _voiceList[i].transform.localPosition = new Vector3(vector.x, y, vector.z);
                            SetVoiceData(_voiceList[i], _voiceIdList[_bottomIndex]);
                        }
                    }

                    if (bottomPos > _voiceList[i].transform.localPosition.y)
                    {
                        // Mirror case when scrolling back: the row rises ten cells and shows the
                        // key just before the current top.
                        if(_topIndex - 1 >= 0)
                        {
                            _topIndex--;
                            _bottomIndex--;
                            Vector3 vector = _voiceList[i].transform.localPosition;
                            float y = vector.y + (_grid.cellHeight * (MAX_OBJECT_NUM));
                            _voiceList[i].transform.localPosition = new Vector3(vector.x, y, vector.z);
                            SetVoiceData(_voiceList[i], _voiceIdList[_topIndex]);
                        }
                    }
                }

                // BGM goes to 0 while a voice plays and returns to the ducked level, not the
                // original, when it ends; only Close restores the original volume.
                if(_isPlayVoice == false && TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayVoice())
                {
                    TBsingletonMonoBehaviour<SoundManager>.Instance.SetBGMVolume(0.0f);
                    _isPlayVoice = true;
                }
                else if(_isPlayVoice == true && TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayVoice() == false)
                {
                    float volume = _oldBGMVolume * GameDataManager.voicListDuckingVolume;
                    TBsingletonMonoBehaviour<SoundManager>.Instance.SetBGMVolume(volume);
                    _isPlayVoice = false;
                }
            }
		}

        public void View()
        {
            _go.SetActive(true);
            // The volume is read before ducking so Close can restore it.
            _oldBGMVolume = TBsingletonMonoBehaviour<SoundManager>.Instance.GetBGMVolume();
            float volume = _oldBGMVolume * GameDataManager.voicListDuckingVolume;
            TBsingletonMonoBehaviour<SoundManager>.Instance.SetBGMVolume(volume);
            // Rows are built later, in GetVoiceListSuccess; with _characterId 0 no request is made
            // and the list stays empty.
            RequestVoiceList();
            _isView = true;
        }

        public void Close()
        {
            _go.SetActive(false);

            TBsingletonMonoBehaviour<SoundManager>.Instance.SetBGMVolume(_oldBGMVolume);
            TBsingletonMonoBehaviour<SoundManager>.Instance.StopVoice(1.0f);
            _isView = false;
            // Clear runs after the view is hidden and also saves the played list.
            Clear();
        }

        public void SetCharData(int characterId)
        {
            _characterId = characterId;

            if (_characterId != 0)
            {
                // Gets the asset-bundle id of the character's status atlas and shows the face
                // sprite from that atlas; id 0 only clears the atlas.
                int uid = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_statusAtlas(_characterId);
                UIAtlas atlas = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(uid, false).GetComponent<UIAtlas>();
                _faceSprite.atlas = atlas;
                _faceSprite.spriteName = SpriteNameUtility.GetStatusCharaFaceSpName(_characterId);
            }
            else
            {
                _faceSprite.atlas = null;
            }
        }

        private void SetVoiceList()
        {
            int uid = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(_characterId);
            // One save key per character uid, so played marks are kept separately for each
            // character.
            _saveKeyStr = string.Format("Char{0}Voice_List", uid);
            _isPlayVoiceList = SaveData.GetList<int>(_saveKeyStr, new List<int>());

            uint size = _accessor.GetSize();
            // Scans every voice row; its index i becomes the voice key.
            for(int i = 0; i < size; i++)
            {
                int characterId = _accessor.get_character(i);
                if(_characterId == characterId)
                {
                    _voiceIdList.Add(i);
                }
            }

            // Creates at most MAX_OBJECT_NUM rows: 4 voices give 4 rows and _bottomIndex 3, while
            // 25 voices give 10 rows and _bottomIndex 9, and Update reuses those rows for the
            // rest.
            for (int i = 0; i < MAX_OBJECT_NUM; i++)
            {
                if(i >= _voiceIdList.Count)
                {
                    break;
                }

                GameObject layout = GameObject.Instantiate(_voiceBase);
                layout.transform.SetParent(_grid.transform, false);
                layout.SetActive(true);
                SetVoiceData(layout, _voiceIdList[i]);
                _voiceList.Add(layout);
            }
            _topIndex = 0;
            _bottomIndex = (_voiceList.Count) - 1;
            ResetPosition();
        }

        private void SetVoiceData(GameObject voiceObject, int voiceKey)
        {
            // Every row starts in the locked look (Lock shown, new hidden, button disabled, title
            // message 3242), so a recycled row never keeps the previous voice's state.
            GameObject black = brivovio.TBmonoBehaviour.SearchAssignPass(voiceObject.transform, "Lock");
            black.SetActive(true);

            GameObject newMark = brivovio.TBmonoBehaviour.SearchAssignPass(voiceObject.transform, "new");
            newMark.SetActive(false);

            int voice = _accessor.get_voice(voiceKey);
             
            UIButton button = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(voiceObject.transform, "button");
            button.enabled = false;
            OutGameMessage.setLabelMessage(voiceObject, "title", 3242);
            OutGameMessage.setLabelMessage(voiceObject, "text", _accessor.get_description(voiceKey));

            int locked = brivovio.TBsingleton<TBDBManager>.Instance._voiceListAccessor.get_locked(voiceKey);
            // A voice can be played if the voice-list reply released it or its master data marks
            // it as not locked.
            if (_releaseVoiceList.Contains(voiceKey) || locked == 0)
            {
                black.SetActive(false);
                PauseButtonCallback callBack;

                // Reusing the stored callback keeps its last play time, and SetNewMark rebinds it
                // to this row's mark.
                if(_callBackDic.ContainsKey(voiceKey))
                {
                    callBack = _callBackDic[voiceKey];
                    callBack.SetNewMark(newMark);
                }
                else
                {
                    callBack = new PauseButtonCallback(this, newMark, voice);
                    _callBackDic.Add(voiceKey, callBack);
                }
                
                // Set replaces the row's old handler, so a recycled row plays only its current
                // voice.
                EventDelegate.Set(button.onClick, callBack.Excute);
                button.enabled = true;
                OutGameMessage.setLabelMessage(voiceObject, "title", _accessor.get_title(voiceKey));
            }
        }

        /// <summary>
        /// Click handler for one voice: it plays the voice, marks it as played and hides its new
        /// mark, ignoring clicks within one second of the last play.
        /// </summary>
        private class PauseButtonCallback : ISimpleCallback
        {
            private Voice _voice;
            GameObject _newMark;
            int _voiceLabel;

            private float _playTime = 0.0f;
            private const float _playInterval = 1.0f;
            public PauseButtonCallback(Voice voice, GameObject newMark, int voiceLabel)
            {
                _voice = voice;
                _newMark = newMark;
                _voiceLabel = voiceLabel;
                _playTime = 0.0f;

                // Reads the owner's played list, so it must be created after SetVoiceList has
                // loaded that list.
                if (_voice._isPlayVoiceList.Contains(_voiceLabel))
                {
                    _newMark.SetActive(false);
                }
                else
                {
                    _newMark.SetActive(true);
                }
            }

            public void SetNewMark(GameObject newMark)
            {
                _newMark = newMark;
                if (_voice._isPlayVoiceList.Contains(_voiceLabel))
                {
                    _newMark.SetActive(false);
                }
                else
                {
                    _newMark.SetActive(true);
                }
            }

            public void Excute()
            {
                float nowTime = Time.realtimeSinceStartup;
                // Throttle in real time: with _playTime 10.0 a click at 10.6 is ignored and one at
                // 11.0 plays; because _playTime starts at 0, clicks in the first second after
                // startup are also ignored.
                if(_playTime + _playInterval > nowTime)
                {
                    return;
                }
                
                // The first play adds the voice to the played list, which Clear saves, so its new
                // mark stays hidden next time.
                if(_voice._isPlayVoiceList.Contains(_voiceLabel) == false)
                {
                    _newMark.SetActive(false);
                    _voice._isPlayVoiceList.Add(_voiceLabel);
                }
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice( _voiceLabel );
                _playTime = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Returns the panel to its initial scroll state and rebinds each pooled row to the
        /// matching first keys in _voiceIdList, using the same rules as SetVoiceData. It then lets
        /// the grid and scroll view reposition and resets the window to 0 through count-1.
        /// </summary>
        private void ResetPosition()
        {
            _panel.transform.localPosition = _oldPosition;
            _panel.clipOffset = _oldOffset;

            for (int i = 0; i < _voiceList.Count; i++)
            {
                Vector3 vector = _voiceList[i].transform.localPosition;
                // Rows are first stacked by index (0, cellHeight, 2*cellHeight, and so on) before
                // _grid.Reposition lays them out.
                float y = _grid.cellHeight * i ;
                _voiceList[i].transform.localPosition = new Vector3(vector.x, y, vector.z);
                UIButton button = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_voiceList[i].transform, "button");
                button.enabled = false;

                GameObject black = brivovio.TBmonoBehaviour.SearchAssignPass(_voiceList[i].transform, "Lock");
                black.SetActive(true);

                GameObject newMark = brivovio.TBmonoBehaviour.SearchAssignPass(_voiceList[i].transform, "new");
                newMark.SetActive(false);

                OutGameMessage.setLabelMessage(_voiceList[i], "title", 3242);
                OutGameMessage.setLabelMessage(_voiceList[i], "text", _accessor.get_description(_voiceIdList[i]));

                int locked = brivovio.TBsingleton<TBDBManager>.Instance._voiceListAccessor.get_locked(_voiceIdList[i]);
                if (_releaseVoiceList.Contains(_voiceIdList[i]) || locked == 0)
                {
                    black.SetActive(false);

                    int voice = _accessor.get_voice(_voiceIdList[i]);
                    PauseButtonCallback callBack;

                    if (_callBackDic.ContainsKey(_voiceIdList[i]))
                    {
                        callBack = _callBackDic[_voiceIdList[i]];
                        callBack.SetNewMark(newMark);
                    }
                    else
                    {
                        callBack = new PauseButtonCallback(this, newMark, voice);
                        _callBackDic.Add(_voiceIdList[i], callBack);
                    }
                    EventDelegate.Set(button.onClick, callBack.Excute);
                    button.enabled = true;
                    OutGameMessage.setLabelMessage(_voiceList[i], "title", _accessor.get_title(_voiceIdList[i]));
                }
            }
            _grid.Reposition();
            _topIndex = 0;
            _bottomIndex = (_voiceList.Count) - 1;
            _scrollView.ResetPosition();
        }

        public void RequestVoiceList()
        {
            if (_characterId == 0)
            {
                return;
            }

            // The reply arrives through GetVoiceListSuccess.
            brivovio.TBsingleton<OutGameManager>.Instance.Status.StartGetVoiceList(_characterId);
        }

        public void GetVoiceListSuccess(List<NwoVoiceData> voice_list)
        {
            for (int i = 0; i < voice_list.Count; i++)
            {
                // SetVoiceData compares these ids with accessor row indices.
                _releaseVoiceList.Add(voice_list[i].voice_id);
            }
            // Rows are built only after the released ids are known, so their lock state is correct
            // from the first draw.
            SetVoiceList();
        }
	}
}
