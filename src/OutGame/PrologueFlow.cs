using brivovio;
using UnityEngine;

namespace OutGame
{
	/// <summary>
	/// Plays the prologue, clears the first tutorial step, then goes to the main menu.
	/// </summary>
	public class PrologueFlow : TBflow
	{
		public PrologueFlow()
		{
		}

		public override bool Init()
		{
			Debug.Log("PrologueFlow: Init");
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
