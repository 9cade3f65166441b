/*
 * Runs one asset bundle load as a TaskWorker coroutine and reports the outcome through a callback
 * that receives the error flag, the bundle id, the handle and the caller's data. LoadStart first
 * releases any earlier task and handle through UnloadIfNeed, then queues LoadTask, which polls the
 * handle at each frame end until it is loaded or failed. UnloadIfNeed unloads a finished handle at
 * once and passes a still-loading one to the optional LoadingHandleCancelManage to unload later.
 */
using System.Collections;
using UnityEngine;
using brivovio;

// 拡張したクラス(外部のモジュール群)
namespace UI.Equip
{
	public class ABLoadTask
	{		
		public delegate void LoadEndCallback( bool error, int ab_id, AssetBundleFileHandle load_handle, object id_data );

        /// <summary>
        /// 0 means no task is queued.
        /// </summary>
        private uint	_task_id;
        private int		_ab_id;
		private LoadEndCallback	_end_callback;
		private AssetBundleFileHandle	_load_handle;
		private object					_id_data;
		private LoadingHandleCancelManage	_cancel_ref;

		// コンストラクタ
		// @param id_data		コールバックに渡すIDデータ
		// @param cancel_ref		読み込み中に解除した場合のアンロード管理(指定されていなければnull)
		public ABLoadTask( int ab_id, LoadEndCallback end_callback, LoadingHandleCancelManage cancel_ref, object id_data )
		{
			_ab_id			= ab_id;
			_end_callback	= end_callback;
			_cancel_ref		= cancel_ref;
			_id_data		= id_data;
		}

		/// 読み込み開始(既に読み込み中ならキャンセル)
		public void LoadStart()
		{
			UnloadIfNeed();
			_task_id = TaskWorker.Instance.AddTask( LoadTask(), false );
		}

		/// IDがこのインスタンスに設定されている場合に登録解除を行う。
		public void UnloadIfNeed()
		{
			if( _task_id != 0 )
			{
	        	TaskWorker.Instance.Cancel( _task_id );
				_task_id = 0;
			}

			// The handle remains owned by this object after the callback, and is released here.
			if( _load_handle != null )
			{
				// Unloadされていない物を開放
				if( _load_handle.isLoaded() || _load_handle.isLoadFailed() )
				{
					// 読み込みが完了していればこの場でアンロード
					AssetBundleFileManager.Instance.Unload( _load_handle );
				}
				else if( _cancel_ref != null )
				{
					// 読み込み中の場合は解除リストに登録してこのオブジェクト破棄後にアンロード。
					_cancel_ref.AddLoadHandle( _load_handle );
				}

				_load_handle = null;
			}
		}

		/// 読み込みタスク
		private IEnumerator LoadTask()
		{
			int	ab_id = _ab_id;
			// An id of 0 or below reports an error without loading; because LoadStart has already
			// cleared the handle, the callback receives null.
			if( ab_id <= 0 )
			{
				_end_callback( true, _ab_id, _load_handle, _id_data );
				yield break;
			}

			_load_handle = AssetBundleFileManager.Instance.Load( ab_id );

			while( _load_handle.isLoaded() == false && _load_handle.isLoadFailed() == false )
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			// 失敗時
			if( _load_handle.isLoadFailed() == true )
			{
				_end_callback( true, ab_id, _load_handle, _id_data );
				yield break;
			}
			
			// Cleared on success so that a later UnloadIfNeed does not cancel a task that has
			// finished.
			_task_id = 0;
			_end_callback( false, ab_id, _load_handle, _id_data );
		}
	}
}
