/*
 * Fills one deck slot's thumbnail for a card. Init or Set queues SetTask on the TaskWorker, which
 * waits until the DeckThumbs list exists and then calls SetData. SetData shows an empty state, a
 * locked state or a level label, and starts an asset bundle load whose End callback applies the
 * atlas. Create must supply the DeckThumbs first. Reset and Destory cancel the pending task and
 * unload the bundle.
 */
using System.Collections;

namespace UI.Equip{
/// <summary>
/// スロットのコントロール
/// </summary>
public class SlotControl{

	//生成時に登録したスロット番号
	int _slot_index = -1;
	int _seted_card_lid;
	int _seted_lv;
	bool _seted_enable_effect;
	DeckThumbs _thumb;
	ABLoadTask _ab_task;
	/// <summary>
	/// Non-zero only while a queued SetTask has not finished; Reset and Set cancel it by this id.
	/// </summary>
	uint _task_id;

	public SlotControl( int slot_index ){
		_slot_index = slot_index;
	}
	public void Create( DeckThumbs thumb ){
		_thumb = thumb;
	}

	public void Init( int card_lid, int lv, bool enable_effect, LoadingHandleCancelManage cancel_ref ){
		// Reset clears _seted_card_lid, so the following SetData reloads the image even when the
		// card is the same as before.
		Reset();
		_task_id = brivovio.TBsingleton<TaskWorker>.Instance.AddTask( SetTask(card_lid,lv,enable_effect,cancel_ref), false );
	}

	public void Set( int card_lid, int lv, bool enable_effect, LoadingHandleCancelManage cancel_ref ){
		// Unlike Init, this keeps _seted_card_lid and _ab_task, so setting the same card again
		// refreshes only the label and effect, without a new bundle load.
		if( _task_id != 0 ){
			brivovio.TBsingleton<TaskWorker>.Instance.Cancel(_task_id);
		}
		_task_id = 0;
		_task_id = brivovio.TBsingleton<TaskWorker>.Instance.AddTask( SetTask(card_lid,lv,enable_effect, cancel_ref), false );
	}
	public void Reset(){

		if( _ab_task != null ){
			_ab_task.UnloadIfNeed();
		}
		_seted_card_lid = 0;
		_ab_task = null;
		if( _task_id != 0 ){
			brivovio.TBsingleton<TaskWorker>.Instance.Cancel(_task_id);
		}
		_task_id = 0;
	}
	public void Destory(){
		Reset();				
		_thumb = null;
	}


	IEnumerator SetTask( int card_lid, int lv, bool enable_effect, LoadingHandleCancelManage cancel_ref ){
		//ロード待ち
		while( true ){
			// A null thumb means Destory has run, so the task ends. Otherwise it polls once per
			// frame until Thumbs is filled in.
			if( _thumb == null ){
				yield break;
			}
			else{
				if( _thumb.Thumbs != null ){
					break;
				}
			}
			yield return null;
		}

		if( _thumb.Thumbs[_slot_index] == null ){
			yield break;
		}

		_thumb.Thumbs[_slot_index].SetSelectEffect(enable_effect);
		SetData( card_lid, lv, cancel_ref);

		_seted_card_lid = card_lid;
		_seted_lv = lv;
		_seted_enable_effect = enable_effect;
		// Zeroed on completion so that a later Reset or Set does not cancel an id that has already
		// finished.
		_task_id = 0;
	}

	void SetData(int card_lid, int card_lv,  LoadingHandleCancelManage cancel_ref ){
		bool is_image_reset = false;
		// A changed card unloads the previous bundle even when the new value is 0 or -1, which
		// leaves no bundle held.
		if( _seted_card_lid != card_lid ){
			if( _ab_task != null ){
				_ab_task.UnloadIfNeed();
			}
			_ab_task = null;
			is_image_reset = true;
		}

		// 0 shows the empty icon and -1 the locked icon. Any other value gets the formatted level
		// label and, if it changed, a new atlas load.
		if( card_lid == 0 ){
			_thumb.Thumbs[_slot_index].InitEmpty();
		}
		else if( card_lid == -1 ){
			_thumb.Thumbs[_slot_index].InitLocked();
		}
		else{
			string lv_base = brivovio.TBsingleton<MessageManager>.Instance.GetMessage( 3702 );
			string lv_text = string.Format( lv_base, card_lv );
			_thumb.Thumbs[_slot_index].SetString( lv_text );

			if( is_image_reset ){
				_thumb.Thumbs[_slot_index].ImageReset();

				int card_thumb = brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_thumbAtlas( card_lid );
				_ab_task = new ABLoadTask( card_thumb, End, cancel_ref, null );
				_ab_task.LoadStart();
			}
		}
	}
	private void End( bool error, int ab_id, AssetBundleFileHandle load_handle, object id_data ){
		if( error ){
			return;
		}
		if( _thumb.Thumbs == null ){
			return;
		}
		UIAtlas thumb_atlas = load_handle.GetAsset<UnityEngine.GameObject>().GetComponent<UIAtlas>();
		if( thumb_atlas == null ){
			return;
		}
		_thumb.Thumbs[_slot_index].ImgSp.atlas = thumb_atlas;
		// The sprite name comes from _seted_card_lid, the card SetTask recorded after SetData, not
		// from anything passed with the load.
		_thumb.Thumbs[_slot_index].ImgSp.spriteName = SpriteNameUtility.GetCardThumbnailName(_seted_card_lid);
	}
}

}
