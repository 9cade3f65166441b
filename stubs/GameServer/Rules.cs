// Stand-in for the game server's shared rules: AP, levels, rewards, the new user's state, and the
// reply fragments (user_info, item_list, ...) that several calls share.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        // Item ids that the client code names: 1 soul (mirrored into soulNum), 2 stones,
        // 4 copy brush, 5-7 AP items, 10-12 card grow items, 14 card slot key.
        const int ItemSoul = 1;
        const int ItemStone = 2;
        const int ItemCoin = 3;
        const int ItemCopyBrush = 4;
        const int ItemSlotKey = 14;
        static readonly int[] GrowItems = { 10, 11, 12 };

        // Reward categories as the present, tree and recovery code reads them.
        const int CategoryUnit = 1;
        const int CategoryItem = 4;
        const int CategoryVoice = 10;
        const int CategoryStory = 12;
        const int CategoryCard = 14;
        const int CategoryAp = 15;
        const int CategorySong = 17;

        /// <summary>_commonKeyValueTableAccessor.get_value(key).</summary>
        int CommonKey(int key, int def)
        {
            var t = Master.Get("CommonKeyValueTable");
            return t == null ? def : t.Int(key, "value", def);
        }

        /// <summary>
        /// The tutorial's progress as ClearTutorial saves it (1 to 4), learnt from the calls the
        /// tutorial makes at its checkpoints: each moves it on from the checkpoint before only.
        /// </summary>
        static void TutorialStep(UserState u, int reached)
        {
            if (u.TutorialProgress == reached - 1) u.TutorialProgress = reached;
        }

        int MaxAp(UserState u)
        {
            var t = Master.Get("UserExpTable");
            int ap = 50;
            if (t != null)
            {
                int row = t.Has("level") ? t.Find("level", u.Level) : u.Level;
                ap = t.Int(row, "ap", ap);
            }
            return ap + u.ApPlus;
        }

        /// <summary>Adds the AP recovered since ap_updated_at, one point per common key 0 seconds.</summary>
        void SettleAp(UserState u, long now)
        {
            int max = MaxAp(u);
            if (u.Ap >= max)
            {
                u.ApUpdatedAt = now;
                return;
            }
            int per = Math.Max(1, CommonKey(0, 300));
            long gained = (now - u.ApUpdatedAt) / per;
            if (gained <= 0) return;
            u.Ap = (int)Math.Min(max, u.Ap + gained);
            u.ApUpdatedAt = u.Ap >= max ? now : u.ApUpdatedAt + gained * per;
        }

        /// <summary>Exp is the running total; the level is the highest row of the user exp table reached.</summary>
        void AddUserExp(UserState u, int exp)
        {
            u.Exp += exp;
            var t = Master.Get("UserExpTable");
            if (t == null)
            {
                while (u.Exp >= u.Level * 100) u.Level++;
                return;
            }
            for (int r = 0; r < t.Count; r++)
            {
                int need = t.Int(r, "exp", int.MaxValue);
                int level = t.Int(r, "level", r);
                if (need <= u.Exp && level > u.Level) u.Level = level;
            }
        }

        /// <summary>The bond level for a bond exp total, read as CharacterUtility.KizunaToLv reads the table.</summary>
        int TieLevel(int tieExp)
        {
            var t = Master.Get("CharacterExpTable");
            if (t == null || t.Count == 0)
            {
                return Math.Min(10, tieExp / 100);
            }
            int lv = t.Count;
            for (int i = 0; i < t.Count; i++)
            {
                if (t.Int(i, "exp", 0) > tieExp)
                {
                    lv = i;
                    break;
                }
            }
            return lv == 0 ? 0 : t.Int(lv - 1, "level", lv - 1);
        }

        void AddTieExp(UnitData unit, int exp)
        {
            unit.tie_exp += exp;
            unit.tie_level = TieLevel(unit.tie_exp);
        }

        int StockLimit(int itemId)
        {
            var t = Master.Get("ItemParam");
            return t == null ? 9999 : t.Int(itemId, "stockLimit", 9999);
        }

        void AddItem(UserState u, int itemId, int num)
        {
            long total = (long)u.ItemNum(itemId) + num;
            u.Items[itemId] = (int)Math.Max(0, Math.Min(StockLimit(itemId), total));
        }

        /// <summary>Stones are paid from the free ones first.</summary>
        static bool PayStones(UserState u, int cost)
        {
            if (u.FreeCash + u.PaidCash < cost) return false;
            int free = Math.Min(u.FreeCash, cost);
            u.FreeCash -= free;
            u.PaidCash -= cost - free;
            return true;
        }

        static bool PayItem(UserState u, int itemId, int num)
        {
            if (u.ItemNum(itemId) < num) return false;
            u.Items[itemId] = u.ItemNum(itemId) - num;
            return true;
        }

        /// <summary>Card master ids: the rows of the card table after row 0, else 1..10.</summary>
        List<int> CardLids()
        {
            var t = Master.Get("CardParam");
            if (t == null || t.Count < 2) return Enumerable.Range(1, 10).ToList();
            return Enumerable.Range(1, t.Count - 1).ToList();
        }

        int CardRarity(int lid)
        {
            var t = Master.Get("CardParam");
            return t == null ? 1 + (lid - 1) % 4 : t.Int(lid, "rarity", 1);
        }

        CardData AddCard(UserState u, int lid, long now)
        {
            var card = new CardData { id = u.NextCardId++, card_id = lid, created_at = (int)now };
            u.Cards.Add(card);
            u.NewCardIds.Add(card.id);
            return card;
        }

        UnitData AddUnit(UserState u, int unitId)
        {
            var unit = new UnitData
            {
                id = (ulong)unitId,
                unit_id = unitId,
                deck = new long[] { 0, 0, -1, -1, -1 },
                dirt_value = 30,
            };
            unit.tie_level = TieLevel(0);
            u.Units.Add(unit);
            return unit;
        }

        /// <summary>Applies one reward of any category; stones (item 2) go to the free stones.</summary>
        void AddReward(UserState u, int category, int itemId, int num, long now, List<long> newCards = null)
        {
            switch (category)
            {
                case CategoryUnit:
                    if (u.FindUnit((ulong)itemId) == null) AddUnit(u, itemId);
                    break;
                case CategoryCard:
                    for (int i = 0; i < num; i++)
                    {
                        var card = AddCard(u, itemId, now);
                        if (newCards != null) newCards.Add(card.card_id);
                    }
                    break;
                case CategoryVoice:
                    u.Voices.Add(itemId);
                    break;
                case CategoryStory:
                    if (!u.Stories.ContainsKey(itemId)) u.Stories[itemId] = 0;
                    break;
                case CategoryAp:
                    u.Ap += num;
                    break;
                case CategorySong:
                    u.Songs.Add(itemId);
                    break;
                default:
                    if (itemId == ItemStone) u.FreeCash += num;
                    else AddItem(u, itemId, num);
                    break;
            }
        }

        void AddPresent(UserState u, int category, int itemId, int num, string message, long now)
        {
            u.Presents.Add(new PresentData
            {
                id = u.NextPresentId++,
                category_id = category,
                item_id = itemId,
                item_num = num,
                message = message,
                period = now + 30L * 24 * 3600,
                created_at = now,
            });
        }

        UserState NewUser(string uuid, long now)
        {
            var u = new UserState
            {
                Uuid = uuid,
                UserId = _nextUserId++,
                InviteCode = _random.Next(10000000, 99999999),
                CreatedAt = now,
                ApUpdatedAt = now,
                CardHolder = 50,
                FreeCash = 100,
                FavUnit = 1,
            };
            u.Ap = MaxAp(u);
            for (int id = 1; id <= 3; id++) AddUnit(u, id);
            u.Items[ItemSoul] = 500;
            u.Items[ItemCoin] = 0;
            u.Items[ItemCopyBrush] = 1;
            u.Items[5] = 3;
            u.Items[10] = 5;
            u.Items[ItemSlotKey] = 2;
            var lids = CardLids();
            AddCard(u, lids[0], now);
            AddCard(u, lids[Math.Min(1, lids.Count - 1)], now);
            u.NewCardIds.Clear();
            u.Parties[0] = new ulong[] { 1, 2, 3 };
            AddPresent(u, ItemStone, ItemStone, 50, "Welcome", now);
            AddPresent(u, CategoryItem, 5, 2, "Welcome", now);
            AddPresent(u, CategoryCard, lids[lids.Count - 1], 1, "Welcome", now);

            foreach (var ep in StoryEpisodes().Where(e => e.Value)) u.Stories[ep.Key] = 0;
            foreach (var b in BeginnerMissions())
            {
                u.Beginners[b] = new BeginnerData { id = (ulong)b, mission_id = b };
            }
            foreach (var k in KnowLids())
            {
                u.Knows[k] = new KnowData { id = (ulong)k, know_lid = k };
            }
            var songs = Master.Get("SongList");
            if (songs == null || songs.Count < 2) u.Songs.Add(1);
            else for (int i = 1; i < songs.Count; i++) u.Songs.Add(i);
            return u;
        }

        // ---- reply fragments ----

        static object UserInfo(UserState u)
        {
            return new
            {
                status = 0,
                name = u.Name,
                birthday = u.Birthday,
                level = u.Level,
                exp = u.Exp,
                fav_unit = u.FavUnit,
                play_days = u.PlayDays,
                play_count = u.PlayCount,
                nursing_count = u.NursingCount,
                card_holder = u.CardHolder,
                ap = u.Ap,
                ap_plus = u.ApPlus,
                ap_updated_at = u.ApUpdatedAt,
                last_login = u.LastLogin,
                invite_code = u.InviteCode,
                user_id = u.UserId,
                created_at = u.CreatedAt,
            };
        }

        static object ItemList(UserState u)
        {
            return u.Items.Select(kv => new { id = (ulong)kv.Key, item_id = kv.Key, item_num = kv.Value }).ToList();
        }

        static object Cashpoint(UserState u)
        {
            return new { free_cash_point = u.FreeCash, paid_cash_point = u.PaidCash };
        }

        static object CardInfo(UserState u)
        {
            return new { new_info = u.NewCardIds.ToArray(), card_list = u.Cards, card_num = u.Cards.Count };
        }

        static object PartyList(UserState u)
        {
            return u.Parties.Select(kv => new { party_id = kv.Key, member = kv.Value }).ToList();
        }

        /// <summary>The open episodes; state as the client reads it: 1 new (kept as 0), 2 read (kept as 1).</summary>
        static object StoryListOf(UserState u)
        {
            return u.Stories.Select(kv => new { id = (ulong)kv.Key, episode_id = kv.Key, state = kv.Value + 1 }).ToList();
        }

        /// <summary>The voice list rows (voice ids) of a character that are not locked or were opened by the tree.</summary>
        object VoiceList(UserState u, int unitLid)
        {
            var list = new List<object>();
            var t = Master.Get("VoiceList");
            if (t == null) return list;
            for (int r = 0; r < t.Count; r++)
            {
                if (t.Int(r, "character", -1) != unitLid) continue;
                if (t.Int(r, "locked", 0) == 0 || u.Voices.Contains(r))
                {
                    list.Add(new { id = (ulong)unitLid, voice_id = r });
                }
            }
            return list;
        }
    }
}
