/*
 * Fills and drives a dialog for releasing one square of a reward tree. Create binds the labels,
 * both buttons and up to three required-item slots named item_01 to item_03. InitializeSetting
 * runs per square: it clears the previous preview, fills each slot from the square table by label
 * and slot index, clones the square's asset bundle image under pos_panel, writes the texts, and
 * enables the release button only when RewardTreeData.CanOpen allows it. Both buttons report
 * through one callback, passing true for release and false for close. InitializeSetting resets
 * that callback, so SetBtnCallback has to be called after it.
 */
namespace UI
{
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using brivovio;
    using UI.RewardTree;

    /// <summary>
    /// ツリー開放ダイアログのパネル.
    /// </summary>
    public class UITreeSquareReleaseDlgPanel : PanelBase
    {
        /// <summary>
        /// Key for every square table lookup and RewardTreeData check in this panel; set by
        /// InitializeSetting.
        /// </summary>
        int _squareLabel;                   //! マスの識別情報.
        /// <summary>
        /// Receives true from the release button and false from the close button; while null,
        /// clicks do nothing.
        /// </summary>
        UnityAction<bool> _btnCallback;     //! ボタンコールバック.

        //--- UIバインドパーツ ---

        UIButton _btnClose;             //! とじるボタン.
        UIButton _btnRelease;           //! ボタン.

        Transform _releaseItemPos;      //! アイテム表示位置.
        UILabel _releaseText;           //! マス開放先.
        UILabel _shortText;             //! [XXXパック開放条件]表示.
        UILabel _cau1Text;              //! 未開放条件1.
        UISprite _cauIcn;               //! 感嘆符アイコン.
        UILabel _cau2Text;              //! 未開放条件2.

        /// <summary>
        /// Three slots built in Create. An entry stays null when its transform is missing and is
        /// skipped during setup.
        /// </summary>
        ReleaseItem[] _itemResourceGrid;

        /// <summary>
        /// Wraps one required-item slot: the needed count, the owned count and the icon.
        /// </summary>
        private class ReleaseItem
        {
            private Transform _rootTrans;
            private UILabel _lbNeedItemNum;
            private UILabel _lbPossessionItemNum;
            private UISprite _spItemIcon;
            /// <summary>
            /// The owned count is drawn black when it covers the need and red when it falls short.
            /// </summary>
            private Color _enoughColor = Color.black;
            private Color _shortColor = Color.red;

            public ReleaseItem(Transform rootTrans)
            {
                _rootTrans = rootTrans;
                _lbNeedItemNum = TBmonoBehaviour.SearchTrnasform<UILabel>(_rootTrans, "txt_item_num_02");
                _lbPossessionItemNum = TBmonoBehaviour.SearchTrnasform<UILabel>(_rootTrans, "txt_item_num_01");
                _spItemIcon = TBmonoBehaviour.SearchTrnasform<UISprite>(_rootTrans, "icn_item_01");
            }

            public void SetEnable(bool val)
            {
                _rootTrans.gameObject.SetActive(val);
            }
           
            /// <summary>
            /// 開放条件設定.
            /// </summary>
            /// <param name="itemId">必要アイテムID.</param>
            /// <param name="needNum">必要アイテム数.</param>
            /// <param name="possesionnNum">所持アイテム数.</param>
            public void SetNeedItem(int itemId, int needNum, int possesionnNum)
            {
                // Ids outside 1 to table size minus one return early and leave the slot's previous
                // texts and icon.
                if (0 >= itemId || TBsingleton<TBDBManager>.Instance._itemParamAccessor.GetSize() <= itemId)
                    return;

                _lbNeedItemNum.text = needNum.ToString();
                // For example, a need of 5 with 3 owned shows 3 in red; with 5 or more owned the
                // count is black.
                _lbPossessionItemNum.color = (possesionnNum >= needNum ? _enoughColor : _shortColor);
                _lbPossessionItemNum.text = possesionnNum.ToString();

                string spName = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_treeSpriteName(itemId);
                _spItemIcon.spriteName = spName;
            }
        }

        /// <summary>
        /// 生成.
        /// </summary>
        /// <param name="go">表示対象ゲームオブジェクト.</param>
        public override void Create(GameObject go)
        {
            base.Create(go);
            _btnClose = TBmonoBehaviour.SearchTrnasform<UIButton>(_panel.transform, "button_R");
            _btnRelease = TBmonoBehaviour.SearchTrnasform<UIButton>(_panel.transform, "button_L");
            _releaseItemPos = TBmonoBehaviour.SearchTrnasform(_panel.transform, "pos_panel");
            _releaseText = TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform, "Txt_contents");
            _shortText = TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform, "Txt_sub");
            _cau1Text = TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform, "Txt_caution_01");
            _cauIcn = TBmonoBehaviour.SearchTrnasform<UISprite>(_panel.transform, "icn_ex");
            _cau2Text = TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform, "Txt_caution_02");

            _releaseText.color = Color.white;

            _itemResourceGrid = new ReleaseItem[3];
            for (int i=0; i<_itemResourceGrid.Length; ++i)
            {
                int index = i + 1;
                // D2 pads to two digits, so i = 0, 1 and 2 look up item_01, item_02 and item_03.
                string itemName = "item_" + index.ToString("D2");
                Transform itemTrans = TBmonoBehaviour.SearchTrnasform(_panel.transform, itemName);
                if(itemTrans != null)
                {
                    _itemResourceGrid[i] = new ReleaseItem(itemTrans);
                }
            }

            // ボタン.
            EventDelegate.Set(_btnClose.onClick, OnClickCloseBtn);
            EventDelegate.Set(_btnRelease.onClick, OnClickReleaseBtn);

            // 固定テキスト.
            UILabel addSlotText = TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform, "Txt_index");
            if (addSlotText != null)
            {
                addSlotText.text = MessageManager.Instance.GetMessage(1916);    // ["追加"].
            }

            if (_btnClose != null)
            {
                UILabel closeBtnText = TBmonoBehaviour.SearchAssignPass<UILabel>(_btnClose.transform, "text");
                if(closeBtnText.text != null)
                {
                    closeBtnText.text = MessageManager.Instance.GetMessage(87);                   // [閉じる]ボタンのテキストを設定.
                }
            }

            if (_btnRelease != null)
            {
                UILabel releaseBtnText = TBmonoBehaviour.SearchAssignPass<UILabel>(_btnRelease.transform, "text");
                if(releaseBtnText.text != null)
                {
                    releaseBtnText.text = MessageManager.Instance.GetMessage(1916);               // [解放する] ボタンのテキストを設定.
                }
            }
        }
        
        public void InitializeSetting(uint squareId, int squareLabel)
        {
            _squareLabel = squareLabel;
            // The callback is dropped on each setup, so SetBtnCallback must follow this call.
            _btnCallback = null;

            // Previous preview images are destroyed. Object.Destroy takes effect at the end of the
            // frame, so childCount stays the same while this loop runs.
            for (int i = 0; i < _releaseItemPos.childCount; ++i)
            {
                Transform child = _releaseItemPos.GetChild(i);
                UnityEngine.Object.Destroy(child.gameObject);
            }

            //--- マス共通情報設定 ---

            //--- 解放条件.

            bool isManagedByMasCond = false;
            //  条件は恒久的.
            int cond = TBDBManager.Instance._RewardSquareIdTableAccessor.get_releaseCondition(_squareLabel);
            if ((int)RewardTreeData.CondType.idDependent == cond || (int)RewardTreeData.CondType.itemDependent == cond)
            {
                isManagedByMasCond = true;
            }
            else
            {
                //  未解放しか機能しない.
                isManagedByMasCond = true;
            }

            //--- 解放に必要なアイテム種類と数 ---

            for (int i = 0; i < _itemResourceGrid.Length; ++i)
            {
                if (null == _itemResourceGrid[i])
                    continue;

                if (!isManagedByMasCond)
                {
                    _itemResourceGrid[i].SetEnable(false);
                    continue;
                }

                if (4 > i)
                {
                    // Slot i reads the i-th item condition of the square. An id of 0 hides the
                    // slot; any other id shows the needed count and the player's current count.
                    int conditionItemId = TBDBManager.Instance._RewardSquareIdTableAccessor.get_ItemCondParam(squareLabel, i);   // 必要アイテムID.
                    int needItemNum = TBDBManager.Instance._RewardSquareIdTableAccessor.get_ItemCondNum(squareLabel, i);         // 必要アイテム数.

                    if (0 == conditionItemId)    // アイテムIDが0は格納終了扱い.
                    {
                        _itemResourceGrid[i].SetEnable(false);
                    }
                    else
                    {
                        _itemResourceGrid[i].SetEnable(true);
                        int possesionnItemNum = UserInfoManger.Instance.GetItemNum(conditionItemId);
                        _itemResourceGrid[i].SetNeedItem(conditionItemId, needItemNum, possesionnItemNum);
                    }
                }
            }

            int type = TBDBManager.Instance._RewardSquareIdTableAccessor.get_type(_squareLabel);

            // The square type selects the asset bundle id whose prefab is cloned as the preview.
            int abId = UI.RewardTree.UITreeSquareParts.ABId(type);
            var resourceObj = AssetBundleFileManager.Instance.Get<GameObject>(abId, false);
            var squareImage = GameObject.Instantiate(resourceObj);
            // Assigning parent keeps the world transform, so scale and local position are reset to
            // place the image at pos_panel's origin.
            squareImage.transform.parent = _releaseItemPos;
            squareImage.transform.localScale = Vector3.one;
            squareImage.transform.localPosition = Vector3.zero;

            // パーツ.
            UITreeSquareParts parts = new UITreeSquareParts(squareId, squareLabel, squareImage, type);

            // 開放先(パックの種類).
            _releaseText.text = MessageManager.blackCode + RewardTreeUtility.GetRewardNameByLabel(_squareLabel, false);
            // [XXXパック](解放条件).
            SetShortText();
            // 解放条件.
            SetConText();

            // Uses the same CanOpen test as SetConText, so the button state and the condition
            // texts agree.
            bool canMakeResource = RewardTreeData.CanOpen(UserInfoManger.Instance.GetUserData(), _squareLabel);
            _btnRelease.isEnabled = (canMakeResource ? true : false);
        }

        /// <summary>
        /// 解放条件短文テキストを設定.
        /// </summary>
        private void SetShortText()
        {
            if (_shortText != null)
            {
                // A secret flag of 1 takes precedence over the category and always shows message
                // 1918.
                int cat = TBDBManager.Instance._RewardSquareIdTableAccessor.get_rewardItemCategory(_squareLabel);
                bool isSecret = TBDBManager.Instance._RewardSquareIdTableAccessor.get_secretFlag(_squareLabel) == 1;

                if (isSecret)
                {
                    _shortText.text = MessageManager.Instance.GetMessage(1918);      // [開放によって追加されるもの].
                    return;
                }

                // The five listed RewardKind categories get message 1923, and every other category
                // falls back to 1918.
                if (   (int)RewardKind.idTypeCharater == cat
                    || (int)RewardKind.idTypeCard == cat
                    || (int)RewardKind.idTypeExtFace == cat
                    || (int)RewardKind.idTypeItem == cat
                    || (int)RewardKind.idtypeLoveOpt == cat)
                {
                    _shortText.text = MessageManager.Instance.GetMessage(1923);  // [開放することで入手できるもの].
                }
                else
                {
                    _shortText.text = MessageManager.Instance.GetMessage(1918);   // [開放によって追加されるもの].
                }
            }
        }

        /// <summary>
        /// 開放条件テキストを設定.
        /// </summary>
        private void SetConText()
        {
            // A square that can be opened shows no condition: both texts are cleared and the icon
            // is hidden.
            bool canReleaseReward = RewardTreeData.CanOpen(UserInfoManger.Instance.GetUserData(), _squareLabel);

            // 解放されているなら、テキストを空で送る.
            if (canReleaseReward)
            {
                _cau1Text.text = string.Empty;
                _cauIcn.enabled = false;
                _cau2Text.text = string.Empty;
            }
            else
            {
                // Otherwise the icon is shown and the first matching check picks the texts: the
                // IsStateOfDontOpenByWay state first, then IsLockSpCon, then the general message
                // with an empty second line.
                _cauIcn.enabled = true;

                // 解放されていないなら、条件を設定していく.
                if (RewardTreeData.IsStateOfDontOpenByWay(UserInfoManger.Instance.GetUserData(), _squareLabel))
                {
                    // 解放条件を満たしていない (未開放状態かつ、ダイアログ押下時の経路が、コンフィグ解放ではない).
                    _cau1Text.text = MessageManager.Instance.GetMessage(1925);              // ["解放条件"]テキスト.
                    _cau2Text.text = MessageManager.Instance.GetMessage(1926);              // ["隣接する解放済みのマスを必要とする"]テキスト.
                }
                else if (RewardTreeData.IsLockSpCon(UserInfoManger.Instance.GetUserData(), _squareLabel))
                {
                    // 鍵付き経路で未解放.
                    _cau1Text.text = MessageManager.Instance.GetMessage(1925);              // ["解放条件"]テキスト.
                    _cau2Text.text = MessageManager.Instance.GetMessage(3070);              // ["XXXを解除する必要がある"]テキスト.
                }
                else
                {
                    // ①②③に記載の解放条件を満たしていない.
                    _cau1Text.text = MessageManager.Instance.GetMessage(1924);              // ["解放を続けると解除条件が出現	"].
                    _cau2Text.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// パネルを開く.
        /// </summary>
        public void OpenReleaeDlg()
        {
            // The panel is shown first and the backdrop is then placed one depth below it, so the
            // backdrop sits under the dialog.
            Show(false);        // 見えないのにも関わらずPanelBaseのShow関数要求に自身の名前を送ってしまうから、状態は書き換わってしまう.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_panel.GetComponent<UIPanel>().depth - 1);
        }

        /// <summary>
        /// パネルを閉じる.
        /// </summary>
        /// <param name="half_out">半黒消去処理を行うか.</param>
        public void CloseReleaseDlg(bool half_out = true)
        {
            Show(true);         // 見えないのにも関わらずPanelBaseのShow関数要求に自身の名前を送ってしまうから、状態は書き換わってしまう.
            // With half_out false the backdrop stays, and the caller has to remove it.
            if (half_out)
            {
                TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
            }
        }

        /// <summary>
        /// コールバック設定.
        /// </summary>
        /// <param name="call">コールバック関数.</param>
        public void SetBtnCallback(UnityAction<bool> call)
        {
            _btnCallback = call;
        }
        /// <summary>
        /// 閉じるボタン.
        /// </summary>
        private void OnClickCloseBtn()
        {
            // The click handlers do not close the panel themselves; closing is left to the
            // callback's owner.
            if (_btnCallback != null)
            {
                _btnCallback(false);
            }
        }

        /// <summary>
        /// 解放するボタン.
        /// </summary>
        private void OnClickReleaseBtn()
        {
            if (_btnCallback != null)
            {
                _btnCallback(true);
            }
        }
    }
}
