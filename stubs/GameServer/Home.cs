// Stand-in for the game server's home calls: presents, beginner missions, unit list, nickname and
// voice list.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        Reply PresentList(Call c)
        {
            return Ok(new { present_list = OpenPresents(c.User, c.Now) });
        }

        static List<PresentData> OpenPresents(UserState u, long now)
        {
            return u.Presents.Where(p => p.state == 0 && p.period >= now).ToList();
        }

        /// <summary>present_ids is a comma list of present ids; each one goes to the user's belongings.</summary>
        Reply PresentReceipt(Call c)
        {
            var u = c.User;
            var received = new List<object>();
            var newCards = new List<long>();
            foreach (var id in c.Longs("present_ids"))
            {
                var p = u.Presents.FirstOrDefault(x => x.id == (ulong)id && x.state == 0 && x.period >= c.Now);
                if (p == null) throw Fail(5020001);   // ERROR_FAILD
                if (p.category_id == CategoryCard && u.Cards.Count + p.item_num > u.CardHolder) continue;
                AddReward(u, p.category_id, p.item_id, p.item_num, c.Now, newCards);
                p.state = 1;
                received.Add(new { category_id = p.category_id, item_id = p.item_id, item_num = p.item_num });
            }
            u.Presents.RemoveAll(p => p.state == 1);
            return Ok(new
            {
                receipted_list = received,
                present_list = OpenPresents(u, c.Now),
                item_list = ItemList(u),
                cashpoint = Cashpoint(u),
                new_card_ids = newCards.Distinct().ToArray(),
                card_list = u.Cards,
            });
        }

        // ---- beginner missions ----

        /// <summary>The beginner mission ids: the rows of the beginner mission table after row 0, else 1..3.</summary>
        List<int> BeginnerMissions()
        {
            var t = Master.Get("BeginnerMissionParam");
            if (t == null || t.Count < 2) return new List<int> { 1, 2, 3 };
            return Enumerable.Range(1, t.Count - 1).ToList();
        }

        Reply BeginnerList(Call c)
        {
            return Ok(new { mission_list = c.User.Beginners.Values.ToList() });
        }

        /// <summary>Beginner missions are only achieved through manualachieve: no rule in the client tells what counts.</summary>
        Reply BeginnerManualAchieve(Call c)
        {
            BeginnerData b;
            if (!c.User.Beginners.TryGetValue(c.Int("mission_lid"), out b)) throw Fail(c.Code + 1);
            if (b.state != 0) throw Fail(c.Code + 2);   // ERROR_MISSION_ACHIEVED
            b.state = 1;
            b.value = (uint)BeginnerParam(b.mission_id, "targetValue", 1);
            return Ok(new { mission_list = c.User.Beginners.Values.ToList() });
        }

        int BeginnerParam(int missionId, string column, int def)
        {
            var t = Master.Get("BeginnerMissionParam");
            return t == null ? def : t.Int(missionId, column, def);
        }

        Reply BeginnerReceipt(Call c)
        {
            var u = c.User;
            var b = u.Beginners.Values.FirstOrDefault(x => x.id == c.ULong("mission_id"));
            if (b == null) throw Fail(c.Code + 1);
            if (b.state != 1) throw Fail(c.Code + 2);   // ERROR_MISSION_UNACHIEVED
            int category = BeginnerParam(b.mission_id, "rewardCategory", ItemStone);
            int item = BeginnerParam(b.mission_id, "rewardItem", ItemStone);
            int num = BeginnerParam(b.mission_id, "rewardNum", 10);
            AddReward(u, category, item, num, c.Now);
            b.state = 2;
            b.received_at = c.Now;
            return Ok(new
            {
                mission_list = u.Beginners.Values.ToList(),
                reward_info = new { category_id = category, item_id = item, item_num = num },
                item_list = ItemList(u),
                cashpoint = Cashpoint(u),
            });
        }

        // ---- units ----

        Reply UnitListApi(Call c)
        {
            return Ok(new { unit_list = c.User.Units });
        }

        Reply UnitChangeNickname(Call c)
        {
            var unit = c.User.FindUnit(c.ULong("unit_id"));
            if (unit == null) throw Fail(4020001);   // ERROR_UNIT_NOT_FOUND
            string nickname = c.Str("nickname").Trim();
            // The client never sends an empty name (Status.PushEnter puts the default one), so a
            // blank one is refused as well as a long one.
            if (nickname.Length == 0 || nickname.Length > NicknameMax) throw Fail(4020002);   // ERROR_UNIT_SET_NICKNAME
            unit.nickname = nickname;
            return Ok(new { unit_list = c.User.Units });
        }

        Reply VoiceListApi(Call c)
        {
            return Ok(new { voice_list = VoiceList(c.User, c.Int("unit_lid")) });
        }
    }
}
