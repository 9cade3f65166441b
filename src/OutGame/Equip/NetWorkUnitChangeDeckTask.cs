// The task of ApiUnitChangeDeck: the request that sets a character's card slots and costume card.
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;

namespace OutGame.Equip
{
	/// <summary>
	/// Task for ApiUnitChangeDeck. On success the characters (slots, costume card) and the cards
	/// are taken from the reply, as NetWorkUnitExtendSlotTask does for the characters.
	/// </summary>
	public class NetWorkUnitChangeDeckTask : NetWorkTask
	{
		private ApiUnitChangeDeck _api;

		public NetWorkUnitChangeDeckTask(ApiUnitChangeDeck api)
		{
			_api = api;
		}

		public void Final()
		{
			_api = null;
		}

		public ApiUnitChangeDeck GetApp()
		{
			return _api;
		}

		public override void Response(ApiCore raw_res)
		{
			_is_network_end = true;
			ApiUnitChangeDeck res = raw_res as ApiUnitChangeDeck;
			if (res == null || res.Result != ApiUnitChangeDeck.RESULT_CODE.SUCCESS)
			{
				_is_network_sucessed = false;
				return;
			}
			List<NwoUnitData> unit_list = res._response.respace.unit_list;
			for (int i = 0; i < unit_list.Count; i++)
			{
				UserInfoManger.Instance.SetCharData(unit_list[i]);
			}
			UserInfoManger.Instance.InitCardList(res._response.respace.card_list);
			_is_network_sucessed = true;
		}
	}
}
