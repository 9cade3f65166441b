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
				NwoUnitData unit = unit_list[i];
				UserInfoManger.CHAR_DATA char_data = UserInfoManger.Instance.GetCharData(unit.unit_id);
				char_data.id = unit.id;
				char_data.bondsLevel = unit.tie_level;
				char_data.bondsExp = unit.tie_exp;
				char_data.useCount = unit.use_count;
				char_data.dirtValue = unit.dirt_value;
				if (unit.dirt_data != String.Empty)
				{
					char_data.dirtData = CharacterUtility.GetJson2DirtData(unit.dirt_data);
				}
				char_data.costumeCardDataId = unit.costume_id;
				char_data.cardSlots = unit.deck;
				UserInfoManger.Instance.SetCharData(unit.unit_id, char_data);
			}
			UserInfoManger.Instance.InitCardList(res._response.respace.card_list);
			_is_network_sucessed = true;
		}
	}
}
