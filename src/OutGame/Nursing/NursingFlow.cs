// Stands in for the missing care flow (FlowID.Nursing) that drives UI.NursingPanel; bare for now.
using brivovio;
using Caltenex.WebNetwork;

namespace OutGame.Nursing
{
	/// <summary>
	/// The care screen: clean a character, restore one, go to thanks, tree or home.
	/// </summary>
	public class NursingFlow : TBflow
	{
		/// <summary>
		/// The dialog step a panel button asks for.
		/// </summary>
		public class StateUpdate
		{
			public enum IState
			{
				None,
				NoDirtDialog,
				CareDialog,
				CareNGDialog,
				CareCancelDialog,
				CareExit,
				ReturnBoyDialog,
				ReturnBoyNGDialog,
			}
		}

		public class PurifButtonCallback : UI.ISimpleCallback
		{
			private NursingFlow _flow;

			public PurifButtonCallback(NursingFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.purificationButton();
			}
		}

		public class HomeButtonCallback : UI.ISimpleCallback
		{
			private NursingFlow _flow;

			public HomeButtonCallback(NursingFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.homeButton();
			}
		}

		public NursingFlow()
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
		/// The clean button.
		/// </summary>
		public void purificationButton()
		{
		}

		/// <summary>
		/// The home button.
		/// </summary>
		public void homeButton()
		{
		}

		/// <summary>
		/// Sends the care result (ApiNursingCare); cancel is a care stopped midway.
		/// </summary>
		public void sendDirtData(ulong unitId, int dirtValue, string json, bool cancel)
		{
		}

		/// <summary>
		/// The care earned a thanks scene for the character.
		/// </summary>
		public void kanshaStart(NwoThankTimeData thank_time, int charaId)
		{
		}

		/// <summary>
		/// The care result is over; the screen is idle again.
		/// </summary>
		public void purificationExit()
		{
		}

		/// <summary>
		/// The restore is over; error is true when it failed.
		/// </summary>
		public void returnBoyEnd(bool error)
		{
		}

		/// <summary>
		/// The character picker opens.
		/// </summary>
		public void startBoySelect()
		{
		}

		/// <summary>
		/// The character picker closes.
		/// </summary>
		public void endBoySelect()
		{
		}
	}
}
