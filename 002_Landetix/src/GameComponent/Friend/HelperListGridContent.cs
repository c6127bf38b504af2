/*
 * Adapts one FriendCharacterModel to the scrollable grid. Initialize fills the HelperListCell on
 * the given GameObject and marks it selected when this model equals the condition's chosen helper
 * at that moment. It also shows the send-request button on the profile only for non-friends.
 * BeforeDetach removes the cell's click handlers, so a later Initialize on the same object starts
 * with none.
 */
using Landetix.Model.Friend;
using Landetix.Library.Resource;
using Landetix.Dao.ImmutableDao;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Friend
{
    public class HelperListGridContent : IScrollableGridContent
    {
        IResourceCache resourceCache;

        System.Action<FriendCharacterModel> onClick;
        HelperListViewCondition helperListViewCondition;

        public FriendCharacterModel FriendCharacterModel { get; private set; }

        public bool HasOriginalContent {
            get {
                return false;
            }
        }

        public UnityEngine.GameObject OriginalContent {
            get {
                return null;
            }
        }

        public HelperListGridContent(
            IResourceCache resourceCache,
            FriendCharacterModel friendCharacterModel,
            HelperListViewCondition helperListViewCondition,
            System.Action<FriendCharacterModel> onClick)
        {
            this.resourceCache = resourceCache;
            this.FriendCharacterModel = friendCharacterModel;
            this.helperListViewCondition = helperListViewCondition;
            this.onClick = onClick;
        }

        public void Initialize(UnityEngine.GameObject gameObject)
        {
            var cell = gameObject.GetComponent<HelperListCell>();
            // Selection is decided once, when the cell is filled; later changes to the choice
            // reach already-filled cells only through the list view hiding their indicators.
            var isSelected = FriendCharacterModel == helperListViewCondition.ChosenFriendCharacterModel;
            // Friends get no send-request button, since a request to them has no use.
            var showSendFriendRequestButtonOnProfile = !FriendCharacterModel.IsOwnerFriend;
            cell.Initialize(resourceCache, FriendCharacterModel, isSelected, onClick, showSendFriendRequestButtonOnProfile);
        }

        public void BeforeDetach(UnityEngine.GameObject gameObject)
        {
            var cell = gameObject.GetComponent<HelperListCell>();
            cell.ClearCurrentButtonEvent();
        }
    }
}
