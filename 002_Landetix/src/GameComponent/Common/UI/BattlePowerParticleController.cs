/*
 * Switches a fire particle effect on a BattleUIParticlePlayer between three named states. Each
 * state hides the current effect and then shows one. Starting and burning out also play their
 * event sound. Awake caches the player, and Start moves this object's hierarchy onto the player's
 * layer and, if isAutoStart is set, begins in the smoldering state.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Battle;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    [RequireComponent(typeof(BattleUIParticlePlayer))]
    public class BattlePowerParticleController : Landetix.GameBehaviour
    {
        private BattleUIParticlePlayer particlePlayer;

        /// <summary>
        /// The particle names are passed to the player's Show as they are and can be changed in the
        /// inspector.
        /// </summary>
        [SerializeField]
        public string startParticle = "fx_event_fire_start02";

        [SerializeField]
        public string extremeParticle = "fx_event_fire_extreme02";

        [SerializeField]
        public string smolderParticle = "fx_event_fire_smolder02";

        public bool isAutoStart = true;

        public void CatchFire()
        {
            // Hiding first ensures only one of the three effects is shown at a time.
            this.InactivateAll();

            this.particlePlayer.Show(this.startParticle);

            EventUISEUtils.FireAppear.Play();
        }

        public void BurnOut()
        {
            this.InactivateAll();

            this.particlePlayer.Show(this.extremeParticle);

            EventUISEUtils.FireDisappear.Play();
        }

        public void Smolder()
        {
            this.InactivateAll();

            this.particlePlayer.Show(this.smolderParticle);
        }

        void Awake()
        {
            // Cached in Awake so the public state methods and Start can use it; RequireComponent
            // guarantees it is present.
            this.particlePlayer = GetComponent<BattleUIParticlePlayer>();
        }

        public void InactivateAll()
        {
            this.particlePlayer.Hide(0f);
        }

        void Start()
        {
            // Puts this object and its children on the player's layer, so the effects share the
            // layer the player declares.
            NGUITools.SetLayer(this.gameObject, LayerMask.NameToLayer(this.particlePlayer.LayerName));

            if (this.isAutoStart)
                this.Smolder();
        }
    }
}
