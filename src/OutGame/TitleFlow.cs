using brivovio;
using UnityEngine;

namespace OutGame
{
	/// <summary>
	/// Title screen: logo, caution, title, app init, account and login, then game initialisation.
	/// </summary>
	public class TitleFlow : TBflow
	{
		public TitleFlow()
		{
		}

		public override bool Init()
		{
			Debug.Log("TitleFlow: Init");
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
