/*
 * Forwards input on a unit icon to its controller: a press down plays touch feedback while a
 * release does nothing, a tap plays a select sound and selects the unit, and a long tap opens the
 * unit detail.
 */
using UnityEngine;

using TeldaRel;
using TeldaRel.DeAL;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcUnitSelectionIconTouchReceiver : GameBehaviour
    {
        [SerializeField]
        private RmcUnitSelectionIconController unitSelectionIconCtrl;

        public void OnPress(bool isPressed)
        {
            if (isPressed)
            {
                unitSelectionIconCtrl.PlayTouchOnAnim();
            }
        }

        public void OnTap()
        {
            Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal");
            unitSelectionIconCtrl.SelectThisUnit();
        }

        public void OnLongTap()
        {
            unitSelectionIconCtrl.ShowUnitDetail();
        }
    }
}
