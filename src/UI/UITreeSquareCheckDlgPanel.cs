/*
 * Shows a yes/no confirmation for releasing one reward tree square. Create finds the buttons,
 * labels and preview anchor by name and fills in the fixed texts. It also wires the left button to
 * report true and the right button to report false through the stored callback. For each use,
 * InitializeSetting swaps in a fresh preview of the square and its reward name and clears the
 * callback, so SetBtnCallback must be called after it. OpenDlg and CloseDlg then show and hide the
 * panel.
 */
using brivovio;
using UI.RewardTree;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 投壷の解放選択ダイアログ.
    /// </summary>
    public class UITreeSquareCheckDlgPanel : PanelBase
    {
        int                     _squareLabel;
        UnityEngine.Events.UnityAction<bool>    _btnCallback;
        UIButton				_btnClose;
		UIButton				_btnRelease;
        Transform               _releaseItemPos;
        UILabel                 _releaseText;

        public UITreeSquareCheckDlgPanel()
        {
        }
        public override void Create(GameObject go)
        {
            base.Create(go);
            // button_R answers no and button_L answers yes, through OnClickNoBtn and
            // OnClickYesBtn.
            _btnClose = TBmonoBehaviour.SearchTrnasform<UIButton>(_panel.transform, "button_R");
            _btnRelease = TBmonoBehaviour.SearchTrnasform<UIButton>(_panel.transform, "button_L");
            _releaseItemPos = TBmonoBehaviour.SearchTrnasform(_panel.transform, "pos_panel");
            _releaseText = TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform, "Txt_contents");

            // The handlers read _btnCallback at click time, so a callback set later still receives
            // the clicks.
            EventDelegate.Set(_btnClose.onClick, OnClickNoBtn);
            EventDelegate.Set(_btnRelease.onClick, OnClickYesBtn);

            //解放するか
            UILabel title = TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform, "Txt_index");
            if (title != null)
            {
                title.text = TBsingleton<MessageManager>.Instance.GetMessage( 1916 );
            }

            //いいえ
            if (_btnClose != null)
            {
                UILabel text = TBmonoBehaviour.SearchAssignPass<UILabel>(_btnClose.transform, "text");
                if (text.text != null)
                {
                    text.text = TBsingleton<MessageManager>.Instance.GetMessage( 1932 );
                }
            }
            //よろしい
            if (_btnRelease != null)
            {
                UILabel text = TBmonoBehaviour.SearchAssignPass<UILabel>(_btnRelease.transform, "text");
                if (text.text != null)
                {
                    text.text = TBsingleton<MessageManager>.Instance.GetMessage( 1931 );
                }
            }
            //ポイントが～
            UILabel label = TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform, "Txt_sub");
            if (label != null)
            {
                label.text = MessageManager.blackCode + TBsingleton<MessageManager>.Instance.GetMessage( 1930 );
            }

            label.color = Color.white;
            _releaseText.color = Color.white;
        }

        /// <summary>
        /// 初期化設定
        /// </summary>
        /// <param name="squareId"></param>
        /// <param name="squareLabel"></param>
        public void InitializeSetting(uint squareId, int squareLabel)
        {
            _squareLabel = squareLabel;
            // Any callback from an earlier use is dropped here, so set the new one after this
            // call.
            _btnCallback = null;

            //アイテム前のデータを削除
            for (int idx = 0; idx < _releaseItemPos.childCount; ++idx)
            {
                // Object.Destroy takes effect at the end of the frame, so childCount stays
                // constant while the loop runs, and the old preview sits beside the new one until
                // then.
                Transform child = _releaseItemPos.GetChild(idx);
                UnityEngine.Object.Destroy(child.gameObject);
            }

            int squareType = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_type(_squareLabel);
            // The square's type from the table picks the prefab asset through
            // UITreeSquareParts.ABId.
            int ab = UITreeSquareParts.ABId(squareType);
            GameObject sqPrefab = GameObject.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(ab, false));
            sqPrefab.transform.parent = _releaseItemPos;
            sqPrefab.transform.localScale = Vector3.one;
            sqPrefab.transform.localPosition = Vector3.zero;

            // The instance is not kept, because its constructor alone sets the icon and text and
            // disables the button and markers on the preview.
            new UITreeSquareParts(squareId, squareLabel, sqPrefab, squareType);

            _releaseText.text = MessageManager.blackCode + RewardTreeUtility.GetRewardNameByLabel(_squareLabel, false);
        }

        /// <summary>
        /// 開催ダイアログ.
        /// </summary>
        public void OpenDlg()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)CueSheetFile_SystemSE.SYSTEM_DIALOG_OPEN_00);
            Show(false, 0);
        }

        /// <summary>
        /// 閉鎖ダイアログ.
        /// </summary>
        public void CloseDlg()
        {
            // Besides hiding the panel, this also plays the exit animation of the shared
            // half-black backdrop.
            Show(true, 0);

            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
        }

        /// <summary>
        /// ボタンが押された時のコールバック設定.
        /// </summary>
        /// <param name="call">コールバック.</param>
        public void SetBtnCallback(UnityEngine.Events.UnityAction<bool> call)
        {
            _btnCallback = call;
        }

        /// <summary>
        /// 閉じるボタンが押された
        /// </summary>
        void OnClickNoBtn()
        {
            // The dialog never closes itself; the receiver decides what to do with false or true.
            if (_btnCallback != null)
            {
                _btnCallback(false);
            }
        }

        /// <summary>
        /// OKボタンが押された
        /// </summary>
        void OnClickYesBtn()
        {
            if (_btnCallback != null)
            {
                _btnCallback(true);
            }
        }
    }     
}
