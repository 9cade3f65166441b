// Stand-in for the game server's per-user records. List element classes use the field names of
// the client's Nwo* classes (src/Caltenex/WebNetwork/Nwo.cs), so they go into replies as they are.
using System.Collections.Generic;

namespace GameServer
{
    public sealed class UserState
    {
        public string Uuid;
        public long UserId;
        public string Name = string.Empty;
        public int Level = 1;
        public int Exp;
        public int Ap;
        public int ApPlus;
        public long ApUpdatedAt;
        public Birthday Birthday;           // null until payment/age
        public ulong FavUnit;
        public int InviteCode;
        public int TutorialProgress;
        public int PlayDays;
        public int PlayCount;
        public int NursingCount;
        public int CardHolder;
        public long LastLogin;
        public long CreatedAt;
        public bool FirstLoginToday;
        public int FreeCash;
        public int PaidCash;

        public List<UnitData> Units = new List<UnitData>();
        public SortedDictionary<int, int> Items = new SortedDictionary<int, int>();
        public List<CardData> Cards = new List<CardData>();
        public List<long> NewCardIds = new List<long>();
        public long NextCardId = 1;
        public List<PresentData> Presents = new List<PresentData>();
        public ulong NextPresentId = 1;
        public SortedDictionary<int, ulong[]> Parties = new SortedDictionary<int, ulong[]>();
        public SortedDictionary<int, int> Stories = new SortedDictionary<int, int>();   // episode id -> 0 unread, 1 read
        public List<TreeData> Trees = new List<TreeData>();
        public SortedDictionary<int, BeginnerData> Beginners = new SortedDictionary<int, BeginnerData>();
        public SortedDictionary<int, KnowData> Knows = new SortedDictionary<int, KnowData>();
        public SortedSet<int> Songs = new SortedSet<int>();
        public SortedSet<int> Voices = new SortedSet<int>();    // voice ids opened by the tree
        public Dictionary<int, int> LoginDays = new Dictionary<int, int>();   // login bonus event -> days
        public Dictionary<ulong, int> CareCounts = new Dictionary<ulong, int>();
        public Dictionary<int, int> GachaDraws = new Dictionary<int, int>();   // gacha button id -> draws made

        public string RemovalCode;
        public string RemovalPassword;

        public int EventScore;              // the held event's total score
        public HashSet<int> EventRewards = new HashSet<int>();   // indexes of its rewards paid

        public ulong ResultId;              // the mission started and not ended yet
        public bool ResultIsEvent;
        public int ResultParty;

        public Dictionary<string, int> Payloads = new Dictionary<string, int>();   // issued payload -> product id
        public HashSet<string> UsedPayloads = new HashSet<string>();

        public UnitData FindUnit(ulong id)
        {
            return Units.Find(u => u.id == id || (ulong)u.unit_id == id);
        }

        public int ItemNum(int itemId)
        {
            int n;
            return Items.TryGetValue(itemId, out n) ? n : 0;
        }
    }

    public sealed class Birthday
    {
        public int year;
        public int month;
        public int day;
    }

    public sealed class UnitData
    {
        public ulong id;
        public int unit_id;
        public string nickname = string.Empty;
        public int tie_level;
        public int tie_exp;
        public int use_count;
        public int costume_id;
        public long[] deck;
        public int dirt_value;
        public string dirt_data = "{}";
    }

    public sealed class CardData
    {
        public long id;
        public int card_id;
        public int exp;
        public int level = 1;
        public int tp;
        public int equip_unit;
        public int created_at;
    }

    public sealed class PresentData
    {
        public ulong id;
        public int category_id;
        public int item_id;
        public int item_num;
        public string message;
        public int state;
        public long period;
        public long created_at;
    }

    public sealed class TreeData
    {
        public int tree_id;
        public int square_id;
    }

    public sealed class BeginnerData
    {
        public ulong id;
        public int mission_id;
        public uint value;
        public uint state;
        public long received_at;
    }

    public sealed class KnowData
    {
        public ulong id;
        public int know_lid;
        public int state;
        public int progress;
    }

    public sealed class RewardItem
    {
        public int category_id;
        public int item_id;
        public int item_num;
    }
}
