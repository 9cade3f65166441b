/*
 * Owns the persistent UI root, the mask panel and the mask quad, and turns input events that no
 * other UI object handles into C# events. CreateInstance makes the single object. Its Awake makes
 * it NGUI's fall-through receiver and keeps it across scene loads. Initialize starts three asset
 * bundle loads and queues a coroutine that waits for all of them, builds or adopts the UIRoot, and
 * creates the mask objects. Until that coroutine finishes, initialized is false, GetUIRoot returns
 * null and the mask setters do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using brivovio;

public class UIRootPanelManager : TBsingletonMonoBehaviour<UIRootPanelManager>
{
    GameObject _rootGO;                         // ルートGO
    UIRoot _uiRoot;                             // UIルート
    GameObject _maskCamera;                     // マスク用のカメラ
    /// <summary>
    /// The quad is created outside the root with its own DontDestroyOnLoad, so it persists apart
    /// from _rootGO.
    /// </summary>
    GameObject _maskQuad;                       // マスク用のQuad（カメラにも依存する）

    bool _initilized;	// 初期化を済ませているかどうか
    /// <summary>
    /// Cleared in OnPress when a pinch ends and read through IsRunningPinch.
    /// </summary>
    bool _isRunningPinch; // ピンチイベントを起こしているかどうか
    bool _isRunningDrag;
    bool _isPressing;

	/// マスク表示の状態を切り替える
	public bool EnableMaskQuad
	{
		set
		{
			// Before setup creates the quad, this setter does nothing, so a value set too early is
			// lost.
			if(null != _maskQuad)
			{
				_maskQuad.SetActive(value);
			}
		}
	}

    public static UIRootPanelManager CreateInstance ()
    {
        if (UIRootPanelManager.InstanceExist() == false) {
            GameObject go = new GameObject (typeof(UIRootPanelManager).ToString ());
            UIRootPanelManager sys = go.AddComponent<UIRootPanelManager> ();
            sys.Initialize ();
            return sys;
        } else {
            return UIRootPanelManager.Instance;
        }
    }

    void Awake ()
    { 
        // A duplicate removes only this component, leaving its GameObject in place.
        if (this != UIRootPanelManager.Instance) {
            Destroy (this);
            return;
        }
        // NGUI sends any event that hits no UI object to the fall-through object, which is how
        // OnPress, OnSelect, OnClick and OnDoubleClick below receive input.
        UICamera.fallThrough = gameObject;
        DontDestroyOnLoad (gameObject);
    }

    IEnumerator InitialSetupCoroutine ()
    {
        int errorno = (int)AssetBundleFileManager.RESULT.None;

        // 各Prefabの読み込み完了まで待機
        while (TBsingleton<AssetBundleFileManager>.Instance.IsLoaded(AssetBundleFileConfig._uiRootAsset, out errorno) == false) {
            // The three loads started in Initialize are awaited one after another, with each poll
            // waiting until the end of a frame.
            yield return TBUnityUtility.WaitForEndOfFrame;
        }
        while (TBsingleton<AssetBundleFileManager>.Instance.IsLoaded(AssetBundleFileConfig._uiMaskPanelAsset, out errorno) == false) {
            yield return TBUnityUtility.WaitForEndOfFrame;
        }
        while (TBsingleton<AssetBundleFileManager>.Instance.IsLoaded(AssetBundleFileConfig._uiMaskAsset, out errorno) == false) {
            yield return TBUnityUtility.WaitForEndOfFrame;
        }

        // UIルート作成
        GameObject rootPrefab = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject> (AssetBundleFileConfig._uiRootAsset);
        // 元々シーン上に存在する場合は座標が狂うので複製して必ず1つにします。
		if (GameObject.Find ("UIRoot") == null)
		{
			// A root is instantiated only when the scene has no object named UIRoot; otherwise the
			// existing one is adopted, so no second root is made.
			_rootGO = GameObject.Instantiate (rootPrefab) as GameObject;
			_rootGO.name = rootPrefab.name;
		}
		else
		{
			_rootGO = GameObject.Find("UIRoot");
		}
		
        // Parenting under this DontDestroyOnLoad object carries the root across scene loads.
        _rootGO.transform.parent = this.gameObject.transform;
        _uiRoot = _rootGO.GetComponent<UIRoot> ();

        // マスクパネル作成
        GameObject maskPanelPrefab = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject> (AssetBundleFileConfig._uiMaskPanelAsset);
        GameObject maskPanel = GameObject.Instantiate (maskPanelPrefab) as GameObject;
        maskPanel.name = maskPanelPrefab.name;
        // With worldPositionStays false, the mask panel keeps the prefab's local layout under the
        // root.
        maskPanel.transform.SetParent (_uiRoot.transform, false);

        // マスククアッド作成
        GameObject maskQuadPrefab = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject> (AssetBundleFileConfig._uiMaskAsset);
        _maskQuad = GameObject.Instantiate (maskQuadPrefab) as GameObject;
        _maskQuad.name = maskQuadPrefab.name;
        // The quad has no parent here, so it needs its own DontDestroyOnLoad to survive scene
        // loads.
        GameObject.DontDestroyOnLoad(_maskQuad);
        UI.AutoScaleQuad scaleQuad = _maskQuad.GetComponent<UI.AutoScaleQuad> ();

        // MaskCameraはおまけなのでFindで検索してこちらに追加します。
        _maskCamera = GameObject.Find("MaskCamera");
        // When no MaskCamera exists, the quad's _targetCamera keeps whatever value the prefab set.
        if(null != _maskCamera)
        {
            // The mask camera starts disabled; SetMaskCameraActive switches it on.
            _maskCamera.SetActive(false);
            scaleQuad._targetCamera = _maskCamera.GetComponent<Camera> ();
        }

        // Set only after every object above exists, so a true value means GetUIRoot and the mask
        // members are ready.
        _initilized = true;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    bool Initialize ()
    {
        _initilized = false;

        // 各Prefabの読み込み開始
        TBsingleton<AssetBundleFileManager>.Instance.Load (AssetBundleFileConfig._uiRootAsset);
        TBsingleton<AssetBundleFileManager>.Instance.Load (AssetBundleFileConfig._uiMaskPanelAsset);
        TBsingleton<AssetBundleFileManager>.Instance.Load (AssetBundleFileConfig._uiMaskAsset);

        TBsingleton<TaskWorker>.Instance.AddTask (InitialSetupCoroutine (), false);
        return true;
    }

    public bool initialized {
        get{ return _initilized; }
    }

    public UIRoot GetUIRoot ()
    {
        return _uiRoot;
    }

    /// <summary>
    /// UIカメラの背景色を設定.
    /// </summary>
    /// <param name="color">背景色</param>
    public void SetCameraColor(Color color)
    {
        // The ClearCamera child is searched on every call and _uiRoot must already exist, so this
        // works only after setup.
        Camera uiRootCamera = TBmonoBehaviour.SearchAssignPass<Camera>(_uiRoot.transform, "ClearCamera");
        uiRootCamera.backgroundColor = color;
    }

    /// <summary>
    /// Maskカメラの有効化を設定
    /// </summary>
    /// <param name="active">カメラを有効化したいならtrue</param>
    public void SetMaskCameraActive(bool active)
    {
        if((null != _maskCamera))
        {
            _maskCamera.SetActive(active);
        }
    }

    /// <summary>
    /// ピンチイベント中かどうか
    /// </summary>
    /// <returns>
    ///   <c>true</c> ピンチ中; otherwise, <c>false</c>.
    /// </returns>
    public bool IsRunningPinch
    {
        get{ 
            return _isRunningPinch;
        }
    }

    public bool IsRunningDrag
    {
        get{
            return _isRunningDrag;
        }
    }

    public bool IsPressing
    {
        get{
            return _isPressing;
        }
    }

    #region Event

    //! { \addtogroup UIRootPanelManager関連
    //! @{

    /// プレスイベントを登録
    public event System.Action<bool> onPress = (a) => { };
    /// プレス開始時
    public event System.Action onPressStart = () => { };
    /// プレス終了時
    public event System.Action onPressEnd = () => { };
    /// 汎用セレクトイベントを登録
    public event System.Action<bool> onSelect = (a) => { };
    /// クリック時イベントを登録
    public event System.Action onClick = () => { };
    /// ダブルクリック時イベント登録
    public event System.Action onDoubleClick = () => { };
    /// ドラッグ開始時イベント登録
    public event System.Action onDragStart = () => { };
    /// ドラッグ完了時イベント登録
    public event System.Action onDragEnd = () => { };
    /// ドラッグ中イベント登録
    public event System.Action<Vector2> onDrag = (a) => { };
    /// ドラッグOverイベント登録
    public event System.Action<GameObject> onDragOver = (a) => { };
    /// ドラッグOutイベント登録
    public event System.Action<GameObject> onDragOut = (a) => { };
    /// ピンチイベント登録
    public event System.Action<float> onPinch = (a) => { };
    /// ピンチ開始時イベント登録
    public event System.Action onPinchStart = () => { };
    /// ピンチ完了時イベント登録
    public event System.Action onPinchEnd = () => { };

    //! @}

    #endregion

    #region UICameraHandler

    void OnPress (bool pressed)
    {
        // The pressed state is stored before any handler runs, so a handler that reads IsPressing
        // sees the new value.
        _isPressing = pressed;

        // Every event starts with an empty handler, so these calls need no null check when there
        // are no subscribers. onPress fires before onPressStart or onPressEnd.
        onPress (pressed);

        if (pressed) {
            onPressStart ();
        } else {
            onPressEnd ();

            // Pinch確認
            if (_isRunningPinch && 2 > UICamera.CountInputSources ()) {
                // A pinch ends on release only when fewer than two input sources remain; for
                // example, lifting one of three fingers keeps it running.
                _isRunningPinch = false;
                onPinchEnd ();
            }
        }
    }

    void OnSelect (bool selected)
    {
        // Selection, click and double-click are forwarded to subscribers unchanged.
        onSelect (selected);
    }

    void OnClick ()
	{
        onClick ();
    }

    void OnDoubleClick ()
    {
        onDoubleClick ();
    }

    #endregion
}
