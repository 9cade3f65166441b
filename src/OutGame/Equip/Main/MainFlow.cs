// Stands in for the project's missing OutGame.Equip.Main.MainFlow: the equip screen's flow, owner of its stack elements.
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;

namespace OutGame.Equip.Main
{
	/// <summary>
	/// Flow of the equip screen. Bare for now: it only holds what the stack elements ask of their
	/// owner.
	/// </summary>
	public class MainFlow : TBflow
	{
		/** 読み込み中ハンドルのキャンセル管理 */
		private UI.Equip.LoadingHandleCancelManage _load_cancel = null;

		public MainFlow()
		{
		}

		public override bool Init()
		{
			_load_cancel = new UI.Equip.LoadingHandleCancelManage();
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

		public UI.Equip.LoadingHandleCancelManage GetLoadCancelIns()
		{
			return _load_cancel;
		}

		/// <summary>
		/// A copy of the user's new-card ids, so a window can keep it while the user data changes.
		/// </summary>
		public List<long> GetNewCardListCopy()
		{
			List<long> list = UserInfoManger.Instance.GetNewCardList();
			return (list != null) ? new List<long>(list) : new List<long>();
		}

		/// <summary>
		/// Leaves the equip screen for flowID. Elements call it every frame once they end, so only
		/// the first call starts the jump.
		/// </summary>
		public void SetNextFlow(FlowIDs.FlowID flowID)
		{
			if (TBflowManager.Instance.transitionFlow)
			{
				return;
			}
			TBflowManager.Instance.nextFlowID = flowID;
			TBflowManager.Instance.JumpFlow();
		}

		/// <summary>
		/// The grow request for one card, the item counts sent joined by commas ("2,0,1").
		/// </summary>
		public static ApiCardBuildup BuildupApiCreate(long card_data_id, int[] use_item_nums)
		{
			ApiCardBuildup api = new ApiCardBuildup();
			api.request.card_id = card_data_id;
			api.request.item_nums = string.Join(",", use_item_nums);
			return api;
		}
	}
}
