using brivovio;
using UnityEngine;

namespace Initialize
{
	/// <summary>
	/// Loads the download manifest, master data and messages, creates the out-game managers, then goes to the prologue or the main menu.
	/// </summary>
	public class InitializeGameFlow : TBflow
	{
		public InitializeGameFlow()
		{
		}

		public override bool Init()
		{
			Debug.Log("InitializeGameFlow: Init");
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
