/*
 * Wraps a unit slot extension API call as a network task. Response marks the network as finished,
 * and on a SUCCESS result copies each returned unit's fields into the stored character data keyed
 * by unit_id, then replaces the item list. A response that is not an ApiUnitExtendSlot, or has any
 * other result code, leaves success false. Final clears the held API and GetApp exposes it.
 */
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using brivovio;

namespace OutGame.Equip
{
    /// <summary>
    /// ユニットスロット拡張用のAPIをタスク化するためのクラス
    /// </summary>
    public class NetWorkUnitExtendSlotTask : NetWorkTask
    {
        /// <summary>ユニットスロット拡張用APIインスタンス</summary>
		private ApiUnitExtendSlot _api;

        /// <summary>
        /// コンストラクタ(WEB通信のみ)
        /// </summary>
        public NetWorkUnitExtendSlotTask(ApiUnitExtendSlot api)
        {
            _api = api;
        }

        /// <summary>
        /// リセット
        /// </summary>
        public void Final()
        {
            _api = null;
        }

        /// <summary>
        /// 別のクラスで開いてるのでgetter
        /// </summary>
        /// <returns></returns>
        public ApiUnitExtendSlot GetApp()
        {
            return _api;
        }
        public override void Response(ApiCore raw_res)
        {
            // Set before any check, so the task counts as finished even when the response is
            // rejected below.
            _is_network_end = true;

            ApiUnitExtendSlot ApiUnitExtend = raw_res as ApiUnitExtendSlot;
            if (ApiUnitExtend == null)
            {
                this._is_network_sucessed = false;
                return;
            }

            ApiUnitExtendSlot.RESULT_CODE result = ApiUnitExtend.Result;

            //	成功
            if (result == ApiUnitExtendSlot.RESULT_CODE.SUCCESS)
            {
                // ユニットデータを取ってくる
                List<NwoUnitData> unitData = ApiUnitExtend._response.respace.unit_list;
                for (int k = 0; k < unitData.Count; k++)
                {
                    NwoUnitData tmpData = unitData[k];

                    // Fetches the existing record, overwrites selected fields, then writes it back
                    // with SetCharData; fields not assigned here keep their previous values.
                    UserInfoManger.CHAR_DATA charData = TBsingleton<UserInfoManger>.Instance.GetCharData(tmpData.unit_id);

                    charData.id = tmpData.id;
                    charData.bondsLevel = tmpData.tie_level;
                    charData.bondsExp = tmpData.tie_exp;
                    charData.useCount = tmpData.use_count;

                    charData.dirtValue = tmpData.dirt_value;
                    var dirtJson = tmpData.dirt_data;
                    // Dirt data is parsed only when the JSON string is non-empty; otherwise
                    // charData keeps its existing dirtData.
                    if (dirtJson != String.Empty)
                    {
                        charData.dirtData = CharacterUtility.GetJson2DirtData(dirtJson);
                    }

                    charData.costumeCardDataId = tmpData.costume_id;

                    charData.cardSlots = tmpData.deck;

                    TBsingleton<UserInfoManger>.Instance.SetCharData(tmpData.unit_id, charData);
                }

                // ItemList関連
                TBsingleton<UserInfoManger>.Instance.SetItemList(ApiUnitExtend._response.respace.item_list);

                this._is_network_sucessed = true;
            }
            //	失敗
            else
            {
                this._is_network_sucessed = false;
            }
        }
    }
}
