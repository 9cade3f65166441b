/*
 * Holds asset bundle handles that were released while still loading, and unloads each one once it
 * has finished or failed. AddLoadHandle queues a handle and rejects null. Update has to be called
 * repeatedly, since nothing else unloads the queued handles. HaveLoadingHandle and
 * GetLoadingHandleNum report how many are still pending.
 */
using System.Collections.Generic;
// 拡張したクラス(外部のモジュール群)
namespace UI.Equip
{
	public class LoadingHandleCancelManage
	{
		private	List<AssetBundleFileHandle>	_handle_list;
		private	List<AssetBundleFileHandle>	_remove_handle_list;

		// コンストラクタ
		public LoadingHandleCancelManage()
		{
			_handle_list		= new List<AssetBundleFileHandle>();
			_remove_handle_list	= new List<AssetBundleFileHandle>();
		}
		public bool AddLoadHandle( AssetBundleFileHandle handle )
		{
			if( handle == null )
			{
				return false;
			}

			_handle_list.Add( handle );
			return true;
		}

		public void Update()
		{
			if( _handle_list == null )
				{ return; }

			// First collects the finished handles, then removes them, so the list is not modified
			// while it is being indexed.
			for( int i = 0; i < _handle_list.Count; ++ i )
			{
				AssetBundleFileHandle	handle	= _handle_list[ i ];
				if( ( handle.isLoaded() == true ) || ( handle.isLoadFailed() == true ) )
				{
					_remove_handle_list.Add( handle );
				}
			}

			for( int i = 0; i < _remove_handle_list.Count; ++ i )
			{
				AssetBundleFileHandle	handle	= _remove_handle_list[ i ];
				brivovio.TBsingleton<AssetBundleFileManager>.Instance.Unload( handle );
				_handle_list.Remove( handle );
			}

			// Cleared so the same handles are not unloaded again on the next call.
			_remove_handle_list.Clear();
		}
		public bool HaveLoadingHandle()
		{
			if( _handle_list == null )
				{ return false; }

			if( _handle_list.Count > 0 )
				{ return true; }

			return false;
		}
		public int GetLoadingHandleNum()
		{
			if( _handle_list == null )
				{ return 0; }
			
			return _handle_list.Count;
		}

	}
}
