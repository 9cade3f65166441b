/*
 * Builds the five deck thumbnail slots under a UI grid once their prefab has loaded from an asset
 * bundle. Create stores the grid and the tap and long-press callbacks, and Init starts the load.
 * The End callback then instantiates one prefab copy per slot, wraps it in a ThumbObj and wires it
 * to a per-slot DeckSlotActionContainer. Reset undoes all of this and unloads the load task, and
 * Update forwards to the containers.
 */
using UnityEngine;
using brivovio;

using UI;

namespace UI
{
namespace Equip
{
public class DeckThumbs
{
		private const int SLOTS_NUM = 5;
		private ABLoadTask _task;
		private UIGrid _equip_deck_grid;
		private ThumbObj[] _thumbs;
		private GameObject[] _thumbs_go;

		private SlotTapCallback _slot_tap_callback;
		private SlotTapCallback _slot_longpress_callback;
		private DeckSlotActionContainer[] _actions;

		public DeckThumbs()
		{
				_actions = new DeckSlotActionContainer[SLOTS_NUM];
		}

		public ThumbObj[] Thumbs
		{
				get{ return _thumbs; }
		}

		/// <summary>
		/// Destroy runs first, so a second Create drops the thumbnails and callbacks left from the
		/// first.
		/// </summary>
		public void Create(UIGrid equip_deck_grid, SlotTapCallback tap_callback, SlotTapCallback longpress_callback)
		{
				Destroy();
				_equip_deck_grid = equip_deck_grid;
				_slot_tap_callback = tap_callback;
				_slot_longpress_callback = longpress_callback;
		}

		public void Reset()
		{
				if(_task != null){
					_task.UnloadIfNeed();
			}
				_task = null;

				// Callbacks are unhooked from each thumb before that thumb is destroyed, and only
				// for slots that received a container in End.
				if(_thumbs != null){
						for(int i=0;i<_thumbs.Length;i++){
								DeckSlotActionContainer a = _actions[i];
								if(a != null){
										_thumbs[i].RemoveTapCallback((new EventDelegate.Callback(a.TapExcute)));
										_thumbs[i].RemovePressReleaseCallback((new EventDelegate.Callback(a.PressExcute)), (new EventDelegate.Callback(a.ReleaseExcute)));
								}
								_thumbs[i].Destroy();
						}
				}
				_thumbs = null;

				for(int i=0;i<_actions.Length;i++){
						if(_actions[i] != null){
								_actions[i].Destroy();
						}
						_actions[i] = null;
				}

				if(_thumbs_go != null){
						for(int i=0;i<_thumbs_go.Length;i++){
								Object.Destroy(_thumbs_go[i]);
								_thumbs_go[i] = null;
						}
				}
				_thumbs_go = null;
		}

		public void Destroy()
		{
				Reset();
				_equip_deck_grid = null;
				_slot_tap_callback = null;
				_slot_longpress_callback = null;
		}

		public void Init(LoadingHandleCancelManage cancel_ref)
		{
				// Resetting first unloads any earlier task and clears the old slots, so End never
				// builds on top of existing objects.
				Reset();
				
				//サムネイルのPrefabをさっさとロードしてしまう。
				int ab_id = 124;
				_task = new ABLoadTask(ab_id, new ABLoadTask.LoadEndCallback(End), cancel_ref, null);
				_task.LoadStart();
		}

		private void End(bool error, int ab_id, AssetBundleFileHandle load_handle, object id_data)
		{
				//ここでロードが終わっているので、prefabのインスタンスとスロットの動的生成
				//ロードした後、もうすでにゲームオブジェクトがあったらおかしくなっちゃいますよ

				if(!error && _equip_deck_grid != null){
						_thumbs = new ThumbObj[SLOTS_NUM];
						_thumbs_go = new GameObject[SLOTS_NUM];
						for(int i=0;i<SLOTS_NUM;i++){
								GameObject prefab = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(ab_id, false);
								GameObject go = GameObject.Instantiate(prefab) as GameObject;
								
								if(go == null){ continue; }
								
								_thumbs_go[i] = go;
								//親を決める
								Common.InitTrans(_equip_deck_grid.transform, go.transform);
								
								_thumbs[i] = new ThumbObj();
								_thumbs[i].Create(go);
								
								// The container receives the slot index i along with both stored
								// callbacks.
								DeckSlotActionContainer da = new DeckSlotActionContainer();
								da.Create(i, _slot_tap_callback, _slot_longpress_callback);
								
								_thumbs[i].AddTapCallback(new EventDelegate.Callback(da.TapExcute));
								_thumbs[i].AddPressReleaseCallback((new EventDelegate.Callback(da.PressExcute)), (new EventDelegate.Callback(da.ReleaseExcute)));
								
								_actions[i] = da;
						}

						//ポジション整理
						_equip_deck_grid.Reposition();
				}
		}

		public void Update()
		{
				if(_actions != null){
						for(int i=0;i<_actions.Length;i++){
								if(_actions[i] != null){
										_actions[i].Update();
								}
						}
				}
		}
}
}
}
