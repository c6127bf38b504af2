/*
 * An attack that throws one projectile per target, driven by two animation events. The Set event
 * creates the projectiles on a hand bone. The Shoot event creates them if Set never came, detaches
 * them, and launches each at its own target with that target's damage info. Projectiles,
 * isSettedProjectiles and isShootedProjectiles carry state between these events. If nothing was
 * launched by EndAction, the damage is applied to every target directly.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawnActionThrowProjectile : BattlePawnActionAttackBase
    {
        #region Members
        /// <summary>
        /// Pending projectiles, index-aligned with TargetPawns until they are shot.
        /// </summary>
        private List<ParticleBattleProjectile> Projectiles = new List<ParticleBattleProjectile>();
        private bool isSettedProjectiles = false;
        /// <summary>
        /// Settings filled by a subclass or the inspector. They cover the clip and its playback,
        /// the two event names that trigger Set and Shoot, the prefab path and bone placement, and
        /// the damage attribute override, where Others keeps the cloned value.
        /// </summary>
        [System.Serializable]
        public class ThrowParam
        {
            public string AnimName;
            public float AnimCrossFadeTime = 0.2f;
            public float AnimStartTime;
            public float AnimPlaybackSpeedRate = 1f;
            public string AnimEventMessageSet = "Set";
            public string AnimEventMessageShoot = "Shoot";
            public PawnAttribute pawnAttributeForDamage = PawnAttribute.Others;
            public string ProjectilePrefabPath;
            public string ProjectileAttachBone = "hu_R_hand_point";
            public string ProjectileAttachBone2nd = "ki_R_hand_point";
            public Vector3 ProjectileLocalPos = Vector3.zero;
            public Vector3 ProjectileLocalRot = Vector3.zero;
            /// <summary>
            /// When set, a Shoot with no usable projectiles deals damage immediately instead of
            /// leaving it to EndAction.
            /// </summary>
            public bool IsEnableForceHitOnShootIfNoProjectile = false;
        }
        [SerializeField] public ThrowParam throwParam = new ThrowParam();
        public bool isShootedProjectiles { get; private set; }
        #endregion Members

        #region Override BattlePawnAction
        protected override void BeginAction()
        {
            if( !this.CheckValidTargetParam() )
            {
                Debug.LogError( "target parameter is not valid" );
                return;
            }

            this.PlayAttackSE( AttackSEParam.PlayTimming.OnBegin );

            // The playback rate is scaled by AttackSpeed, as is the projectile SpeedLimit in
            // SetProjectiles.
            this.pawn.PlayAnimation(
                this.throwParam.AnimName,
                this.throwParam.AnimCrossFadeTime,
                this.throwParam.AnimStartTime,
                this.throwParam.AnimPlaybackSpeedRate * pawn.AttackSpeed );

            // Cleared so this run can shoot or force damage again.
            this.isShootedProjectiles = false;
        }
        protected override void EndAction()
        {
            // Covers attacks whose Shoot event never fired or whose projectiles could not be
            // created.
            this.ForceTakenDamageToTarget();
        }
        #endregion Override BattlePawnAction

        #region Protected Members
        protected override void OnAnimNotify( string message )
        {
            if( message == this.throwParam.AnimEventMessageSet )
            {
                this.SetProjectiles();
                this.PlayAttackSE( AttackSEParam.PlayTimming.OnSet );
            }
            else if( message == this.throwParam.AnimEventMessageShoot )
            {
                this.ShootProjecitles();
                // ※ エフェクトの出力が先にあるので怪しいが、
                // エフェクトから出る SEを優先したいのでここで呼ぶ
                this.PlayAttackSE( AttackSEParam.PlayTimming.OnShoot );
            }
        }
        // プロジェクタイルを投げない場合の攻撃
        //    ========================================================
        public void ForceTakenDamageToTarget()
        {
            // The flag makes this run at most once per begin, and not at all after projectiles
            // were launched.
            if( !this.isShootedProjectiles )
            {
                foreach( var pawn in TargetPawns )
                {
                    var damageInfo = CloneGetDamageInfo( pawn );
                    if( throwParam.pawnAttributeForDamage != PawnAttribute.Others )
                    {
                        damageInfo.PawnType = throwParam.pawnAttributeForDamage;
                    }

                    pawn.TakeDamage( damageInfo );
                }
                this.isShootedProjectiles = true;
            }
        }
        //    ========================================================
        private void SetProjectiles()
        {
            if( !this.isSettedProjectiles )
            {
                if( !string.IsNullOrEmpty( this.throwParam.ProjectilePrefabPath ) )
                {
                    // Bone lookup falls back to the second bone name, and finally to the pawn's
                    // own transform.
                    var attachBone = this.GetBone( this.throwParam.ProjectileAttachBone );
                    if( attachBone == null )
                    {
                        attachBone = this.GetBone( this.throwParam.ProjectileAttachBone2nd );
                        if( attachBone == null )
                        {
                            attachBone = this.pawn.transform;
                        }
                    }
                    bool bFailedCreateProjectile = false;
                    // Creates one projectile per target, so the list lines up with TargetPawns by
                    // index.
                    for( int targetPawnIndex = 0; targetPawnIndex < this.TargetPawns.Count; targetPawnIndex++ )
                    {
                        var projectile =
                            BattleMainSceneRoot.CreateProjectile(
                                this.throwParam.ProjectilePrefabPath,
                                attachBone.position, attachBone.rotation );

                        if( projectile == null )
                        {
                            Debug.LogWarning( "failed to create projectile : " + this.throwParam.ProjectilePrefabPath );
                            bFailedCreateProjectile = true;
                            break;
                        }

                        // SpeedLimit is scaled by AttackSpeed, so an AttackSpeed of 2 doubles it.
                        projectile.SpeedLimit *= this.pawn.AttackSpeed;

                        // Parented to the bone so it follows the hand until Shoot.
                        projectile.transform.parent = attachBone;
                        projectile.transform.localPosition = this.throwParam.ProjectileLocalPos;
                        projectile.transform.localRotation = Quaternion.Euler( this.throwParam.ProjectileLocalRot );

                        this.Projectiles.Add( projectile );
                    }
                    // A single failure discards every projectile created in this pass. The list is
                    // left empty, so ShootProjecitles sees a count mismatch.
                    if( bFailedCreateProjectile == true )
                    {
                        foreach( var projectile in this.Projectiles )
                        {
                            if( projectile != null )
                            {
                                GameObject.Destroy( projectile.gameObject );
                            }
                        }
                        this.Projectiles.Clear();
                    }
                }
                // プロジェクタイルが見つからなかった場合も 次回は探しに行かないようにする
                this.isSettedProjectiles = true;
            }
        }
        private void ShootProjecitles()
        {
            if( !this.isShootedProjectiles )
            {
                // Creates the projectiles here as well if the Set event did not arrive.
                this.SetProjectiles();
                bool bCanShoot = false;
                // Launches only when every target has a projectile. Three targets with two created
                // and then a failure leave the list empty, and since 0 ≠ 3 nothing is shot. With
                // no targets both counts are zero, and the flag is set without any damage.
                if( this.Projectiles.Count == this.TargetPawns.Count )
                {
                    bCanShoot = true;
                }

                if( bCanShoot == true )
                {
                    for( int targetPawnIndex = 0; targetPawnIndex < this.TargetPawns.Count; targetPawnIndex++ )
                    {
                        var projectile = this.Projectiles[targetPawnIndex];
                        var pawn = this.TargetPawns[targetPawnIndex];

                        // Detaching stops the projectile from following the hand. It goes under
                        // the scene root's projectile container when one exists, otherwise to the
                        // top level of the scene.
                        if( BattleMainSceneRoot.DoseExist )
                        { 
                            projectile.transform.parent = BattleMainSceneRoot.Instance.Projectiles.transform;
                        }
                        else
                        {
                            projectile.transform.parent = null;
                        }

                        // The target is passed as callbacks for line hit tests, its bounding box,
                        // and damage with a direction.
                        ParticleBattleProjectile.TargetInfo targetPawn =
                            new ParticleBattleProjectile.TargetInfo(
                                pawn.IsLineHit,
                                pawn.GetBoundingBox,
                                pawn.TakeDamageWithDir );

                        var damageInfo = CloneGetDamageInfo( pawn );
                        if( throwParam.pawnAttributeForDamage != PawnAttribute.Others )
                        {
                            damageInfo.PawnType = throwParam.pawnAttributeForDamage;
                        }

                        var projectileDamage =
                            new ParticleBattleProjectile.DamageInfo( damageInfo, damageInfo.Dir );

                        // Rotates the prefab's velocity by the thrower's facing, turning it from
                        // the pawn's local frame into world space.
                        projectile.Velocity = this.pawn.transform.rotation * projectile.Velocity;
                        projectile.Shoot( targetPawn, projectileDamage );
                    }
                    // The projectiles now belong to the scene. Clearing the list and setting the
                    // flag keeps EndAction from also dealing direct damage.
                    this.Projectiles.Clear();
                    this.isShootedProjectiles = true;
                }
                else
                {
                    // Without this option, the damage waits for EndAction's
                    // ForceTakenDamageToTarget.
                    if( this.throwParam.IsEnableForceHitOnShootIfNoProjectile )
                    {
                        this.ForceTakenDamageToTarget();
                    }
                }
            }
        }
        public override bool IsFinished()
        {
            // Finished once the action has begun and the throw clip has stopped.
            return this.isBegun && !this.pawn.GetComponent<Animation>().IsPlaying( this.throwParam.AnimName );
        }
        #endregion Protected Members
    }
}
