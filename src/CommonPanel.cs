/*
 * Loads and builds a fixed set of shared panels, then routes show and state queries to them by
 * panel ID. CreateInstance initializes the singleton, which queues InitializeSetup on TaskWorker.
 * That coroutine takes each _resources entry in array order, waits for its asset bundle, builds
 * the panel from the loaded GameObject and records the ID-to-index mapping. It sets initialized
 * only after the last entry. Show, IsShow, IsHide and GetPanelInstance all index through _paneles,
 * so they need setup to have reached that panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using brivovio;

public class CommonPanel : TBsingleton<CommonPanel>
{

  public enum PanelID
  {
    SystemRankupShoka,
    SystemRankupKizuna,
  }

  private class PanelResource
  {
    public PanelID _id;
    public int _abLabel;
    public UI.PanelBase _panel;
    public PanelResource( PanelID id, int abLabel, UI.PanelBase panel )
    {
      _id = id;
      _abLabel = abLabel;
      _panel = panel;
    }
  }

  /// <summary>
  /// Maps each PanelID to its index in _resources; it is filled during setup, so looking up a panel
  /// that is not loaded yet throws KeyNotFoundException.
  /// </summary>
  private Dictionary<PanelID, int> _paneles;

  /// <summary>
  /// Each entry pairs an ID with the asset bundle label to load and the panel built from it; array
  /// order is load order.
  /// </summary>
  private PanelResource[] _resources =
  {
    new PanelResource( PanelID.SystemRankupShoka, 19,
					 new UI.OutGame.Rankup_shokaPnl() ),
    new PanelResource( PanelID.SystemRankupKizuna, 18,
					 new UI.OutGame.Rankup_kizunaPnl() ),

  };

	public static CommonPanel CreateInstance()
	{
    CommonPanel instance = CommonPanel.Instance;
    instance.Initialize();
    return instance;
	}
	
  /// <summary> 初期化されているか </summary>
    /// <returns> true:初期化完了 </returns>
	public bool initialized { get; private set; }
  	
  /// <summary> 初期化処理 </summary>
	private void Initialize()
	{
    _paneles = new Dictionary<PanelID, int>();

		initialized = false;
    TBsingleton<TaskWorker>.Instance.AddTask( InitializeSetup(), false );
	}

	/// <summary> 初期セットアップ </summary>
	private IEnumerator InitializeSetup() {

    for( int i = 0; i < _resources.Length; ++i ) {
      TBsingleton<AssetBundleFileManager>.Instance.Load(  _resources[ i ]._abLabel );

      int    errorno = 0;  //  ロードされてないORERRORの最初の値であって、エラーかどうかは判断してない
      // Polls once per frame until the manager reports this label as loaded.
      while( !TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2( _resources[ i ]._abLabel , out errorno ) ) {
        yield return TBUnityUtility.WaitForEndOfFrame;
      }

      GameObject _go = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(
        _resources[ i ]._abLabel,
        false
      );
			
      // A null asset skips Create, but the ID is still mapped below.
      if( null != _go && null != _resources[ i ]._panel ){
        _resources[ i ]._panel.Create( _go );
      }

      // Dictionary.Add throws on a repeated key, so each PanelID may appear only once in
      // _resources.
      _paneles.Add( _resources[ i ]._id, i );

      yield return TBUnityUtility.WaitForEndOfFrame;
    }

    initialized = true;
	}

    /// <summary> 表示切り替え </summary>
    /// <param name="id">パネルのID</param>
    /// <param name="show">表示ならtrue</param>
	public void Show( PanelID id, bool show )
	{
    int _idx = _paneles[ id ];
		_resources[ _idx ]._panel.Show( !show, 0 );
	}

    /// <summary>表示されているか判断する</summary>
    /// <param name="id">パネルのID</param>
    /// <returns>表示されていたらtrue</returns>
    public bool IsShow( PanelID id )
    {
    int _idx = _paneles[ id ];
        return _resources[ _idx ]._panel.ready;
    }

    /// <summary>表示されていないか判断する</summary>
    /// <param name="id">パネルのID</param>
    /// <returns>表示されていなかったらtrue</returns>
    public bool IsHide( PanelID id )
    {
    int _idx = _paneles[ id ];
        return !_resources[ _idx ]._panel.active;
    }

	public T GetPanelInstance< T >( PanelID id ) where T : UI.PanelBase
	{
    int _idx = _paneles[ id ];
		return _resources[ _idx ]._panel as T;
	}

}
