using UnityEngine;

using brivovio;

using UI;

/// <summary>
/// Holds the shared background: Load, wait for IsLoaded, then Create, Show; tear down with Destory,
/// UnloadAssetBundle, then poll IsUnloaded.
/// </summary>
public class BGPanel : TBsingleton<BGPanel>
{
  AssetBundleFileHandle _abfHandle;
  ogComBG _ogComBG;

  public BGPanel()
  {
    _abfHandle = null;
    _ogComBG = null;
  }

	public void LoadAssetBundle()
	{
		if( IsLoaded() ) return;
    // Calling Load again while a load is still pending replaces the handle, because IsLoaded is
    // false until loading completes.
    _abfHandle = TBsingleton<AssetBundleFileManager>.Instance.Load( 29 );
	}

	/// <summary> ロードが終わるかどうか </summary>
  /// <returns> true:ロードが終わった　false:終わってない </returns>
	public bool IsLoaded()
	{
    if( _abfHandle == null )
      return false;

		if( _abfHandle.isLoaded() )
			return true;

		return false;
	}

	/// <summary> アセットバンドル破棄 </summary>
	public void UnloadAssetBundle()
	{
    TBsingleton<AssetBundleFileManager>.Instance.Unload( _abfHandle );
	}

	/// <summary>　アンロード完了したか </summary>
    /// <returns>　true: Unloadが完了した  false:終わってない</returns>
	public bool IsUnloaded()
	{
		// Clears the handle once unloading finishes, so a later LoadAssetBundle starts a fresh
		// load.
		bool flag = _abfHandle == null ? true : AssetBundleFileHandle.State.UNLOADED == _abfHandle.state;
		if( flag )
			_abfHandle = null;
		return flag;
	}

    /// <summary> メモリ確保 </summary>
    public void Create()
    {
        if( _ogComBG != null )
            return;

        _ogComBG = new ogComBG();
        // Requires a loaded handle; calling Create before LoadAssetBundle dereferences a null
        // handle.
        _ogComBG.Create( _abfHandle.GetAsset<GameObject>() );
    }

    /// <summary>メモリ破棄</summary>
	public void Destory()
	{
    if( _ogComBG != null )
      _ogComBG.Destroy();
    
    _ogComBG = null;
	}

    /// <summary> 表示切替 </summary>
    /// <param name="show">true:表示</param>
	public void Show( bool show )
	{
		// The argument is passed inverted into the panel's Show.
		_ogComBG.Show( !show, 0 );
	}

	/// <summary> 表示されているか </summary>
    /// <returns> true:表示している </returns>
	public bool IsShow()
	{
    return _ogComBG == null ? false : _ogComBG.ready;
	}

	/// <summary> 非表示されているか　</summary>
    /// <returns> true:非表示 </returns>
	public bool IsHide()
	{
    return _ogComBG == null ? true : !_ogComBG.active;
	}
}
