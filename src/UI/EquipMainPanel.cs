/*
 * Drives the equipment screen for the current character: the stand image, the costume card, five
 * deck slots and a list of summed card effects. Create finds the widgets by path and builds the
 * helper objects (CharaStand, CardImageAssigner, DeckThumbs, DeckThumbCards). InitByUserData then
 * fills them from UserInfoManger data and rebuilds the effect rows by cloning a hidden template.
 * Taps and long presses go to callbacks set by the owner, and slot and costume taps are dropped
 * when the character has no data. Update has to run each frame for the costume-card long-press
 * timer and the thumbnails, and Destroy undoes what Create subscribed and built.
 */
using UnityEngine;
using System.Collections.Generic;
using brivovio;
using UI.Equip;

namespace UI
{
	public class EquipMainPanel : PanelBase,IFinalReset
	{
		#region 定数

		public delegate void CardCallback (long card_data_id);

		#endregion


		#region 公開変数
		#endregion

		#region 非公開変数

		/// <summary>
		/// Hidden template row; every effect row is an active clone of it, and Create moves it out
		/// of the effect grid.
		/// </summary>
		GameObject _origin_effect_gobj;
		UISprite _chara_cate_sp;
		UISprite _chara_name_sp;
		Transform _chara_stand_pos;
		List<UITweener> _chara_stand_color_animes;
		UISprite _costume_card_sp;
		UIGrid _equip_deck_grid;
		UIGrid _equip_effect_grid;
		UIButton _have_list_btn;
		UILabel _have_num_label;
		UILabel _have_num_full_label;
		UIButton _extension_btn;

		/// <summary>
		/// Listener on the costume card sprite; Destroy removes the same tap and press handlers
		/// Create added.
		/// </summary>
		UIEventListener _costume_card_liner;

		CardImageAssigner _costume_card;
		DeckThumbs _thumb;
		DeckThumbCards _thumb_card;
		CharaStand _chara_stand;
		/// <summary>
		/// Owns the effect row clones; they are destroyed whenever the rows are rebuilt and in
		/// Destroy.
		/// </summary>
		List<GameObject> _effect_clone_list;
		List<EffectDataObj> _effect_data_list;


		SlotTapCallback _slot_tap_callback;
		VoidDelegeteCallback _costume_tap_callback;
		VoidDelegeteCallback _have_list_callback;
		CardCallback _card_longpress_callback;
		VoidDelegeteCallback _extension_callback;

		/// <summary>
		/// Seconds left before a held costume card counts as a long press; 0 means no press is
		/// pending.
		/// </summary>
		float _longpress_limit_sec;
		/// <summary>
		/// Card data id per slot, null until InitByUserData; entries start at -1 and take the
		/// character's slot values, and entries of 0 or below are treated as holding no card.
		/// </summary>
		long[] _slot_card_data_ids;
		const int SLOT_NUM = 5;
		/// <summary>
		/// Data id of the equipped costume card; the long-press callback only fires while this is
		/// above 0.
		/// </summary>
		long _cos_card_data_id;
		/// <summary>
		/// False when the current character's data has id 0; slot and costume taps are ignored
		/// then.
		/// </summary>
		bool _is_have_chara;
		bool _is_show;
		/// <summary>
		/// Sum of effect values per funcParam across the equipped cards, rebuilt by InitEffectData
		/// so each funcParam gets one row.
		/// </summary>
		System.Collections.Generic.Dictionary<int,int> summarizeEffect = new Dictionary<int, int>();
		#endregion


		#region プロパティ

		#endregion

		#region static関数
		#endregion


		#region 基本処理

		public EquipMainPanel ()
		{
			;
		}

		public override void Create (GameObject go)
		{
			// Destroy first so a repeated Create does not leave old button handlers, listeners or
			// clones behind.
			Destroy ();

			base.Create (go);

			OutGameMessage.setMsgData(_panel, "inventry/title", 294);
			OutGameMessage.setMsgData(_panel, "inventry/s", 685);
			OutGameMessage.setLabelMessage(_panel, "FrontUIPnl/tap_card", OutGameMessageIndexer.MENU_EQUIP4451);
			OutGameMessage.setLabelMessage(_panel, "FrontUIPnl/tap_cloth", OutGameMessageIndexer.MENU_EQUIP1401);
			OutGameMessage.setLabelMessage(_panel, "com_btn_001/Txt_other_btn_001", OutGameMessageIndexer.MENU_EQUIP4061);
			OutGameMessage.setLabelMessage(_panel, "com_btn_002/Txt_other_btn_001", OutGameMessageIndexer.MENU_EQUIP686);
			//所持カード名数表示
			_have_num_label = _panel.transform.SearchAssignPass<UILabel>("inventry/num");
			// Count labels stay blank until InitByUserData writes the user's values.
			if(_have_num_label != null){
				_have_num_label.text = string.Empty;
			}

			//所持上限カード名数表示
			_have_num_full_label = _panel.transform.SearchAssignPass<UILabel>("inventry/num_full");
			if(_have_num_full_label != null){
				_have_num_full_label.text = string.Empty;
			}

			//所持リストボタン
			_have_list_btn = _panel.transform.SearchAssignPass<UIButton>("com_btn_001");
			if(_have_list_btn != null){
				EventDelegate.Add(_have_list_btn.onClick,OnHaveListBtnTap);
			}

			//拡張ボタン
			_extension_btn = _panel.transform.SearchAssignPass<UIButton>("com_btn_002");
			if(_extension_btn != null){
				EventDelegate.Add(_extension_btn.onClick,OnExtensionBtnTap);
			}

			UISprite effect_origin_sp = _panel.transform.SearchAssignPass<UISprite>("FrontUIPnl/card_L");
			_equip_effect_grid = _panel.transform.SearchAssignPass<UIGrid>("Scroll/Scroll View/Grid");
			_origin_effect_gobj = _panel.transform.SearchAssignPass ("Scroll/Scroll View/Grid/effect01");
			UIScrollView scroll_view = _panel.transform.SearchAssignPass<UIScrollView>("Scroll/Scroll View/");

			// The template is hidden and reparented to the scroll view's parent, so it is no
			// longer a child of the grid that holds the clones.
			if (_origin_effect_gobj != null) {
				_origin_effect_gobj.SetActive (false);
				if (scroll_view != null) {
					_origin_effect_gobj.transform.parent = scroll_view.transform.parent;
				}
			}

			_chara_cate_sp = _panel.transform.SearchAssignPass<UISprite> ("FrontUIPnl/CharCategory");
			_chara_name_sp = _panel.transform.SearchAssignPass<UISprite> ("FrontUIPnl/CharCategory/CharName");
			var chara_stand_parent = _panel.transform.Find ("CharPnl/CharStand");
			_chara_stand_pos = _panel.transform.Find ("CharPnl/CharStand/pos_chr");
			// If the stand parent is missing, the tweener list stays null and that null is passed
			// to CharaStand.Create.
			if (chara_stand_parent != null) {
				_chara_stand_color_animes = new List<UITweener> ();
				_chara_stand_color_animes.AddRange (chara_stand_parent.GetComponents<UITweener> ());
			}

			_costume_card_sp = _panel.transform.SearchAssignPass<UISprite> ("FrontUIPnl/card_L");
			_equip_deck_grid = _panel.transform.SearchAssignPass<UIGrid> ("deck");

			UIAtlas costume_atlas = null;
			// The atlas is read before the sprite name is cleared, then handed with the name
			// card_L_empty to the costume card assigner.
			if (_costume_card_sp != null) {
				costume_atlas = _costume_card_sp.atlas;
				_costume_card_sp.spriteName = string.Empty;
			}

			//handle作成
			_chara_stand = new CharaStand ();
			_chara_stand.Create (_chara_stand_pos,_chara_stand_color_animes);
			
			_costume_card = new CardImageAssigner ();
			_costume_card.Create (	_costume_card_sp,
			                       	CardImageAssigner.Type.Detail,
			                       	costume_atlas,
			                       	"card_L_empty");

			_thumb = new DeckThumbs ();
			_thumb.Create (	_equip_deck_grid,
			               OnSlotTap,
			               OnSlotLongPress);
			
			_thumb_card = new DeckThumbCards ();
			// DeckThumbCards is built on the DeckThumbs instance, so _thumb has to exist first.
			_thumb_card.Create (_thumb);

			_effect_clone_list = new List<GameObject> ();
			_effect_data_list = new List<EffectDataObj> ();
			summarizeEffect.Clear();

			//コスチュームタッチ
			if (_costume_card_sp != null) {
				// onPress arms and cancels the long-press timer that Update counts down; onClick
				// is the plain tap.
				_costume_card_liner = UIEventListener.Get (_costume_card_sp.gameObject);
				_costume_card_liner.onClick += OnCostumeCardTap;
				_costume_card_liner.onPress += OnCostumeCardPress;
			}

			_is_show = false;

			return;
		}

		public override void Destroy ()
		{
			// Reset runs while the helper objects still exist, because it calls their Reset
			// methods.
			Reset ();

			_origin_effect_gobj = null;
			_chara_cate_sp = null;
			_chara_name_sp = null;
			_chara_stand_pos = null;
			_chara_stand_color_animes = null;
			_costume_card_sp = null;
			_equip_deck_grid = null;
			_equip_effect_grid = null;
			_slot_tap_callback = null;
			_costume_tap_callback = null;
			_have_list_callback = null;
			_card_longpress_callback = null;
			_extension_callback = null;
			_have_num_label = null;
			_have_num_full_label = null;

			if(_have_list_btn != null){
				EventDelegate.Remove(_have_list_btn.onClick,OnHaveListBtnTap);
				_have_list_btn = null;
			}
			
			if(_extension_btn != null){
				EventDelegate.Remove(_extension_btn.onClick,OnExtensionBtnTap);
				_extension_btn = null;
			}

			if (_costume_card_liner != null) {
				_costume_card_liner.onClick -= OnCostumeCardTap;
				_costume_card_liner.onPress -= OnCostumeCardPress;
				_costume_card_liner = null;
			}

			if (_costume_card != null) {
				_costume_card.Destroy ();
				_costume_card = null;
			}
			
			if (_chara_stand != null) {
				_chara_stand.Destroy ();
				_chara_stand = null;
			}
			
			if (_thumb != null) {
				_thumb.Destroy ();
				_thumb = null;
			}
			
			if (_thumb_card != null) {
				_thumb_card.Destroy ();
				_thumb_card = null;
			}

			if (_effect_data_list != null) {
				_effect_data_list.Clear ();
				_effect_data_list = null;
			}

			// Clones are scene GameObjects and must be destroyed explicitly; clearing the list
			// alone would leave them in the scene.
			if (_effect_clone_list != null) {
				for (int i=0; i<_effect_clone_list.Count; i++) {
					Object.Destroy (_effect_clone_list [i]);
				}
				_effect_clone_list.Clear ();
				_effect_clone_list = null;
				summarizeEffect.Clear();
			}

			_is_show = false;

			base.Destroy ();

			return;
		}

		public void SetSlotTapCallback (SlotTapCallback callback)
		{
			_slot_tap_callback = callback;

			return;
		}

		void OnSlotTap (int slot_index)
		{
			// Slot taps do nothing for a character without data.
			if (!_is_have_chara) {
				return;
			}

			if (_slot_tap_callback != null) {
				_slot_tap_callback (slot_index);
			}

			return;
		}

		public void SetCostumeCardTapCallback (VoidDelegeteCallback callback)
		{
			_costume_tap_callback = callback;

			return;
		}

		void OnCostumeCardTap (GameObject go)
		{
			if (!_is_have_chara) {
				return;
			}

			if (_costume_tap_callback != null) {
				_costume_tap_callback ();
			}

			return;
		}

		public void SetHaveListBtnCallback (VoidDelegeteCallback callback)
		{
			_have_list_callback = callback;

			return;
		}

		public void SetExtensionBtnCallback (VoidDelegeteCallback callback)
		{
			_extension_callback = callback;

			return;
		}

		void OnHaveListBtnTap ()
		{
			if (_have_list_callback != null) {
				_have_list_callback ();
			}
			return;
		}

		void OnExtensionBtnTap ()
		{
			if (_extension_callback != null) {
				_extension_callback ();
			}
			return;
		}
		public void SetCardLongPressCallback (CardCallback callback)
		{
			_card_longpress_callback = callback;
			
			return;
		}

		void OnCostumeCardPress (GameObject go, bool state)
		{
			// Pressing arms a 0.2 second timer and releasing clears it; a press held past 0.2
			// seconds makes Update fire the long-press callback with the costume card id, while a
			// release at 0.1 seconds fires nothing.
			if (state) {
				_longpress_limit_sec = 0.2f;
			} else {
				_longpress_limit_sec = 0f;
			}
			
			return;
		}
		
		void OnSlotLongPress (int slot_index)
		{
			// Only indices 0 to 4 are accepted; before InitByUserData the id array is null, and
			// ids of 0 or -1 have no card to report.
			if (slot_index >= SLOT_NUM || slot_index < 0) {
				return;
			}
			
			if (_slot_card_data_ids == null) {
				return;
			}
			
			if (_slot_card_data_ids [slot_index] <= 0) {
				return;
			}
			
			if (_card_longpress_callback != null) {
				_card_longpress_callback (_slot_card_data_ids [slot_index]);
			}
			
			return;
		}
		
		/// <summary>
		/// Clears the helpers and per-character state but keeps widgets and callbacks, so
		/// InitByUserData can refill the same panel.
		/// </summary>
		public void Reset ()
		{
			if (_chara_stand != null) {
				_chara_stand.Reset ();
			}
			
			if (_costume_card != null) {
				_costume_card.Reset ();
			}
			
			if (_thumb_card != null) {
				_thumb_card.Reset ();
			}
			
			_is_have_chara = false;
			_slot_card_data_ids = null;
			_cos_card_data_id = 0;
			
			if (_thumb != null) {
				_thumb.Reset ();
			}
			
			return;
		}
		
		public void FinalReset ()
		{
			Reset ();
			
			return;
		}
		
		public bool InitByUserData (LoadingHandleCancelManage cancel_ref)
		{
			// Always returns true; both branches below fill the stand, costume card, five
			// thumbnails and effect rows.
			Reset ();

			//コストのサムネを更新
			if (_thumb != null) {
				_thumb.Init (cancel_ref);
			}

			//所持数の表示
			if(_have_num_label != null){
				_have_num_label.text = TBsingleton<UserInfoManger>.Instance.GetUserData().cardNum.ToString();
			}
			//所持数上限の表示
			if(_have_num_full_label != null){
				_have_num_full_label.text = TBsingleton<UserInfoManger>.Instance.GetUserData().cardHolderNum.ToString();
			}

			OutGameManager out_game = TBsingleton<OutGameManager>.Instance;
			int cur_chara = out_game.getCurrentChara ();

			if (_chara_name_sp != null) {
				_chara_name_sp.spriteName = SpriteNameUtility.GetCharacterFontName (cur_chara);
			}


			int user_costume_id = CharaCostumeData.GetUserSettingCostumeId (cur_chara);
			
			// Every slot id starts at -1; slots the character's array does not reach keep that
			// value.
			_slot_card_data_ids = new long[SLOT_NUM];
			for (int i=0; i<_slot_card_data_ids.Length; i++) {
				_slot_card_data_ids [i] = -1;
			}

			UserInfoManger.CHAR_DATA cur_chara_data = TBsingleton<UserInfoManger>.Instance.GetCharData (cur_chara);
			// A character entry with id 0 is treated as not owned: the stand is set that way, the
			// costume card gets 0, all five thumbnails get lid -1 at level 0, and no effect rows
			// are made.
			if (cur_chara_data.id == 0) {
				_is_have_chara = false;
				
				_cos_card_data_id = 0;

				_chara_stand.Set (user_costume_id ,_is_have_chara, cancel_ref);
				_costume_card.Set (0, cancel_ref);
				_thumb_card.Init (new int[]{-1,-1,-1,-1,-1}, 
				                  new int[] {0,0,0,0,0},
				                  new bool[]{false,false,false,false,false}, cancel_ref);
				
				InitEffectData (0,null);
			} else {
				_is_have_chara = true;
				
				_chara_stand.Set (user_costume_id ,_is_have_chara, cancel_ref);

				long costume_card_data_id = cur_chara_data.costumeCardDataId;
				UserInfoManger.CARD_DATA cos_card_data = TBsingleton<UserInfoManger>.Instance.GetCardDataByDataid (costume_card_data_id);
				_costume_card.Set (cos_card_data.lid, cancel_ref);
				_cos_card_data_id = cos_card_data.dataId;
				
				int[] lids = new int[] {-1,-1,-1,-1,-1};
				int[] lvs = new int[SLOT_NUM];
				List<CardUtility.EffectData> effect_data_list = new List<CardUtility.EffectData>();

				long[] slots = cur_chara_data.cardSlots;
				int all_tp = 0;
				if (slots != null) {
					// Example: cardSlots {101, 0, -1} gives slot ids {101, 0, -1, -1, -1} and lids
					// {lid of card 101 if found, 0, -1, -1, -1}; only card 101 adds a level,
					// effects and tp.
					for (int i = 0; i < lids.Length; i++) {
						
						if (i >= slots.Length) {
							continue;
						}
						
						long cur_data = slots [i];
						_slot_card_data_ids [i] = cur_data;
						
						if (cur_data == -1) {
							continue;
						}
						
						if (cur_data == 0) {
							lids [i] = 0;
							continue;
						}
						
						long cur_card_data = cur_data;
						UserInfoManger.CARD_DATA card = TBsingleton<UserInfoManger>.Instance.GetCardDataByDataid (cur_card_data);
						
						// A card that cannot be found still leaves its id in _slot_card_data_ids,
						// so a long press on that slot reports it.
						if (card == null) {
							continue;
						}
						
						if (card.dataId == 0) {
							continue;
						}
						
						lids [i] = card.lid;
						lvs [i] = CardUtility.GetLv (card.lid, card.totalExp);

						CardUtility.EffectData[] effects = CardUtility.GetEffectData (new CardUtility.CardData (card.lid, lvs[i]));
						if (effects != null) {
							effect_data_list.AddRange (effects);
						}
						
						all_tp += card.tp;
					}
				}

				_thumb_card.Init (lids, lvs, new bool[]{false,false,false,false,false}, cancel_ref);
				
				InitEffectData (all_tp, effect_data_list.ToArray());
			}
			return true;
		}

		void InitEffectData (int tp, CardUtility.EffectData[] datas)
		{
			// Removes the rows from the previous call first, so calling this again replaces rows
			// instead of adding to them.
			if (_effect_clone_list != null) {
				for (int i=0; i<_effect_clone_list.Count; i++) {
					GameObject obj = _effect_clone_list [i];
					Object.Destroy (obj);
				}
				_effect_clone_list.Clear ();
			}
			summarizeEffect.Clear();

			if (_effect_data_list != null) {
				_effect_data_list.Clear ();
			}

			// Without the template no rows can be cloned, so the method stops after clearing.
			if (_origin_effect_gobj == null) {
				return;
			}

			// The summed tp gets its own first row, only when above 0.
			if (tp > 0) {
				EffectDataObj normal_effect_data_obj = CreateNormalEffectData ();
				normal_effect_data_obj.InitByTp (tp);
				_effect_data_list.Add (normal_effect_data_obj);
			}
			
			if (datas != null) {
				for (int i=0; i<datas.Length; i++) {
					CardUtility.EffectData data = datas [i];
					if (data == null) {
						continue;
					}
					// Effects with the same funcParam are merged: values 10 and 5 under funcParam
					// 3 become one row (3, 15).
					if(summarizeEffect.ContainsKey(data.funcParam)){
						summarizeEffect[data.funcParam] += data.value;
						continue;
					}
					summarizeEffect.Add(data.funcParam,data.value);
				}
				foreach(KeyValuePair<int,int> kvp in summarizeEffect){
					EffectDataObj normal_effect_data_obj = CreateNormalEffectData ();
					normal_effect_data_obj.InitByEffectData (kvp.Key,kvp.Value);
					_effect_data_list.Add (normal_effect_data_obj);
				}
			}

			if (_equip_effect_grid != null) {
				_equip_effect_grid.repositionNow = true;
			}

			return;
		}

		EffectDataObj CreateNormalEffectData ()
		{
			// The clone is activated because the template itself is kept inactive, and it is
			// recorded so the next rebuild or Destroy removes it.
			GameObject clone = Object.Instantiate (_origin_effect_gobj) as GameObject;
			clone.SetActive (true);
			
			_effect_clone_list.Add (clone);
			
			// The grid transform and the clone are passed to Common.InitTrans before the row
			// wrapper is built.
			Common.InitTrans (_equip_effect_grid.transform, clone.transform);
			
			EffectDataObj normal_effect_data_obj = new EffectDataObj (clone);
			return normal_effect_data_obj;
		}

		public override void Show (bool hide = false, int option = 0)
		{
			// Only forwards real changes: when shown, only a hide request passes; when hidden,
			// only a show request passes; repeated calls with the same state do nothing.
			if (_is_show == hide) {
				base.Show (hide, option);
				_is_show = !hide;
			}
			
			return;
		}
		
		public override void Update ()
		{
			if (_longpress_limit_sec > 0) {
				_longpress_limit_sec -= Time.deltaTime;
				// Once the timer drops below 0 the callback fires at most once, then the timer is
				// zeroed so it will not fire again until the next press.
				if (_longpress_limit_sec < 0) {
					if (_card_longpress_callback != null && _cos_card_data_id > 0 ) {
						_card_longpress_callback (_cos_card_data_id);
					}
					_longpress_limit_sec = 0;
				}
			}
			
			if (_thumb != null) {
				_thumb.Update ();
			}
			
			base.Update ();
			
			return;
		}

		#endregion
	}
}
