/*
 * Builds and refreshes a scrollable reward tree for one tree id. Create looks up the scroll view,
 * scroll bar and status window once. InitializeTree then adds a root object under the scroll view,
 * walks the square table for rows of that tree, instantiates one prefab per row at the table's
 * x/y, and registers each in _squareList by square id. A square's status is 2 when opened in user
 * tree data, 1 when IsLockSpCon returns true, else 0, and UpdateByOpen recomputes it for every
 * registered square. Square clicks are forwarded to the callback from SetSquareBtnCallback.
 * CloseTree destroys the root and drops the scroll control and callback, so InitializeTree must
 * run again before the tree is reopened.
 */
using UnityEngine;
using System.Collections.Generic;
using UI.RewardTree;

namespace UI
{
  // ツリーメインパネル
  public class UIRewardTreeMainPanel : PanelBase
  {
    /// <summary>
    /// Holds the status window's widgets, found once by name in the constructor, and writes the
    /// bond level, the character mini face and three material counts into them.
    /// </summary>
    class TreeStatusWindow
    {
      // ウィンドウルート
      Transform _windowRoot;

      // Lv表示
      UILabel _lbBondsLv;
      UISprite _sp_CharMini;
      UISprite _sp_CharCategory;
      UISprite _sp_CharName;

      // 必要素材
      ItemPosessionWindow[] _itemPossession;

      // コンストラクタ
      public TreeStatusWindow (Transform go)
      {
        _windowRoot = go;
        // Three slots, matching the three name pairs below and the three ids in _need_item_ids.
        _itemPossession = new ItemPosessionWindow[3];

        _sp_CharMini = brivovio.TBmonoBehaviour.SearchTrnasform<UISprite> (_windowRoot , "chr_mini");
        _sp_CharCategory = brivovio.TBmonoBehaviour.SearchTrnasform<UISprite> (_windowRoot , "CharCategory");
        _sp_CharName = brivovio.TBmonoBehaviour.SearchTrnasform<UISprite> (_windowRoot , "CharName");

        _lbBondsLv = brivovio.TBmonoBehaviour.SearchTrnasform<UILabel> (_windowRoot.transform , "txt_num");

        // Each row is the label name and the icon name for one slot; the row index is the slot
        // number.
        string[][] names = new string[][]{
          new string[]{"txt_item_num_01","icn_item_01"},
          new string[]{"txt_item_num_02","icn_item_02"},
          new string[]{"txt_item_num_03","icn_item_03"},
        };

        for(int index = 0;index < _itemPossession.Length;++index)
        {
          UILabel lb = brivovio.TBmonoBehaviour.SearchTrnasform<UILabel> (_windowRoot , names[index][0]);
          UISprite sp = brivovio.TBmonoBehaviour.SearchTrnasform<UISprite> (_windowRoot , names[index][1]);
          // Search results are stored as returned; the ItemPosessionWindow setters skip a null
          // widget.
          _itemPossession[index] = new ItemPosessionWindow(lb , sp);
        }
      }

      // 絆Lvの設定
      public void SetBondsLv(int lv)
      {
        if(_lbBondsLv != null)
        {
          _lbBondsLv.text = lv.ToString();
        }
      }

      // chain mini画像の設定
      public void SetCharaMini(int charId)
      {
        // キャラクタのatlasIdを
        int charAtlasId = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(charId);
        // The character's atlas id is used as an asset id; if the asset or its UIAtlas is missing,
        // the sprite keeps its previous atlas and name.
        GameObject cAtlasGo = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(charAtlasId,false);
        if(cAtlasGo != null)
        {
          UIAtlas cAtlas = cAtlasGo.GetComponent<UIAtlas>();
          if(cAtlas != null)
          {
            _sp_CharMini.atlas = cAtlas;
            int charUID = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(charId);
            _sp_CharMini.spriteName = SpriteNameUtility.GetMiniCharaFace01SpName(charId);
          }
        }
      }

      // chain カテゴリ設定
      public void SetCharaCategory(string spname)
      {
        _sp_CharCategory.spriteName = spname;
      }

      // chain 名前
      public void SetCharaName(string spname)
      {
        _sp_CharName.spriteName = spname;
      }

      // No = 0-2 / 所持数とアイテムの設定
      public void SetItemPossesionNum(int no , int ItemId , int num)
      {
        if(0 <= no && no <= 3)
        {
          // Item ids outside 1 to size-1 of the item table return early, leaving that slot's
          // previous count and icon.
          if(ItemId <= 0 || brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.GetSize() <= ItemId ) return;
          _itemPossession[no].SetItemNum(num);

          // The icon name comes from the item table's tree sprite column for that id.
          string SpriteName = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_treeSpriteName(ItemId);
          _itemPossession[no].SetIconSprite(SpriteName);
        }
      }

      /// <summary>
      /// A struct holding two widget references; setting text or sprite names through it changes
      /// the shared widgets.
      /// </summary>
      public struct ItemPosessionWindow
      {
        // 所持数
        UILabel _lbNum;
        // アイコン
        UISprite _spIcon;
        public ItemPosessionWindow (UILabel num , UISprite icon)
        {
          _lbNum = num;
          _spIcon = icon;
        }

        // num 所持数
        public void SetItemNum(int num)
        {
          if(_lbNum != null)
          {
            _lbNum.text = num.ToString();
          }
        }
        // Sprite名
        public void SetIconSprite(string spritename)
        {
          if(_spIcon != null)
          {
            _spIcon.spriteName = spritename;
          }
        }
      }
    }

    // Child
    Transform _scrollview;
    /// <summary>
    /// Created per tree by InitializeTree; destroying it in ClearData removes every square instance
    /// at once.
    /// </summary>
    Transform _scrollRootTrans;
    UIScrollBar _scrollbar;

    /// <summary>
    /// Null until InitializeTree and again after CloseTree, which is why OnUpdate checks it.
    /// </summary>
    UITreeScrollControl m_scrollCtrl;

    // 各パーツ
    TreeStatusWindow m_TreeStatusWin;
    
    // 表示用データ
    uint _treeId;

    // 必要素材アイテムのid
    int [] _need_item_ids;

    // 表示tree squares リスト
    Dictionary<uint , UITreeSquareParts> _squareList;

    // マスボタンコールバック
    UnityEngine.Events.UnityAction<uint,int> _squareBtnCallback;

    public UIRewardTreeMainPanel() : base()
    {
    }


    public override void Create (GameObject go)
    {
      base.Create (go);
      _scrollview = brivovio.TBmonoBehaviour.SearchTrnasform (_panel.transform,"Scroll View");
      // The scroll view's own UIScrollView is turned off; InitializeTree hands its UIPanel and the
      // scroll bar to UITreeScrollControl instead.
      _scrollview.GetComponent<UIScrollView> ().enabled = false;

      // スクロールバー
      _scrollbar = brivovio.TBmonoBehaviour.SearchTrnasform<UIScrollBar>(_panel.transform,"Scroll Bar");
      // Colliders on the scroll bar's direct children are disabled so they take no input.
      for(int index = 0;index < _scrollbar.transform.childCount;++index)
      {
        Transform cTrans = _scrollbar.transform.GetChild(index);
        var col = cTrans.GetComponent<Collider>();
        if(col)
        {
          col.enabled = false;
        }
      }

      // ステイタスウインドウ
      Transform statusTrans = brivovio.TBmonoBehaviour.SearchTrnasform (_panel.transform,"null_status");
      m_TreeStatusWin = new TreeStatusWindow(statusTrans);

      // 属性で使用するメッセージ
      UILabel lb_message2660 = brivovio.TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform,"txt_kzuna");
      if(lb_message2660 != null)
      {
        // The text comes from MessageManager by a fixed message id.
        lb_message2660.text = brivovio.TBsingleton<MessageManager>.Instance.GetMessage(2668);
      }

      // Created once here; InitializeTree clears it for each tree.
      _squareList = new Dictionary<uint , UITreeSquareParts>();
    }
    

    public void OpenTree()
    {
      // In this panel Show(false, 0) opens and Show(true, 0) closes.
      Show(false,0);
    }

    public void CloseTree()
    {
      // ここで登録ずみのツリーを削除する
      ClearData ();
      Show(true,0);
    }

    public void OnUpdate()
    {
      if (m_scrollCtrl != null)
      {
        m_scrollCtrl.OnUpdate();
      }
    }
    
    // ツリーに登録されたオブジェクトの破棄
    void ClearData()
    {
      // _scrollRootTrans itself is not reset here; the next InitializeTree replaces it.
      if(_scrollRootTrans != null)
      {
        // ツリー構築で生成したオブジェクトを削除
        GameObject.Destroy(_scrollRootTrans.gameObject);
      }
      _squareBtnCallback = null;
      m_scrollCtrl = null;
    }


    public void InitializeTree(uint treeId , int targetChara)
    {
      _treeId = treeId;
      // 前回データをクリアする
      _squareList.Clear();

      GameObject roots = new GameObject("squaresRoot");
      _scrollRootTrans = roots.transform;
      // Parented with zero local position and unit scale so the table's x/y become offsets inside
      // the scroll view.
      _scrollRootTrans.parent = _scrollview.transform;
      _scrollRootTrans.localPosition = Vector3.zero;
      _scrollRootTrans.localScale = Vector3.one;

      // スクロール構造を作成
      m_scrollCtrl = new UITreeScrollControl(_scrollRootTrans, _scrollview.GetComponent<UIPanel>(), _scrollbar);

      // ステイタスウィンドウの初期化
      _need_item_ids = new int[3];
      // 星
      _need_item_ids[0] = 8;
      // アイテム
      _need_item_ids[1] = 1;
      // 経験値(LPの意味でありロヴィンズポイント欲しいとのコト)
      _need_item_ids[2] = 9;

      // The tree id is used as a row index of the tree info table.
      int charaId = brivovio.TBsingleton<TBDBManager>.Instance._RewardTreeInfoTableAccessor.get_CharaId((int)_treeId);
      int BondLv = 0;
      UserInfoManger.CHAR_DATA charData = brivovio.TBsingleton<UserInfoManger>.Instance.GetCharData(charaId);
      BondLv = charData.bondsLevel;
      m_TreeStatusWin.SetBondsLv(BondLv);

      m_TreeStatusWin.SetCharaMini(charaId);
      UpdateStatusWin();

      Transform topSquareTrans = null;
      Transform bottomSquareTrans = null;
      float topHeight = -9999f;
      // Row 0 is skipped, and rows belonging to other trees are ignored.
      for (int index = 1; index < brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.GetSize(); ++index)
      {
        if (brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_treeId(index) == _treeId)
        {
          // ツリーの種類
          int prefabKind = 0;
          bool isTop = false;
          // Type 1 marks the top square; types 1 and 2 use asset 111, type 3 uses 112, and any
          // other type leaves prefabKind at 0.
          switch(brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_type(index))
          {
            case 1:
              isTop = true;
              prefabKind = 111;
              break;
            case 3:
              prefabKind = 112;
              break;
            case 2:
              prefabKind = 111;
              break;
            default:
              break ;
          }
          // 生成
          // squareId Label
          uint squareId = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_squareId(index);

          // Opened wins over locked: a square that is opened and also matches IsLockSpCon gets 2,
          // not 1.
          int squareStatus = 0;
          {
            // The label is the table row index; UpdateByOpen reads it back through GetSquareLabel.
            int squareLabel = index;
           
            uint checkSquareId = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_squareId(squareLabel);    
            if(brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().treeData.IsOpened(treeId , checkSquareId) )
            {
              squareStatus = 2;
            }
            else if(RewardTreeData.IsLockSpCon(brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData(),squareLabel))
            {
              squareStatus = 1;
            }

          }

          // 生成
          GameObject tmp = GameObject.Instantiate(brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(prefabKind,false)) as GameObject;
          // The prefab from AssetBundleFileManager is cloned, then placed under the root at the
          // table's x/y with z 0.
          tmp.transform.parent = _scrollRootTrans;
          tmp.transform.localScale = Vector3.one;
          tmp.transform.localPosition = new Vector3(
            brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_x(index),
            brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_y(index),
            0);
          // Each part receives this panel, the square id, the row index, the instance, the square
          // type and its status; a square id repeated within the tree makes the Add below throw.
          UITreeSquareParts parts = new UITreeSquareParts(this , squareId , index , tmp , brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_type(index) , squareStatus);
          parts.SetButtonCallback(SquareClickCallback);
          // リストに登録
          _squareList.Add(squareId , parts) ;
          // If several type-1 rows exist, the last one found is kept.
          if (isTop)
          {
            topSquareTrans = tmp.transform;
          }

          // ひとまず一番高いやつを
          if (topHeight < brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_y(index))
          {
            // Tracks the square with the greatest y: with y values 100, 400, 250 the 400 square
            // ends up in bottomSquareTrans; -9999 lets the first square win.
            topHeight = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_y(index);
            bottomSquareTrans = tmp.transform;
          }
        }
      }
      
      // Either transform stays null when the tree has no rows or no type-1 square.
      m_scrollCtrl.initializeLimit(topSquareTrans, bottomSquareTrans);
    }

    void UpdateStatusWin()
    {
      // Counts run parallel to _need_item_ids, slot by slot.
      int[] itemNum = new int[3];
      // 星
      itemNum[0] = brivovio.TBsingleton<UserInfoManger>.Instance.GetItemNum(_need_item_ids[0]);
      // アイテム
      itemNum[1] = brivovio.TBsingleton<UserInfoManger>.Instance.GetItemNum(_need_item_ids[1]);
      // 経験値(LPの意味でありロヴィンズポイント欲しいとのコト)
      itemNum[2] = brivovio.TBsingleton<UserInfoManger>.Instance.GetItemNum(_need_item_ids[2]);

      for (int index = 0; index < _need_item_ids.Length; ++index)
      {
        if (index >= itemNum.Length)
          break;

        // 所持アイテム数をUIに反映
        m_TreeStatusWin.SetItemPossesionNum(index, _need_item_ids[index], itemNum[index]);
      }
    }

    /// <summary>
    /// Call after user data changes; status follows the same rule as InitializeTree, using the
    /// stored _treeId.
    /// </summary>
    public void UpdateByOpen()
    {
      // プレイヤー情報から、各アイテム量を取得
      UpdateStatusWin();

      // Keys are copied into a list before the loop walks the parts.
      List<uint> keys = new List<uint> (_squareList.Keys);
      for(int index = 0;index < keys.Count;++index)
      {
        uint key = keys[index];
        UITreeSquareParts parts = _squareList[key];

        int squareStatus = 0;
        int squareLabel = parts.GetSquareLabel;
        // The square id is looked up again from the stored label rather than taken from the key.
        uint squareId = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_squareId(squareLabel);	
        if(brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().treeData.IsOpened(_treeId , squareId) )
        {
          squareStatus = 2;
        }
        else if(RewardTreeData.IsLockSpCon(brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData(),squareLabel))
        {
          squareStatus = 1;
        }
        parts.Update(squareStatus);
      }
    }


    #region Tree Parts

    // 任意のSquareIdの情報を取得
    public UITreeSquareParts GetSquareParts(uint SquareId)
    {
      // Returns null for ids not in the tree built last.
      if(_squareList.ContainsKey(SquareId))
      {
        return _squareList[SquareId];
      }

      return null;
    }

    // squareボタンが押された
    public void SquareClickCallback(uint squareId , int squareLabel)
    {
      // Null until SetSquareBtnCallback and reset by ClearData, so the callback must be set again
      // after each CloseTree.
      if(_squareBtnCallback != null)
      {
        _squareBtnCallback(squareId, squareLabel);
      }
    }
   

    public void SetSquareBtnCallback(UnityEngine.Events.UnityAction<uint,int> call)
    {
      _squareBtnCallback = call;
    }
    
    #endregion

    }
}
