/*
 * Saves pending data at the end of an NPC war field session. When the transaction setting allows
 * it and the session had a helper, it also sends that helper's owner a help reward. Send always
 * returns a request: the reward request when a helper exists, otherwise a plain dirty-data update.
 * CheckIfWonThreeBattles reads and clears a one-shot flag kept in HeapManager.
 */
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.TransactionObject;
using Landetix.Model.Friend;
using Landetix.Dao.PlayerData;

namespace Landetix.GameComponent.NPCWarField.Model.Friend
{
    public class NPCHelpRewardSender : GameBehaviour
    {
        public NPCHelpRewardSender()
        {
        }
        public static ITransactionRequest Send(UserNPCWarFieldSessionDataEntry session)
        {
            // If the flag is off or the session has no helper, control falls through to the plain
            // dirty-data update and no reward is sent.
            if (TransactionSetting.UseSakasho)
            {
                FriendCharacterModel friendCharacterModel = NPCFriendCharacter.GetFriendCharacterModelFromSession(session);

                if (friendCharacterModel != null)
                {
                    return UpdateDirtyDaoAndSendHelpReward(friendCharacterModel);
                }
            }
            else
            {
                Debug.LogWarning("Can't call SakashoSendMessageQueuesAndSave on Mock Server! Call only UpdateDirtyDao instead.");
            }
            return HeapManager.UpdateDirtyDao(false, null, true);
        }

        private static TeldaRel.Transaction.ITransactionRequest UpdateDirtyDaoAndSendHelpReward(FriendCharacterModel friendCharacterModel)
        {

            // With no dirty data to save, only the reward is sent, with no callback. Otherwise
            // saving and sending go in one request, whose callback logs the returned timestamps
            // and data status.
            if (!HeapManager.IsDirtyDaoExists)
            {
                Landetix.GameComponent.Friend.HelpRewardSender helpRewardSender = new Landetix.GameComponent.Friend.HelpRewardSender();
                return helpRewardSender.SendHelpReward(friendCharacterModel.OwnerPlayerID,
                                               friendCharacterModel.IsOwnerFriend,
                                               (SakashoSendMessageQueuesCallback)null);

            }

            SakashoSendMessageQueuesAndSaveCallback callback = (long createdAt, long updatedAt, uint dataStatus) =>
            {
                Debug.Log(string.Format("Send help reward and save succeeded. createdAt:{0}, updatedAt:{1}, dataStatus:{2}",
                                        createdAt, updatedAt, dataStatus));
            };

            Landetix.GameComponent.Friend.HelpRewardSender helperRewardSender = new Landetix.GameComponent.Friend.HelpRewardSender();
            ITransactionRequest request = helperRewardSender.UpdateDirtyDaoAndSendHelpReward(friendCharacterModel.OwnerPlayerID,
                                              friendCharacterModel.IsOwnerFriend,
                                              callback);
            return request;

        }

        public static bool CheckIfWonThreeBattles()
        {
            // Any non-null value counts as set. It is removed on the first check, so later calls
            // return false until it is stored again.
            var hasWonThreeBattles = HeapManager.Get("NPC.HasWonThreeBattles");
            if (hasWonThreeBattles != null)
            {
                HeapManager.Remove("NPC.HasWonThreeBattles");
                return true;
            }

            return false;

        }
    }
}
