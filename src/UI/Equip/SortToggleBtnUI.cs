/*
 * Wraps one sort button whose GameObject carries a UIButton and UIToggle components. Create finds
 * the toggle that starts active, sets the label text and hooks OnTap. OnTap locks the toggles and
 * reports the button's id, and InitChecked sets the checked look and unlocks them. Destory
 * restores the toggles to their starting state and unhooks the click.
 */
using UnityEngine;

namespace UI.Equip{

/// <summary>
/// ソートに使用しているUIを扱います
/// </summary>
public class SortToggleBtnUI {
	public delegate void BtnCallback(int id);
	public enum BtnType{
		Category,
		Order,
	}

	UIButton _ui_btn;
	UIToggle[] _ui_toggles;
	BtnCallback _callback;
	int _init_toggle_index = -1;

	int _id = -1;

	public SortToggleBtnUI(){}

	public void Create( Transform trans, string name, BtnType type, int id, BtnCallback callback ){

		// Destory runs first, so calling Create again detaches the earlier OnTap handler and
		// restores the previous toggles.
		Destory();
		if( trans == null ){
			return;
		}

		_id = id;
		_callback = callback;

		//_init_toggle_index 取得
		_ui_toggles = trans.GetComponents<UIToggle>();
		if( _ui_toggles != null ){
			for( int i=0;i<_ui_toggles.Length;++i ){
				UIToggle tgl = _ui_toggles[i];
				if( tgl == null ){ continue; }
				if( tgl.startsActive ){
					_init_toggle_index = i;
					break;
				}
			}

		}
		//テキスト設定
		switch( type ){
			case BtnType.Category: OutGameMessage.setLabelMessage( trans.gameObject, "text", OutGameMessage.getMsgData( 4455, name )); break;
			case BtnType.Order   : OutGameMessage.setLabelMessage( trans.gameObject, "text", OutGameMessage.getMsgData( 4455, name )); break;
			default: break;
		}

		_ui_btn = trans.GetComponent<UIButton>();
		if( _ui_btn != null ){
			EventDelegate.Add( _ui_btn.onClick, OnTap );
		}
	}

	/// <summary>
	/// Example: with two toggles where index 0 starts active, true turns toggle 0 off and toggle 1
	/// on, and false does the reverse. Only false re-enables toggles that OnTap disabled.
	/// </summary>
	public void InitChecked( bool is_checked ){
		if( _ui_toggles != null ){
			for( int i=0;i<_ui_toggles.Length;++i ){
				UIToggle tgl = _ui_toggles[i];
				if( tgl == null ){ continue; }
				if( !is_checked ){
					_ui_toggles[i].enabled = true;	//動作中のクリックを復帰
				}

				if( i == _init_toggle_index ){
					tgl.value = is_checked ? false : true;
				}
				else{
					tgl.value = is_checked ? true : false;
				}
			}
		}
	}

	public void Destory(){
		_id = -1;
		_callback = null;
		if( _ui_toggles != null ){
			for( int i=0;i<_ui_toggles.Length;++i ){
				if( _ui_toggles[i] == null ){ continue; }
				_ui_toggles[i].value = _ui_toggles[i].startsActive ? true : false;
				_ui_toggles[i].enabled = true;
			}
		}
		_ui_toggles = null;

		if( _ui_btn != null ){
			EventDelegate.Remove( _ui_btn.onClick, OnTap );
		}
		_ui_btn = null;
	}

	void OnTap(){
		if( _ui_toggles != null ){
			for( int i=0;i<_ui_toggles.Length;++i ){
				// Every toggle is disabled, so further clicks cannot flip them until
				// InitChecked(false) or Destory enables them again.
				_ui_toggles[i].enabled = false;
			}
		}
		if( _callback != null ){
			_callback(_id);
		}
	}
}


}
