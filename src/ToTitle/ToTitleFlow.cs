using brivovio;
using UnityEngine;

namespace ToTitle
{
	/// <summary>
	/// Tears the out-game state down and returns to the title.
	/// </summary>
	public class ToTitleFlow : TBflow
	{
		public ToTitleFlow()
		{
		}

		public override bool Init()
		{
			Debug.Log("ToTitleFlow: Init");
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
