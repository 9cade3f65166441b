/*
 * Drives one darkening overlay shared by stacked dialogs. Each user first calls SetDepth with the
 * panel depth it wants, then PlayInAnime. Only the first such call activates the object and plays
 * the in tween; later calls only swap the pushed depth onto the panel. PlayOutAnime pops depths
 * the same way and plays the out tween only when one depth is left, and OutCallback then hides the
 * object. Clicks on the child named black are raised through onClick.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using brivovio;

namespace UI
{
public class HalfBlack
{

  // ボタンイベント
  public event Action onClick = () => {};


	private GameObject _go;
	private UIPanel _panel;
  private Stack< int >_depths;    // UI Panel depth

  // アニメ
  private UIPlayTween _inAnime;
  private UIPlayTween _outAnime;
  private EventDelegate _edIn;
  private EventDelegate _edOut;
  private EventDelegate _edClick;
  private UITweener[] _tweener;
  private bool _ready;

	public HalfBlack( GameObject halfBlack )
	{
    _go = UnityEngine.Object.Instantiate( halfBlack ) as GameObject;
    _go.name = halfBlack.name;
    _go.transform.SetParent( UIDialogManager.GameObj.transform, false );


		_panel = _go.GetComponent< UIPanel >();

    _depths = new Stack< int >();
    // ボタンイベント
    GameObject _back = TBmonoBehaviour.SearchAssignPass( _go.transform, "black" );
    UIEventTrigger _trigger = _back.AddComponent< UIEventTrigger >();
    _edClick = EventDelegate.Set( _trigger.onClick, OnClick );

    // アニメ
    _tweener = _go.GetComponentsInChildren< UITweener >();
    // The tweeners are disabled so nothing animates until a UIPlayTween plays its group.
    for( int i = 0; i < _tweener.Length; ++ i ) {
      _tweener[ i ].enabled = false;
    }

    _ready = false;

		_go.SetActive( false );

		CreateAnime();
	}

  public void Destroy()
  {
    // ボタンイベント
    GameObject _back = TBmonoBehaviour.SearchAssignPass( _go.transform, "black" );
    UIEventTrigger _trigger = _back.AddComponent< UIEventTrigger >();

    EventDelegate.Remove( _trigger.onClick, _edClick );
    _edClick = null;
    _back.RemoveComponent< UIEventTrigger >();

    // アニメ
    EventDelegate.Remove( _outAnime.onFinished, _edOut );
    _edIn = null;
    EventDelegate.Remove( _outAnime.onFinished, _edIn );
    _edOut = null;
    _go.RemoveComponent< UIPlayTween >();
    _outAnime = null;
    _go.RemoveComponent< UIPlayTween >();
    _inAnime = null;

    // 削除
    UnityEngine.Object.Destroy( _go );
    _go = null;
  }

	private void CreateAnime()
	{
		_inAnime = _go.AddComponent< UIPlayTween >();
		_inAnime.tweenTarget = _go;
		_inAnime.includeChildren = true;
		_inAnime.resetOnPlay = true;
		_inAnime.tweenGroup = 1;
		_edIn = EventDelegate.Set( _inAnime.onFinished, InCallback );

		_outAnime = _go.AddComponent< UIPlayTween >();
		_outAnime.tweenTarget = _go;
		_outAnime.includeChildren = true;
		_outAnime.resetOnPlay = true;
		_outAnime.tweenGroup = 2;
		_edOut = EventDelegate.Set( _outAnime.onFinished, OutCallback );
	}

  private void InCallback()
  {
    // depth 戻し
    ApplyDepth( false );
    _ready = true;
    
  }

  private void OutCallback()
  {
    // depth 戻し
    ApplyDepth( true );
    // 消す
    _go.SetActive( false );
  }

  // 演出再生
  // アニメ再生したか
  public bool PlayInAnime()
  {
    if( _go.activeSelf ) {
      // depth 戻し
      ApplyDepth( false );
      return false;
    }

    _go.SetActive( true );
    _inAnime.Play( true );

    return true;
  }

  // 演出終了
  // アニメ再生したか
  public bool PlayOutAnime()
  {
    if( !_go.activeSelf ) {
      // depth 戻し
      ApplyDepth( true );

      return false;
    }

    // 一番下の OutAnime が終わったら消す
    if( _depths.Count == 1 ) {
      // A count of 1 means only the depth saved by the in path remains; OutCallback restores it
      // when the tween ends.
      _ready = false;
      _outAnime.Play( true );
      return true;
    // depth 戻し
    } else {
      ApplyDepth( true );
      return false;
    }
  }

  public bool IsShow()
  {
    // True only after the in tween has finished, not merely once the object is active.
    return _go.activeSelf && _ready;
  }

  public bool IsHide()
  {
    return !_go.activeSelf;
  }


  // depth 調整
  // 位置を考慮して適用したい depth を保持しておく
  public void SetDepth( int depth )
  {
    _depths.Push( depth );
  }
  /// <summary>
  /// With false, the panel takes the pushed depth and its old depth is pushed back for a later out
  /// call. Example: panel 10, SetDepth(20), ApplyDepth(false) leaves the stack as [10] and the
  /// panel at 20; ApplyDepth(true) then sets the panel to 10 and empties the stack.
  /// </summary>
  private void ApplyDepth( bool outAnime )
  {
    if( 0 < _depths.Count ) {
      int depth = 0;
      // depth を適用
      if( outAnime ) {
        depth = _depths.Pop();
      } else {
        depth = _depths.Pop();
        _depths.Push( _panel.depth );
      }
      _panel.depth = depth;
    }
  }
  void OnClick()
  {
    // onClick starts as an empty lambda, so this call needs no null check.
    onClick();
  }
}
}
