namespace brivovio
{
	/// <summary>
	/// Plain (non-MonoBehaviour) singleton: the first Instance access creates it. Also touched from
	/// the worker thread, so creation is locked.
	/// </summary>
	public class TBsingleton<T> where T : class, new()
	{
		private static T _instance;
		private static readonly object _lock = new object();

		public static T Instance
		{
			get {
				if (_instance == null) {
					lock (_lock) {
						if (_instance == null) {
							_instance = new T();
						}
					}
				}
				return _instance;
			}
		}
	}
}
