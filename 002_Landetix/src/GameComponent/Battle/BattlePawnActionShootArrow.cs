/*
 * A bow attack that fills the inherited throwParam with fixed arrow settings, then runs the
 * projectile attack of BattlePawnActionThrowProjectile.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawnActionShootArrow : BattlePawnActionThrowProjectile
    {
        #region Public Members
        [SerializeField] public string AnimName = "Attack01";
        [SerializeField] public string ArrowResourcePath = string.Empty;
        #endregion Public Members
        #region Protected Members
        protected override void BeginAction()
        {
            // These writes replace any inspector values in throwParam every time the action
            // begins. They must come before base.BeginAction, which reads the clip settings.
            this.throwParam.AnimName = this.AnimName;
            this.throwParam.AnimCrossFadeTime = 0.1f;
            this.throwParam.ProjectilePrefabPath = this.ArrowResourcePath;
            // Archer makes the targets' damage info carry PawnType Archer, which
            // BattlePawnActionReactHit maps to the DamageStick clip.
            this.throwParam.pawnAttributeForDamage = PawnAttribute.Archer;
            this.throwParam.AnimEventMessageSet = "Set";
            this.throwParam.AnimEventMessageShoot = "Shoot";
            this.throwParam.ProjectileAttachBone = "hu_R_hand_point 1";
            this.throwParam.ProjectileLocalPos = new UnityEngine.Vector3(0.4f, 0f, 0f);
            this.throwParam.ProjectileLocalRot = new UnityEngine.Vector3(0f, 90f, 0f);

            base.BeginAction();
        }
        #endregion Protected Members
    }
}
