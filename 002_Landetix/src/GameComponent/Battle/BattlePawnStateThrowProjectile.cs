/*
 * Ranged attack state. With at least one target it marks targets, pauses briefly and turns to the
 * aimed target. It then runs the throw action with the pawn's damage infos, a prefab path and a
 * playback rate chosen by the pawn's attribute. If the action ends before projectiles are shot,
 * damage is forced onto the target so the hit still lands, and the pawn is then untargeted and
 * sent to waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// 飛び道具アクションを実行するステート.
    /// </summary>
    public class BattlePawnStateThrowProjectile : BattlePawnStateAttack
    {
        private string ProjectilePrefabDir = "Prefabs/Battle/Weapons/";

        /// <summary>
        /// 飛び道具の名前（弾丸の場合こちらの名前は参照されません）.
        /// </summary>
        [SerializeField]
        public string ProjectilePrefabName = string.Empty;

        [SerializeField]
        public bool IsEnableForceHitOnShootIfNoProjectile;

        /// <summary>
        /// When this is set during the throw, damage is forced each frame while projectiles are not
        /// yet reported as shot. OnEndState clears it, so every entry starts with it false.
        /// </summary>
        public bool ForceHitProjectile = false;

        /// <summary>
        /// アニメ速度調整データ
        /// </summary>
        private class ThrowAttackAnimeParam
        {
            public Landetix.Model.Battle.PawnAttribute attribute;
            public float animeSpeed = 1.0f;
        
            public ThrowAttackAnimeParam(Landetix.Model.Battle.PawnAttribute _attribute, float _animeSpeed)
            {
                attribute = _attribute;
                animeSpeed = _animeSpeed;
            }
        }

        /// <summary>
        /// Playback rates by attribute. For example, Archer plays the throw at 2.6 times speed and
        /// Rider at 0.65 times. An attribute missing from this table gets no rate, and the action
        /// keeps its own.
        /// </summary>
        private ThrowAttackAnimeParam[] animeParams = new ThrowAttackAnimeParam[]{
            new ThrowAttackAnimeParam(Landetix.Model.Battle.PawnAttribute.Archer,  2.6f),
            new ThrowAttackAnimeParam(Landetix.Model.Battle.PawnAttribute.Lancer,  1.0f),
            new ThrowAttackAnimeParam(Landetix.Model.Battle.PawnAttribute.Rider,   0.65f),
            new ThrowAttackAnimeParam(Landetix.Model.Battle.PawnAttribute.Rifle,   1.5f),
        };

        /// <summary>
        /// 属性ごとのアニメ速度調整
        /// </summary>
        private ThrowAttackAnimeParam GetAnimeParam(Landetix.Model.Battle.PawnAttribute attr)
        {
            // Linear search that returns the first matching entry, or null when the attribute is
            // not in the table.
            foreach (ThrowAttackAnimeParam param in animeParams) {
                if (param.attribute == attr) return param;
            }
            return null;
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public BattlePawnStateThrowProjectile()
        {
            this.stateName = "ThrowProjectile";
        }
        
        protected override void OnBeginState(string previousPhase)
        {
        }
        
        protected override void OnEndState(string previousPhase)
        {
            this.ForceHitProjectile = false;
        }
        
        protected override IEnumerator Coroutine()
        {
            // With no targets the state goes back to waiting at once, and neither Target nor
            // Untarget is called.
            if(this.pawn.Targets.Count == 0){
                Debug.LogWarning(this.pawn.name + " don't have any target. return to waiting state.");
                this.pawn.Wait(false, 0.2f);
                yield break;
            }
            
            this.Target();
            
            //攻撃開始猶予時間
            yield return BattleTapSpeedupUtil.WaitTimeDouble( Random.Range(0.0f, 0.25f) );
            
            //攻撃姿勢にする
            BattlePawnActionRotateTo rotateToTarget = this.pawn.DoAction<BattlePawnActionRotateTo>();
            rotateToTarget.PointToLookAt = this.pawn.TargetsAiming.gameObject.transform.position;
            
            while( rotateToTarget.IsFinished() == false ){
                yield return null;
            }
            
            //攻撃アクション
            BattlePawnActionThrowProjectile projectileAction = this.pawn.DoAction<BattlePawnActionThrowProjectile>();
            projectileAction.TargetPawns = this.pawn.Targets;
            projectileAction.DamageInfos = this.CopyGetDamamgeInfos();
            
            // Path example: the name Arrow gives Prefabs/Battle/Weapons/Arrow. An empty name
            // passes an empty path on to the action.
            if(string.IsNullOrEmpty(this.ProjectilePrefabName) == true){
                projectileAction.throwParam.ProjectilePrefabPath = string.Empty;
            }else{
                projectileAction.throwParam.ProjectilePrefabPath = this.ProjectilePrefabDir + this.ProjectilePrefabName;
            }

            projectileAction.throwParam.AnimName = "ThrowAttack01";

            // タイプによってアニメ速度を調整
            ThrowAttackAnimeParam animeParam = GetAnimeParam(this.pawn.GetPawnAttribute());
            if (animeParam != null) {
                projectileAction.throwParam.AnimPlaybackSpeedRate = animeParam.animeSpeed;
            }

            projectileAction.throwParam.IsEnableForceHitOnShootIfNoProjectile = this.IsEnableForceHitOnShootIfNoProjectile;
            
            // The flag is checked every frame, so a force-hit request that arrives mid-throw still
            // applies after the animation has started.
            while ( projectileAction.IsFinished() == false ){
                if( this.ForceHitProjectile == true &&
                    projectileAction.isShootedProjectiles == false
                ){
                    projectileAction.ForceTakenDamageToTarget();
                }

                yield return null;
            }
            
            //弾丸飛ばす前にアニメが終わった場合は矢が刺さった事にしておく
            if( projectileAction.isShootedProjectiles == false ){
                projectileAction.ForceTakenDamageToTarget();
            }
            
            // Runs only after the hit has been settled, and on every path that reached Target.
            this.Untarget();
            
            //まつべしへ移行させる
            //注意：attackアクションが終わったーと思った直後に弾丸が飛んでくるタイミング有り！！！
            //      waitを挟んで監視対象を増やすか、弾丸との遭遇時にフェーズを切り替えるしかない！！！
            this.pawn.Wait(true, 0.2f);
            
            yield break;
        }
    }
}
