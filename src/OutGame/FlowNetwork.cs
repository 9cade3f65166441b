// The out-game screens' requests to the server, and where a failed one leads.
using System;
using brivovio;
using Caltenex.WebNetwork;
using Flow;

namespace OutGame
{
	public static class FlowNetwork
	{
		/// <summary>
		/// Runs the request on TaskWorker behind the connecting animation. The reply goes to callback
		/// while alive holds: one that comes after the screen was freed is dropped.
		/// </summary>
		public static void Request<T>(T api, Func<bool> alive, Action<T> callback) where T : ApiCore
		{
			ConnectingAnime.Instance.Play(true);
			TaskWorker.Instance.AddTask(api.Connecting<T>((T res) => {
				ConnectingAnime.Instance.Stop();
				if (alive())
				{
					callback(res);
				}
			}), false);
		}

		/// <summary>
		/// Once a failed reply's dialog is closed, its control code says where to go: 0 stays, 2 goes
		/// back home, any other value to the title.
		/// </summary>
		public static void ErrorClose(long controlCode, Action stay, Action<FlowIDs.FlowID> leave)
		{
			if (controlCode == 0)
			{
				stay();
			}
			else
			{
				leave((controlCode == 2) ? FlowIDs.FlowID.MainMenu : FlowIDs.FlowID.ToTitle);
			}
		}

		/// <summary>
		/// ErrorClose for a screen that goes home its own way and jumps to the title, running toTitle first.
		/// </summary>
		public static void ErrorClose(long controlCode, Action stay, Action home, Action toTitle)
		{
			ErrorClose(controlCode, stay, to => {
				if (to == FlowIDs.FlowID.MainMenu)
				{
					home();
					return;
				}
				toTitle();
				TBflowManager.Instance.nextFlowID = to;
				TBflowManager.Instance.JumpFlow();
			});
		}
	}
}
