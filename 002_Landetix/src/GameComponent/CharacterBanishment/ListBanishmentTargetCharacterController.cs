/*
 * Keeps a listed character's organized, favorite and selection state and mirrors it into the
 * sibling ListUserCharacterController, graying the entry out when it should not be picked. The
 * organized and favorite setters store the flag, forward it, then recompute gray-out through
 * UpdateBadge. SelectedIndex shows or hides a numbered frame sprite, bounces the entry and sets
 * gray-out itself. Awake caches the sibling controller, so no setter may run before Awake.
 */
using Landetix.GameComponent.Character.Controller;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterBanishment
{
    [RequireComponent(typeof (ListUserCharacterController))]
    public class ListBanishmentTargetCharacterController : GameBehaviour
    {
        [SerializeField] private UISprite selectedIndexLabel;
        [SerializeField] private GameObject organizedMark;

        private bool isFavorite;
        private bool isOrganized;
        private ListUserCharacterController listUserCharacterController;

        private int? selectedIndex;

        public bool IsOrganized
        {
            get { return isOrganized; }
            set
            {
                isOrganized = value;
                // Forwarded so the list entry can show its own organized marker as well as the
                // gray-out set by UpdateBadge.
                listUserCharacterController.IsOrganizedInDeck = value;
                UpdateBadge();
            }
        }

        public bool IsFavorite
        {
            get { return isFavorite; }
            set
            {
                isFavorite = value;
                listUserCharacterController.IsFavorite = value;
                UpdateBadge();
            }
        }

        public void UpdateBadge()
        {
            bool isOrg = IsOrganized;
            bool isFav = IsFavorite;
            bool isProtected = false;
            if (listUserCharacterController.UserCharacter != null)
            {
                isProtected = listUserCharacterController.UserCharacter.IsProtected;
            }
            // Any one of the four conditions grays the entry out. For example, a favorite that is
            // neither organized, protected nor selected is still grayed.
            listUserCharacterController.SetGrayOut(isOrg || isFav || isProtected || SelectedIndex != null);
            listUserCharacterController.UpdateView();
        }

        public void UpdateView()
        {
            UpdateBadge();
        }

        public int? SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                if (value != null)
                {
                    // set selected label sprite name.
                    selectedIndexLabel.gameObject.SetActive(true);
                    // The sprite name is built from the number, so index 3 selects
                    // "select_frame_count_3".
                    selectedIndexLabel.spriteName = "select_frame_count_" + selectedIndex.Value;
                }
                else
                {
                    selectedIndexLabel.gameObject.SetActive(false);
                }
                listUserCharacterController.Bounce();
                // This gray-out uses only the organized flag and the selection. Favorite and
                // protection are added back on the next UpdateBadge call.
                listUserCharacterController.SetGrayOut(IsOrganized || SelectedIndex != null);
            }
        }

        private void Awake()
        {
            // Every property setter dereferences this reference, so they throw if called before
            // Awake.
            listUserCharacterController = gameObject.GetComponent<ListUserCharacterController>();
        }
    }
}
