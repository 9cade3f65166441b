/*
 * Builds sprite and image names for characters and cards from rows held by the TBDBManager
 * singleton. Character names go through GetCharacterParamUId, which reads the uid at a row index
 * of _characterParamAccessor. Card names go through GetCardResourceId, which reads the resource id
 * from _cardParamAccessor. Each public method then formats that id into a fixed pattern. Both
 * helpers return 0 for a negative index, a null accessor or an index at or past GetSize, so bad
 * input yields a name built from 0 rather than an exception.
 */
namespace UI
{
    public static class SpriteNameUtility
    {
        /// <summary>
        /// リソースIDからキャラクターS画像名を取得します
        /// </summary>
        /// <param name="charaId"></param>
        public static string GetCharaIconSName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            // D3 pads to at least three digits without cutting longer values, so uid 7 gives
            // "icn_chr_S_007" and uid 1234 gives "icn_chr_S_1234".
            return string.Format("icn_chr_S_{0:D3}", uid);
        }

        /// <summary>
        /// ミニキャラの通常画像名を取得します
        /// </summary>
        /// <param name="charaId">キャラクターのリソースID</param>
        public static string GetMiniCharaSpName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            // The custom "000" format pads the same way as D3, so uid 12 gives
            // "Chr012_Mini_Base01".
            return string.Format("Chr{0:000}_Mini_Base01", uid);
        }


        public static string GetMiniCharaFace01SpName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            return string.Format("Chr{0:000}_Mini_Face01", uid);
        }

        public static string GetMiniCharaFace02SpName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            return string.Format("Chr{0:000}_Mini_Face02", uid);
        }

        public static string GetMiniCharaBtnSpName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            // For example, uid 5 gives "ui_chara_btn_005_000". The selected-state name below
            // differs only in its last three digits.
            return string.Format("ui_chara_btn_{0:000}_000", uid);
        }

        public static string GetMiniCharaBtnSelectSpName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            return string.Format("ui_chara_btn_{0:000}_001", uid);
        }

        /// <summary>
        /// ステータスのキャラ名画像名を取得します
        /// </summary>
        /// <param name="charaId">キャラクターのリソースID</param>
        public static string GetStatusCharaNameSpName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            // The four status names share the "Chr" plus three-digit uid plus "_Status_" prefix
            // and differ only in the final three-digit suffix.
            return string.Format("Chr{0:000}_Status_000", uid);
        }

        /// <summary>
        /// ステータスのキャラ画像名を取得します
        /// </summary>
        /// <param name="charaId">キャラクターのリソースID</param>
        public static string GetStatusCharaSpName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            return string.Format("Chr{0:000}_Status_001", uid);
        }

        /// <summary>
        /// ステータスのキャラ画像名を取得します
        /// </summary>
        /// <param name="charaId">キャラクターのリソースID</param>
        public static string GetStatusCharaVoiceNameSpName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            return string.Format("Chr{0:000}_Status_002", uid);
        }

        /// <summary>
        /// ステータスのキャラ画像名を取得します
        /// </summary>
        /// <param name="charaId">キャラクターのリソースID</param>
        public static string GetStatusCharaFaceSpName(int charaId)
        {
            //キャラクターのリソースIDを取得（キャラid → リソースid　ではない）
            int uid = GetCharacterParamUId(charaId);

            return string.Format("Chr{0:000}_Status_003", uid);
        }

        /// <summary>
        /// キャラクターのフォント文字の名前を取得
        /// </summary>
        public static string GetCharacterFontName(int chara_lid)
        {
            // Unlike the other character lookups, a bad index here gives string.Empty instead of a
            // name built from 0. The row's word_id is then looked up in the word table, which is
            // used without a null check.
            if(chara_lid < 0)
                return string.Empty;
            if (brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor == null)
                return string.Empty;
            if (chara_lid >= brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.GetSize())
                return string.Empty;
             
            int word_id = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_word_id( chara_lid);
            string sprite_name = brivovio.TBsingleton<TBDBManager>.Instance._wordParamAccessor.get_sprite_name(word_id );

            return sprite_name;
        }

        /// <summary>
        /// サーヴァント情報の使用画像名
        /// </summary>
        public static string GetCardDetailName(int cardLid)
        {
            uint resId = GetCardResourceId(cardLid);
            // D8 pads the unsigned id to eight digits, so resId 12345 gives "Car00012345_D". The
            // thumbnail and still names use the same id with a different suffix.
            return string.Format("Car{0:D8}_D", resId);
        }

        /// <summary>
        /// サーヴァント情報のサムネイル画像名
        /// </summary>
        public static string GetCardThumbnailName(int cardLid)
        {
            uint resId = GetCardResourceId(cardLid);
            return string.Format("Car{0:D8}_T", resId);
        }

        /// <summary>
        /// サーヴァント情報のスチル画像名
        /// </summary>
        public static string GetCardStillName(int cardLid)
        {
            uint resId = GetCardResourceId(cardLid);
            return string.Format("Car{0:D8}_S", resId);
        }

        /// <summary>
        /// ID取得ヘルパ
        /// </summary>
        /// <remarks>キャラクターIDから、resource_idを取得</remarks>
        private static int GetCharacterParamUId(int charaId)
        {
            if (charaId < 0)
                return 0;
            // The null test must come before GetSize, since calling GetSize on a missing accessor
            // would throw.
            if (brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor == null)
                return 0;
            if (charaId >= brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.GetSize())
                return 0;
            return brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(charaId);
        }

        /// <summary>
        /// ID取得ヘルパ
        /// </summary>
        /// <remarks>カードIDから、resource_idを取得</remarks>
        private static uint GetCardResourceId(int cardLid)
        {
            // idxから resource_idを取得
            if (cardLid < 0)
                return 0;
            if (brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor == null)
                return 0;
            if (cardLid >= brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.GetSize())
                return 0;
            return brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_resourceId(cardLid);
        }
    }
}
