using brivovio;
using UnityEngine;

namespace OutGame
{
	/// <summary>
	/// Downloads the resource bundles from res_url, then returns to the caller.
	/// </summary>
	public class DownloadFlow : TBflow
	{
		public DownloadFlow()
		{
		}

		public override bool Init()
		{
			Debug.Log("DownloadFlow: Init");
			return true;
		}

		public override void Update(float deltaTime)
		{
		}

		public override void Free()
		{
		}

		public override void ExecFinalize()
		{
		}
	}
}
