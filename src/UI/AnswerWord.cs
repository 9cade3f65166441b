/*
 * Builds one answer word from the panel's Word template and slides it smoothly into the slot the
 * grid gives it. The owner calls SetNowPosition on every word, lets the grid reposition, then
 * calls RePosition. PlayAnime starts the font child's tweens, and the one in the destroy group
 * removes the word when it ends.
 */
using brivovio;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 回答ワードクラス
    /// </summary>
    class AnswerWord
    {
        /// <summary>ゲームオブジェクト</summary>
        private GameObject _go;
        ///<summary>移動開始位置</summary>
        private Vector3 _startPosition;
        ///<summary>移動終了位置</summary>
        private Vector3 _endPosition;
        ///<summary>移動現在位置</summary>
        private Vector3 _nowPosition;
        ///<summary>移動割合値</summary>
        private float _moveRate;
        ///<summary>UITweener</summary>
        private UITweener[] _uiTweeners;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parentPanel">親パネル</param>
        /// <param name="position">座標</param>
        /// <param name="wordId">ID</param>
        public AnswerWord(Transform parentPanel, Vector3 position, int wordId)
        {
            //生成
            _go = UnityEngine.Object.Instantiate(parentPanel.SearchAssignPass("Word"));
            // The copy is placed under the Grid rather than the panel so that UIGrid.Reposition
            // lays it out together with the other words.
            UIGrid grid = parentPanel.SearchAssignPass<UIGrid>("Grid");
            _go.transform.SetParent(grid.transform, false);

            GameObject font = _go.transform.SearchAssignPass("font");
            UISprite sprite = font.GetComponent<UISprite>();
            sprite.spriteName = TBsingleton<TBDBManager>.Instance._wordParamAccessor.get_sprite_name(wordId);

            //座標割り当て
            _go.transform.position = position;
            _startPosition = position;
            // A rate of zero means a move has not yet run; _endPosition keeps its default until
            // RePosition sets it.
            _moveRate = 0.0f;

            //表示
            _go.SetActive(true);

            //アニメーション割り当て
            _uiTweeners = font.GetComponents<UITweener>();
            // Every tween stays off until PlayAnime; only tweens in the destroy group get Destroy
            // as their finish callback.
            for (int i = 0; i < _uiTweeners.Length; i++)
            {
                _uiTweeners[i].enabled = false;
                if (_uiTweeners[i].tweenGroup == (int)AnimeTabType.Word.DESTORY)
                {
                    _uiTweeners[i].SetOnFinished(Destroy);
                }
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            // Steps of 0.08 reach 1.04 after 13 calls and then stop; Vector3.Lerp clamps the rate
            // to 1, so the last step lands exactly on _endPosition.
            if (_moveRate <= 1.0f)
            {
                ///補間移動
                _moveRate += 0.08f;
                _go.transform.position = Vector3.Lerp(_startPosition, _endPosition, _moveRate);
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Destroy()
        {
            _uiTweeners = null;
            UnityEngine.Object.Destroy(_go);
            _go = null;
        }

        /// <summary>
        /// 現在位置格納
        /// </summary>
        public void SetNowPosition()
        {
            _nowPosition = _go.transform.position;
        }

        /// <summary>
        /// 再配置
        /// </summary>
        public void RePosition()
        {
            _endPosition = _go.transform.position;
            // A move still under way keeps its start and rate and only changes target; a finished
            // one restarts from the stored position.
            if (_moveRate >= 1.0f)
            {
                _startPosition = _nowPosition;
                _moveRate = 0.0f;
            }
            // Undoes the grid's jump so the word slides there instead of snapping.
            _go.transform.position = _nowPosition;
        }

        /// <summary>
        /// アニメ再生
        /// </summary>
        public void PlayAnime()
        {
            // Snaps to the target so a move cut short does not leave the word between slots.
            _go.transform.position = _endPosition;
            for (int i = 0; i < _uiTweeners.Length; i++)
            {
                _uiTweeners[i].enabled = true;
                _uiTweeners[i].ResetToBeginning();
                _uiTweeners[i].PlayForward();
            }
        }

        /// <summary>
        /// 親パネル変更
        /// </summary>
        /// <param name="old">古いの親パネル</param>
        public void ChangeParaentOld(Transform old)
        {
            _go.transform.SetParent(old, false);
        }
    }
}
