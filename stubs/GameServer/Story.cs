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
            if (t == null || t.Count < 2)
            {
                episodes[1] = true;
                return episodes;
            }
            for (int r = 1; r < t.Count; r++)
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

        Reply TreeList(Call c)
        {
            if (Master.Get("RewardSquareIdTable") == null) throw Fail(10010001);   // ERROR_TREE_LIST_NOT_FOUND
            return Ok(new { tree_list = c.User.Trees });
        }

        /// <summary>
        /// A square opens when its parent is open (parent 0 is the root), the tree's character has
        /// the bond level of specialCondNum, and the items of ItemCondParam/ItemCondNum are held;
        /// the items are paid and the reward given.
        /// </summary>
        Reply TreeRelease(Call c)
        {
            var u = c.User;
            int treeId = c.Int("tree_id");
            int squareId = c.Int("square_id");
            var t = Master.Get("RewardSquareIdTable");
            if (t == null) throw Fail(10020002);   // ERROR_TREE_LIST_NOT_FOUND
            int row = -1;
            for (int r = 0; r < t.Count; r++)
            {
                if (t.Int(r, "treeId", -1) == treeId && t.Int(r, "squareId", -1) == squareId) row = r;
            }
            if (row < 0) throw Fail(10020002);
            if (u.Trees.Any(x => x.tree_id == treeId && x.square_id == squareId)) throw Fail(10020001);   // ERROR_SQUARE_RELEASE
            int parent = t.Int(row, "parentSquare", 0);
            if (parent != 0 && parent != squareId && !u.Trees.Any(x => x.tree_id == treeId && x.square_id == parent)) throw Fail(10020001);

            int bond = t.Int(row, "specialCondNum", 0);
            if (bond > 0)
            {
                var info = Master.Get("RewardTreeInfoTable");
                int infoRow = info != null && info.Has("uid") ? info.Find("uid", treeId) : treeId;
                int chara = info == null ? 0 : info.Int(infoRow, "CharaId", 0);
                var unit = u.Units.FirstOrDefault(x => x.unit_id == chara);
                if (unit == null || unit.tie_level < bond) throw Fail(10020001);
            }
            var cost = new List<KeyValuePair<int, int>>();
            for (int i = 0; ; i++)
            {
                int item = t.Int(row, "ItemCondParam", i, 0);
                if (item <= 0) break;
                cost.Add(new KeyValuePair<int, int>(item, t.Int(row, "ItemCondNum", i, 0)));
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
            if (reward.category_id != 0) AddReward(u, reward.category_id, reward.item_id, reward.item_num, c.Now);
            return Ok(
                new { user_info = UserInfo(u), tree_list = u.Trees, item_list = ItemList(u), story_list = StoryListOf(u), card_info = CardInfo(u) },
                new { reward_info = reward, unread_story = u.Stories.Count(s => s.Value == 0) });
        }
    }
}
