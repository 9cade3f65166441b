/*
 * Shows a card illustration on an NGUI sprite, loading the atlas asset bundle asynchronously so
 * cards absent from user data can still be drawn. Create binds the sprite, the illustration type
 * and a fallback image. Set resolves the bundle id for that type and starts an ABLoadTask whose
 * End callback assigns the atlas and the sprite name. Reset and Destroy unload any pending task,
 * and IsEndedCardSet turns true once Set or the load callback has finished.
 */
using UnityEngine;
using brivovio;

namespace UI.Equip
{
	/// <summary> カードイラスト化管理クラス </summary>
	/// <remarks> ユーザデータにないカードのイラストを表示したりするために 非同期読み込みを行っています。 </remarks>
	public class CardImageAssigner
	{
		/// <summary> カードイラスト種類 </summary>
		public enum Type
		{
			/// <summary> 詳細画面用 </summary>
			Detail,
			/// <summary> スチル画面用 </summary>
			Still,
			/// <summary> サムネイル用 </summary>
			Thumbnail,
		}

		/// <summary> カードイラスト種類 </summary>
		Type _card_type;
		/// <summary> 非同期ロードへの要求 </summary>
		ABLoadTask _task;
		/// <summary> カードlid </summary>
		int _card_lid;

		/// <summary>
		/// Target sprite; every method that writes the image checks it for null, so a null sprite
		/// leaves the image untouched while loads still run.
		/// </summary>
		UISprite _card_sp;

		/// <summary> 未獲得の場合に表示するカード画像 </summary>
		const string NONE_CARD_SPNAME = "card_L_empty";
		/// <summary> 未獲得の場合に表示するカード画像 </summary>
		UIAtlas _none_card_atlas;
		/// <summary> 未獲得の場合に表示するカード画像 </summary>
		string _none_card_spname;

		/// <summary>
		/// Set true by Set for lid 0 and by End on any outcome, including load errors, so it marks
		/// a finished attempt rather than a shown image.
		/// </summary>
		bool _is_end_card_set;
		
		public CardImageAssigner()
		{
		}

		/// <summary> カード画像のセットが終わったかどうか </summary>
		public bool IsEndedCardSet
		{
			get
			{
				return _is_end_card_set;
			}
		}
		
		public void Create(
			UISprite costume_card_sp, 
			Type card_type,
			UIAtlas none_atlas = null,
			string none_sprite_name = CardImageAssigner.NONE_CARD_SPNAME
		){
			// Releases any task and image left from an earlier Create before the new sprite is
			// bound.
			Destroy();
			
			_card_sp = costume_card_sp;
			_card_type = card_type;
			_none_card_atlas = none_atlas;
			_none_card_spname = none_sprite_name;

			_is_end_card_set = false;
		}
		
		public void Reset()
		{
			if(_task != null)
			{
				// Releases the earlier bundle request before the field is dropped.
				_task.UnloadIfNeed();
			}
			_task = null;

			if(_card_sp != null)
			{	// とりあえずリセット時はからにしておきたい
				_card_sp.atlas = null;
				_card_sp.spriteName = string.Empty;
			}

			_is_end_card_set = false;
		}
		
		public void Destroy()
		{
			Reset();

			_card_sp = null;

			_is_end_card_set = false;
		}

		/// <summary> 最終的に表示するスプライトから画像情報をコピーする </summary>
		public void ForceSet(UISprite sprt)
		{
			// Reset clears IsEndedCardSet, and this method does not set it again, so it stays
			// false after a forced copy.
			Reset();

			// Lid 0 marks the image as not coming from a card load.
			_card_lid = 0;

			if(_card_sp != null)
			{
				_card_sp.atlas = sprt.atlas;
				_card_sp.spriteName = sprt.spriteName;
			}
		}

		public void Set(int costume_card_lid, LoadingHandleCancelManage cancel_ref = null)
		{
			Reset();

			_card_lid = costume_card_lid;
			// Lid 0 shows the fallback image at once with no load; with the default Create
			// arguments the atlas is null and only the sprite name is set.
			if(costume_card_lid == 0)
			{	// しかたないので未獲得用の画像を表示する
				if(_card_sp != null)
				{
					_card_sp.atlas = _none_card_atlas;
					_card_sp.spriteName = _none_card_spname;
				}

				_is_end_card_set = true;
				return;
			}
			int ab_id = 0;
			switch(_card_type)
			{
				case Type.Detail :
					ab_id = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_detailAtlas( _card_lid );
					break;
				case Type.Still:
					ab_id = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_stillAtlas( _card_lid );
					break;
				case Type.Thumbnail:
					ab_id = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_thumbAtlas( _card_lid );
					break;
				default:
					break;
			}

			// End runs when the bundle load completes; the bundle id stays 0 when the type matches
			// no case.
			_task = new ABLoadTask(ab_id, End, cancel_ref, null);
			_task.LoadStart();
		}

		void End(bool error, int ab_id, AssetBundleFileHandle load_handle, object id_data)
		{
			// Set before the checks so waiting callers stop even when the load fails or the asset
			// has no UIAtlas.
			_is_end_card_set = true;

			if(error)
			{
				return;
			}

			// カード画像
			if(_card_sp != null)
			{
				GameObject atlas_obj = load_handle.GetAsset<GameObject>();
				if(atlas_obj == null)
				{
					return;
				}
				UIAtlas atlas = atlas_obj.GetComponent<UIAtlas>();
				if(atlas == null)
				{
					return;
				}
				// The sprite name comes from the same type switch as the bundle id in Set, so the
				// atlas and the name belong to the same illustration kind.
				_card_sp.atlas = atlas;
				string sp_name = string.Empty;
				switch(_card_type)
				{
					case Type.Detail:
						sp_name = SpriteNameUtility.GetCardDetailName(_card_lid);
						break;
					case Type.Still:
						sp_name = SpriteNameUtility.GetCardStillName(_card_lid);
						break;
					case Type.Thumbnail:
						sp_name = SpriteNameUtility.GetCardThumbnailName(_card_lid);
						break;
					default:
						break;
				}
				_card_sp.spriteName = sp_name;
			}
		}
	}
}
