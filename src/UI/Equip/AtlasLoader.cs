/*
 * Keeps one LoadingObj for each atlas asset bundle id. AddAtlas registers an id and refuses
 * duplicates, and the query methods look entries up by id and set error to true for ids that are
 * not registered. AllUnload destroys every entry and empties the map, so ids can be registered
 * again afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using brivovio;

// 拡張したクラス(外部のモジュール群)
namespace UI.Equip
{
	public class AtlasLoader
	{
		private Dictionary< int, LoadingObj >	_dict;

		// コンストラクタ
		public AtlasLoader()
		{
			_dict			= new Dictionary<int, LoadingObj>();
		}

		/// 管理にアトラスを追加(登録だけして読み込みは行われません)
		/// @param	atlas_ab_id	登録するアトラスID
		/// @return	登録に成功した場合はtrue。失敗した場合はfalse。
		public bool AddAtlas( int atlas_ab_id, LoadingHandleCancelManage cancel_ref )
		{
			// A duplicate id leaves the existing entry untouched.
			if( _dict.ContainsKey( atlas_ab_id ) == true )
			{
				// 既に登録済み
				return false;
			}

			LoadingObj	n_obj = new LoadingObj();
			n_obj.Create( atlas_ab_id, cancel_ref );
			_dict.Add( atlas_ab_id, n_obj );
			return true;
		}

		/// 読み込み終了した場合はtrueを返します。
		/// @param	error	読み込み成功していない場合のエラーフラグ(失敗した場合はtrue)
		/// @return	読み込みが終了している場合はtrue
		public bool IsLoadEnded( int atlas_ab_id, out bool error )
		{
			// An unregistered id reports an error and not ended.
			if( _dict.ContainsKey( atlas_ab_id ) == false )
			{
				error = true;
				return false;
			}

			LoadingObj	obj = _dict[ atlas_ab_id ];
			error = obj.IsError;
			return obj.IsLoadEnded;
		}

		//アトラスを取得する。
		/// @return	アトラス。読み込みが行われていない場合はnull
		/// @param	error	読み込み成功していない場合のエラーフラグ(失敗した場合はtrue)
		public UIAtlas GetUIAltas( int atlas_ab_id, out bool error )
		{
			if( _dict.ContainsKey( atlas_ab_id ) == false )
			{
				error = true;
				return null;
			}

			LoadingObj	obj = _dict[ atlas_ab_id ];
			error = obj.IsError;

			// error is forced to true when the resource is missing or has no UIAtlas, even if the
			// entry itself reported no error.
			GameObject	atlas_go = obj.GetResource( );
			if( atlas_go == null )
			{
				error = true;
				return null;
			}

			UIAtlas	atlas = atlas_go.GetComponent<UIAtlas>();
			if( atlas == null )
			{
				error = true;
				return null;
			}

			return atlas;
		}
		
		/// 全てのアトラスハンドルを破棄
		public void AllUnload()
		{
			if( _dict == null )
			{
				return;
			}

			// 全てのハンドルの破棄
			foreach( LoadingObj handle in _dict.Values )
			{
				handle.Destroy();
			}

			_dict.Clear();
		}

	}
}
