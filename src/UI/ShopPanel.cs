/*
 * Drives the shop screen: a title sprite, two tabs (stone and item), close/L/R buttons and a
 * scrolling list of product rows built from ShopFlow data. Create finds the fixed widgets, clones
 * the tab template once per tab and wires the buttons to small callback objects that forward to
 * the ShopFlow stored by panelOpen. drawPanel is the single rebuild path: it destroys existing
 * rows, highlights the selected tab, sets the title and rebuilds the stone or item list. It runs
 * directly from tab clicks and receivePaymentList, or later through panelDrawReq and Update once
 * the panel is ready. The _controll flag gates every button handler, so the flow can suspend
 * input.
 */
using System.Collections.Generic;
using UnityEngine;

using OutGame;
using OutGame.Shop;

namespace UI
{
	public class ShopPanel : PanelBase
	{
		/// <summary>
		/// Values double as tab indices: Create gives tab i the mode (PANEL)i, and drawPanel
		/// highlights the tab whose index equals the mode. Only two tab labels are built, so MAX
		/// gets no tab.
		/// </summary>
		public enum PANEL
		{
			STONE = 0,
			ITEM,
			MAX,
		}

		private const string ANIMATION_OBJ = "animation";
		private const string BUTTON_CLOSE = "close";
		private const string BUTTON_L = "button_L";
		private const string BUTTON_R = "button_R";
		private const string TAB_GRID = "Tab";
		private const string TAB_BASE = "Tab/tab_01";
		private const string TITLE_SPRITE = "title";
		private const string SCROLL_VIEW = "Shop_List/Scroll View";
		private const string SCROLL_STONE_GRID = "Grid_stone";
		private const string SCROLL_ITEM_GRID = "Grid_item";
		private const string SCROLL_STAMINA_GRID = "Grid_AP";
		private const string SCROLL_STONE_BASE = "Shop_stone";
		private const string SCROLL_ITEM_BASE = "Shop_item";
		private const string SCROLL_STAMINA_BASE = "Shop_AP";
		private const string TXT_BUTTON_L = "button_L/Txt_btn_L";
		private const string TXT_BUTTON_R = "button_R/Txt_btn_R";
		private const string TXT_CLOSE = "close/Txt_btn_close";
		private const string TXT_STONE_COUNT = "stone_count/Txt_st_index";
		private const string TXT_TAB_BUTTON = "txt_tab";

		/// <summary>
		/// Set by panelOpen; the tab, purchase and list-building code all dereference it, so
		/// panelOpen must run before any of them.
		/// </summary>
		private global::OutGame.Shop.ShopFlow _shopFlow = null;
		private PANEL _panelMode = ShopPanel.PANEL.STONE;

		private GameObject _animation;
		private UIScrollView _scrollView = null;

		/// <summary>
		/// These lists hold the instantiated rows so panelDestroy can remove them from their grids
		/// and destroy them.
		/// </summary>
		private List<GameObject> _tabObjList = null;
		private List<GameObject> _stoneObjList = null;
		private List<GameObject> _itemObjList = null;
		private List<GameObject> _staminaObjList = null;

		private UIButton _btnClose = null;
		private UIButton _btnL = null;
		private UIButton _btnR = null;

		private UIGrid _tabGrid = null;
		private UIGrid _stoneGrid = null;
		private UIGrid _itemGrid = null;
		private UIGrid _staminaGrid = null;

		private GameObject _tabBase = null;
		private GameObject _stoneBase = null;
		private GameObject _itemBase = null;
		private GameObject _staminaBase = null;

		private UISprite _title;

		/// <summary>
		/// Collects every callback object created for tabs and rows; Destroy nulls the entries and
		/// drops the list.
		/// </summary>
		private List<ISimpleCallback> _callBackList;

		/// <summary>
		/// While false, every button handler ignores clicks; drawPanel sets it back to true after
		/// each rebuild.
		/// </summary>
		private bool _controll;

		/// <summary>
		/// Pending-redraw flag set by panelDrawReq and consumed in Update.
		/// </summary>
		private bool _drawReq;

		public override void Create(GameObject go)
		{
			base.Create(go);

			_animation = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, ANIMATION_OBJ);
			_btnClose = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_animation.transform, BUTTON_CLOSE);
			_btnL = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_animation.transform, BUTTON_L);
			_btnR = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_animation.transform, BUTTON_R);
			_tabGrid = brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(_animation.transform, TAB_GRID);
			_tabBase = brivovio.TBmonoBehaviour.SearchAssignPass(_animation.transform, TAB_BASE);
			_title = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(_animation.transform, TITLE_SPRITE);
			_scrollView = brivovio.TBmonoBehaviour.SearchAssignPass<UIScrollView>(_animation.transform, SCROLL_VIEW);

			GameObject scrollViewObj = _scrollView.gameObject;
			_stoneGrid = brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(scrollViewObj.transform, SCROLL_STONE_GRID);
			_itemGrid = brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(scrollViewObj.transform, SCROLL_ITEM_GRID);
			_staminaGrid = brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(scrollViewObj.transform, SCROLL_STAMINA_GRID);
			_stoneBase = brivovio.TBmonoBehaviour.SearchAssignPass(scrollViewObj.transform, SCROLL_STONE_BASE);
			_itemBase = brivovio.TBmonoBehaviour.SearchAssignPass(scrollViewObj.transform, SCROLL_ITEM_BASE);
			_staminaBase = brivovio.TBmonoBehaviour.SearchAssignPass(scrollViewObj.transform, SCROLL_STAMINA_BASE);

			//LbボタンReボタン
			OutGameMessage.setMsgData(_animation, TXT_BUTTON_L, 295);
			OutGameMessage.setMsgData(_animation, TXT_BUTTON_R, 296);
			//とじる
			OutGameMessage.setMsgData(_animation, TXT_CLOSE, 87);

			//石所持数
			OutGameMessage.setMsgData(_animation, TXT_STONE_COUNT, 294);
			//タブ
			string[] tab_list = { OutGameMessage.getMsgData(2304), OutGameMessage.getMsgData(2314) };

			_callBackList = new List<ISimpleCallback>();
			_tabObjList = new List<GameObject>();

			// Each tab is a clone of the template parented under the tab grid without keeping
			// world position, so the grid controls its layout. The loop index becomes that tab's
			// PANEL value.
			for (int i = 0; i < tab_list.Length; ++i)
			{
				GameObject obj = GameObject.Instantiate(_tabBase);
				obj.transform.SetParent(_tabGrid.transform, false);

				//石、アイテム
				OutGameMessage.setMsgData(obj, TXT_TAB_BUTTON, tab_list[i]);

				//ボタンタイプ
				//ボタンを配置する
				UIButton btn = obj.GetComponent<UIButton>();
				ISimpleCallback call = new TabButtonCallback(this, (PANEL)i);
				_callBackList.Add(call);


				EventDelegate.Set(btn.onClick, call.Excute);

				_tabObjList.Add(obj);
			}

			// The template is hidden so only the clones are visible.
			_tabBase.SetActive(false);

			EventDelegate.Set(_btnClose.onClick, closeButtonCallback);
			EventDelegate.Set(_btnL.onClick, lButtonCallback);
			EventDelegate.Set(_btnR.onClick, rButtonCallback);

			_controll = true;
			_drawReq = false;
		}


		/// <summary>
		/// Stores the flow, forces stone mode and its title, then shows the panel. Rows are not
		/// built here; they appear when receivePaymentList or a draw request reaches drawPanel.
		/// </summary>
		public void panelOpen(global::OutGame.Shop.ShopFlow shopFlow, bool ap)
		{
			_shopFlow = shopFlow;

			//デフォルトで石を開く
			_title.spriteName = "ui_shop_009";
			_panelMode = ShopPanel.PANEL.STONE;
			Show(false, 0);
		}

		public void setControll(bool contoll)
		{
			_controll = contoll;
		}

		/// <summary>
		/// Rebuilds only while the stone tab is active, since stone rows are the only ones built
		/// from this list.
		/// </summary>
		public void receivePaymentList()
		{
			if (_panelMode == ShopPanel.PANEL.STONE)
			{
				drawPanel(ShopPanel.PANEL.STONE);
			}
		}

		public void receiveShopList()
		{
		}

		public void panelDrawReq()
		{
			_drawReq = true;
		}

		/// <summary>
		/// The request is held until the base panel reports ready. The flag is cleared before
		/// drawing, so each request gives at most one rebuild.
		/// </summary>
		public override void Update()
		{
			if (_drawReq == true && ready == true)
			{
				_drawReq = false;
				drawPanel(_panelMode);
			}
		}

		/// <summary>
		/// With panel false, only the tab highlight and title change and no rows are rebuilt; the
		/// calls in this class all use the default true.
		/// </summary>
		private void drawPanel(PANEL panelMode, bool panel = true)
		{
			_panelMode = panelMode;
			panelDestroyAll();

			for (int i = 0; i < _tabObjList.Count; ++i)
			{
				UISprite select = brivovio.TBmonoBehaviour.SearchAssignPass<UISprite>(_tabObjList[i].transform, "tab_select");

				Color col = select.color;
				// Tab highlight is the alpha of each tab's "tab_select" sprite: 1 for the tab
				// whose index equals the mode, 0 for the rest.
				col.a = (i == (int)_panelMode) ? 1 : 0;
				select.color = col;
			}

			switch (_panelMode)
			{
				case PANEL.STONE:
					_title.spriteName = "ui_shop_009";
					if (panel == true)
					{
						setStonePanel();
					}
					break;
				case PANEL.ITEM:
					_title.spriteName = "ui_shop_010";
					if (panel == true)
					{
						setItemPanel();
					}
					break;
			}

			setControll(true);
		}

		/// <summary>
		/// 石
		/// </summary>
		private void setStonePanel()
		{
			// A null or empty product list leaves the grid empty, because drawPanel has already
			// destroyed the old rows.
			List<ShopFlow.ProductData> payProductData = _shopFlow.getStoneProductData();

			if (payProductData != null && 0 < payProductData.Count)
			{
				_stoneObjList = new List<GameObject>();
				_stoneGrid.repositionNow = true;

				for (int i = 0; i < payProductData.Count; ++i)
				{
					GameObject panelObj = GameObject.Instantiate(_stoneBase);
					panelObj.transform.SetParent(_stoneGrid.transform, false);
					panelObj.SetActive(true);

					_stoneObjList.Add(panelObj);

					ShopFlow.ProductData data = payProductData[i];

					//アイテム名
					OutGameMessage.setMsgData(panelObj, "item_name", data.prodcutName);

					//価格
					OutGameMessage.setMsgData(panelObj, "price/text", 304);
					OutGameMessage.setMsgData(panelObj, "price/price", 305, data.numOfPayments);
					//購入
					OutGameMessage.setMsgData(panelObj, "button/text", 311);
					//説明文
					OutGameMessage.setMsgData(panelObj, "Txt_description", data.productDetail);

					UIButton button = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(panelObj.transform, "button");
					if (null != button)
					{
						// Each stone row gets its own callback carrying its product, so a click
						// opens the purchase dialog for that product.
						ISimpleCallback callBack = new PurchaseButtonCallback(this, data, i);

						_callBackList.Add(callBack);
						EventDelegate.Set(button.onClick, callBack.Excute);
					}
				}

				_stoneGrid.Reposition();
			}
		}

		/// <summary>
		/// アイテム
		/// </summary>
		private void setItemPanel()
		{
			// Builds one row per product, except that two neighbours can share a row. This happens
			// when their first set entries match in category, item and amount and their
			// paymentItemCategory values are 3 and 2. The category-3 product drives the stone
			// button and the category-2 product the second button. If the order is 2 then 3, they
			// are swapped. Example: [A(2), B(3)] with the same item gives one row with data=B and
			// shokonData=A.
			List<ShopFlow.ProductData> dataList = _shopFlow.getItemProductData();

			if (dataList != null && 0 < dataList.Count)
			{
				_itemObjList = new List<GameObject>();
				_itemGrid.repositionNow = true;

				for (int i = 0; i < dataList.Count; ++i)
				{
					bool pair = false;
					ShopFlow.ProductData data = dataList[i];
					ShopFlow.ProductData shokonData = null;
					if (i < dataList.Count - 1)
					{
						shokonData = dataList[i + 1];

						if (data.productSetList != null && 0 < data.productSetList.Count &&
							shokonData.productSetList != null && 0 < shokonData.productSetList.Count &&
							data.productSetList[0].category == shokonData.productSetList[0].category &&
							data.productSetList[0].item == shokonData.productSetList[0].item &&
							data.productSetList[0].amount == shokonData.productSetList[0].amount)
						{
							if (data.paymentItemCategory == 3 && shokonData.paymentItemCategory == 2)
							{
								pair = true;
							}
							else if (data.paymentItemCategory == 2 && shokonData.paymentItemCategory == 3)
							{
								shokonData = data;
								data = dataList[i + 1];
								pair = true;
							}
						}
					}

					GameObject panelObj = GameObject.Instantiate(_itemBase);
					panelObj.transform.SetParent(_itemGrid.transform, false);

					panelObj.SetActive(true);

					_itemObjList.Add(panelObj);

					//本体,名前違う
					OutGameMessage.setMsgData(panelObj, "item_name", data.prodcutName);
					//石
					OutGameMessage.setMsgData(panelObj, "Txt_description", data.productDetail);
					OutGameMessage.setMsgData(panelObj, "price/text", 294);
					OutGameMessage.setMsgData(panelObj, "price/price", 336, data.itemNum);

					//アイテム支払い
					GameObject buy_stone = brivovio.TBmonoBehaviour.SearchAssignPass(panelObj.transform, "buy_btn_stone");//石購入
					GameObject buy_shokon = brivovio.TBmonoBehaviour.SearchAssignPass(panelObj.transform, "buy_btn_shokon");//食渇購入
					OutGameMessage.setMsgData(buy_stone, "Txt_stone", 2304);
					OutGameMessage.setMsgData(buy_stone, "Txt_stone_num", 336, data.numOfPayments);

					// Unpaired rows hide the second buy button, so only the stone button can be
					// clicked.
					if (pair == true)
					{
						OutGameMessage.setMsgData(buy_shokon, "Txt_shokon", 2318);
						OutGameMessage.setMsgData(buy_shokon, "Txt_shokon_num", 336, shokonData.numOfPayments);
						UIButton btn = buy_shokon.GetComponent<UIButton>();
						ISimpleCallback callBack = new ItemButtonCallback(this, shokonData, false);
						_callBackList.Add(callBack);
						EventDelegate.Set(btn.onClick, callBack.Excute);
					}
					else
					{
						buy_shokon.SetActive(false);
					}

					UIButton button = buy_stone.GetComponent<UIButton>();
					ISimpleCallback stoneCallBack = new ItemButtonCallback(this, data, true);
					_callBackList.Add(stoneCallBack);
					EventDelegate.Set(button.onClick, stoneCallBack.Excute);

					// "price/price" first shows data.itemNum; when a set list exists, it is
					// overwritten with how many of the first set item the user owns, and that
					// item's icon is set.
					if (data.productSetList != null && 0 < data.productSetList.Count)
					{
						int itemNum = brivovio.TBsingleton<UserInfoManger>.Instance.GetItemNum(data.productSetList[0].item);
						OutGameMessage.setMsgData(panelObj, "price/price", 336, itemNum);

						setItem(panelObj, data.productSetList[0].category, data.productSetList[0].item);
					}

					// Skips the partner product already shown in this row, so it does not get a
					// row of its own.
					if (pair == true)
					{
						++i;
					}
				}

				_itemGrid.Reposition();
			}
		}

		/// <summary>
		/// Tabs and rows are destroyed and the callback list is dropped before the base panel is
		/// torn down.
		/// </summary>
		public override void Destroy()
		{
			panelDestroy(_tabObjList, _tabGrid);
			panelDestroyAll();

			if (_callBackList != null)
			{
				for (int i = 0; i < _callBackList.Count; ++i)
				{
					_callBackList[i] = null;
				}
				_callBackList = null;
			}

			base.Destroy();
		}

		private void panelDestroyAll()
		{
			// Scrolls the view back to its start before the rows are removed.
			_scrollView.ResetPosition();
			panelDestroy(_stoneObjList, _stoneGrid);
			panelDestroy(_itemObjList, _itemGrid);
			panelDestroy(_staminaObjList, _staminaGrid);
		}

		/// <summary>
		/// Each row is removed from the grid, destroyed, detached and nulled, then the list is
		/// cleared. Setting objList to null only changes the parameter; the field keeps the emptied
		/// list.
		/// </summary>
		private void panelDestroy(List<GameObject> objList, UIGrid grid)
		{
			if (objList != null)
			{
				//panelに登録しているアイテム一覧をdestroyするがgridから削除
				for (int i = 0; i < objList.Count; i++)
				{
					if (null != objList[i])
					{
						grid.RemoveChild(objList[i].transform);
						GameObject.Destroy(objList[i]);
						// The object is still reachable here because Unity destroys it only at the
						// end of the current frame.
						objList[i].transform.parent = null;
						objList[i] = null;
					}
				}

				objList.Clear();
				objList = null;
			}
		}

		#region コールバック
		/// <summary>
		/// Switches tabs. A click is ignored while control is off, and the panel redraws with sound
		/// effect 1 only when the flow accepts the mode through setPanelMode returning true.
		/// </summary>
		private class TabButtonCallback : ISimpleCallback
		{
			private ShopPanel _shopPanel;

			private PANEL _panelMode;

			public TabButtonCallback(ShopPanel target, PANEL panelMode)
			{
				_shopPanel = target;

				_panelMode = panelMode;
			}

			public void Excute()
			{
				if (_shopPanel._controll == true)
				{
					if (_shopPanel._shopFlow.setPanelMode(_panelMode) == true)
					{
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);

						_shopPanel.drawPanel(_panelMode);
					}
				}
			}
		}

		/// <summary>
		/// Stone-row purchase button: when control is on, plays sound effect 1 and asks the flow to
		/// open the purchase dialog for its product.
		/// </summary>
		private class PurchaseButtonCallback : ISimpleCallback
		{
			private ShopPanel shopPanel;

			private global::OutGame.Shop.ShopFlow.ProductData productData;

			private int selectNum;

			public PurchaseButtonCallback(ShopPanel target, global::OutGame.Shop.ShopFlow.ProductData pd, int num)
			{
				shopPanel = target;
				productData = pd;
				selectNum = num;
			}

			public void Excute()
			{
				if (shopPanel._controll == true)
				{
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);

					shopPanel._shopFlow.stonPurchaseQuDialog(productData);
				}
			}
		}

		/// <summary>
		/// Item-row buy button. _stone tells the flow which button was pressed: true for the stone
		/// button, false for the paired second button.
		/// </summary>
		private class ItemButtonCallback : ISimpleCallback
		{
			private ShopPanel shopPanel;

			private global::OutGame.Shop.ShopFlow.ProductData productData;

			private bool _stone;

			public ItemButtonCallback(ShopPanel target, global::OutGame.Shop.ShopFlow.ProductData pd, bool stone)
			{
				shopPanel = target;
				productData = pd;
				_stone = stone;
			}

			public void Excute()
			{
				if (shopPanel._controll == true)
				{
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
					shopPanel._shopFlow.itemPurchaseChekck(productData, _stone);
				}
			}
		}
		#endregion
		/// <summary>
		/// The close, L and R buttons act only when the panel is ready and control is on, then hand
		/// off to the flow.
		/// </summary>
		private void closeButtonCallback()
		{
			if (ready == true && _controll == true)
			{
				_shopFlow.returnHome();
			}
		}

		private void lButtonCallback()
		{
			if (ready == true && _controll == true)
			{
				_shopFlow.lButton();
			}
		}

		private void rButtonCallback()
		{
			if (ready == true && _controll == true)
			{
				_shopFlow.rButton();
			}
		}

		//閉じる
		public void panelExit()
		{
			panelDestroyAll();
			Show(true, 0);
		}


		/// <summary>
		/// Sets a row icon only for a positive itemId below the size of the matching table. The
		/// listed categories use the item table's sprite name, and category 14 checks the card
		/// table and uses a fixed sprite. Any other category leaves the icon untouched.
		/// </summary>
		private void setItem(GameObject panelObj, int categoryId, int itemId)
		{
			if (itemId != 0 && 0 < itemId)
			{
				switch (categoryId)
				{
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 13:
					case 16:
					case 18:
						if (itemId < brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.GetSize())
						{
							GameObject obj = brivovio.TBmonoBehaviour.SearchAssignPass(panelObj.transform, "icon");
							obj.SetActive(true);
							UISprite sprite = obj.GetComponent<UISprite>();
							sprite.spriteName = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(itemId);
						}
						break;

					case 14:
						if (itemId < brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.GetSize())
						{
							GameObject obj = brivovio.TBmonoBehaviour.SearchAssignPass(panelObj.transform, "icon");
							obj.SetActive(true);
							UISprite sprite = obj.GetComponent<UISprite>();
							sprite.spriteName = "icn_item_015";//キャラカード仮アイコン
						}
						break;
				}
			}
		}
	}
}
