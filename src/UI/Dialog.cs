/*
 * Wraps one instantiated dialog prefab holding three optional buttons, a title label, a contents
 * label, and in and out tween sets. A caller sets texts and button callbacks, then calls
 * PlayInAnime. Pressing a button runs the caller's callback, then a sound and the out tween. When
 * that tween ends, Clear resets labels, handlers and visibility so the instance can be shown
 * again. Execute, called per frame, forwards the Android back key to a button only while neither
 * tween is running, as tracked by inAnimeFinished and outAnimeFinished.
 */
using UnityEngine;
using System.Collections.Generic;

using brivovio;

namespace UI
{
public class Dialog
{
	private GameObject _go;
	public GameObject gameObject { get { return _go; } }
	private UIPanel _panel;
	public int depth { get { return _panel.depth; } }

  GameObject _com_btn_R;
  GameObject _com_btn_L;
  GameObject _com_btn_C;


  UILabel _titleLabel;    //タイトルテキスト
  UILabel _contentsLabel; //コンテンツテキスト
  UILabel _btn_R_Label;   //Rボタンのテキスト
  UILabel _btn_L_Label;   //Lボタンのテキスト
  UILabel _btn_C_Label;   //Cボタンのテキスト

	UITWPlayerAndActiveCallbacker _inAnimeList;      // In演出
  UITWPlayerAndActiveCallbacker _outAnimeList;     // Out演出
  VoidDelegateCallback _outAnimeEndCallback;  // Out演出終了コールバック保管用

  private bool _isShow;

  private bool _halfBlackFlg = true;//ハーフブラックアニメ実行フラグ

  public bool HalfBlackFlg
  {
    get{ return _halfBlackFlg; }
    set{ _halfBlackFlg = value; }
  }

	public Dialog( GameObject dialog )
	{
    // The clone is parented under the dialog manager's object without keeping its world position,
    // and the prefab's name is copied so the clone does not carry Unity's "(Clone)" suffix.
    _go = GameObject.Instantiate( dialog ) as GameObject;
    _go.name = dialog.name;
    _go.transform.SetParent( UIDialogManager.GameObj.transform, false );


		_panel = _go.GetComponent< UIPanel >();


    // Every button starts hidden and appears only when its SetBtn*_Callback method is called.
    _com_btn_R = TBmonoBehaviour.SearchAssignPass( _go.transform, "com_btn_R" );
    _com_btn_R.SetActive( false );

    _com_btn_L = TBmonoBehaviour.SearchAssignPass( _go.transform, "com_btn_L" );
    _com_btn_L.SetActive( false );

    _com_btn_C = TBmonoBehaviour.SearchAssignPass( _go.transform, "com_btn_C" );
    _com_btn_C.SetActive( false );

    _titleLabel = TBmonoBehaviour.SearchAssignPass< UILabel >( _go.transform, "Txt_index" );
    _titleLabel.text = "";

    _contentsLabel = TBmonoBehaviour.SearchAssignPass< UILabel >( _go.transform, "Txt_contents" );
    _contentsLabel.text = "";

    // Each button label is searched under its own button, so it must be a child of that button
    // object.
    _btn_R_Label = TBmonoBehaviour.SearchAssignPass< UILabel >( _com_btn_R.transform, "Txt_btn_R" );
    _btn_L_Label = TBmonoBehaviour.SearchAssignPass< UILabel >( _com_btn_L.transform, "Txt_btn_L" );
    _btn_C_Label = TBmonoBehaviour.SearchAssignPass< UILabel >( _com_btn_C.transform, "Txt_btn_C" );

		_go.SetActive( false );

    _isShow = false;


    //アニメの登録
    List<UITweener>   _twns = new List<UITweener>() ;
    // Gathers every UITweener under the dialog, from which the in set is taken with the value 1
    // and the out set with 2.
    TBmonoBehaviour.SearchTrnasform<UITweener>
        ( _go.transform, ref _twns );

    _inAnimeList = new UITWPlayerAndActiveCallbacker( UITweeners.Get( _twns, 1 ) );
    _inAnimeList.EventRegister( OnInAnimFinished);

    _outAnimeList = new UITWPlayerAndActiveCallbacker( UITweeners.Get( _twns, 2 ) );
    _outAnimeList.EventRegister( OnOutAnimFinished );

    // Initial state counts the out tween as finished and the in tween as not, so Execute stays
    // idle until the first in tween ends.
    inAnimeFinished = false;
    outAnimeFinished = true;

	}

  public void Execute( float deltaTime )
  {
    // The back key is ignored while either tween is running, so it cannot press a button during an
    // animation; R is preferred over C, and L is never pressed this way.
    if( inAnimeFinished == true && outAnimeFinished == true ) {
      //Android戻るボタンの入力待ち
      if( SystemManager.downBackKey ) {
        if( _com_btn_R.activeSelf ) {
          UIButton _btn = _com_btn_R.GetComponent< UIButton >();
          EventDelegate.Execute( _btn.onClick );
        } else if( _com_btn_C.activeSelf ) {
          UIButton _btn = _com_btn_C.GetComponent< UIButton >();
          EventDelegate.Execute( _btn.onClick );
        }
      }
    }
  }

  bool m_inAnimeFinished;
  public bool IsShow(){ return _isShow; }
  public bool inAnimeFinished
  {
    get{ return m_inAnimeFinished; }
    private set{ m_inAnimeFinished = value; }
  }
  /// <summary>
  /// Marks the in tween as done, which lets Execute start handling the back key.
  /// </summary>
  private void OnInAnimFinished()
  {
    _inAnimeList.FastPlay( false );
    inAnimeFinished = true;
  }

  bool m_outAnimeFinished;
  public bool outAnimeFinished
  {
    get{ return m_outAnimeFinished; }
    private set{ m_outAnimeFinished = value; }
  }
  private void OnOutAnimFinished()
  {
    // The reset waits for the out tween, so texts and buttons stay visible while it plays.
    Clear();

    // 終了コールバックの登録解除
    if( _outAnimeEndCallback != null ) {
      // The stored end callback is removed here so it does not run again on a later closing.
      _outAnimeList.EventRemove( _outAnimeEndCallback );
      _outAnimeEndCallback = null;
    }
    
    outAnimeFinished = true;
  }

  private void Clear()
  {
  UIButton _btn = null;

    _btn = _com_btn_R.GetComponent< UIButton >();
    // Clearing onClick drops both the caller's callback and the close handler, so the SetBtn
    // methods must be called again for each showing.
    _btn.onClick.Clear();
    _com_btn_R.SetActive( false );

    _btn = _com_btn_L.GetComponent< UIButton >();
    _btn.onClick.Clear();
    _com_btn_L.SetActive( false );

    _btn = _com_btn_C.GetComponent< UIButton >();
    _btn.onClick.Clear();
    _com_btn_C.SetActive( false );

    _titleLabel.text = "";
    _contentsLabel.text = "";

    _go.SetActive( false );

    _isShow = false;
  }

	public  void Destroy()
	{
    Object.Destroy( _go );
		_go = null;
	}

	/// <summary>Lボタンのコールバックを設定する</summary>
  /// <param name="callback">コールバック</param>
      public void SetBtnL_Callback( EventDelegate.Callback callback ){
    _com_btn_L.SetActive( true );
    UIButton _btn = _com_btn_L.GetComponent< UIButton >();
    // Set replaces any earlier handlers and Add appends the close step, so the caller's callback
    // runs first, followed by the sound and the out tween.
    EventDelegate.Set( _btn.onClick, callback );
    // L closes through YesCallback, R through NoCallback and C through OkClose; the three differ
    // only in the sound effect number they play.
    EventDelegate.Add( _btn.onClick, this.YesCallback );
    _btn.defaultColor = _btn.defaultColor;
  }

  /// <summary>Lボタンの選択無効処理</summary>
  public void SetBtnLDisabled()
  {
	UIButton _btn = _com_btn_L.GetComponent< UIButton >();
	_btn.isEnabled = false;
  }


	/// <summary>Rボタンのコールバックを設定する</summary>
  /// <param name="callback">コールバック</param>
	public void SetBtnR_Callback( EventDelegate.Callback callback )
	{
    _com_btn_R.SetActive( true );
    UIButton _btn = _com_btn_R.GetComponent< UIButton >();
    EventDelegate.Set( _btn.onClick, callback );
    EventDelegate.Add( _btn.onClick, this.NoCallback );
    _btn.defaultColor = _btn.defaultColor;
  }

	/// <summary>Rボタンをボタンを押された時の挙動と同じ挙動をさせる</summary>
  public void CallBtnRCall()
  {
    UIButton _btn = _com_btn_R.GetComponent< UIButton >();
    // Runs R's current handlers, including the close step when they were set through
    // SetBtnR_Callback; with no handlers it does nothing.
    EventDelegate.Execute( _btn.onClick );
  }

	/// <summary>Cボタンのコールバックを設定する</summary>
  /// <param name="callback">コールバック</param>
	public void SetBtnC_Callback( EventDelegate.Callback callback )
	{
    _com_btn_C.SetActive( true );
    UIButton _btn = _com_btn_C.GetComponent< UIButton >();
    EventDelegate.Set( _btn.onClick, callback );
    EventDelegate.Add( _btn.onClick, this.OkClose );
    _btn.defaultColor = _btn.defaultColor;
  }


	/// <summary>Yesが入力されたら動作するコールバック</summary>
  private void YesCallback()
  {
    TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( 1 );
    CloseCallback();
  }

	/// <summary>Noが入力されたら動作するコールバック</summary>
  private void NoCallback()
  {
    TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( 2 );
    CloseCallback();
  }

	/// <summary>Okが入力されたら動作するコールバック</summary>
  private void OkClose()
  {
    TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( 1 );
		CloseCallback();
  }

  private void CloseCallback()
  {
    PlayOutAnime();
		// When _halfBlackFlg is false, the manager's half-black overlay is not told to play its
		// out animation.
		if( _halfBlackFlg ){
	    TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
    }
  }

	/// <summary>タイトルラベルに文字列を設定する
  // <param name="text">設定したい文字</param>
  public void SetTitleLabel( string text )
  {
    _titleLabel.text = text;
  }

	/// <summary>コンテンツラベルに文字列を設定する
  // <param name="text">設定したい文字</param>
  public void SetContentsLabel( string text )
  {
    _contentsLabel.text = text;
  }

	/// <summary>Lラベルに文字列を設定する
  // <param name="text">設定したい文字</param>
  public void SetLBtnLabel( string text )
  {
    _btn_L_Label.text = text;
  }

	/// <summary>Rラベルに文字列を設定する
  // <param name="text">設定したい文字</param>
  public void SetRBtnLabel( string text )
  {
    _btn_R_Label.text = text;
  }

	/// <summary>Cラベルに文字列を設定する
  // <param name="text">設定したい文字</param>
  public void SetCBtnLabel( string text )
  {
		_btn_C_Label.text = text;
  }

	/// <summary>タイトル文字列の色を変える
  // <param name="color">設定したい色情報</param>
  public void SetTitleColor( Color color )
  {
    _titleLabel.color = color;
  }

  public Color GetTitleColor()
  {
		return _titleLabel.color;
  }

	/// <summary>コンテンツ文字の色を変える
  // <param name="color">設定したい色情報</param>
  public void SetContentsColor( Color color )
  {
    _contentsLabel.color = color;
  }

  public Color GetContentsColor()
  {
		return _contentsLabel.color;
  }
	/// <summary>コンテンツ文字の基準位置を変える
  // <param name="pivot">設定したい基準位置</param>
  public void SetContentsPivot( UIWidget.Pivot pivot )
  {
    _contentsLabel.pivot = pivot;
  }

	/// <summary>表示時の演出を再生
  public void PlayInAnime()
  {

		// インアニメフラグ
		inAnimeFinished = false;

    //ボタンの無効化を　有効化
    UIButton _btn = null;
    {
      // The buttons are re-enabled on every call, undoing PlayOutAnime's disabling from the
      // previous closing.
      _btn = _com_btn_R.GetComponent< UIButton >();
      _btn.isEnabled = true;

      _btn = _com_btn_L.GetComponent< UIButton >();
      _btn.isEnabled = true;

      _btn = _com_btn_C.GetComponent< UIButton >();
      _btn.isEnabled = true;
    }

		// Once the dialog is shown, later calls skip activation and do not replay the in tween.
		if( !_isShow ) //何回も呼ばれたら再生しない
		{
			_isShow = true;
			_go.SetActive( true );

			// 先にアウトアニメ直接再生を切って強制遷移
  		_outAnimeList.FastPlay( false );

			_inAnimeList.Play();
		}
  }

	/// <summary>非表示時の演出を再生
  private void PlayOutAnime()
  {
		// アウトアニメ再生中
		outAnimeFinished = false ;

    //意図してアウト再生に入ったのでスタックしないようにする
    UIButton _btn = null;
    {
      // Disabling all three buttons before the out tween blocks further clicks from starting a
      // second close.
      _btn = _com_btn_R.GetComponent< UIButton >();
      _btn.isEnabled = false;

      _btn = _com_btn_L.GetComponent< UIButton >();
      _btn.isEnabled = false;
    
      _btn = _com_btn_C.GetComponent< UIButton >();
      _btn.isEnabled = false;
    }

    if( _outAnimeList != null ) _outAnimeList.Play();
  }


  public void setAnimEndCallback( VoidDelegateCallback animEndCallback )
  {
    // Stored so that OnOutAnimFinished can unregister it; a null argument only clears the stored
    // reference.
    _outAnimeEndCallback = animEndCallback;
    if( null != _outAnimeList && null != _outAnimeEndCallback ) {
        _outAnimeList.EventRegister( _outAnimeEndCallback );
    }

  }
}
}
