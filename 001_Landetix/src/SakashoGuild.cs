using System.Runtime.InteropServices;
using System.Collections;
using Sakasho.JSON;

/// <summary>
/// Static wrappers over the native "sakasho" guild entry points. Each public method encodes its
/// arguments as a JSON object with MiniJSON, passes the matching native function to the inherited
/// Call along with the callbacks, and wraps the result in a SakashoAPICallContext. These wrappers
/// do no validation of their own.
/// </summary>
public class SakashoGuild : SakashoAPIBase
{
	/// <summary>
	/// Every import binds by EntryPoint name and shares the (int callbackId, string json) -&gt; int
	/// shape. A new entry must match the exported symbol exactly and keep this signature, or it
	/// will not fit the Call pattern used below.
	/// </summary>
	[DllImport ("sakasho", EntryPoint = "SakashoGuildGetGuildRecord")]
	private static extern int SakashoGuildGetGuildRecord (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildSendGuildRequest")]
	private static extern int SakashoGuildSendGuildRequest (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildDeleteGuildRequest")]
	private static extern int SakashoGuildDeleteGuildRequest (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildCreateGuild")]
	private static extern int SakashoGuildCreateGuild (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildClaimGuildPoint")]
	private static extern int SakashoGuildClaimGuildPoint (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildGetMyGuildStatus")]
	private static extern int SakashoGuildGetMyGuildStatus (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildGetGuildPolicyRecords")]
	private static extern int SakashoGuildGetGuildPolicyRecords (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildGetGuildMembers")]
	private static extern int SakashoGuildGetGuildMembers (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildDonateGuildPoint")]
	private static extern int SakashoGuildDonateGuildPoint (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildLeaveGuild")]
	private static extern int SakashoGuildLeaveGuild (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildSetDenyGuildMasterFlag")]
	private static extern int SakashoGuildSetDenyGuildMasterFlag (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildAcceptGuildRequest")]
	private static extern int SakashoGuildAcceptGuildRequest (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildRejectGuildRequest")]
	private static extern int SakashoGuildRejectGuildRequest (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildDeleteGuildMember")]
	private static extern int SakashoGuildDeleteGuildMember (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildArrangeGuildMemberOrder")]
	private static extern int SakashoGuildArrangeGuildMemberOrder (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildUpdateGuild")]
	private static extern int SakashoGuildUpdateGuild (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildResignGuildMaster")]
	private static extern int SakashoGuildResignGuildMaster (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildDeleteGuild")]
	private static extern int SakashoGuildDeleteGuild (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildSearchGuilds")]
	private static extern int SakashoGuildSearchGuilds (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildGetMyGuildMembers")]
	private static extern int SakashoGuildGetMyGuildMembers (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildGetMyGuildRecord")]
	private static extern int SakashoGuildGetMyGuildRecord (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildGetPlayerGuildRecords")]
	private static extern int SakashoGuildGetPlayerGuildRecords (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildGetGuildRequests")]
	private static extern int SakashoGuildGetGuildRequests (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildGetGuildRecords")]
	private static extern int SakashoGuildGetGuildRecords (int callbackId, string json);
	[DllImport ("sakasho", EntryPoint = "SakashoGuildRejectGuildRequests")]
	private static extern int SakashoGuildRejectGuildRequests (int callbackId, string json);

	/// <summary>
	/// 謖・ｮ壹・繧ｮ繝ｫ繝牙织蝣ｱ蜿門ｾ・
	///
	/// 謖・ｮ壹・繧ｮ繝ｫ繝牙織蝣ｱ繧貞叙蠕励〒縺阪∪縺吶・	/// </summary>
	/// <param name="guildId">繧ｮ繝ｫ繝陰D</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetGuildRecord(
		int guildId,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// JSON keys are spelled per call: "guildId" here, but "guild_id", "player_id" and
		// "playerId" elsewhere. Each key names the field sent for that call, so keep the spelling
		// as it stands rather than unifying them.
		hashtable ["guildId"] = guildId;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildGetGuildRecord, json, onSuccess, onError));
	}

	/// <summary>
	/// Sends a join request to the given guild.
	/// </summary>
	/// <param name="guild_id">Guild ID</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext SendGuildRequest(
		int guild_id,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// This call uses the snake_case key "guild_id", unlike GetGuildRecord and GetGuildMembers,
		// which use "guildId".
		hashtable ["guild_id"] = guild_id;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildSendGuildRequest, json, onSuccess, onError));
	}

	/// <summary>
	/// Cancels the join requests sent by the current player.
	/// </summary>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext DeleteGuildRequest(
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		// This call takes no parameters, so an empty string is passed rather than an encoded empty
		// Hashtable. The other parameterless calls below do the same.
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildDeleteGuildRequest, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Creates a guild.
	/// </summary>
	/// <param name="name">Guild name</param>
	/// <param name="description">Guild description</param>
	/// <param name="policyId">Policy ID</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext CreateGuild(
		string name,
		string description,
		int policyId,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// A null name or description is left out of the JSON entirely rather than sent as null.
		// Only non-null strings appear in the payload.
		if (null != name) {
			hashtable ["name"] = name;
		}
		if (null != description) {
			hashtable ["description"] = description;
		}
		// policyId is a value type, so it is always sent; 0 is included like any other value.
		hashtable ["policyId"] = policyId;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildCreateGuild, json, onSuccess, onError));
	}

	/// <summary>
	/// Claims guild points.
	/// </summary>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext ClaimGuildPoint(
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildClaimGuildPoint, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Gets the current player's guild status.
	/// </summary>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetMyGuildStatus(
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildGetMyGuildStatus, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Gets the list of guild policies.
	/// </summary>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetGuildPolicyRecords(
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildGetGuildPolicyRecords, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Gets the members of the given guild.
	/// </summary>
	/// <param name="guildId">Guild ID</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetGuildMembers(
		int guildId,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		hashtable ["guildId"] = guildId;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildGetGuildMembers, json, onSuccess, onError));
	}

	/// <summary>
	/// Donates points to the current player's guild.
	/// </summary>
	/// <param name="point">Points to donate</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext DonateGuildPoint(
		int point,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// point is passed through unchecked, so zero or negative amounts reach the native call as
		// given.
		hashtable ["point"] = point;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildDonateGuildPoint, json, onSuccess, onError));
	}

	/// <summary>
	/// Leaves the current player's guild.
	/// </summary>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext LeaveGuild(
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildLeaveGuild, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Sets whether the current player declines becoming guild master.
	/// </summary>
	/// <param name="denyFlag">Deny flag</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext SetDenyGuildMasterFlag(
		bool denyFlag,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// The bool is stored boxed and encoded as a JSON boolean, not as 0/1.
		hashtable ["denyFlag"] = denyFlag;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildSetDenyGuildMasterFlag, json, onSuccess, onError));
	}

	/// <summary>
	/// Gets the join requests sent to the current player's guild, in ascending order.
	/// </summary>
	/// <param name="page">Page number</param>
	/// <param name="ipp">Items per page</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetGuildRequests(
		int page,
		int ipp,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		// This overload defaults to ascending order, which sends sortOrder = 1
		// (RequestOrder.ORDER_ASC).
		return GetGuildRequests (page, ipp, RequestOrder.ORDER_ASC, onSuccess, onError);
	}

	/// <summary>
	/// Accepts a join request from the given player.
	/// </summary>
	/// <param name="player_id">Player ID</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext AcceptGuildRequest(
		int player_id,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// Accept and Reject both use the snake_case key "player_id", while DeleteGuildMember uses
		// "playerId".
		hashtable ["player_id"] = player_id;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildAcceptGuildRequest, json, onSuccess, onError));
	}

	/// <summary>
	/// Rejects a join request from the given player.
	/// </summary>
	/// <param name="player_id">Player ID</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext RejectGuildRequest(
		int player_id,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		hashtable ["player_id"] = player_id;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildRejectGuildRequest, json, onSuccess, onError));
	}

	/// <summary>
	/// Removes the given member from the guild.
	/// </summary>
	/// <param name="playerId">Player ID</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext DeleteGuildMember(
		int playerId,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// This call uses the camelCase key "playerId", unlike the accept and reject calls.
		hashtable ["playerId"] = playerId;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildDeleteGuildMember, json, onSuccess, onError));
	}

	/// <summary>
	/// Moves the given members to a position in the member order.
	/// </summary>
	/// <param name="memberPlayerIds">Member player IDs</param>
	/// <param name="index">Target position</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext ArrangeGuildMemberOrder(
		int[] memberPlayerIds,
		int index,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// The ids are copied element by element into an ArrayList, keeping their order and any
		// duplicates. An empty array yields an empty list, not null.
		if (null != memberPlayerIds) {
			ArrayList _memberPlayerIds = new ArrayList ();
			foreach (int memberPlayerId in memberPlayerIds) {
				_memberPlayerIds.Add (memberPlayerId);
			}
			hashtable ["memberPlayerIds"] = _memberPlayerIds;
		} else {
			// A null array still writes the key with a null value, unlike the optional strings in
			// CreateGuild, which are omitted. The payload therefore carries "memberPlayerIds":
			// null.
			hashtable ["memberPlayerIds"] = null;
		}
		// index is always sent and is not range-checked against the array length or the guild
		// size.
		hashtable ["index"] = index;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildArrangeGuildMemberOrder, json, onSuccess, onError));
	}

	/// <summary>
	/// Updates the current player's guild.
	/// </summary>
	/// <param name="name">Guild name</param>
	/// <param name="description">Guild description</param>
	/// <param name="policyId">Policy ID</param>
	/// <param name="isRecruiting">Whether the guild accepts join requests</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext UpdateGuild(
		string name,
		string description,
		int policyId,
		bool isRecruiting,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// As in CreateGuild, a null name or description is omitted from the payload.
		if (null != name) {
			hashtable ["name"] = name;
		}
		if (null != description) {
			hashtable ["description"] = description;
		}
		// policyId and isRecruiting are always present in the payload, even when only the name or
		// description is meant to change.
		hashtable ["policyId"] = policyId;
		hashtable ["isRecruiting"] = isRecruiting;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildUpdateGuild, json, onSuccess, onError));
	}

	/// <summary>
	/// Resigns as guild master.
	/// </summary>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext ResignGuildMaster(
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildResignGuildMaster, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Deletes the current player's guild.
	/// </summary>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext DeleteGuild(
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildDeleteGuild, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Searches guilds matching the given criteria.
	/// </summary>
	/// <param name="criteria">Search criteria</param>
	/// <param name="page">Page number</param>
	/// <param name="ipp">Items per page</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext SearchGuilds(
		SakashoGuildCriteria criteria,
		int page,
		int ipp,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// A null criteria object sends only page and ipp. Otherwise each criterion is added only
		// when it is set, so an all-unset criteria object gives the same payload as null.
		if (null != criteria) {
			string name = criteria.Name;
			if (null != name) {
				hashtable ["name"] = name;
			}
			int? pointFrom = criteria.PointFrom;
			if (pointFrom.HasValue) {
				// Boxing an int? that has a value produces a boxed int, so the encoder sees a
				// plain number. For example, PointFrom = 100 is sent as "pointFrom": 100.
				hashtable ["pointFrom"] = pointFrom;
			}
			int? pointTo = criteria.PointTo;
			if (pointTo.HasValue) {
				hashtable ["pointTo"] = pointTo;
			}
			int? guildPolicyId = criteria.GuildPolicyId;
			if (guildPolicyId.HasValue) {
				hashtable ["guildPolicyId"] = guildPolicyId;
			}
			int? masterPlayerId = criteria.MasterPlayerId;
			if (masterPlayerId.HasValue) {
				hashtable ["masterPlayerId"] = masterPlayerId;
			}
			int? sortKey = criteria.SortKey;
			if (sortKey.HasValue) {
				hashtable ["sortKey"] = sortKey;
			}
			int? sortOrder = criteria.SortOrder;
			if (sortOrder.HasValue) {
				hashtable ["sortOrder"] = sortOrder;
			}
		}
		// page and ipp are always sent and not checked here, so zero or negative values go through
		// unchanged.
		hashtable ["page"] = page;
		hashtable ["ipp"] = ipp;
		string json = MiniJSON.jsonEncode (hashtable);
		return new SakashoAPICallContext (SakashoGuild.Call (
			SakashoGuildSearchGuilds, json, onSuccess, onError));
	}

	/// <summary>
	/// Gets the members of the current player's guild.
	/// </summary>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetMyGuildMembers(
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildGetMyGuildMembers, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Gets the record of the current player's guild.
	/// </summary>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetMyGuildRecord(
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(SakashoGuild.Call (
			SakashoGuildGetMyGuildRecord, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Gets the join requests sent to the current player's guild.
	/// </summary>
	/// <param name="page">Page number</param>
	/// <param name="ipp">Items per page</param>
	/// <param name="sortOrder">Sort order (see <see cref="RequestOrder"/>)</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetGuildRequests(
		int page,
		int ipp,
		int sortOrder,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		hashtable ["page"] = page;
		hashtable ["ipp"] = ipp;
		// sortOrder is not checked against RequestOrder. Any int is forwarded as given, for
		// example 0 for descending or 1 for ascending.
		hashtable ["sortOrder"] = sortOrder;
		string json = MiniJSON.jsonEncode (hashtable);
		return new SakashoAPICallContext (SakashoGuild.Call (
			SakashoGuildGetGuildRequests, json, onSuccess, onError));
	}

	/// <summary>
	/// Gets the records of the given guilds.
	/// </summary>
	/// <param name="guildIds">Guild IDs</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetGuildRecords(
		int[] guildIds,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// The ids are copied into an ArrayList in order, with duplicates kept. An empty array
		// sends an empty list.
		if (null != guildIds) {
			ArrayList _guildIds = new ArrayList ();
			foreach (int guildId in guildIds) {
				_guildIds.Add (guildId);
			}
			hashtable ["guildIds"] = _guildIds;
		} else {
			// A null array writes an explicit "guildIds": null rather than dropping the key.
			hashtable ["guildIds"] = null;
		}
		string json = MiniJSON.jsonEncode (hashtable);
		return new SakashoAPICallContext (SakashoGuild.Call (
			SakashoGuildGetGuildRecords, json, onSuccess, onError));
	}

	/// <summary>
	/// Gets the guild records of the given players.
	/// </summary>
	/// <param name="playerIds">Player IDs</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetPlayerGuildRecords(
		int[] playerIds,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// Same copy rule as GetGuildRecords: order and duplicates are preserved, and empty input
		// gives an empty list.
		if (null != playerIds) {
			ArrayList _playerIds = new ArrayList ();
			foreach (int playerId in playerIds) {
				_playerIds.Add (playerId);
			}
			hashtable ["playerIds"] = _playerIds;
		} else {
			hashtable ["playerIds"] = null;
		}
		string json = MiniJSON.jsonEncode (hashtable);
		return new SakashoAPICallContext (SakashoGuild.Call (
			SakashoGuildGetPlayerGuildRecords, json, onSuccess, onError));
	}

	/// <summary>
	/// Rejects the join requests from the given players.
	/// </summary>
	/// <param name="playerIds">Player IDs</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext RejectGuildRequests(
		int[] playerIds,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		
		// A null array sends "playerIds": null. Unlike GetInformationRecords, entries are not
		// filtered, since an int can never be null.
		if (null != playerIds) {
			ArrayList _playerIds = new ArrayList ();
			foreach (int playerId in playerIds) {
				_playerIds.Add (playerId);
			}
			hashtable ["playerIds"] = _playerIds;
		} else {
			hashtable ["playerIds"] = null;
		}
		
		string json = MiniJSON.jsonEncode (hashtable);
		return new SakashoAPICallContext (SakashoGuild.Call (
			SakashoGuildRejectGuildRequests, json, onSuccess, onError));
	}
	
	/// <summary>
	/// Sort orders for join requests.
	/// </summary>
	public static class RequestOrder
	{
		/// <summary>
		/// These values are sent as-is in the sortOrder field of GetGuildRequests, so changing them
		/// changes what is sent.
		/// </summary>
		public const int ORDER_DESC = 0;
		public const int ORDER_ASC  = 1;
	}
}
