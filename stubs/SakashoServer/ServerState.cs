// Stand-in for the game's server (see SakashoServer.cs): the player of this device, what the
// server keeps for it, the other players of players.json, and the answer of each API the native
// library forwards. An API this server does not serve answers HTTP 501.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

internal sealed class ServerState
{
    private readonly JsonObject master;
    private readonly Dictionary<string, Func<JsonObject, JsonObject>> apis;
    private readonly Random random = new Random();

    // The player this device is logged in as; -1 until CreatePlayer.
    private int playerId = -1;
    private int lastPlayerId;
    private string passphrase;
    private long passphraseExpiredAt;
    private readonly List<JsonObject> messages = new List<JsonObject>();
    private int lastMessageId;
    private readonly Dictionary<string, string> saveData = new Dictionary<string, string>();
    private string saveToken;
    private long firstSavedAt;
    private int friendsLimit;
    private int birthYear, birthMonth;
    private readonly HashSet<int> receivedAchievements = new HashSet<int>();
    private readonly List<JsonObject> opinions = new List<JsonObject>();
    private readonly List<JsonObject> logs = new List<JsonObject>();
    private bool pushNotificationsAccepted;
    private readonly Dictionary<int, long> balances = new Dictionary<int, long>();
    private readonly List<JsonObject> inventories = new List<JsonObject>();
    private readonly Dictionary<int, int> boughtCountByGroup = new Dictionary<int, int>();
    private readonly List<int> blacklist = new List<int>();
    private readonly List<JsonObject> threads = new List<JsonObject>();
    private readonly List<JsonObject> comments = new List<JsonObject>();
    private int lastThreadId;
    private readonly Dictionary<int, JsonObject> loginBonusStatuses = new Dictionary<int, JsonObject>();
    private readonly HashSet<string> linkageTokens = new HashSet<string>();
    private readonly HashSet<int> friends = new HashSet<int>();
    // The friend requests this player sent, kept with when they were sent: the other players never answer them.
    private readonly Dictionary<int, long> sentRequests = new Dictionary<int, long>();
    // What is left in the player's box of each box lot: the rest of each segment by its id.
    private readonly Dictionary<int, Dictionary<int, int>> boxes = new Dictionary<int, Dictionary<int, int>>();

    // The product types a lot carries under "lot_type" (the SDK's productType): a box lot and a lot.
    private const int BoxLot = 1, NormalLot = 2;
    // The currency of real money, which this server never takes.
    private const int RealMoney = 2;
    // The item type of an inventory entry that holds virtual currency: item_value is the currency, item_count the amount.
    private const int VirtualCurrency = 1;

    /// <summary>The other players on this server (players.json beside the stand-in): they never act by themselves.</summary>
    internal List<JsonObject> OtherPlayers { get; } = new List<JsonObject>();

    /// <summary>Whether the game-server linkage token was given by this server to the player now logged in.</summary>
    internal bool IsLinkageToken(string token) => token != null && linkageTokens.Contains(token);

    public ServerState(JsonObject master, JsonArray otherPlayers = null)
    {
        this.master = master;
        foreach (var player in otherPlayers ?? new JsonArray())
            OtherPlayers.Add(player.DeepClone().AsObject());
        foreach (var balance in Sakasho("initialBalances").AsObject())
            balances[int.Parse(balance.Key)] = (long)balance.Value;
        foreach (var inventory in Sakasho("inventories").AsArray())
            inventories.Add(inventory.DeepClone().AsObject());
        apis = new Dictionary<string, Func<JsonObject, JsonObject>>
        {
            ["SakashoPlayerCreatePlayer"] = CreatePlayer,
            ["SakashoPlayerGetPlayerStatus"] = r => new JsonObject { ["player_id"] = playerId },
            ["SakashoPassphraseGetPassphrase"] = GetPassphrase,
            ["SakashoPlayerCreatePlayerByPassphrase"] = CreatePlayerByPassphrase,
            // The other players never act by themselves, so none uses the code.
            ["SakashoInviteCodeGetInviteCode"] = r => new JsonObject { ["inviteCode"] = InviteCodeOf(playerId), ["used_count"] = 0, ["max_invite_count"] = (int)Sakasho("inviteCodeLimit") },
            ["SakashoInviteCodeUseInviteCode"] = UseInviteCode,
            ["SakashoMessageQueueSendMessageQueues"] = SendMessageQueues,
            ["SakashoMessageQueueSendMessageQueuesAndSave"] = r => Save(r, SendMessageQueues(r)),
            ["SakashoMessageQueueGetMessageQueues"] = GetMessageQueues,
            ["SakashoMessageQueueDeleteMessageQueues"] = DeleteMessageQueues,
            ["SakashoMessageQueueDeleteMessageQueuesAndSave"] = r => Save(r, DeleteMessageQueues(r)),
            ["SakashoOpinionGetOpinionCategories"] = r => new JsonObject { ["categories"] = Sakasho("opinionCategories").DeepClone() },
            ["SakashoOpinionPostOpinion"] = PostOpinion,
            ["SakashoLogSendLog"] = r =>
            {
                logs.Add(new JsonObject { ["player_id"] = playerId, ["label"] = (string)r["label"] ?? throw new ServerError(400, 0, "label is required"), ["log"] = r["log"]?.DeepClone(), ["logged_at"] = Now });
                return new JsonObject();
            },
            ["SakashoInformationGetInformation"] = GetInformation,
            ["SakashoInformationGetInformationRecord"] = GetInformationRecord,
            ["SakashoInformationGetInformationRecords"] = GetInformationRecords,
            ["SakashoMasterGetMasters"] = GetMasters,
            ["SakashoGameServerLinkageGetLinkagePlayerToken"] = r =>
            {
                string token = Guid.NewGuid().ToString("N");
                linkageTokens.Add(token);
                return new JsonObject { ["sakasho_player_game_linkage_token"] = token, ["expired_at"] = Now + 10 * 60 };
            },
            // No inquiry reaches this server, so there is no reply to count.
            ["SakashoInquiryGetInquiryResponsesNumber"] = r => new JsonObject { ["num_replies"] = 0 },
            ["SakashoPushNotificationAcceptPushNotifications"] = r => { pushNotificationsAccepted = true; return new JsonObject(); },
            ["SakashoPushNotificationBlockPushNotifications"] = r => { pushNotificationsAccepted = false; return new JsonObject(); },
            ["SakashoPaymentGetRemainingForCurrencyIds"] = GetRemainingForCurrencyIds,
            ["SakashoPaymentGetProducts"] = GetProducts,
            ["SakashoPaymentPurchase"] = Purchase,
            ["SakashoPaymentPurchaseAndSave"] = r => Save(r, Purchase(r)),
            ["SakashoPaymentGetGroupedProductBoughtCount"] = GetGroupedProductBoughtCount,
            ["SakashoPaymentGetLotBoxMaster"] = r => new JsonObject
            {
                ["box_master"] = new JsonObject
                {
                    ["id"] = (int)Box(Product((int)r["productId"], BoxLot))["id"],
                    ["box_segments"] = new JsonArray(Segments((int)r["productId"]).Select(g => (JsonNode)new JsonObject
                    {
                        ["id"] = (int)g["id"], ["segment_master_id"] = (int)g["id"], ["character_id"] = (int)g["character_id"], ["character_rarity"] = (int?)g["character_rarity"] ?? 0,
                    }).ToArray()),
                },
            },
            ["SakashoPaymentGetLotBoxForPlayer"] = r => new JsonObject
            {
                ["player_box"] = new JsonObject
                {
                    ["box_master_id"] = (int)Box(Product((int)r["productId"], BoxLot))["id"],
                    ["player_box_segments"] = new JsonArray(PlayerBox((int)r["productId"]).Select(g => (JsonNode)new JsonObject { ["segment_master_id"] = g.Key, ["rest_count"] = g.Value }).ToArray()),
                },
            },
            // A lot paid with ticket items, which the game takes off itself: the draws are given to the game in the answer.
            ["SakashoNormalLotProductGetNormalLotItems"] = r =>
            {
                var product = Product((int)r["productId"], NormalLot);
                int quantity = (int?)r["quantity"] ?? 0;
                if (quantity < 1)
                    throw new ServerError(400, 0, "quantity starts at 1");
                return new JsonObject { ["items"] = new JsonArray(Enumerable.Range(0, quantity).Select(i => (JsonNode)Draw(product)).ToArray()) };
            },
            // The app store is not reached from here: nothing was ever charged, so nothing waits.
            ["SakashoPaymentGetPurchasingStatus"] = r => new JsonObject { ["aborted_transaction_exists"] = false, ["recoverable_products"] = new JsonArray() },
            ["SakashoPaymentRecover"] = r => new JsonObject { ["success"] = new JsonArray(), ["error"] = new JsonArray() },
            ["SakashoPaymentSetBirthday"] = r =>
            {
                birthYear = (int?)r["year"] ?? throw new ServerError(400, 0, "year is required");
                birthMonth = (int?)r["month"] ?? throw new ServerError(400, 0, "month is required");
                return new JsonObject();
            },
            ["SakashoInventoryReceiveVirtualCurrencyFromInventory"] = ReceiveVirtualCurrencyFromInventory,
            ["SakashoInventoryGetInventories"] = GetInventories,
            ["SakashoInventoryGetInventoryRecords"] = r => new JsonObject
            {
                ["inventories"] = new JsonArray((r["ids"] as JsonArray ?? throw new ServerError(400, 0, "ids is required")).Select(i =>
                    (inventories.FirstOrDefault(e => (int)e["id"] == (int)i) ?? throw new ServerError(404, 304, "no inventory entry " + i)).DeepClone()).ToArray()), // INVENTORY_NOT_FOUND
            },
            ["SakashoLoginBonusGetLoginBonuses"] = GetLoginBonuses,
            ["SakashoLoginBonusGetLoginBonusStatuses"] = r => new JsonObject
            {
                ["statuses"] = new JsonArray(LoginBonusIds(r).Select(id => (JsonNode)LoginBonusStatus(id).DeepClone()).ToArray()),
            },
            ["SakashoLoginBonusIncrementLoginCount"] = IncrementLoginCount,
            ["SakashoLoginBonusGetLoginBonusRecord"] = r =>
            {
                int id = (int?)r["loginBonusId"] ?? throw new ServerError(400, 0, "loginBonusId is required");
                var bonus = (OpenLoginBonuses().FirstOrDefault(b => (int)b["id"] == id) ?? throw new ServerError(404, 0, "no open login bonus " + id)).DeepClone().AsObject();
                var prizes = (bonus["prizes"] as JsonArray ?? new JsonArray()).ToList();
                bonus["prizes"] = new JsonArray(((bool?)r["withPrizes"] ?? false ? Page(prizes, r) : new List<JsonNode>()).Select(p => p.DeepClone()).ToArray());
                return new JsonObject { ["login_bonus"] = bonus };
            },
            ["SakashoItemSetGetItemSetRecord"] = r => new JsonObject
            {
                ["items"] = (Sakasho("itemSets")[(string)r["itemSetName"] ?? ""] ?? throw new ServerError(404, 0, "no item set " + r["itemSetName"])).DeepClone(),
            },
            ["SakashoPlayerDataGetPlayerData"] = GetPlayerData,
            ["SakashoPlayerDataSavePlayerData"] = SavePlayerData,
            ["SakashoFriendGetFriends"] = r =>
            {
                var found = friends.OrderBy(id => id).ToList();
                return Pages(new JsonObject
                {
                    ["friends"] = new JsonArray(Page(found, r).Select(id => (JsonNode)new JsonObject
                    {
                        ["friend"] = new JsonObject { ["player_id"] = playerId, ["target_player_id"] = id, ["created_at"] = Now, ["updated_at"] = Now },
                        ["player"] = new JsonObject { ["id"] = id, ["updated_at"] = Now },
                    }).ToArray()),
                    ["count"] = found.Count,
                }, r, found.Count);
            },
            // The other players never send a request by themselves.
            ["SakashoFriendGetReceivedRequests"] = r => Pages(new JsonObject { ["friend_requests"] = new JsonArray(), ["count"] = 0 }, r, 0),
            ["SakashoFriendGetSentRequests"] = r =>
            {
                var found = sentRequests.OrderBy(q => q.Value).ToList();
                return Pages(new JsonObject
                {
                    ["friend_requests"] = new JsonArray(Page(found, r).Select(q => (JsonNode)new JsonObject
                    {
                        ["created_at"] = q.Value, ["updated_at"] = q.Value, ["player"] = new JsonObject { ["id"] = q.Key, ["updated_at"] = Now },
                    }).ToArray()),
                    ["count"] = found.Count,
                }, r, found.Count);
            },
            ["SakashoPlayerDataSearchForPlayer"] = SearchForPlayer,
            ["SakashoFriendGetFriendsLimit"] = r => new JsonObject { ["friends_limit"] = friendsLimit },
            ["SakashoFriendSendFriendRequest"] = SendFriendRequest,
            // No other player sent a request to accept or refuse.
            ["SakashoFriendAcceptFriendRequest"] = r => throw NoRequestFrom((int)r["playerId"]),
            ["SakashoFriendRefuseFriendRequests"] = r => throw NoRequestFrom(PlayerIds(r).FirstOrDefault()),
            ["SakashoFriendDeleteFriend"] = r => friends.Remove(OtherPlayer((int)r["playerId"])) ? new JsonObject() : throw new ServerError(404, 0, "player " + r["playerId"] + " is not a friend"),
            ["SakashoFriendDeleteFriendRequest"] = r => sentRequests.Remove(OtherPlayer((int)r["playerId"])) ? new JsonObject() : throw new ServerError(404, 0, "no request was sent to player " + r["playerId"]),
            ["SakashoFriendSetFriendsLimit"] = r =>
            {
                friendsLimit = (int?)r["friendsLimit"] ?? throw new ServerError(400, 0, "friendsLimit is required");
                return new JsonObject { ["friends_limit"] = friendsLimit, ["updated_at"] = Now };
            },
            ["SakashoAchievementGetAchievements"] = r =>
            {
                // A prize the player claimed comes back received in the achievements it saved.
                foreach (var row in Rows(saveData.GetValueOrDefault("UserAchievementPrizeDao")).Where(row => (bool?)row["is_received"] == true))
                    receivedAchievements.Add((int)row["id"]);
                return new JsonObject
                {
                    ["achievements"] = new JsonArray(Sakasho("achievements").AsArray().Select(a =>
                    {
                        var achievement = a.DeepClone().AsObject();
                        achievement["is_received"] = receivedAchievements.Contains((int)a["id"]);
                        return (JsonNode)achievement;
                    }).ToArray()),
                };
            },
            ["SakashoValidationValidate"] = Validate,
            ["SakashoWebViewGetURL"] = WebPageURL,
            ["SakashoRankingGetRankings"] = r => new JsonObject { ["rankings"] = Sakasho("rankings").DeepClone() },
            ["SakashoRankingGetRanksAroundSelf"] = r =>
            {
                var ranks = Ranks(r);
                int self = ranks.FindIndex(e => (int)e["player_id"] == playerId);
                int from = Math.Max(0, self - ((int?)r["from"] ?? 0)), to = Math.Min(ranks.Count - 1, self + ((int?)r["to"] ?? 0));
                // A player with no score has no place in the ranking.
                return new JsonObject { ["ranks"] = new JsonArray(self < 0 ? new JsonNode[0] : ranks.Skip(from).Take(to - from + 1).ToArray()) };
            },
            ["SakashoRankingGetTopRanks"] = r =>
            {
                var ranks = Ranks(r);
                return Pages(new JsonObject { ["ranks"] = new JsonArray(Page(ranks, r).ToArray()) }, r, ranks.Count);
            },
            ["SakashoPlayerBlacklistAddToBlacklist"] = AddToBlacklist,
            ["SakashoPlayerBlacklistRemoveFromBlacklist"] = r =>
            {
                foreach (var id in PlayerIds(r)) blacklist.Remove(id);
                return new JsonObject();
            },
            ["SakashoPlayerBlacklistGetBlacklist"] = r => new JsonObject
            {
                ["player_blacklist"] = new JsonArray(Page(blacklist, r).Select(id => (JsonNode)new JsonObject { ["player_id"] = id }).ToArray()),
                ["count"] = blacklist.Count,
            },
            ["SakashoPlayerBlacklistIsBlacklisted"] = r => new JsonObject { ["blacklisted"] = blacklist.Contains((int)r["playerId"]) },
            // The other players' black lists are not on this server; none lists this player.
            ["SakashoPlayerBlacklistIsOnBlacklistOf"] = r => new JsonObject { ["blacklisted"] = false },
            // Facebook and Twitter are sign-in services that this server does not reach, so no
            // login can be verified or linked.
            ["SakashoFacebookGetLinkageStatus"] = r => new JsonObject { ["facebook_linkage"] = false },
            ["SakashoTwitterGetLinkageStatus"] = r => new JsonObject { ["twitter_linkage"] = false },
            ["SakashoFacebookLinkWithFacebook"] = VerifyFacebookToken,
            ["SakashoFacebookCreatePlayerFromFacebookToken"] = VerifyFacebookToken,
            ["SakashoTwitterLinkWithTwitter"] = r => throw new ServerError(401, 0, "no Twitter sign-in is reached from this server"),
            ["SakashoTwitterCreatePlayerFromTwitter"] = r => throw new ServerError(401, 0, "no Twitter sign-in is reached from this server"),
            ["SakashoTwitterUnlinkTwitter"] = r => throw new ServerError(400, 0, "this player is not linked with Twitter"),
            ["SakashoBbsCreateThread"] = CreateThread,
            ["SakashoBbsUpdateThread"] = UpdateThread,
            ["SakashoBbsDeleteThread"] = DeleteThread,
            ["SakashoBbsGetThreads"] = GetThreads,
            ["SakashoBbsCreateThreadComment"] = CreateThreadComment,
            ["SakashoBbsDeleteThreadComment"] = DeleteThreadComment,
            ["SakashoBbsGetThreadComments"] = GetThreadComments,
        };
    }

    /// <summary>The APIs a device with no player may call.</summary>
    private static readonly HashSet<string> PlayerFreeApis = new HashSet<string>
    {
        "SakashoPlayerCreatePlayer", "SakashoPlayerGetPlayerStatus", "SakashoMasterGetMasters", "SakashoOpinionGetOpinionCategories",
        "SakashoInformationGetInformation", "SakashoInformationGetInformationRecord", "SakashoInformationGetInformationRecords",
        "SakashoFacebookCreatePlayerFromFacebookToken", "SakashoTwitterCreatePlayerFromTwitter", "SakashoWebViewGetURL",
        "SakashoPlayerCreatePlayerByPassphrase",
    };

    /// <summary>
    /// Refuses texts that hold a word of the master data's list (SakashoErrorId
    /// ErrorValidationCorrectionRequired), naming their fields in the detail.
    /// </summary>
    private JsonObject Validate(JsonObject request)
    {
        var words = Sakasho("ngWords").AsArray().Select(w => (string)w).ToList();
        var refused = (request["texts"] as JsonObject ?? new JsonObject())
            .Where(text => words.Any(word => ((string)text.Value ?? "").Contains(word, StringComparison.OrdinalIgnoreCase)))
            .Select(text => text.Key).ToList();
        if (refused.Count > 0)
            throw new ServerError(400, 200, "to be corrected: " + string.Join(", ", refused));
        return new JsonObject();
    }

    /// <summary>
    /// The address of one of the server's web pages, under SAKASHO_WEB_ENDPOINT (default this
    /// machine), with the player, a one-time token and the page's parameters in its query.
    /// </summary>
    private JsonObject WebPageURL(JsonObject request)
    {
        string page = (string)request["page"];
        if (string.IsNullOrEmpty(page))
            throw new ServerError(400, 0, "page is required");
        string endpoint = Environment.GetEnvironmentVariable("SAKASHO_WEB_ENDPOINT") ?? "http://localhost:8081";
        var query = new List<string> { "player_id=" + playerId, "token=" + Guid.NewGuid().ToString("N") };
        foreach (var parameter in request["parameters"] as JsonObject ?? new JsonObject())
            query.Add(Uri.EscapeDataString(parameter.Key) + "=" + Uri.EscapeDataString(parameter.Value?.ToString() ?? ""));
        return new JsonObject { ["url"] = endpoint.TrimEnd('/') + "/" + Uri.EscapeDataString(page) + "?" + string.Join("&", query) };
    }

    private static JsonObject VerifyFacebookToken(JsonObject request) =>
        string.IsNullOrEmpty((string)request["accessToken"])
            ? throw new ServerError(400, 0, "accessToken is required")
            : throw new ServerError(401, 0, "the Facebook token cannot be verified: no sign-in service is reached from this server");

    private JsonObject CreatePlayer(JsonObject request)
    {
        if (playerId > 0)
            throw new ServerError(400, 0, "this device is already logged in as player " + playerId);
        playerId = ++lastPlayerId;
        return new JsonObject { ["player_id"] = playerId };
    }

    /// <summary>
    /// Moves the player who was given the passphrase to this device, once: the only passphrase this
    /// server gives is this device's own player's.
    /// </summary>
    private JsonObject CreatePlayerByPassphrase(JsonObject request)
    {
        if (passphrase == null || passphraseExpiredAt <= Now || (string)request["passphrase"] != passphrase)
            throw new ServerError(404, 0, "no player has the passphrase " + request["passphrase"]);
        passphrase = null;
        return new JsonObject { ["player_id"] = playerId };
    }

    /// <summary>Answers a call that takes no callback (callback id 0): the player's id.</summary>
    public int Query(string api) => api == "SakashoLoginSettingGetPlayerId" ? playerId : -1;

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
        if (playerId <= 0 && !PlayerFreeApis.Contains(api))
            return ServerError.Encode(401, 0, "no player is logged in on this device");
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
        // The server gives out only this player's code, so every other code is unknown.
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
    /// Keeps playerSaveData under each of names: its part under that name when it is a JSON object
    /// holding the name, else the whole. The token of the last save must come back with the next
    /// one; the answer carries the new token and the times of the first and this save.
    /// </summary>
    private JsonObject Save(JsonObject request, JsonObject reply)
    {
        string token = (string)request["token"];
        if (saveToken != null && token != null && token != saveToken)
            throw new ServerError(409, 0, "the save data changed since the token was given");
        string playerSaveData = (string)request["playerSaveData"];
        var byName = playerSaveData != null && playerSaveData.TrimStart().StartsWith("{") ? JsonNode.Parse(playerSaveData) as JsonObject : null;
        foreach (var name in request["names"] as JsonArray ?? new JsonArray())
            saveData[(string)name] = byName?[(string)name] is JsonNode part ? (part is JsonValue v && v.TryGetValue(out string s) ? s : part.ToJsonString()) : playerSaveData;
        saveToken = Guid.NewGuid().ToString("N");
        firstSavedAt = firstSavedAt == 0 ? Now : firstSavedAt;
        reply["token"] = saveToken;
        reply["created_at"] = firstSavedAt;
        reply["updated_at"] = Now;
        reply["data_status"] = 0;
        return reply;
    }

    /// <summary>
    /// A save that also marks the inventory entries inventoryIds received and, withCleanup, drops
    /// the received entries from the inventory.
    /// </summary>
    private JsonObject SavePlayerData(JsonObject request)
    {
        var ids = (request["inventoryIds"] as JsonArray ?? new JsonArray()).Select(i => (int)i).ToList();
        var entries = ids.Select(id => inventories.FirstOrDefault(e => (int)e["id"] == id)
            ?? throw new ServerError(404, 304, "no inventory entry " + id)).ToList(); // INVENTORY_NOT_FOUND
        var reply = Save(request, new JsonObject());
        foreach (var entry in entries)
            entry["is_received"] = true;
        if ((bool?)request["withCleanup"] ?? false)
            inventories.RemoveAll(e => (bool?)e["is_received"] ?? false);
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
        return Pages(new JsonObject
        {
            ["information"] = new JsonArray(open.Skip((page - 1) * ipp).Take(ipp).Select(i => i.DeepClone()).ToArray()),
            ["total"] = open.Count,
        }, request, open.Count);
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

    /// <summary>
    /// The named master tables, each as {"data": [rows]}. The master data file holds the rows of
    /// the tables that have any; every other table the game names has none.
    /// </summary>
    private JsonObject GetMasters(JsonObject request)
    {
        var tables = new JsonObject();
        foreach (var name in request["names"] as JsonArray ?? throw new ServerError(400, 0, "names is required"))
        {
            if (string.IsNullOrEmpty((string)name))
                throw new ServerError(400, 0, "a master table has a name");
            tables[(string)name] = new JsonObject { ["data"] = master["master"]?[(string)name]?.DeepClone() ?? new JsonArray() };
        }
        return new JsonObject { ["master"] = tables };
    }

    private static List<T> Page<T>(List<T> all, JsonObject request)
    {
        int page = (int?)request["page"] ?? 1, ipp = (int?)request["ipp"] ?? all.Count;
        if (page < 1 || ipp < 0)
            throw new ServerError(400, 0, "page starts at 1 and ipp at 0");
        return all.Skip((page - 1) * ipp).Take(ipp).ToList();
    }

    /// <summary>Adds the page numbers of a paged answer to reply: the previous, this and the next (0: none).</summary>
    private static JsonObject Pages(JsonObject reply, JsonObject request, int total)
    {
        int page = (int?)request["page"] ?? 1, ipp = (int?)request["ipp"] ?? total;
        reply["previous_page"] = page > 1 ? page - 1 : 0;
        reply["current_page"] = page;
        reply["next_page"] = page * ipp < total ? page + 1 : 0;
        return reply;
    }

    /// <summary>The id of another player on this server; a call about this player itself or an unknown one is refused.</summary>
    private int OtherPlayer(int id) =>
        id == playerId ? throw new ServerError(400, 0, "a player is not its own friend")
        : OtherPlayers.Any(p => (int)p["player_id"] == id) ? id : throw new ServerError(404, 0, "no player " + id);

    private ServerError NoRequestFrom(int id) => new ServerError(404, 0, "player " + OtherPlayer(id) + " sent no friend request");

    /// <summary>Sends a friend request to another player, who keeps it; the answer counts the requests sent.</summary>
    private JsonObject SendFriendRequest(JsonObject request)
    {
        int id = OtherPlayer((int)request["playerId"]);
        if (friends.Contains(id))
            throw new ServerError(400, 400, "player " + id + " is a friend already"); // AlreadyFriend
        sentRequests.TryAdd(id, Now);
        return new JsonObject { ["count"] = sentRequests.Count };
    }

    /// <summary>The names of the saved data asked for.</summary>
    private static List<string> Names(JsonObject request) =>
        (request["names"] as JsonArray ?? new JsonArray()).Select(n => (string)n).ToList();

    private static IEnumerable<int> PlayerIds(JsonObject request) =>
        (request["playerIds"] as JsonArray ?? throw new ServerError(400, 0, "playerIds is required")).Select(i => (int)i);

    private JsonObject Balances(IEnumerable<int> currencyIds) => new JsonObject
    {
        ["balances"] = new JsonArray(currencyIds.Select(id => (JsonNode)new JsonObject { ["id"] = id, ["total"] = balances.GetValueOrDefault(id) }).ToArray()),
    };

    private JsonObject GetRemainingForCurrencyIds(JsonObject request) =>
        Balances((request["currencyIds"] as JsonArray ?? throw new ServerError(400, 0, "currencyIds is required")).Select(i => (int)i));

    private JsonObject GetProducts(JsonObject request)
    {
        int? currencyId = (int?)request["currencyId"], label = (int?)request["label"], productType = (int?)request["productType"];
        var found = Sakasho("products").AsArray().Where(p =>
            (currencyId == null || (int)p["currency_id"] == currencyId) &&
            (label == null || (int?)p["label"] == label) &&
            (int?)p["lot_type"] == productType).ToList();
        var page = Page(found, request);
        int pageNumber = (int?)request["page"] ?? 1, ipp = (int?)request["ipp"] ?? found.Count;
        return new JsonObject
        {
            // What the server keeps for itself (the lot's table, the box, the items) is not shown.
            ["products"] = new JsonArray(page.Select(p =>
            {
                var shown = p.DeepClone().AsObject();
                foreach (var key in new[] { "lot_type", "lot", "box", "items" }) shown.Remove(key);
                return (JsonNode)shown;
            }).ToArray()),
            ["next_page"] = pageNumber * ipp < found.Count ? pageNumber + 1 : 0,
        };
    }

    /// <summary>
    /// Buys with the player's virtual currency: quantity times the product's price comes off the
    /// balance of the product's currency; a lot is drawn quantity times, any other product gives its
    /// items quantity times. What is given goes into the player's inventory, not received yet, and
    /// comes back under "inventories". Real money is never taken: a product sold for it asks for the
    /// birth year first, and then ends unpaid.
    /// </summary>
    private JsonObject Purchase(JsonObject request)
    {
        int productId = (int)request["productId"], quantity = (int)request["quantity"], currencyId = (int)request["currencyId"];
        var product = Sakasho("products").AsArray().FirstOrDefault(p => (int)p["id"] == productId)?.AsObject() ?? throw new ServerError(404, 0, "no product " + productId);
        if ((int)product["currency_id"] != currencyId)
            throw new ServerError(400, 0, "product " + productId + " is not sold for currency " + currencyId);
        if (quantity < 1)
            throw new ServerError(400, 0, "quantity starts at 1");
        if (currencyId == RealMoney)
            throw birthYear == 0 ? new ServerError(400, 301, "the birth year is required") // REQUIRE_BIRTH_YEAR
                : new ServerError(402, 101, "unpaid: no store is reached from this server"); // STORE_SERVER_ERROR
        long cost = (long)product["price"] * quantity;
        if (balances.GetValueOrDefault(currencyId) < cost)
            throw new ServerError(400, 300, "the balance of currency " + currencyId + " is below " + cost); // INSUFFICIENT_CURRENCY
        var items = product["lot_type"] != null
            ? Enumerable.Range(0, quantity).Select(i => Draw(product)).ToList()
            : (product["items"] as JsonArray ?? new JsonArray()).Select(i =>
            {
                var item = i.DeepClone().AsObject();
                item["item_count"] = (int)i["item_count"] * quantity;
                return item;
            }).ToList();
        balances[currencyId] = balances.GetValueOrDefault(currencyId) - cost;
        if (product["group_key"] != null)
            boughtCountByGroup[(int)product["group_key"]] = boughtCountByGroup.GetValueOrDefault((int)product["group_key"]) + quantity;
        var reply = Balances(new[] { currencyId });
        reply["inventories"] = new JsonArray(items.Select(item => Give(item, (string)product["name"]).DeepClone()).ToArray());
        return reply;
    }

    /// <summary>Puts the item into the player's inventory (the present box), not received yet.</summary>
    private JsonObject Give(JsonObject item, string message)
    {
        var entry = item.DeepClone().AsObject();
        entry["id"] = inventories.Select(e => (int)e["id"]).DefaultIfEmpty(0).Max() + 1;
        entry["is_received"] = false;
        entry["created_at"] = Now;
        entry["message"] = message;
        inventories.Add(entry);
        return entry;
    }

    /// <summary>The product of the master data that is a lot of the type asked for.</summary>
    private JsonObject Product(int id, int lotType) =>
        Sakasho("products").AsArray().FirstOrDefault(p => (int)p["id"] == id && (int?)p["lot_type"] == lotType)?.AsObject()
        ?? throw new ServerError(404, 0, "no lot product " + id + " of type " + lotType);

    private static JsonObject Box(JsonObject product) =>
        product["box"] as JsonObject ?? throw new ServerError(500, 0, "box lot " + product["id"] + " has no box");

    private List<JsonObject> Segments(int productId) => Box(Product(productId, BoxLot))["segments"].AsArray().Select(g => g.AsObject()).ToList();

    /// <summary>What is left of each segment of the player's box: a full box at first, and again once all of it is drawn.</summary>
    private Dictionary<int, int> PlayerBox(int productId)
    {
        if (!boxes.TryGetValue(productId, out var box) || box.Values.All(rest => rest == 0))
            boxes[productId] = box = Segments(productId).ToDictionary(g => (int)g["id"], g => (int)g["count"]);
        return box;
    }

    /// <summary>
    /// One draw of the lot, as the item it gives: an entry of its lot table, by weight; of a box lot,
    /// a segment of the player's box, by what is left of it, which the draw takes.
    /// </summary>
    private JsonObject Draw(JsonObject product)
    {
        if ((int?)product["lot_type"] == BoxLot)
        {
            var box = PlayerBox((int)product["id"]);
            int segment = Pick(box.Where(g => g.Value > 0).ToList(), g => g.Value).Key;
            box[segment]--;
            var drawn = Segments((int)product["id"]).First(g => (int)g["id"] == segment);
            return new JsonObject { ["item_type"] = 0, ["item_name"] = "CharacterMaster", ["item_value"] = (int)drawn["character_id"], ["item_count"] = 1 };
        }
        var lot = (product["lot"] as JsonArray ?? throw new ServerError(500, 0, "lot " + product["id"] + " has no lot table")).Select(e => e.AsObject()).ToList();
        var item = Pick(lot, e => (int)e["weight"]).DeepClone().AsObject();
        item.Remove("weight");
        return item;
    }

    private T Pick<T>(List<T> choices, Func<T, int> weight)
    {
        int roll = random.Next(choices.Sum(weight));
        foreach (var choice in choices)
        {
            roll -= weight(choice);
            if (roll < 0)
                return choice;
        }
        throw new ServerError(500, 0, "nothing is left to draw");
    }

    private JsonObject GetGroupedProductBoughtCount(JsonObject request) => new JsonObject
    {
        ["product_groups"] = new JsonArray((request["groupKeys"] as JsonArray ?? new JsonArray()).Select(k =>
            (JsonNode)new JsonObject { ["id"] = (int)k, ["group_key"] = (int)k, ["bought_quantity"] = boughtCountByGroup.GetValueOrDefault((int)k) }).ToArray()),
    };

    /// <summary>
    /// Moves the currency held in the player's inventory entries into the balances; an id that is
    /// not in the inventory, or received already, fails the whole call (INVENTORY_NOT_FOUND)
    /// before anything moves.
    /// </summary>
    private JsonObject ReceiveVirtualCurrencyFromInventory(JsonObject request)
    {
        var ids = (request["ids"] as JsonArray ?? throw new ServerError(400, 0, "ids is required")).Select(i => (int)i).ToList();
        var entries = ids.Select(id => inventories.FirstOrDefault(e => (int)e["id"] == id && (int?)e["item_type"] == VirtualCurrency && !((bool?)e["is_received"] ?? false))
            ?? throw new ServerError(404, 304, "no unreceived currency in inventory entry " + id)).ToList(); // INVENTORY_NOT_FOUND
        foreach (var entry in entries)
        {
            int currencyId = (int)entry["item_value"];
            balances[currencyId] = balances.GetValueOrDefault(currencyId) + (long)entry["item_count"];
            entry["is_received"] = true;
        }
        return Balances(entries.Select(e => (int)e["item_value"]).Distinct());
    }

    /// <summary>
    /// One page of the player's inventory entries (the present box), optionally only those not
    /// received yet, of the item type asked for (-1: any type).
    /// </summary>
    private JsonObject GetInventories(JsonObject request)
    {
        bool onlyUnreceived = (bool?)request["onlyUnreceived"] ?? false;
        int? itemType = (int?)request["itemType"];
        var found = inventories.Where(e => (!onlyUnreceived || !((bool?)e["is_received"] ?? false)) && (itemType == null || itemType == -1 || (int?)e["item_type"] == itemType)).ToList();
        return Pages(new JsonObject { ["inventories"] = new JsonArray(Page(found, request).Select(e => e.DeepClone()).ToArray()) }, request, found.Count);
    }

    private IEnumerable<JsonNode> OpenLoginBonuses() =>
        Sakasho("loginBonuses").AsArray().Where(b => (long)b["open_at"] <= Now && Now < (long)b["close_at"]);

    private JsonObject GetLoginBonuses(JsonObject request)
    {
        var open = OpenLoginBonuses().ToList();
        int page = (int?)request["page"] ?? 1, ipp = (int?)request["ipp"] ?? open.Count;
        return new JsonObject
        {
            ["login_bonuses"] = new JsonArray(Page(open, request).Select(b => b.DeepClone()).ToArray()),
            ["next_page"] = page * ipp < open.Count ? page + 1 : 0,
        };
    }

    private static IEnumerable<int> LoginBonusIds(JsonObject request) =>
        (request["loginBonusIds"] as JsonArray ?? throw new ServerError(400, 0, "loginBonusIds is required")).Select(i => (int)i);

    /// <summary>The player's status in the login bonus: its count and when it was last counted.</summary>
    private JsonObject LoginBonusStatus(int id)
    {
        if (!loginBonusStatuses.TryGetValue(id, out var status))
            loginBonusStatuses[id] = status = new JsonObject { ["id"] = id, ["count"] = 0, ["last_received_at"] = 0L };
        // One count a day (UTC days).
        status["can_receive_next"] = (long)status["last_received_at"] / 86400 < Now / 86400;
        return status;
    }

    /// <summary>
    /// Counts today's login once in each open login bonus asked for; the items of the prize whose
    /// required count is reached go to the player's inventory, and come back in the answer.
    /// </summary>
    private JsonObject IncrementLoginCount(JsonObject request)
    {
        var given = new JsonArray();
        var statuses = new JsonArray();
        foreach (int id in LoginBonusIds(request).Distinct())
        {
            var bonus = OpenLoginBonuses().FirstOrDefault(b => (int)b["id"] == id) ?? throw new ServerError(404, 0, "no open login bonus " + id);
            var status = LoginBonusStatus(id);
            if ((bool)status["can_receive_next"])
            {
                status["count"] = (int)status["count"] + 1;
                status["last_received_at"] = Now;
                var prize = (bonus["prizes"] as JsonArray ?? new JsonArray()).FirstOrDefault(r => (int)r["required_count"] == (int)status["count"]);
                foreach (var item in prize?["items"] as JsonArray ?? new JsonArray())
                    given.Add(Give(item.AsObject(), (string)prize["inventory_message"]).DeepClone());
            }
            statuses.Add(LoginBonusStatus(id).DeepClone());
        }
        return new JsonObject { ["statuses"] = statuses, ["items"] = given };
    }

    /// <summary>
    /// The saved data of the players asked for, under the names asked for: this player's saves and
    /// the other players' data of players.json, in the same shape (Keyed); players this server does
    /// not know are left out.
    /// </summary>
    private JsonObject GetPlayerData(JsonObject request)
    {
        var names = Names(request);
        return new JsonObject { ["players"] = new JsonArray(PlayerIds(request).Distinct().Select(id => (JsonNode)PlayerEntry(id, names)).Where(p => p != null).ToArray()) };
    }

    /// <summary>The player's data under the names asked for, with its id and when it changed; null for a player this server does not know.</summary>
    private JsonObject PlayerEntry(int id, List<string> names)
    {
        var other = OtherPlayers.FirstOrDefault(p => (int)p["player_id"] == id);
        if (id != playerId && other == null)
            return null;
        var data = new JsonObject();
        foreach (var name in names)
        {
            if (id == playerId && saveData.TryGetValue(name, out string saved))
                data[name] = Keyed(saved);
            else if (other?["player_data"]?[name] is JsonNode held)
                data[name] = Keyed(held);
        }
        return new JsonObject { ["player_id"] = id, ["updated_at"] = (long?)other?["updated_at"] ?? Now, ["player_data"] = data };
    }

    /// <summary>
    /// The other players whose data holds the criteria's value (a column of that name in their data's
    /// rows) within from..to, in the order asked, with their data under the names asked; the
    /// searcher is never among them.
    /// </summary>
    private JsonObject SearchForPlayer(JsonObject request)
    {
        var criteria = request["criteria"] as JsonObject;
        string name = (string)criteria?["name"];
        long? from = (long?)criteria?["from"], to = (long?)criteria?["to"];
        var names = Names(request);
        var found = OtherPlayers.Where(p => name == null || Column(p, name) is long value && (from == null || value >= from) && (to == null || value <= to));
        found = (string)request["order"] switch
        {
            "MAINUNIT_STRENGTH_DESC" => found.OrderByDescending(p => Column(p, "main_unit_strength") ?? 0),
            "ActivityDesc" => found.OrderByDescending(p => (long?)p["updated_at"] ?? 0),
            _ => found.OrderBy(p => random.Next()),
        };
        var players = found.ToList();
        return Pages(new JsonObject
        {
            ["players"] = new JsonArray(Page(players, request).Select(p =>
            {
                var entry = PlayerEntry((int)p["player_id"], names);
                entry["is_friend"] = friends.Contains((int)p["player_id"]);
                return (JsonNode)entry;
            }).ToArray()),
        }, request, players.Count);
    }

    /// <summary>The rows of saved data: its JSON text or object, a list of rows, rows under "data", or one row.</summary>
    private static IEnumerable<JsonObject> Rows(JsonNode saved)
    {
        if (saved is JsonValue value && value.TryGetValue(out string text))
            saved = JsonNode.Parse(text);
        var rows = saved as JsonArray ?? saved?["data"] as JsonArray;
        return rows != null ? rows.OfType<JsonObject>() : saved is JsonObject row ? new[] { row } : Enumerable.Empty<JsonObject>();
    }

    /// <summary>Saved data as the game reads another player's: a JSON object of its rows, keyed by their place (1, 2, ...).</summary>
    private static JsonObject Keyed(JsonNode saved) =>
        new JsonObject(Rows(saved).Select((row, i) => KeyValuePair.Create((i + 1).ToString(), (JsonNode)row.DeepClone())));

    private static long? Column(JsonObject player, string name) =>
        (player["player_data"] as JsonObject ?? new JsonObject()).SelectMany(d => Rows(d.Value)).Select(row => (long?)row[name]).FirstOrDefault(v => v != null);

    /// <summary>
    /// A ranking of the master data computed from the scores the players saved: the ranking names
    /// the saved data ("data") and the key of its score there ("key"). The higher score ranks first
    /// and equal scores share a rank; the friends' ranking (type 1) holds the player and its friends.
    /// </summary>
    private List<JsonObject> Ranks(JsonObject request)
    {
        int id = (int)request["rankingId"];
        var ranking = Sakasho("rankings").AsArray().FirstOrDefault(k => (int)k["id"] == id) ?? throw new ServerError(404, 501, "no ranking " + id); // NO_RANKING
        string data = (string)ranking["data"], key = (string)ranking["key"];
        bool friendsOnly = (int?)request["type"] == 1;
        var scores = new List<(int Player, double Score)>();
        if (Score(saveData.GetValueOrDefault(data), key) is double own)
            scores.Add((playerId, own));
        foreach (var other in OtherPlayers.Where(p => !friendsOnly || friends.Contains((int)p["player_id"])))
            if (Score(other["player_data"]?[data], key) is double score)
                scores.Add(((int)other["player_id"], score));
        var sorted = scores.OrderByDescending(e => e.Score).ToList();
        return sorted.Select((e, i) => new JsonObject
        {
            ["id"] = i + 1, ["player_id"] = e.Player, ["rank"] = sorted.FindIndex(f => f.Score == e.Score) + 1, ["score"] = e.Score,
        }).ToList();
    }

    private static double? Score(JsonNode saved, string key) =>
        saved == null ? null : Rows(saved).Select(row => (double?)row["scores"]?[key]).FirstOrDefault(v => v != null);

    private JsonObject AddToBlacklist(JsonObject request)
    {
        var ids = PlayerIds(request).Where(id => !blacklist.Contains(id)).Distinct().ToList();
        if (ids.Contains(playerId))
            throw new ServerError(400, 0, "a player cannot block itself");
        if (blacklist.Count + ids.Count > (int)Sakasho("blacklistLimit"))
            throw new ServerError(400, 605, "the black list is full"); // MIDDLEWARE_SERVER_BLACK_LIST_ADD_COUNT_OVER
        blacklist.AddRange(ids);
        return new JsonObject();
    }

    private JsonObject Thread(JsonObject request) =>
        threads.FirstOrDefault(t => (int)t["thread_id"] == (int)request["threadId"])
        ?? throw new ServerError(404, 600, "no thread " + request["threadId"]); // MIDDLEWARE_SERVER_BBS_THREAD_NOT_FOUND_ERROR

    private static void SetThreadInfo(JsonObject thread, JsonObject request)
    {
        foreach (var (key, name) in new[] { ("title", "title"), ("detail", "detail"), ("threadGroup", "thread_group"), ("minCommentBytes", "min_comment_bytes"),
                     ("maxCommentBytes", "max_comment_bytes"), ("maxComments", "max_comments"), ("expireDays", "expire_days"), ("threadScore", "thread_score"),
                     ("readPlayerIds", "read_player_ids"), ("writePlayerIds", "write_player_ids"), ("updatePlayerIds", "update_player_ids") })
            thread[name] = request[key]?.DeepClone();
        thread["apply_owner_blacklist"] = (int?)request["applyOwnerBlacklist"] == 1;
    }

    private JsonObject CreateThread(JsonObject request)
    {
        var thread = new JsonObject { ["thread_id"] = ++lastThreadId, ["thread_owner_id"] = playerId, ["comments_count"] = 0, ["created_at"] = Now };
        SetThreadInfo(thread, request);
        threads.Add(thread);
        return new JsonObject { ["thread_id"] = lastThreadId };
    }

    private JsonObject UpdateThread(JsonObject request)
    {
        var thread = Thread(request);
        if ((int)thread["thread_owner_id"] != playerId)
            throw new ServerError(403, 0, "only the thread's owner changes it");
        SetThreadInfo(thread, request);
        return new JsonObject { ["thread_id"] = thread["thread_id"].DeepClone() };
    }

    private JsonObject DeleteThread(JsonObject request)
    {
        var thread = Thread(request);
        if ((int)thread["thread_owner_id"] != playerId)
            throw new ServerError(403, 0, "only the thread's owner deletes it");
        threads.Remove(thread);
        comments.RemoveAll(c => (int)c["thread_id"] == (int)thread["thread_id"]);
        return new JsonObject();
    }

    private JsonObject GetThreads(JsonObject request)
    {
        int? owner = (int?)request["threadOwnerId"];
        string group = (string)request["threadGroup"];
        bool all = ((int?)request["op"] ?? 0) == 0;
        var found = threads.Where(t =>
        {
            var tests = new List<bool>();
            if (owner != null) tests.Add((int)t["thread_owner_id"] == owner);
            if (group != null) tests.Add((string)t["thread_group"] == group);
            return tests.Count == 0 || (all ? tests.All(x => x) : tests.Any(x => x));
        }).ToList();
        if ((int?)request["sortOrder"] == 1)
            found.Reverse();
        return new JsonObject { ["threads"] = new JsonArray(Page(found, request).Select(t => t.DeepClone()).ToArray()) };
    }

    /// <summary>
    /// Writes a comment: its length in bytes within the thread's limits, the thread not full,
    /// and the writer not on the owner's black list where the thread applies it.
    /// </summary>
    private JsonObject CreateThreadComment(JsonObject request)
    {
        var thread = Thread(request);
        string content = (string)request["content"] ?? "";
        int bytes = System.Text.Encoding.UTF8.GetByteCount(content);
        if (bytes < (int?)thread["min_comment_bytes"] || bytes > (int?)thread["max_comment_bytes"])
            throw new ServerError(400, 0, "the comment's length is out of the thread's limits");
        if ((int)thread["comments_count"] >= ((int?)thread["max_comments"] ?? int.MaxValue))
            throw new ServerError(400, 603, "the thread is full"); // MIDDLEWARE_SERVER_BBS_MAX_COMMENTS_OVER
        int index = comments.Where(c => (int)c["thread_id"] == (int)thread["thread_id"]).Select(c => (int)c["comment_index"]).DefaultIfEmpty(0).Max() + 1;
        comments.Add(new JsonObject
        {
            ["thread_id"] = (int)thread["thread_id"], ["thread_owner_id"] = (int)thread["thread_owner_id"], ["comment_index"] = index,
            ["content"] = content, ["comment_writer_id"] = playerId, ["written_at"] = Now, ["deleted"] = false,
        });
        thread["comments_count"] = (int)thread["comments_count"] + 1;
        return new JsonObject { ["comment_index"] = index };
    }

    private JsonObject DeleteThreadComment(JsonObject request)
    {
        var thread = Thread(request);
        int index = (int)request["commentIndex"];
        var comment = comments.FirstOrDefault(c => (int)c["thread_id"] == (int)thread["thread_id"] && (int)c["comment_index"] == index && !(bool)c["deleted"])
            ?? throw new ServerError(404, 602, "no comment " + index); // MIDDLEWARE_SERVER_BBS_COMMENT_NOT_FOUND_ERROR
        if ((int)comment["comment_writer_id"] != playerId && (int)thread["thread_owner_id"] != playerId)
            throw new ServerError(403, 0, "only the comment's writer or the thread's owner deletes it");
        comment["deleted"] = true;
        thread["comments_count"] = (int)thread["comments_count"] - 1;
        return new JsonObject();
    }

    private JsonObject GetThreadComments(JsonObject request)
    {
        var thread = Thread(request);
        int writer = (int?)request["writerId"] ?? 0;
        bool excludeDeleted = (bool?)request["excludeDeleted"] ?? false;
        var found = comments.Where(c => (int)c["thread_id"] == (int)thread["thread_id"] && (writer == 0 || (int)c["comment_writer_id"] == writer) && !(excludeDeleted && (bool)c["deleted"])).ToList();
        if ((int?)request["sortOrder"] == 1)
            found.Reverse();
        return new JsonObject
        {
            ["thread"] = thread.DeepClone(),
            ["thread_id"] = (int)thread["thread_id"],
            ["thread_owner_id"] = (int)thread["thread_owner_id"],
            // A comment is answered without its thread's ids, which the thread above holds.
            ["comments"] = new JsonArray(Page(found, request).Select(c =>
            {
                var comment = c.DeepClone().AsObject();
                comment.Remove("thread_id");
                comment.Remove("thread_owner_id");
                return (JsonNode)comment;
            }).ToArray()),
        };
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
