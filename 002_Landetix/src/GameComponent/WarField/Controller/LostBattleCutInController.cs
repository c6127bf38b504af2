/*
 * Cut-in for a lost battle: runs the base cut-in, then starts the sound named Withdraw under
 * WarField3DSE, with no completion handler.
 */
using System;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.WarField.Controller {
    public class LostBattleCutInController : CutInControllerBase {
        #region Initialization/Destruction

        /// <summary>
        /// Only forwards to the base; skipping stays off unless canSkip is passed.
        /// </summary>
        public override void Initialize(bool canSkip = false) {
            base.Initialize(canSkip);
        }

        #endregion

        #region Control

        public override void Play(Action callback) {
            base.Play(callback);

            Action<PlayCompletedAudioNotice> onCompleted = null;
            TeldaRel.Singleton<DeALAudio>.Instance.Play("WarField3DSE", "Withdraw", onCompleted);
        }

        #endregion
    }
}
