// Stand-in for the game server's account calls: app init, user create/login/rename/favourite,
// birth date, home info, item list, and the account transfer (removal) calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        const int NameMax = 12;        // Option_UserPnl's characterLimit
        const int NicknameMax = 8;     // Status's characterLimit
        const int CodeLength = 12;     // ModelChangeDialog.CODE_MIN
        const int PassMin = 8;
        const int PassMax = 16;

        /// <summary>The download manifest's write time, so a new data folder gives a new version.</summary>
        string ResVersion()
        {
            string manifest = Path.Combine(_dataDir, "downloadmanifest");
            return File.Exists(manifest) ? File.GetLastWriteTimeUtc(manifest).Ticks.ToString() : "0";
        }

        Reply AppInit(Call c)
        {
            string web = BaseUrl + "/web/";
            return Ok(new
            {
                url = BaseUrl,
                res_url = BaseUrl + "/res",
                res_version = ResVersion(),
                banner_url = BaseUrl + "/res/banner",
                notice_url = web + "notice",
                agreement_url = web + "agreement",
                settlement_url = web + "settlement",
                legally_url = web + "legally",
                helptop_url = web + "helptop",
                howtoplay_url = web + "howtoplay",
                supporttop_url = web + "supporttop",
                preinquiry_url = web + "preinquiry",
                q_and_a_url = web + "q_and_a",
                policy_url = web + "policy",
                license_url = web + "license",
                inquiry_url = web + "inquiry",
                twitter_url = web + "twitter",
            });
        }

        Reply UserCreate(Call c)
        {
            string uuid = c.Str("uuid");
            if (uuid.Length == 0 || _users.ContainsKey(uuid) || _moved.Contains(uuid)) throw Fail(c.Code + 9001);
            _users[uuid] = NewUser(uuid, c.Now);
            return Ok(null);
        }

        Reply UserLogin(Call c)
        {
            var u = c.User;
            if (u.Birthday == null) throw Fail(c.Code + 8);   // ERROR_BIRTHDAY_NOT_SET
            long today = c.Now / 86400;
            long lastDay = u.LastLogin / 86400;
            u.FirstLoginToday = u.LastLogin == 0 || today != lastDay;
            var participate = new List<object>();
            var bonus = Master.Get("LoginBonusTable");
            if (bonus != null)
            {
                for (int lid = 0; lid < bonus.Count; lid++)
                {
                    long start = bonus.Long(lid, "start_datetime", 0, 0);
                    long end = bonus.Long(lid, "end_datetime", 0, 0);
                    if (start > c.Now || (end > 0 && end < c.Now)) continue;
                    int days;
                    u.LoginDays.TryGetValue(lid, out days);
                    if (u.FirstLoginToday)
                    {
                        int numDays = bonus.Int(lid, "num_days", 0);
                        days = numDays > 0 && days >= numDays ? 1 : days + 1;
                        u.LoginDays[lid] = days;
                        GiveLoginBonus(u, lid, days, c.Now);
                    }
                    participate.Add(new { event_lid = lid, login_days = days, elapsed_days_since_last = u.LastLogin == 0 ? 0 : (int)(today - lastDay) });
                }
            }
            if (u.FirstLoginToday) u.PlayDays++;
            u.LastLogin = c.Now;

            return Ok(new
            {
                user_info = UserInfo(u),
                unit_list = u.Units,
                fav_unit_id = u.FavUnit,
                fav_unit_voice_list = VoiceList(u, (int)u.FavUnit),
                present_num = u.Presents.Count(p => p.state == 0),
                item_list = ItemList(u),
                participate_status = participate,
                card_info = CardInfo(u),
                party_list = PartyList(u),
                event_popup = new object[0],
                product_list = Products(),
                unread_story = u.Stories.Count(s => s.Value == 0),
                tutorial_progress = u.TutorialProgress,
                cashpoint = Cashpoint(u),
            });
        }

        /// <summary>The login bonus distribution rows of this event and day go to the present box.</summary>
        void GiveLoginBonus(UserState u, int lid, int day, long now)
        {
            var t = Master.Get("LoginBonusDistribution");
            if (t == null) return;
            for (int r = 0; r < t.Count; r++)
            {
                if (t.Int(r, "reason", -1) == lid && t.Int(r, "date_n", -1) == day)
                {
                    AddPresent(u, t.Int(r, "item_category", CategoryItem), t.Int(r, "item_id", 0), t.Int(r, "item_num", 1), "Login bonus", now);
                }
            }
        }

        Reply UserChangeName(Call c)
        {
            string name = c.Str("name").Trim();
            if (name.Length == 0 || name.Length > NameMax) throw Fail(c.Code + 1);   // ERROR_SET_NAME
            c.User.Name = name;
            return Ok(new { user_info = UserInfo(c.User) });
        }

        Reply UserChangeFavorite(Call c)
        {
            var unit = c.User.FindUnit(c.ULong("unit_id"));
            if (unit == null) throw Fail(c.Code + 9001);
            c.User.FavUnit = unit.id;
            return Ok(new { user_info = UserInfo(c.User), fav_unit_voice_list = VoiceList(c.User, unit.unit_id) });
        }

        Reply PaymentAge(Call c)
        {
            int year = c.Int("year"), month = c.Int("month"), day = c.Int("day");
            DateTime date;
            try
            {
                date = new DateTime(year, month, day);
            }
            catch (ArgumentOutOfRangeException)
            {
                throw Fail(17010001);   // ERROR_ENTRY
            }
            if (date > DateTime.UtcNow || year < DateTime.UtcNow.Year - 146) throw Fail(17010001);
            c.User.Birthday = new Birthday { year = year, month = month, day = day };
            return Ok(new { user_info = UserInfo(c.User) });
        }

        Reply HomeInfo(Call c)
        {
            var u = c.User;
            int first = u.FirstLoginToday ? 1 : 0;
            u.FirstLoginToday = false;
            return Ok(new
            {
                first_login = first,
                present_num = u.Presents.Count(p => p.state == 0),
                beginner_num = u.Beginners.Values.Count(b => b.state == 1),
                beginner_all_received = u.Beginners.Values.All(b => b.state == 2) ? 1 : 0,
                event_banner = Operation.event_banner,
                shop_sale = Operation.shop_sale,
            });
        }

        Reply ItemListApi(Call c)
        {
            return Ok(new { item_list = ItemList(c.User) });
        }

        // ---- account transfer ----

        /// <summary>8 to 16 letters or digits, with at least one of each.</summary>
        static int CheckPassword(string first, string second, int disagree, int length, int notAbNum)
        {
            if (first != second) return disagree;
            if (first.Length < PassMin || first.Length > PassMax) return length;
            if (!first.All(ch => ch < 128 && char.IsLetterOrDigit(ch)) || !first.Any(char.IsLetter) || !first.Any(char.IsDigit)) return notAbNum;
            return 0;
        }

        string NewCode()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            while (true)
            {
                var code = new string(Enumerable.Range(0, CodeLength).Select(_ => chars[_random.Next(chars.Length)]).ToArray());
                if (!_users.Values.Any(u => u.RemovalCode == code)) return code;
            }
        }

        Reply RemovalSet(Call c)
        {
            int err = CheckPassword(c.Str("first_pass"), c.Str("second_pass"), 19010001, 19010002, 19010004);
            if (err != 0) throw Fail(err);
            c.User.RemovalPassword = c.Str("first_pass");
            c.User.RemovalCode = NewCode();
            return Ok(new { code = c.User.RemovalCode });
        }

        /// <summary>Shows the code again to the holder of the registered password (the client's check panel sends no second one).</summary>
        Reply RemovalCode(Call c)
        {
            var u = c.User;
            if (u.RemovalPassword == null || c.Str("first_pass") != u.RemovalPassword) throw Fail(19020001);
            if (u.RemovalCode == null) u.RemovalCode = NewCode();
            return Ok(new { code = u.RemovalCode });
        }

        Reply RemovalChange(Call c)
        {
            int err = CheckPassword(c.Str("first_pass"), c.Str("second_pass"), 19030001, 19030002, 19030004);
            if (err != 0) throw Fail(err);
            if (c.Str("first_pass") == c.User.RemovalPassword) throw Fail(19030003);   // ERROR_PW_REGISTRATION
            c.User.RemovalPassword = c.Str("first_pass");
            if (c.User.RemovalCode == null) c.User.RemovalCode = NewCode();
            return Ok(new { });
        }

        UserState FindByCode(string code, string password)
        {
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(password)) return null;
            return _users.Values.FirstOrDefault(u => u.RemovalCode == code && u.RemovalPassword == password);
        }

        Reply RemovalCheck(Call c)
        {
            string code, password;
            c.Form.TryGetValue("code", out code);
            c.Form.TryGetValue("password", out password);
            var u = FindByCode(code, password);
            if (u == null) throw Fail(19040001);   // ERROR_DATA_NOT_FOUND
            return Ok(new { check_data = new { id = (ulong)u.UserId, user_id = (ulong)u.UserId, code = u.RemovalCode, password = u.RemovalPassword } });
        }

        /// <summary>The user behind the code moves to new_uuid; the old uuid answers "moved" from then on.</summary>
        Reply RemovalRemoval(Call c)
        {
            string code, password, newUuid;
            c.Form.TryGetValue("code", out code);
            c.Form.TryGetValue("password", out password);
            c.Form.TryGetValue("new_uuid", out newUuid);
            var u = FindByCode(code, password);
            if (u == null) throw Fail(19050001);   // ERROR_DISAGREEMENT
            if (string.IsNullOrEmpty(newUuid)) newUuid = Guid.NewGuid().ToString();
            if (_users.ContainsKey(newUuid)) throw Fail(19050002);   // ERROR_REMOVAL
            _users.Remove(u.Uuid);
            _moved.Add(u.Uuid);
            u.Uuid = newUuid;
            u.RemovalCode = null;
            _users[newUuid] = u;
            return Ok(new { uuid = newUuid });
        }
    }
}
