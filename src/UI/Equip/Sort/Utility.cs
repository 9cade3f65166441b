/*
 * Turns sort categories and order directions into display text for the equipment sort controls.
 * Most categories take their names from CardUtility, the effect categories by passing the matching
 * effect parameter, while the drop category reads the name of the drop-rate change function from
 * the effect function table. Unhandled values give an empty string.
 */
using brivovio;

namespace UI.Equip.Sort
{
    /// <summary>
    /// 装備系のソート・抽出で使われるユーティリティ
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// ソートカテゴリーに対応するメッセージを返す
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetCategoryTypeName( CategoryType type )
        {
            string ret = string.Empty;

            switch( type )
            {
            case CategoryType.Rarity:
                ret = CardUtility.GetRarityName();
                break;

            case CategoryType.Level:
                ret = CardUtility.GetLevelName();
                break;

            case CategoryType.Get:
                ret = CardUtility.GetGetName();
                break;

            case CategoryType.TP:
                ret = CardUtility.GetTpName();
                break;

            case CategoryType.Score:
                ret = CardUtility.GetEffectName( (int)CardFuncParam.Score );
                break;

            case CategoryType.Skill:
                ret = CardUtility.GetEffectName( (int)CardFuncParam.Skill );
                break;

                
            case CategoryType.SkillValue:
                ret = CardUtility.GetEffectName( (int)CardFuncParam.SkillValue );
                break;

            case CategoryType.BombValue:
                ret = CardUtility.GetEffectName( (int)CardFuncParam.BombValue );
                break;

            case CategoryType.Dirt:
                ret = CardUtility.GetEffectName( (int)CardFuncParam.Dirty );
                break;

            case CategoryType.Drop:
                // The drop category has no CardUtility helper, so its label comes from the
                // function table's message id; a missing table leaves the label empty.
                if ( TBDBManager.Instance._cardEffectFuncAccessor != null )
                {
                    ushort msgID = TBDBManager.Instance._cardEffectFuncAccessor.get_name( (int)CardFunc.DeltaProbability );
                    // A message id of 0 means the table has no name for this function, so the
                    // label stays empty instead of fetching message 0.
                    if ( msgID != 0 )
                    {
                        ret = MessageManager.Instance.GetMessage( msgID );
                    }
                }
                break;

            case CategoryType.Exp:
                ret = CardUtility.GetEffectName( (int)CardFuncParam.Experience );
                break;

            // Unknown categories return an empty string.
            default:
                break;
            }

            return ret;
        }

        /// <summary>
        /// ソートの方法をメッセージに対応させて返します
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetOrderTypeName( OrderType type )
        {
            string ret = string.Empty;

            // Only ASC and DESC have labels; any other value returns an empty string.
            switch( type )
            {
            case OrderType.ASC:
                ret = MessageManager.Instance.GetMessage( MessageTable.ID.order_button_asc );
                break;
            case OrderType.DESC:
                ret = MessageManager.Instance.GetMessage( MessageTable.ID.order_button_desc );
                break;
            default:
                break;
            }

            return ret;
        }
    }
}
