// OutGame.Equip.NetWorkCardHolderExtendTask: the card holder extension request.
using Caltenex.WebNetwork;

namespace OutGame.Equip
{
	/// <summary>
	/// Task for ApiCardHolderExtend. On success the user data (holder size), the items and the
	/// diamonds are taken from the reply.
	/// </summary>
	public class NetWorkCardHolderExtendTask : NetWorkTask
	{
		private ApiCardHolderExtend _api;

		public NetWorkCardHolderExtendTask(ApiCardHolderExtend api)
		{
			_api = api;
		}

		public void Final()
		{
			_api = null;
		}

		public ApiCardHolderExtend GetApp()
		{
			return _api;
		}

		public override void Response(ApiCore raw_res)
		{
			_is_network_end = true;
			ApiCardHolderExtend res = raw_res as ApiCardHolderExtend;
			if (res == null || res.Result != ApiCardHolderExtend.RESULT_CODE.SUCCESS)
			{
				_is_network_sucessed = false;
				return;
			}
			UserInfoManger.Instance.SetUserData(res._response.respace.user_info);
			UserInfoManger.Instance.SetItemList(res._response.respace.item_list);
			UserInfoManger.Instance.SetFreeDiamond(res._response.respace.cashpoint.free_cash_point);
			UserInfoManger.Instance.SetPaymentDiamond(res._response.respace.cashpoint.paid_cash_point);
			_is_network_sucessed = true;
		}
	}
}
