using brivovio;

namespace UI
{
    /// <summary>
    /// Word collision.
    /// </summary>
    public class WordCollision : TBmonoBehaviour
    {
        /// <summary>
        /// The _is select.
        /// </summary>
        private bool _isSelect;

        /// <summary>
        /// The _is anime.
        /// </summary>
        private bool _isAnime = false;

        /// <summary>
        /// The _select flg.
        /// </summary>
        private bool _selectFlg = false;

        /// <summary>
        /// The _start time.
        /// </summary>
        private float _startTime = GameDataManager.playWaitTime;

        /// <summary>
        /// The _callback.
        /// </summary>
        private ISimpleCallback _callback;

        /// <summary>
        /// Update this instance.
        /// </summary>
        void Update()
        {
            // The countdown runs until it first reaches zero, then _selectFlg stays true for the
            // life of the tile.
            if(!_selectFlg){
                float deltaTime = UnityEngine.Time.deltaTime;
                _startTime -= deltaTime;
                // Clamping at 0 makes the exact comparison below reachable, even when deltaTime
                // overshoots.
                _startTime = UnityEngine.Mathf.Max(_startTime, 0.0f);
                if(_startTime == 0.0f){
                    _selectFlg = true;
                }
            }
        }

        /// <summary>
        /// Destory this instance.
        /// </summary>
        public void Destory()
        {
            _callback = null;
        }

        /// <summary>
        /// Determines whether this instance is selected.
        /// </summary>
        /// <returns><c>true</c> if this instance is selected; otherwise, <c>false</c>.</returns>
        public bool IsSelected()
        {
            bool _true = true;
            // This is equivalent to returning _isSelect.
            return _isSelect == _true;
        }

        /// <summary>
        /// Resets the select.
        /// </summary>
        public void ResetSelect()
        {
            _isSelect = false;
        }

        /// <summary>
        /// Sets the select.
        /// </summary>
        public void SetSelect()
        {
            _isSelect = true;
        }

        /// <summary>
        /// Sets the time zreo.
        /// </summary>
        public void SetTimeZreo()
        {
            _startTime = 0.0f;
        }

        /// <summary>
        /// Gets the is anime.
        /// </summary>
        /// <returns><c>true</c>, if is anime was gotten, <c>false</c> otherwise.</returns>
        public bool GetIsAnime()
        {
            return _isAnime;
        }

        /// <summary>
        /// Sets the anime.
        /// </summary>
        public void SetAnime()
        {
            _isAnime = true;
        }

        /// <summary>
        /// Sets the callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void SetCallback(ISimpleCallback callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Raises the collision enter2 d event.
        /// </summary>
        /// <param name="collision">Collision.</param>
        void OnCollisionEnter2D(UnityEngine.Collision2D collision)
        {
            // Only the first collision after the delay fires the callback, and later ones are
            // ignored until ResetSelect. SetCallback must have been called before that first
            // collision.
            if(!_isSelect && _selectFlg){
                _callback.Excute();
                _isSelect = true;
            }
        }
    }
}
