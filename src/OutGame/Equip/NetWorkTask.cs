// OutGame.Equip.NetWorkTask: base of the equip screen's request tasks.
using Caltenex.WebNetwork;

namespace OutGame.Equip
{
	/// <summary>
	/// A request whose reply is handed to Response. Subclasses set the end flag when the reply
	/// arrives and the success flag when the user data was updated from it.
	/// </summary>
	public abstract class NetWorkTask
	{
		protected bool _is_network_end = false;
		protected bool _is_network_sucessed = false;

		public bool IsNetworkEnd
		{
			get { return _is_network_end; }
		}

		public bool IsNetworkSucessed
		{
			get { return _is_network_sucessed; }
		}

		public abstract void Response(ApiCore raw_res);
	}
}
