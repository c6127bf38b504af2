// Stand-in for the game's server (see SakashoServer.cs): the one player of this device, what the
// server keeps for it, and the answer of each API the native library forwards. An API this
// server does not serve answers HTTP 501.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

internal sealed class ServerState
{
    private readonly JsonObject master;
    private readonly Dictionary<string, Func<JsonObject, JsonObject>> apis;
    private readonly Random random = new Random();

    private readonly int playerId = 1;
    private string passphrase;
    private long passphraseExpiredAt;
    private readonly List<JsonObject> messages = new List<JsonObject>();
    private int lastMessageId;
    private readonly Dictionary<string, string> saveData = new Dictionary<string, string>();
    private string saveToken;
    private readonly List<JsonObject> opinions = new List<JsonObject>();

    public ServerState(JsonObject master)
    {
        this.master = master;
        apis = new Dictionary<string, Func<JsonObject, JsonObject>>
        {
            ["SakashoPassphraseGetPassphrase"] = GetPassphrase,
            ["SakashoInviteCodeGetInviteCode"] = r => new JsonObject { ["inviteCode"] = InviteCodeOf(playerId) },
            ["SakashoInviteCodeUseInviteCode"] = UseInviteCode,
            ["SakashoMessageQueueSendMessageQueues"] = SendMessageQueues,
            ["SakashoMessageQueueSendMessageQueuesAndSave"] = r => Save(r, SendMessageQueues(r)),
            ["SakashoMessageQueueGetMessageQueues"] = GetMessageQueues,
            ["SakashoMessageQueueDeleteMessageQueues"] = DeleteMessageQueues,
            ["SakashoMessageQueueDeleteMessageQueuesAndSave"] = r => Save(r, DeleteMessageQueues(r)),
            ["SakashoOpinionGetOpinionCategories"] = r => new JsonObject { ["categories"] = Sakasho("opinionCategories").DeepClone() },
            ["SakashoOpinionPostOpinion"] = PostOpinion,
            ["SakashoInformationGetInformation"] = GetInformation,
            ["SakashoInformationGetInformationRecord"] = GetInformationRecord,
            ["SakashoInformationGetInformationRecords"] = GetInformationRecords,
            ["SakashoMasterGetMasters"] = GetMasters,
        };
    }

    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    /// <summary>
    /// Answers one call: the success JSON (the API's fields and the server's revisions and time)
    /// with isSuccess true, or an error's JSON with isSuccess false.
    /// </summary>
    public string Handle(string api, string json, out bool isSuccess)
    {
        isSuccess = false;
        if (!apis.TryGetValue(api, out var handler))
            return ServerError.Encode(501, 0, api + " is not served by this server");
        JsonObject request = string.IsNullOrEmpty(json) ? new JsonObject() : JsonNode.Parse(json)?.AsObject() ?? new JsonObject();
        JsonObject reply;
        try
        {
            reply = handler(request);
        }
        catch (ServerError e)
        {
            return e.ToJson();
        }
        reply["SAKASHO_CURRENT_ASSET_REVISION"] = (string)Sakasho("assetRevision");
        reply["SAKASHO_CURRENT_MASTER_REVISION"] = (int)Sakasho("masterRevision");
        reply["SAKASHO_CURRENT_DATE_TIME"] = Now;
        isSuccess = true;
        return reply.ToJsonString();
    }

    private JsonNode Sakasho(string key) => master["sakasho"]?[key] ?? throw new ServerError(500, 0, "master data lacks sakasho." + key);

    private JsonObject GetPassphrase(JsonObject request)
    {
        // One passphrase a player at a time; a new one once the last has expired.
        if (passphrase == null || passphraseExpiredAt <= Now)
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            passphrase = new string(Enumerable.Range(0, 12).Select(i => letters[random.Next(letters.Length)]).ToArray());
            passphraseExpiredAt = Now + 7 * 24 * 60 * 60;
        }
        return new JsonObject { ["passphrase"] = passphrase, ["expired_at"] = passphraseExpiredAt };
    }

    private static string InviteCodeOf(int id) => "I" + id.ToString("D8");

    private JsonObject UseInviteCode(JsonObject request)
    {
        string code = (string)request["inviteCode"] ?? throw new ServerError(400, 0, "inviteCode is required");
        if (code == InviteCodeOf(playerId))
            throw new ServerError(400, 0, "a player cannot use its own invite code");
        // This server knows one player, so every other code is unknown.
        throw new ServerError(404, 0, "no player has invite code " + code);
    }

    private JsonObject SendMessageQueues(JsonObject request)
    {
        var playerIds = request["playerIds"] as JsonArray ?? throw new ServerError(400, 0, "playerIds is required");
        foreach (var to in playerIds)
        {
            messages.Add(new JsonObject
            {
                ["id"] = ++lastMessageId,
                ["to_player_id"] = (int)to,
                ["from_player_id"] = playerId,
                ["message"] = (string)request["message"],
                ["label"] = request["label"]?.DeepClone(),
                ["expired_at"] = (string)request["expiredAt"],
                ["server_delete_flag"] = (bool?)request["serverDeleteFlag"] ?? false,
                ["created_at"] = Now,
            });
        }
        return new JsonObject();
    }

    private JsonObject GetMessageQueues(JsonObject request)
    {
        int? label = (int?)request["label"];
        int ipp = (int?)request["ipp"] ?? 0;
        var mine = messages.Where(m => (int)m["to_player_id"] == playerId && (label == null || (int?)m["label"] == label)).Take(Math.Max(ipp, 0)).ToList();
        // Messages sent with the delete flag are gone once they have been read.
        messages.RemoveAll(m => mine.Contains(m) && (bool)m["server_delete_flag"]);
        return new JsonObject { ["messages"] = new JsonArray(mine.Select(m => m.DeepClone()).ToArray()) };
    }

    private JsonObject DeleteMessageQueues(JsonObject request)
    {
        var ids = (request["ids"] as JsonArray ?? throw new ServerError(400, 0, "ids is required")).Select(i => (int)i).ToHashSet();
        int deleted = messages.RemoveAll(m => ids.Contains((int)m["id"]) && (int)m["to_player_id"] == playerId);
        return new JsonObject { ["deleted_count"] = deleted };
    }

    /// <summary>
    /// Keeps playerSaveData under each of names. The token of the last save must come back with
    /// the next one; the answer carries the new token.
    /// </summary>
    private JsonObject Save(JsonObject request, JsonObject reply)
    {
        string token = (string)request["token"];
        if (saveToken != null && token != null && token != saveToken)
            throw new ServerError(409, 0, "the save data changed since the token was given");
        foreach (var name in request["names"] as JsonArray ?? new JsonArray())
            saveData[(string)name] = (string)request["playerSaveData"];
        saveToken = Guid.NewGuid().ToString("N");
        reply["token"] = saveToken;
        return reply;
    }

    private JsonObject PostOpinion(JsonObject request)
    {
        int? categoryId = (int?)request["categoryId"];
        if (categoryId != null && !Sakasho("opinionCategories").AsArray().Any(c => (int)c["id"] == categoryId))
            throw new ServerError(400, 0, "no opinion category " + categoryId);
        opinions.Add(new JsonObject { ["player_id"] = playerId, ["categoryId"] = categoryId, ["message"] = (string)request["message"], ["posted_at"] = Now });
        return new JsonObject();
    }

    private IEnumerable<JsonNode> OpenInformation() =>
        Sakasho("information").AsArray().Where(i => (long)i["open_at"] <= Now && Now < (long)i["close_at"]);

    private JsonObject GetInformation(JsonObject request)
    {
        int page = (int)request["page"], ipp = (int)request["ipp"];
        if (page < 1 || ipp < 1)
            throw new ServerError(400, 0, "page and ipp start at 1");
        var open = OpenInformation().ToList();
        return new JsonObject
        {
            ["information"] = new JsonArray(open.Skip((page - 1) * ipp).Take(ipp).Select(i => i.DeepClone()).ToArray()),
            ["total"] = open.Count,
        };
    }

    private JsonObject GetInformationRecord(JsonObject request)
    {
        int id = (int)request["id"];
        var found = OpenInformation().FirstOrDefault(i => (int)i["id"] == id) ?? throw new ServerError(404, 0, "no information " + id);
        return new JsonObject { ["information"] = found.DeepClone() };
    }

    private JsonObject GetInformationRecords(JsonObject request)
    {
        var keys = (request["uniqueKeys"] as JsonArray ?? throw new ServerError(400, 0, "uniqueKeys is required")).Select(k => (string)k).ToHashSet();
        return new JsonObject { ["information"] = new JsonArray(OpenInformation().Where(i => keys.Contains((string)i["unique_key"])).Select(i => i.DeepClone()).ToArray()) };
    }

    /// <summary>The named master tables, each as {"data": [rows]}.</summary>
    private JsonObject GetMasters(JsonObject request)
    {
        var tables = new JsonObject();
        foreach (var name in request["names"] as JsonArray ?? throw new ServerError(400, 0, "names is required"))
        {
            var table = master["master"]?[(string)name] ?? throw new ServerError(404, 0, "no master " + name);
            tables[(string)name] = new JsonObject { ["data"] = table.DeepClone() };
        }
        return new JsonObject { ["master"] = tables };
    }
}

/// <summary>An error answer: HTTP status, the SDK's error number and a message.</summary>
internal sealed class ServerError : Exception
{
    public ServerError(int responseCode, int errorCode, string message) : base(message)
    {
        ResponseCode = responseCode;
        ErrorCode = errorCode;
    }

    public int ResponseCode { get; }
    public int ErrorCode { get; }

    public string ToJson() => Encode(ResponseCode, ErrorCode, Message);

    public static string Encode(int responseCode, int errorCode, string message) => new JsonObject
    {
        ["responseCode"] = responseCode,
        ["errorCode"] = errorCode.ToString(),
        ["detail"] = new JsonObject { ["message"] = message },
    }.ToJsonString();
}
