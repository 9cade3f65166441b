/*
 * Adapts a CardSortData to a list thumbnail. The constructor stores the card and its flags and
 * queues the card's thumbnail atlas on the shared AtlasLoader. Convert paints the thumbnail only
 * once that atlas has finished loading: atlas and sprite, a label for the current display
 * category, and the new, select, equip and keep icons. Sort keys and indexes pass through to the
 * card data, and the label is cached per display category.
 */
using UI.Equip.Sort;

namespace UI.Equip.Thumbs
{
    /// <summary>
    /// サムネのデータコンバート
    /// </summary>
    public class CardConvert : BaseConvert
    {
        private CardSortData _data;
        private AtlasLoader _loader;

        private CategoryType _sorttype;
        /// <summary>
        /// Last label written and the category it was built for; SetTextByInnerDate reuses the text
        /// only while the category still matches.
        /// </summary>
        private string _setted_text = string.Empty;
        private CategoryType _setted_sorttype_by_text = CategoryType.Level;
        private bool _is_new = false;
        private bool _is_select = false;
        private bool _is_equip = false;
        private bool _is_donttouch = false;

        public CardSortData Data
        {
            get
            {
                return _data;
            }
        }
        public bool is_new
        {
            get
            {
                return _is_new;
            }
        }
        public bool is_select
        {
            get
            {
                return _is_select;
            }
        }
        public bool is_equip
        {
            get
            {
                return _is_equip;
            }
        }
        public bool is_donttouch
        {
            get
            {
                return _is_donttouch;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CardConvert( CardSortData data, AtlasLoader loader,LoadingHandleCancelManage cancel_ref, bool is_new = false, bool is_select = false, bool is_equip = false, bool is_donttouch = false )
        {
            _data = data;
            _loader = loader;
            _is_new = is_new;
            _is_select = is_select;
            _is_equip = is_equip;
            _is_donttouch = is_donttouch;
            //アトラスの取得予約
            if ( _data.CardData != null && _loader != null )
            {
                // Convert later looks up the same atlas id, so this request is the one it waits
                // on. data must not be null, because its CardData is read before any check.
                int asset_id = TBDBManager.Instance._cardParamAccessor.get_thumbAtlas( _data.CardData.lid );
                _loader.AddAtlas( asset_id, cancel_ref );
            }
        }
        /// <summary>
        /// 削除
        /// </summary>
        public override void Destroy()
        {
            // Afterwards the sort key and index fall back to 0 and Convert returns at once because
            // _loader is null.
            _data = null;
            _loader = null;
            _sorttype = CategoryType.Level;
            _setted_sorttype_by_text = CategoryType.Level;
            _setted_text = string.Empty;
            _is_new = false;
        }

        /// <summary>
        /// ソートに使用するデータを返す
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public override long GetSortValue( CategoryType type )
        {
            if ( _data == null )
            {
                return 0;
            }
            return _data.GetSortValue( type );
        }

        public override long GetIndex()
        {
            if ( _data == null )
            {
                return 0;
            }
            return _data.GetIndex();
        }

        /// <summary>
        /// サムネ生成時に呼ばれる
        /// </summary>
        /// <param name="id"></param>
        /// <param name="obj"></param>
        public override void Convert( int id , DisplayElement obj )
        {
            // A destroyed, loader-less or card-less convert leaves the thumbnail as it is.
            if ( _loader == null || _data.CardData == null )
            {
                return;
            }

            bool loading = false;
            int asset_id = TBDBManager.Instance._cardParamAccessor.get_thumbAtlas( _data.CardData.lid );
            // When the atlas is done but loading is still set, or when it is not done, this call
            // leaves the thumbnail unchanged.
            if ( _loader.IsLoadEnded( asset_id , out loading ) )
            {
                if ( loading )
                {
                    return;
                }

                UIAtlas atlas = _loader.GetUIAltas( asset_id , out loading );

                //初期化
                obj.Obj.ImageReset();

                // The atlas and sprite name are only assigned when they differ from what the
                // sprite currently holds.
                if ( obj.Obj.ImgSp.atlas != atlas )
                {
                    obj.Obj.ImgSp.atlas = atlas;
                }

                string image = SpriteNameUtility.GetCardThumbnailName( _data.CardData.lid );

                if ( image != obj.Obj.ImgSp.spriteName )
                {
                    obj.Obj.ImgSp.spriteName = image;
                }

                //内部データから文字列に変換する
                SetTextByInnerDate( obj.Obj );

                //NEW
                obj.Obj.SetNewIcon( _is_new );
                //選択
                obj.Obj.SetSelectEffect( _is_select );
                //装備
                obj.Obj.SetEquipIcon( _is_equip );
                //こだわり設定
                obj.Obj.SetDontTouchIcon( _is_donttouch );
            }
            else if ( loading )
            {
                return;
            }
        }

        public void SetEquip( bool enable )
        {
            _is_equip = enable;
        }
        public void SetDontTouch( bool enable )
        {
            _is_donttouch = enable;
        }
        public void SetSelect( bool enable )
        {
            _is_select = enable;
        }

        /// <summary>
        /// Only records the category; the label changes on the next Convert, which rebuilds the
        /// text because the cached category no longer matches.
        /// </summary>
        public void SetDisplayType( CategoryType type )
        {
            _sorttype = type;
        }

        // サムネオブジェクトに文字列セット
        // 内部データの属性名から文字列に置き換えたものをセットする
        void SetTextByInnerDate( ThumbObj obj )
        {
            if ( obj == null )
            {
                return;
            }

            string text = string.Empty;
            // Example: a label built for Level is reused while the category stays Level; after
            // SetDisplayType(TP) the next call rebuilds it from GetThumbText(TP). An empty cached
            // text is always rebuilt.
            if ( _setted_text != string.Empty )
            {
                if ( _setted_sorttype_by_text == _sorttype )
                {
                    text = _setted_text;
                }
                else
                {
                    text = _data.GetThumbText( _sorttype );
                }
            }
            else
            {
                text = _data.GetThumbText( _sorttype );
            }

            obj.SetString( text );
            // The cache is refreshed on every call; the card data is fixed at construction, so a
            // cached text stays right for its category.
            _setted_text = text;
            _setted_sorttype_by_text = _sorttype;
        }
    }
}
