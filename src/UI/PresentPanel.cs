/*
 * Shows the player's presents in a scrolling grid, with one cloned row per NwoPresentList entry
 * showing icon, name, remaining days, message and a receive button. panelReset destroys the old
 * rows and builds new ones. Each row's button reports its index to the single listener set through
 * SetReceiveButtonCallback, and the close and receive-all buttons are wired through SetCallback
 * and SetAllReceiveCallback. Card thumbnails come from asset bundles: CardResoceLoad requests
 * them, IsCardResoceLoad polls them, and setItem reads them, so card icons appear only if loading
 * has finished before panelReset. Hiding the panel unloads those bundles.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using brivovio;

namespace UI
{
    // プレゼントパネル
    public class PresentPanel : PanelBase
    {
		/// <summary>
		/// Passed to message 290 as the maximum shown next to the count; panelReset still creates a
		/// row for every entry.
		/// </summary>
		private const int PRESENT_MAX = 100;

        private UIButton _btnClose;
		private UIButton _btnAllReceive;
        private UIScrollView _scrollView;
        private UIGrid _scrollGrid;
        /// <summary>
        /// Template row kept under the scroll view; it is only cloned, and each clone is activated
        /// and parented to the grid.
        /// </summary>
        private GameObject _screllGridBase;
		/// <summary>
		/// Created lazily by the first resetPresentObj call.
		/// </summary>
		private List<GameObject> _screllGridObj;
        /// <summary>
        /// Keeps the per-row callback objects; it is emptied on every reset.
        /// </summary>
        private List<ISimpleCallback> _callBackList;
        private GameObject _notPresentText;
		/// <summary>
		/// Distinct atlas ids requested by CardResoceLoad; null when nothing is loaded.
		/// </summary>
		private List<int> _cardAssetBundleList;

        // 受け取りボタンクリック
        [System.Serializable]
        private class ReceiveButtonClickEvent : UnityEvent<int> { }
        /// <summary>
        /// After SetReceiveButtonCallback it holds exactly one listener.
        /// </summary>
        private ReceiveButtonClickEvent _onBannerClick = new ReceiveButtonClickEvent();

        // 受け取りボタンのコールバック
        private class PanelButtonCallback : ISimpleCallback
        {
            private PresentPanel presentPanel;
            private int selectNum;

            public PanelButtonCallback(PresentPanel target, int num)
            {
                presentPanel = target;
                selectNum = num;
            }

            public void Excute()
            {
                presentPanel.OnReceiveButton(selectNum);
            }
        }

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="go">Root Object</param>
        override public void Create(GameObject go)
        {
            base.Create(go);

            OutGameMessage.setMsgData(_panel, "GameObject/text", 289);
            OutGameMessage.setMsgData(_panel, "GameObject/button/text", 1493);
            OutGameMessage.setMsgData(_panel, "GameObject/Close/text", 87);
            // The count starts at 0 until panelReset supplies the real list size.
            OutGameMessage.setMsgData(_panel, "GameObject/uketori/text", 290, 0, PRESENT_MAX);

            // _screllGridObj is not created here; resetPresentObj creates it on first use.
            _callBackList = new List<ISimpleCallback>();
            _scrollView = TBmonoBehaviour.SearchAssignPass<UIScrollView>(_panel.transform, "GameObject/Scroll View");
            _scrollGrid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_panel.transform, "GameObject/Scroll View/Grid");
            _btnClose = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/Close");
            _btnAllReceive = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "GameObject/button");
            _screllGridBase = TBmonoBehaviour.SearchAssignPass(_panel.transform, "GameObject/Scroll View/Inventory_Base_01");
            _notPresentText = TBmonoBehaviour.SearchAssignPass(_panel.transform, "GameObject/Not_Present_text");
        }

        override public void Show(bool hide = false, int option = 0)
        {
            base.Show(hide, option);

            if (!hide)  /* 表示 */
            {
                UIPanel uiPanel = _panel.GetComponent<UIPanel>();
                UIDialogManager.Instance.HalfBlackPlayInAnime(uiPanel.depth - 1);
            }
            else
            {           /* 表示しない */
				// Card bundles are released when the panel hides, so a new CardResoceLoad is
				// needed before showing again.
				CardResoceUnload();
                UIDialogManager.Instance.HalfBlackPlayOutAnime();
            }
            // Hidden on every Show; panelReset turns it back on for an empty list.
            _notPresentText.SetActive(false);
        }
        public bool IsShow()
        {
			// Requires the panel to be active and ready and the overlay to be fully shown.
			return active && ready && UIDialogManager.Instance.IsShowHalfBlack();
        }
		public bool IsHide()
        {
			// Also waits on IsCardResoceUnload, so a hide counts as done only after the card check
			// passes.
			return !active && UIDialogManager.Instance.IsHideHalfBlack() && IsCardResoceUnload();
        }

		public void panelReset(List<NwoPresentList> presentList)
		{
			// Old rows go first, and the scroll position resets before new rows are added so the
			// list starts at the top.
			resetPresentObj();
			_scrollGrid.repositionNow = true;
			_scrollView.ResetPosition();

			OutGameMessage.setMsgData(_panel, "GameObject/uketori/text", 290, presentList.Count, PRESENT_MAX);
			if (0 < presentList.Count) {
				_notPresentText.SetActive(false);
				_btnAllReceive.isEnabled = true;
				for (int i = 0; i < presentList.Count; i++) {
					GameObject screllGridBase = (GameObject)GameObject.Instantiate(_screllGridBase);

					screllGridBase.transform.SetParent(_scrollGrid.transform, false);
					screllGridBase.SetActive(true);

					_screllGridObj.Add(screllGridBase);
					
					// A row without a "button" child gets no callback, but the loop index still
					// advances, so indices keep matching presentList.
					UIButton button = TBmonoBehaviour.SearchAssignPass<UIButton>(screllGridBase.transform, "button");
					if (null != button) {
						ISimpleCallback callback = new PanelButtonCallback(this, i);
						_callBackList.Add(callback);

						// EventDelegate.Set replaces any delegates already on onClick, so a reused
						// button never fires an older handler. The reported index is a position in
						// this presentList, so the receiver must use the same list.
						EventDelegate.Set(button.onClick, callback.Excute);
					}
					setItem(screllGridBase, presentList[i].category_id, presentList[i].item_id, presentList[i].item_num);

					// A period of 0 shows message 231 instead of a remaining-day count.
					if (0 == presentList[i].period) {
						OutGameMessage.setMsgData(screllGridBase, "day/text", 231);
					}
					else {
						var day = 0;
						// A period that has already passed leaves day at 0. Example: a period 2.5
						// days ahead gives a TimeSpan whose Days is 2, because Days drops the
						// fraction.
						if (presentList[i].period > LocalTimeUtility.GetNowUnixTimeStamp()) {
							day = (LocalTimeUtility.FromUnixTime(presentList[i].period) - LocalTimeUtility.GetNowTimeStamp()).Days;
						}
						OutGameMessage.setMsgData(screllGridBase, "day/text", 292, day.ToString());
					}

					OutGameMessage.setMsgData(screllGridBase, "setsumei", presentList[i].message);
					OutGameMessage.setMsgData(screllGridBase, "button/text", 293);
				}
				// Runs once after all rows are parented, so the whole grid is laid out in one
				// pass.
				_scrollGrid.Reposition();
			}
			else {
				// An empty list shows the notice and disables receive-all.
				_notPresentText.SetActive(true);
				_btnAllReceive.isEnabled = false;
			}
		}

        override public void Destroy()
        {
            // resetPresentObj clears _callBackList, so it must run before the list is nulled
            // below.
            resetPresentObj();

            if (null != _callBackList)
            {
                for (int i = 0; i < _callBackList.Count; i++)
                {
                    _callBackList[i] = null;
                }
                _callBackList = null;
            }

            base.Destroy();
        }

        public void SetCallback(EventDelegate.Callback callback)
        {
            // Replaces any earlier close handler.
            EventDelegate.Set(_btnClose.onClick, callback);
        }

		public void SetAllReceiveCallback(EventDelegate.Callback callback)
		{
			EventDelegate.Set(_btnAllReceive.onClick, callback);
		}

        public void SetReceiveButtonCallback(UnityAction<int> buttonClick)
        {
            // Removing old listeners first keeps only the latest handler.
            _onBannerClick.RemoveAllListeners();
            _onBannerClick.AddListener(buttonClick);
        }

		private void OnReceiveButton(int index)
        {
            _onBannerClick.Invoke(index);
        }

        /// <summary>
        /// Detaches and destroys every row and clears the tracking list, or creates that list on
        /// the first call.
        /// </summary>
        private void resetPresentObj()
        {
            _callBackList.Clear();
            if (null != _screllGridObj)
            {
                for (int i = 0; i < _screllGridObj.Count; i++)
                {
                    if (null != _screllGridObj[i])
                    {
                        // Unity's Object.Destroy takes effect at the end of the frame, so the row
                        // is also removed from the grid now and unparented below, which keeps the
                        // next Reposition from including it.
                        _scrollGrid.RemoveChild(_screllGridObj[i].transform);
                        UnityEngine.Object.Destroy (_screllGridObj[i]);

                        _screllGridObj[i].transform.parent = null;
                        _screllGridObj[i] = null;
                    }
                }
                _screllGridObj.Clear();
            }
            else
            {
                _screllGridObj = new List<GameObject>();
            }
        }

        private void setItem(GameObject screllGridBase, int categoryId, int itemId, int itemNum)
        {
			// Non-positive ids return early and leave the cloned row as it is.
			if (0 == itemId || 0 >= itemId) { return; }

			// The category decides which table and icon child are used; each case also requires
			// itemId to be below that table's size.
			switch(categoryId) {
				// キャラクター
				case 1:
					// Characters use the "icon_char" child and show just the name without a count.
					if (itemId < brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.GetSize()) {
						GameObject iconCharaObj = TBmonoBehaviour.SearchAssignPass(screllGridBase.transform, "icon_char");
						iconCharaObj.SetActive(true);
						UISprite iconChara = iconCharaObj.GetComponent<UISprite>();
						iconChara.spriteName = SpriteNameUtility.GetCharaIconSName(itemId);

						int name = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(itemId);
						string charaLabel = OutGameMessage.getMsgData(name);
						OutGameMessage.setMsgData(screllGridBase, "item_name", charaLabel);
					}
					break;

				// アイテム
				case 2:
				// These categories share the item table; message 3069 formats the name together
				// with the count.
				case 3:
				case 4:
				case 5:
				case 6:
				case 13:
				case 16:
				case 18:
					if (itemId < brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.GetSize()) {
						GameObject iconItemObj = TBmonoBehaviour.SearchAssignPass(screllGridBase.transform, "icon");
						iconItemObj.SetActive(true);
						UISprite iconItem = iconItemObj.GetComponent<UISprite>();
						iconItem.spriteName = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(itemId);

						int itemNameId = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_name(itemId);
						string itemName = OutGameMessage.getMsgData(itemNameId);
						string itemLabel = OutGameMessage.getMsgData(3069, itemName, itemNum);
						OutGameMessage.setMsgData(screllGridBase, "item_name", itemLabel);
					}
					break;

				// カード
				case 14:
					// The card thumbnail comes from the atlas bundle requested by CardResoceLoad.
					if (itemId < brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.GetSize()) {
						GameObject iconCardObj = TBmonoBehaviour.SearchAssignPass(screllGridBase.transform, "icon");
						iconCardObj.SetActive(true);
						UISprite iconCard = iconCardObj.GetComponent<UISprite>();

						int thumbAtlas = brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_thumbAtlas(itemId);
						// Get returns null until the atlas has loaded, so CardResoceLoad must
						// have finished first or the icon keeps its old atlas.
						GameObject tex = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(thumbAtlas, false);

						if (null != tex) {
							UIAtlas uiAtlas = tex.GetComponent<UIAtlas>();
							iconCard.atlas = uiAtlas;
							iconCard.spriteName = SpriteNameUtility.GetCardThumbnailName(itemId);
						}

						// カードタイトルを取得する
						var cardTitle = "empty";
						var titleId = brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_name(itemId);
						if (titleId != 0) {
							cardTitle = brivovio.TBsingleton<MessageManager>.Instance.GetMessage(titleId);
						}

						// カードの表示テキストにTitleをつける
						string itemLabel = OutGameMessage.getMsgData(3069, cardTitle, itemNum);
						OutGameMessage.setMsgData(screllGridBase, "item_name", itemLabel);
					}
					break;

				// シナリオ
				case 12:
					// A scenario is labelled with its linked character's name plus the count.
					if (itemId < brivovio.TBsingleton<TBDBManager>.Instance._scnarioAccessor.GetSize()) {
						int person = brivovio.TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_personal(itemId);
						int itemNameId = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(person);
						string itemName = OutGameMessage.getMsgData(itemNameId);
						string itemLabel = OutGameMessage.getMsgData(3069, itemName, itemNum);
						OutGameMessage.setMsgData(screllGridBase, "item_name", itemLabel);
					}
					break;
				
				// Unknown categories leave the row's icon and name untouched.
				default:
					break;
			}
		}
		
		// プレゼントパネルのカード画像をロード
		public bool CardResoceLoad(List<NwoPresentList> presentList)
		{
			// Releases bundles from the previous call first, so ids do not pile up between calls.
			CardResoceUnload();
			
			_cardAssetBundleList = new List<int>();
			if (0 < presentList.Count) {
				for(int i = 0; i < presentList.Count; i++) {
					if (presentList[i].category_id == 14
					 && presentList[i].item_id < brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.GetSize()) {
						int thumbAtlas = brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_thumbAtlas(presentList[i].item_id);
						// Deduplicates atlases. Example: three cards sharing atlas 7 cause one
						// Load, and the list becomes [7].
						if (!_cardAssetBundleList.Contains(thumbAtlas)) {
							brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load(thumbAtlas);
							_cardAssetBundleList.Add(thumbAtlas);
						}
					}
				}
			}
			
			// True only when at least one card atlas was requested, so a caller can skip polling
			// when it returns false.
			return (0 < _cardAssetBundleList.Count);
		}
		
		// プレゼントパネルのカード画像がロードされているかのチェック
		public bool IsCardResoceLoad()
		{
			// With a null list, meaning nothing requested or already unloaded, this reports
			// loaded.
			if (_cardAssetBundleList != null) {
				for(int i = 0; i < _cardAssetBundleList.Count; i++) {

					int errorNo = 0;
					// Returns false on the first atlas that is not yet loaded.
					if (!brivovio.TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(_cardAssetBundleList[i], out errorNo)) {
						return false;
					}
				}
			}
			return true;
		}
		
		/// <summary>
        /// プレゼントパネルのカード画像をアンロード
        /// </summary>
        private void CardResoceUnload()
        {
			if (_cardAssetBundleList != null) {
				for(int i = 0; i < _cardAssetBundleList.Count; i++) {
					brivovio.TBsingleton<AssetBundleFileManager>.Instance.Unload(_cardAssetBundleList[i]);
				}

				// Nulling the list makes a repeat unload a no-op and makes IsCardResoceLoad report
				// true.
				_cardAssetBundleList = null;
			}
        }
		
		// プレゼントパネルのカード画像のアンロード状態のチェック
        private bool IsCardResoceUnload()
        {
			// The list is null after CardResoceUnload, so in that state this returns true.
			if (_cardAssetBundleList != null) {
				for(int i = 0; i < _cardAssetBundleList.Count; i++) {
					if (brivovio.TBsingleton<AssetBundleFileManager>.Instance.IsUnloaded(_cardAssetBundleList[i])) {
						return false;
					}
				}
			}
			return true;
		}
    }
}
