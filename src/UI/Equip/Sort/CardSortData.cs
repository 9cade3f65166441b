/*
 * Wraps one user card record so the equipment list can sort it and label its thumbnail. The
 * constructor does the work once: it derives the card's level from its id and total experience,
 * asks CardUtility for the effect entries at that level, sums their values per effect parameter,
 * and totals the values whose table function is the drop-rate change. GetSortValue and
 * GetThumbText then read those cached results, or the record itself, for the chosen category, and
 * GetIndex supplies the record's dataId for breaking ties. A null record gives 0 for every key and
 * empty text.
 */
using System.Collections.Generic;
using brivovio;
using UI.Equip.Thumbs;

namespace UI.Equip.Sort
{
    /// <summary>
    /// カードソートで使われるデータ構造
    /// </summary>
    public class CardSortData : GetSortValue
    {
        /// <summary>
        /// セット時に生成されるデータ
        /// </summary>
        private UserInfoManger.CARD_DATA _data;
        /// <summary>
        /// Level computed once in the constructor from the card's lid and totalExp; it stays 0 when
        /// no record is given.
        /// </summary>
        private int _lv;

        /// <summary>
        /// ドロップ率補正値合計
        /// </summary>
        private int _drop_value;

        /// <summary>
        /// 補正カテゴリ, 値
        /// </summary>
        private Dictionary<int, int> _effect_dict;
        /// <summary>
        /// スキル
        /// </summary>
        CardUtility.EffectData[] _effect_data;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data"></param>
        public CardSortData( UserInfoManger.CARD_DATA data )
        {
            _data = data;

            //初期化
            _effect_dict = new Dictionary<int, int>();

            // With no record the dictionary stays empty and the level, effect array and drop total
            // keep their defaults, which is why every public method checks _data for null first.
            if ( _data == null )
            {
                return;
            }

            _lv = CardUtility.GetLv( _data.lid , _data.totalExp );

            //バトル制御に関わるカードデータを生成
            CardUtility.CardData param = new CardUtility.CardData
                (
                    _data.lid ,
                    _lv
                );
            // The effect list depends on the level as well as the card id, so it must come after
            // _lv is set; a null result leaves the sums empty and the drop total 0.
            _effect_data = CardUtility.GetEffectData( param );

            if ( _effect_data == null )
            {
                return;
            }

            // Effects sharing a funcParam are summed: two entries for one parameter with values 5
            // and 3 leave 8 under that key.
            for( int i = 0 ; i < _effect_data.Length ; i++ )
            {
                int funcParam = _effect_data[i].funcParam;
                //補正値をリストに積む
                int value;
                if ( _effect_dict.TryGetValue( funcParam , out value ) )
                {
                    _effect_dict[funcParam] = value + _effect_data[i].value;
                }
                else
                {
                    _effect_dict.Add( funcParam , _effect_data[i].value );
                }

                //テーブルにデータがなければ計算不可能
                if ( TBDBManager.Instance._cardEffectFuncParamAccessor == null )
                {
                    // Without the function table the per-parameter sums are still built, but this
                    // card's drop total stays 0.
                    continue;
                }

                //ドロップ率の補正
                int func = TBDBManager.Instance._cardEffectFuncParamAccessor.get_func( funcParam );
                // Only entries whose table function is DeltaProbability add to the drop total; the
                // same entry was already counted in the dictionary above.
                if ( func == (int)CardFunc.DeltaProbability )
                {
                    _drop_value += _effect_data[i].value;
                }

            }
        }

        /// <summary>
        /// セットしたデータを返します
        /// </summary>
        public UserInfoManger.CARD_DATA CardData
        {
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// ソートに使用するデータを返す
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public long GetSortValue( CategoryType type )
        {
            if ( _data == null )
            {
                return 0;
            }

            switch( type )
            {
            // Rarity is read from the card table on every call and falls back to 0 when that table
            // is missing.
            case CategoryType.Rarity:
                int rairty = 0;
                if ( TBDBManager.Instance._cardParamAccessor != null )
                {
                    //レアリティ
                    rairty = TBDBManager.Instance._cardParamAccessor.get_rarity( CardData.lid );
                }
                return rairty;

            case CategoryType.Level:
                //レベル
                return _lv;

            case CategoryType.Get:
                //取得日
                return CardData.createTime;

            case CategoryType.TP:
                return CardData.tp;

            //効果値で分類
            case CategoryType.Score:
            case CategoryType.Skill:
            case CategoryType.SkillValue:
            case CategoryType.BombValue:
            case CategoryType.Dirt:
            case CategoryType.Exp:
                {
                    // Maps the category onto the parameter summed in the constructor; the default
                    // branch is never taken because the outer case lists exactly these six
                    // categories.
                    int funcParam = 0;
                    switch( type )
                    {
                    case CategoryType.Score:      funcParam = (int)CardFuncParam.Score; break;
                    case CategoryType.Skill:       funcParam = (int)CardFuncParam.Skill; break;
                    case CategoryType.SkillValue: funcParam = (int)CardFuncParam.SkillValue; break;
                    case CategoryType.BombValue:  funcParam = (int)CardFuncParam.BombValue; break;
                    case CategoryType.Dirt:       funcParam = (int)CardFuncParam.Dirty; break;
                    case CategoryType.Exp:        funcParam = (int)CardFuncParam.Experience; break;
                    default:
                        break;
                    }

                    int value = 0;
                    // A parameter this card has no effect for sorts as 0.
                    if ( _effect_dict.TryGetValue( funcParam , out value ) )
                    {
                        return value;
                    }

                    return 0;
                }

            case CategoryType.Drop:
                return _drop_value;

            }

            // Categories not handled above give 0, so all cards tie and GetIndex decides their
            // order.
            return 0;
        }

        /// <summary>
        /// サムネウィンドウ上に表示する文字列を取得する
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetThumbText( CategoryType type )
        {
            if ( _data == null )
            {
                return string.Empty;
            }

            string ret = string.Empty;

            switch( type )
            {
            case CategoryType.Rarity:
                int rairty = 0;
                if ( TBDBManager.Instance._cardParamAccessor != null )
                {
                    //レアリティ
                    rairty = TBDBManager.Instance._cardParamAccessor.get_rarity( CardData.lid );
                }
                // The message is used as a format string with the rarity as argument 0; the Level
                // case formats the level the same way.
                string message1 = MessageManager.Instance.GetMessage( MessageTable.ID.ent_param_0 );
                ret = string.Format( message1 , rairty );
                break;

            case CategoryType.Level:
                //レベル
                string message2 = MessageManager.Instance.GetMessage( MessageTable.ID.lvex_00 );
                ret = string.Format( message2 , _lv );
                break;

            // The acquisition category is a sort key but has no thumbnail label.
            case CategoryType.Get:
                //取得日
                ret = string.Empty;
                break;

            case CategoryType.TP:
                ret = CardData.tp.ToString();
                break;

            //効果値で分類
            case CategoryType.Score:
            case CategoryType.Skill:
            case CategoryType.SkillValue:
            case CategoryType.BombValue:
            case CategoryType.Dirt:
            case CategoryType.Exp:
                {
                    int funcParam = 0;
                    switch( type )
                    {
                    case CategoryType.Score:      funcParam = (int)CardFuncParam.Score; break;
                    case CategoryType.Skill:       funcParam = (int)CardFuncParam.Skill; break;
                    case CategoryType.SkillValue: funcParam = (int)CardFuncParam.SkillValue; break;
                    case CategoryType.BombValue:  funcParam = (int)CardFuncParam.BombValue; break;
                    case CategoryType.Dirt:       funcParam = (int)CardFuncParam.Dirty; break;
                    case CategoryType.Exp:        funcParam = (int)CardFuncParam.Experience; break;
                    default:
                        break;
                    }

                    int value = 0;
                    // Shows the same sum GetSortValue returns, as text, or "0" when the card has
                    // no such effect.
                    if ( _effect_dict.ContainsKey( funcParam ) )
                    {
                        value = _effect_dict[funcParam];
                    }

                    ret = value.ToString();
                    break;
                }

            case CategoryType.Drop:
                ret = _drop_value.ToString();
                break;

            default:
                ret = string.Empty;
                break;
            }

            return ret;
        }
        
        /// <summary>
        /// The comparison falls back on this dataId when sort values are equal; 0 without a record.
        /// </summary>
        public long GetIndex()
        {
            if ( _data == null )
            {
                return 0;
            }
            return _data.dataId;
        }

    }
}
