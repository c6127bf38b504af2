/*
 * Holds state that outlives any one helper list view: the saved scroll position, the chosen
 * helper, and the retriever the view reads from. Setting ChosenFriendCharacterModel raises
 * OnSetFriendCharaterModel with true for a helper and false for null.
 */
using Landetix.Model.Friend;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.Friend
{
    public class HelperListViewCondition
    {
        public const float InvalidScrollPosition = float.MaxValue;

        /// <summary>
        /// Starts with an empty delegate so the setter can raise the event without a null check.
        /// </summary>
        public event System.Action<bool> OnSetFriendCharaterModel = delegate { };

        FriendCharacterModel chosenFriendCharacterModel;

        public float ScrollPosition { get; set; }
        public FriendCharacterModel ChosenFriendCharacterModel {
            get {
                return chosenFriendCharacterModel;
            }
            set {
                chosenFriendCharacterModel = value;
                OnSetFriendCharaterModel(!(chosenFriendCharacterModel == null));
            }
        }

        public HelperListRetriever HelperListRetriever { get; private set; }

        public HelperListViewCondition(WarFieldModel warfieldModel = null)
        {
            // ScrollPosition starts at InvalidScrollPosition so that the first time a view opens
            // it keeps its default scroll.
            ScrollPosition = InvalidScrollPosition;
            ChosenFriendCharacterModel = null;
            this.HelperListRetriever = new HelperListRetriever(warfieldModel);
        }

        public void StartRetrieveHelperList()
        {
            this.HelperListRetriever.StartRetrieveHelperList();
        }
    }
}
