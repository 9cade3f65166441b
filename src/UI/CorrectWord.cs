/*
 * Shows the word just answered correctly as a copy of the panel's Txt_Correct label, placed under
 * LabelList. The text is the dictionary entry's main and sub parts, scaled down when it is long.
 * It grows by 0.3 in one animation and then destroys itself, so callers keep no reference.
 */
using brivovio;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 正解ワードクラス
    /// </summary>
    internal class CorrectWord
    {
        /// <summary>規定文字数</summary>
        public const int SPECIFIED_WORD_NUM = 8;
        /// <summary>ゲームオブジェクト</summary>
        private GameObject _go;
        /// <summary>正解ワードラベル</summary>
        private UILabel _label;
        /// <summary>アニメ</summary>
        private UIPlayTween _correctAnime;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parentPanel">親パネル</param>
        /// <param name="dictionaryId">ID</param>
        public CorrectWord(Transform parentPanel, int dictionaryId)
        {
            //生成
            _go = UnityEngine.Object.Instantiate(parentPanel.SearchAssignPass("Txt_Correct"));
            Transform transform = parentPanel.SearchAssignPass<Transform>("LabelList");
            _go.transform.SetParent(transform, false);

            //ラベル設定
            string word = string.Empty;
            // An id of -1 leaves the label empty and skips the database.
            if (dictionaryId != -1)
            {
                word = TBsingleton<TBDBManager>.Instance._dictionaryParamAccessor.get_main(dictionaryId);
                // A non-empty main text is followed by its sub text in brackets. An empty one uses
                // the fixed fallback text, and the sub text is not read.
                if (word != string.Empty)
                {
                    word += "(";
                    word += TBsingleton<TBDBManager>.Instance._dictionaryParamAccessor.get_sub(dictionaryId);
                    word += ")";
                }
                else
                {
                    word = "していなし(指定なし)";
                }
            }
  
            _label = _go.GetComponent<UILabel>();
            _label.text = word;

            int wordNum = word.Length;
            // Each character past eight, plus one more step, takes 0.05 off each axis. For 11
            // characters, scale is 4 and every axis drops by 0.2.
            if (wordNum > SPECIFIED_WORD_NUM)
            {
                int scale = wordNum - SPECIFIED_WORD_NUM + 1;
                Vector3 localScale
                    = new Vector3(
                    _go.transform.localScale.x - 0.05f * scale,
                    _go.transform.localScale.y - 0.05f * scale,
                    _go.transform.localScale.z - 0.05f * scale);
                _go.transform.localScale = localScale; 
            }

            //サイズアニメーション
            Vector3 to
                = new Vector3(
                _go.transform.localScale.x + 0.3f,
                _go.transform.localScale.y + 0.3f,
                _go.transform.localScale.z + 0.3f);
            TweenScale scale2 = _go.GetComponent<TweenScale>();
            // The grow tween starts from the already reduced scale, so long words grow by the same
            // 0.3 from a smaller base.
            scale2.from = _go.transform.localScale;
            scale2.to = to;

            //アニメ初期化
            _correctAnime = _go.AddComponent<UIPlayTween>();
            _correctAnime.tweenTarget = _go;
            _correctAnime.includeChildren = true;
            _correctAnime.resetOnPlay = true;
            _correctAnime.tweenGroup = (int)AnimeTabType.CorrectWord.END;
            // The finish callback removes the object once the END-group animation completes.
            EventDelegate.Add(_correctAnime.onFinished, Destroy);

            //アニメ再生して情報格納
            _go.SetActive(true);
            _correctAnime.Play(true);
        }

        /// <summary>
        /// 破棄
        /// </summary>
        private void Destroy()
        {
            UnityEngine.Object.Destroy(_go);
        }
    }
}
