/*
 * Stand-in for the "sakasho" native library (libsakasho) of the game's server SDK.
 *
 * Every API entry point the game's [DllImport("sakasho")] calls reach has the shape
 * int F(int callbackId, const char *json) and forwards (its own name, callbackId, json) to the ONE
 * dispatcher a host registers with SakashoShimSetDispatcher (the game server stand-in,
 * SakashoServer.Install). It returns the dispatcher's result: 0 when the call was taken, -1 when
 * no dispatcher is registered.
 *
 * SakashoLoginSettingGetPlayerId() asks the dispatcher the same way with callback id 0, and the
 * dispatcher's result is the answer.
 *
 * Answers go the other way: the host calls SakashoShimAnswer(callbackId, isSuccess, json), which
 * hands them to the receiver that the SDK (SakashoManager.CreateInstance) registered with
 * SakashoSystemSetAnswerCallback. An answer with no receiver is dropped.
 */
typedef int (*sakasho_dispatcher)(const char *name, int callbackId, const char *json);
typedef void (*sakasho_receiver)(int callbackId, int isSuccess, const char *json);

static sakasho_dispatcher dispatcher;
static sakasho_receiver receiver;

void SakashoShimSetDispatcher(sakasho_dispatcher d) { dispatcher = d; }
void SakashoSystemSetAnswerCallback(sakasho_receiver r) { receiver = r; }

void SakashoShimAnswer(int callbackId, int isSuccess, const char *json)
{
	if (receiver) receiver(callbackId, isSuccess, json);
}

#define ENTRY(name) \
	int name(int callbackId, const char *json) \
	{ return dispatcher ? dispatcher(#name, callbackId, json ? json : "") : -1; }

int SakashoLoginSettingGetPlayerId(void)
{
	return dispatcher ? dispatcher("SakashoLoginSettingGetPlayerId", 0, "") : -1;
}

ENTRY(SakashoAchievementGetAchievements)
ENTRY(SakashoBbsCreateThread)
ENTRY(SakashoBbsCreateThreadComment)
ENTRY(SakashoBbsDeleteThread)
ENTRY(SakashoBbsDeleteThreadComment)
ENTRY(SakashoBbsGetThreadComments)
ENTRY(SakashoBbsGetThreads)
ENTRY(SakashoBbsUpdateThread)
ENTRY(SakashoFacebookCreatePlayerFromFacebookToken)
ENTRY(SakashoFacebookGetLinkageStatus)
ENTRY(SakashoFacebookLinkWithFacebook)
ENTRY(SakashoFriendAcceptFriendRequest)
ENTRY(SakashoFriendDeleteFriend)
ENTRY(SakashoFriendDeleteFriendRequest)
ENTRY(SakashoFriendGetFriends)
ENTRY(SakashoFriendGetFriendsLimit)
ENTRY(SakashoFriendGetReceivedRequests)
ENTRY(SakashoFriendGetSentRequests)
ENTRY(SakashoFriendRefuseFriendRequests)
ENTRY(SakashoFriendSendFriendRequest)
ENTRY(SakashoFriendSetFriendsLimit)
ENTRY(SakashoGameServerLinkageGetLinkagePlayerToken)
ENTRY(SakashoGuildAcceptGuildRequest)
ENTRY(SakashoGuildArrangeGuildMemberOrder)
ENTRY(SakashoGuildClaimGuildPoint)
ENTRY(SakashoGuildCreateGuild)
ENTRY(SakashoGuildDeleteGuild)
ENTRY(SakashoGuildDeleteGuildMember)
ENTRY(SakashoGuildDeleteGuildRequest)
ENTRY(SakashoGuildDonateGuildPoint)
ENTRY(SakashoGuildGetGuildMembers)
ENTRY(SakashoGuildGetGuildPolicyRecords)
ENTRY(SakashoGuildGetGuildRecord)
ENTRY(SakashoGuildGetGuildRecords)
ENTRY(SakashoGuildGetGuildRequests)
ENTRY(SakashoGuildGetMyGuildMembers)
ENTRY(SakashoGuildGetMyGuildRecord)
ENTRY(SakashoGuildGetMyGuildStatus)
ENTRY(SakashoGuildGetPlayerGuildRecords)
ENTRY(SakashoGuildLeaveGuild)
ENTRY(SakashoGuildRejectGuildRequest)
ENTRY(SakashoGuildRejectGuildRequests)
ENTRY(SakashoGuildResignGuildMaster)
ENTRY(SakashoGuildSearchGuilds)
ENTRY(SakashoGuildSendGuildRequest)
ENTRY(SakashoGuildSetDenyGuildMasterFlag)
ENTRY(SakashoGuildUpdateGuild)
ENTRY(SakashoInformationGetInformation)
ENTRY(SakashoInformationGetInformationRecord)
ENTRY(SakashoInformationGetInformationRecords)
ENTRY(SakashoInquiryGetInquiryResponsesNumber)
ENTRY(SakashoInventoryGetInventories)
ENTRY(SakashoInventoryGetInventoryRecords)
ENTRY(SakashoInventoryReceiveVirtualCurrencyFromInventory)
ENTRY(SakashoLoginBonusGetLoginBonusStatuses)
ENTRY(SakashoLoginBonusGetLoginBonuses)
ENTRY(SakashoLoginBonusGetLoginBonusRecord)
ENTRY(SakashoLoginBonusIncrementLoginCount)
ENTRY(SakashoLogSendLog)
ENTRY(SakashoInviteCodeGetInviteCode)
ENTRY(SakashoInviteCodeUseInviteCode)
ENTRY(SakashoItemSetGetItemSetRecord)
ENTRY(SakashoMasterGetMasters)
ENTRY(SakashoMasterGroupGetMasterGroupRecords)
ENTRY(SakashoMasterGroupGetMasterGroups)
ENTRY(SakashoMessageQueueDeleteMessageQueues)
ENTRY(SakashoMessageQueueDeleteMessageQueuesAndSave)
ENTRY(SakashoMessageQueueGetMessageQueues)
ENTRY(SakashoMessageQueueSendMessageQueues)
ENTRY(SakashoMessageQueueSendMessageQueuesAndSave)
ENTRY(SakashoNormalLotProductGetNormalLotItems)
ENTRY(SakashoOpinionGetOpinionCategories)
ENTRY(SakashoOpinionPostOpinion)
ENTRY(SakashoPassphraseGetPassphrase)
ENTRY(SakashoPaymentGetGroupedProductBoughtCount)
ENTRY(SakashoPaymentGetLotBoxForPlayer)
ENTRY(SakashoPaymentGetLotBoxMaster)
ENTRY(SakashoPaymentGetProducts)
ENTRY(SakashoPaymentGetPurchasingStatus)
ENTRY(SakashoPaymentGetRemainingForCurrencyIds)
ENTRY(SakashoPaymentPurchase)
ENTRY(SakashoPaymentPurchaseAndSave)
ENTRY(SakashoPaymentRecover)
ENTRY(SakashoPaymentSetBirthday)
ENTRY(SakashoPlayerCreatePlayer)
ENTRY(SakashoPlayerCreatePlayerByPassphrase)
ENTRY(SakashoPlayerGetPlayerStatus)
ENTRY(SakashoPlayerBlacklistAddToBlacklist)
ENTRY(SakashoPlayerBlacklistGetBlacklist)
ENTRY(SakashoPlayerBlacklistIsBlacklisted)
ENTRY(SakashoPlayerBlacklistIsOnBlacklistOf)
ENTRY(SakashoPlayerBlacklistRemoveFromBlacklist)
ENTRY(SakashoPlayerDataGetPlayerData)
ENTRY(SakashoPlayerDataSavePlayerData)
ENTRY(SakashoPlayerDataSearchForPlayer)
ENTRY(SakashoPushNotificationAcceptPushNotifications)
ENTRY(SakashoPushNotificationBlockPushNotifications)
ENTRY(SakashoTwitterCreatePlayerFromTwitter)
ENTRY(SakashoTwitterGetLinkageStatus)
ENTRY(SakashoTwitterLinkWithTwitter)
ENTRY(SakashoTwitterUnlinkTwitter)
ENTRY(SakashoRankingGetRankings)
ENTRY(SakashoRankingGetRanksAroundSelf)
ENTRY(SakashoRankingGetTopRanks)
ENTRY(SakashoValidationValidate)
ENTRY(SakashoVotingGetActiveSchedules)
ENTRY(SakashoWebViewGetURL)
ENTRY(SakashoVotingGetActiveSchedulesByKeys)
ENTRY(SakashoVotingGetMyVoteCounts)
ENTRY(SakashoVotingGetVoteCounts)
ENTRY(SakashoVotingVote)
