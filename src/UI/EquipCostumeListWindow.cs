/*
 * Lists the current character's costume cards as sortable thumbnails beside a large card image and
 * a standing figure, letting the user pick one or a removal entry. Create binds the UI once;
 * InitByUserData fills it from user and table data; Reset or Destroy tear it down. The pick lives
 * in _cos_card_data_id: taps change it and the preview, and SetupDisplayThumbList rebuilds the
 * sorted display list around it. The owner supplies back, decide, sort and long-press callbacks,
 * can block input with SetLock, and must call Update each frame for the long-press timer and
 * thumbnail layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using brivovio;

namespace UI
{
    public class EquipCostumeListWindow : PanelBase, UI.Equip.IFinalReset
    {
        /// <summary>
        /// Receives a card data id; the decide callback gets 0 when the removal entry is chosen.
        /// </summary>
        public delegate void CardCallback(long card_data_id);

        VoidDelegeteCallback _back_btn_callback = null;
        CardCallback _decide_btn_callback = null;
        VoidDelegeteCallback _sort_btn_callback = null;

        CardCallback _card_longpress_callback = null;

        UISprite _chara_cate_sp = null;
        UISprite _chara_name_sp = null;
        UILabel _sort_btn_cate_label = null;
        UILabel _sort_btn_type_label = null;

        UILabel _have_num_label = null;
        UILabel _empty_text_label = null;

        List<UITweener> _ui_not_hide_animes = null;
        List<UITweener> _ui_hide_animes = null;

        UI.Equip.LoadingObj _thumb_load = null;
        UI.Equip.ThumbListLayout _thumb_list_layout = null;

        UI.Equip.CardImageAssigner _costume_card = null;
        UI.Equip.CharaStand _chara_stand = null;

        UI.Equip.AtlasLoader _loader = null;

        UIToggle[] _toggles = null;

        /// <summary>
        /// Index of the first toggle on the list button whose startsActive is set, 0 if none.
        /// </summary>
        int _init_toggle_start_index = 0;

        /// <summary>
        /// Depth of this panel, read in Create; Show puts the half-black backdrop one below it.
        /// </summary>
        int _depth = 0;

        UI.Equip.Sort.CategoryType _sort_category;
        UI.Equip.Sort.OrderType _sort_order;

        public UI.Equip.Sort.CategoryType SortCategory { get { return _sort_category; } }
        public UI.Equip.Sort.OrderType SortOrder { get { return _sort_order; } }

        /// <summary>
        /// Owns one converter per listed card, keyed by card data id. _thumb_con_display_list only
        /// orders these same objects plus the removal entry, _purge_icon_con, which is kept outside
        /// the dictionary and destroyed on its own in Reset.
        /// </summary>
        Dictionary<long, UI.Equip.Thumbs.CardConvert> _thumb_con_all_dict = null;
        List<UI.Equip.Thumbs.BaseConvert> _thumb_con_display_list = null;
        UI.Equip.Thumbs.BaseConvert _purge_icon_con = null;

        /// <summary>
        /// Card data id of the costume card currently picked in this window, 0 for none; it starts
        /// as the equipped one and changes on taps.
        /// </summary>
        long _cos_card_data_id = 0L;

        bool _is_list_btn_checked = false;

        UIEventListener _costume_card_liner = null;
        /// <summary>
        /// Seconds left before a press on the large card counts as a long press; 0 means no press
        /// pending.
        /// </summary>
        float _longpress_limit_sec = 0f;

        bool _is_locked = false;
        public bool IsLocked { get { return _is_locked; } }

        bool _is_show = false;
        /// <summary>
        /// Copy of the ids passed to InitByUserData, used to mark thumbnails as new.
        /// </summary>
        List<long> _new_card_data_id_list_copy = null;

        UI.Equip.LoadingHandleCancelManage _cancel_ref = null;

        public override void Create(GameObject go)
        {
            // Releases anything from an earlier Create before binding the new panel.
            Destroy();

            base.Create(go);

            if (_panel != null)
            {
				UIPanel panel = _panel.GetComponent<UIPanel>();
				if (panel != null)
				{
					_depth = panel.depth;
				}
            }

			OutGameMessage.setMsgData(_panel, "GameObject/hidden/backUIPnl/frontUI/inventry/title", 294);
            OutGameMessage.setLabelMessage(_panel, "GameObject/window/Description/text", 4056);
            OutGameMessage.setLabelMessage(_panel, "GameObject/hidden/backUIPnl/listHide_btn/Txt_btn1", 4054);
            OutGameMessage.setLabelMessage(_panel, "GameObject/hidden/backUIPnl/listHide_btn/Txt_btn2", 4055);

            OutGameMessage.setLabelMessage(_panel, "GameObject/window/com_btn_002/Txt_btn", 3148); // 決定

			_empty_text_label = _panel.transform.SearchAssignPass<UILabel>("GameObject/hidden/backUIPnl/frontUI/empty_txt");
			if (_empty_text_label != null)
			{
				OutGameMessage.setLabelMessage(_empty_text_label.gameObject, string.Empty, 4454);
			}

            Transform charaStandPos = _panel.transform.Find("GameObject/CharPnl/CharStand/pos_chr");

			UIButton list_btn = _panel.transform.SearchAssignPass<UIButton>("GameObject/hidden/backUIPnl/listHide_btn");
			if (list_btn != null)
			{
				EventDelegate.Add(list_btn.onClick, OnListBtnTap);
			}

			_toggles = null;
			_init_toggle_start_index = 0;
			// Remembers which toggle starts active so InitByUserData can set every toggle relative
			// to it.
			if (list_btn != null)
			{
				_toggles = list_btn.gameObject.GetComponents<UIToggle>();
				if (_toggles != null)
				{
					for (int i = 0; i < _toggles.Length; ++i)
					{
						UIToggle t = _toggles[i];
						if (t.startsActive)
						{
							_init_toggle_start_index = i;
							break;
						}
					}
				}
			}

			_chara_cate_sp = _panel.transform.SearchAssignPass<UISprite>("GameObject/hidden/backUIPnl/frontUI/CharCategory");
			_chara_name_sp = _panel.transform.SearchAssignPass<UISprite>("GameObject/hidden/backUIPnl/frontUI/CharCategory/CharName");

			_have_num_label = _panel.transform.SearchAssignPass<UILabel>("GameObject/hidden/backUIPnl/frontUI/inventry/num");
			if (_have_num_label != null)
			{
				_have_num_label.text = "0";
			}

			UIButton decide_btn = _panel.transform.SearchAssignPass<UIButton>("GameObject/window/com_btn_002");
			if (decide_btn != null)
			{
				EventDelegate.Add(decide_btn.onClick, OnDecideBtnTap);
			}

			UIButton sort_btn = _panel.transform.SearchAssignPass<UIButton>("GameObject/window/com_btn_003");
			if (sort_btn != null)
			{
				EventDelegate.Add(sort_btn.onClick, this.OnSortBtnTap);
			}

			_sort_btn_cate_label = _panel.transform.SearchAssignPass<UILabel>("GameObject/window/com_btn_003/Txt_btn1");
			if (_sort_btn_cate_label != null)
			{
				_sort_btn_cate_label.text = string.Empty;
			}
			_sort_btn_type_label = _panel.transform.SearchAssignPass<UILabel>("GameObject/window/com_btn_003/Txt_btn2");
			if (_sort_btn_type_label != null)
			{
				_sort_btn_type_label.text = string.Empty;
			}

			UIButton back_btn = _panel.transform.SearchAssignPass<UIButton>("GameObject/window/btn_back");
			if (back_btn != null)
			{
				EventDelegate.Add(back_btn.onClick, OnBackBtnTap);
			}

			UISprite cos_card_sprite = _panel.transform.SearchAssignPass<UISprite>("GameObject/hidden/backUIPnl/frontUI/card");
			UIAtlas cos_card_sprite_atlas = null;

			if (cos_card_sprite != null)
			{
				cos_card_sprite_atlas = cos_card_sprite.atlas;
				cos_card_sprite.spriteName = string.Empty;

				// The card sprite gets a collider sized to its width and height so it receives
				// press events, which feed the long-press timer in Update.
				BoxCollider col = cos_card_sprite.gameObject.AddComponent<BoxCollider>();
				col.size = new Vector3(cos_card_sprite.width, cos_card_sprite.height, 0f);

				_costume_card_liner = UIEventListener.Get(cos_card_sprite.gameObject);
				_costume_card_liner.onPress += OnCostumeCardPress;
			}

			List<UITweener> self_tweeners = new List<UITweener>();
			_panel.transform.SearchTrnasform<UITweener>(ref self_tweeners);

			// The panel's tweeners are split into two sets by UI.UITweeners.Get with keys 11 and
			// 12; SetUIhideAnime plays one set and disables the other to show or hide the list.
			_ui_not_hide_animes = new List<UITweener>();
			_ui_not_hide_animes.AddRange(UI.UITweeners.Get(self_tweeners, 11));

			_ui_hide_animes = new List<UITweener>();
			_ui_hide_animes.AddRange(UI.UITweeners.Get(self_tweeners, 12));

            _costume_card = new UI.Equip.CardImageAssigner();
			_costume_card.Create(cos_card_sprite, UI.Equip.CardImageAssigner.Type.Detail, cos_card_sprite_atlas , "card_L_empty");

            _chara_stand = new UI.Equip.CharaStand();
            _chara_stand.Create(charaStandPos, null);


			UIScrollView thumb_scrollview = _panel.transform.SearchAssignPass<UIScrollView>("GameObject/hidden/Scroll/Scroll View");
			UIGrid thumb_grid = _panel.transform.SearchAssignPass<UIGrid>("GameObject/hidden/Scroll/Scroll View/Grid");

			_thumb_load = new UI.Equip.LoadingObj();
			_thumb_list_layout = new UI.Equip.ThumbListLayout();
			_thumb_con_all_dict = new Dictionary<long, UI.Equip.Thumbs.CardConvert>();
			_thumb_con_display_list = new List<UI.Equip.Thumbs.BaseConvert>();

			_thumb_list_layout.Create(thumb_grid, thumb_scrollview, _thumb_load);

			_loader = new UI.Equip.AtlasLoader();

			_is_list_btn_checked = false;
			_is_show = false;
            _new_card_data_id_list_copy = new List<long>();
        }

        public override void Destroy()
        {
			// Reset runs first, while the sub-objects it calls into still exist.
			Reset();

            _back_btn_callback = null;
            _decide_btn_callback = null;
            _sort_btn_callback = null;

            _card_longpress_callback = null;

			_chara_cate_sp = null;
			_chara_name_sp = null;

			_sort_btn_cate_label = null;
			_sort_btn_type_label = null;

            _have_num_label = null;
            _ui_not_hide_animes = null;
            _ui_hide_animes = null;

			_empty_text_label = null;

			_thumb_load = null;

			if (_thumb_list_layout != null)
			{
				_thumb_list_layout.Destroy();
			}
			_thumb_list_layout = null;

			if (_costume_card != null)
			{
				_costume_card.Destroy();
			}
            _costume_card = null;

			if (_chara_stand != null)
			{
				_chara_stand.Destroy();
			}
			_chara_stand = null;

			_thumb_con_all_dict = null;
			_thumb_con_display_list = null;

			_loader = null;

			_toggles = null;
			_init_toggle_start_index = 0;

			// Unsubscribing removes this window's handler from the listener on the card sprite.
			if (_costume_card_liner != null)
			{
				_costume_card_liner.onPress -= OnCostumeCardPress;
				_costume_card_liner = null;
			}

			_is_show = false;
			_new_card_data_id_list_copy = null;

			base.Destroy();
        }

        /// <summary>
        /// Returns the window to an empty state without unbinding the UI: converters are destroyed
        /// before the dictionary is cleared, the atlas loader's AllUnload runs, and the pick and
        /// the lock are cleared. Callbacks and bound widgets are kept, so InitByUserData can refill
        /// the same window.
        /// </summary>
        public void Reset()
		{
			if (_thumb_load != null)
			{
				_thumb_load.Destroy();
			}
			if (_chara_stand != null)
			{
				_chara_stand.Reset();
			}
			if (_costume_card != null)
			{
				_costume_card.Reset();
			}
			if (_thumb_list_layout != null)
			{
				_thumb_list_layout.Reset();
			}
			if (_thumb_con_all_dict != null)
			{
				Dictionary<long, UI.Equip.Thumbs.CardConvert>.Enumerator e = _thumb_con_all_dict.GetEnumerator();
				while (e.MoveNext())
				{
					if (e.Current.Value != null)
					{
						e.Current.Value.Destroy();
					}
				}
				_thumb_con_all_dict.Clear();
			}
			if (_thumb_con_display_list != null)
			{
				_thumb_con_display_list.Clear();
			}
			if (_loader != null)
			{
				_loader.AllUnload();
			}
			if (_purge_icon_con != null)
			{
				_purge_icon_con.Destroy();
			}

			_purge_icon_con = null;

			_cos_card_data_id = 0L;

			_is_locked = false;

			if (_new_card_data_id_list_copy != null)
			{
				_new_card_data_id_list_copy.Clear();
			}

			_cancel_ref = null;
        }

		public void FinalReset()
		{
			Reset();
		}

		public bool InitByUserData(List<long> new_card_data_id_list,UI.Equip.LoadingHandleCancelManage cancel_ref)
		{
            // Starts from a clean state so a second call does not add cards on top of the first
            // fill.
            Reset();

			_cancel_ref = cancel_ref;

			if (_thumb_load != null)
			{
				_thumb_load.Create(124, cancel_ref);
			}

			if (new_card_data_id_list != null && _new_card_data_id_list_copy != null)
			{
				// The ids are copied, so later changes to the caller's list do not change which
				// thumbnails count as new.
				_new_card_data_id_list_copy.AddRange(new_card_data_id_list.ToArray());
			}

            int current_charaid = OutGameManager.Instance.getCurrentChara();

			UserInfoManger.CHAR_DATA char_data = UserInfoManger.Instance.GetCharData(current_charaid);

			// An id of 0 means no data for the current character; false is returned before any
			// card is listed, though the loader and the new-id copy are already set up.
			if (char_data.id == 0)
			{
				return false;
			}

			if (_chara_name_sp != null)
			{
				_chara_name_sp.spriteName = SpriteNameUtility.GetCharacterFontName(current_charaid);
			}

            // The standing figure shows the costume the user has set, while the large card shows
            // the equipped costume card.
            int costumeid = CharaCostumeData.GetUserSettingCostumeId(current_charaid );
            _chara_stand.Set(costumeid,true, cancel_ref);

			_cos_card_data_id = char_data.costumeCardDataId;

			UserInfoManger.CARD_DATA cos_card_data = UserInfoManger.Instance.GetCardDataByDataid(_cos_card_data_id);

            _costume_card.Set(cos_card_data.lid, cancel_ref);

            List<UserInfoManger.CARD_DATA> display_costume_cards = new List<UserInfoManger.CARD_DATA>();

            List<UserInfoManger.CARD_DATA> users_cards = UserInfoManger.Instance.GetAllCardData();
            if (users_cards != null)
            {
                for (int i = 0; i < users_cards.Count; ++i)
                {
                    if (users_cards[i] == null)
                        continue;

                    int card_lid = users_cards[i].lid;

                    // A card is listed when its character entry at index 0 is the current
                    // character and its costume id is non-zero. With character 5 current, a
                    // character-5 card with costume 0 is skipped, as is any card for character 6.
                    int chara_id = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_charas(card_lid, 0);
                    uint costume_id = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_costume(card_lid);
                    
                    if(current_charaid == chara_id && costume_id != 0)
                    {
                        display_costume_cards.Add(users_cards[i]);
                    }
                }
            }

			if (_have_num_label != null)
			{
				_have_num_label.text = display_costume_cards.Count.ToString();
			}

			if (_empty_text_label != null)
			{
				// The empty text shows only when no costume card matched.
				_empty_text_label.gameObject.SetActive(display_costume_cards.Count > 0 ? false : true);
			}

			// 外すボタンを作成
			_purge_icon_con = new UI.Equip.Thumbs.PurgeConvert();

			// カードを一覧化
			List<UI.Equip.Sort.CardSortData> users_card_list = new List<UI.Equip.Sort.CardSortData>();
			for (int i = 0; i < display_costume_cards.Count; ++i)
			{
				UI.Equip.Sort.CardSortData data = new UI.Equip.Sort.CardSortData(display_costume_cards[i]);
                users_card_list.Add(data);
			}

			// コンバートして持つ
			for(int i = 0;i < users_card_list.Count;++i)
			{
				// Contains is a linear search of the copy, once per card.
				bool isnew = _new_card_data_id_list_copy.Contains(users_card_list[i].CardData.dataId);

				UI.Equip.Thumbs.CardConvert thum_con = new UI.Equip.Thumbs.CardConvert(users_card_list[i], _loader, cancel_ref, isnew, false, false, false);
				// Add throws on a repeated card data id, so the user's card list must hold each id
				// once.
				_thumb_con_all_dict.Add(users_card_list[i].CardData.dataId, thum_con);
			}

			// Each fill starts sorted by level, descending, whatever sort was used before.
			_sort_category = UI.Equip.Sort.CategoryType.Level;
			_sort_order = UI.Equip.Sort.OrderType.DESC;

			SetupDisplayThumbList();

            // Sized one above the card count to leave room for the removal entry, which is
            // appended only while a card is picked. The layout gets the display list itself, and
            // later rebuilds clear and refill that same list, so the layout sees them.
            _thumb_list_layout.Init(_thumb_con_all_dict.Count + 1, 
				OnTapThumbEle, OnLongPressThumb, _thumb_con_display_list);

			if (_toggles != null)
			{
				for (int i = 0; i < _toggles.Length; ++i)
				{
					UIToggle t = _toggles[i];
					if(t != null)
					{
						t.value = (i == _init_toggle_start_index) ? false : true;
					}
				}
			}

			// Starts with the normal UI shown and the hide set stopped.
			SetUIhideAnime(false);

            return true;
		}

		/// <summary>
		/// id is an index into the display list; only card entries with a positive data id reach
		/// the callback, so a long press on the removal entry does nothing.
		/// </summary>
		void OnLongPressThumb( int id )
		{
			if( _is_locked )
			{
				return;
			}

			if( _thumb_con_display_list == null  )
			{
				return;
			}

			if( id <= -1 || id >= _thumb_con_display_list.Count )
			{
				return;
			}

			long card_data_id = -1L;

			UI.Equip.Thumbs.BaseConvert t = _thumb_con_display_list[id];

			UI.Equip.Thumbs.CardConvert t0 = t as UI.Equip.Thumbs.CardConvert;

			if( t0 != null  )
			{
				if( t0.Data != null )
				{
					UserInfoManger.CARD_DATA cd = t0.Data.CardData;
					if( cd != null )
					{
						card_data_id = cd.dataId;
					}
				}
			}

			if( card_data_id > 0 )
			{
				if( _card_longpress_callback != null )
				{
					_card_longpress_callback.Invoke(card_data_id);
				}
			}
		}

		/// <summary>
		/// Rebuilds the display list from the dictionary: marks the card that matches the current
		/// pick as equipped, passes each converter the sort category, sorts, and appends the
		/// removal entry when something is picked. With three cards and one picked, the list holds
		/// four entries and the removal entry sits at index 3. The dictionary must exist, so Create
		/// has to run first.
		/// </summary>
		private void SetupDisplayThumbList()
		{
			if (_sort_btn_cate_label != null)
			{
				string cate_str = UI.Equip.Sort.Utility.GetCategoryTypeName(_sort_category);
				// Both labels use message 4455 formatted with the category or order name.
				OutGameMessage.setLabelMessage(_sort_btn_cate_label.gameObject, string.Empty, OutGameMessage.getMsgData(4455, new object[] { cate_str }));
			}

			if (_sort_btn_type_label != null)
			{
				string order_str = UI.Equip.Sort.Utility.GetOrderTypeName(_sort_order);
				OutGameMessage.setLabelMessage(_sort_btn_type_label.gameObject, string.Empty, OutGameMessage.getMsgData(4455, new object[] { order_str }));
			}

			if (_thumb_con_display_list != null)
			{
				_thumb_con_display_list.Clear();
			}

			Dictionary<long, UI.Equip.Thumbs.CardConvert>.Enumerator e = _thumb_con_all_dict.GetEnumerator();
			while (e.MoveNext())
			{
				if (e.Current.Value != null)
				{
					bool isequip = (_cos_card_data_id == e.Current.Value.Data.CardData.dataId) ? true : false;

					e.Current.Value.SetEquip(isequip);
					e.Current.Value.SetDisplayType( _sort_category );

					_thumb_con_display_list.Add( e.Current.Value );
				}
			}

			UI.Equip.Sort.CardSortDataComparison comparison = new UI.Equip.Sort.CardSortDataComparison(_sort_category, _sort_order);
			// Sorting happens before the removal entry is added, so that entry always stays at the
			// end.
			_thumb_con_display_list.Sort(comparison.Sort);

			if (_cos_card_data_id != 0)
			{
				_thumb_con_display_list.Add(_purge_icon_con);
			}
		}

		/// <summary>
		/// Applies a tap on the entry at index id. A card entry becomes the pick and updates the
		/// large card, and also the standing figure when the card maps to a costume. The removal
		/// entry restores the character's default costume from the table, empties the card and sets
		/// the pick to 0. Nothing is saved here; the pick reaches the owner only through the decide
		/// callback.
		/// </summary>
		void OnTapThumbEle(int id)
		{
			if (_is_locked)
			{
				return;
			}

			if (_thumb_con_display_list == null)
			{
				return;
			}
			if (id <= -1 || id >= _thumb_con_display_list.Count)
			{
				return;
			}

			UI.Equip.Thumbs.BaseConvert con = _thumb_con_display_list[id];

			UI.Equip.Thumbs.CardConvert card_con = con as UI.Equip.Thumbs.CardConvert;
			UI.Equip.Thumbs.PurgeConvert purge_con = con as UI.Equip.Thumbs.PurgeConvert;

			if (card_con != null)
			{
				if (card_con.Data != null)
				{
					UserInfoManger.CARD_DATA c_data = card_con.Data.CardData;
					if (c_data != null)
					{
                        int costumeid = CharaCostumeData.GetCostumeIdByCardLid(c_data.lid);
                        if(costumeid != 0)
                        {
                            _chara_stand.Set(costumeid, true, _cancel_ref);
                        }

						_costume_card.Set(c_data.lid, _cancel_ref);


                        _cos_card_data_id = c_data.dataId;
                    }
				}
			}
			else if (purge_con != null)
			{
				int current_charaid = OutGameManager.Instance.getCurrentChara();
				int def_costumeid = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_costume(current_charaid);
				_chara_stand.Set(def_costumeid, true, _cancel_ref);
				_costume_card.Set(0, _cancel_ref);
                _cos_card_data_id = 0L;
			}
			else
			{

			}

			// Rebuilt after every tap so the equipped mark moves and the removal entry appears or
			// disappears; the new order can change which index each entry has.
			SetupDisplayThumbList();

			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
		}

		/// <summary>
		/// Called by the owner with its sort choice; only the display order and the button labels
		/// change.
		/// </summary>
		public void SetSort(UI.Equip.Sort.CategoryType sort_cate , UI.Equip.Sort.OrderType sort_order)
		{
			_sort_category = sort_cate;
			_sort_order = sort_order;

			SetupDisplayThumbList();
		}

		public override void Show(bool hide = false, int option = 0)
		{
			// Acts only on a change: hide equal to _is_show means the requested state differs from
			// the current one. When hidden (_is_show false), Show(false) plays the backdrop in and
			// marks the window shown; a second Show(false) then does nothing.
			if (_is_show == hide)
			{
				if (!hide)
				{
					TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_depth - 1);
				}
				else
				{
					TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
				}

				base.Show(hide, option);

				_is_show = (!hide);
			}
		}

		public override void Update()
		{
			// Long press on the large card: after 0.2 seconds held, the callback gets the current
			// pick, and only if one is picked.
			if (_longpress_limit_sec > 0f)
			{
				_longpress_limit_sec -= Time.deltaTime;
				if (_longpress_limit_sec < 0f)
				{
					if (_is_locked)
					{
						return;
					}

					if (_card_longpress_callback != null && _cos_card_data_id > 0L)
					{
						_card_longpress_callback.Invoke(_cos_card_data_id);
					}

					_longpress_limit_sec = 0f;
				}
			}

			// The layout is updated from here, so the owner's per-frame Update call drives it.
			if( _thumb_list_layout != null )
			{
				_thumb_list_layout.Update();
			}

			base.Update();
		}

		public void SetBackBtnCallback(VoidDelegeteCallback callback)
		{
			_back_btn_callback = callback;
		}
		public void SetDecideBtnCallback(CardCallback callback)
		{
			_decide_btn_callback = callback;
		}

		public void SetSortBtnCallback(VoidDelegeteCallback callback)
		{
			_sort_btn_callback = callback;
		}

		public void SetCardLongPressCallback(CardCallback callback)
		{
			_card_longpress_callback = callback;
		}

		public void SetLock(bool is_lock)
		{
			_is_locked = is_lock;
		}

		/// <summary>
		/// Each tap flips between hiding and showing the UI; the first tap after Create hides it.
		/// </summary>
		private void OnListBtnTap()
		{
			if (_is_locked)
			{
				return;
			}

			if (_is_list_btn_checked)
			{
				SetUIhideAnime(false);
			}
			else
			{
				SetUIhideAnime(true);
			}

			_is_list_btn_checked = !_is_list_btn_checked;
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
		}

		void SetUIhideAnime(bool is_hide)
		{
			if (is_hide)
			{
				ListAnimeSet(_ui_not_hide_animes, false);
				ListAnimeSet(_ui_hide_animes, true);
			}
			else
			{
				ListAnimeSet(_ui_not_hide_animes, true);
				ListAnimeSet(_ui_hide_animes, false);
			}
		}

		/// <summary>
		/// Playing enables each tweener and plays it forward from its current point; stopping only
		/// disables it and leaves it where it was.
		/// </summary>
		void ListAnimeSet(List<UITweener> list, bool play)
		{
			if (list == null)
			{
				return;
			}

			for (int i = 0; i < list.Count; ++i)
			{
				UITweener an = list[i];
				if (an == null)
				{
					continue;
				}
				if (play)
				{
					an.enabled = true;
					an.PlayForward();
				}
				else
				{
					an.enabled = false;

				}
			}
		}


		void OnBackBtnTap()
		{
			if (_is_locked)
			{
				return;
			}

			if (_back_btn_callback != null)
			{
				_back_btn_callback.Invoke();
			}
		}

		/// <summary>
		/// Passes the current pick, which is 0 after the removal entry was chosen.
		/// </summary>
		void OnDecideBtnTap()
		{
			if (_is_locked)
			{
				return;
			}

			if (_decide_btn_callback != null)
			{
				_decide_btn_callback.Invoke(_cos_card_data_id);
			}
		}

		void OnSortBtnTap()
		{
			if (_is_locked)
			{
				return;
			}

			if (_sort_btn_callback != null)
			{
				_sort_btn_callback.Invoke();
			}

		}

		/// <summary>
		/// Pressing arms the 0.2 second timer checked in Update; releasing before it runs out
		/// cancels it.
		/// </summary>
		private void OnCostumeCardPress(GameObject go, bool state)
		{
			if (state)
			{
				_longpress_limit_sec = 0.2f;
			}
			else
			{
				_longpress_limit_sec = 0f;
			}
		}
	}
}
