// Stand-in for what the game's operators put on the server: the home banners, the shop sale and
// the event mission held now, read from data/server/operation.json (none when the file is missing).
using System.Collections.Generic;

namespace GameServer
{
    public sealed class Operation
    {
        public List<object> event_banner = new List<object>();    // NwoEventBanner fields, as they are
        public ShopSale shop_sale = new ShopSale();
        public EventMission event_mission;
    }

    public sealed class ShopSale
    {
        public string balloon_text = string.Empty;
        public long start_date;
        public long end_date;
    }

    public sealed class EventMission
    {
        public ulong id;
        public int difficulty_lid;
        public string banner_file;
        public string detail_url;          // a path on this server
        public int reward_message_id;
        public long start_date;
        public long end_date;
        public List<EventReward> reward_list = new List<EventReward>();
    }

    public sealed class EventReward
    {
        public int target_score;
        public int category_lid;
        public int item_lid;
        public int item_num;
    }
}
