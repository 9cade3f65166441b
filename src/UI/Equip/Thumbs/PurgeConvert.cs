/*
 * Fills a thumbnail slot with an empty frame instead of a card.
 */
using System;
using UI.Equip.Sort;

namespace UI.Equip.Thumbs
{
    /// <summary>
    /// パージのデータコンバート
    /// </summary>
    public class PurgeConvert : BaseConvert
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PurgeConvert()
        {
        }

        /// <summary>
        /// サムネ生成時に呼ばれる
        /// </summary>
        /// <param name="id"></param>
        /// <param name="obj"></param>
        public override void Convert( int id , DisplayElement obj )
        {
            //空白を出力する
            obj.Obj.InitEmpty();
        }

        public override long GetSortValue( CategoryType type )
        {
            // The largest possible key and index put this entry after cards in ascending order
            // and, because the comparison negates, before them in descending order.
            return long.MaxValue;
        }

        public override long GetIndex()
        {
            return long.MaxValue;
        }
    }
}
