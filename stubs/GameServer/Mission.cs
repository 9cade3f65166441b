// Stand-in for the game server's mission, party, song and nursing calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        const ulong NormalMissionId = 1;

        /// <summary>Know tasks: the rows of the know table after row 0 (three at most), else 1..3.</summary>
        List<int> KnowLids()
        {
            var t = Master.Get("KnowParam");
            if (t == null || t.Count < 2) return new List<int> { 1, 2, 3 };
            return Enumerable.Range(1, Math.Min(3, t.Count - 1)).ToList();
        }

        int KnowParam(int lid, string column, int def)
        {
            var t = Master.Get("KnowParam");
            return t == null ? def : t.Int(lid, column, def);
        }

        Reply MissionInfo(Call c)
        {
            var ev = HeldEvent(c.Now);
            TutorialStep(c.User, 1);   // Start: its guide leads to mission select
            return Ok(new
            {
                normal_mission = new
                {
                    id = NormalMissionId,
                    mission_lid = 1,
                    start_date = 0L,
                    end_date = 0L,
                    know_list = c.User.Knows.Values.ToList(),
                },
                // With no event held the id is 0, and the client hides the event page.
                event_mission = ev == null ? (object)new { id = 0UL } : EventInfo(ev, c.User),
            });
        }

        EventMission HeldEvent(long now)
        {
            var ev = Operation.event_mission;
            return ev != null && ev.start_date <= now && now < ev.end_date ? ev : null;
        }

        /// <summary>The event with the user's total and the score of the first reward not reached yet (0 when all are).</summary>
        object EventInfo(EventMission ev, UserState u)
        {
            var next = ev.reward_list.FirstOrDefault(r => r.target_score > u.EventScore);
            return new
            {
                ev.id, ev.difficulty_lid, new_chars_count = 0, unread_event_story_count = 0, ev.banner_file, detail_url = BaseUrl + ev.detail_url, ev.reward_message_id,
                total_score = u.EventScore, next_reward_score = next == null ? 0 : next.target_score, ev.start_date, ev.end_date,
                reward_list = ev.reward_list.Select((r, i) => new { r.target_score, r.category_lid, r.item_lid, r.item_num, acquired = u.EventRewards.Contains(i) ? 1 : 0 }),
            };
        }

        Reply MissionStartNormal(Call c)
        {
            var u = c.User;
            int party = c.Int("party_id");
            int difficulty = c.Int("difficulty");
            c.Int("mission_type");
            if (!u.Parties.ContainsKey(party) || c.ULong("mission_id") != NormalMissionId) throw Fail(c.Code + 9001);
            return StartMission(c, party, difficulty, false);
        }

        /// <summary>Pays the difficulty's AP and opens a result id; a word of the mission word table is dealt.</summary>
        Reply StartMission(Call c, int party, int difficulty, bool isEvent)
        {
            var u = c.User;
            var table = Master.Get("DifficultyTable");
            int cost = table == null ? 10 : table.Int(difficulty, "ap", 10);
            if (u.Ap < cost) throw Fail(isEvent ? 9050002 : 9020001);   // ERROR_COST_SHORTAGE, ERROR_AP_LACK
            if (u.Ap >= MaxAp(u)) u.ApUpdatedAt = c.Now;
            u.Ap -= cost;
            u.ResultId = _nextResultId++;
            u.ResultIsEvent = isEvent;
            u.ResultParty = party;
            var words = Master.Get("MissionWordParam");
            int wordId = words == null || words.Count == 0 ? 0 : _random.Next(words.Count);
            return Ok(new
            {
                result_id = u.ResultId,
                word_id = wordId,
                add_time = 0,
                user_info = UserInfo(u),
                item_list = ItemList(u),
            });
        }

        /// <summary>
        /// Pays from the score: user exp score/100 (at least 1), souls score/10, bond exp
        /// score/1000 (at least 1) to each party member, who also gets dirtier by 10.
        /// </summary>
        Reply MissionEndNormal(Call c)
        {
            var u = c.User;
            int score = c.Int("score");
            c.Str("log_data");
            if (u.ResultId == 0 || c.ULong("result_id") != u.ResultId || u.ResultIsEvent || score < 0) throw Fail(c.Code + 9001);
            int soul = EndMission(u, score);
            TutorialStep(u, 2);   // InGame: the tutorial's mission ended
            return Ok(
                new { user_info = UserInfo(u), unit_list = u.Units, item_list = ItemList(u) },
                new { soul = soul, reward_item_list = new object[0], reward_episode_list = new int[0] });
        }

        /// <summary>Closes the result id and pays for the score; returns the souls paid.</summary>
        int EndMission(UserState u, int score)
        {
            u.ResultId = 0;
            u.PlayCount++;
            AddUserExp(u, Math.Max(1, score / 100));
            int soul = score / 10;
            AddItem(u, ItemSoul, soul);
            ulong[] members;
            u.Parties.TryGetValue(u.ResultParty, out members);
            foreach (var id in members ?? new ulong[0])
            {
                var unit = id == 0 ? null : u.FindUnit(id);
                if (unit == null) continue;
                unit.use_count++;
                AddTieExp(unit, Math.Max(1, score / 1000));
                unit.dirt_value = Math.Min(100, unit.dirt_value + 10);
                unit.dirt_data = "{}";   // as the restore: the client lays out the raised dirt anew
            }
            foreach (var k in u.Knows.Values)
            {
                k.progress = Math.Max(k.progress, score);
                if (k.state == 0 && k.progress >= KnowParam(k.know_lid, "target_value", 1000 * k.know_lid)) k.state = 1;
            }
            return soul;
        }

        /// <summary>The held event only, at its own difficulty.</summary>
        Reply MissionStartEvent(Call c)
        {
            var u = c.User;
            int party = c.Int("party_id");
            ulong id = c.ULong("mission_id");
            if (!u.Parties.ContainsKey(party)) throw Fail(c.Code + 9001);
            var ev = HeldEvent(c.Now);
            if (ev == null || ev.id != id) throw Fail(9050003);   // ERROR_EXPIRED_MISSION
            return StartMission(c, party, ev.difficulty_lid, true);
        }

        /// <summary>As a normal end; the score adds to the event's total, and each reward it reaches is paid once.</summary>
        Reply MissionEndEvent(Call c)
        {
            var u = c.User;
            int score = c.Int("score");
            c.Str("log_data");
            if (u.ResultId == 0 || c.ULong("result_id") != u.ResultId || !u.ResultIsEvent || score < 0) throw Fail(9060001);   // ERROR_END_MISSION
            int soul = EndMission(u, score);
            var paid = new List<EventReward>();
            var ev = Operation.event_mission;
            u.EventScore += score;
            for (int i = 0; ev != null && i < ev.reward_list.Count; i++)
            {
                var r = ev.reward_list[i];
                if (r.target_score > u.EventScore || !u.EventRewards.Add(i)) continue;
                AddReward(u, r.category_lid, r.item_lid, r.item_num, c.Now);
                paid.Add(r);
            }
            return Ok(
                new { user_info = UserInfo(u), unit_list = u.Units, item_list = ItemList(u) },
                new { soul = soul, reward_list = new object[0], event_reward_list = paid, reward_episode_list = new int[0] });
        }

        /// <summary>A know task in state 1 pays one of its reward item (rewardItem; stones go to the free cash) and goes to state 2.</summary>
        Reply KnowReceipt(Call c)
        {
            var u = c.User;
            var k = u.Knows.Values.FirstOrDefault(x => x.id == c.ULong("know_id"));
            if (k == null || k.state != 1) throw Fail(c.Code + 9001);
            k.state = 2;
            AddReward(u, CategoryItem, KnowParam(k.know_lid, "rewardItem", ItemStone), 1, c.Now);
            return Ok(new { know_list = u.Knows.Values.ToList(), cashpoint = Cashpoint(u) });
        }

        Reply SongList(Call c)
        {
            return Ok(new { song_list = c.User.Songs.ToList() });
        }

        Reply PartyOrganization(Call c)
        {
            var u = c.User;
            int party = c.Int("party_id");
            var ids = c.Longs("unit_ids");
            if (party < 0 || party > 4 || ids.Length == 0) throw Fail(8020001);
            var members = new ulong[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] < 0 || (ids[i] != 0 && u.FindUnit((ulong)ids[i]) == null)) throw Fail(8020001);
                members[i] = (ulong)ids[i];
            }
            if (members.All(m => m == 0)) throw Fail(8020001);   // ERROR_ORGANIZATION
            u.Parties[party] = members;
            return Ok(new { party_list = PartyList(u) });
        }

        // ---- nursing ----

        /// <summary>
        /// Lowers the dirt to the value sent and pays AP (common key 2; none in the tutorial). A
        /// care that cleans fully from 50 or more is great. Bond exp is half the dirt removed plus
        /// 10 (20 when great); a cancelled care only gets the half. Every third full care of a unit
        /// brings a thanks reward from the nursing reward table.
        /// </summary>
        Reply NursingCare(Call c)
        {
            var u = c.User;
            var unit = u.FindUnit(c.ULong("unit_id"));
            if (unit == null) throw Fail(7020000);   // ERROR_UNIT_NOT_FOUND
            bool cancel = c.Int("is_break") != 0;
            bool tutorial = c.Form.ContainsKey("is_tutorial") && c.Int("is_tutorial") != 0;
            int value = c.Int("dirt_value");
            string data = c.Str("dirt_data");
            int cost = tutorial ? 0 : CommonKey(2, 10);
            if (u.Ap < cost) throw Fail(7020001);   // ERROR_AP_LACK
            if (u.Ap >= MaxAp(u)) u.ApUpdatedAt = c.Now;
            u.Ap -= cost;

            int before = unit.dirt_value;
            unit.dirt_value = Math.Max(0, Math.Min(before, value));
            unit.dirt_data = data;
            int cleaned = before - unit.dirt_value;
            bool great = !cancel && unit.dirt_value == 0 && before >= 50;
            int tieExp = cleaned / 2 + (cancel ? 0 : great ? 20 : 10);
            AddTieExp(unit, tieExp);
            u.NursingCount++;
            if (tutorial) TutorialStep(u, 3);   // Home: the tutorial's care, then its Home button

            object thankTime = null;
            if (!cancel && unit.dirt_value == 0)
            {
                int cares;
                u.CareCounts.TryGetValue(unit.id, out cares);
                u.CareCounts[unit.id] = ++cares;
                if (cares % 3 == 0) thankTime = ThankTime(u, unit, cares / 3, c.Now);
            }
            return Ok(new
            {
                success = great ? 1 : 0,
                tie_exp = tieExp,
                user_info = UserInfo(u),
                unit_list = u.Units,
                item_list = ItemList(u),
                thank_time = thankTime,
            });
        }

        /// <summary>The n-th nursing reward row of this character, with its reward paid.</summary>
        object ThankTime(UserState u, UnitData unit, int n, long now)
        {
            var t = Master.Get("NursingReward");
            if (t == null) return null;
            int seen = 0;
            for (int r = 1; r < t.Count; r++)
            {
                if (t.Int(r, "character", -1) != unit.unit_id || ++seen != n) continue;
                var reward = new RewardItem
                {
                    category_id = t.Int(r, "item_category", CategoryItem),
                    item_id = t.Int(r, "item_id", ItemSoul),
                    item_num = t.Int(r, "item_num", 100),
                };
                AddReward(u, reward.category_id, reward.item_id, reward.item_num, now);
                return new { reward_id = r, reward_item_list = new[] { reward } };
            }
            return null;
        }

        /// <summary>The copy brush restores a unit in its dirty form (dirt at threshold 5) to clean.</summary>
        Reply NursingRestore(Call c)
        {
            var u = c.User;
            var unit = u.FindUnit(c.ULong("unit_id"));
            if (unit == null) throw Fail(7030000);
            var dirt = Master.Get("DirtParam");
            if (unit.dirt_value < (dirt == null ? 90 : dirt.Int(5, "threshold", 90))) throw Fail(7030002);   // ERROR_UNIT_RESTORE
            if (!PayItem(u, ItemCopyBrush, 1)) throw Fail(7030001);   // ERROR_COPY_BRUSH_LACK
            unit.dirt_value = 0;
            unit.dirt_data = "{}";
            return Ok(new { user_info = UserInfo(u), unit_list = u.Units, item_list = ItemList(u) });
        }
    }
}
