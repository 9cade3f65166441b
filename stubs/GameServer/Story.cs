// Stand-in for the game server's reward tree and story calls.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>Episode ids (the scenario uid, else the row) and whether each is open from the start (main stories).</summary>
        Dictionary<int, bool> StoryEpisodes()
        {
            var episodes = new Dictionary<int, bool>();
            var t = Master.Get("Scnario");
            if (t == null || t.Count == 0)
            {
                episodes[1] = true;
                return episodes;
            }
            for (int r = 0; r < t.Count; r++)
            {
                episodes[t.Int(r, "uid", r)] = t.Int(r, "personal", 0) == 0;
            }
            return episodes;
        }

        Reply StoryList(Call c)
        {
            return Ok(new { story_list = StoryListOf(c.User) });
        }

        /// <summary>An open episode becomes read; the first read pays 5 stones.</summary>
        Reply StoryRead(Call c)
        {
            var u = c.User;
            int episode = c.Int("episode_id");
            int state;
            if (!u.Stories.TryGetValue(episode, out state)) throw Fail(11020001);   // ERROR_UPDATE_STATE
            var rewards = new List<RewardItem>();
            if (state == 0)
            {
                u.Stories[episode] = 1;
                var reward = new RewardItem { category_id = ItemStone, item_id = ItemStone, item_num = 5 };
                AddReward(u, reward.category_id, reward.item_id, reward.item_num, c.Now);
                rewards.Add(reward);
            }
            return Ok(new { story_list = StoryListOf(u), cashpoint = Cashpoint(u) }, new { reward_list = rewards });
        }

        /// <summary>
        /// The user's opened squares. A tree is the user's once its character (CharaId of the tree
        /// info row, the row being the tree id) is held; its root squares (type 1) count as opened.
        /// </summary>
        Reply TreeList(Call c)
        {
            if (Master.Get("RewardSquareIdTable") == null) throw Fail(10010001);   // ERROR_TREE_LIST_NOT_FOUND
            OpenTreeRoots(c.User);
            return Ok(new { tree_list = c.User.Trees });
        }

        void OpenTreeRoots(UserState u)
        {
            var info = Master.Get("RewardTreeInfoTable");
            var t = Master.Get("RewardSquareIdTable");
            if (info == null || t == null) return;
            for (int tree = 1; tree < info.Count; tree++)
            {
                int chara = info.Int(tree, "CharaId", 0);
                if (!u.Units.Any(x => x.unit_id == chara)) continue;
                for (int r = 1; r < t.Count; r++)
                {
                    if (t.Int(r, "treeId", -1) != tree || t.Int(r, "type", 0) != 1) continue;
                    int square = t.Int(r, "squareId", 0);
                    if (!u.Trees.Any(x => x.tree_id == tree && x.square_id == square)) u.Trees.Add(new TreeData { tree_id = tree, square_id = square });
                }
            }
        }

        /// <summary>
        /// A square opens as the client's RewardTreeData.CanOpen says: not a root (type 1), not yet
        /// open, its parent open or a root, and its releaseCondition met (0 none, 1 items, 2 items
        /// and bond, 3 bond; bond = the tree character's tie level reaching specialCondNum). The
        /// items of ItemCondParam/ItemCondNum are paid and the reward given.
        /// </summary>
        Reply TreeRelease(Call c)
        {
            var u = c.User;
            int treeId = c.Int("tree_id");
            int squareId = c.Int("square_id");
            var t = Master.Get("RewardSquareIdTable");
            if (t == null) throw Fail(10020002);   // ERROR_TREE_LIST_NOT_FOUND
            OpenTreeRoots(u);
            int row = FindSquare(t, treeId, squareId);
            if (row < 1) throw Fail(10020002);
            if (t.Int(row, "type", 0) == 1 || IsOpen(u, treeId, squareId)) throw Fail(10020001);   // ERROR_SQUARE_RELEASE
            int parent = t.Int(row, "parentSquare", 0);
            int parentRow = FindSquare(t, treeId, parent);
            if (!(parentRow >= 1 && t.Int(parentRow, "type", 0) == 1) && !IsOpen(u, treeId, parent)) throw Fail(10020001);

            int condition = t.Int(row, "releaseCondition", 0);
            if (condition < 0 || condition > 3) throw Fail(10020001);
            if (condition == 2 || condition == 3)
            {
                var info = Master.Get("RewardTreeInfoTable");
                int chara = info == null ? 0 : info.Int(treeId, "CharaId", 0);
                var unit = u.Units.FirstOrDefault(x => x.unit_id == chara);
                if ((unit == null ? 0 : unit.tie_level) < t.Int(row, "specialCondNum", 0)) throw Fail(10020001);
            }
            var cost = new List<KeyValuePair<int, int>>();
            if (condition == 1 || condition == 2)
            {
                for (int i = 0; i < 4; i++)
                {
                    int item = t.Int(row, "ItemCondParam", i, 0);
                    if (item != 0) cost.Add(new KeyValuePair<int, int>(item, t.Int(row, "ItemCondNum", i, 0)));
                }
            }
            if (cost.Any(kv => u.ItemNum(kv.Key) < kv.Value)) throw Fail(10020001);
            foreach (var kv in cost) PayItem(u, kv.Key, kv.Value);

            u.Trees.Add(new TreeData { tree_id = treeId, square_id = squareId });
            var reward = new RewardItem
            {
                category_id = t.Int(row, "rewardItemCategory", 0),
                item_id = t.Int(row, "rewardItemType", 0),
                item_num = t.Int(row, "rewardItemNum", 0),
            };
            int rewardId = reward.item_id;
            var scenario = Master.Get("Scnario");
            if (reward.category_id == CategoryStory && scenario != null) rewardId = scenario.Int(rewardId, "uid", rewardId);   // a story is given as its Scnario row
            if (reward.category_id != 0) AddReward(u, reward.category_id, rewardId, reward.item_num, c.Now);
            return Ok(
                new { user_info = UserInfo(u), tree_list = u.Trees, item_list = ItemList(u), story_list = StoryListOf(u), card_info = CardInfo(u) },
                new { reward_info = reward, unread_story = u.Stories.Count(s => s.Value == 0) });
        }

        static int FindSquare(MasterData.Table t, int treeId, int squareId)
        {
            for (int r = 1; r < t.Count; r++)
            {
                if (t.Int(r, "treeId", -1) == treeId && t.Int(r, "squareId", -1) == squareId) return r;
            }
            return -1;
        }

        static bool IsOpen(UserState u, int treeId, int squareId)
        {
            return u.Trees.Any(x => x.tree_id == treeId && x.square_id == squareId);
        }
    }
}
