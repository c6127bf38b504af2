/*
 * Tracks which profile tab is selected and whether the profile belongs to the viewing user, and
 * shows that on the tab buttons. Initialize starts on the Character tab and sets the user state to
 * Own or Other from the model; SetState stores a new tab and refreshes the buttons. On another
 * user's profile the tab buttons are hidden. On the user's own profile the selected tab uses the
 * "BtnOn" sprite and the other tabs use "BtnOff".
 */
using UnityEngine;

namespace Landetix.GameComponent.Profile
{
    public class ProfileStateController : GameBehaviour
    {
        [SerializeField] private UIButton characterButton;
        [SerializeField] private UIButton nationalPowerButton;
        [SerializeField] private UIButton unlockListButton;
        [SerializeField] private UIButton blacklistButton;
        [SerializeField] private ProfileNameController nameController;

        private ProfileState state;
        private ProfileUserState userState;

        /// <summary>
        /// Both branches start on Character and differ only in userState, which no other method
        /// here changes.
        /// </summary>
        public void Initialize(Landetix.Model.Profile.ProfileUserModel userModel)
        {
            if (userModel.IsOwn)
            {
                state = ProfileState.Character;
                userState = ProfileUserState.Own;
                UpdateButton();
            }
            else
            {
                state = ProfileState.Character;
                userState = ProfileUserState.Other;
                UpdateButton();
            }
        }

        public ProfileState GetState()
        {
            return state;
        }

        public ProfileUserState GetUserState()
        {
            return userState;
        }

        public void SetState(ProfileState state)
        {
            this.state = state;
            UpdateButton();
        }

        /// <summary>
        /// All three tab sprites are reset to "BtnOff" before the selected one is lit, so at most
        /// one tab is on and a state other than these three leaves all of them off. The blacklist
        /// button is shown here, but its sprite is never changed.
        /// </summary>
        private void UpdateButton()
        {
            if (GetUserState() == ProfileUserState.Own)
            {
                characterButton.gameObject.SetActive(true);
                nationalPowerButton.gameObject.SetActive(true);
                unlockListButton.gameObject.SetActive(true);
                blacklistButton.gameObject.SetActive(true);

                characterButton.normalSprite = "BtnOff";
                nationalPowerButton.normalSprite = "BtnOff";
                unlockListButton.normalSprite = "BtnOff";
                if (state == ProfileState.Character)
                {
                    characterButton.normalSprite = "BtnOn";
                }
                else if (state == ProfileState.NationalPower)
                {
                    nationalPowerButton.normalSprite = "BtnOn";
                }else if(state == ProfileState.UnlockList)
                {
                    unlockListButton.normalSprite = "BtnOn";
                }
            }
            else
            {
                characterButton.gameObject.SetActive(false);
                nationalPowerButton.gameObject.SetActive(false);
                unlockListButton.gameObject.SetActive(false);
                blacklistButton.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Highlights the given state without storing it, so GetState still returns the previous
        /// value. Unlike the private overload, it also turns name changing on only for the
        /// Character tab. For another user it hides the three tab buttons but leaves the blacklist
        /// button as it is.
        /// </summary>
        public void UpdateButton(ProfileState state)
        {
            if (GetUserState() == ProfileUserState.Own)
            {
                characterButton.normalSprite = "BtnOff";
                nationalPowerButton.normalSprite = "BtnOff";
                unlockListButton.normalSprite = "BtnOff";
                // Turned off first, so every tab other than Character, including an unknown state,
                // ends with name changing disabled.
                nameController.SetEnableChangeName(false);
                if (state == ProfileState.Character)
                {
                    characterButton.normalSprite = "BtnOn";
                    nameController.SetEnableChangeName(true);
                }
                else if (state == ProfileState.NationalPower)
                {
                    nationalPowerButton.normalSprite = "BtnOn";
                }
                else if (state == ProfileState.UnlockList)
                {
                    unlockListButton.normalSprite = "BtnOn";
                }
            }
            else
            {
                characterButton.gameObject.SetActive(false);
                nationalPowerButton.gameObject.SetActive(false);
                unlockListButton.gameObject.SetActive(false);
            }
        }
    }
}
