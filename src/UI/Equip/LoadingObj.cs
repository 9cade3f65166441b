/*
 * Starts one asset bundle load through ABLoadTask and keeps the loaded object once the task
 * reports back to End. Create resets first, so any previous task is unloaded before a new one
 * starts. GetResource yields the object as a GameObject only after a load that did not report an
 * error.
 */
namespace UI.Equip
{
	// ロードしてResourceを持っているデータ
	public class LoadingObj
	{
		/// <summary>Bundles of the loading icons; 124 is the list thumbnail one.</summary>
		public static class LOADING_ICON_ID
		{
			public const int LIST_MIDDLE = 124;
		}

		private ABLoadTask _task;
		private bool _is_load_ended;
		private bool _is_error;
		private int _ab_id;
		private UnityEngine.Object _obj;

		#region プロパティ

		public bool IsLoadEnded {
			get { return _is_load_ended; }
		}
		public bool IsError {
			get { return _is_error; }
		}

		#endregion
		#region 基本インスタンイ処理
		
		public LoadingObj ()
		{
		}

		#endregion
		public void Create (int ab_id,LoadingHandleCancelManage cancel_ref)
		{
			Reset ();
			_ab_id = ab_id;
			_task = new ABLoadTask (_ab_id, End, cancel_ref, null);
			_task.LoadStart ();
			return;
		}

		void Reset(){
			if (_task != null) {
				_task.UnloadIfNeed();
			}
			_task = null;
			_obj = null;
			_is_load_ended = false;
			_is_error = false;
			_ab_id = 0;
		}

		public void Destroy ()
		{
			Reset ();
			return;
		}

		void End (bool error, int ab_id, AssetBundleFileHandle load_handle, object id_data)
		{
			if (error) {
				_is_error = true;
				return;
			}

			// Uses the stored _ab_id, not the callback's ab_id argument.
			_obj = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<UnityEngine.Object>(_ab_id, false);
			_is_load_ended = true;
			return;
		}

		/// <summary>
		/// 取得に失敗した場合や、ロード終わっていない場合はnull
		/// </summary>
		/// <returns>The resource.</returns>
		public UnityEngine.GameObject GetResource(){
			if (IsError) {
				return null;
			}
			if (!IsLoadEnded) {
				return null;
			}

			// A loaded object that is not a GameObject also yields null.
			return _obj as UnityEngine.GameObject;
		}
	}
}
