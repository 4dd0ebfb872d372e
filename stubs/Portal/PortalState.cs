// Stand-in for the lottery portal (the game's server; not a rebuild): the seed data and the in-memory state
// (tokens, entry codes, locks, games, history) that every answer of portal-api.md is computed from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Portal
{
    public class Player
    {
        public int Id;
        public string Email, Username, Password, First, Last, NgId;
        public int InvalidEntries;
        public bool Locked;
        public List<GameRecord> Games = new List<GameRecord>();
    }

    public class GameRecord
    {
        public int Id;
        public string Plugin, Prize, Coupon;
        public bool Played;
        public DateTime PlayedOn;
    }

    public class PortalState
    {
        private readonly object _Lock = new object();
        private readonly Dictionary<string, (int PlayerId, DateTime Expires)> _Tokens = new Dictionary<string, (int, DateTime)>();
        private readonly HashSet<string> _UsedCodes = new HashSet<string>();
        private int _NextGameId = 1, _FunCounter;

        public readonly List<Player> Players = new List<Player>();
        public readonly List<string> Games = new List<string>();
        /// <summary>The messages posted to system/logerror, in order.</summary>
        public readonly List<string> LoggedErrors = new List<string>();
        public readonly JsonObject Content, Ads, Apps;
        public readonly int Lifetime, Warning;

        public PortalState(string seedPath, int? lifetime)
        {
            var seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            foreach (var p in seed["players"].AsArray())
                Players.Add(new Player
                {
                    Id = (int)p["id"], Email = (string)p["email"], Username = (string)p["username"],
                    Password = (string)p["password"], First = (string)p["first"], Last = (string)p["last"], NgId = (string)p["ng_id"]
                });
            Games.AddRange(seed["games"].AsArray().Select(g => (string)g));
            Content = seed["content"].AsObject();
            Ads = seed["ads"].AsObject();
            Apps = seed["apps"].AsObject();
            Lifetime = lifetime ?? (int)seed["session"]["lifetime"];
            Warning = (int)seed["session"]["warning"];
        }

        public object Sync => _Lock;

        public Player Find(string name) =>
            Players.FirstOrDefault(p => string.Equals(p.Email, name, StringComparison.OrdinalIgnoreCase)
                                     || string.Equals(p.Username, name, StringComparison.OrdinalIgnoreCase));

        public string Login(Player player)
        {
            var token = Guid.NewGuid().ToString("N");
            _Tokens[token] = (player.Id, DateTime.UtcNow.AddSeconds(Lifetime));
            return token;
        }

        public void Logout(string token) => _Tokens.Remove(token ?? "");

        /// <summary>The player of a live token, or null (an expired token is dropped).</summary>
        public Player PlayerOf(string token)
        {
            if (token == null || !_Tokens.TryGetValue(token, out var t)) return null;
            if (t.Expires <= DateTime.UtcNow) { _Tokens.Remove(token); return null; }
            return Players.First(p => p.Id == t.PlayerId);
        }

        public void KeepAlive(string token) => _Tokens[token] = (_Tokens[token].PlayerId, DateTime.UtcNow.AddSeconds(Lifetime));

        /// <summary>Digit values 0-9, letter values 10-35; -1 for any other character.</summary>
        public static int Value(char c) => c >= '0' && c <= '9' ? c - '0' : c >= 'A' && c <= 'Z' ? c - 'A' + 10 : -1;

        /// <summary>10 characters of A-Z/0-9 whose 10th value is the sum of the first nine mod 36.</summary>
        public static bool IsValidCode(string code)
        {
            if (code == null || code.Length != 10 || code.Any(c => Value(c) < 0)) return false;
            return code.Take(9).Sum(Value) % 36 == Value(code[9]);
        }

        /// <summary>
        /// Prize by n mod 4. A code's prize takes the sum of its first nine values: the sum of all ten is
        /// always even (the 10th repeats the nine's sum mod 36), which would never give a Free Ticket or a coupon.
        /// </summary>
        public static string PrizeOf(int n) => (n % 4) switch { 1 => "Free Ticket", 2 => "$5", 3 => "Coupon: $2 off", _ => "" };

        /// <summary>Accepts a code once; null when the game number or code is not valid or the code was used.</summary>
        public GameRecord Submit(Player player, string gamenum, string code)
        {
            code = (code ?? "").Trim().ToUpperInvariant();
            if (!Games.Contains(gamenum ?? "") || !IsValidCode(code) || !_UsedCodes.Add(code)) return null;
            var game = new GameRecord { Id = _NextGameId++, Plugin = gamenum, Prize = PrizeOf(code.Take(9).Sum(Value)) };
            if (game.Prize.StartsWith("Coupon"))
            {
                long n = 0;
                foreach (var c in code) n = (n * 37 + Value(c) + 1) % 10_000_000_000;
                var digits = n.ToString("D10");
                game.Coupon = digits.Substring(0, 5) + "-" + digits.Substring(5);
            }
            player.Games.Add(game);
            return game;
        }

        public int NextFun() => ++_FunCounter;

        public static JsonObject GameJson(GameRecord g) => new JsonObject
        {
            ["id"] = g.Id, ["project"] = "wildtime", ["plugin"] = g.Plugin, ["fun"] = false, ["prize"] = g.Prize
        };
    }
}
