/*
 * Plays a hit reaction on the damaged pawn and finishes once that clip stops playing. BeginAction
 * picks a clip from DamageInfo.PawnType, with a chance of a guard clip on even matches. When the
 * hit asks for it, BeginAction also slows both this pawn and the source pawn.
 */
using UnityEngine;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawnActionReactHit : BattlePawnAction
    {
        [SerializeField]
        public BattleDamageInfo DamageInfo;

        [SerializeField]
        string animName = string.Empty;
        [SerializeField] public int guardMotionProb = 50;

        protected override void BeginAction()
        {
            // animName is stored so IsFinished polls the same clip; an empty name skips playback.
            this.animName = this.GetAnimName( this.DamageInfo.PawnType );
            if( this.animName != string.Empty )
            {
                this.pawn.PlayAnimation( this.animName, 0.03f, 0.03f, 1f );
            }
            // When Slomo is set, this pawn and the source pawn (if there is one) both get
            // Slomo(0.25f, 0.05f). BattlePawnActionRush sets this flag on its hits.
            if( this.DamageInfo.Slomo )
            {
                if( this.DamageInfo.From ) this.DamageInfo.From.Slomo(0.25f, 0.05f);
                this.pawn.Slomo( 0.25f, 0.05f );
            }
        }
        /// <summary>
        /// Lancer and Archer map to DamageStick, Rifle maps to DamageProjectile, and everything
        /// else maps to Damage. Guard can replace any of them.
        /// </summary>
        protected string GetAnimName( PawnAttribute type )
        {
            string animName = string.Empty;

            switch( type )
            {
            case PawnAttribute.Lancer:  animName = "DamageStick";        break;
            case PawnAttribute.Archer:  animName = "DamageStick";        break;
            case PawnAttribute.Rifle:   animName = "DamageProjectile";   break;
            case PawnAttribute.Rider:   animName = "Damage";             break;
            case PawnAttribute.Sword:   animName = "Damage";             break;
            default:                    animName = "Damage";             break;
            }
            // guardMotionProb is a percent. Range(1,101) gives 1..100, so 50 guards half the time,
            // 0 never, and 100 or more always. Only even-match hits can guard.
            if( DamageInfo.Weakness == PawnAttributeMatchType.Even && this.guardMotionProb >= UnityEngine.Random.Range(1, 101) )
            {
                animName = "Guard";
            }

            return animName;
        }
        protected override void EndAction()
        {
            
        }
        public override bool IsFinished()
        {
            // Finished only after the action has begun and the chosen clip is no longer playing.
            return
                this.isBegun && !this.pawn.GetComponent<Animation>().IsPlaying( this.animName );
        }

    }
}
