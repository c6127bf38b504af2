/*
 * Turns the helper info stored in an NPC war field session into a friend character model, going
 * through a single helper data object built from the session's helper dictionary. It returns null
 * when the session has no helper info, which NPCHelpRewardSender.Send treats as having no helper
 * to reward.
 */
using UnityEngine;
using System.Collections.Generic;

using Landetix.Model.Event;
using Landetix.Dao.PlayerData;
using Landetix.Model.Friend;

namespace Landetix.GameComponent.NPCWarField.Model.Friend
{
    public class NPCFriendCharacter : GameBehaviour
    {
        public NPCFriendCharacter()
        {
        }
        public static FriendCharacterModel GetFriendCharacterModelFromSession(UserNPCWarFieldSessionDataEntry session)
        {
            if ((System.Collections.Generic.Dictionary<string, object>)session.HelperInfoMap == null)
            {
                return null;
            }

            SingleHelperData helperData = new SingleHelperDataBuilder().BuildByDict((System.Collections.Generic.Dictionary<string, object>)session.HelperInfoMap);

            FriendCharacterModel friendCharacterModel = new FriendCharacterModelBuilder().BuildBySingleHelperData(helperData);

            return friendCharacterModel;
        }
    }
}
