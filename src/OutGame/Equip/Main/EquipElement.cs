// OutGame.Equip.Main.EquipElement: base of the equip screen's stack elements.
using brivovio;

namespace OutGame.Equip.Main
{
	/// <summary>
	/// Stack element of the equip flow. Gives the elements their owner flow and the equip panels,
	/// and refuses taps while the element is covered or its request is running.
	/// </summary>
	public abstract class EquipElement : BaseElement
	{
		/// <summary>
		/// control_code values of an error reply.
		/// </summary>
		public class NetWorkElement
		{
			public enum ERROR_TYPE
			{
				ERROR_SAME = 0,
				ERROR_TO_TITLE = 1,
				ERROR_TO_MAIN = 2,
			}
		}

		/** 生成メインフロー */
		protected MainFlow _owner;

		/** タップをロックする通信タスク */
		private NetWorkTask _network_task = null;

		public EquipElement(StackManager stack, MainFlow owner)
			: base(stack)
		{
			_owner = owner;
		}

		/// <summary>
		/// Taps count only on the top element, and not while its locking request is running.
		/// </summary>
		public virtual bool CanTap()
		{
			if (_stack == null || _stack.Peek() != this)
			{
				return false;
			}
			if (_network_task != null && !_network_task.IsNetworkEnd)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Locks taps until the task's reply has arrived.
		/// </summary>
		public void SetNetworkTapLock(NetWorkTask task)
		{
			_network_task = task;
		}

		private static T GetPanel<T>(OutGameManager.PanelID id) where T : UI.PanelBase
		{
			return TBsingleton<OutGameManager>.Instance.GetPanelInstance<T>(id);
		}

		public static UI.EquipMainPanel MainPanelIns
		{
			get { return GetPanel<UI.EquipMainPanel>(OutGameManager.PanelID.EquipMain); }
		}

		public static UI.EquipCostumeListWindow CostumeListWinIns
		{
			get { return GetPanel<UI.EquipCostumeListWindow>(OutGameManager.PanelID.EquipCostumeCardListWin); }
		}

		public static UI.EquipEquipCardListWindow EquipCardListIns
		{
			get { return GetPanel<UI.EquipEquipCardListWindow>(OutGameManager.PanelID.EquipEquipCardListWin); }
		}

		public static UI.EquipHaveCardListWindow HaveCardListIns
		{
			get { return GetPanel<UI.EquipHaveCardListWindow>(OutGameManager.PanelID.EquipHaveCardListWin); }
		}

		public static UI.EquipCardDateilWindow CardDateilWinIns
		{
			get { return GetPanel<UI.EquipCardDateilWindow>(OutGameManager.PanelID.EquipDetailWin); }
		}

		public static UI.EquipCardStillWindow CardStillWinIns
		{
			get { return GetPanel<UI.EquipCardStillWindow>(OutGameManager.PanelID.EquipStillWin); }
		}

		public static UI.EquipCardGrowWindow CardGrowWinIns
		{
			get { return GetPanel<UI.EquipCardGrowWindow>(OutGameManager.PanelID.EquipGrowWin); }
		}

		public static UI.EquipCardGrowStagePnl CardGrowStageIns
		{
			get { return GetPanel<UI.EquipCardGrowStagePnl>(OutGameManager.PanelID.EquipGrowStage); }
		}

		public static UI.EquipCardGrowResultWindow CardGrowResultWinIns
		{
			get { return GetPanel<UI.EquipCardGrowResultWindow>(OutGameManager.PanelID.EquipGrowResultWin); }
		}

		public static UI.EquipSortWindow SortWinIns
		{
			get { return GetPanel<UI.EquipSortWindow>(OutGameManager.PanelID.EquipSortDialog); }
		}

		public static UI.EquipSellCardWindow SellCardWinIns
		{
			get { return GetPanel<UI.EquipSellCardWindow>(OutGameManager.PanelID.EquipSellCardDialog); }
		}

		public static UI.EquipReleaseSlotWindow ReleaseSlotWinIns
		{
			get { return GetPanel<UI.EquipReleaseSlotWindow>(OutGameManager.PanelID.EquipReleaseSlotDialog); }
		}

		public static UI.EquipExtendHaveNumWindow ExtendHaveNumWinIns
		{
			get { return GetPanel<UI.EquipExtendHaveNumWindow>(OutGameManager.PanelID.EquipExtendHavNnumDialog); }
		}
	}
}
