/*
 * Builds and shows a scrollable list of what the user holds, then removes it on close. Create runs
 * once: it looks up the panel's child objects, hides the tab and empty-list objects, sets fixed
 * label text and records the panel depth. ViewWindow shows the dim overlay and clones the row
 * template into the grid, once for the diamond total and once for each entry of the user's item
 * list. It then shows the panel and scrolls to the top. CloseWindow destroys those clones and
 * drops their button callbacks, so each ViewWindow starts from an empty grid. Each row's button
 * queues a detail dialog built from that row's name and detail text.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI
{
    public class InventoryWindow : PanelBase {
        /// <summary>
        /// Holds one callback per row made in CreateInventoryList, and CloseWindow empties it. Its
        /// count also feeds the empty-list check, so it must be empty when a view starts.
        /// </summary>
        private List<DetailButtonCallback> _callbackList;

        private UIButton _closeButton;
        private UIScrollView _scrollView;
        private UIGrid _grid;
        /// <summary>
        /// Row template found under the scroll view. It is never shown itself, only cloned for each
        /// row, so changes made to it in Create (the hidden musyo_yusyo child and the fixed labels)
        /// carry into every clone.
        /// </summary>
        private GameObject _inventoryBase;
        /// <summary>
        /// Depth of this panel's UIPanel, read at the end of Create. ViewWindow passes one less
        /// than this to the overlay animation.
        /// </summary>
        private int _depth;

        public override void Create(GameObject go)
        {
            base.Create(go);

            // Every lookup below expects these child paths to exist in the panel prefab, and each
            // result is used without a null check.
            GameObject _uiObj = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "GameObject");
            _closeButton = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_uiObj.transform, "close");
            EventDelegate.Set(_closeButton.onClick, new EventDelegate.Callback(this.CloseWindow));

			GameObject notIventiryObj = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "GameObject/Not_Inventiry_text");
			// Hidden here; CreateInventoryList decides again on each view whether to show it.
			notIventiryObj.SetActive(false);

			GameObject tabSonotaObj = brivovio.TBmonoBehaviour.SearchAssignPass(_uiObj.transform, "tab/sonota");
			tabSonotaObj.SetActive(false);

			GameObject tabGenteiObj = brivovio.TBmonoBehaviour.SearchAssignPass(_uiObj.transform, "tab/gentei");
			tabGenteiObj.SetActive(false);

			GameObject tabSyohiObj = brivovio.TBmonoBehaviour.SearchAssignPass(_uiObj.transform, "tab/syohi");
			tabSyohiObj.SetActive(false);

            _scrollView = brivovio.TBmonoBehaviour.SearchAssignPass<UIScrollView>(_uiObj.transform, "InventoryList/Scroll View");
            // A list short enough to fit the view cannot be dragged.
            _scrollView.disableDragIfFits = true;

            _grid = brivovio.TBmonoBehaviour.SearchAssignPass <UIGrid>(_scrollView.transform, "Grid");

            _inventoryBase = brivovio.TBmonoBehaviour.SearchAssignPass(_scrollView.transform, "Inventory_Base_01");

			GameObject itemObj = brivovio.TBmonoBehaviour.SearchAssignPass (_inventoryBase.transform, "musyo_yusyo");
			// Hidden on the template so that item clones keep it hidden; only the diamond row
			// turns its copy back on.
			itemObj.SetActive (false);

            _callbackList = new List<DetailButtonCallback>();


            // Rows are named "item_" plus a three-digit priority, so sorting by name puts them in
            // priority order, e.g. item_003 before item_012.
            _grid.onCustomSort = UIGrid.SortByName;

            OutGameMessage.setMsgData(_panel, "GameObject/close/text", 87);
            OutGameMessage.setMsgData(_panel, "GameObject/Description/text", 3136);
            OutGameMessage.setMsgData(_panel, "GameObject/Not_Inventiry_text", 3244);
            OutGameMessage.setMsgData(_panel, "GameObject/tab/sonota/text", 3140);
            OutGameMessage.setMsgData(_panel, "GameObject/tab/gentei/text", 3139);
            OutGameMessage.setMsgData(_panel, "GameObject/tab/syohi/text", 2314);

            // アイテムボタン内
            OutGameMessage.setMsgData(_inventoryBase, "syoji_count/text", 294);
			OutGameMessage.setMsgData(_inventoryBase, "button/text", 3145);
			OutGameMessage.setMsgData(_inventoryBase, "musyo_yusyo/text", 3143);

            _depth = _panel.GetComponent<UIPanel>().depth;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
        public override void Update()
        {
            base.Update();
        }
        private void ResetPosition() {
            // The scroll view is reset first, and then the grid lays out its rows again.
            _scrollView.ResetPosition();
            _grid.Reposition();
        }
        public void ViewWindow()
        {
            // With a panel depth of 10, this passes 9.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_depth - 1);

            // アイテムデータ生成
            CreateInventoryList();

            // The rows are built before the panel is shown.
            base.Show(false);

            // 最上段から見せる対策
            ResetPosition();
        }
        public void CloseWindow()
        {
            // Order on close: sound, panel hide, clone removal, overlay out animation, then
            // callback cleanup.
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SFEnm.MenuSeType.svSe);

            base.Show(true);
            // Clearing the grid here keeps the next ViewWindow from adding a second copy of every
            // row.
            DestroyGridChild();
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();

            if (_callbackList != null)
            {
                for (int i = 0; i < _callbackList.Count; i++)
                {
                    _callbackList[i] = null;
                }
                // The list must be empty before the next CreateInventoryList, because the
                // empty-list text there counts these entries.
                _callbackList.Clear();
            }
        }
        /// <summary>
        /// インベントリリストを作成する
        /// </summary>
        void CreateInventoryList()
        {
            // Free and paid counts are read separately so the diamond row can show each one and
            // their sum.
            uint freeDiamond = brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().freeDiamond;
            uint paymentDiamond = brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().paymentDiamond;

            // The diamond row exists only when the sum is above zero; with 0 free and 0 paid, no
            // row is made.
            if (freeDiamond + paymentDiamond > 0)
            {
                // アイテムオブジェクト生成
                GameObject diamondObj = GameObject.Instantiate(_inventoryBase) as GameObject;
                diamondObj.SetActive(true);
                // Passing false keeps the template's local position, rotation and scale under the
                // grid instead of its world placement.
                diamondObj.transform.SetParent(_grid.transform, false);

                UISprite icon = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(diamondObj.transform, "icon");
                UILabel itemName = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(diamondObj.transform, "item_name");
                UILabel count = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(diamondObj.transform, "syoji_count/count");
                UILabel setsumei = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(diamondObj.transform, "setsumei");
                UIButton button = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(diamondObj.transform, "button");

                GameObject itemObj = brivovio.TBmonoBehaviour.SearchAssignPass(diamondObj.transform, "musyo_yusyo");

                // 宝石ボタン
                string itemCount = (freeDiamond + paymentDiamond).ToString();
                // Priority is taken from the STONE entry, so the diamond row sorts among the items
                // by that entry's priority.
                int itemPriority = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_itemPriority((int)ItemNoElement.EnmItemNo.STONE);
                string diamondName = OutGameMessage.getMsgData(1466);
                string diamondDetail = OutGameMessage.getMsgData(2463);

                icon.spriteName = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName((int)ItemNoElement.EnmItemNo.STONE);
                itemName.text = diamondName;
                count.text = OutGameMessage.getMsgData(336, itemCount);
                setsumei.text = OutGameMessage.getMsgData(2461);

				// Only this row re-enables the child hidden on the template. Its label gets the
				// free and paid counts as two separate arguments.
				itemObj.SetActive (true);
				UILabel muso_yuso_count = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(itemObj.transform, "count");
				muso_yuso_count.text = OutGameMessage.getMsgData(3144, freeDiamond.ToString(), paymentDiamond.ToString());

                
                // ダイアログ表示用コールバック
                DetailButtonCallback _diamondCallback = new DetailButtonCallback(diamondName, diamondDetail);
                EventDelegate.Set(button.onClick, new EventDelegate.Callback(_diamondCallback.Excute));
                _callbackList.Add(_diamondCallback);
                diamondObj.name = "item_" + itemPriority.ToString("000");
            }

           // アイテムのリストを取得
           var itemList = brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().itemList;

			//「アイテムはありません」表示
			{
				GameObject notIventiryObj = brivovio.TBmonoBehaviour.SearchAssignPass (_panel.transform, "GameObject/Not_Inventiry_text");
				// At this point _callbackList holds at most the diamond row's callback. So the
				// text shows only when there is no diamond row and the item list is empty.
				notIventiryObj.SetActive (itemList.Count == 0 && _callbackList.Count == 0);
			}



           // Each pair maps an item number (Key) to the amount held (Value). Rows are made in
           // enumeration order and put into priority order later by the grid's name sort.
           foreach (KeyValuePair<int,int> item in itemList)
           {
               // アイテムオブジェクト生成
               GameObject itemObj = GameObject.Instantiate(_inventoryBase) as GameObject;
               itemObj.SetActive(true);
               itemObj.transform.SetParent(_grid.transform, false);

               UISprite icon = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(itemObj.transform, "icon");
               UILabel itemName = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(itemObj.transform, "item_name");
               UILabel count = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(itemObj.transform, "syoji_count/count");
               UILabel setsumei = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(itemObj.transform, "setsumei");
               UIButton button = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(itemObj.transform, "button");

               int itemNo = item.Key;
               int itemNum = item.Value;

               int itemPriority = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_itemPriority(itemNo);

               // The name and detail are message ids stored in the item parameters, which are then
               // turned into text.
               string iName = OutGameMessage.getMsgData((int)brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_name(itemNo));
               string iDetail = OutGameMessage.getMsgData((int)brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_itemDetail(itemNo));

               icon.spriteName = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(itemNo);
               itemName.text = iName;
               count.text = OutGameMessage.getMsgData(336, itemNum.ToString());
               // Label text for the row, separate from the detail text used by the dialog.
               setsumei.text = OutGameMessage.getMsgData((int)brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_description(itemNo));

               // ダイアログ表示用コールバック
               DetailButtonCallback _callback = new DetailButtonCallback(iName, iDetail);
               EventDelegate.Set(button.onClick, new EventDelegate.Callback(_callback.Excute));

               _callbackList.Add(_callback);
               // ToString("000") pads to three digits: priority 5 gives item_005.
               itemObj.name = "item_" + itemPriority.ToString("000");
           }
        }

        void DestroyGridChild()
        {
            List<UnityEngine.Transform> child = _grid.GetChildList();
            for (int i = 0; i < child.Count; i++)
            {
                // Object.Destroy takes effect only at the end of the frame. Each child is
                // therefore unparented and removed from the grid first, so the grid stops counting
                // it at once.
                child[i].parent = null;
                _grid.RemoveChild(child[i]);
                UnityEngine.GameObject.Destroy(child[i].gameObject);
            }
            child.Clear();
        }



        /// <summary>
        /// Button handler for one row. It holds the dialog title, body and button caption.
        /// </summary>
        private class DetailButtonCallback : ISimpleCallback
        {
            string _itemName;
            string _itemDetail;
            string _itemBtn;

            public DetailButtonCallback(string itemName, string itemDetail)
            {
                _itemName = itemName;
                _itemDetail = itemDetail;
                // The caption uses message 87, the same id as the window's close label.
                _itemBtn = OutGameMessage.getMsgData(87);               
            }

            public void Excute()
            {
                // Runs the dialog coroutine through TaskWorker instead of opening the dialog
                // directly.
                brivovio.TBsingleton<TaskWorker>.Instance.AddTask(ItemDetailDialog(), false);
            }

            System.Collections.IEnumerator ItemDetailDialog()
            {
                // ダイアログ表示コールバック
                bool viewDialog = TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(_itemName, _itemDetail, _itemBtn, new EventDelegate.Callback(Close));

                // ダイアログ生成までフレーム待機
                while (!viewDialog)
                {
                    // While CreateDialogOk returns false, the same call is retried once per end of
                    // frame until it returns true. Only then does the sound play.
                    yield return TBUnityUtility.WaitForEndOfFrame;
                    viewDialog = TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(_itemName, _itemDetail, _itemBtn, new EventDelegate.Callback(Close));
                }

                // 詳細表示音
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SFEnm.MenuSeType.seGachaPr);

            }

            /// <summary>
            /// Passed to the dialog as its close callback; it only plays a sound.
            /// </summary>
            void Close()
            {
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SFEnm.MenuSeType.svSe);
            }
        }
    }
}
