/*
 * Sits on a clickable character object with a BoxCollider. It turns an NGUI OnClick into the
 * onClick event and then turns off the collider so a second click is not taken. From the next
 * frame on it raises isPlay every frame.
 */
using brivovio;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// キャラクター当たり判定クラス
    /// </summary>
    public class CharCollision : TBmonoBehaviour
    {
        /// <summary>判定フラグ</summary>
        private bool _isClick;
        /// <summary>当たり判定オブジェクト</summary>
        private BoxCollider _collider;

        /// <summary>クリック時処理</summary>
        public event System.Action onClick = delegate { };
        /// <summary>開始演出処理</summary>
        public event System.Action isPlay = delegate { };

        /// <summary>
        /// 初期化
        /// </summary>
        void Awake()
        {
            _isClick = false;
            _collider = gameObject.GetComponent<BoxCollider>();
            _collider.enabled = true;
        }

        /// <summary>
        /// クリック時処理
        /// </summary>
        void OnClick()
        {
            onClick();
            // Turning off the collider blocks further clicks. SetCollliderActive(true) lets clicks
            // back in, but isPlay keeps firing because _isClick is never cleared.
            _collider.enabled = false;
            _isClick = true;
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            if (_isClick)
            {
                isPlay();
            }
        }

        /// <summary>
        /// 当たり判定フラグ格納
        /// </summary>
        /// <param name="active">判定するか</param>
        public void SetCollliderActive(bool active)
        {
            _collider.enabled = active;
        }
    }
}
