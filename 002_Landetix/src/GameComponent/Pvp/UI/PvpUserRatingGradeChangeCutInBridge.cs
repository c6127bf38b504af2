/*
 * Exposes two parameterless methods that forward to the grade-change cut-in's first and second
 * particle spawns, so another object can trigger them through this component.
 */
using UnityEngine;

namespace Landetix.GameComponent.Pvp.UI
{
    public class PvpUserRatingGradeChangeCutInBridge : GameBehaviour
    {
        [SerializeField]
        private PvpUserRatingGradeChangeCutInUI userRatingGradeChangeCutInUI;

        public void PlayFirstParticle()
        {
            userRatingGradeChangeCutInUI.PlayGradeUpFirstParticle();
        }

        public void PlaySecondParticle()
        {
            userRatingGradeChangeCutInUI.PlayGradeUpSecondParticle();
        }
    }
}
