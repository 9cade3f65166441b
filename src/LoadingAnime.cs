using System;
using System.Collections;
using System.Collections.Generic;
using brivovio;
using UnityEngine;

/// <summary>
/// Loading anime.
/// </summary>
public class LoadingAnime : TBsingletonMonoBehaviour<LoadingAnime>
{
    /// <summary>
    /// The _panel.
    /// </summary>
    private UI.sys_downloadPnl _panel;

    /// <summary>
    /// The tips panel L.
    /// </summary>
    private UI.sys_TipsPnl_L _tipsPnlL;

    /// <summary>
    /// The tips panel R.
    /// </summary>
    private UI.sys_TipsPnl_R _tipsPnlR;

    /// <summary>
    /// The _initilized.
    /// </summary>
    private bool _initilized;


    /// <summary>
    /// The tips name.
    /// </summary>
    private string _tipsName;

    /// <summary>
    /// The tips message strings.
    /// </summary>
    private string[] _tipsMessages;

    /// <summary>
    /// The index control.
    /// </summary>
    private int _tipsMessageIndex;

    /// <summary>
    /// The chr082 tap voice value.
    /// </summary>
    private static string[] _chr082TapVoices =
    {
        AssetBundleFileConfig._voChr082snr07,
        AssetBundleFileConfig._voChr082snr08,
        AssetBundleFileConfig._voChr082snr20
         ,
    };

    /// <summary>
    /// The chr083 tap voice value.
    /// </summary>
    private static string[] _chr083TapVoices =
    {
        AssetBundleFileConfig._voChr083snr07,
        AssetBundleFileConfig._voChr083snr08,
        AssetBundleFileConfig._voChr083snr20
         ,
    };


    /// <summary>
    /// Tips Messages ID.
    /// </summary>
    private static ushort[] _tipsMessageIds = new ushort[]
    {    
        73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 4698, 4699, 
        4700, 4701, 4702, 4703, 657, 665, 668, 669, 673, 682,
        694, 696, 698, 702, 704, 1488, 1489, 1491,
    };
    /// <summary>
    /// Creates the instance.
    /// </summary>
    /// <returns>The instance.</returns>
    public static LoadingAnime CreateInstance()
    {
        // Setup continues in a coroutine, so the returned instance reports initialized as false
        // until all three bundles are loaded. The panels are null until then.
        if (!InstanceExist())
        {
            GameObject obj = new GameObject(typeof(LoadingAnime).ToString());
            LoadingAnime instance = obj.AddComponent<LoadingAnime>();
            instance.Initialize();
            return instance;
        }
        else
        {
            return LoadingAnime.Instance;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // A duplicate removes only this component, not its GameObject.
        if (this != Instance)
        {
            Destroy(this);
            return;
        }

        // Setting parent keeps world scale, so local scale is reset to one under the UI root.
        gameObject.transform.parent = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform;
        gameObject.transform.localScale = TBUnityUtility.Vector3One;
    }

    /// <summary>
    /// Initialize coroutine.
    /// </summary>
    /// <returns>The setup coroutine.</returns>
    private IEnumerator InitialSetupCoroutine()
    {
        AssetBundleFileHandle abfHandle = TBsingleton<AssetBundleFileManager>.Instance.Load(AssetBundleFileConfig._uiDownloadPanel);
        AssetBundleFileHandle abfHandleTipsL = TBsingleton<AssetBundleFileManager>.Instance.Load(AssetBundleFileConfig._uiTipsL);
        AssetBundleFileHandle abfHandleTipsR = TBsingleton<AssetBundleFileManager>.Instance.Load(AssetBundleFileConfig._uiTipsR);
        // Waits until all three bundles are loaded, checking once per frame.
        while (!abfHandle.isLoaded() || !abfHandleTipsL.isLoaded() || !abfHandleTipsR.isLoaded())
        {
            yield return TBUnityUtility.WaitForEndOfFrame;
        }

        GameObject go = abfHandle.GetAsset<GameObject>();
        _panel = new global::UI.sys_downloadPnl();
        _panel.Create(go);
        _panel.SetParent(this.gameObject.transform);
        _panel.SetOnclickChar82(OnClickChar82);
        _panel.SetOnclickChar83(OnClickChar83);

        GameObject goTips = abfHandleTipsL.GetAsset<GameObject>();
        _tipsPnlL = new UI.sys_TipsPnl_L();
        _tipsPnlL.Create(goTips);
        _tipsPnlL.SetParent(this.gameObject.transform);

        goTips = abfHandleTipsR.GetAsset<GameObject>();
        _tipsPnlR = new UI.sys_TipsPnl_R();
        _tipsPnlR.Create(goTips);
        _tipsPnlR.SetParent(this.gameObject.transform);

        // Message 83 is the balloon title shared by both tips panels.
        _tipsName = TBsingleton<MessageManager>.Instance.GetMessage(83);
        // Tip texts are resolved once, in the same order as _tipsMessageIds.
        _tipsMessages = new string[_tipsMessageIds.Length];
        for (int i = 0; i < _tipsMessages.Length; i++)
        {
            _tipsMessages[i] = TBsingleton<MessageManager>.Instance.GetMessage(_tipsMessageIds[i]);
        }

        _initilized = true;
    }

    /// <summary>
    /// Initialize.
    /// </summary>
    /// <returns>Always <c>true</c>.</returns>
    private bool Initialize()
    {
        _initilized = false;
        TBsingleton<TaskWorker>.Instance.AddTask(InitialSetupCoroutine());
        return true;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="LoadingAnime"/> initialized.
    /// </summary>
    /// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
    public bool initialized
    {
        get { return _initilized; }
    }

    /// <summary>
    /// Shows or hides the loading panels.
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public void Show(bool show)
    {
        bool hide = !show;
        // Repeated show or hide requests do nothing while the panels are already in that state.
        if (!hide && IsShow())
        {
            return;
        }
        else if (hide && IsHide())
        {
            return;
        }

        // Panel Show methods take a hide flag, so true hides and false shows.
        _panel.Show(hide);
        if (hide)
        {
            if (_tipsPnlL.active)
            {
                _tipsPnlL.Show(hide);
            }

            if (_tipsPnlR.active)
            {
                _tipsPnlR.Show(hide);
            }
        }
        else
        {
            // Showing always refreshes the right panel with a new tip. The left panel appears only
            // after a tap on a character.
            _tipsPnlR.SetBalloonName(_tipsName);
            _tipsPnlR.SetTips(GetTipsMessage());
            if (!_tipsPnlR.active)
            {
                _tipsPnlR.Show(hide);
            }
        }
    }

    /// <summary>
    /// Determines whether this instance is show.
    /// </summary>
    /// <returns><c>true</c> if this instance is show; otherwise, <c>false</c>.</returns>
    public bool IsShow()
    {
        // Either tips panel being ready counts as shown.
        bool tipsReady = _tipsPnlR.ready ? true : _tipsPnlL.ready;
        return _panel.ready && tipsReady;
    }

    /// <summary>
    /// Determines whether this instance is hide.
    /// </summary>
    /// <returns><c>true</c> if this instance is hide; otherwise, <c>false</c>.</returns>
    public bool IsHide()
    {
        return !(_panel.active || _tipsPnlR.active || _tipsPnlL.active);
    }

    /// <summary>
    /// Sets the fill amoun.
    /// </summary>
    /// <param name="amount">Amount.</param>
    public void SetFillAmoun(float amount)
    {
        _panel.SetFillAmoun(amount);
    }

    /// <summary>
    /// Changes the type.
    /// </summary>
    /// <param name="type">Type.</param>
    public void ChangeType(UI.sys_downloadPnl.Type type)
    {
        _panel.ChangeType(type);
    }


    /// <summary>
    /// Gets the tips message.
    /// </summary>
    /// <returns>The tips message.</returns>
    private string GetTipsMessage()
    {
        // The integer Range excludes its upper bound, giving 0 to 29 for the 30 ids. A draw equal
        // to the last index moves up one, so the same tip is rarely shown twice in a row.
        int nextTipsIndex = UnityEngine.Random.Range(0, _tipsMessages.Length);
        if (_tipsMessageIndex == nextTipsIndex)
        {
            nextTipsIndex = nextTipsIndex + 1;
            nextTipsIndex = UnityEngine.Mathf.Clamp(nextTipsIndex, 0, _tipsMessages.Length - 1);
        }

        _tipsMessageIndex = nextTipsIndex;
        return _tipsMessages[nextTipsIndex];
    }

    /// <summary>
    /// Raises the click character08 event.
    /// </summary>
    private void OnClickChar82()
    {
        // Taps are ignored while any voice is still playing.
        if (TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayVoice())
        {
            return;
        }

        int index = UnityEngine.Random.Range(0, _chr082TapVoices.Length);
        TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(_chr082TapVoices[index]);

        _tipsPnlR.SetBalloonName(_tipsName);
        _tipsPnlR.SetTips(GetTipsMessage());
        // If the right panel is already up, only its text changes. Otherwise the left panel is
        // hidden and the right one is shown.
        if (_tipsPnlR.active)
        {
            return;
        }

        _tipsPnlL.Show(true);
        _tipsPnlR.Show(false);
    }

    /// <summary>
    /// Raises the click character08 event.
    /// </summary>
    private void OnClickChar83()
    {
        if (TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayVoice())
        {
            return;
        }

        int index = UnityEngine.Random.Range(0, _chr083TapVoices.Length);
        TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(_chr083TapVoices[index]);

        _tipsPnlL.SetBalloonName(_tipsName);
        _tipsPnlL.SetTips(GetTipsMessage());
        // Mirror of the 82 tap: the left panel gets the text, and if it is not yet shown it
        // replaces the right panel.
        if (_tipsPnlL.active)
        {
            return;
        }

        _tipsPnlR.Show(true);
        _tipsPnlL.Show(false);
    }
}
