/*
 * Shows a long thumbnail list using a small pool of recycled objects, and also defines ThumbObj,
 * which drives one thumbnail's icons, image and touch events. Create supplies the grid, scroll
 * view and prefab loader. Init stores the thumbnail count, callbacks and converters, then queues
 * End. End waits for the prefab, builds only enough objects to cover the panel plus one row, and
 * hooks panel clip moves. Each clip move calls UpdateByPos, which shifts each pooled element by
 * whole pool heights and assigns it a list index. Update then has DisplayUpdate redraw each
 * element through the converter at that index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UI.Equip{

/// <summary>
/// サムネの一覧による並びの制御を行います
/// 次スライドの前提条件は以下
/// ・UIScrollView/UIGrid + widgetの骨格を作り済み
/// ・UIGrid+UIDraggablePanel
///   →座標・ウィジェットはランタイム時に動かすが、グリッドは増やさない
/// ・厳密に横軸方向に縦列均等
/// ・UIGridはチェイン条件の都合上、grid.repositionNow = true; がいつ呼ばれても平気な構造にしておいてください
/// </summary>
public class ThumbListLayout{
	/// <summary>
	/// Extra rows added to ceil(panel height / cell height), both when sizing the pool and when
	/// computing the wrap distance in UpdateByPos.
	/// </summary>
	const int BUFFER_ADD_GRID_Y = 1;
	/// <summary>
	/// Becomes head_top = -150 in UpdateByPos, so lerp_offset is the clip offset y plus 150.
	/// </summary>
	const float LOOP_LINE_POS = 150.0f;

	public delegate void ElementCallback( int id );

	/// <summary>
	/// Non-zero only while End is queued; Reset cancels it.
	/// </summary>
	uint _task_id;
	UIGrid _grid;
	UIScrollView _scroll;
	int _thumb_num;
	GameObject[] _gos;
	Thumbs.ControllElement[] _elements;
	ElementCallback _tap_callback;
	ElementCallback _longpress_callback;

	LoadingObj _thumb_load;
	bool _is_inited;

	/// <summary>
	/// Indexed by list id. DisplayUpdate draws an element through the entry at its id, and an id
	/// outside this list leaves the element blank.
	/// </summary>
	List<Thumbs.BaseConvert> _convert_list;


	public Thumbs.ControllElement[] Elements{ get{ return _elements; }}

	public bool IsInited{ get{ return _is_inited; }}

	public ThumbListLayout(){}
	public void Create( UIGrid grid, UIScrollView scroll, LoadingObj load ){
		Destroy();
		
		_thumb_load = load;
		_grid = grid;
		_scroll = scroll;
		
	}

	/// <summary>
	/// 毎フレーム更新。
	/// サムネ全体を更新する
	/// </summary>
	public void Update(){

		if( _elements != null ){
			for( int i=0;i<_elements.Length;++i ){
				// Each element's own Update runs before DisplayUpdate redraws the contents.
				_elements[i].Update();
			}
		}

		DisplayUpdate();
	}

	/// <summary>
	/// 描画の更新。
	/// </summary>
	void DisplayUpdate(){
		if( _convert_list == null ){ return; }	//リスト側が無いと何も出来ない
		if( !IsInited ){ return; }		//準備ができていない
		if( _elements == null ){ return; }
		//利用中の分の差し替え
		for( int i=0;i<_elements.Length;++i ){
			// The id was assigned by UpdateByPos. -1, or an id at or past the converter Count,
			// falls to SetNone.
			int id = _elements[i].id;
			if( id >= 0 && id < _convert_list.Count ){
				Thumbs.BaseConvert convert = _convert_list[id];
				convert.Convert( id, _elements[i].ElementObj );
			}
			else{
				//なしから入らないようにEquipの強化画面・追加・削除の描画がリストに即座に随時
				_elements[i].SetNone();
			}
		}
	}

	//__/ 破棄 /__/

	public void Destroy(){
		Reset();
		_grid = null;
		_scroll = null;
		_thumb_load = null;
	}

	public void Reset(){

		if( _task_id != 0 ){
			brivovio.TBsingleton<TaskWorker>.Instance.Cancel( _task_id );
		}
		_task_id = 0;

		if( _scroll != null && _scroll.panel != null ){
			// The clip handler is unhooked before the objects are destroyed, so no later clip move
			// reaches elements that are gone.
			_scroll.panel.onClipMove -= OnClippingMoved;
		}

		//objを破棄
		if( _gos != null ){
			for( int i=0;i<_gos.Length;++i ){
				Object.Destroy( _gos[i] );
			}
		}
		_gos = null;

		//要素を破棄
		if( _elements != null ){
			for( int i=0;i<_elements.Length;++i ){
				_elements[i].Destroy();
			}
		}
		_elements = null;

		_thumb_num = 0;

		_tap_callback = null;
		_longpress_callback = null;
		_is_inited = false;
		_convert_list = null;
	}



	//__/ 初期化 /__/

	public void Init( int thumb_num, ElementCallback tap_callback, ElementCallback longpress_callback, List<Thumbs.BaseConvert> convert_list ){
		Reset();

		_thumb_num = thumb_num;
		_tap_callback = tap_callback;
		_longpress_callback = longpress_callback;
		_convert_list = convert_list;
		// Layout is built asynchronously; until End completes, IsInited stays false and
		// DisplayUpdate does nothing.
		_task_id = brivovio.TBsingleton<TaskWorker>.Instance.AddTask( End(), false );
	}

	IEnumerator End(){

		//ロード
		while( true ){
			// A null loader or a load error abandons setup, leaving _elements null and IsInited
			// false, so nothing is drawn.
			if( _thumb_load == null ){
				yield break;
			}
			else{
				if( _thumb_load.IsError ){
					yield break;
				}
				if( _thumb_load.IsLoadEnded ){
					break;
				}
			}
			yield return null;
		}
		if( IsInited ){
			yield break;
		}

		if( _grid == null ){
			yield break;
		}
		if( _scroll == null ){
			yield break;
		}
		UIPanel panel = _scroll.panel;

		// Example: panel height 400 and cellHeight 100 give ceil(4) + 1 = 5 rows; with maxPerLine
		// 4 that is 20 objects per page. For 50 thumbnails only 20 objects are built, and for 12
		// thumbnails, 12 are built.
		int hight_max_num = Mathf.CeilToInt( panel.height / _grid.cellHeight ) + BUFFER_ADD_GRID_Y;
		int max_num_in_page = hight_max_num * _grid.maxPerLine;

		//sortInfoが生成するサムネ数より小さい
		int go_num = _thumb_num;
		if( _thumb_num > max_num_in_page ){
			go_num = max_num_in_page;
		}

		//生成しながらセットアップ
		_gos = new GameObject[go_num];
		_elements = new Thumbs.ControllElement[go_num];
		for( int i=0;i<go_num;++i ){
			// If instantiation yields null, the task stops with the arrays partly filled and
			// IsInited false.
			GameObject go = Object.Instantiate( _thumb_load.GetResource() ) as GameObject;
			if( go == null ){
				yield break;
			}
			_gos[i] = go;
			
			Common.InitTrans( _grid.transform, go.transform );
			_elements[i] = new Thumbs.ControllElement();
			_elements[i].Create( go, OnElementTap, OnElementLongPress, _scroll );
		}

		// Placing at zero offset first gives each element i the id i before the scroll view is
		// reset.
		UpdateByPos( Vector2.zero ); //初期座標設定
		_scroll.ResetPosition();

		// From now on every clip move re-places the elements; this handler is removed in
		// Reset.
		panel.onClipMove += OnClippingMoved;
		_is_inited = true;
		_task_id = 0;
	}

	void OnClippingMoved( UIPanel panel  ){
		// Clip moves from any other panel are ignored.
		if( panel != _scroll.panel ){
			return;
		}
		UpdateByPos( panel.clipOffset );
	}

	void UpdateByPos( Vector2 offset ){
		// Elements keep their column and row within the pool. Each one is pushed down by whole
		// pool heights (rows in panel × cellHeight) once the scroll has passed it, and its id
		// grows by one pool's worth of elements per step.
		UIPanel panel = _scroll.panel;
		//offsetは常に0,-数垂直方向のスクロールのみの制限なら
		//みたい拡張した社時には、xにも幅をもっておこう
		//更新

		if( _elements == null ){ return; }
		float head_top = -LOOP_LINE_POS;
		float lerp_offset = offset.y - head_top;

		int y_max_num_in_panel = Mathf.CeilToInt( panel.height / _grid.cellHeight ) + BUFFER_ADD_GRID_Y;
		float height_addiictive2 = _grid.cellHeight * y_max_num_in_panel;

		int max_num_in_panel = y_max_num_in_panel * _grid.maxPerLine;
		int max_line_num = Mathf.CeilToInt( (float)_thumb_num / (float)max_num_in_panel );

		int finish_id = _thumb_num-1;

		for( int i=0;i<_elements.Length;++i ){

			if( _elements[i] == null ){ continue; }
			// Column within the row, and row within the pool, for element i.
			int line_id = i % _grid.maxPerLine;
			int line_y_offset =  i / _grid.maxPerLine;

			float calced_pos_x = _grid.cellWidth * line_id;
			float calced_pos_y = -1.0f * _grid.cellHeight * line_y_offset;

			float pos_from_head = lerp_offset - calced_pos_y;	//マイナス側が始点0なので、先頭方向を加算してる
			// Example: cellHeight 100, 5 pool rows (500 units), maxPerLine 4. With offset.y -700,
			// element 0 has pos_from_head = -550, so floor(-1.1) = -2. Its set_id is 0 + 2 × 20 =
			// 40 and its y is -1000. Values at or above 0 clamp to 0, so elements never move above
			// their home row.
			int add_offset = Mathf.Min( Mathf.FloorToInt( (pos_from_head) / height_addiictive2 ),0 );	

			int set_id = line_id + (line_y_offset*_grid.maxPerLine) + Mathf.Abs(add_offset)*max_num_in_panel;

			//みている行がスクロールしちゃいけないラインを超えている
			if( set_id >= (_thumb_num/_grid.maxPerLine+1)*_grid.maxPerLine ) {
				add_offset = Mathf.Min( add_offset + 1, 0 );
			}
			float calced_pos_y2 = calced_pos_y + height_addiictive2*( add_offset );

			_elements[ i ].SetPos( calced_pos_x, calced_pos_y2 );

			// Positions past the last thumbnail (count − 1) get id -1 and are blanked, so a short
			// final page shows empty cells.
			if( set_id <= finish_id ){
				_elements[i].SetId( set_id );
			}
			else{
				_elements[i].SetId( -1 );
				_elements[i].SetNone();
			}
		}
	}

	void OnElementTap( int id, Thumbs.ControllElement self ){
		if( _tap_callback != null ){
			// Only the element's id is passed on; with no callback given to Init, the tap is
			// ignored.
			_tap_callback( id );
		}
	}

	void OnElementLongPress( int id, Thumbs.ControllElement self ){
		if( _longpress_callback != null ){
			_longpress_callback( id );
		}
	}
}

/// <summary>
/// サムネオブジェクトの基底クラス
/// </summary>
public class ThumbObj{
	UnityEngine.Collider _col;

	GameObject _new_icon;
	GameObject _equip;
	GameObject _donttouch;
	GameObject _empty_icon;
	GameObject _locked_icon;
	GameObject _active_effect;
	GameObject _imgset;

	UISprite _img_sp;
	UILabel _thumb_txt_label;

	UIEventTrigger _trigger;
	UITweener _active_tw;
	UIDragScrollView _drag_view;

	public UISprite ImgSp{ get{ return _img_sp; }}

	public ThumbObj(){}

	/// <summary>
	/// Child parts are looked up by path under go; any that are missing stay null and are skipped
	/// by every setter. An event trigger and a drag scroll view are added to the collider's object,
	/// and the drag view stays disabled until EnableDragScroll. None then hides everything.
	/// </summary>
	public void Create( GameObject go ){
		Destroy();

		_col = brivovio.TBmonoBehaviour.SearchAssignPass<UnityEngine.Collider>( go.transform, "colider" );
		_new_icon = brivovio.TBmonoBehaviour.SearchAssignPass( go.transform, "new" );
		_equip = brivovio.TBmonoBehaviour.SearchAssignPass( go.transform, "equip" );
		_donttouch = brivovio.TBmonoBehaviour.SearchAssignPass( go.transform, "max" );
		_empty_icon = brivovio.TBmonoBehaviour.SearchAssignPass( go.transform, "empty" );
		_locked_icon = brivovio.TBmonoBehaviour.SearchAssignPass( go.transform, "locked" );
		_active_effect = brivovio.TBmonoBehaviour.SearchAssignPass( go.transform, "active" );
		if( _active_effect != null ){ _active_tw = _active_effect.GetComponent<UITweener>(); }
		_imgset = brivovio.TBmonoBehaviour.SearchAssignPass( go.transform, "imgset" );

		_img_sp = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>( go.transform, "imgset/img" );
		_thumb_txt_label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( go.transform, "imgset/txt" );

		if( _col != null ){
			_trigger = _col.gameObject.AddComponent<UIEventTrigger>();
			_drag_view = _col.gameObject.AddComponent<UIDragScrollView>();
			_drag_view.enabled = false;
		}

		None();
	}

	public void Destroy(){
		// Removes the components added by Create, which is why Create calls this first before
		// adding them again.
		ImageReset();

		if( _img_sp != null ){
			_img_sp.atlas = null;
			_img_sp.spriteName = string.Empty;
		}

		if( _trigger != null ){
			_trigger.onClick.Clear();
			GameObject.Destroy( _trigger );
			_trigger = null;
		}

		if( _drag_view != null ){
			_drag_view.scrollView = null;
			GameObject.Destroy( _drag_view );
			_drag_view = null;
		}
	}


	//全て落とす
	public void None(){
		// Hides every part, including imgset, so the thumbnail shows nothing until ImageReset,
		// InitEmpty or InitLocked turns a part back on.
		if( _img_sp != null ){
			_img_sp.atlas = null;
			_img_sp.spriteName = string.Empty;
		}
		if( _thumb_txt_label != null ){
			_thumb_txt_label.text = string.Empty;
		}
		
		if( _active_effect != null ){ _active_effect.SetActive( false ); }
		if( _imgset != null ){ _imgset.SetActive( false ); }
		if( _new_icon != null ){  _new_icon.SetActive( false ); }
		if( _empty_icon != null ){  _empty_icon.SetActive( false ); }
		if( _locked_icon != null ){  _locked_icon.SetActive( false ); }
		if( _equip != null ){  _equip.SetActive( false ); }
		if( _donttouch != null ){  _donttouch.SetActive( false ); }
	}

	//画像異動があった時用
	public void ImageReset(){
		// Shows the image group and hides the empty and locked icons, but leaves the sprite and
		// label as they were.
		if( _imgset != null ){ _imgset.SetActive( true ); }
		
		if( _empty_icon != null ){  _empty_icon.SetActive( false ); }
		if( _locked_icon != null ){  _locked_icon.SetActive( false ); }
	}

	/// <summary>
	/// サムネをドラッグされたらスクロールは有効化
	/// </summary>
	/// <param name="scroll">Scroll.</param>
	public void EnableDragScroll( UIScrollView scroll ){
		if( _drag_view != null ){
			_drag_view.scrollView = scroll;
			_drag_view.enabled = true;
		}
	}

	public void SetSelectEffect( bool enable ){
		if( _active_effect != null ){
			_active_effect.SetActive( enable );
			// The tween is started only when it is not already enabled, so repeated calls with
			// true do not replay it.
			if( enable && _active_tw != null && !_active_tw.enabled ){
				_active_tw.enabled = true;
				_active_tw.PlayForward();
			}
		}
	}

	public void SetNewIcon( bool is_enable ){
		// SetActive is called only when the state actually changes.
		if( _new_icon != null && _new_icon.activeSelf != is_enable ){
			_new_icon.SetActive( is_enable );
		}
	}

	public void SetEquipIcon(bool is_enable){
		if( _equip != null && _equip.activeSelf != is_enable ){
			_equip.SetActive( is_enable );
		}
	}

	public void SetDontTouchIcon(bool is_enable){
		if( _donttouch != null && _donttouch.activeSelf != is_enable ){
			_donttouch.SetActive( is_enable );
		}
	}


	public void SetString( string s ){
		if( _thumb_txt_label != null ){ _thumb_txt_label.text = s; }
	}

	public void InitLocked(){
		// Only the image group and the locked, empty and new icons change; the equip and
		// don't-touch icons and the label keep their state.
		if( _imgset != null ){ _imgset.SetActive( false ); }
		if( _locked_icon != null ){  _locked_icon.SetActive( true ); }
		if( _empty_icon != null ){  _empty_icon.SetActive( false ); }
		if( _new_icon != null ){  _new_icon.SetActive( false ); }
	}

	public void InitEmpty(){
		if( _imgset != null ){ _imgset.SetActive( false ); }
		if( _empty_icon != null ){  _empty_icon.SetActive( true ); }
		if( _locked_icon != null ){  _locked_icon.SetActive( false ); }
		if( _new_icon != null ){  _new_icon.SetActive( false ); }
	}

	public void AddTapCallback( EventDelegate.Callback callback ){
		if( _trigger != null ){
			// A callback can only be removed with the same delegate that was added here.
			EventDelegate.Add( _trigger.onClick, callback );
		}
	}
	public void RemoveTapCallback( EventDelegate.Callback callback ){
		if( _trigger != null ){
			EventDelegate.Remove( _trigger.onClick, callback );
		}
	}

	public void AddPressReleaseCallback( EventDelegate.Callback press_callback, EventDelegate.Callback release_callback ){
		if( _trigger != null ){
			EventDelegate.Add( _trigger.onPress, press_callback );
			EventDelegate.Add( _trigger.onRelease, release_callback );
		}
	}
	public void RemovePressReleaseCallback( EventDelegate.Callback press_callback, EventDelegate.Callback release_callback ){
		if( _trigger != null ){
			EventDelegate.Remove( _trigger.onPress, press_callback );
			EventDelegate.Remove( _trigger.onRelease, release_callback );
		}
	}
}//public class ThumbObj{



}
