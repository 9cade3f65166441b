/*
 * Test harness for the asset bundle manager: Start creates the worker thread and the manager and
 * requests the built-in manifest, and Update swaps that for the download manifest and ticks the
 * manager every frame. OnGUI offers buttons that load a BGM prefab, a voice clip and an effect
 * prefab, creates or plays each once its handle is loaded, and releases the BGM (reloading it at
 * once) or the voice on request. Keys T, P and V initialise the database and play the two audio
 * sources.
 */
using UnityEngine;
using brivovio;

public class TestAssetBundle : MonoBehaviour
{
	private enum State
	{
		INIT			= 0,
		START			= 1,
		PRE				= 2,
		UPDATE			= 3,
	}

	/// <summary>
	/// Starts as this object's own source, is replaced by the BGM instance's source once it loads,
	/// and goes back to the own source on release.
	/// </summary>
	private AudioSource		_audioSource ;
	private AudioSource		_audioSource2 ;

	private State	_state ;
	private AssetBundleFileHandle	handle0 ;
	private AssetBundleFileHandle	handle00 ;
	private AssetBundleFileHandle	handle ;
	private AssetBundleFileHandle	handle2 ;
	private AssetBundleFileHandle	handle3 ;

	private GameObject	_effObj;

	private GameObject	_bgmObj ;

	void Start()
	{
		_audioSource = this.gameObject.GetComponent<AudioSource>() ;
		_audioSource2 = this.gameObject.AddComponent<AudioSource>() ;

		// The manager and its loading thread have to exist before the built-in manifest is requested.
		ThreadWorker.CreateInstance() ;
		AssetBundleFileManager.CreateInstance( Application.persistentDataPath ) ;
		TBsingleton<AssetBundleFileManager>.Instance.LoadManifestFile( AssetBundleFileConfig._buildinManifestName ) ;
	}

	void Update()
	{
		float	delta = Time.deltaTime;

		switch( _state )
		{
		case State.INIT:
			_state = State.START ;
			break ;
		case State.START:
			// Only a result of 1 moves on; the built-in manifest is then unloaded before the
			// download manifest is requested.
			if( TBsingleton<AssetBundleFileManager>.Instance.IsLoadedManifestFile() == 1 )
			{
				TBsingleton<AssetBundleFileManager>.Instance.UnloadManifestFile() ;
				_state = State.PRE ;
			}

			TBsingleton<AssetBundleFileManager>.Instance.Excute( delta ) ;
			break ;
		case State.PRE:
			// LoadManifestFile is requested on each PRE frame where this is true, until the loaded
			// result becomes non-zero.
			if( TBsingleton<AssetBundleFileManager>.Instance.IsUnloadManifestFile() )
			{
				TBsingleton<AssetBundleFileManager>.Instance.LoadManifestFile( AssetBundleFileConfig._downloadManifestName ) ;
			}
			var	ret = TBsingleton<AssetBundleFileManager>.Instance.IsLoadedManifestFile( ) ;
			// Any non-zero result ends PRE, unlike START, which waits for exactly 1.
			if( ret != 0 )
			{
				_state = State.UPDATE ;
			}
			TBsingleton<AssetBundleFileManager>.Instance.Excute( delta ) ;
			break ;
		case State.UPDATE:
			if( Input.GetKeyDown( KeyCode.T ) )
			{
				TBsingleton<TBDBManager>.Instance.Initialize() ;
				// The database's accessor is handed to the bundle manager in the same frame as
				// Initialize.
				TBsingleton<AssetBundleFileManager>.Instance.assetBundleFileAccessor = TBsingleton<TBDBManager>.Instance._assetBundleFileAccessor ;
			}
			if( Input.GetKeyDown( KeyCode.P ) )
			{
				_audioSource.Play() ;
			}
			if( Input.GetKeyDown( KeyCode.V ) )
			{
				_audioSource2.Play() ;
				var	shader = Shader.Find( "00:Caltenex/TBunlit" ) ;
			}
			TBsingleton<AssetBundleFileManager>.Instance.Excute( delta ) ;
			break ;
		}
	}

	void OnGUI()
	{
		// Each press issues new Load requests and replaces all three handle fields.
		if( GUI.Button( new Rect( 20, 20, 70, 70 ), "読み込み" ) )
		{
			handle =TBsingleton<AssetBundleFileManager>.Instance.Load( "Sound/BGM/bgm_Ray_of_Rain.prefab", true ) ;
 			handle2 =TBsingleton<AssetBundleFileManager>.Instance.Load( "sound/voice/sample/01_priest_before.wav", true ) ;
 			handle3 =TBsingleton<AssetBundleFileManager>.Instance.Load( "2DAssets/Effect/ef_word_out/ef_word_out.prefab", true ) ;
 		}
		if( handle != null )
		{
			GUI.Label( new Rect( 20, 100, 400, 70 ), handle.state.ToString() + " " + handle.refCount.ToString() ) ;
			GUI.Label( new Rect( 20, 180, 400, 70 ), ( ( _audioSource != null ) && _audioSource.isPlaying ) ? "再生中" : "停止" )  ;
			// The null check on _bgmObj makes the prefab be created once per loaded handle, though
			// OnGUI runs on every GUI event.
			if( ( _bgmObj == null ) && ( handle.state == AssetBundleFileHandle.State.LOADED ) )
			{
				var	bgmPrefab = handle.GetAsset<GameObject>() ;
				_bgmObj = GameObject.Instantiate( bgmPrefab ) as GameObject ;
				_audioSource = _bgmObj.GetComponent<AudioSource>() ;
				_audioSource.Play() ;
			}
			if( GUI.Button( new Rect( 100, 20, 70, 70 ), "解放" ) )
			{
				// Stops and detaches the clip before Unload, falls back to this object's own
				// AudioSource and destroys the instance; the BGM is then requested again, so it
				// plays once it reloads.
				_audioSource.Stop() ;
				_audioSource.clip = null ;
				TBsingleton<AssetBundleFileManager>.Instance.Unload( handle ) ;
				handle = null ;
				_audioSource = this.gameObject.GetComponent<AudioSource>() ;
				GameObject.Destroy( _bgmObj ) ;
				_bgmObj = null ;

 				handle =TBsingleton<AssetBundleFileManager>.Instance.Load( "Sound/BGM/bgm_Ray_of_Rain.prefab", true ) ;
			}
		}
		if( handle2 != null )
		{
			GUI.Label( new Rect( 20, 200, 400, 70 ), handle2.state.ToString() + " " + handle2.refCount.ToString() ) ;
			GUI.Label( new Rect( 20, 280, 400, 70 ), _audioSource2.isPlaying ? "再生中" : "停止" )  ;
			// OnGUI runs several times a frame, so the voice is set and played only once per
			// loaded handle.
			if( ( _audioSource2.clip == null ) && ( handle2.state == AssetBundleFileHandle.State.LOADED ) )
			{
				_audioSource2.clip = handle2.GetAsset<AudioClip>() ;
				_audioSource2.Play() ;
			}
			// Unlike the BGM there is no reload; clearing the clip lets a later handle2 play
			// through the check above.
			if( GUI.Button( new Rect( 100, 200, 70, 70 ), "Voice解放" ) )
			{
				_audioSource2.Stop() ;
				_audioSource2.clip = null ;
				TBsingleton<AssetBundleFileManager>.Instance.Unload( handle2 ) ;
				handle2 = null ;
			}
		}
		if( handle3 != null )
		{
			if( ( _effObj == null ) && ( handle3.state == AssetBundleFileHandle.State.LOADED ) )
			{
				// Uses handle3.asset directly; _effObj is never cleared, so the effect is created
				// once for the life of this component.
				_effObj = GameObject.Instantiate( handle3.asset ) as GameObject ;
			}
		}
	}
}
