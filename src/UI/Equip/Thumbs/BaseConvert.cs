using UI.Equip.Sort;

namespace UI.Equip.Thumbs
{
    /// <summary>
    /// サムネのデータコンバート
    /// </summary>
    public abstract class BaseConvert : GetSortValue
    {
        /// <summary>
        /// サムネ生成時に呼ばれる
        /// </summary>
        /// <param name="id"></param>
        /// <param name="obj"></param>
        public virtual void Convert( int id , DisplayElement obj )
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected BaseConvert()
        {
        }

        /// <summary>
        /// 削除
        /// </summary>
        public virtual void Destroy()
        {
        }

        /// <summary>
        /// Implementations supply the value for a category plus an index used to break ties.
        /// </summary>
        public abstract long GetSortValue( CategoryType type );
        public abstract long GetIndex();
    }
}
