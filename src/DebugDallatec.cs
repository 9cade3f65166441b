/*
 * Debug scene driver that brings up the system manager and master database, loads the three ink
 * bundles, then runs an ink brush inside the UI panel's clip area. Update advances a state machine
 * one step per frame: INIT creates the manager, PRE polls each prerequisite in turn and builds the
 * brush, and the brush states pass it the frame delta and draw rect. A right click requests an
 * erase, and the erase callback returns to BRUSH_STARTUP, so the brush cycle can repeat.
 */
using UnityEngine;
using brivovio;

public class DebugDallatec : TBmonoBehaviour
{
    /// <summary>
    /// 処理ステート
    /// </summary>
    private enum State
    {
        NONE = 0,
        INIT,//初期化
        PRE,//準備処理
        BRUSH_STARTUP,//刷毛起動
        BRUSH_UPDATE,//刷毛稼動
        BRUSH_CLEANUP,//刷毛隠蔽
		BRUSH_WAITCLEANUP,//刷毛隠蔽待ち
        END,//終了
    }
	
    private Camera _camera;
    private InkBrush               _inkBrush;
    private State                  _state;
    /// <summary>
    /// インクBrush, インクLine, インクReplaser assetbundlefileTypeID
    /// </summary>
    private static readonly int[] _inkLabels = { 151, 153, 155 };
    private bool _loading;

    /// <summary>
    /// Gui用デバックスキン
    /// </summary>
    public GUISkin _guiSkin;
    /// <summary>
    /// Full screen until PRE replaces it with the panel's clip area.
    /// </summary>
    private Rect _drawRect = new Rect(0, 0, Screen.width, Screen.height);

    /// <summary>
    /// 起動
    /// </summary>
    private void Start()
    {
        _state = State.INIT;
    }
  
    /// <summary>
    /// 毎フレーム
    /// </summary>
    private void Update()
    {
        float delta = Time.deltaTime;

        switch (_state)
        {
            case State.INIT:
                if (!TBsingletonMonoBehaviour<SystemManager>.InstanceExist())
                {
                    SystemManager.CreateInstance();
                }
                 _state = State.PRE;
                break;
            case State.PRE:
                if (TBsingletonMonoBehaviour<SystemManager>.Instance.IsInitialize())
                {
                    // The brush's prefabs are found by label through the master database, and
                    // come from the downloaded bundles.
                    if (!TBsingleton<TBDBManager>.Instance.Initialized())
                    {
                        // _loading makes Initialize run once, while PRE keeps breaking out here
                        // each frame until the database reports initialized.
                        if (!_loading) TBsingleton<TBDBManager>.Instance.Initialize();
                        _loading = true;
                        break;
                    }
                    // The accessor is assigned and the loads requested only on the first pass
                    // where it is still null; later frames just poll.
                    if (null == TBsingleton<AssetBundleFileManager>.Instance.assetBundleFileAccessor)
                    {
                        TBsingleton<AssetBundleFileManager>.Instance.assetBundleFileAccessor = TBsingleton<TBDBManager>.Instance._assetBundleFileAccessor;
                        foreach (int label in _inkLabels) TBsingleton<AssetBundleFileManager>.Instance.Load(label);
                    }
                    int errorno;
                    foreach (int label in _inkLabels)
                    {
                        // Returning leaves Update for this frame, so PRE is retried next frame
                        // until every label reports loaded.
                        if (!TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(label, out errorno)) return;
                    }
                    GameObject uiRoot = GameObject.Find("UI Root");
                    // Without a "UI Root" object the state stays in PRE and this lookup repeats
                    // each frame.
                    if (null != uiRoot)
                    {
                        UIRoot root = uiRoot.GetComponent<UIRoot>();
                        Transform camera = root.transform.Find("Camera");
                        _camera = camera.gameObject.GetComponent<Camera>();

                        Transform panel  = root.transform.Find("Panel");
                        UIPanel _panel = panel.gameObject.GetComponent<UIPanel>();
                        // z and w are the clip width and height, centred on the panel's local
                        // position, e.g. position (0,0) with 640 by 960 gives Rect(-320, -480,
                        // 640, 960).
                        float x = _panel.transform.localPosition.x - (_panel.baseClipRegion.z * 0.5f);
                        float y = _panel.transform.localPosition.y - (_panel.baseClipRegion.w * 0.5f);   
                        _drawRect = new Rect(x, y, _panel.baseClipRegion.z, _panel.baseClipRegion.w);

                        _inkBrush = new InkBrush();
                        _inkBrush.Create(_camera);
                        _state = State.BRUSH_STARTUP;
                    }
                }
                break;
            case State.BRUSH_STARTUP:
                // Start is polled each frame until it returns true, with the brush still updated
                // meanwhile.
                if (_inkBrush.Start())
                {
                    _state = State.BRUSH_UPDATE;
                }
                _inkBrush.Update(delta, _drawRect);
                break;
            case State.BRUSH_UPDATE:
                if (Input.GetMouseButtonDown(1))
                {
                    _state = State.BRUSH_CLEANUP;
                }
                _inkBrush.Update(delta, _drawRect);
                break;
            case State.BRUSH_CLEANUP:
                // If Erase returns false the brush goes back to normal updating; otherwise
                // FinishCleanup later moves the state on.
                if (!_inkBrush.Erase(1000.0f, this.FinishCleanup))
                {
                    _state = State.BRUSH_UPDATE;
                }
                else
                {
                    _state = State.BRUSH_WAITCLEANUP;
                }
                _inkBrush.Update(delta, _drawRect);
                break; 
            case State.BRUSH_WAITCLEANUP:
                // Updates continue here so the erase can progress until FinishCleanup fires.
                _inkBrush.Update(delta, _drawRect);
                break; 
            case State.END:
                break;
        }
    }

    /// <summary>
    /// 掃除終了
    /// </summary>
    private void FinishCleanup()
    {
        // Going back to BRUSH_STARTUP calls Start on the same InkBrush again, so the show and
        // erase cycle can repeat.
        _state = State.BRUSH_STARTUP;
    }

}
