/*
 * Warning dialog shown before the board opens. Confirming with the checkbox ticked saves the
 * current Unix time into the user setting entry and flushes dirty data before closing. Toggling
 * the checkbox plays a select sound.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model.UserSetting;
using UnityEngine;

namespace Landetix.GameComponent.Bbs
{
    public class BbsWarningDialog : GameDialogBase
    {
        [SerializeField]
        private UIToggle toggle = null;

        public void OnConfirmButtonClick()
        {
            // With the box unticked, confirming only closes the dialog.
            if (toggle.value)
            {
                var entry = UserSetting.GetOrCreateUserSettingDaoEntry();
                entry.SkipShowingBbsWarningDialogUpdatedAt = DateUtil.UnixTime();
                TeldaRel.Transaction.HeapManager.UpdateDirtyDao(false, null, true);
            }
            Close();
        }

        public void OnCheckboxValueChange()
        {
            DeALAudio.Instance.Play("CommonUISE", "Select_Normal", null);
        }
    }
}
