/*
 * Plays a pooled tap effect wherever the screen is tapped, positioned through the UI camera.
 * CreateInstance builds the single manager object and calls Initialize, which queues a setup
 * coroutine on TaskWorker. The coroutine waits for the tap effect asset bundle, creates the first
 * effect and finds the camera, and only then turns tapping on. Each frame, Update checks that flag
 * and TapEffet reuses a stopped effect or adds a new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using brivovio;

using Effect;

/// <summary>
/// タップエフェクトの管理.
/// </summary>
public class TapManager : TBsingletonMonoBehaviour<TapManager>
{

	Camera _camera;                                     // UIカメラ
    bool _initilized;                               // 初期化を済ませているかどうか
    bool _tapActive;                                    // エフェクト発動フラグ
	/// <summary>
	/// The pool only grows: an effect is reused once IsStoped reports it finished, and none is ever
	/// removed.
	/// </summary>
	List<Tap00Effect> _effects = new List<Tap00Effect>(); 	// エフェクトの配列

    public static TapManager CreateInstance ()
    {
        if (TapManager.InstanceExist() == false) {
            GameObject go = new GameObject (typeof(TapManager).ToString ());
            TapManager sys = go.AddComponent<TapManager> ();
            sys.Initialize ();
            return sys;
        } else {
            return TapManager.Instance;
        }
    }
    /// <summary>
    /// シングルトン対応メソッド.
    /// </summary>
    void Awake ()
    { 
        // Awake runs inside AddComponent, before Initialize. A component that is not the
        // registered Instance removes itself; the kept one is parented under the UI root so the
        // effects live in UI space.
        if (this != TapManager.Instance) {
            Destroy (this);
            return;
        }
        gameObject.transform.parent = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot ().transform;
        gameObject.transform.localScale = TBUnityUtility.Vector3One;
    }
    /// <summary>
    /// 初期設定CoRoutine.
    /// </summary>
    /// <returns>The setup coroutine.</returns>
    IEnumerator InitialSetupCoroutine ()
    {

		// エフェクト用のファイルのロード
		AssetBundleFileHandle abfHandle =
			TBsingleton<AssetBundleFileManager>.Instance.Load(AssetBundleFileConfig._efTap);
		int error = (int)AssetBundleFileManager.RESULT.None;
		// Polls once per frame until the bundle reports it is loaded.
		while (false == TBsingleton<AssetBundleFileManager>.Instance.IsLoaded(AssetBundleFileConfig._efTap, out error))
		{
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// エフェクトの作成
		_effects.Add (new Tap00Effect (this.gameObject.transform));

		// 座標補正用のカメラ取得
		UIRoot uiRoot = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot ();
		_camera = TBmonoBehaviour.SearchAssignPass<Camera> (uiRoot.transform, "Camera");

		// アップデート用のフラグを準備してScene開始
        _initilized = true;
		// Enabled last, after _camera is assigned, because TapEffet converts each tap through
		// _camera.
		_tapActive = true;
    }

    void Update ()
    {
		// Sceneによってエフェクトの発動可否を判定
		if (_tapActive){

			// タップ状態かどうか判定して発動
			TapEffet();
		}
    }

	void TapEffet()
	{
		// エフェクトの実行
		Vector2 tapped = new Vector2();
		// The position written into tapped is treated as a screen position by ScreenToWorldPoint
		// below.
		if (TBsingleton<TBinput>.Instance.GetTap(0, ref tapped)){

			// 停止中のエフェクトを探す
			Tap00Effect effect = null;
			for(int i = 0; i < _effects.Count; i++)
			{
				Tap00Effect e = _effects[i];
				// The first stopped effect is taken, so a new one is created only while every
				// pooled effect is still playing. Example: two quick taps during one playing
				// effect leave a pool of two.
				if (e.IsStoped()){
					effect = e;
					break;
				}
			}
			
			// 使用可能なエフェクトが存在しない場合、新しく作成して追加
			if(effect == null){
				effect = new Tap00Effect(this.gameObject.transform);
				_effects.Add(effect);
			}
			
			// エフェクトの実行
			Vector3 localPos = _camera.ScreenToWorldPoint(new Vector3(tapped.x, tapped.y, 0));
			effect.PlayEffect(ref localPos);
		}
	}

    /// <summary>
    /// 初期化.
    /// </summary>
    bool Initialize ()
    {
        // Both flags start false, so Update does nothing until the coroutine finishes. The method
        // returns true without waiting for setup.
        _initilized = false;
		_tapActive = false;
        TBsingleton<TaskWorker>.Instance.AddTask (InitialSetupCoroutine (), false);
        return true;
    }

    public bool initilized {
        get{ return _initilized; }
    }
	
	/// <summary>
	/// タップエフェクトのアクティブ切り替え.
	/// </summary>
	public void SetActive(bool active)
	{
		// Enabling this before initilized is true lets TapEffet run while _camera is still unset.
		_tapActive = active;
	}
}
