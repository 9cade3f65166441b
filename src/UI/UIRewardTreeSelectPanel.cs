/*
 * Lists one character's owned reward trees as title buttons and reports clicks.
 * InitializeTitleButton clones a template button under the grid for each tree info row whose
 * character id matches and which the user has; each clone is wrapped in a TitleBtnData whose click
 * calls OnClickTitleBtn with its tree info id, forwarding it to the callback from
 * SetTreeTitleCallback. OpenWindow and CloseWindow play the half-black blocker in and out around
 * showing and hiding the panel, and Opend turns true when the in-animation finishes.
 * ClearPrevTitleButton destroys the grid's children, and IsClearedTitleButton reports when they
 * are gone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace UI
{
  // ツリー選択パネル
  public class UIRewardTreeSelectPanel : PanelBase
  {
    //----------------------------------------------------------
    // TitleBtn / ツリーリザルト画面にて連続リザルトを行なうパーツとしても使用するので注意
    public class TitleBtnData
    {
      /// <summary>
      /// Hides the new mark, writes the title text and hooks the button's click to this object.
      /// </summary>
      public TitleBtnData(GameObject go , int treeInfoId, int charId , UIRewardTreeSelectPanel TreePanel)
      {
        _treeInfoId = treeInfoId;
        _go = go;
        _panel = TreePanel;

        // NEWマーク
        Transform newIcon =  brivovio.TBmonoBehaviour.SearchTrnasform(_go.transform,"new_icon");
        UILabel lb_index = brivovio.TBmonoBehaviour.SearchTrnasform<UILabel>(_go.transform, "txt_index");

        if( null != newIcon )
        {
          newIcon.gameObject.SetActive(false);
        }
        // Index
        int nameId = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(charId);
        // The character's name id is cast to ushort for the message lookup.
        string messageChara = brivovio.TBsingleton<MessageManager>.Instance.GetMessage((ushort)nameId);

        string messageTreeName = brivovio.TBsingleton<MessageManager>.Instance.GetMessage(brivovio.TBsingleton<TBDBManager>.Instance._RewardTreeInfoTableAccessor.get_treeTitle(_treeInfoId));

        if( lb_index != null)
        {
            // The tree title message is the format string and the character name is its argument.
            OutGameMessage.setLabelMessage (lb_index.gameObject,string.Empty, string.Format(messageTreeName,messageChara));
        }

        // 登録ボタンイベント
        Transform buttonTrans = brivovio.TBmonoBehaviour.SearchTrnasform(_go.transform, "button");
        UIButton btn = buttonTrans.GetComponent<UIButton>();
        // EventDelegate.Set replaces any handlers the clone copied from the template.
        EventDelegate.Set(btn.onClick , new EventDelegate.Callback(ClickEvent));
      }

      // ボタンがクリックされたら
      void ClickEvent( )
      {
        _panel.OnClickTitleBtn(TreeTitleId);
      }

      public int TreeTitleId
      {
        get {return _treeInfoId;}
      }

      // メンバ--------
      int _treeInfoId;

      UIRewardTreeSelectPanel _panel;
      // ゲームオブジェクト
      GameObject _go;

    };

    // メンバ
    UIButton _backButton;
    /// <summary>
    /// Null until SetBackBtnCallback; a back click is ignored until then.
    /// </summary>
    ISimpleCallback _backButtonCallback;
    
    /// <summary>
    /// Null until SetTreeTitleCallback; title clicks are ignored until then.
    /// </summary>
    UnityEngine.Events.UnityAction<int> _TitleButtonCallback;

    /// <summary>
    /// Rebuilt by InitializeTitleButton; it does not own the GameObjects, which
    /// ClearPrevTitleButton destroys.
    /// </summary>
    List<TitleBtnData> _titleBtnLidat;

    // 各パーツprefab
    Transform _cachedTitleBtn;
    Transform _cachedGrid;
    UIScrollView _scrollview;
    UIGrid _grid;

    // 連続リザルト用
    bool _opend;

    // コンストラクタ
    public UIRewardTreeSelectPanel() : base()
    {
    }

    // パネルを開いたかどうか
    public bool Opend{
      get { return _opend; }
    }

    //--------------------------------------------------
    // 生成時
    public override void Create (GameObject go)
    {
          // Call base class
      base.Create (go);
      _backButton = brivovio.TBmonoBehaviour.SearchTrnasform<UIButton>(_panel.transform,"close");
      EventDelegate.Set(_backButton.onClick, new EventDelegate.Callback(OnClickBackBtn));

          // Template cloned per tree; its label is set once in Create so every clone carries the
          // same text.
          _cachedTitleBtn = brivovio.TBmonoBehaviour.SearchTrnasform(_panel.transform, "tree_title_01");
      _cachedGrid = brivovio.TBmonoBehaviour.SearchTrnasform(_panel.transform,"Grid");
          _grid = _cachedGrid.GetComponent<UIGrid>();

      _scrollview = brivovio.TBmonoBehaviour.SearchTrnasform<UIScrollView> (_panel.transform,"Scroll View");

      // コールバック
      SetUserCallback(new EventDelegate.Callback(InAnimeFinishedCallback),null);

      // テキスト設定
      UILabel lb_Explain = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform,"animation/Description/text");
      if( null != lb_Explain )
      {
        OutGameMessage.setLabelMessage(lb_Explain.gameObject,string.Empty,(ushort)2665);
      }
      // Title 利用可能なツリー一覧
      if( null != _cachedTitleBtn )
      {
        UILabel lb_Title = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_cachedTitleBtn, "button/text");
        if( null != lb_Title )
        {
          OutGameMessage.setLabelMessage(lb_Title.gameObject,string.Empty,(ushort)2666);
        }
      }
      
      // ボタン
      if( null != _backButton )
      {
        UILabel lb_btn = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_backButton.transform,"text");
        if( null != lb_btn)
        {
          OutGameMessage.setLabelMessage(lb_btn.gameObject,string.Empty,(ushort)3756);
        }
      }

      // 初期化

      _titleBtnLidat = new List<TitleBtnData>();
      _titleBtnLidat.Clear ();

      _opend = false;
    }

    // パネルを開く
    public void OpenWindow()
    {
      _opend = false;
      _panel.GetComponent<UIPanel>().alpha = 1;

      // コントロールブロッカー
      TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_panel.GetComponent<UIPanel>().depth - 1);
      Show(false,0);
    }
    
    // パネルを開ききった
    void InAnimeFinishedCallback()
    {
      _opend = true;
    }

    // Backボタンがクリックされた
    public void SetBackBtnCallback(ISimpleCallback callback)
    {
      _backButtonCallback = callback;
    }

    // ツリーのタイトルボタンがクリックされた
    public void SetTreeTitleCallback(UnityEngine.Events.UnityAction<int> action)
    {
      _TitleButtonCallback = action;
    }

       
    // パネルを閉じる
    public void CloseWindow()
    {
      TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
      // スクロールを初期位置に
      _scrollview.ResetPosition();
      Show(true,0);
    }

    // 既にのっけられている連続リザルトのタイトルボタンを切る
    public void ClearPrevTitleButton()
    {
      if (!_cachedGrid)
        return;
      // Destroy takes effect at frame end, so the children stay indexable during this loop and
      // childCount drops only later.
      for (int index = 0; index < _cachedGrid.childCount; ++index )
      {
        Transform child = _cachedGrid.GetChild(index);
        GameObject.Destroy(child.gameObject);
      }
    }
    public bool IsClearedTitleButton()
    {
      if (!_cachedGrid)
        return true;

      // Polled after ClearPrevTitleButton; a missing grid counts as cleared.
      return (_cachedGrid.childCount == 0);
    }
    public void PanelActive()
    {
      _panel.SetActive (true);
      // Active but fully transparent; OpenWindow sets alpha back to 1.
      _panel.GetComponent<UIPanel>().alpha = 0;
    }

    // 解放済みツリーのみでリストを生成
    public void InitializeTitleButton(int charId)
    {
      _titleBtnLidat.Clear();

      if (_cachedGrid && _cachedTitleBtn && _scrollview)
      {
                // A tree info row index is the tree id; row 0 is skipped.
                for (int index = 1; index < brivovio.TBsingleton<TBDBManager>.Instance._RewardTreeInfoTableAccessor.GetSize(); ++index)
                {
                    if (brivovio.TBsingleton<TBDBManager>.Instance._RewardTreeInfoTableAccessor.get_CharaId(index) == charId)
          {
            uint tree_id = (uint)index;
            // Trees the user does not have get no button.
            if (!(brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().treeData.HaveTree(tree_id)))
              continue;

            GameObject addGo = GameObject.Instantiate(_cachedTitleBtn.gameObject) as GameObject;

            addGo.transform.parent = _cachedGrid;
            addGo.SetActive (true);
            // The row index is appended so clones have distinct names.
            addGo.name = addGo.name + "_" + index.ToString ();

            addGo.transform.localPosition = new Vector3(0,0,0);
            addGo.transform.localScale = Vector3.one;

            _titleBtnLidat.Add (new TitleBtnData (addGo, index , charId , this));

          }
        }
      }

      // The panel is activated even when a lookup failed and no buttons were made.
      _panel.SetActive (true);
    }

    // パネルが全子供アクティブかどうか
    public bool CheckElementHierarchyActive()
    {
      // True when the grid is missing or empty.
      if (_cachedGrid)
      {
        for (int index = 0; index < _cachedGrid.childCount; ++index)
        {
          Transform child = _cachedGrid.GetChild(index);
          if (child.gameObject.activeInHierarchy == false)
            return false;
        }   
      }
      return true;
    }

    // リストの整列
    // グリッド設定で子供を並びかえる
    public void ScrollReposition()
    {
      // The grid lays out the new children first, then the scroll view goes back to its start.
      _grid.Reposition();
      _scrollview.ResetPosition();
    }


    // OnClickCallback
    #region クリックイベント
    void OnClickBackBtn()
    {
      if (_backButtonCallback != null)
      {
        _backButtonCallback.Excute();
      }
    }
    public void OnClickTitleBtn(int treeinfoId)
    {
      if (_TitleButtonCallback != null)
      {
        _TitleButtonCallback(treeinfoId);
      }
    }

    #endregion
  }
}
