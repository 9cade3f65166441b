/*
 * Drives the download and loading panel: a fill gauge, a five-digit percentage built from number
 * sprites, and two tappable characters. Each character plays its tween animations and fires a
 * callback supplied by the caller. Create runs first: it finds every child by name, resets the
 * digits to zero, disables the tweens and hooks the click triggers. ChangeType hides or shows the
 * download-only elements, and SetFillAmoun updates the gauge and the digits. Show and the in/out
 * callbacks gate character clicks through _showIng.
 */
using UnityEngine;
using UnityEngine.Events;
using brivovio;

namespace UI
{
    /// <summary>
    /// データのダウンロードパネル.
    /// </summary>
    public class sys_downloadPnl : PanelBase
    {
        /// <summary>
        /// 実行モード.
        /// </summary>
        public enum Type
        {
            Download,   // ダウンロード
            Loading,    // ロード
        }

        GameObject _title_logo;             // タイトルロゴ
        GameObject _gauge_base;             // ゲージ背景
        GameObject _null_progress_num;      // 数字背景
        GameObject _Txt_download;           // テキストダウンロード
        UISprite _gauge_bar;                // ゲージバー

        UITweener[] _tweenerChar82s;        // ちーちゃんのスイッチアニメーション
        UITweener[] _tweenerChar83s;        // ミズキのスイッチアニメーション

        /// <summary>
        /// Index 0 is written in SetFillAmoun only when the amount reaches 1.0; below that, indexes
        /// 1 to 4 are written.
        /// </summary>
        UISprite[] _progressNum =           // 進捗用の数字画像
            new UISprite[5];                // [0]:百の位 [1]:十の位 [2]:一の位 [3]:小数第一位 [4]:小数第二位

        UnityEvent _onClickChar82 =  new UnityEvent();      // クリックイベント：ちーちゃん
        UnityEvent _onClickChar83 =  new UnityEvent();      // クリックイベント：ミズキ

        [SerializeField]
        sys_downloadPnl.Type _current;      // 実行モード
        /// <summary>
        /// True from Show until either callback registered in Create runs; character clicks are
        /// ignored during that time.
        /// </summary>
        bool _showIng = false;

        /// <summary>
        /// スプラッシュ遷移時に実行モードの切り替え.
        /// </summary>
        /// <param name="type">実行モードタイプ</param>
        public void ChangeType(sys_downloadPnl.Type type)
        {
            // Create sets _current to Download without touching any object, so a first
            // ChangeType(Download) leaves the prefab's active states as they are.
            if (_current == type)
            {
                return;
            }
            if (type == Type.Loading)
            {
                // Loading hides the logo, gauge, number block and download text, but leaves the
                // characters visible.
                _title_logo.SetActive(false);
                _gauge_base.SetActive(false);
                _null_progress_num.SetActive(false);
                _Txt_download.SetActive(false);
            }
            else
            {
                _title_logo.SetActive(true);
                _gauge_base.SetActive(true);
                _null_progress_num.SetActive(true);
                _Txt_download.SetActive(true);
                    
            }
            _current = type;
        }

        public override void Create(GameObject go)
        {
            base.Create(go);
            // コールバック登録
            SetUserCallback(new EventDelegate.Callback (InCallback), new EventDelegate.Callback (OutCallback));
            // Every lookup below searches by child name under _panel or under an object found from
            // it, so the prefab's hierarchy names must match.
            _current = Type.Download;

            // タイトルロゴ
            _title_logo = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "title_logo");

            // ゲージ
            _gauge_base = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "gauge_base");
            _gauge_bar = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(_gauge_base.transform, "gauge_bar");
            _gauge_bar.fillAmount = 0.0f;

            // 数字
            _null_progress_num = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_progress_num");
            // The first grid holds the three integer digits and the second grid holds the two
            // decimal digits.
            GameObject o = brivovio.TBmonoBehaviour.SearchAssignPass(_null_progress_num.transform, "progress_Grid_1");
            _progressNum[0] = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(o.transform, "progress_num_1");
            _progressNum[1] = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(o.transform, "progress_num_2");
            _progressNum[2] = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(o.transform, "progress_num_3");
            o = brivovio.TBmonoBehaviour.SearchAssignPass(_null_progress_num.transform, "progress_Grid_2");
            _progressNum[3] = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(o.transform, "progress_num_4");
            _progressNum[4] = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(o.transform, "progress_num_5");
            _Txt_download = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "Txt_download");

            // 初期化
            for (int i = 0; i < _progressNum.Length; ++i)
            {
                // Every digit shows 0 until SetFillAmoun is first called.
                _progressNum[i].spriteName = "ui_download_num_0";
            }
            _showIng = false;

            // キャラクター
            GameObject null_chara = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_chara");
            GameObject chara = brivovio.TBmonoBehaviour.SearchAssignPass(null_chara.transform, "chr082");
            _tweenerChar82s = chara.GetComponents<UITweener>();
            for (int i = 0; i < _tweenerChar82s.Length; ++i)
            {
                // Disabling the tweeners keeps each character still until it is clicked.
                _tweenerChar82s[i].enabled = false;
            }
            // The trigger is added at runtime, so calling Create again would stack a second
            // UIEventTrigger on the same character.
            UIEventTrigger eventtrigger = chara.AddComponent<UIEventTrigger>();
            EventDelegate.Set(eventtrigger.onClick, OnClickChar82);
            //
            chara = brivovio.TBmonoBehaviour.SearchAssignPass(null_chara.transform, "chr083");
            _tweenerChar83s = chara.GetComponents<UITweener>();
            for (int i = 0; i < _tweenerChar83s.Length; ++i)
            {
                _tweenerChar83s[i].enabled = false;
            }
            eventtrigger = chara.AddComponent<UIEventTrigger>();
            EventDelegate.Set(eventtrigger.onClick, OnClickChar83);
        }

        public override void Show(bool hide = false, int option = 0)
        {
            // Set before base.Show so clicks are blocked from this point until InCallback or
            // OutCallback clears the flag.
            _showIng = true;
            base.Show(hide, option);
        }

        private void InCallback()
        {
            _showIng = false;
        }

        private void OutCallback()
        {
            _showIng = false;
        }
        /// <summary>
        /// クリック：ちーちゃん.
        /// </summary>
        private void OnClickChar82()
        {
            // Each click restarts every tweener from its beginning, so rapid clicks replay the
            // animation instead of queuing it.
            if (_showIng)
            {
                return;
            }
            for (int i = 0; i < _tweenerChar82s.Length; ++i)
            {
                _tweenerChar82s[i].enabled = true;
                _tweenerChar82s[i].ResetToBeginning();
                _tweenerChar82s[i].PlayForward();
            }
            // Calls whichever listener SetOnclickChar82 last set; with no listener, this does
            // nothing.
            _onClickChar82.Invoke();
        }

        /// <summary>
        /// クリック：ミズキ.
        /// </summary>
        private void OnClickChar83()
        {
            if (_showIng)
            {
                return;
            }
            for (int i = 0; i < _tweenerChar83s.Length; ++i)
            {
                _tweenerChar83s[i].enabled = true;
                _tweenerChar83s[i].ResetToBeginning();
                _tweenerChar83s[i].PlayForward();
            }
            _onClickChar83.Invoke();
        }

        /// <summary>
        /// クリック時のコールバックを登録：ちーちゃん.
        /// </summary>
        /// <param name="task">コールバック</param>
        public void SetOnclickChar82(UnityEngine.Events.UnityAction task)
        {
            // Removing all listeners first keeps at most one callback, so a new registration
            // replaces the old one.
            _onClickChar82.RemoveAllListeners();
            _onClickChar82.AddListener(task);
        }
        /// <summary>
        /// クリック時のコールバックを登録：ミズキ.
        /// </summary>
        /// <param name="task">コールバック</param>
        public void SetOnclickChar83(UnityEngine.Events.UnityAction task)
        {
            // Same single-callback replacement as SetOnclickChar82.
            _onClickChar83.RemoveAllListeners();
            _onClickChar83.AddListener(task);
        }

        /// <summary>
        /// 進捗表示.
        /// </summary>
        /// <param name="amount">進捗</param>
        public void SetFillAmoun(float amount)
        {
            _gauge_bar.fillAmount = amount;

            // At 1.0 or more, the display is fixed to 100.00, because the formatting below only
            // fills two integer digits.
            if (1.0f <= amount)
            {
                _progressNum[0].spriteName = "ui_download_num_1";
                _progressNum[1].spriteName = "ui_download_num_0";
                _progressNum[2].spriteName = "ui_download_num_0";
                _progressNum[3].spriteName = "ui_download_num_0";
                _progressNum[4].spriteName = "ui_download_num_0";
            }
            else
            {
                float progress_percent = amount * 100;
                // Example: 0.4567 becomes 45.67 and formats as "45.67"; 0.05 formats as "5.00" and
                // pads to "05.00". Position 2 is the decimal point, which is why positions 0, 1, 3
                // and 4 are read.
                string amountStr = progress_percent.ToString("F2").PadLeft(5, '0');
                // The hundreds sprite, _progressNum[0], is not written in this branch and keeps
                // its last sprite.
                _progressNum[1].spriteName = "ui_download_num_" + amountStr.Substring(0,1);
                _progressNum[2].spriteName = "ui_download_num_" + amountStr.Substring(1,1);
                // If the string is shorter than expected, that decimal digit falls back to 0.
                if (3 < amountStr.Length)
                {
                    _progressNum[3].spriteName = "ui_download_num_" + amountStr.Substring(3,1);
                }
                else
                {
                    _progressNum[3].spriteName = "ui_download_num_" + 0;
                }
                if (4 < amountStr.Length)
                {
                    _progressNum[4].spriteName = "ui_download_num_" + amountStr.Substring(4,1);
                }
                else
                {
                    _progressNum[4].spriteName = "ui_download_num_" + 0;
                }
            }
        }

        public void SetParent(Transform parent)
        {
            // With worldPositionStays false, the panel keeps its local position, rotation and
            // scale under the new parent.
            _panel.transform.SetParent(parent, false);
        }
    }
}
