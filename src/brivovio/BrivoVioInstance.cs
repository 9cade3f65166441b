namespace brivovio
{
	/// <summary>
	/// Starts and drives the library's per-frame services: input, global time and debug.
	/// </summary>
	public class BrivoVioInstance : TBsingleton<BrivoVioInstance>
	{
		private bool _initialize = false;

		public bool IsInitialize {
			get { return _initialize; }
		}

		public void Initialize()
		{
			TBinput.Instance.Initialize();
			TBtime.InitializeGlobalTime();
			TBdebug.Initialize();
			_initialize = true;
		}

		/// <summary>
		/// Does nothing until Initialize has run.
		/// </summary>
		public void Update(float deltaTime)
		{
			if (!_initialize) {
				return;
			}
			TBtime.UpdateGlobalTime();
			TBinput.Instance.Update(deltaTime);
			TBdebug.Update(deltaTime);
		}
	}
}
