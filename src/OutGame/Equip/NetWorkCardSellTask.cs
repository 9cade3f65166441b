/*
 * Handles the reply to a card exchange request. Response always marks the task ended, and only an
 * OK result updates user data before flagging success: card info from card_info rather than the
 * whole card list, plus the item list. A reply that is not an ApiCardExchange, or any other result
 * code, flags failure and leaves user data unchanged.
 */
using UnityEngine;
using Caltenex;
using Caltenex.WebNetwork;

namespace OutGame.Equip
{    
/// <summary>
///  引渡し内容
/// </summary>
    public class NetWorkCardSellTask : NetWorkTask
    {
        private ApiCardExchange _api;
		public NetWorkCardSellTask(ApiCardExchange api)
		{
            _api = api;
		}
		public void Final()
		{
            _api = null;
		}
		public ApiCardExchange GetApp()
		{
			return _api;
		}
		      
        public override void Response(ApiCore raw_res)
        {
            _is_network_end = true;
            ApiCardExchange res = raw_res as ApiCardExchange;
            if (res == null)
            {
                _is_network_sucessed = false;
                return;
            }
            var cardIntensificationRespace = res.Result;
            switch (cardIntensificationRespace)
            {
                case ApiCardExchange.RESULT_CODE.DATA_ERROR:
                case ApiCardExchange.RESULT_CODE.SERVER_ERROR:
                case ApiCardExchange.RESULT_CODE.PARAM_ERROR:
                case ApiCardExchange.RESULT_CODE.BASE_SERVER_MAINTENANCE:
                // default shares this branch, so result codes not listed here also count as
                // failure.
                default :
                    _is_network_sucessed = false;
                    return;

                case ApiCardExchange.RESULT_CODE.OK:                   
                    //売却したカード情報の更新
                    UserInfoManger.Instance.InitCardInfo(res._response.respace.card_info);
  					UserInfoManger.Instance.SetItemList(res._response.respace.item_list);
                    _is_network_sucessed = true;
                    break;
            }
        }
    }
}
