// Stand-in for the game server and the resource server: answers the /api/... calls that the
// Caltenex.WebNetwork classes post, from per-user state kept in memory, and serves res_url from
// the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace GameServer
{
    public sealed partial class Server : IDisposable
    {
        // Null fields are left out, as Unity's JsonUtility never writes them.
        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        readonly object _lock = new object();
        readonly Dictionary<string, UserState> _users = new Dictionary<string, UserState>();
        readonly HashSet<string> _moved = new HashSet<string>();
        readonly Dictionary<string, Route> _routes = new Dictionary<string, Route>();
        readonly Random _random = new Random();
        readonly string _dataDir;
        HttpListener _listener;
        Thread _thread;
        MasterData _master;
        DateTime _masterTime;
        long _nextUserId = 1;
        ulong _nextResultId = 1;

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        public string DataDir { get { return _dataDir; } }

        /// <summary>Port 0 takes a free loopback port.</summary>
        public Server(int port, string dataDir)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _dataDir = Path.GetFullPath(dataDir);
            RegisterRoutes();
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            var listener = _listener;
            _thread = new Thread(() => Loop(listener)) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
                _thread.Join(2000);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        public UserState GetUser(string uuid)
        {
            lock (_lock)
            {
                UserState u;
                return _users.TryGetValue(uuid ?? string.Empty, out u) ? u : null;
            }
        }

        public UserState FindUser(Func<UserState, bool> match)
        {
            lock (_lock)
            {
                return _users.Values.FirstOrDefault(match);
            }
        }

        public static void Main(string[] args)
        {
            int port = 8080;
            string data = "data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            var server = new Server(port, data);
            server.Start();
            Console.WriteLine("GameServer listening on " + server.BaseUrl + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        void Loop(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (path.StartsWith("/res/"))
                {
                    ServeFile(ctx, Uri.UnescapeDataString(path.Substring(5)));
                }
                else if (path.StartsWith("/web/"))
                {
                    Send(ctx, 200, "text/html", Encoding.UTF8.GetBytes("<html><body>" + WebUtility.HtmlEncode(path.Substring(5)) + "</body></html>"));
                }
                else
                {
                    Route route;
                    if (!_routes.TryGetValue(path, out route))
                    {
                        Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                        return;
                    }
                    string body;
                    using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    var form = ParseForm(body);
                    foreach (string key in ctx.Request.QueryString)
                    {
                        if (key != null && !form.ContainsKey(key)) form[key] = ctx.Request.QueryString[key];
                    }
                    string json;
                    lock (_lock)
                    {
                        json = JsonConvert.SerializeObject(Run(route, form), JsonSettings);
                    }
                    Send(ctx, 200, "application/json", Encoding.UTF8.GetBytes(json));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e);
                try { Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
            }
        }

        static void Send(HttpListenerContext ctx, int status, string type, byte[] bytes)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.OutputStream.Close();
        }

        void ServeFile(HttpListenerContext ctx, string relative)
        {
            string file = Path.GetFullPath(Path.Combine(_dataDir, relative));
            if (!file.StartsWith(_dataDir + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                return;
            }
            Send(ctx, 200, "application/octet-stream", File.ReadAllBytes(file));
        }

        /// <summary>
        /// The client joins key=value pairs with "&" and does not escape the values when
        /// encryption is off, so the values are taken as they are.
        /// </summary>
        static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                if (eq < 0) form[pair] = string.Empty;
                else form[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
            return form;
        }

        // ---- routing ----

        delegate Reply Handler(Call c);

        sealed class Route
        {
            public int Code;
            public bool Auth;
            public Handler Fn;
        }

        void Add(string path, int apiCode, bool auth, Handler fn)
        {
            _routes[path] = new Route { Code = apiCode, Auth = auth, Fn = fn };
        }

        sealed class Reply
        {
            public object respace;
            public object update;
        }

        static Reply Ok(object respace, object update = null)
        {
            return new Reply { respace = respace, update = update };
        }

        sealed class ApiError : Exception
        {
            public readonly int Code;
            public ApiError(int code) : base("result " + code) { Code = code; }
        }

        static ApiError Fail(int code)
        {
            return new ApiError(code);
        }

        sealed class Call
        {
            public Dictionary<string, string> Form;
            public UserState User;
            public int Code;
            public long Now;

            public string Str(string key)
            {
                string v;
                if (!Form.TryGetValue(key, out v)) throw Fail(Code + 9001);
                return v;
            }

            public long Long(string key)
            {
                long v;
                if (!long.TryParse(Str(key), out v)) throw Fail(Code + 9001);
                return v;
            }

            public int Int(string key)
            {
                return (int)Long(key);
            }

            public ulong ULong(string key)
            {
                ulong v;
                if (!ulong.TryParse(Str(key), out v)) throw Fail(Code + 9001);
                return v;
            }

            public long[] Longs(string key)
            {
                var s = Str(key);
                if (s.Length == 0) return new long[0];
                var parts = s.Split(',');
                var list = new long[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    if (!long.TryParse(parts[i].Trim(), out list[i])) throw Fail(Code + 9001);
                }
                return list;
            }
        }

        Dictionary<string, object> Run(Route route, Dictionary<string, string> form)
        {
            long now = Now();
            var reply = new Dictionary<string, object>();
            try
            {
                var call = new Call { Form = form, Code = route.Code, Now = now };
                if (route.Auth)
                {
                    string uuid;
                    form.TryGetValue("uuid", out uuid);
                    if (uuid != null && _moved.Contains(uuid)) throw Fail(route.Code + 9006);
                    if (uuid == null || !_users.TryGetValue(uuid, out call.User)) throw Fail(route.Code + 9004);
                    SettleAp(call.User, now);
                }
                var r = route.Fn(call);
                reply["result_code"] = "0";
                reply["control_code"] = 0;
                reply["message_id"] = 0;
                reply["server_time"] = now;
                if (r.respace != null) reply["respace"] = r.respace;
                if (r.update != null) reply["update"] = r.update;
            }
            catch (ApiError e)
            {
                reply.Clear();
                reply["result_code"] = e.Code.ToString();
                // Version, auth, maintenance and moved-account errors (9002-9006) send the game
                // back to its title.
                int common = e.Code - route.Code;
                reply["control_code"] = 9002 <= common && common <= 9006 ? 1 : 0;
                reply["message_id"] = 4716;
                reply["server_time"] = now;
            }
            return reply;
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>The table bundle, read again whenever the file changes.</summary>
        Operation _operation;

        /// <summary>The operators' data; a test may change it.</summary>
        public Operation Operation
        {
            get
            {
                if (_operation == null)
                {
                    string path = Path.Combine(_dataDir, "server", "operation.json");
                    _operation = File.Exists(path) ? JsonConvert.DeserializeObject<Operation>(File.ReadAllText(path)) : new Operation();
                }
                return _operation;
            }
        }

        MasterData Master
        {
            get
            {
                string path = Path.Combine(_dataDir, "table", "table.prefab.unity3d");
                var time = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (_master == null || time != _masterTime)
                {
                    _master = MasterData.Load(path);
                    _masterTime = time;
                }
                return _master;
            }
        }

        void RegisterRoutes()
        {
            Add("/api/app/init", 1010000, false, AppInit);
            Add("/api/user/create", 2010000, false, UserCreate);
            Add("/api/user/login", 2020000, true, UserLogin);
            Add("/api/user/change_name", 2030000, true, UserChangeName);
            Add("/api/user/change_fav", 2040000, true, UserChangeFavorite);
            Add("/api/payment/age", 17010000, true, PaymentAge);
            Add("/api/removal/set", 19010000, true, RemovalSet);
            Add("/api/removal/code", 19020000, true, RemovalCode);
            Add("/api/removal/change", 19030000, true, RemovalChange);
            Add("/api/removal/check", 19040000, false, RemovalCheck);
            Add("/api/removal/removal", 19050000, false, RemovalRemoval);
            Add("/api/home/info", 3010000, true, HomeInfo);
            Add("/api/item/list", 6010000, true, ItemListApi);
            Add("/api/present/list", 5010000, true, PresentList);
            Add("/api/present/receipt", 5020000, true, PresentReceipt);
            Add("/api/beginner/list", 16010000, true, BeginnerList);
            Add("/api/beginner/receipt", 16020000, true, BeginnerReceipt);
            Add("/api/beginner/manualachieve", 16030000, true, BeginnerManualAchieve);
            Add("/api/unit/list", 4010000, true, UnitListApi);
            Add("/api/unit/change_nickname", 4020000, true, UnitChangeNickname);
            Add("/api/unit/release", 4030000, true, UnitRelease);
            Add("/api/unit/change_deck", 4040000, true, UnitChangeDeck);
            Add("/api/unit/extend_slot", 4050000, true, UnitExtendSlot);
            Add("/api/voice/list", 13010000, true, VoiceListApi);
            Add("/api/mission/info", 9010000, true, MissionInfo);
            Add("/api/mission/start_normal", 9020000, true, MissionStartNormal);
            Add("/api/mission/end_normal", 9030000, true, MissionEndNormal);
            Add("/api/mission/receipt_know", 9040000, true, KnowReceipt);
            Add("/api/mission/start_event", 9050000, true, MissionStartEvent);
            Add("/api/mission/end_event", 9060000, true, MissionEndEvent);
            Add("/api/song/list", 18010000, true, SongList);
            Add("/api/party/organization", 8020000, true, PartyOrganization);
            Add("/api/nursing/care", 7010000, true, NursingCare);
            Add("/api/nursing/restore", 7020000, true, NursingRestore);
            Add("/api/payment/list", 17020000, true, PaymentList);
            Add("/api/payment/androidpurchase", 17030000, true, PaymentAndroidPurchase);
            Add("/api/payment/androidfinish", 17040000, true, PaymentAndroidFinish);
            Add("/api/shop/list", 15010000, true, ShopList);
            Add("/api/shop/purchase", 15020000, true, ShopPurchase);
            Add("/api/shop/recovery_ap", 15030000, true, ShopRecoveryAp);
            Add("/api/gacha/list", 14010000, true, GachaList);
            Add("/api/gacha/execute", 14020000, true, GachaExecute);
            Add("/api/card/info", 12010000, true, CardInfoApi);
            Add("/api/card/buildup", 12020000, true, CardBuildup);
            Add("/api/card/extend_holder", 12030000, true, CardHolderExtend);
            Add("/api/card/exchange", 12040000, true, CardExchange);
            Add("/api/tree/list", 10010000, true, TreeList);
            Add("/api/tree/release", 10020000, true, TreeRelease);
            Add("/api/story/list", 11010000, true, StoryList);
            Add("/api/story/read", 11020000, true, StoryRead);
        }
    }
}
