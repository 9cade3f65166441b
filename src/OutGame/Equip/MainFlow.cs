// OutGame.Equip.MainFlow: the equip flow that FlowFactory creates.
namespace OutGame.Equip
{
	/// <summary>
	/// The equip screen's flow (FlowID.Equip). Its work is in Main.MainFlow, which the stack
	/// elements know as their owner.
	/// </summary>
	public class MainFlow : Main.MainFlow
	{
		public MainFlow()
		{
		}
	}
}
