// A button callback that runs an action of a flow; used for the buttons that have no callback
// class of their own.
using System;

namespace OutGame
{
	internal class ActionCallback : UI.ISimpleCallback
	{
		private Action _action;

		public ActionCallback(Action action)
		{
			_action = action;
		}

		public void Excute()
		{
			_action();
		}
	}
}
