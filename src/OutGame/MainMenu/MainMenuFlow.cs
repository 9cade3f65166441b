// Stands in for the missing home screen flow (FlowID.MainMenu); bare for now.
using brivovio;
using Flow;

namespace OutGame.MainMenu
{
	/// <summary>
	/// The home screen. Its buttons leave for the other screens.
	/// </summary>
	public class MainMenuFlow : TBflow
	{
		public class StartButtonCallback : UI.ISimpleCallback
		{
			private MainMenuFlow _flow;

			public StartButtonCallback(MainMenuFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.Leave(FlowIDs.FlowID.MissionSelect);
			}
		}

		public class CureButtonCallback : UI.ISimpleCallback
		{
			private MainMenuFlow _flow;

			public CureButtonCallback(MainMenuFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.Leave(FlowIDs.FlowID.Nursing);
			}
		}

		public class GachaButtonCallback : UI.ISimpleCallback
		{
			private MainMenuFlow _flow;

			public GachaButtonCallback(MainMenuFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.Leave(FlowIDs.FlowID.Gacha);
			}
		}

		public MainMenuFlow()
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
		/// Leaves the home screen for another one.
		/// </summary>
		public void Leave(FlowIDs.FlowID flowID)
		{
			CallFlow(flowID);
		}
	}
}
