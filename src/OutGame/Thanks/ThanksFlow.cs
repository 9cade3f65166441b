// The thanks flow (FlowID.Thanks), called by the care flow: KanshaPanel plays the lines, then
// KanshaDialogPanel shows the reward.
using brivovio;
using UI;

namespace OutGame.Thanks
{
	/// <summary>
	/// The thanks scene after a care, then its reward dialog. The thank-time data were handed to
	/// KanshaPanel by the care flow before the call.
	/// </summary>
	public class ThanksFlow : TBflow
	{
		private KanshaPanel _kansha;
		private bool _exit;

		public ThanksFlow()
		{
		}

		public override bool Init()
		{
			_exit = false;
			_kansha = OutGameManager.Instance.GetPanelInstance<KanshaPanel>(OutGameManager.PanelID.KanshaPanel);
			_kansha.setFlowInstance(this);
			OutGameManager.Instance.Show(OutGameManager.PanelID.KanshaPanel, false, 0);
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
			KanshaDialogPanel dialog = OutGameManager.Instance.GetPanelInstance<KanshaDialogPanel>(OutGameManager.PanelID.KanshaDialog);
			dialog.setFlowInstance(this, _kansha.getThankTimeData());
			OutGameManager.Instance.Show(OutGameManager.PanelID.KanshaDialog, false, 0);
		}

		/// <summary>
		/// The reward dialog is closed: back to the care screen, which keeps the character.
		/// </summary>
		public void kanshaExit()
		{
			if (_exit)
			{
				return;
			}
			_exit = true;
			OutGameManager.Instance.Show(OutGameManager.PanelID.KanshaDialog, true, 0);
			_kansha.panelOff();
			ReturnFlow();
		}
	}
}
