/*
 * Shows an event's reward list in a scrolling window. Create looks up the window's controls and
 * fills its fixed texts. SetRewardList stores the rewards and collects the distinct thumbnail
 * atlas ids of card rewards. CreateRewardList clones a row template for each reward, filling its
 * icon, name, target score and received mark, and with five or more rewards moves the scroll bar
 * according to how many were received. Hiding the window destroys the rows again.
 */
using System.Collections.Generic;
using brivovio;
using Caltenex;
using UnityEngine;

namespace UI
{
    //==========================================================================================>
    // イベント報酬の一覧ウィンドウ
    //==========================================================================================>
    public class EventRewardWindow : PanelBase
    {
        //報酬状態（獲得済み）
        private const int REWARD_RECEIVED = 1;

        //リストID
        private List<Caltenex.WebNetwork.NwoEventMissionRewardData> _rewardList;

        //カードアセットID
        private List<int> _cardAssetBundleList;
        /// <summary>
        /// Distinct thumbnail atlas ids of the card rewards in the current list, rebuilt by each
        /// SetRewardList call; CreateRewardList fetches these atlases from AssetBundleFileManager.
        /// </summary>
        public List<int> CardAssetBundleList { get { return _cardAssetBundleList; } }

        //コンポーネント
        private UIButton _closeButton;  //閉じるボタン
        private UIScrollView _scrollView;   //スクロールするView
        private UIScrollBar _scrollBar; //上部のスクロールバー
        private UIGrid _grid;               //レイアウトアウトするGrid
        private GameObject _rewardBase;     //一覧に生成するゲームオブジェクト

        /// <summary>
        /// Message shown under each row with the target score; 0 means no such text.
        /// </summary>
        private ushort _messageId;

        //==========================================================================================>
        // コンポーネントを取得
        //==========================================================================================>
        public override void Create(GameObject go)
        {
            // The base class must run first, since the lookups below start from _panel.
            base.Create(go);

            //カードアセットを格納するリスト
            _cardAssetBundleList = new List<int>();

            //コンポーネントの取得
            GameObject g = TBmonoBehaviour.SearchAssignPass(_panel.transform, "GameObject");
            _closeButton = TBmonoBehaviour.SearchAssignPass<UIButton>(g.transform, "close");
            _scrollView = TBmonoBehaviour.SearchAssignPass<UIScrollView>(g.transform, "Hosyu_List/Scroll View");
            _scrollBar = TBmonoBehaviour.SearchAssignPass<UIScrollBar>(g.transform, "Hosyu_List/Scroll Bar");
            // The grid and the row template are searched under the scroll view, not under the
            // panel's root object.
            _grid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_scrollView.transform, "Grid");
            _rewardBase = TBmonoBehaviour.SearchAssignPass(_scrollView.transform, "reward");

            //テキスト表示
            OutGameMessage.setMsgData(g, "close/text", MessageTable.ID.CHOUSEN_COMMON_00007);
            OutGameMessage.setMsgData(g, "Description/text", MessageTable.ID.event_reward_txt_00); //【ランキング条件達成で獲得おレアアイテム】
            OutGameMessage.setMsgData(g, "Tab/tab_01/txt_tab", MessageTable.ID.reward_head_00);   //報酬名
            // Set on the template before any row is cloned, so each copy made by CreateRewardList
            // carries this text.
            OutGameMessage.setMsgData(g, "Hosyu_List/Scroll View/reward/count/point/text", MessageTable.ID.reward_head_00);  //取得条件のテキスト
        }

        //==========================================================================================>
        // 破棄
        //==========================================================================================>
        public override void Destroy()
        {
            // Create must have run first, since the asset id list is only created there.
            _cardAssetBundleList.Clear();
            _rewardList = null;
            base.Destroy();
        }


        //==========================================================================================>
        // たまに処理
        //==========================================================================================>
        public override void Update()
        {
            base.Update();
        }

        //==========================================================================================>
        // 画面表示
        //==========================================================================================>
        public override void Show(bool hide = false, int option = 0)
        {
            base.Show(hide, option);

            //音再生
            if (!hide)
            {
                //リスト・ランキングウィンドウを開く
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundFile.SE_WINDOW_OPEN);

                // The dimming plays one depth below this panel so it sits behind the window.
                UIPanel panel = _panel.GetComponent<UIPanel>();
                TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(panel.depth - 1);
            }
            else
            {
                //リスト・ランキングウィンドウを閉じる
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundFile.SE_WINDOW_BACK);

                // Closing also destroys the rows, so the list stays empty until CreateRewardList
                // runs again.
                TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();

                //終了時にグリッド内の子を破壊
                DestroyGridChild();
            }
        }

        //==========================================================================================>
        // グリッド内の子を破壊（初期化する）
        //==========================================================================================>
        void DestroyGridChild()
        {
            List<Transform> list = _grid.GetChildList();
            for (int i = 0; i < list.Count; i++)
            {
                // Unity destroys objects only at the end of the frame, so each row is first
                // detached and removed from the grid to keep it out of layouts done earlier in
                // that frame.
                list[i].parent = null;
                _grid.RemoveChild(list[i]);
                Object.Destroy(list[i].gameObject);
            }
            list.Clear();
        }

        //==========================================================================================>
        // 閉じるボタンイベントのセット
        //==========================================================================================>
        public void SetCallback(EventDelegate.Callback callback)
        {
            // Set replaces any earlier close handler instead of adding a second one.
            EventDelegate.Set(_closeButton.onClick, callback);
        }

        //==========================================================================================>
        // 閉じるボタンを押せるか
        //==========================================================================================>
        public void SetCloseBtnEnabled(bool active)
        {
            _closeButton.enabled = active;
        }

        //==========================================================================================>
        // 報酬リストをセットする
        //==========================================================================================>
        public void SetRewardList(List<Caltenex.WebNetwork.NwoEventMissionRewardData> reward_list,ushort messageId )
        {
            // Old data is cleared first, so a null list leaves no rewards and no atlas ids;
            // CreateRewardList must not run in that state because it reads _rewardList.Count.
            _cardAssetBundleList.Clear();
            _rewardList = null;

            if (reward_list == null)
            {
                return;
            }

            //IDをセットする
            _rewardList = reward_list;

            // The message id is only stored for a non-null list; with a null list the earlier
            // value stays.
            _messageId = messageId;

            //カードのアセットだけ予約しておく
            for (int i = 0; i < _rewardList.Count; i++)
            {
                //報酬の種類で条件分岐
                switch (_rewardList[i].category_lid)
                {
                    case (int)WebNetwork.ConstValue.RewardCategory.CARD:
                        {
                            //アトラスのアセットIDを取得
                            int asset_id =
                            TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_thumbAtlas(_rewardList[i].item_lid);

                            // Several card rewards can share an atlas, so each id is added once:
                            // three cards on two atlases give two entries.
                            if (_cardAssetBundleList.Contains(asset_id) == false)
                            {
                                _cardAssetBundleList.Add(asset_id);
                            }
                            break;
                        }
                }
            }
        }

        //==========================================================================================>
        // ランキング一覧リストを作る
        //==========================================================================================>
        public void CreateRewardList()
        {
            // Number of received rewards, used after the loop to place the scroll bar.
            int acquired_count = 0;
            //報酬リストを表示する
            for (int i = 0; i < _rewardList.Count; i++)
            {
                //報酬リスト内のオブジェクトを生成して、位置などを再計算する
                GameObject reward_obj = GameObject.Instantiate(_rewardBase) as GameObject;

                reward_obj.SetActive(true);
                // Passing false keeps the template's local position, rotation and scale under the
                // grid instead of its world placement.
                reward_obj.transform.SetParent(_grid.transform, false);

                //報酬データを取得
                var reward_data = _rewardList[i];
                // Stays empty for categories not listed below, so such a row shows no name and
                // keeps the template's icon.
                string item_name = string.Empty;
                
                UISprite item_icon = TBmonoBehaviour.SearchAssignPass<UISprite>(reward_obj.transform, "icon"); //アイテムのアイコン
                //報酬の種類で条件分岐
                switch (reward_data.category_lid)
                {
                    //------------------------------
                    // アイテム
                    //------------------------------
                    case (int)WebNetwork.ConstValue.RewardCategory.BOMB:
                    case (int)WebNetwork.ConstValue.RewardCategory.PETAL:
                    case (int)WebNetwork.ConstValue.RewardCategory.GOD_PETAL:
                    case (int)WebNetwork.ConstValue.RewardCategory.MOON:
                    case (int)WebNetwork.ConstValue.RewardCategory.SUN:
                    case (int)WebNetwork.ConstValue.RewardCategory.VITAMIN_F:
                    case (int)WebNetwork.ConstValue.RewardCategory.VITAMIN_D:
                        {
                            // The item name from the table is wrapped with the count, which "#,0"
                            // formats with group separators, e.g. 12345 becomes 12,345 under a
                            // culture that uses commas.
                            item_name = OutGameMessage.getMsgData(
                                (int)TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_name(reward_data.item_lid));
                            //報酬ラベル
                            item_name = OutGameMessage.getMsgData(MessageTable.ID.REWARD_HEAD_02, item_name, reward_data.item_num.ToString("#,0"));

                            //アイコン
                            item_icon.spriteName =
                            TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(reward_data.item_lid);
                            break;
                        }

                    //------------------------------
                    // シナリオ
                    //------------------------------
                    case (int)WebNetwork.ConstValue.RewardCategory.SCENARIO:
                        {
                            // Scenario rewards show only the title, with no count, and a fixed
                            // icon sprite.
                            item_name = OutGameMessage.getMsgData(
                                (int)TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_title(reward_data.item_lid));
                            //アイコン
                            item_icon.spriteName = "icn_item_027";

                            break;
                        }

                    //------------------------------
                    // カード
                    //------------------------------
                    case (int)WebNetwork.ConstValue.RewardCategory.CARD:
                        {
                            item_name = OutGameMessage.getMsgData(
                                (int)TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_name(reward_data.item_lid));
                            //報酬ラベル
                            item_name = OutGameMessage.getMsgData(MessageTable.ID.REWARD_HEAD_02, item_name, reward_data.item_num.ToString("#,0"));

                            //アトラスを取得
                            int asset_id =
                            TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_thumbAtlas(reward_data.item_lid);
                            // The atlas is fetched, not loaded, so the ids collected by
                            // SetRewardList need to be loaded before this runs.
                            GameObject atlas_object = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(asset_id, false);

                            //UIAtlasを取得
                            UIAtlas atlas = atlas_object.GetComponent<UIAtlas>();
                            //リソースのあるUIAtlasを直接指定する
                            item_icon.atlas = atlas;

                            //カードのImageを取得
                            item_icon.spriteName =
                                SpriteNameUtility.GetCardThumbnailName(reward_data.item_lid);

                            break;
                        }
                }

                //受け取り済みかしらん！
                //受け取り済みなら、獲得済みを表示する
                if (reward_data.acquired == REWARD_RECEIVED)
                {
                    // Only rows whose acquired value equals REWARD_RECEIVED show the mark and add
                    // to the received count.
                    GameObject complete = TBmonoBehaviour.SearchAssignPass(reward_obj.transform, "complete");
                    complete.SetActive(true);
                    acquired_count++;
                }

                //アイテム名称
                UILabel label = TBmonoBehaviour.SearchAssignPass<UILabel>(reward_obj.transform, "item_name");
                label.text = item_name;
                //この報酬を取得するためにスコアはどうなってる？
                OutGameMessage.setMsgData(reward_obj, "count", MessageTable.ID.event_ranking_point_01, reward_data.target_score.ToString("#,0"));
                // The bottom text uses the id passed to SetRewardList and keeps the template's
                // text when that id is 0.
                if (_messageId != 0)
                {
                    //下部に出てくるテキスト
                    OutGameMessage.setMsgData(reward_obj, "text", _messageId, reward_data.target_score.ToString("#,0"));
                }
            }
            //配置を再計算させる
            _grid.Reposition();

            //取得済みランキング数が５で、大表示サイズになり、
            //スクロールバーの操作を可能にする.
            if (_rewardList.Count >= 5)
            {
                // max is the number of rows past the first five; the received count is capped at
                // it. Example: 8 rewards with 6 received give max 3 and a count of 3.
                int max = _rewardList.Count - 5;
                //スクロール最大値に収める
                if (max < acquired_count)
                {
                    acquired_count = max;
                }

                UIPanel panel = _scrollView.GetComponent<UIPanel>(); //ドラッグ情報
                float move_amount = _scrollView.gameObject.transform.localPosition.y + panel.clipOffset.y; //移動量を計算, ScrollViewの座標 + ドラッグ量
                // Example: with the capped count 3, a cell height of 100 and a move amount of 0,
                // run is 300.
                float run = acquired_count * _grid.cellHeight + move_amount; //走行距離
                // Scroll distance of the rows past the first five; with the same example it is
                // 300, so the bar is set to 300 / 300 = 1. With exactly five rewards it is 0 and
                // the bar is left alone.
                float splash = max * _grid.cellHeight; //飛沫

                //スクロールバーを更新する
                if (splash > 0)
                {
                    _scrollBar.value = run / splash; //走行 / 飛沫 = スクロールバーの値
                }
            }
        }
    }
}
