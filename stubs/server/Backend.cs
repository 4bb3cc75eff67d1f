// Stands in for the game's HTTP backend: the state it keeps (players, friend rooms, messages, admin
// messages, transactions, game records, one-time codes, reports) and one handler per TAG. Answers
// are {"status","message","data"}; values inside data are strings, since the game reads them with
// (string)node[..] and int.Parse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CarromServer
{
    public class Player
    {
        public int id, deposit, winnings, bonus, win, lose, game_counter, blockinfo = 1, puck_id, striker_id, board_id, fb_check, is_google_user;
        public string nickname = "", email = "", phone = "", password = "", avatar = "1", token = "", fb_name = "", fcm = "",
            puck = "01", striker = "0", board = "0", myReferCode = "", referredBy = "", join_date = "", spinDate = "";
        public List<Dictionary<string, string>> bonusLog = new();
        public DateTime? loginMark;   // LOGIN_CHECK mark (or a request carrying the player's token)
        public int Coins => deposit + winnings;
    }

    public class Backend
    {
        public Action<string> Log = Console.WriteLine;
        public Action<string, JsonNode> Broadcast = (_, _) => { };   // socket event to every connected game
        public TimeSpan LoginLapse = TimeSpan.FromSeconds(30);

        public List<Player> Players = new();
        JsonObject settings = new();          // what USER_INFO reports besides the user (data file "settings")
        int newPlayerCoins;
        readonly Dictionary<string, string> friendRooms = new();     // roomID -> room name
        List<Dictionary<string, string>> messages = new(), adminMessages = new(), withdrawals = new(), deposits = new(), games = new();
        readonly List<Dictionary<string, string>> reports = new();
        readonly List<(string id, string mobile, string code, DateTime at)> otps = new();
        Dictionary<string, string> f;         // fields of the request being handled

        public void Load(string file)
        {
            var root = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            var opt = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
            List<Dictionary<string, string>> Recs(string k) => root[k]?.Deserialize<List<Dictionary<string, string>>>(opt) ?? new();
            Players = root["players"]?.Deserialize<List<Player>>(opt) ?? new();
            foreach (var p in Players) if (p.myReferCode == "") p.myReferCode = ReferCode(p.id);
            settings = root["settings"]?.AsObject() ?? new JsonObject();
            newPlayerCoins = (int?)root["newPlayerCoins"] ?? 0;
            messages = Recs("messages"); adminMessages = Recs("adminMessages");
            withdrawals = Recs("withdrawals"); deposits = Recs("deposits"); games = Recs("games");
        }

        // ---- helpers ----
        string F(string k) => f.TryGetValue(k, out var v) ? v : "";
        static JsonObject O(params (string k, object v)[] kv)
        {
            var o = new JsonObject();
            foreach (var (k, v) in kv)
                o[k] = v is JsonNode n ? n : JsonValue.Create(Convert.ToString(v, CultureInfo.InvariantCulture) ?? "");
            return o;
        }
        static JsonObject Answer(string status, string msg, JsonNode data) => new() { ["status"] = status, ["message"] = msg, ["data"] = data ?? new JsonObject() };
        static JsonObject Ok(JsonNode data, string msg = "") => Answer("OK", msg, data);
        static JsonObject NotOk(string msg, JsonNode data = null) => Answer("NOT_OK", msg, data);
        static JsonArray Arr(IEnumerable<JsonNode> items) => new(items.ToArray());
        static JsonObject Pick(Dictionary<string, string> r, params string[] keys) => O(keys.Select(k => (k, (object)(r.TryGetValue(k, out var v) ? v : ""))).ToArray());

        Player ByPhone(string phone) => phone == "" ? null : Players.FirstOrDefault(p => p.phone == phone);
        Player ById(string id) => Players.FirstOrDefault(p => p.id.ToString() == id);
        Player ByToken(string t) => t == "" ? null : Players.FirstOrDefault(p => p.token == t);
        public string Who(string token) => ByToken(token) is Player p ? "user=" + p.nickname : "";
        Player Me => ByPhone(F("phone")) ?? ById(F("id"));
        bool Online(Player p) => p.loginMark is DateTime t && DateTime.UtcNow - t < LoginLapse;
        static string Now => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        public static int Fee(string room) => room switch
        {
            "1st" => 5, "2nd" => 20, "3rd" => 50, "4th" => 100, "5th" => 250, "6th" => 500, "7th" => 1000, "8th" => 2000, "9th" => 5000, _ => 5
        };
        public static int Prize(string room) => Fee(room) * 2 * 90 / 100;

        // The game's own rule (StartSceneManager.GenerateReferCode): the id replaces part of "764075".
        public static string ReferCode(int id)
        {
            string s = id.ToString(), t = "764075";
            string[] part = { "", "4", "40", "407", "7640", "64075", "764075" };
            return s.Length <= 6 ? t.Replace(part[s.Length], s) : t;
        }

        static DateTime ParseDate(string s) =>
            DateTime.TryParseExact(s, new[] { "yyyy/MM/dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d
            : DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;

        void Pay(Player p, int fee)   // deposited coins go first, then winnings; never below zero
        {
            int a = Math.Min(fee, p.deposit); p.deposit -= a; fee -= a;
            p.winnings -= Math.Min(fee, p.winnings);
        }

        // ---- entry ----
        public JsonObject Handle(Dictionary<string, string> fields)
        {
            f = fields;
            string tag = F("TAG");
            if (tag != "USER_LOGIN" && tag != "LOGIN")
            {
                foreach (var k in new[] { "phone", "myPhone", "senderPhone", "winnerPhone", "mobile" })
                    if (ByPhone(F(k)) is Player p && Online(p)) p.loginMark = DateTime.UtcNow;
                if (ByToken(F("token")) is Player t) t.loginMark = DateTime.UtcNow;
            }
            return tag switch
            {
                "USER_LOGIN" => UserLogin(),
                "LOGIN_CHECK" => LoginCheck(),
                "REGISTER_PHONE_CHECK" => Ok(O(("states", ByPhone(F("phone")) != null ? 1 : 0))),
                "USER_REGISTER" => Register(),
                "UPDATE_PASSWORD" => UpdatePassword(),
                "UPDATE_REFERCODE" => UpdateReferCode(),
                "REFER_CHECK" => ReferCheck(),
                "USER_INFO_GET" => WithMe(UserInfoGet),
                "ITEM_INFO_GET" => WithMe(p => Ok(O(("puck", p.puck), ("striker", p.striker), ("board", p.board)))),
                "GET_VERSION" => Ok(O(("apk_version", (string)settings["game_constrains"]?[0]?["app_version"] ?? ""))),
                "CHECK_MESSAGES" => Ok(Arr(messages.Where(m => m.GetValueOrDefault("phone") == F("phone"))
                    .Select(m => O(("messages", m.GetValueOrDefault("messages", "")), ("createdate", m.GetValueOrDefault("date", "")), ("adminMessages", m.GetValueOrDefault("adminMessages", "Null")))))),
                "CHECK_ADMIN_MESSAGE" => Ok(Arr(adminMessages.OrderByDescending(m => ParseDate(m.GetValueOrDefault("createdate", ""))).Select(m => Pick(m, "adminMsg", "createdate")))),
                "TRANSACTION_HISTORY" => Ok(O(
                    ("withdrawal", Arr(withdrawals.Where(w => w.GetValueOrDefault("phone") == F("phone")).Select(w => Pick(w, "orderID", "date", "amount", "status")))),
                    ("deposit", Arr(deposits.Where(d => d.GetValueOrDefault("phone") == F("phone")).Select(d => Pick(d, "orderID", "depDate", "amount")))))),
                "SEND_MESSAGES" => SendMessage(),
                "USER_SPIN_INFO" => WithMe(Spin),
                "SUBMIT_REPORT" => Report(),
                "CREATE_ROOM_CHECK" or "REMATCH_ROOM_CHECK" or "ACCEPT_ROOM_CHECK" => WithMe(RoomCheck),
                "FRIEND_ROOM_CHECK" => WithMe(FriendRoomCheck),
                "UPDATE_INFO" => WithMe(p => { Pay(p, Fee(F("roomName"))); p.game_counter++; return Ok(Coins(p)); }),
                "INCREASE" => WithMe(p => { p.winnings += Prize(F("roomName")); return Ok(Coins(p)); }),
                "UPDATE_WININFO" => WithMe(p => { p.win++; return Ok(O(("win_count", p.win), ("lose_count", p.lose))); }),
                "UPDATE_LOSEINFO" => WithMe(p => { p.lose++; return Ok(O(("win_count", p.win), ("lose_count", p.lose))); }),
                "INSERT_GAMEDATA" => InsertGame(),
                "GET_ONLINE_USER" => Ok(O(("userdata", Arr(Players.Where(p => Online(p) && p.phone != F("phone")).Select(p => O(("phone", p.phone))))))),
                "REQUEST_CHALLENGE" => Challenge(O(("userName", F("userName")), ("myPhone", F("myPhone")), ("requestPhone", F("requestPhone")),
                    ("roomName", F("roomName")), ("gameFee", Fee(F("roomName"))))),
                "ACCEPT_CHALLENGE" => Challenge(O(("roomID", F("roomID")), ("phone", F("phone")), ("senderPhone", F("senderPhone")))),
                "REJECT_CHALLENGE" => Challenge(O(("phone", F("phone")), ("senderPhone", F("senderPhone")))),
                "LOGIN" => Login(),
                "OTP" => Otp(),
                "VERIFY_OTP" => VerifyOtp(),
                "USER_INFO" => ByToken(F("token")) is Player u ? UserInfo(u) : NotOk("Your session has expired. Please login again."),
                "MOBILE_EXIST" => ByPhone(F("mobile")) is Player o && o.id.ToString() != F("user_id")
                    ? Ok(new JsonObject(), "This mobile number is already registered.") : NotOk("This mobile number is not registered."),
                "MOBILE_UPLOAD" => MobileUpload(),
                "ONLINE_LIST" => Ok(Arr(Players.Where(p => Online(p) && p.id.ToString() != F("user_id"))
                    .Select(p => O(("id", p.id), ("name", p.nickname), ("image", p.avatar))))),
                "VISIT_PAGE" => Ok(new JsonObject(), "page " + F("page_id") + " " + F("page_name")),
                _ => NotOk("Unknown TAG " + tag),
            };
        }

        JsonObject WithMe(Func<Player, JsonObject> h) => Me is Player p ? h(p) : NotOk("No player with phone " + F("phone"));
        static JsonObject Coins(Player p) => O(("coins", p.Coins), ("withdrawable_coin", p.winnings), ("deposited_coin", p.deposit), ("bonusCoins", p.bonus));

        // ---- accounts (older screens) ----
        JsonObject UserLogin()
        {
            var p = ByPhone(F("phone"));
            if (p == null) return Ok(O(("states", 3), ("logincheck", 0)), "Unknown phone");
            if (p.password != F("password")) return Ok(O(("states", 2), ("logincheck", 0)), "Wrong password");
            return Ok(O(("states", 1), ("logincheck", Online(p) ? 1 : 0), ("blockinfo", p.blockinfo), ("id", p.id), ("nickname", p.nickname),
                ("email", p.email), ("phone", p.phone), ("avatar", p.avatar), ("password", p.password), ("fb_check", p.fb_check), ("fb_name", p.fb_name)));
        }

        JsonObject LoginCheck()
        {
            var p = ByPhone(F("phone"));
            if (p == null) return NotOk("No player with phone " + F("phone"));
            p.loginMark = F("logincheck") == "0" ? null : DateTime.UtcNow;
            return Ok(O(("phone", p.phone), ("logincheck", Online(p) ? 1 : 0)));
        }

        JsonObject Register()
        {
            if (F("phone") == "") return NotOk("Please enter a phone number.");
            if (ByPhone(F("phone")) != null) return NotOk("This phone is already registered.", O(("states", 1)));
            var p = new Player
            {
                id = Players.Count == 0 ? 1 : Players.Max(x => x.id) + 1, email = F("email"), password = F("password"), nickname = F("nickname"),
                phone = F("phone"), avatar = F("avatar") == "" ? "1" : F("avatar"), join_date = F("join_date") == "" ? Now : F("join_date"),
                puck = F("puck"), striker = F("striker"), board = F("board"), deposit = newPlayerCoins,
            };
            p.myReferCode = ReferCode(p.id);
            if (F("logincheck") == "1") p.loginMark = DateTime.UtcNow;
            Players.Add(p);
            return Ok(O(("id", p.id), ("phone", p.phone), ("email", p.email), ("nickname", p.nickname), ("avatar", p.avatar)));
        }

        JsonObject UpdatePassword()
        {
            var p = ByPhone(F("phone"));
            if (p == null) return NotOk("No player with phone " + F("phone"));
            p.password = F("password");
            return Ok(O(("id", p.id), ("phone", p.phone), ("email", p.email), ("nickname", p.nickname)), "Your password is changed.");
        }

        JsonObject UpdateReferCode()
        {
            var p = Me;
            if (p == null) return NotOk("No player with phone " + F("phone"));
            if (F("myReferCode") != "") p.myReferCode = F("myReferCode");
            return Ok(O(("myReferCode", p.myReferCode)));
        }

        JsonObject ReferCheck()
        {
            var p = Me;
            var code = F("refercode");
            var referrer = code == "" ? null : Players.FirstOrDefault(x => x != p && x.myReferCode == code);
            if (p == null || referrer == null || p.referredBy != "") return Ok(O(("states", 0)));
            p.referredBy = code;
            foreach (var x in new[] { p, referrer })
            {
                x.bonus += 10;
                x.bonusLog.Add(new() { ["amount"] = "10", ["description"] = "Referral bonus", ["date"] = Now });
            }
            return Ok(O(("states", 1)));
        }

        JsonObject UserInfoGet(Player p) => Ok(O(("coins", p.Coins), ("withdrawable_coin", p.winnings), ("deposited_coin", p.deposit),
            ("bonusCoins", p.bonus), ("blockinfo", p.blockinfo), ("puck_id", p.puck_id), ("striker_id", p.striker_id), ("board_id", p.board_id),
            ("win_count", p.win), ("spin_check", p.spinDate == DateTime.Now.ToString("yyyy-MM-dd") ? 1 : 0),
            ("withdrawCheck", withdrawals.Any(w => w.GetValueOrDefault("phone") == p.phone && w.GetValueOrDefault("status") == "Pending") ? 1 : 0)));

        JsonObject SendMessage()
        {
            var m = new Dictionary<string, string>(f);
            m.Remove("TAG"); m.Remove("token");
            if (m.GetValueOrDefault("date", "") == "") m["date"] = Now;
            if (m.GetValueOrDefault("adminMessages", "") == "") m["adminMessages"] = "Null";
            messages.Add(m);
            Log($"Message from {F("nickname")} ({F("phone")}): {F("messages")}");
            return Ok(new JsonObject(), "Message sent");
        }

        JsonObject Spin(Player p)
        {
            var seg = F("spin");
            int coins = seg switch { "1Coin" => 1, "2Coins" => 2, "3Coins" => 3, "4Coins" => 4, _ => 0 };
            p.deposit += coins;
            p.spinDate = DateTime.Now.ToString("yyyy-MM-dd");
            return Ok(O(("spin_check", 1), ("coins", p.Coins)), coins > 0 ? $"{coins} coins added" : "No luck");
        }

        JsonObject Report()
        {
            var r = new Dictionary<string, string>(f);
            r.Remove("TAG"); r.Remove("token");
            reports.Add(r);
            Log($"REPORT by {F("myName")} ({F("myPhone")}) on {F("oppID")}, match {F("matchID")}: {F("report")}");
            return Ok(new JsonObject(), "Report received");
        }

        // ---- tables, matches, challenges ----
        JsonObject RoomCheck(Player p)
        {
            if (F("roomID") != "") friendRooms[F("roomID")] = F("roomName");
            return Ok(O(("status", p.Coins >= Fee(F("roomName")) ? "success" : "failed")));
        }

        JsonObject FriendRoomCheck(Player p)
        {
            if (!friendRooms.TryGetValue(F("roomID"), out var room)) return Ok(O(("status", "failed"), ("roomName", "")), "No such room");
            return Ok(O(("status", p.Coins >= Fee(room) ? "success" : "failed"), ("roomName", room)));
        }

        JsonObject InsertGame()
        {
            var g = new Dictionary<string, string>(f);
            g.Remove("TAG"); g.Remove("token");
            if (ParseDate(g.GetValueOrDefault("date", "")) == DateTime.MinValue) g["date"] = Now;
            games.Add(g);
            return Ok(new JsonObject(), "Game saved");
        }

        JsonObject Challenge(JsonObject data)
        {
            Broadcast(F("TAG"), data.DeepClone());
            return Ok(data);
        }

        public JsonObject Leaderboard()
        {
            var today = DateTime.Today;
            var weekStart = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            JsonArray List(Func<DateTime, bool> within) => Arr(games
                .Select(g => (g, d: ParseDate(g.GetValueOrDefault("date", "")))).Where(x => within(x.d))
                .GroupBy(x => x.g.GetValueOrDefault("winnerPhone", ""))
                .Select(gr => (phone: gr.Key, name: gr.Last().g.GetValueOrDefault("winner", ""), coins: gr.Sum(x => Prize(x.g.GetValueOrDefault("roomName", "")))))
                .OrderByDescending(r => r.coins).Take(50)
                .Select(r => O(("winner", r.name), ("winnerPhone", r.phone), ("winnerCoin", r.coins), ("avatar", ByPhone(r.phone)?.avatar ?? "1"))));
            return O(("datelist", List(d => d.Date == today)), ("weeklist", List(d => d >= weekStart && d < weekStart.AddDays(7))),
                ("monthlist", List(d => d.Year == today.Year && d.Month == today.Month)));
        }

        // ---- newer screens (token and user id) ----
        JsonObject Login()
        {
            var p = ByPhone(F("email"));
            if (p == null) return NotOk("This mobile number is not registered.");
            if (p.password != F("password")) return NotOk("Wrong password. Please try again.");
            p.token = Guid.NewGuid().ToString("N");
            return Ok(new JsonArray(O(("id", p.id), ("token", p.token), ("status", p.blockinfo))), "Login successful");
        }

        JsonObject Otp()
        {
            if (F("mobile") == "") return NotOk("Please enter your mobile number.");
            var code = Random.Shared.Next(100000, 1000000).ToString();
            var id = (otps.Count + 1).ToString();
            otps.Add((id, F("mobile"), code, DateTime.UtcNow));
            Log($"SMS to {F("mobile")}: Your one-time code is {code}");
            return Ok(new JsonArray(JsonValue.Create(id)), "OTP sent");
        }

        JsonObject VerifyOtp()
        {
            int i = otps.FindIndex(o => o.id == F("record"));
            if (i < 0 || otps[i].code == "" || otps[i].code != F("otp").Trim() || DateTime.UtcNow - otps[i].at > TimeSpan.FromMinutes(10))
                return NotOk("Invalid OTP! Please try again.");
            otps[i] = otps[i] with { code = "" };   // a code works once
            return Ok(new JsonArray(O(("mobile", otps[i].mobile))), "OTP verified");
        }

        JsonObject UserInfo(Player p)
        {
            var data = (JsonObject)settings.DeepClone();
            data["Game_Price"] = Arr(new[] { "1st", "2nd", "3rd", "4th", "5th", "6th", "7th", "8th", "9th" }
                .Select(r => O(("room", r), ("fee", Fee(r)), ("prize", Prize(r)))));
            data["user"] = new JsonArray(O(("id", p.id), ("name", p.nickname), ("email", p.email), ("image", p.avatar), ("password", p.password),
                ("coin", p.Coins), ("bonus", p.bonus), ("r_code", p.myReferCode), ("mobile", p.phone), ("game_counter", p.game_counter),
                ("deposit_coin", p.deposit), ("first_payment", deposits.Any(d => d.GetValueOrDefault("phone") == p.phone) ? 1 : 0),
                ("is_google_user", p.is_google_user), ("token", p.token), ("fcm", p.fcm), ("ACCOUNT", new JsonArray(O(("mobile", p.phone)))),
                ("bonus_transaction", Arr(p.bonusLog.Select(b => Pick(b, "amount", "description", "date")))),
                ("statics", O(("rank", 1 + Players.Count(x => x.Coins > p.Coins)), ("loan", 0)))));
            data["TWO_TOKEN_ACCOUNT"] = new JsonArray(O(("id", p.id), ("mobile", p.phone)));
            return Ok(data);
        }

        JsonObject MobileUpload()
        {
            var p = ById(F("user_id"));
            if (p == null) return NotOk("Unknown user.");
            if (F("mobile").Length != 10) return NotOk("Please enter 10 digit mobile number.");
            if (ByPhone(F("mobile")) is Player o && o != p) return NotOk("This mobile number is already registered.");
            p.phone = F("mobile");
            return Ok(new JsonArray(O(("id", p.id), ("mobile", p.phone))), "Mobile number updated.");
        }
    }
}
