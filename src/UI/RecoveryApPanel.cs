/*
 * Shows a list of four AP recovery offers built locally from the item table and user data, lets
 * the player confirm one, sends the recovery request and copies the reply into the cached user
 * data. Redraws are deferred: panelDrawReq only raises a flag, and Update rebuilds the grid once
 * the panel base reports ready. The _controll flag gates the close button, the back key and every
 * buy button. It is cleared when the confirmation dialog opens and is set again by cancel, by the
 * full-gauge dialog, by the error dialog, or by the redraw after a successful recovery. Each
 * dialog step is chained through the dialog manager's animation-end callback, so the next step
 * runs only after the previous dialog has finished closing.
 */
namespace UI
{
    using System.Collections.Generic;
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using brivovio;

    using Caltenex;
    using Caltenex.WebNetwork;
    using static global::OutGame.Shop.ShopFlow;

    public class RecoveryApPanel : PanelBase
    {
        /// <summary>
        /// Depth of this panel. The scroll view gets one more and the half-black backdrop one less,
        /// so with this value the order is backdrop 209, panel 210, list 211.
        /// </summary>
        public const int DEPTH_TOP = 210;
        
        GameObject _scrollView;
        UIPanel _scrollPanel;
        
        /// <summary>
        /// Clones of _staminaBase made for the current draw; panelDestroyAll removes and destroys
        /// them before each rebuild.
        /// </summary>
        List<GameObject> _staminaObjList;
        
        UIButton _btnClose;
        UIGrid _staminaGrid;
        GameObject _staminaBase;
        
        /// <summary>
        /// Scroll view position and clip offset captured once in Create; panelDestroyAll writes
        /// them back so every redraw starts the list from its initial scroll state.
        /// </summary>
        Vector3 _scrollPos;
        Vector2 _scrollOffsetPos;
        
        /// <summary>
        /// Request object that exists only between commRecoveryAp and its response handler, which
        /// sets it back to null.
        /// </summary>
        ApiShopRecoveryAp _apiShopRecoveryAp;
        
        /// <summary>
        /// Offer chosen in staminaDialog. commRecoveryAp and the KPI report in
        /// staminaRecoveryDialog read its first ProductSet, so it must be set before either of them
        /// runs.
        /// </summary>
        ProductData _currenProductData;
        
        /// <summary>
        /// Holds a reference to each ApUsedButtonCallback bound to a buy button; Destroy nulls the
        /// entries and drops the list.
        /// </summary>
        List<ISimpleCallback> _callBackList;

        bool _comm = false;
        /// <summary>
        /// True while the player may use the close button, the back key or a buy button; false
        /// while a confirmation, request or result dialog is pending.
        /// </summary>
        bool _controll = false;
        /// <summary>
        /// Set by panelDrawReq and consumed by Update, so several requests made in one frame cause
        /// a single rebuild.
        /// </summary>
        bool _drawReq = false;
        
        //================================================================
        /// <summary>  初期化. </summary>
        //================================================================
        public override void Create(GameObject go)
        {
            base.Create(go);
            
            GameObject animRoot = TBmonoBehaviour.SearchAssignPass(this._panel.transform, "animation");
            
            // タイトル.
            UISprite spriteTitle = TBmonoBehaviour.SearchAssignPass<UISprite>(animRoot.transform, "title");
            spriteTitle.spriteName = "ui_shop_008";
            
            //  CloseButton.
            this._btnClose = TBmonoBehaviour.SearchAssignPass<UIButton>(animRoot.transform, "close");
            
            // Scroll View.
            this._scrollView = TBmonoBehaviour.SearchAssignPass(animRoot.transform, "Shop_List/Scroll View");
            // The grid and the template row both sit under the scroll view, and setStaminaPanel
            // clones the template once per offer into the grid.
            this._staminaGrid = TBmonoBehaviour.SearchAssignPass<UIGrid>(this._scrollView.transform,"Grid_AP");
            this._staminaBase = TBmonoBehaviour.SearchAssignPass(this._scrollView.transform,"Shop_AP");
            
            this._scrollPos = this._scrollView.transform.position;
            this._scrollPanel = this._scrollView.GetComponent<UIPanel>();
            this._scrollOffsetPos = this._scrollPanel.clipOffset;
            
            // The panel depth is set first and the scroll panel one above it, so the list draws
            // over the panel frame and Show can put the backdrop at depth - 1.
            UIPanel thisUIPanel = this._panel.GetComponent<UIPanel>();
            thisUIPanel.depth = DEPTH_TOP;
            thisUIPanel = this._scrollPanel;
            thisUIPanel.depth = DEPTH_TOP + 1;
            
            // Callback.
            _callBackList = new List<ISimpleCallback>( );
            
            // メッセージ.
            OutGameMessage.setMsgData(animRoot, "close/Txt_btn_close", 87);
            EventDelegate.Set(this._btnClose.onClick, closeButtonCallback);
            
            // タイトル非表示.
            spriteTitle = TBmonoBehaviour.SearchAssignPass<UISprite>(this._panel.transform, "title");
            // This second title sprite is searched from the panel root rather than from the
            // animation root, and it is hidden through its alpha rather than deactivated.
            spriteTitle.alpha = 0;
            
            //  Nonsection.
            OutGameMessage.setGameObjectOff(animRoot, "Tab");
            // This panel shows one list, so the tab and the left and right buttons are turned off.
            OutGameMessage.setGameObjectOff(animRoot, "button_L");
            OutGameMessage.setGameObjectOff(animRoot, "button_R");
            
            // Controls start enabled and no redraw is pending; the first draw is requested from
            // Show.
            this._controll = true;
            this._drawReq = false;
        }
        
        //================================================================
        /// <summary>  表示. </summary>
        //================================================================
        public override void Show(bool hide = false, int option = 0)
        {
            base.Show(hide, option);
            
            // Opening places the backdrop one depth below the panel (209 with DEPTH_TOP), queues a
            // redraw and turns enableSkinShip off. Hiding sets enableSkinShip back on and fades
            // the backdrop out.
            if (!hide)
            {
                UIPanel thisPanel = this._panel.GetComponent<UIPanel>();
                TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(thisPanel.depth - 1);
                
                panelDrawReq();
                
                TBsingleton<FavoriteCharacter>.Instance.enableSkinShip = (false);
            }
            else
            {
                TBsingleton<FavoriteCharacter>.Instance.enableSkinShip = (true);
                
                TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
            }
        }
        
        //================================================================
        /// <summary>  コントロールセット. </summary>
        //================================================================
        void setControll(bool contoll)
        {
            this._controll = contoll;
        }
        
        //================================================================
        /// <summary>  再描画要求. </summary>
        //================================================================
        public void panelDrawReq()
        {
            this._drawReq = true;
        }
        
        //================================================================
        /// <summary>  Update. </summary>
        //================================================================
        public override void Update()
        {
            // ready comes from PanelBase. Until it is true the flag stays raised and the rebuild
            // is tried again on the next frame.
            if (this._drawReq && this.ready)
            {
                this._drawReq = false;
                drawPanel();
            }
            
            // The back key goes through the same callback as the close button, so it is ignored
            // while _controll is false.
            if (SystemManager.downBackKey)
            {
                //  Panel OFF.
                this.closeButtonCallback();
            }
        }
        
        //================================================================
        /// <summary>  パネル描画. </summary>
        //================================================================
        void drawPanel()
        {
            // Old rows are removed and the scroll reset before new rows are built, and then
            // controls are re-enabled. This is the step that ends the flow after a successful
            // recovery.
            panelDestroyAll();
            
            setStaminaPanel();
            
            setControll(true);
        }
        
        //================================================================
        /// <summary>  スタミナパネル設定. </summary>
        //================================================================
        void setStaminaPanel()
        {
            // スタミナ回復情報を取得する.
            List<ProductData> productDataList = getApProductData();
            
            // With a null or empty list nothing is built, and the grid stays empty after the
            // panelDestroyAll call in drawPanel.
            if (null == productDataList)
            {
                return;
            }
            
            if (0 >= productDataList.Count)
            {
                return;
            }
            
            this._staminaObjList = new List<GameObject>();
            
            this._staminaGrid.repositionNow = true;
            int lv = TBsingleton<UserInfoManger>.Instance.GetLevel();
            int maxAp = TBsingleton<UserInfoManger>.Instance.GetMaxAp(lv);
            bool rectitudeFlag = false;
            
            // When current AP is at or above the maximum for the player's level, every buy button
            // is disabled; for example, max 120 with current 120 disables all rows.
            if (maxAp <= TBsingleton<UserInfoManger>.Instance.GetAp())
            {
                rectitudeFlag = true;
            }
            
            // 商品数分の生成.
            for (int i = 0; i < productDataList.Count; ++i)
            {
                // Each row is a copy of the template, parented without keeping its world position
                // and then activated explicitly.
                GameObject child = GameObject.Instantiate(this._staminaBase);
                child.transform.SetParent(this._staminaGrid.transform, false);
                child.SetActive(true);
                
                // リストに追加.
                this._staminaObjList.Add(child);
                
                ProductData productData = productDataList[i];
                
                // Only the first ProductSet is read; getApProductData builds each offer with
                // exactly one entry.
                int item = productData.productSetList[0].item;             // アイテムID.
                int category = productData.productSetList[0].category;     // アイテムカテゴリ.

                // numOfPayments is the cost per use and itemNum is the player's current stock of
                // the paying item; both go into the row's name message.
                OutGameMessage.setMsgData(child,"item_name", 3069, productData.prodcutName, productData.numOfPayments);
                OutGameMessage.setMsgData(child,"price/text", 294);
                OutGameMessage.setMsgData(child,"price/price", 336, productData.itemNum);
                OutGameMessage.setMsgData(child,"button/text", 312);
                OutGameMessage.setMsgData(child,"Txt_description", productData.productDetail);
                
                // Icon.
                setItem(child, category, item);
                
                // 実ボタン.
                bool ctrl = rectitudeFlag;
                // ctrl true means the button is disabled. With AP below max, a row is disabled
                // only when its cost exceeds the stock: cost 1 with stock 0 disables it, while
                // cost 1 with stock 1 enables it.
                if (!rectitudeFlag)
                {
                    if (productData.numOfPayments > productData.itemNum)
                    {
                        ctrl = true;
                    }
                }
                
                UIButton button = TBmonoBehaviour.SearchAssignPass<UIButton>(child.transform, "button");
                // A row whose template has no button gets no callback.
                if (null != button)
                {
                    if (!ctrl)
                    {
                        button.isEnabled = true;
                        // A separate callback object per row captures that row's ProductData, so a
                        // click hands the matching offer to staminaDialog.
                        ISimpleCallback callback = new ApUsedButtonCallback(this, productData );
                        this._callBackList.Add( callback );
                        EventDelegate.Set(button.onClick, callback.Excute );
                    }
                    else
                    {
                        button.isEnabled = false;
                    }
                }
            }
            
            // コンテンツの配置を正常化.
            this._staminaGrid.Reposition();
        }
        
        //================================================================
        /// <summary>  Destroy. </summary>
        //================================================================
        override public void Destroy( )
        {
            // 描画内容を処分.
            panelDestroyAll();
            
            // Callback.
            if (null != _callBackList)
            {
                // Runs after the rows are destroyed; the base class cleanup runs last.
                for (int i = 0; i < _callBackList.Count; ++ i)
                {
                    _callBackList[ i ] = null;
                }
                _callBackList = null;
            }

            base.Destroy( );
        }
        //================================================================
        /// <summary>  パネル 処分. </summary>
        //================================================================
        void panelDestroyAll()
        {
            //  セクションビュー 処分.
            panelDestroy(this._staminaObjList, this._staminaGrid);

            // Restores the scroll position and clip offset saved in Create; reached from both
            // drawPanel and Destroy.
            this._scrollView.transform.position = this._scrollPos;
            this._scrollPanel.clipOffset = this._scrollOffsetPos;
        }
        
        //================================================================
        /// <summary>  パネル 処分. </summary>
        //================================================================
        void panelDestroy(List<GameObject> objList, UIGrid grid)
        {
            // A null list, as before the first draw, is a no-op.
            if (null == objList)
            {
                return;
            }
            
            for (int i = 0; i < objList.Count; ++i)
            {
                if (null != objList[i])
                {
                    // The row leaves the grid before anything else. Object.Destroy takes effect
                    // only at the end of the frame, so the transform is still usable on the next
                    // lines, where it is detached so the grid no longer counts it as a child.
                    grid.RemoveChild(objList[i].transform);
                    UnityEngine.Object.Destroy(objList[i]);
                    objList[i].transform.parent = null;
                    objList[i] = null;
                }
            }
            // The caller's list is emptied in place, so _staminaObjList holds no destroyed objects
            // afterwards.
            objList.Clear();
            objList = null;
        }
        
        //================================================================
        /// <summary>  パネルを閉じるボタンが押下された. </summary>
        //================================================================
        void closeButtonCallback()
        {
            // Ignored until the panel is ready and while a dialog flow holds the controls. Closing
            // goes through Show(true), which also restores enableSkinShip and fades the backdrop.
            if(ready && this._controll)
            {
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
                
                this.Show(true);
            }
        }
        
        //================================================================
        /// <summary>  ショップアイテムからitemIdを使って、アイテムの画像を設定. </summary>
        //================================================================
        void setItem(GameObject panelObj, int categoryId, int itemId)
        {
            // Non-positive ids leave the row's icon as it is in the template.
            if (0 == itemId)
            {
                return;
            }
            
            if (0 >= itemId)
            {
                return;
            }
            
            // Item-type categories take the sprite name from the item table, the card category
            // uses one fixed sprite, and any other category leaves the icon untouched. The icon is
            // activated only when the id is below the size of the matching table.
            switch(categoryId)
            {
                case 2:
                case 3:
                case (int)RewardKind.idTypeItem:
                case 5:
                case 6:
                case 13:
                case 16:
                case 18:                                   // [アイテム系].
                    if (itemId < TBsingleton<TBDBManager>.Instance._itemParamAccessor.GetSize())
                    {
                        GameObject itemIcon = TBmonoBehaviour.SearchAssignPass(panelObj.transform, "icon");
                        itemIcon.SetActive(true);
                        UISprite itemSprite = itemIcon.GetComponent<UISprite>();
                        itemSprite.spriteName = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(itemId);
                    }
                    break;

                case (int)RewardKind.idTypeCard:           // [カード].
                    // For cards only the table size is checked; the card id does not pick the
                    // sprite.
                    if (itemId < TBsingleton<TBDBManager>.Instance._cardParamAccessor.GetSize())
                    {
                        GameObject cardIcon = TBmonoBehaviour.SearchAssignPass(panelObj.transform, "icon");
                        cardIcon.SetActive(true);
                        UISprite cardSprite = cardIcon.GetComponent<UISprite>();
                        cardSprite.spriteName = "icn_item_015";
                    }
                    break;
            }
        }
        
        //--------------------------------------------------------------------------
        #region スタミナ回復.
        /// <summary>  スタミナ回復Itemのリストを取得する. </summary>
        //================================================================
        public List<ProductData> getApProductData()
        {
            UserInfoManger.USER_DATA userData = TBsingleton<UserInfoManger>.Instance.GetUserData();
            
            // Builds four offers in a fixed order: item ids 5, 6 and 7, each costing one of that
            // owned item, and a fourth offer paid from the GetDiamond count. staminaDialog reads
            // productSet as a percentage of max AP.
            List<ProductData> prodList = new List<ProductData>();
            
            //  回復剤.
            for (int i = 0 ; i < 4 ; ++i)
            {
                ProductData prod = new ProductData();
                
                ProductSet set = new ProductSet();
                
                // Category defaults to the item kind and the cost defaults to one; only the
                // default case overrides both.
                set.category = (int)RewardKind.idTypeItem;
                prod.numOfPayments = 1;
                long itemNum = 0;
                
                switch (i)
                {
                    case 0:
                        set.item = 5;
                        prod.productDetail  = OutGameMessage.getMsgData((int)TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_description(set.item));
                        prod.productSet = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_values(set.item, 1);
                        itemNum = TBsingleton<UserInfoManger>.Instance.GetItemNum(set.item);
                        break;
                    case 1:
                        set.item = 6;
                        prod.productDetail  = OutGameMessage.getMsgData((int)TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_description(set.item));
                        prod.productSet = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_values(set.item, 1);
                        itemNum = TBsingleton<UserInfoManger>.Instance.GetItemNum(set.item);
                        break;
                    case 2:
                        set.item = 7;
                        prod.productDetail  = OutGameMessage.getMsgData((int)TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_description(set.item));
                        prod.productSet = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_values(set.item, 1);
                        itemNum = TBsingleton<UserInfoManger>.Instance.GetItemNum(set.item);
                        break;
                    // The fourth offer uses category 2 and recovers 100 percent. Its cost comes
                    // from the common key-value table and is compared against the GetDiamond
                    // count.
                    default:
                        set.item = 2;
                        set.category = 2;
                        prod.productDetail  = OutGameMessage.getMsgData(172);
                        prod.numOfPayments = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(11);
                        prod.productSet = 100;
                        itemNum = TBsingleton<UserInfoManger>.Instance.GetDiamond();
                        break;
                }
                
                // itemNum is the player's stock of whatever pays for the offer, and
                // setStaminaPanel compares it with numOfPayments.
                prod.itemNum = itemNum;
                
                // The name is looked up in the item table for every offer, including the fourth
                // one with item id 2.
                prod.prodcutName = OutGameMessage.getMsgData((int)TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_name(set.item));
                
                List<ProductSet> setList = new List<ProductSet>();
                setList.Add(set);
                prod.productSetList = setList;
                
                prodList.Add(prod);
            }
            
            return prodList;
        }
        
        /// <summary>  ダイアログを出す. </summary>
        //================================================================
        public void staminaDialog(ProductData productData)
        {
            // Stored so that the OK path and the KPI report after recovery know which offer was
            // chosen.
            this._currenProductData = productData;
            
            // 情報収集.
            string productName = productData.prodcutName;
            string productRate = productData.productSet.ToString();
            
            // 現アプガ.
            int level = TBsingleton<UserInfoManger>.Instance.GetLevel();
            int maxAp = TBsingleton<UserInfoManger>.Instance.GetMaxAp(level);
            int currentAp = TBsingleton<UserInfoManger>.Instance.GetAp();
            
            // 回復予定.
            int ap = maxAp * productData.productSet / 100 + currentAp;
            // Projected AP is clamped to the max, and the multiplication comes before the division
            // to keep integer precision. For example, max 120, current 30 and rate 50 give 60 + 30
            // = 90 and res 60; rate 100 gives 150, which is clamped to 120, so res is 90.
            if (maxAp < ap)
            {
                ap = maxAp;
            }
            
            // res is the amount actually gained, and it goes into the confirmation message along
            // with the name, cost and rate.
            int res = ap - currentAp;
            
            // 消費アイテム.
            int consumeItemNum = productData.numOfPayments;
            
            // ダイアログを生成する.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogYesNo(OutGameMessage.getMsgData(699),
                                                                                 OutGameMessage.getMsgData(700, productName, consumeItemNum, productRate, res),
                                                                                 OutGameMessage.getMsgData(701),
                                                                                 OutGameMessage.getMsgData(186),
                                                                                 staminaDialogOk,
                                                                                 staminaDialogNg,
                                                                                 true
                                                                                 );
            // Controls stay locked until the cancel path, the full-gauge dialog or the end of the
            // recovery request unlocks them.
            setControll(false);
        }
        
        //================================================================
        void staminaDialogOk()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
            
            // The next step waits for the dialog's close animation through setAnimEndCallback
            // instead of running inside the button handler.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.setAnimEndCallback(staminaDialogOkAnimEnd);
        }
        
        //================================================================
        void staminaDialogOkAnimEnd()
        {
            //  現在ののアプガを求める.
            int level = TBsingleton<UserInfoManger>.Instance.GetLevel();
            int maxAp = TBsingleton<UserInfoManger>.Instance.GetMaxAp(level);
            
            // AP is checked again here. If it is already full, no request is sent and the full
            // dialog is shown instead; its OK re-enables controls.
            if(maxAp > TBsingleton<UserInfoManger>.Instance.GetAp())
            {
                commRecoveryAp();
            }
            else
            {
                staminaFullDialog();    // ダイアログを出すようにする.
            }
        }
        
        //================================================================
        void staminaDialogNg()
        {
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.setAnimEndCallback(staminaDialogNgAnimEnd);
        }
        
        //================================================================
        void staminaDialogNgAnimEnd()
        {
            // Cancelling only unlocks controls, because nothing else has changed.
            setControll(true);
        }
        
        //================================================================
        void staminaRecoveryDialog()
        {
            //  現在ののアプガを求める.
            int level = TBsingleton<UserInfoManger>.Instance.GetLevel();
            int maxAp = TBsingleton<UserInfoManger>.Instance.GetMaxAp(level);
            // Read after commRecoveryApRes has stored the new user data, so the message shows the
            // AP after recovery.
            int currentAp = TBsingleton<UserInfoManger>.Instance.GetAp();
            
            // ダイアログを生成する.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(OutGameMessage.getMsgData(699),
                                                                              OutGameMessage.getMsgData(703, currentAp, maxAp),
                                                                              OutGameMessage.getMsgData(318),
                                                                              staminaRecoveryDialogOk,
                                                                              true
                                                                              );
            
            // The KPI id is the item table uid of the chosen offer's item. Item-category offers
            // report as Item; others report as Stone, plus a second StoneUse event carrying the
            // cost.
            int gaShpaponId = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_uid(this._currenProductData.productSetList[0].item);
            
            if (this._currenProductData.productSetList[0].category == (int)RewardKind.idTypeItem)
            {
                 Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.ApRecovery,
                                       "Item", gaShpaponId);
            }
            else
            {
                Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.ApRecovery,
                                       "Stone", gaShpaponId);
                
                Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.StoneUse,
                                       "Stone", this._currenProductData.numOfPayments);
            }
        }
        
        //================================================================
        void staminaRecoveryDialogOk()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
            // After this dialog closes, a redraw is queued; drawPanel then rebuilds the rows with
            // the new stock and AP and re-enables controls.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.setAnimEndCallback(staminaRecoveryDialogOkAnimEnd);
        }
        
        //================================================================
        void staminaRecoveryDialogOkAnimEnd()
        {
            //  描画要求.
            panelDrawReq();
        }
        
        //================================================================
        void staminaFullDialog()
        {
            // ダイアログを生成する.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(OutGameMessage.getMsgData(699),
                                                                              OutGameMessage.getMsgData(7627),
                                                                              OutGameMessage.getMsgData(87),
                                                                              staminaFullDialogOk,
                                                                              true
                                                                              );
        }
        
        //================================================================
        void staminaFullDialogOk()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
            // Reached both from a button callback and after the OK confirmation; in either case
            // its end re-enables controls.
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.setAnimEndCallback(staminaFullDialogOkAnimEnd);
        }
        
        //================================================================
        void staminaFullDialogOkAnimEnd()
        {
            setControll(true);
        }
        
        //================================================================
        /// <summary>  スタミナ回復リクエスト. </summary>
        //================================================================
        void commRecoveryAp()
        {
            this._apiShopRecoveryAp = new ApiShopRecoveryAp();
            
            // Item-category offers send shop 1 with their item id, and any other offer sends shop
            // 0 with item 0.
            int shop = 0;
            int item = 0;
            if(this._currenProductData.productSetList[0].category == (int)RewardKind.idTypeItem)
            {
                shop = 1;   // 回復剤.
                item = this._currenProductData.productSetList[0].item;
            }
            
            // Request.
            this._apiShopRecoveryAp.SetRequest(shop, item);
            
            // 通信アニメ.
            TBsingleton<ConnectingAnime>.Instance.Play(true);
            
            // コネクティング.
            TBsingleton<TaskWorker>.Instance.AddTask(this._apiShopRecoveryAp.Connecting<ApiShopRecoveryAp>(commRecoveryApRes), false);
        }
        
        //================================================================
        /// <summary>  スタミナ回復レスポンス. </summary>
        //================================================================
        void commRecoveryApRes(ApiShopRecoveryAp res)
        {
            // The connecting animation started in commRecoveryAp is stopped before either branch
            // opens a dialog.
            TBsingleton<ConnectingAnime>.Instance.Stop();
            
            UserInfoManger.USER_DATA userData = TBsingleton<UserInfoManger>.Instance.GetUserData();
            
            // On success, the server's user info and cash points overwrite the cached user data
            // and calcAp is reset to 0, then recovery state and the item list are refreshed before
            // the result dialog reads AP. On failure, the result code and the server message id go
            // to errorDialog, whose OK unlocks controls.
            if(ApiShopRecoveryAp.RESULT_CODE.SUCCESS  == res.Result)
            {
                //  ユーザー(頭)情報ゲット.
                NwoUserData data = res._response.respace.user_info;
                userData.name = data.name;
                userData.status = data.status;
                userData.birthday = data.birthday;
                userData.level = data.level;
                userData.exp = data.exp;
                userData.playDays = data.play_days;
                userData.playCount = data.play_count;
                userData.nursingCount = data.nursing_count;
                userData.ap = data.ap;
                userData.ap_Plus = data.ap_plus;
                userData.apUpdatedAt = data.ap_updated_at;
                userData.lastLogin = data.last_login;
                userData.createdAt = data.created_at;
                
                //  ユーザ(課金ポイント)ゲット.
                userData.freeDiamond = res._response.respace.cashpoint.free_cash_point;
                userData.paymentDiamond = res._response.respace.cashpoint.paid_cash_point;
                
                //  計算Ap.
                userData.calcAp = 0;
                
                //  ユーザー情報ゲット.
                TBsingleton<UserInfoManger>.Instance.SetUserData(userData);
                
                TBsingleton<OutGameManager>.Instance.InitRecovery();
                
                //  アイテムリスト取得.
                TBsingleton<UserInfoManger>.Instance.SetItemList(res._response.respace.item_list);
                
                //  回復報告ダイアログ.
                this.staminaRecoveryDialog();
            }
            else
            {
                //  エラーダイアログ.
                this.errorDialog((int)res.Result, res._response.message_id);
            }
            
            // Cleared in both branches, so the next request starts from a new object.
            this._apiShopRecoveryAp = null;
        }
        
        //================================================================
        /// <summary>  エラーダイアログ. </summary>
        //================================================================
        void errorDialog(int resultCode, int messageCode)
        {
            string str = string.Empty;
            // Only a positive message id produces body text; otherwise the dialog body is empty.
            if(0 < messageCode)
            {
                str = OutGameMessage.getMsgData(messageCode, resultCode);
            }
            
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok,
                MessageManager.Instance.GetMessage(4715),
                str,
                errorDialogOk,
                null,
                true
            );
        }
        
        //================================================================
        /// <summary>  エラーダイアログ. </summary>
        //================================================================
        void errorDialogOk()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);

            // Error OK unlocks controls without a redraw, so the rows keep their previous state.
            setControll(true);
        }

        #endregion
        //--------------------------------------------------------------------------
        
        class ApUsedButtonCallback : ISimpleCallback
        {
            /// <summary>
            /// The panel the callback acts on and the offer of its row, both fixed at construction.
            /// </summary>
            RecoveryApPanel   shopPanel;
            ProductData productData;
            
            //------------------------------------------------------------
            /// <summary>  constructor. </summary>
            //------------------------------------------------------------
            public ApUsedButtonCallback( RecoveryApPanel target, ProductData pd)
            {
                this.shopPanel = target;
                this.productData = pd;
            }
            
            //------------------------------------------------------------
            /// <summary>  このコールバックを実行する. </summary>
            //------------------------------------------------------------
            public void Excute( )
            {
                // Reads the outer panel's private _controll, so clicks made during a dialog flow
                // do nothing, not even the sound. AP is checked at click time because the rows may
                // have been built while it was lower.
                if(shopPanel._controll)
                {
                    TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
                    
                    // 現アプガ.
                    int level = TBsingleton<UserInfoManger>.Instance.GetLevel();
                    int maxAp = TBsingleton<UserInfoManger>.Instance.GetMaxAp(level);
                    
                    if(maxAp > TBsingleton<UserInfoManger>.Instance.GetAp())
                    {
                        shopPanel.staminaDialog(this.productData);
                    }
                    else
                    {
                        shopPanel.staminaFullDialog();
                    }
                }
            }

        }
    }
}
