/*
 * Handles the reply to a card buildup request. Response marks the network task as ended, then on
 * an OK result refreshes the user's card list and item list from the reply and flags success. A
 * reply of another type, or any other result code, flags failure without touching user data. The
 * request object is held from construction until Final clears it.
 */
using UnityEngine;
using Caltenex;
using Caltenex.WebNetwork;

namespace OutGame.Equip
{    
/// <summary>
///  引渡し内容
/// </summary>
    public class NetWorkCardBuildupTask : NetWorkTask
    {
        private ApiCardBuildup _api;
		public NetWorkCardBuildupTask(ApiCardBuildup api)
		{
			_api = api;
		}
		public void Final()
		{
			_api = null;
		}
		public ApiCardBuildup GetApp()
		{
			return _api;
		}
		      
        public override void Response(ApiCore raw_res)
        {
            // Set before any check, so a mismatched or failed reply still ends the wait.
            _is_network_end = true;
            ApiCardBuildup res = raw_res as ApiCardBuildup;
            if (res == null)
            {
                _is_network_sucessed = false;
                return;
            }
            var cardBuildupRespace = res.Result;
            switch (cardBuildupRespace)
            {
                case ApiCardBuildup.RESULT_CODE.DATA_ERROR:
                case ApiCardBuildup.RESULT_CODE.SERVER_ERROR:
                case ApiCardBuildup.RESULT_CODE.PARAM_ERROR:
                case ApiCardBuildup.RESULT_CODE.BASE_SERVER_MAINTENANCE:
                default :
                    _is_network_sucessed = false;
                    return;

                case ApiCardBuildup.RESULT_CODE.OK:
                    //変更したカードの更新
                    UserInfoManger.Instance.InitCardList(res._response.respace.card_list);
					UserInfoManger.Instance.SetItemList(res._response.respace.item_list);
                    _is_network_sucessed = true;
                    break;
            }
        }
    }
}
