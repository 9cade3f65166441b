// Stands in for the missing thanks flow (FlowID.Thanks) that follows a care; bare for now.
using brivovio;

namespace OutGame.Thanks
{
	/// <summary>
	/// The thanks scene after a care, then its reward dialog.
	/// </summary>
	public class ThanksFlow : TBflow
	{
		public ThanksFlow()
		{
		}

		public override bool Init()
		{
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

		/// <summary>
		/// The thanks lines are done: the reward dialog opens.
		/// </summary>
		public void dialogStart()
		{
		}

		/// <summary>
		/// The reward dialog is closed: back to the care screen.
		/// </summary>
		public void kanshaExit()
		{
			ReturnFlow();
		}
	}
}
