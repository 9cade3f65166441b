/*
 * Keeps the signed-in player's profile in memory as one shared record that the rest of the game
 * reads and edits. Initialize creates a static USER_DATA with default values. Server reply objects
 * (the Nwo types) are then copied into it by SetUserData, SetItemList, SetCharData, InitCardInfo
 * and similar methods, and plain getters and setters expose single fields. Nested classes hold the
 * sub-records: cards keyed by data id, characters keyed by character id, opened squares per tree,
 * and per-event login status. Their Update methods copy field by field but pass lists and
 * dictionaries by reference, so source and target share those collections afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltenex.WebNetwork;

public class UserInfoManger : brivovio.TBsingleton<UserInfoManger>
{
    /// <summary>
    /// The whole player record; the constructor fills every field that a fresh Initialize needs, so
    /// getters can run before any server data arrives.
    /// </summary>
    public class USER_DATA
    {
        public USER_DATA()
        {
            // Each new record rereads the uuid from the local save under the key "uuid", getting
            // an empty string when none is stored, so the uuid survives a call to Initialize.
            uuid = SaveData.GetString("uuid", string.Empty);

            name = "新米書家";
            status = 0;
            birthday = new NwoBirthdayData();

            level = 1;
            exp = 0;

            freeDiamond = 0;
            paymentDiamond = 0;

            favoriteCharId = 1;
            favoriteCharVoiceList = new List<int>();

            soulNum = 0;

            // The deck starts as three entries: 1, 0, 0.
            List<int> tmpDeck = new List<int>();
            tmpDeck.Add(1);
            tmpDeck.Add(0);
            tmpDeck.Add(0);
            deck = tmpDeck;

            itemList = new Dictionary<int, int>();

            charList = new Dictionary<int, CHAR_DATA>();
            charIdList = new List<int>();

            cardHolderNum = 0;
            ap_Plus = 0;
            ap = 0;
            calcAp = 0;
            apUpdatedAt = 0;

            resultId = 0;
            difficultyId = 3;//デフォルト

            presentNum = 0;
            beginnerNum = 0;

            treeData = new TREE_DATA();
            participateStatusData = new PARTICIPATE_STATUS_DATA();

            cardDataDict = new Dictionary<long, CARD_DATA>();
            cardNewDataIds = new List<long>();
            cardNum = 0;

            scenarioId = 0;
            unreadStoryNum = 0;
            tutorialProgress = 0;
            mission_category = 1;
        }

        public string uuid { get; set; }

        public string name { get; set; }
        public int status { get; set; }
        public NwoBirthdayData birthday { get; set; }

        public int level { get; set; }
        public int exp { get; set; }

        public uint freeDiamond { get; set; }
        public uint paymentDiamond { get; set; }

        public int favoriteCharId { get; set; }
        public List<int> favoriteCharVoiceList { get; set; }

        public int soulNum { get; set; }

        public List<int> deck { get; set; }
        public Dictionary<int, int> itemList { get; set; }

        public Dictionary<int, CHAR_DATA> charList { get; set; }
        public List<int> charIdList { get; set; }

        public int cardHolderNum { get; set; }

        /// <summary>
        /// playDays, playCount, nursingCount, lastLogin and createdAt are not set by the
        /// constructor and start at 0. Update does not copy them either; only
        /// SetUserData(NwoUserData) and their own setters write them.
        /// </summary>
        public int playDays { get; set; }
        public int playCount { get; set; }
        public int nursingCount { get; set; }
        public int ap_Plus { get; set; }
        public int ap { get; set; }
        public int calcAp { get; set; }
        public long apUpdatedAt { get; set; }
        public long lastLogin { get; set; }
        public long createdAt { get; set; }

        public ulong resultId { get; set; }
        public int difficultyId { get; set; }

        public uint presentNum { get; set; }

        public uint beginnerNum { get; set; }

        public TREE_DATA       treeData              { get; set; }
        public PARTICIPATE_STATUS_DATA participateStatusData { get; set; }

        public Dictionary<long, CARD_DATA> cardDataDict { get; set; }
        public int                         cardNum      { get; set; }
        public List<long>                  cardNewDataIds { get; set; }

        public int scenarioId { get; set; }
        public uint unreadStoryNum       { get; set; }
        public uint tutorialProgress     { get; set; }
        public int mission_category      { get; set; }

        /// <summary>
        /// Assigns each field from d, and d must not be null. Lists, dictionaries and sub-objects
        /// such as treeData and charList are taken by reference, so later edits through either
        /// record show in both.
        /// </summary>
        public void Update(USER_DATA d)
        {
            uuid = d.uuid;
            name = d.name;
            status = d.status;
            birthday = d.birthday;
            level = d.level;
            exp = d.exp;
            freeDiamond = d.freeDiamond;
            paymentDiamond = d.paymentDiamond;
            favoriteCharId = d.favoriteCharId;
            favoriteCharVoiceList = d.favoriteCharVoiceList;
            soulNum = d.soulNum;
            deck = d.deck;            itemList = d.itemList;
            charList = d.charList;
            charIdList = d.charIdList;
            cardHolderNum = d.cardHolderNum;
            ap_Plus = d.ap_Plus;
            ap = d.ap;
            calcAp = d.calcAp;
            apUpdatedAt = d.apUpdatedAt;
            resultId = d.resultId;
            difficultyId = d.difficultyId;
            presentNum = d.presentNum;
            beginnerNum = d.beginnerNum;
            treeData = d.treeData;
            participateStatusData = d.participateStatusData;
            cardDataDict = d.cardDataDict;
    		cardNewDataIds = d.cardNewDataIds;
            cardNum      = d.cardNum;
            scenarioId = d.scenarioId;
            unreadStoryNum = d.unreadStoryNum;
            tutorialProgress = d.tutorialProgress;
            mission_category = d.mission_category;
        }
    }

    /// <summary>
    /// One owned card, stored in cardDataDict under its dataId.
    /// </summary>
    public class CARD_DATA
    {
        public CARD_DATA()
        {
            dataId = 0;
            lid = 0;
            tp = 0;
            totalExp = 0;
            createTime = 0;
        }

        public long dataId { get; set; }
        public int  lid { get; set; }
        public int  tp { get; set; }
        public int  totalExp { get; set; }
        public long createTime { get; set; }

        /// <summary>
        /// Maps the server card fields one to one; a null input gives null, which SetCardData then
        /// ignores.
        /// </summary>
        public static CARD_DATA Create(NwoCardData data)
        {
            if( data == null )
            {
                return null;
            }

            return new CARD_DATA()
            {
                dataId = data.id,
                lid = data.card_id,
                tp = data.tp,
                totalExp = data.exp,
                createTime = data.created_at,
            };
        }

        /// <summary>
        /// A zero-filled placeholder returned by lookups that miss. It is never stored in the
        /// dictionary.
        /// </summary>
        public static CARD_DATA None()
        {
            return new CARD_DATA();
        }

        /// <summary>
        /// Copies all five values, dataId included, so the target takes on the source's identity.
        /// </summary>
        public void Update(CARD_DATA d)
        {
            dataId = d.dataId;
            lid = d.lid;
            tp = d.tp;
            totalExp = d.totalExp;
            createTime = d.createTime;
        }
    }

    /// <summary>
    /// One owned character, stored in charList under its character id.
    /// </summary>
    public class CHAR_DATA
    {
        public CHAR_DATA()
        {
            id = 0;
            charaId = 0;
            nickName = string.Empty;

            bondsLevel = 0;
            bondsExp = 0;
            useCount = 0;

            dirtValue = 0;
            dirtData = new List<byte>();
            costumeCardDataId = 0;
            // Each of the five slots starts at -1. SetCharData(NwoUnitData) may replace this array
            // with the server's, whose length is not checked here.
            cardSlots = new long[5];

            for (int i = 0 ; i < cardSlots.Length ; ++i)
            {
                cardSlots[i] = -1;
            }
        }

        public ulong id { get; set; }
        public int charaId { get; set; }
        public string nickName { get; set; }

        public int bondsLevel { get; set; }
        public int bondsExp { get; set; }
        public int useCount { get; set; }

        public int dirtValue { get; set; }
        public List<byte> dirtData { get; set; }

        public int costumeCardDataId { get; set; }
        public long[] cardSlots { get; set; }

        /// <summary>
        /// dirtData and cardSlots are taken by reference, so source and target share the same list
        /// and array afterwards.
        /// </summary>
        public void Update(CHAR_DATA d)
        {
            id = d.id;
            charaId = d.charaId;
            nickName = d.nickName;

            bondsLevel = d.bondsLevel;
            bondsExp = d.bondsExp;
            useCount = d.useCount;

            dirtValue = d.dirtValue;
            dirtData = d.dirtData;

            costumeCardDataId = d.costumeCardDataId;
            cardSlots = d.cardSlots;
        }
    }
    
    public class TREE_DATA
    {
        /// <summary>
        /// Maps a tree id to the set of opened square ids in that tree. The bool values are always
        /// true; only whether a key is present is ever read.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, bool>> _dict;

        public TREE_DATA()
        {
            _dict = new Dictionary<uint, Dictionary<uint, bool>>();
        }

        /// <summary>
        /// Shares d's dictionary rather than copying it, so a later SetOpen on either object
        /// changes both.
        /// </summary>
        public void Update(TREE_DATA d)
        {
            _dict = d._dict;
        }
        /// <summary>
        /// A null list keeps the current state. Any other list replaces everything. For example,
        /// (tree 2, square 5), (2, 7), (3, 1) gives {2: {5, 7}, 3: {1}}, and repeated pairs do no
        /// harm because SetOpen skips them.
        /// </summary>
        public void Update(List<NwoTreeData> dataList)
        {
            if(dataList==null)return;

            _dict = null;
            _dict = new Dictionary<uint, Dictionary<uint, bool>>();

            for (int i = 0; i < dataList.Count; ++i)
            {
                NwoTreeData d = dataList[i];

                SetOpen((uint)d.tree_id, (uint)d.square_id);
            }
        }
        /// <summary>
        /// Rebuilds the map from the reward tables. Tree indexes and square rows both run from 1 to
        /// size minus 1, so row 0 is never read. For each tree it opens the first square row that
        /// belongs to that tree and has type 1. A tree with no such row gets no entry.
        /// </summary>
        public void DebugAllTreeInit()
        {
            _dict = new Dictionary<uint, Dictionary<uint, bool>>();

            var treeAccessor = TBDBManager.Instance._RewardTreeInfoTableAccessor;
            var squareAccessor = TBDBManager.Instance._RewardSquareIdTableAccessor;

            for(int treeIndex=1; treeIndex < treeAccessor.GetSize(); treeIndex++)
            {
                for(int squareIndex=1; squareIndex < squareAccessor.GetSize(); squareIndex++)
                {
                    if (squareAccessor.get_treeId(squareIndex) != treeIndex)
                    {
                        continue;
                    }

                    int typeid = squareAccessor.get_type(squareIndex);

                    if(typeid!=1)
                    {
                        continue;
                    }

                    uint squareId = squareAccessor.get_squareId(squareIndex);
                    
                    Dictionary<uint,bool> openDict = new Dictionary<uint, bool>();
                    
                    openDict.Add(squareId, true);
                    _dict.Add((uint)treeIndex, openDict);

                    // Leaving after the first match opens only one square per tree. It also means
                    // _dict.Add never meets the same tree key twice.
                    break;
                }
            }
        }
        
        /// <summary>
        /// True as soon as any square of the tree is open, because tree entries are only created
        /// together with a square.
        /// </summary>
        public bool HaveTree(uint tree_id)
        {
            if (_dict.ContainsKey(tree_id) == true)
            {
                return true;
            }
            return false;
        }
        public bool IsOpened(uint tree_id, uint square_id)
        {
            Dictionary<uint, bool> openDict = null;

            if (_dict.TryGetValue(tree_id, out openDict) == true)
            {
                if (openDict.ContainsKey(square_id) == true)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Adding a pair that is already open changes nothing. A tree that is not yet present gets
        /// a new set holding just this square.
        /// </summary>
        public void SetOpen(uint tree_id, uint square_id)
        {
            Dictionary<uint, bool> openDict = null;

            if (_dict.TryGetValue(tree_id, out openDict) == true)
            {
                if (openDict.ContainsKey(square_id) == false)
                {
                    openDict.Add(square_id, true);
                }
            }
            else
            {
                openDict = new Dictionary<uint, bool>();
                openDict.Add(square_id, true);
                _dict.Add(tree_id, openDict);
            }
        }
    }

    /// <summary>
    /// Holds each event's login streak status from the login reply, plus a flag for whether it has
    /// been shown.
    /// </summary>
    public class PARTICIPATE_STATUS_DATA
    {
        public class Data
        {
            public int event_lid;
            public int login_days;           // ログインし続けた長さ
            public int elapsed_days_since_last; // ログインが切れてから何日経過したか。切れていなければ 0
            
            public Data(int event_lid, int login_days, int elapsed_days_since_last)
            {
                this.event_lid = event_lid;
                this.login_days = login_days;
                this.elapsed_days_since_last = elapsed_days_since_last;
            }
        }
        
        private List<Data> _list;
        /// <summary>
        /// Cleared by every SetDataInLogin and set only by SetDisplyedFlagOn.
        /// </summary>
        private bool _is_displyed;

        public PARTICIPATE_STATUS_DATA()
        {
            _list = new List<Data>();
            _is_displyed = false;
        }
        
        public bool IsDisplayed
        {
            get
            {
                return _is_displyed;
            }
        }

        /// <summary>
        /// Shares d's list, so a later SetDataInLogin on either object clears and refills the list
        /// for both.
        /// </summary>
        public void Update(PARTICIPATE_STATUS_DATA d)
        {
            _list = d._list;
            _is_displyed = d._is_displyed;
        }
        
        
        /// <summary>
        /// ログイン直後だけ呼ばれることを想定。参加状況は必ず上書きします
        /// </summary>
        public void SetDataInLogin(List<NwoParticipateStatusData> net_datas)
        {
            // The flag is reset and the list cleared before the null and empty checks. A null or
            // empty reply therefore still leaves an empty list with the flag off.
            _is_displyed = false;

            _list.Clear();

            if (net_datas == null)
            {
                // nullもありうる
                return;
            }
            
            if (net_datas.Count == 0)
            {
                return;
            }

            for (int i = 0; i < net_datas.Count; i++)
            {
                NwoParticipateStatusData data = net_datas[i];
                Data _data = new Data(data.event_lid, data.login_days, data.elapsed_days_since_last);
                _list.Add(_data);
            }
        }

        /// <summary>
        /// Returns null rather than an empty array when nothing is held. Otherwise it returns a new
        /// array holding the same Data objects.
        /// </summary>
        public Data[] GetReceivedData()
        {
            if (_list == null) return null;
            if (_list.Count == 0) return null;
            return _list.ToArray();
        }
        /// <summary>
        /// Keeps only event_lid and login_days for each entry; elapsed_days_since_last is dropped.
        /// </summary>
        public GameInfo.LoginBonusData[] GetReceivedLoginBonusData()
        {
            if (_list == null) return null;
            if (_list.Count == 0) return null;

            List<GameInfo.LoginBonusData> arr = new List<GameInfo.LoginBonusData>();
            for (int i = 0; i < _list.Count; i++)
            {
                Data data = _list[i];
                arr.Add(new GameInfo.LoginBonusData(data.event_lid, data.login_days));
            }

            if (arr.Count == 0) return null;

            return arr.ToArray();
        }
        
        public void SetDisplyedFlagOn()
        {
            _is_displyed = true;
        }
    }
    
    
    /// <summary>
    /// Static, so it is shared by every instance. It stays null until Initialize runs, and most
    /// members below dereference it without checking.
    /// </summary>
    private static USER_DATA _userData;

    public UserInfoManger()
    {

    }

    /// <summary>
    /// Replaces the record with fresh defaults, discarding everything held before. It always
    /// returns true.
    /// </summary>
    public bool Initialize()
    {
        _userData = new USER_DATA();

        return true;
    }

    /// <summary>
    /// Copies into the existing record instead of swapping the object, so references already handed
    /// out by GetUserData stay current.
    /// </summary>
    public void SetUserData(USER_DATA data)
    {
        _userData.Update(data);
    }

    /// <summary>
    /// Updates only the profile fields sent by the server. Diamonds, items, characters and cards
    /// stay as they are. calcAp goes back to 0, so GetAp then equals the server's ap.
    /// </summary>
    public void SetUserData(NwoUserData data)
    {
        _userData.name = data.name;
        _userData.status = data.status;
        _userData.birthday = data.birthday;
        _userData.level = data.level;
        _userData.exp = data.exp;

        // fav_unit is a character's database id, resolved through charList. Characters must be
        // loaded first, or the favorite becomes 0.
        _userData.favoriteCharId = DBIdToCharacteId(data.fav_unit);
        _userData.playDays = data.play_days;
        _userData.playCount = data.play_count;
        _userData.nursingCount = data.nursing_count;
        _userData.cardHolderNum = data.card_holder;
        _userData.ap = data.ap;
        _userData.ap_Plus = data.ap_plus;
        _userData.apUpdatedAt = data.ap_updated_at;
        _userData.lastLogin = data.last_login;
        _userData.createdAt = data.created_at;
        _userData.calcAp = 0;
    }

    public USER_DATA GetUserData()
    {
        return _userData;
    }

    public string GetUUID()
    {
        return _userData.uuid;
    }

    public void SetUUID( string uuid )
    {
        _userData.uuid = uuid;
    }
    
    public string GetName()
    {
        return _userData.name;
    }

    public int GetStatus()
    {
        return _userData.status;
    }

    public NwoBirthdayData GetBirthday()
    {
        return _userData.birthday;
    }

    public int GetLevel()
    {
        return _userData.level;
    }

    public void SetLevel(int i_val)
    {
        _userData.level = i_val;
    }

    public int GetExp()
    {
        return _userData.exp;
    }

    /// <summary>
    /// Sums free and paid diamonds, for example 100 free plus 20 paid gives 200 total only if those
    /// are the values held; here 100 + 20 = 120.
    /// </summary>
    public long GetDiamond()
    {
        return ( _userData.freeDiamond + _userData.paymentDiamond );
    }
    public void SetFreeDiamond(uint i_val)
    {
        _userData.freeDiamond = i_val;
    }
    public void SetPaymentDiamond(uint i_val)
    {
        _userData.paymentDiamond = i_val;
    }

    public int GetFavoriteCharId()
    {
        return _userData.favoriteCharId;
    }
    public void SetFavoriteCharId(int i_val)
    {
        _userData.favoriteCharId = i_val;
    }

    public void SetFavoriteCharVoliceList(List<int> voiceList)
    {
        _userData.favoriteCharVoiceList = voiceList;
    }

    /// <summary>
    /// A linear search of the voice list. The list must not be null; its default is an empty list.
    /// </summary>
    public bool CheckUnlockFavoriteCharVoice(int voice_id)
    {
        if(_userData.favoriteCharVoiceList.IndexOf(voice_id)!= -1)
        {
            return true;
        }
        return false;
    }

    public int GetSoulNum()
    {
        return _userData.soulNum;
    }
    public void SetSoulNum(int i_val)
    {
        _userData.soulNum = i_val;
    }

    public List<int> GetDeck()
    {
        return _userData.deck;
    }
    public void SetDeck(List<int> l_val)
    {
        _userData.deck = l_val;
    }
    /// <summary>
    /// Clears first, so a null list leaves no items. A repeated item_id makes Dictionary.Add throw.
    /// soulNum keeps its old value when the list has no item 1.
    /// </summary>
    public void SetItemList(List<NwoItemData> itemList)
    {
        _userData.itemList.Clear();
        if (itemList == null)
        {
            return;
        }

        for (int i = 0; i < itemList.Count; i++)
        {
            _userData.itemList.Add(itemList[i].item_id, itemList[i].item_num);
            if (itemList[i].item_id == 1)
            {
                // Item id 1 is mirrored into soulNum, so both always report the same count after
                // this method.
                SetSoulNum(itemList[i].item_num);
            }
        }
    }

    /// <summary>
    /// TryGetValue leaves itemNum at 0 on a miss, so items that are not held report 0.
    /// </summary>
    public int GetItemNum(int itemId)
    {
        int itemNum = 0;
        if (_userData.itemList.TryGetValue(itemId, out itemNum) == true)
        {
            return itemNum;
        }

        return itemNum;
    }

    /// <summary>
    /// Overwrites or inserts the count, and mirrors item 1 into soulNum the same way SetItemList
    /// does.
    /// </summary>
    public void SetItemNum(int itemId, int itemNum)
    {
        if(_userData.itemList.ContainsKey(itemId))
        {
            _userData.itemList[itemId] = itemNum;
        }
        else
        {
            _userData.itemList.Add(itemId, itemNum);
        }

        if (itemId == 1)
        {
            SetSoulNum(itemNum);
        }
    }

    /// <summary>
    /// Adds to the held count; a negative itemNum subtracts, with no lower bound. For example,
    /// holding 10 of item 1 and adding 5 stores 15 and sets soulNum to 15.
    /// </summary>
    public void AddItemNum(int itemId, int itemNum)
    {
        if (_userData.itemList.ContainsKey(itemId))
        {
            _userData.itemList[itemId] += itemNum;
        }
        else
        {
            _userData.itemList.Add(itemId, itemNum);
        }
        if (itemId == 1)
        {
            SetSoulNum(_userData.itemList[itemId]);
        }
    }

    /// <summary>
    /// Dictionary.Add throws if char_id is already present, so callers check first, as SetCharData
    /// does. charIdList keeps the order in which characters were added.
    /// </summary>
    public void CreateCharList(int char_id, CHAR_DATA data)
    {
        _userData.charList.Add(char_id, data);
        _userData.charIdList.Add(char_id);
    }

    public List<int> GetCharIdList()
    {
        return _userData.charIdList;
    }

    public void ClearCharList()
    {
        _userData.charList.Clear();
        _userData.charIdList.Clear(); 
    }

    /// <summary>
    /// Updates the stored character in place when present, so references to it stay valid;
    /// otherwise it appends to both charList and charIdList.
    /// </summary>
    public void SetCharData(int char_id, CHAR_DATA data)
    {
        if (_userData.charList.ContainsKey(char_id) == true)
        {
            _userData.charList[char_id].Update(data);
        }
        else
        {
            CreateCharList(char_id, data);
        }
    }

    /// <summary>
    /// Copies a unit of a server reply into the user's characters; an empty dirt_data keeps the
    /// dirt data held.
    /// </summary>
    public void SetCharData(NwoUnitData unit)
    {
        // When the character is held, this is the stored object itself, and the lines below write
        // into it directly. Otherwise it is a new default object.
        CHAR_DATA data = GetCharData(unit.unit_id);
        data.id = unit.id;
        data.charaId = unit.unit_id;
        data.nickName = unit.nickname;
        data.bondsLevel = unit.tie_level;
        data.bondsExp = unit.tie_exp;
        data.useCount = unit.use_count;
        data.dirtValue = unit.dirt_value;
        if (unit.dirt_data != string.Empty)
        {
            data.dirtData = CharacterUtility.GetJson2DirtData(unit.dirt_data);
        }
        data.costumeCardDataId = unit.costume_id;
        if (unit.deck != null)
        {
            data.cardSlots = unit.deck;
        }
        // For a held character this makes Update copy the object onto itself. For a new one it
        // registers the object in charList and charIdList.
        SetCharData(unit.unit_id, data);
    }

    /// <summary>
    /// On a miss it returns a new default character that is not stored, so edits to it are lost
    /// unless passed to SetCharData.
    /// </summary>
    public CHAR_DATA GetCharData(int char_id)
    {
        CHAR_DATA data;
        if (_userData.charList.ContainsKey(char_id) == true)
        {
            _userData.charList.TryGetValue(char_id, out data);
        }
        else
        {
            data = new CHAR_DATA();
        }

        return data;
    }

    /// <summary>
    /// A linear search matching the database id; the first match wins, and 0 is returned when no
    /// character has that id.
    /// </summary>
    public int DBIdToCharacteId(ulong db_id)
    {
        int ret = 0;

        foreach (KeyValuePair<int, CHAR_DATA> pair in _userData.charList)
        {
            CHAR_DATA value = pair.Value;
            if (db_id == value.id)
            {
                ret = value.charaId;
                break;
            }
        }

        return ret;
    }

    public void SetPlayDays(int i_val)
    {
        _userData.playDays = i_val;
    }

    public int GetPlayDays()
    {
        return _userData.playDays;
    }

    public void SetPlayCount(int i_val)
    {
        _userData.playCount = i_val;
    }

    public int GetPlayCount()
    {
        return _userData.playCount;
    }

    public void SetNursingCount(int i_val)
    {
        _userData.nursingCount = i_val;
    }

    public int GetNursingCount()
    {
        return _userData.nursingCount;
    }

    public void SetAp(int i_val)
    {
        _userData.ap = i_val;
    }

    public void SetApPlus(int i_val)
    {
        _userData.ap_Plus = i_val;
    }

    public int GetApPlus()
    {
        return _userData.ap_Plus;
    }

    /// <summary>
    /// The table's AP for the level plus ap_Plus; for example, a table value of 50 and ap_Plus 5
    /// gives 55.
    /// </summary>
    public int GetMaxAp(int level)
    {
        return TBDBManager.Instance._userExpTableAccessor.get_ap(level) + _userData.ap_Plus;
    }

    /// <summary>
    /// The stored ap plus the locally tracked calcAp; for example, ap 30 and calcAp 4 gives 34.
    /// </summary>
    public int GetAp()
    {
        return _userData.ap + _userData.calcAp;
    }

    public void SetCalcAp(int i_val)
    {
        _userData.calcAp = i_val;
    }

    public int GetCalcAp()
    {
        return _userData.calcAp;
    }

    public long GetApUpdatedAt()
    {
        return _userData.apUpdatedAt;
    }

    public void SetLastLogin(long l_val)
    {
        _userData.lastLogin = l_val;
    }

    public long GetLastLogin()
    {
        return _userData.lastLogin;
    }

    public void SetCreatAt(long l_val)
    {
        _userData.createdAt = l_val;
    }

    public long GetCreatAt()
    {
        return _userData.createdAt;
    }

    public void SetResultId(ulong i_val)
    {
        _userData.resultId = i_val;
    }

    public ulong GetResultId()
    {
        return _userData.resultId;
    }

    public void SetDifficultyId(int i_val)
    {
        _userData.difficultyId = i_val;
    }

    public int GetDifficultyId()
    {
        return _userData.difficultyId;
    }

    public void SetPresentNum( uint num )
    {
        _userData.presentNum = num;
    }

    public uint GetPresentNum()
    {
        return _userData.presentNum;
    }


    public void SetBeginnerNum( uint num )
    {
        _userData.beginnerNum = num;
    }

    public uint GetBeginnerNum()
    {
        return _userData.beginnerNum;
    }

    /// <summary>
    /// Returns 0 before Initialize has run, instead of dereferencing null.
    /// </summary>
    public int GetCardHolderNum()
    {
        if( _userData == null )
        {
            return 0;
        }

        return _userData.cardHolderNum;
    }

    public int GetCardNum()
    {
        if( _userData == null )
        {
            return 0;
        }

        return _userData.cardNum;
    }

    /// <summary>
    /// A null cardInfo leaves the card state untouched. Otherwise the new-card ids are replaced and
    /// not merged.
    /// </summary>
    public void InitCardInfo( NwoCardInfo cardInfo )
    {
        if( cardInfo == null )
        {
            return;
        }

        _userData.cardNewDataIds.Clear();
        if( cardInfo.new_info != null )
        {
            _userData.cardNewDataIds.AddRange( cardInfo.new_info );
        }

        InitCardList( cardInfo.card_list );

        // This overwrites the count that InitCardList set from the list length, so the server's
        // card_num is the one kept.
        _userData.cardNum = cardInfo.card_num;
    }

    /// <summary>
    /// Clears the dictionary first. A null list leaves it empty and keeps the old cardNum.
    /// </summary>
    public void InitCardList( List<NwoCardData> card_list )
    {
        _userData.cardDataDict.Clear();

        if( card_list == null )
        {
            return;
        }

        for( int i = 0; i < card_list.Count; i++ )
        {
            CARD_DATA data = CARD_DATA.Create( card_list[i] );
            SetCardData( data );
        }

        _userData.cardNum = card_list.Count;
    }

    /// <summary>
    /// Skips null. A dataId that is already stored is updated in place, so only one entry exists
    /// per id.
    /// </summary>
    private bool SetCardData( CARD_DATA data )
    {
        if( data == null )
        {
            return false;
        }

        bool alreadyHave = _userData.cardDataDict.ContainsKey( data.dataId );
        if( alreadyHave == true )
        {
            _userData.cardDataDict[ data.dataId ].Update( data );
            return true;
        }

        _userData.cardDataDict.Add( data.dataId, data );
        return true;
    }

    /// <summary>
    /// On a miss it returns a zero-filled placeholder that is not stored.
    /// </summary>
    public CARD_DATA GetCardDataByDataid( long card_data_id )
    {
        CARD_DATA data;
        if( _userData.cardDataDict.ContainsKey( card_data_id ) == true )
        {
            _userData.cardDataDict.TryGetValue( card_data_id, out data );
        }
        else
        {
            data = CARD_DATA.None();
        }

        return data;
    }

    /// <summary>
    /// A new list each call, so adding to it or removing from it does not touch the dictionary. The
    /// CARD_DATA objects inside are the stored ones, though.
    /// </summary>
    public List<CARD_DATA> GetAllCardData()
    {
        List<CARD_DATA> ret = new List<CARD_DATA>();
        Dictionary<long, CARD_DATA>.ValueCollection valueCollection = _userData.cardDataDict.Values;
        ret.AddRange( valueCollection );
        return ret;
    }

    /// <summary>
    /// Returns the live list held in the record, not a copy.
    /// </summary>
    public List<long> GetNewCardList()
    {
        return _userData.cardNewDataIds;
    }

    public void SetStoryAddFlg(bool flg)
    {
    }

    public bool GetStoryAddFlg()
    {
        return true;
    }
    public void SetScenarioId(int scenarioId)
    {
        _userData.scenarioId = scenarioId;
    }
    public int GetScenarioId()
    {
        return _userData.scenarioId;
    }
    public void SetUnreadStoryNum(uint num)
    {
        _userData.unreadStoryNum = num;
    }
    public uint GetUnreadStoryNum()
    {
        return _userData.unreadStoryNum;
    }
    public void SetTutorialProgress(uint progress)
    {
        _userData.tutorialProgress = progress;
    }
    public uint GetTutorialProgress()
    {
        return _userData.tutorialProgress;
    }

    public void SetMissionCategory(int category)
    {
        _userData.mission_category = category;
    }
    public int GetMissionCategory()
    {
        return _userData.mission_category;
    }
}
