/*
 * Loads a fade prefab from an asset bundle in a coroutine queued on TaskWorker, parents it under
 * the UI root, and fades a full-screen texture by copying a TweenAlpha value into the texture's
 * alpha every frame. CreateInstance starts the load, and initilized turns true only when the
 * coroutine ends, so the tween array and texture are not filled before that. Request plays the
 * tweens of one tween group and queues UpdateAlpha. Each tween's finish callback sets fadeEnd
 * again, and Request checks it, so a second fade is refused while one is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using brivovio;

/// <summary>
/// フェードマネージャー
/// 起動直後からフェードインしてシーン移動するとフェードアウトする使われ方なので、
/// シーンのスタックとかの面倒な仕組みはありません。
/// </summary>
public class FadeManager : TBsingleton<FadeManager> 
{
	/// <summary>
	/// フェードのタイプ
	/// FadeAnimationConfigと同様
	/// </summary>
	public enum Type
	{
		In		= 1,
		Out		= 2
	}

	private GameObject	_preafab;				//prefab
	private UITexture _texture;					//テクスチャ
	private int			_width;					//サイズ	width
	private int			_height;				//サイズ	height
	private TweenAlpha[] _tweenAlphas;			//フェードアニメ
	private MeshRenderer _renderer;				//3Dのfade
	private bool	_initilized = false;		//初期化したかどうか
	private bool _fadeEnd;						//アニメ終了
	private TweenAlpha _tweenAlpha;				//アルファ参照中のフェードアニメ

	/// <summary>
	/// Starts as In, so the first Request(In) returns at once and the first Request(Out) plays the
	/// tweens whose tweenGroup is 2.
	/// </summary>
	private Type	_currentType = Type.In;		//現在のフェードの状態
	
	public static FadeManager CreateInstance(){
		FadeManager instance = FadeManager.Instance;
		instance.Initialize();
		return instance;
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	private IEnumerator InitialSetupCoroutine(){
		AssetBundleFileHandle abfHandle = AssetBundleFileManager.Instance.Load( AssetBundleFileConfig._fadePnl, true );

		int error = 0;
		while( !AssetBundleFileManager.Instance.IsLoaded(AssetBundleFileConfig._fadePnl, out error, true)){
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		var go = abfHandle.GetAsset<GameObject>();
		
		//prefab生成
		_preafab = GameObject.Instantiate( go ) as GameObject;
		_preafab.transform.parent = UIRootPanelManager.Instance.GetUIRoot().transform;
		_preafab.name = typeof( FadeManager ).ToString();
		
		//初期化
		_preafab.transform.localScale = TBUnityUtility.Vector3One;
		GameObject fadeGo = TBmonoBehaviour.SearchAssignPass( _preafab.transform, "FadeTexture" );
		_texture = fadeGo.GetComponent<UITexture>();
		// The size is kept because SetColor calls MakePixelPerfect, which resizes the widget to
		// its 8x8 texture, and then writes these values back.
		_width = _texture.width;
		_height = _texture.height;
		_tweenAlphas = fadeGo.GetComponents<TweenAlpha>();
		for( int i = 0; i < _tweenAlphas.Length; ++i )
		{
			TweenAlpha ta = _tweenAlphas[ i ];
			// Every tween starts disabled so nothing plays until Request enables one group, and
			// each tween reports completion through CallbackFade.
			ta.enabled = false;
			ta.ignoreTimeScale = false;
			ta.SetOnFinished( CallbackFade );
		}
		SetColor( Color.black );
		_initilized = true;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	private bool Initialize()
	{
		// True at start so the first Request is not blocked by the busy check.
		_fadeEnd = true;
		_initilized = false;
		TaskWorker.Instance.AddTask( InitialSetupCoroutine(), false );
		return true;
	}

	//初期化済みか
	public bool initilized { get { return _initilized; } }
	//アニメが終了したかどうか
	public bool fadeEnd { get { return _fadeEnd; } }

	/// <summary>
	/// フェードリクエスト
	/// </summary>
	/// <param name="type">フェードタイプ</param>
	public void Request( Type type )
	{
		if( _currentType == type ) { return; }
		//アニメ中は処理しない
		if (!_fadeEnd){return;}
		
		// With only two types, the requested type is always the opposite of the current one, so
		// this is the group to play: current In gives 2 (Out), current Out gives 1 (In).
		int typeId = _currentType == Type.Out ? (int)Type.In : (int)Type.Out;
		
		for( int i = 0; i < _tweenAlphas.Length; ++i ) {
			TweenAlpha ut = _tweenAlphas[ i ];
			
			if( typeId == ut.tweenGroup) {
				ut.enabled = true;
				ut.ResetToBeginning();
				ut.PlayForward();
				// _currentType changes only when some tween has the matching group.
				_currentType = (Type)typeId;
			}
		}
		
		TaskWorker.Instance.AddTask( UpdateAlpha(), false );
		
		//アニメ中を取得
		_fadeEnd = false;
	}
	
	private void CallbackFade()
	{
		_fadeEnd = true;
	}
	
	/// <summary>
	/// Returns whether UpdateAlpha should keep going. While _currentType is Out it stops once alpha
	/// reaches 0 or less, otherwise once alpha reaches 1 or more; for example Out with 0.4 gives
	/// true and Out with 0 gives false.
	/// </summary>
	public bool SetAlpha( float alpha ) {
		Color col = _texture.color;
		_texture.color = new Color( col.r, col.g, col.b, alpha );

		if( Type.Out == _currentType ) {
			if( 0 >= alpha ) {
				return false;
			}
		}
		else {
			if( 1 <= alpha ) {
				return false;
			}
		}
		return true;
	}
	
	IEnumerator UpdateAlpha() {
		// Picks the first tween whose tweenGroup is the opposite of _currentType as it stands when
		// this line runs.
		int _callAnim = _currentType == Type.Out ? (int)Type.In : (int)Type.Out;
		
		for( int i = 0; i < _tweenAlphas.Length; ++i ) {
			TweenAlpha ta = _tweenAlphas[ i ];
			if( _callAnim == ta.tweenGroup )
			{
				_tweenAlpha = ta;
				break;
			}
		}

		// The texture alpha follows the tween value once per frame until SetAlpha reports the end
		// value.
		while( SetAlpha( _tweenAlpha.value ) ) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}
	}

	//フェードの描画レイヤーの設定
	public void SetLayer(int layer)
	{
		_preafab.SetLayer(layer, true);
	}
	
	//フェードの色をセット
	public void SetColor(Color color)
	{
		//描写サイズ
		int width  = 8;
		// Builds a solid 8x8 block in the given colour; the widget colour is set to the same
		// colour below.
		int height = 8;

		//TextureのInstance化	//Textureのサイズ
		Texture2D texture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);

		//Colorを代入
		for (int y = 0; y < width; y++)
		{   
			for (int x = 0; x < height; x++)
			{   
				texture2D.SetPixel(x, y, color);
			}   
		}
		texture2D.Apply();

		_texture.mainTexture = texture2D;
		_texture.MakePixelPerfect();
		_texture.color = color;
		_texture.width = _width;
		_texture.height = _height;
	}
	
}
