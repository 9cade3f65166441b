/*
 * Compares two sort items for a category and direction fixed at construction. Sort compares their
 * GetSortValue results, falls back to GetIndex on a tie, and for descending order negates the
 * whole ascending result.
 */
namespace UI.Equip.Sort
{
    // カードソートで使われる比較演算
    public class CardSortDataComparison
    {
        /// <summary>
        /// カードソートの比較対象カテゴリー
        /// </summary>
        CategoryType _category;
        /// <summary>
        /// ソート順
        /// </summary>
        OrderType _order;
        public CardSortDataComparison( CategoryType category,OrderType order )
        {
            _category = category;
            _order = order;
        }

        /// <summary>
        /// Any direction other than ASC is treated as descending, which also flips the null and
        /// tie-break rules.
        /// </summary>
        public int Sort( GetSortValue a , GetSortValue b )
        {
            if ( _order == OrderType.ASC )
            {
                return SortByCateroyASC( a , b , _category );
            }

            return -1 * SortByCateroyASC( a , b , _category );
        }

        // カテゴリ別の昇順ソート
        static int SortByCateroyASC( GetSortValue a , GetSortValue b , CategoryType category )
        {
            // In ascending order nulls come before non-null items.
            if ( a == null && b == null )
            {
                return 0;
            }
            if ( a == null )
            {
                return -1;
            }
            if ( b == null )
            {
                return 1;
            }

            long a_num = a.GetSortValue( category );
            long b_num = b.GetSortValue( category );

            if ( a_num < b_num )
            {
                return -1;
            }
            if ( a_num > b_num )
            {
                return 1;
            }

            //値が同じ場合はインデックスで比較する
            if ( b.GetIndex() - a.GetIndex() > 0 )
            {
                // On a tie the larger index comes first: comparing a with index 3 to b with index
                // 7 returns 1, so 7 is placed ahead of 3 in ascending order.
                return 1;
            }
            else if ( b.GetIndex() - a.GetIndex() == 0 )
            {
                return 0;
            }

            return -1;
        }
    }
}
