/*
 * Runs the equipment sort dialog. It holds a pending category and order: taps on the category and
 * order buttons change them and update the toggles. The decide button reports the pending pair
 * through a callback, and the close button calls a separate callback. Create builds the buttons
 * from panel paths, Init sets the starting selection, and Show plays the half-black overlay when
 * the dialog opens or closes.
 */
using UnityEngine;
using UI.Equip.Sort;

namespace UI{
public class EquipSortWindow : PanelBase, UI.Equip.IFinalReset{
	public delegate void SortDicideCallback( CategoryType category, OrderType order  );

	/// <summary>
	/// Pending selection, changed by taps and sent to the decide callback only when the decide
	/// button is pressed.
	/// </summary>
	CategoryType _category;
	OrderType _order;
	int _depth;
	SortDicideCallback _sort_decide_callback;
	VoidDelegateCallback _close_callback;

	UI.Equip.SortToggleBtnUI[] _category_toggles;

	UI.Equip.SortToggleBtnUI[] _order_toggles;

	bool _is_show;

	/// <summary>
	/// カテゴリーボタンに並べる順番
	/// </summary>
	readonly CategoryType[] CATEGORY_BTNS = new CategoryType[]{
		CategoryType.Level,
		CategoryType.Rarity,
		CategoryType.Get,
		CategoryType.TP,
		CategoryType.Score,
		CategoryType.Skill,
		CategoryType.SkillValue,
		CategoryType.BombValue,
		CategoryType.Dirt,
		CategoryType.Drop,
		CategoryType.Exp,
	};

	public EquipSortWindow(){}

	public override void Create(GameObject go){

		// Destroy runs first, so calling Create again unhooks the old toggle buttons before new
		// ones are made.
		Destroy();
		base.Create(go);

		if( _panel != null ){
			UIPanel ui_panel = _panel.GetComponent<UIPanel>();
			if( ui_panel != null ){
				// Kept so Show can place the half-black overlay at one depth below this panel.
				_depth = ui_panel.depth;
			}
		}

		OutGameMessage.setLabelMessage( _panel, "animation/title_btn/Txt_index", 4062 );
		OutGameMessage.setLabelMessage( _panel, "animation/title_btn/button_L/text", 298 );
		OutGameMessage.setLabelMessage( _panel, "animation/title_btn/button_R/text", 87 );

		_category_toggles = new UI.Equip.SortToggleBtnUI[CATEGORY_BTNS.Length];
		for( int i=0;i<_category_toggles.Length;++i ){
			_category_toggles[i] = new UI.Equip.SortToggleBtnUI();
			// Button paths are numbered from 1, so CATEGORY_BTNS[i] maps to "button" + (i + 1).
			Transform btn_tra = brivovio.TBmonoBehaviour.SearchAssignPass<Transform>( _panel.transform, "animation/title_btn/category_01/button" + (i+1)  );		
			if( btn_tra != null ){
				CategoryType type = CATEGORY_BTNS[i];
				string name = Utility.GetCategoryTypeName(type);
				// The id is (int)type, which OnTapCateroyBtn casts back to CategoryType.
				_category_toggles[i].Create( btn_tra, name, UI.Equip.SortToggleBtnUI.BtnType.Category, (int)type, OnTapCateroyBtn );
			}
		}

		_order_toggles = new UI.Equip.SortToggleBtnUI[2];
		for( int i=0;i<_order_toggles.Length;++i ){
			_order_toggles[i] = new UI.Equip.SortToggleBtnUI();
			Transform btn_tra = brivovio.TBmonoBehaviour.SearchAssignPass<Transform>( _panel.transform, "animation/title_btn/category_02/button" + (i+1)  );		
			if( btn_tra != null ){
				string name = string.Empty;
				int id = -1;
				// button1 is DESC with id 0 and button2 is ASC with id 1; OnTapOrderyBtn casts
				// these ids to OrderType.
				if( i == 0 ){
					name = Utility.GetOrderTypeName( OrderType.DESC );
					id = 0;
				}
				else if( i == 1 ){
					name = Utility.GetOrderTypeName( OrderType.ASC );
					id = 1;
				}

				_order_toggles[i].Create( btn_tra, name, UI.Equip.SortToggleBtnUI.BtnType.Order, id, OnTapOrderyBtn );
			}
		}

		UIButton decide_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/title_btn/button_L" );
		if( decide_btn != null ){
			EventDelegate.Set( decide_btn.onClick, OnDecideBtn );	//1つしか作られないので、handlerを繋げない。誰かが使っていたら掃除して繋げる
		}
		UIButton close_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>( _panel.transform, "animation/title_btn/button_R" );
		if( close_btn != null ){
			EventDelegate.Set( close_btn.onClick, OnCloseBtn ); // 上記と同様
		}
		_is_show = false;
	}

	public override void Destroy(){

		Reset();

		if( _category_toggles != null ){
			for( int i=0;i<_category_toggles.Length;++i ){
				_category_toggles[i].Destory();
			}
		}
		_category_toggles = null;
		
		if( _order_toggles != null ){
			for( int i=0;i<_order_toggles.Length;++i ){
				_order_toggles[i].Destory();
			}
		}
		_order_toggles = null;

		_is_show = false;
		base.Destroy();
	}

	public bool Init( CategoryType category, OrderType order ){
		// Clears the callbacks, so SetDecideBtnCallback and SetCloseBtnCallback must be called
		// after Init.
		Reset();

		_category = category;
		_order = order;
		SetupCategory( _category, false );
		SetupOrder( _order, false );
		return true;
	}

	void SetupCategory( CategoryType category, bool target_ignore ){
		if( _category_toggles != null ){
			for( int i=0;i<_category_toggles.Length;++i ){
				// The toggle index is compared with the enum's integer value, not looked up in
				// CATEGORY_BTNS.
				if( i == (int)category ){
					// On a tap, target_ignore is true: the tapped button keeps its toggle state
					// and only the others are unchecked. Init passes false, so the target is
					// checked as well.
					if( !target_ignore ){
						_category_toggles[i].InitChecked( true );
					}
				}
				else{
					_category_toggles[i].InitChecked( false );
				}
			}
		}
	}
	void SetupOrder( OrderType order, bool target_ignore ){
		if( _order_toggles != null ){
			for( int i=0;i<_order_toggles.Length;++i ){
				if( i == (int)order ){
					if( !target_ignore ){
						_order_toggles[i].InitChecked( true );
					}
				}
				else{
					_order_toggles[i].InitChecked( false );
				}
			}
		}
	}


	public void Reset(){
		// Only the callbacks are cleared; the pending selection and toggle states stay as they
		// are.
		_sort_decide_callback = null;
		_close_callback = null;
	}
	public void FinalReset(){
		Reset();
	}

	public void SetDecideBtnCallback( SortDicideCallback callback ){
		_sort_decide_callback = callback;
	}
	public void SetCloseBtnCallback( VoidDelegateCallback callback ){ 
		_close_callback = callback;
	}

	void OnDecideBtn(){
		if( _sort_decide_callback != null ){
			_sort_decide_callback( _category, _order  );
		}
	}
	void OnCloseBtn(){
		if( _close_callback != null ){
			_close_callback();
		}
	}
	void OnTapCateroyBtn( int id ){
		TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
		_category = (CategoryType)id;
		SetupCategory( _category ,true );
	}
	void OnTapOrderyBtn( int id ){
		TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
		_order = (OrderType)id;
		SetupOrder( _order ,true );
	}

	public override void Show( bool hide = false, int option = 0 ){
		//すでに指定の状態なら無視
		if( _is_show == hide ){
			if( !hide ){
				// The overlay goes one depth below the panel's own depth, which Create read from
				// its UIPanel.
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime( _depth - 1 );
			}
			else{
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
			}
			base.Show( hide, option );
			_is_show = !hide;
		}
	}

	public override void Update(){
		base.Update();
	}
}

}
