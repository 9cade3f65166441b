/*
 * Builds and drives one character's standing portrait. Create clones a sprite prefab under a new
 * panel object, finds its face, blink and emotion anchor children, and leaves the panel hidden, so
 * Create must run before almost every other method. Blinking is a loop: EyeCatch hides the face
 * parts and plays one of two tween sets, the tween finish callback EyeCatchFinished picks a wait
 * of 0–2 s, and Update counts down that wait while the face parts stay hidden, then calls EyeCatch
 * again. Face swaps the face sprite and stops any blink, while PlayMove and CharMove slide the
 * panel horizontally frame by frame. Emotions are kept in an array indexed by emotion id minus
 * one.
 */
using UnityEngine;
using brivovio;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// CharacterStand.
/// 各キャラクター人物立ち絵管理クラス
/// </summary>
public class CharacterStand
{
    /// <summary>
    /// 表情13の表示位置
    /// </summary>
    static readonly Vector3 _emo13Pos = new Vector3(0f, 510f, 0f);
    #region Members
    int _characterId = 0;   //キャラクターID
    GameObject _goPanel = null;     //人物パネル
    GameObject _go = null;  //人物立ち絵
    UISprite _charaSprite;  //スプライト

    GameObject _faceParts = null;   //顔パーツ
    UISprite _faceSprite = null;    //スプライト

    GameObject _subFaceParts = null;   //副顔パーツ
    UISprite _subFaceSprite = null;    //スプライト

    //感情表現の場所
    GameObject _pos_01_R = null;
    GameObject _pos_02_L = null;
    GameObject _pos_03_RT = null;
    GameObject _pos_04_LT = null;
    GameObject _pos_05_Face = null;
    GameObject _posEmo13 = null;
    /// <summary>
    /// Both slots of this array must be found by Create, which calls SetActive on them without a
    /// null check; the Eye02 and sub arrays may keep null slots.
    /// </summary>
    GameObject[] _eye01Anm = new GameObject[2];  //目のアニメ1
    GameObject[] _eye02Anm = new GameObject[2];  //目のアニメ2
    GameObject[] _eye01SubAnm = new GameObject[2];  //目のアニメ1
    GameObject[] _eye02SubAnm = new GameObject[2];  //目のアニメ2
    /// <summary>
    /// Holds the tweeners of the main and sub objects of blink set 1. Only the main ones get the
    /// EyeCatchFinished callback, so the sub tweens never drive blink timing.
    /// </summary>
    List<UITweener> _eye01Tw = new List<UITweener>(); //顔アニメ1
    List<UITweener> _eye02Tw = new List<UITweener>(); //顔アニメ2

    CharacterEmotion[] _emotions;   //立ち絵表情アニメ

    //目パチアニメ終了フラグ
    bool _left2Right;
    /// <summary>
    /// Average horizontal speed from PlayMove, in world units per second.
    /// </summary>
    float _velocity;
    float _duration;
    /// <summary>
    /// Seconds of movement consumed so far; CharMove stops once it reaches _duration.
    /// </summary>
    float _elapsedDeltaTime;
    /// <summary>
    /// Starts false, so Update schedules no blink until EyeCatch has run once and one of its tweens
    /// has finished.
    /// </summary>
    bool _eyeCatchFinished;
    /// <summary>
    /// Milliseconds counted by Update since the last blink finished.
    /// </summary>
    float _elapsedTime;
    /// <summary>
    /// Wait in milliseconds, set by EyeCatchFinished, that _elapsedTime must reach before the next
    /// blink.
    /// </summary>
    float _nextEyeCahtchStart;

    //人物パネル対応
    int _panelDepth;
    /// <summary>
    /// Raised by clicks on the portrait collider; SetCharTouchCallback holds at most one listener.
    /// </summary>
    UnityEvent _onCharTouch = new UnityEvent();

    #endregion

    #region Constructors
    /// <summary>
    /// numOfEmotion of zero or less leaves _emotions null, and every emotion method then returns
    /// early or does nothing.
    /// </summary>
    public CharacterStand(int characterId, int numOfEmotion)
    {
        _characterId = characterId;
        if (0 < numOfEmotion)
        {
            // Only the array is allocated here; Create fills each slot with an empty
            // CharacterEmotion, and SetEmotion builds its content.
            _emotions = new CharacterEmotion[numOfEmotion];
        }
    }

    public int chracterId
    {
        get { return _characterId; }
    }
    #endregion

    #region Funcs

    /// <summary>
    /// Sets up the panel, the cloned portrait, optional click handling, the blink objects and the
    /// emotion anchors. The prefab must contain Face_Parts, one of each pair of Eye01 animation
    /// names and a null_emotion child with the five pos_ anchors.
    /// </summary>
    public void Create(GameObject go, Transform parent, bool collider = false)
    {
        _goPanel = new GameObject(ToString());
        _goPanel.SetLayer(8, true); //レイヤーを切替
        _goPanel.transform.SetParent(parent, false);
    
        //Panel対応
        UIPanel parentUIPanel = parent.gameObject.GetComponent<UIPanel>();
        // When parent has no UIPanel, its own parent is tried, which requires parent to have a
        // parent.
        if (null == parentUIPanel)
        {
            parentUIPanel = parent.gameObject.transform.parent.gameObject.GetComponent<UIPanel>();
        }

        if (null != parentUIPanel)
        {
            UIPanel _UIPanel = _goPanel.AddComponent<UIPanel>();
            // One above the found panel's depth so the portrait draws over it. The value is kept
            // as the base for AddDepth and ResetDepth, which assume this panel exists.
            _UIPanel.depth = parentUIPanel.depth + 1;
        
            _panelDepth = _UIPanel.depth;
        }
      
        //立ち絵を複製
        _go = (GameObject)GameObject.Instantiate(go);
        _go.name = go.name;
        _go.transform.SetParent(_goPanel.transform, false);
        _go.transform.localScale = Vector3.one;
        // The cloned sprite gives the collider size, the GetSize result and the body tint in
        // SetCharacterColor.
        _charaSprite = _go.GetComponent<UISprite>();
      
        if (collider)
        {
            BoxCollider col = _go.AddComponent<BoxCollider>();
            // Zero depth with the sprite's width and height as the clickable area; each click goes
            // through OnCharTouch to the listener from SetCharTouchCallback.
            col.size = new Vector3(_charaSprite.width, _charaSprite.height, 0f);
            UIEventTrigger _trigger = _go.AddComponent<UIEventTrigger>();
            EventDelegate.Set(_trigger.onClick, OnCharTouch);
        }

        //顔スプライト
        _faceParts = TBmonoBehaviour.SearchAssignPass(_go.transform, "Face_Parts");
        _faceSprite = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "Face_Parts");
        // The Eye01 name is tried first, then the Eye_ name as a fallback.
        _eye01Anm[0] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye01_Anm01");
        if (_eye01Anm[0] == null)
        {
            _eye01Anm[0] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye_Anm01");
        }

        // Hidden and rewound to factor 0 until a blink starts. EyeCatchFinished as the finish
        // callback is what re-arms the timer that Update checks.
        _eye01Anm[0].SetActive(false);
        UITweener _eyeTweener = _eye01Anm[0].GetComponent<UITweener>();
        _eyeTweener.enabled = false;
        _eyeTweener.tweenFactor = 0.0f;
        _eyeTweener.ignoreTimeScale = false;
        _eyeTweener.SetOnFinished(EyeCatchFinished);
        _eye01Tw.Add(_eyeTweener);
      
        _eye01Anm[1] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye01_Anm02");
        if (_eye01Anm[1] == null)
        {
            _eye01Anm[1] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye_Anm02");
        }
      
        _eye01Anm[1].SetActive(false);
        _eyeTweener = _eye01Anm[1].GetComponent<UITweener>();
        _eyeTweener.enabled = false;
        _eyeTweener.tweenFactor = 0.0f;
        _eyeTweener.ignoreTimeScale = false;
        _eyeTweener.SetOnFinished(EyeCatchFinished);
        _eye01Tw.Add(_eyeTweener);
      
        _eye02Anm[0] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye02_Anm01");
        // Blink set 2 is optional, so a missing object simply leaves its tweener out of _eye02Tw.
        if (null != _eye02Anm[0])
        {
            _eye02Anm[0].SetActive(false);
            _eyeTweener = _eye02Anm[0].GetComponent<UITweener>();
            _eyeTweener.enabled = false;
            _eyeTweener.tweenFactor = 0.0f;
            _eyeTweener.ignoreTimeScale = false;
            _eyeTweener.SetOnFinished(EyeCatchFinished);
            _eye02Tw.Add(_eyeTweener);
        }

        _eye02Anm[1] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye02_Anm02");
        if (null != _eye02Anm[1])
        {
            _eye02Anm[1].SetActive(false);
            _eyeTweener = _eye02Anm[1].GetComponent<UITweener>();
            _eyeTweener.enabled = false;
            _eyeTweener.tweenFactor = 0.0f;
            _eyeTweener.ignoreTimeScale = false;
            _eyeTweener.SetOnFinished(EyeCatchFinished);
            _eye02Tw.Add(_eyeTweener);
        }

        //副顔スプライト
        _subFaceParts = TBmonoBehaviour.SearchAssignPass(_go.transform, "SubFace_Parts");
        _subFaceSprite = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "SubFace_Parts");
        // Sub-face blink objects are optional, and their tweeners join the same lists as the main
        // ones so Eye01Catch and Eye02Catch start and stop them together.
        _eye01SubAnm[0] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye100_01_Anm01");
        if (_eye01SubAnm[0] == null)
        {
            _eye01SubAnm[0] = TBmonoBehaviour.SearchAssignPass(_go.transform, "SubEye01_Anm01");
        }

        if (null != _eye01SubAnm[0])
        {
            _eye01SubAnm[0].SetActive(false);
            _eyeTweener = _eye01SubAnm[0].GetComponent<UITweener>();
            _eyeTweener.enabled = false;
            _eyeTweener.tweenFactor = 0.0f;
            _eyeTweener.ignoreTimeScale = false;
            _eye01Tw.Add(_eyeTweener);
        }

        _eye01SubAnm[1] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye100_01_Anm02");
        if (_eye01SubAnm[1] == null)
        {
            _eye01SubAnm[1] = TBmonoBehaviour.SearchAssignPass(_go.transform, "SubEye01_Anm02");
        }
      
        if (null != _eye01SubAnm[1])
        {
            _eye01SubAnm[1].SetActive(false);
            _eyeTweener = _eye01SubAnm[1].GetComponent<UITweener>();
            _eyeTweener.enabled = false;
            _eyeTweener.tweenFactor = 0.0f;
            _eyeTweener.ignoreTimeScale = false;
            _eye01Tw.Add(_eyeTweener);
        }
      
        _eye02SubAnm[0] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye100_02_Anm01");
        if (_eye02SubAnm[0] == null)
        {
            _eye02SubAnm[0] = TBmonoBehaviour.SearchAssignPass(_go.transform, "SubEye02_Anm01");
        }
      
        if (null != _eye02SubAnm[0])
        {
            _eye02SubAnm[0].SetActive(false);
            _eyeTweener = _eye02SubAnm[0].GetComponent<UITweener>();
            _eyeTweener.enabled = false;
            _eyeTweener.tweenFactor = 0.0f;
            _eyeTweener.ignoreTimeScale = false;
            _eye02Tw.Add(_eyeTweener);
        }
      
        _eye02SubAnm[1] = TBmonoBehaviour.SearchAssignPass(_go.transform, "Eye100_02_Anm02");
        if (_eye02SubAnm[1] == null)
        {
            _eye02SubAnm[1] = TBmonoBehaviour.SearchAssignPass(_go.transform, "SubEye02_Anm02");
        }
      
        if (null != _eye02SubAnm[1])
        {
            _eye02SubAnm[1].SetActive(false);
            _eyeTweener = _eye02SubAnm[1].GetComponent<UITweener>();
            _eyeTweener.enabled = false;
            _eyeTweener.tweenFactor = 0.0f;
            _eyeTweener.ignoreTimeScale = false;
            _eye02Tw.Add(_eyeTweener);
        }

        //感情表現
        go = TBmonoBehaviour.SearchAssignPass(_go.transform, "null_emotion");
        _pos_01_R = TBmonoBehaviour.SearchAssignPass(go.transform, "pos_01_R");
        _pos_02_L = TBmonoBehaviour.SearchAssignPass(go.transform, "pos_02_L");
        _pos_03_RT = TBmonoBehaviour.SearchAssignPass(go.transform, "pos_03_RT");
        _pos_04_LT = TBmonoBehaviour.SearchAssignPass(go.transform, "pos_04_LT");
        _pos_05_Face = TBmonoBehaviour.SearchAssignPass(go.transform, "pos_05_Face");

        //表情13専用
        GameObject emo13 = GameObject.Find("pos_emo_13");
        if (null == emo13)
        {
            _posEmo13 = new GameObject("pos_emo_13");
            _posEmo13.SetLayer(8, true);
            // _go's parent is _goPanel, so the anchor moves with this stand's panel at 510 units
            // above its origin.
            _posEmo13.transform.parent = _go.transform.parent;
            _posEmo13.transform.localPosition = _emo13Pos;
            _posEmo13.transform.localRotation = Quaternion.Euler(Vector3.zero.x, Vector3.zero.y, Vector3.zero.z);
            _posEmo13.transform.localScale = Vector3.one; 
        }
      
        if (_emotions != null)
        {
            for (int i = 0; i < _emotions.Length; i++)
            {
                _emotions[i] = new CharacterEmotion();
            }
        }

        // Hidden until Show is called.
        _goPanel.SetActive(false);
    }

    private void OnCharTouch()
    {
        _onCharTouch.Invoke();
    }

    public void SetCharTouchCallback(UnityAction callback)
    {
        // Any earlier listener is dropped first; a null callback just clears it.
        _onCharTouch.RemoveAllListeners();
        if (null != callback)
        {
            _onCharTouch.AddListener(callback);
        }
    }

    /// <summary>
    /// Maps a 1-based emotion id to its anchor. Example: id 3 with flip gives pos_04_LT and without
    /// flip pos_03_RT, while id 5 with flip gives pos_02_L. Any id not listed falls back to
    /// pos_01_R, and id 13 uses this stand's pos_emo_13 or the one found in the scene.
    /// </summary>
    private Transform GetShowPosTransform(int emotionId, bool flip)
    {
        Transform posTransform = _pos_01_R.transform;
        switch (emotionId)
        {
            case 1:
            case 2:
            case 4:
                posTransform = _pos_01_R.transform;
                break;
            case 3:
            case 6:
            case 7:
                if (flip)
                {
                    posTransform = _pos_04_LT.transform;
                }
                else {
                    posTransform = _pos_03_RT.transform;
                }
                break;
            case 5:
                if (flip)
                {
                    posTransform = _pos_02_L.transform;
                }
                else
                {
                    posTransform = _pos_01_R.transform;
                }
                break;
            case 8:
            case 12:
                posTransform = _pos_03_RT.transform;
                break;
            case 9:
            case 10:
            case 11:
                posTransform = _pos_05_Face.transform;
                break;
            case 13:
                GameObject emo13 = _posEmo13;
                if (null == emo13)
                {
                    emo13 = GameObject.Find("pos_emo_13");
                }
                posTransform = emo13.transform;
                break;
        }
        return posTransform;
    }

    /// <summary>
    /// 表情のFlipType.
    /// </summary>
    /// <returns>The flip type.</returns>
    /// <param name="emotionId">Emotion identifier.</param>
    private int GetFlipType(int emotionId)
    {
        // Ids 3 and 7 map to 2, id 5 to 4 and id 6 to 6; all other ids, listed or not, give 0. The
        // value is only handed to CharacterEmotion.Show by PlayEmotion when flip is set.
        int flipType = 0;
        switch (emotionId)
        {
            case 1:
            case 2:
            case 4:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
                break;
            case 3:
            case 7:
                flipType = 2;
                break;
            case 5:
                flipType = 4;
                break;
            case 6:
                flipType = 6;
                break;
        }
        return flipType;
    }

    /// <summary>
    /// 表情を設定
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="go">Go.</param>
    public void SetEmotion(int index, GameObject go)
    {
        if (null != go && _emotions != null)
        {
            // index is 0-based while anchor lookup is 1-based, so index 0 is emotion 1. The effect
            // starts under its unflipped anchor, and an index outside the array throws.
            Transform _pos = GetShowPosTransform(index + 1, false);
            _emotions[index].Create(go, _pos);
            _emotions[index].SetUserCallback(CallBack);
        }
    }

    /// <summary>
    /// 反転の切替
    /// </summary>
    /// <param name="emotionId">Emotion identifier.</param>
    /// <param name="flip">If set to <c>true</c> flip.</param>
    private void ChangeFlip(int emotionId, bool flip)
    {
        if (_emotions != null)
        {
            Transform _pos = GetShowPosTransform(emotionId, flip);
            // Moves an existing emotion under the anchor for the requested flip, using emotionId
            // minus one as the array slot.
            _emotions[emotionId - 1].SetParent(_pos);
        }
    }

    /// <summary>
    /// Releases the anchor this stand built, the blink lists, the clone, the emotion slots and the
    /// panel. Eye01Catch, Eye02Catch and the emotion methods dereference fields cleared here, so
    /// the instance is not meant for reuse.
    /// </summary>
    public void Destory()
    {
        if (null != _posEmo13)
        {
            GameObject.Destroy(_posEmo13);
        }
        _posEmo13 = null;

        if (_eye02Tw != null)
        {
            _eye02Tw.Clear();
        }
        _eye02Tw = null;

        if (_eye01Tw != null)
        {
            _eye01Tw.Clear();
        }
        _eye01Tw = null;

        if (null != _go)
        {
            GameObject.Destroy(_go);
        }
        _go = null;

        if (_emotions != null)
        {
            for (int i = 0; i < _emotions.Length; i++)
            {
                _emotions[i] = null;
            }
        }
        _emotions = null;

        if (null != _goPanel)
        {
            GameObject.Destroy(_goPanel);
        }
        _goPanel = null;
    }

    /// <summary>
    /// deltaTime is in seconds and is counted as milliseconds. At 60 fps each frame adds about 16.7
    /// ms, so a wait of 1200 ms fires EyeCatch after about 72 frames. Counting only happens while
    /// the face parts are hidden, so after Face shows them blinking pauses until EyeCatch is called
    /// again.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (null == _faceParts || null == _eye01Anm[0])
        {
            return;
        }

        if (_faceParts.activeSelf == false && _eyeCatchFinished == true)
        {
            _elapsedTime += deltaTime * 1000f;
            if (_nextEyeCahtchStart <= _elapsedTime)
            {
                EyeCatch();
            }
        }
    }

    /// <summary>
    /// 立ち絵表示状態チェック用メソッド
    /// </summary>
    public bool IsShow()
    {
        return _goPanel.activeSelf;
    }

    /// <summary>
    /// 立ち絵表示状態切り替え
    /// </summary>
    public void Show(bool hide = false)
    {
        // The parameter is inverted: Show() or Show(false) shows the panel, and Show(true) hides
        // it.
        _goPanel.SetActive(!hide);
    }

    public void SetParent(Transform parent)
    {
        _goPanel.transform.SetParent(parent, false);
    }
    public void SetPosition(Vector3 postion)
    {
        _goPanel.transform.localPosition = postion;
    }

    public Vector3 GetLocalPosition()
    {
        return _goPanel.transform.localPosition;
    }
    public Vector3 GetPosition()
    {
        return _goPanel.transform.position;
    }

    public void SetScale(Vector3 scale)
    {
        _goPanel.transform.localScale = scale;
    }

    public void PlayMove(Vector3 to, float duration)
    {
        // Only x is considered, and in world space. Example: moving from x 0 to x 3 over 1 s gives
        // _velocity 3. A duration of 0 makes CharMove return false at once.
        _left2Right = to.x < _goPanel.transform.position.x ? false : true;
        float distance = Mathf.Abs(to.x - _goPanel.transform.position.x);
        _velocity = distance / duration;

        _duration = duration;
        _elapsedDeltaTime = 0.0f;
    }

    public bool CharMove(float deltaTime)
    {
        if (_elapsedDeltaTime >= _duration)
        {
            return false;
        }

        // Speed follows half a sine wave scaled by 1.5, so it is 0 at the start and end and 1.5
        // times the average at the middle. Integrated over the duration this covers about 1.5·2/π
        // ≈ 0.955 of the distance, so the final x need not equal the target.
        float radian = (_elapsedDeltaTime / _duration) * Mathf.PI;
        float sin = Mathf.Sin(radian);
        float velocity = _velocity * 1.5f * sin;
        float speed = velocity * deltaTime;
        // Elapsed time is advanced after the speed is computed, so the first call moves by sin(0)
        // = 0.
        _elapsedDeltaTime += deltaTime;

        speed = _left2Right ? speed : speed * -1;

        _goPanel.transform.position = new Vector3(
                                          _goPanel.transform.position.x + speed,
                                          _goPanel.transform.position.y,
                                          _goPanel.transform.position.z
                                      );
        // True while the move continues, so a caller can call this every frame until it returns
        // false.
        return true;
    }

    /// <summary>
    /// 表情変化
    /// </summary>
    /// <param name="emotionId">Emotion identifier.</param>
    /// <param name="flip">If set to <c>true</c> flip.</param>
    /// <param name="stop">If set to <c>true</c> stop.</param>
    public void PlayEmotion(int emotionId, bool flip = false, bool stop = false)
    {
        // emotionId is 1-based. With stop set, no reparenting happens and flipType stays 0, so the
        // emotion is stopped at its current anchor.
        if (_emotions == null)
        {
            return;
        }

        int flipType = 0;
        if (!stop)
        {
            //反転処理
            ChangeFlip(emotionId, flip);
            if (flip)
            {
                flipType = GetFlipType(emotionId);
            }
        }
        _emotions[emotionId - 1].Show(flipType, stop);
    }

    /// <summary>
    /// 表情変化チェック
    /// </summary>
    /// <returns><c>true</c>, if play emotion was ised, <c>false</c> otherwise.</returns>
    /// <param name="emotionId">Emotion identifier.</param>
    public bool IsPlayEmotion(int emotionId)
    {
        if (_emotions == null)
        {
            return false;
        }
        // Same 1-based id as PlayEmotion; an id of 0 or past the array throws.
        return _emotions[emotionId - 1].IsShow();
    }

    /// <summary>
    /// すべての表情を停止
    /// </summary>
    public void StopAllEmotion()
    {
        if (_emotions == null)
        {
            return;
        }
        // Only emotions currently shown are stopped, each with flip type 0.
        for (int i = 0; i < _emotions.Length; i++)
        {
            if (_emotions[i].IsShow())
            {
                _emotions[i].Show(0, true);
            }
        }
    }

    public Vector2 GetSize()
    {
        // Width and height of the cloned portrait sprite, not of the panel.
        UISprite sprite = _go.GetComponent<UISprite>();
        return new Vector2(sprite.width, sprite.height);
    }

    /// <summary>
    /// Handed to every emotion by SetEmotion as its user callback and does nothing.
    /// </summary>
    void CallBack()
    {
    }

    /// <summary>
    /// 表情切替
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void Face(int id)
    {
        // Face mode is multi when either of the two member slots of this character holds a
        // non-zero id.
        bool multi = false;
        for (int i = 0; i < 2; i++)
        {
            byte memberId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_member(_characterId, i);
            if (memberId != 0)
            {
                multi = true;
                break;
            }
        }
      
        if (multi)
        {
            //メンバーがセットされている場合
            //メイン顔
            byte memberId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_member(_characterId, 0);
            int no = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(memberId);
            if (0 != memberId && null != _faceSprite && null != _faceParts)
            {
                // Example: uid 5 and id 3 give the sprite name Chr005_Stand_Face03.
                _faceSprite.spriteName = string.Format("Chr{0:D3}_Stand_Face{1:D2}", no, id);
                _faceParts.SetActive(true);
            }
         
            //サブ顔
            memberId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_member(_characterId, 1);
            no = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(memberId);
            if (0 != memberId && null != _subFaceSprite && null != _subFaceParts)
            {
                _subFaceSprite.spriteName = string.Format("Chr{0:D3}_Stand_Face{1:D2}", no, id);
                _subFaceParts.SetActive(true);
            }
        }
        else
        {
            //通常
            int no = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(_characterId);
            _faceSprite.spriteName = string.Format("Chr{0:D3}_Stand_Face{1:D2}", no, id);
            _faceParts.SetActive(true);
        }

        //目パチを強制終了する
        Eye01Catch(true);
        Eye02Catch(true);
    }

    /// <summary>
    /// With stop set, every set 1 tween is disabled at factor 1 and its objects are hidden.
    /// Otherwise the objects are shown and each tween is rewound and played forward. Main objects
    /// are not null-checked because Create requires both.
    /// </summary>
    void Eye01Catch(bool stop = false)
    {
        if (stop)
        {
            //アニメーション強制終了
            for (int i = 0; i < _eye01Tw.Count; i++)
            {
                UITweener _target = _eye01Tw[i];
                _target.enabled = false;
                _target.tweenFactor = 1;
            }

            //目パチオブジェクトを非表示
            for (int i = 0; i < _eye01Anm.Length; i++)
            {
                _eye01Anm[i].SetActive(false);
            }
          
            for (int i = 0; i < _eye01SubAnm.Length; i++)
            {
                if (null != _eye01SubAnm[i])
                {
                    _eye01SubAnm[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < _eye01SubAnm.Length; i++)
            {
                if (null != _eye01SubAnm[i])
                {
                    _eye01SubAnm[i].SetActive(true);
                }
            }
          
            for (int i = 0; i < _eye01Anm.Length; i++)
            {
                _eye01Anm[i].SetActive(true);
            }

            for (int i = 0; i < _eye01Tw.Count; i++)
            {
                UITweener _target = _eye01Tw[i];
                _target.enabled = true;
                _target.ResetToBeginning();
                _target.PlayForward();
            }
        }
    }

    /// <summary>
    /// Same as Eye01Catch for blink set 2, with null checks on every object because the whole set
    /// is optional.
    /// </summary>
    void Eye02Catch(bool stop = false)
    {
        if (stop)
        {
            for (int i = 0; i < _eye02Tw.Count; i++)
            {
                UITweener _target = _eye02Tw[i];
                _target.enabled = false;
                _target.tweenFactor = 1;
            }
          
            for (int i = 0; i < _eye02Anm.Length; i++)
            {
                if (null != _eye02Anm[i])
                {
                    _eye02Anm[i].SetActive(false);
                }
            }
         
            for (int i = 0; i < _eye02SubAnm.Length; i++)
            {
                if (null != _eye02SubAnm[i])
                {
                    _eye02SubAnm[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < _eye02SubAnm.Length; i++)
            {
                if (null != _eye02SubAnm[i])
                {
                    _eye02SubAnm[i].SetActive(true);
                }
            }
          
            for (int i = 0; i < _eye02Anm.Length; i++)
            {
                if (null != _eye02Anm[i])
                {
                    _eye02Anm[i].SetActive(true);
                }
            }
          
            for (int i = 0; i < _eye02Tw.Count; i++)
            {
                UITweener _target = _eye02Tw[i];
                _target.enabled = true;
                _target.ResetToBeginning();
                _target.PlayForward();
            }
        }
    }

    /// <summary>
    /// 目パチ開始
    /// </summary>
    public void EyeCatch()
    {
        // Integer Random.Range excludes the upper bound, giving 0, 1 or 2. Set 2 is chosen only
        // for 1, about one time in three, and only when it has an object, and the other set is
        // stopped first.
        int no = Random.Range(0, 3);
        if (no == 1 && (null != _eye02Anm[0] || null != _eye02Anm[1]))
        {
            Eye01Catch(true);
            Eye02Catch(false);
        }
        else
        {
            Eye02Catch(true);
            Eye01Catch(false);
        }
        // Cleared so Update stops counting until a set 1 tween reports its finish.
        _eyeCatchFinished = false;

        //顔スプライトをHideにして目パチ開始
        _faceParts.SetActive(false);
        if (null != _subFaceParts)
        {
            _subFaceParts.SetActive(false);
        }
    }

    void EyeCatchFinished()
    {
        // Both main set 1 tweeners call this, so only the first finish of a blink resets the
        // timer.
        if (_eyeCatchFinished)
        {
            return;
        }
        _eyeCatchFinished = true;
        _elapsedTime = 0.0f;
        // Float Random.Range gives 0 to 2 s, stored in ms: a roll of 0.75 waits 750 ms.
        _nextEyeCahtchStart = Random.Range(0f, 2f) * 1000; //次の瞬きアニメまでの待ち時間
    }

    /// <summary>
    /// 色設定
    /// </summary>
    /// <param name="_color">Color.</param>
    public void SetCharacterColor(Color _color)
    {
        // Body, face and sub-face sprites get the same tint, skipping any that Create did not
        // find.
        if (null != _charaSprite)
        {
            _charaSprite.color = _color;
        }
        if (null != _faceSprite)
        {
            _faceSprite.color = _color;
        }
        if (null != _subFaceSprite)
        {
            _subFaceSprite.color = _color;
        }
    }

    /// <summary>
    /// 人物パネルのDepthを増分させる
    /// </summary>
    /// <param name="depth">Depth.</param>
    public void AddDepth(int depth)
    {
        if (null != _goPanel)
        {
            // The offset is added to the stored base each time, so calls do not accumulate: with
            // base 5, AddDepth(2) twice leaves depth 7.
            UIPanel _UIPanel = _goPanel.GetComponent<UIPanel>();
            _UIPanel.depth = _panelDepth + depth;
        }
    }

    /// <summary>
    /// 人物パネルのDepthをリセットする
    /// </summary>
    public void ResetDepth()
    {
        if (null != _goPanel)
        {
            UIPanel _UIPanel = _goPanel.GetComponent<UIPanel>();
            _UIPanel.depth = _panelDepth;
        }
    }
    #endregion
}
