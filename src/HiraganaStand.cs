/*
 * Wraps one karuta card: Create clones a prefab under its own hidden panel object, optionally adds
 * a click collider, and sorts the tweeners on the clone's child objects into loop and action
 * groups. Show toggles visibility and restarts the loops; TouchAction stops the loops and plays
 * the action tweens, and when an action tween finishes the loops resume and IsTouchAnimeFinished
 * becomes true. Create must run before Show, IsShow, SetParent, SetPosition, SetScale or the
 * animation methods, which use the objects it builds; Destory releases them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using brivovio;

/// <summary>
/// ひらがなかるた
/// </summary>
public class HiraganaStand {

    /// <summary>
    /// タッチアニメーション終了フラグ
    /// </summary>
    public bool IsTouchAnimeFinished { get; private set; }

    //かるたID
    int _characterId;

    //かるたの入っているパネル
    private GameObject _goPanel;

    /// <summary>本体</summary>
    private GameObject _go;

    /// <summary>本体のループ系UITweener</summary>
    private List<UITweener> _uiTwLoops;
    /// <summary>本体のアクション系UITweener</summary>
    private List<UITweener> _uiTwAction;

    /// <summary>タッチ時のコールバック</summary>
    private UnityEvent _onTouch = new UnityEvent();

    //アクセス
    public int chracterId { get { return _characterId; } }

    /// <summary>
    /// コンストラクター
    /// </summary>
    public HiraganaStand(int characterId)
    {
        _characterId = characterId;
    }

    /// <summary>
    /// 生成
    /// </summary>
    /// <param name="go">かるた</param>
    /// <param name="parent">親</param>
    /// <param name="collider">当たり判定をつけるかどうか</param>
    public void Create(GameObject go, Transform parent, bool collider = false)
    {
        //操作できるパネル生成
        _goPanel = new GameObject(this.ToString());
        _goPanel.SetLayer(8);
        _goPanel.transform.SetParent(parent, false);

        // 親がPanelの場合(暫定対処)
        UIPanel parentPanel = parent.gameObject.GetComponent<UIPanel>();
        // Looks one level up when the parent itself carries no UIPanel.
        if (null == parentPanel)
        {
            parentPanel = parent.gameObject.transform.parent.gameObject.GetComponent<UIPanel>();
        }

        if (null != parentPanel)
        {
            // 1階層分深い Panel生成
            UIPanel newPanel = _goPanel.AddComponent<UIPanel>();
            // One depth above the found panel so the card draws over it; if no panel is found,
            // none is added.
            newPanel.depth = parentPanel.depth + 1;
        }


        //本体生成
        _go = GameObject.Instantiate(go) as GameObject;
        // Keeps the prefab's name instead of the "(Clone)" suffix Instantiate adds.
        _go.name = go.name; // 名前をかるたのやつに
        _go.transform.SetParent(_goPanel.transform, false);
        _go.transform.localScale = TBUnityUtility.Vector3One;


        //当たり判定生成
        if (collider)
        {
            //サイズ
            UISprite sprite = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "null_hiragana/hiragana");
            var boxcol = _goPanel.AddComponent<BoxCollider>();
            // The collider takes the sprite's width and height with zero depth.
            boxcol.size = new Vector3((float)sprite.width, (float)sprite.height, 0);
            //タッチ
            var trigger = _goPanel.AddComponent<UIEventTrigger>();
            // Clicks go through OnTouch so SetTouchCallback can swap the listener later without
            // touching the trigger.
            EventDelegate.Set(trigger.onClick, this.OnTouch);
        }

        //いっぱいUITweenerくっつけてるので全ffにして（ループはタウリされるまで再生し続ける．アニメーションのは終わったらffに）
        GameObject[] children = _go.GetChildren();
        if (children != null)
        {
            //初期化
            _uiTwLoops = new List<UITweener>();
            _uiTwAction = new List<UITweener>();
            int length = children.Length;
            for (int i = 0; i < length; i++)
            {
                UITweener[] uitw = children[i].GetComponents<UITweener>();
                if (uitw != null)
                {
                    int lengthj = uitw.Length;
                    for (int j = 0; j < lengthj; j++)
                    {
                        //UITweenerを取得
                        UITweener uiTwTemp = uitw[j];
                        //とりあえず無効化
                        uiTwTemp.enabled = false;
                        //時間のスケールは0になりうるのでそのことは無視
                        uiTwTemp.ignoreTimeScale = false;
                        //リセット
                        uiTwTemp.tweenFactor = 1.0f;

                        // Only groups 0 and 11 are kept; tweeners in other groups stay disabled
                        // and are never driven by this class.
                        switch (uiTwTemp.tweenGroup)
                        {
                            case 0: //ループ系
                                _uiTwLoops.Add(uiTwTemp);
                                break;
                            case 11: //アクション系
                                // Every action tween gets this callback, so with several action
                                // tweens TouchAnimFinished runs once per tween and the loops
                                // resume on the first.
                                uiTwTemp.SetOnFinished(this.TouchAnimFinished);
                                _uiTwAction.Add(uiTwTemp);
                                break;
                        }
                    }
                }
            }
        }

        // Starts hidden until Show is called.
        _goPanel.SetActive(false);
    }

    private void OnTouch()
    {
        _onTouch.Invoke();
    }

    /// <summary>
    /// タッチ時のコールバック設定
    /// </summary>
    /// <param name="callback"></param>
    public void SetTouchCallback(UnityAction callback)
    {
        // Replaces rather than adds, so at most one callback is active; null just clears it.
        _onTouch.RemoveAllListeners();
        if (callback != null)
        {
            _onTouch.AddListener(callback);
        }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public void Destory()
    {
        // After this the lists are null, so Show and the animation methods must not be called
        // again.
        if (_uiTwAction != null) { _uiTwAction.Clear(); }
        _uiTwAction = null;

        if (_uiTwLoops != null) { _uiTwLoops.Clear(); }
        _uiTwLoops = null;

        if (null != _go) { GameObject.Destroy(_go); }
        _go = null;

        if (null != _goPanel) { GameObject.Destroy(_goPanel); }
        _goPanel = null;
    }

    public bool IsShow()
    {
        // Reads only the panel's own active flag, not whether its parents are active.
        return _goPanel.activeSelf ;
    }
    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="hide">非表示にするかどうか</param>
    public void Show(bool hide = false)
    {
        // With hide true the panel is deactivated and loop tweens disabled; action tweens are
        // stopped either way, cancelling any touch animation in progress.
        _goPanel.SetActive(!hide);

        //アクション系はとめて
        int length = _uiTwAction.Count;
        for (int i = 0; i < length; i++)
        {
            UITweener uiTwTemp = _uiTwAction[i];
            uiTwTemp.enabled = false;
        }

        //ループ系は表示時に最初から再生
        length = _uiTwLoops.Count;
        for (int i = 0; i < length; i++)
        {
            UITweener uiTwTemp = _uiTwLoops[i];
            uiTwTemp.enabled = !hide;
            if (!hide)
            {
                // Resetting before PlayForward makes the loops start over each time the card is
                // shown.
                uiTwTemp.ResetToBeginning();
                uiTwTemp.PlayForward();
            }
        }
    }

    /// <summary>
    /// 親設定
    /// </summary>
    /// <param name="parent"></param>
    public void SetParent(Transform parent)
    {
        _goPanel.transform.SetParent(parent, false);
    }

    /// <summary>
    /// 位置設定
    /// </summary>
    /// <param name="postion"></param>
    public void SetPosition(Vector3 postion)
    {
        _goPanel.transform.localPosition = postion;
    }

    /// <summary>
    /// 大きさ
    /// </summary>
    /// <param name="scale"></param>
    public void SetScale(Vector3 scale)
    {
        _goPanel.transform.localScale = scale;
    }


    /// <summary>
    /// かるたが自動で動く処理をループ系から移行する．
    /// </summary>
    public void TouchAction()
	{
        // Cleared here and set again by TouchAnimFinished, so callers can poll it to wait for the
        // touch animation.
        IsTouchAnimeFinished = false;
		SoundManager.Instance.PlaySE(10);
		int lengthj = _uiTwLoops.Count;
		for(int j=0; j<lengthj; j++)
		{
			//ループ系は終了
			UITweener uiTwTemp = _uiTwLoops[j];
			uiTwTemp.enabled = false;
		}
		
		//アクション系を起動
		int length = _uiTwAction.Count;
		for(int i=0; i<length; i++)
		{
			//アクション系動かす
			UITweener uiTwTemp = _uiTwAction[i];
			uiTwTemp.enabled = true;
			uiTwTemp.ResetToBeginning();
			uiTwTemp.PlayForward();
		}
	}

    /// <summary>
    /// アクション系が終わったらループ系に戻す．
    /// </summary>
    public void HomeAction()
	{
		int lengthj = _uiTwLoops.Count;
		for(int j=0; j<lengthj; j++)
		{
			//ループ系を再開
			UITweener uiTwTemp = _uiTwLoops[j];
			uiTwTemp.enabled = true;
            // No reset here, so the loops carry on from where TouchAction disabled them.
            uiTwTemp.PlayForward();

		}
	}

    /// <summary>
    /// タッチアニメーション終了
    /// </summary>
    private void TouchAnimFinished()
    {
        IsTouchAnimeFinished = true;
        HomeAction();
    }
}
