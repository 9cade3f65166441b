// Stands in for the missing party editing flow (FlowID.Formation) that shows UI.FormationWindow2; bare for now.
using brivovio;

namespace OutGame.Formation
{
	/// <summary>
	/// Party editing; it returns to the screen that called it.
	/// </summary>
	public class FormationFlow : TBflow
	{
		public FormationFlow()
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
	}
}
