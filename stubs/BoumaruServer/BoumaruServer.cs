// Stand-in for the game's event server (the Boumaru web API). BoumaruServer.Start() listens on this
// machine at the BOUMARU_ENDPOINT address (default http://localhost:8080) with the framework's own
// HttpListener and answers the event transactions of the game (Landetix.Library.Boumaru.Transaction)
// from an in-memory state: sessions opened with a linkage token of the game server's stand-in
// (SakashoServer.IsLinkageToken), PvP ratings kept per event and player, opponent listings drawn
// from the game server's other players (SakashoServer.OtherPlayers), rank match grades and leagues;
// the rank match's masters, the rating and grade rules come from events.json beside it. Each answer
// carries the digest the game checks (X-BOUMARU-RESPONSE-DIGEST: the session's token and the body).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public static class BoumaruServer
{
    private const string SessionCookie = "boumaru_session";

    private static HttpListener listener;
    private static string listening;
    private static EventState state;

    /// <summary>
    /// Starts the server with a new state at the BOUMARU_ENDPOINT address; calling it again starts
    /// over with a new state (and moves to the address the variable names now). Where the address
    /// can't be listened on, it says so on standard error and the game meets no server.
    /// </summary>
    public static void Start()
    {
        string endpoint = (Environment.GetEnvironmentVariable("BOUMARU_ENDPOINT") ?? "http://localhost:8080").TrimEnd('/') + "/";
        state = new EventState(JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "boumaru-events.json"))).AsObject());
        if (listening == endpoint) return;
        listener?.Close();
        listener = null;
        listening = null;
        var started = new HttpListener();
        started.Prefixes.Add(endpoint);
        try
        {
            started.Start();
        }
        catch (HttpListenerException e)
        {
            Console.Error.WriteLine($"[BoumaruServer] cannot listen at {endpoint}: {e.Message}");
            return;
        }
        listener = started;
        listening = endpoint;
        Task.Run(() => Serve(started));
    }

    private static async Task Serve(HttpListener on)
    {
        while (on.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await on.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                return;
            }
            Answer(context);
        }
    }

    private static void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            body = reader.ReadToEnd();
        int status;
        string text;
        string token;
        EventState answering = state;
        lock (answering)
            status = answering.Handle(request.HttpMethod, request.Url.AbsolutePath, Form(request.Url.Query.TrimStart('?')), Form(body), Cookies(request.Headers["Cookie"]), out text, out token);
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        if (token != null) context.Response.Headers["X-BOUMARU-RESPONSE-DIGEST"] = Digest(token + text);
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private static Dictionary<string, string> Form(string encoded)
    {
        var fields = new Dictionary<string, string>();
        foreach (string pair in encoded.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int equals = pair.IndexOf('=');
            string name = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
            fields[name] = equals < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equals + 1));
        }
        return fields;
    }

    private static Dictionary<string, string> Cookies(string header)
    {
        var cookies = new Dictionary<string, string>();
        foreach (string pair in (header ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            int equals = pair.IndexOf('=');
            if (equals > 0) cookies[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1).Trim();
        }
        return cookies;
    }

    /// <summary>The digest the game computes: the lower-case hex SHA-256 of the text, in url-safe base 64.</summary>
    private static string Digest(string text)
    {
        string hex = string.Concat(SHA256.HashData(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(hex)).Replace("+", "-").Replace("/", "_");
    }

    /// <summary>The event server's state: sessions, ratings, grades and leagues.</summary>
    private sealed class EventState
    {
        private readonly JsonObject data;
        private readonly Dictionary<string, (string Token, int PlayerId)> sessions = new Dictionary<string, (string, int)>();
        private readonly Dictionary<(int Event, int Player), (int Internal, int Shown)> ratings = new Dictionary<(int, int), (int, int)>();
        private readonly Dictionary<int, uint> grades = new Dictionary<int, uint>();
        private readonly List<League> leagues = new List<League>();

        private sealed class League
        {
            public int Id, Event, Day;
            public uint Grade;
            public List<int> PlayerIds = new List<int>();
        }

        public EventState(JsonObject data) => this.data = data;

        private JsonObject Pvp => data["pvp"].AsObject();
        private JsonObject RankMatch => data["rank_match"].AsObject();

        /// <summary>
        /// Answers one request: its status, the body, and the token that signs it (null for the
        /// session post and for refusals, which the game doesn't check).
        /// </summary>
        public int Handle(string method, string path, Dictionary<string, string> query, Dictionary<string, string> form, Dictionary<string, string> cookies, out string text, out string token)
        {
            token = null;
            text = "{}";
            if (method == "POST" && path == "/sessions")
            {
                if (!form.TryGetValue("token", out string linkageToken) || !SakashoServer.IsLinkageToken(linkageToken)) return 401;
                string session = Guid.NewGuid().ToString("N");
                sessions[session] = (linkageToken, SakashoServer.PlayerId);
                text = new JsonObject { [SessionCookie] = session }.ToJsonString();
                return 200;
            }
            if (!cookies.TryGetValue(SessionCookie, out string id) || !sessions.TryGetValue(id, out var owner) || !SakashoServer.IsLinkageToken(owner.Token))
                return 401;

            JsonNode answer = null;
            Match m;
            if ((m = Regex.Match(path, @"^/event/(\d+)/battle/rating$")).Success)
                answer = method == "POST" ? PostRating(int.Parse(m.Groups[1].Value), owner.PlayerId, form) : Rating(int.Parse(m.Groups[1].Value), owner.PlayerId);
            else if ((m = Regex.Match(path, @"^/event/(\d+)/battle/listing$")).Success && method == "GET")
                answer = Listing(int.Parse(m.Groups[1].Value), owner.PlayerId, query);
            else if ((m = Regex.Match(path, @"^/event/(\d+)/masters/([\w,]+)$")).Success && method == "GET")
                answer = Masters(m.Groups[2].Value.Split(','));
            else if ((m = Regex.Match(path, @"^/players/([\d,]+)/grades$")).Success && method == "GET")
                answer = new JsonObject { ["UserGrades"] = new JsonArray(m.Groups[1].Value.Split(',').Select(int.Parse).Distinct()
                    .Select(p => (JsonNode)new JsonObject { ["PlayerID"] = p, ["Grade"] = Grade(p) }).ToArray()) };
            else if ((m = Regex.Match(path, @"^/event/(\d+)/leagues/([\d,]+)$")).Success && method == "GET")
                answer = Leagues(leagues.Where(l => l.Event == int.Parse(m.Groups[1].Value) && m.Groups[2].Value.Split(',').Select(int.Parse).Contains(l.Day) && l.PlayerIds.Contains(owner.PlayerId)));
            else if ((m = Regex.Match(path, @"^/event/(\d+)/leagues/(\d+)/players$")).Success && method == "POST")
                answer = Leagues(new[] { Enter(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), owner.PlayerId) });
            if (answer == null) return 404;
            text = answer.ToJsonString();
            token = owner.Token;
            return 200;
        }

        private (int Internal, int Shown) RatingOf(int eventId, int playerId)
        {
            int initial = (int)Pvp["initial_rating"];
            return ratings.TryGetValue((eventId, playerId), out var rating) ? rating : (initial, initial);
        }

        /// <summary>The grade of the highest threshold the rating reaches.</summary>
        private string GradeOf(int rating) =>
            Pvp["rating_grades"].AsArray().Where(g => rating >= (int)g["min"]).OrderBy(g => (int)g["min"]).Select(g => (string)g["grade"]).LastOrDefault();

        private JsonObject RatingRow(int eventId, int playerId, string idKey)
        {
            var (inner, shown) = RatingOf(eventId, playerId);
            return new JsonObject { [idKey] = idKey == "id" ? eventId : playerId, ["internal_rating"] = inner, ["rating"] = shown, ["rating_grade"] = GradeOf(shown) };
        }

        private JsonObject Rating(int eventId, int playerId)
        {
            JsonObject row = RatingRow(eventId, playerId, "id");
            row["disp_maximum_rating"] = (int)Pvp["disp_maximum_rating"];
            return row;
        }

        /// <summary>
        /// A battle's result moves both players' ratings by the Elo rule: the winner gains
        /// k × (1 − the chance the rating gap gave it), the loser loses as much; the shown rating
        /// doesn't go below zero.
        /// </summary>
        private JsonObject PostRating(int eventId, int playerId, Dictionary<string, string> form)
        {
            int opponentId = int.Parse(form["opponent_user_id"]);
            bool won = form["is_win"] == "true";
            var own = RatingOf(eventId, playerId);
            var other = RatingOf(eventId, opponentId);
            double expected = 1 / (1 + Math.Pow(10, (other.Internal - own.Internal) / 400.0));
            int delta = (int)Math.Round((double)Pvp["k_factor"] * ((won ? 1 : 0) - expected));
            ratings[(eventId, playerId)] = (own.Internal + delta, Math.Max(0, own.Shown + delta));
            ratings[(eventId, opponentId)] = (other.Internal - delta, Math.Max(0, other.Shown - delta));
            JsonObject row = Rating(eventId, playerId);
            row["opponent_internal_rating"] = other.Internal - delta;
            row["opponent_delta_rating"] = -delta;
            return row;
        }

        /// <summary>
        /// The game server's other players but those the player asked to leave out
        /// (error_player_idN), nearest in internal rating first, as many as pvp.opponents says.
        /// </summary>
        private JsonObject Listing(int eventId, int playerId, Dictionary<string, string> query)
        {
            var excluded = new HashSet<int>(query.Where(q => q.Key.StartsWith("error_player_id")).Select(q => int.Parse(q.Value))) { playerId };
            int own = RatingOf(eventId, playerId).Internal;
            var opponents = SakashoServer.OtherPlayers.Select(p => (int)p["player_id"]).Where(p => !excluded.Contains(p))
                .OrderBy(p => Math.Abs(RatingOf(eventId, p).Internal - own)).ThenBy(p => p).Take((int)Pvp["opponents"])
                .Select(p => (JsonNode)RatingRow(eventId, p, "player_id")).ToArray();
            return new JsonObject
            {
                ["id"] = eventId,
                ["opponents"] = new JsonArray(opponents),
                ["owner_rating"] = RatingRow(eventId, playerId, "player_id"),
                ["owner_battle_gauge_weights"] = Pvp["battle_gauge_weights"].DeepClone(),
                ["opponent_battle_gauge_weights"] = Pvp["battle_gauge_weights"].DeepClone(),
            };
        }

        private JsonObject Masters(IEnumerable<string> names)
        {
            var masters = new JsonObject();
            foreach (string name in names.Distinct())
                masters[name] = RankMatch["masters"][name]?.DeepClone() ?? new JsonArray();
            return masters;
        }

        private uint Grade(int playerId) => grades.TryGetValue(playerId, out uint grade) ? grade : (uint)RankMatch["initial_grade"];

        /// <summary>
        /// Puts the player in a league of the day: the one they are in already, else one of their
        /// grade with room, else a new one that takes in the other players of that grade who have
        /// none that day, up to rank_match.league_size.
        /// </summary>
        private League Enter(int eventId, int day, int playerId)
        {
            var ofDay = leagues.Where(l => l.Event == eventId && l.Day == day).ToList();
            int size = (int)RankMatch["league_size"];
            League league = ofDay.FirstOrDefault(l => l.PlayerIds.Contains(playerId))
                ?? ofDay.FirstOrDefault(l => l.Grade == Grade(playerId) && l.PlayerIds.Count < size);
            if (league == null)
            {
                league = new League { Id = leagues.Count + 1, Event = eventId, Day = day, Grade = Grade(playerId) };
                league.PlayerIds.AddRange(SakashoServer.OtherPlayers.Select(p => (int)p["player_id"])
                    .Where(p => p != playerId && Grade(p) == league.Grade && !ofDay.Any(l => l.PlayerIds.Contains(p))).Take(size - 1));
                leagues.Add(league);
            }
            if (!league.PlayerIds.Contains(playerId)) league.PlayerIds.Add(playerId);
            return league;
        }

        private static JsonObject Leagues(IEnumerable<League> of) => new JsonObject
        {
            ["LeagueMember"] = new JsonArray(of.Select(l => (JsonNode)new JsonObject
            {
                ["id"] = l.Id, ["day"] = l.Day, ["grade"] = l.Grade, ["league_id"] = l.Id,
                ["player_ids"] = new JsonArray(l.PlayerIds.Select(p => (JsonNode)p).ToArray()),
            }).ToArray()),
        };
    }
}
