using System;
using System.Collections.Generic;

namespace Landetix.Model.Hud
{
    /// <summary>
    /// Which footer buttons are locked. Every button starts unlocked; a change of a button's state
    /// is reported through ChangeLockedState.
    /// </summary>
    public class FooterLockStateModel
    {
        private readonly Dictionary<FooterButtonType, bool> lockedByButton = new Dictionary<FooterButtonType, bool>();

        public event Action<FooterButtonType, bool> ChangeLockedState = (buttonType, isLocked) => {};

        public FooterLockStateModel()
        {
            foreach (FooterButtonType buttonType in Enum.GetValues(typeof(FooterButtonType))) {
                lockedByButton[buttonType] = false;
            }
        }

        public void SetLockStatus(FooterButtonType buttonType, bool isLocked)
        {
            if (lockedByButton[buttonType] == isLocked) {
                return;
            }
            lockedByButton[buttonType] = isLocked;
            ChangeLockedState(buttonType, isLocked);
        }

        public void LockAll()
        {
            foreach (FooterButtonType buttonType in new List<FooterButtonType>(lockedByButton.Keys)) {
                SetLockStatus(buttonType, true);
            }
        }

        public void UnlockAll()
        {
            foreach (FooterButtonType buttonType in new List<FooterButtonType>(lockedByButton.Keys)) {
                SetLockStatus(buttonType, false);
            }
        }

        /// <summary>
        /// Reports every button's current state again, for buttons that were just shown or rebuilt.
        /// </summary>
        public void Update()
        {
            foreach (KeyValuePair<FooterButtonType, bool> pair in lockedByButton) {
                ChangeLockedState(pair.Key, pair.Value);
            }
        }
    }
}
