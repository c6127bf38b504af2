/*
 * Runs a battle skill's cutscene and applies the skill's damage while it plays. Play places this
 * object at an origin taken from the target squads or the field, then starts the virtual Cutscene
 * coroutine; subclasses override that coroutine and script the presentation with the protected
 * helpers. Damage comes from SkillInfo's per-target damage records. The serialized
 * TakeDamageReactionInfo rewrites each record in this object's local frame, and then the records
 * are applied either to one squad (EachTarget, via TargetSquadIndex) or to every target at once
 * (OneShot). Callers poll progress through flags kept on the instance, and the helpers expect
 * SkillInfo and its Instigator to be set before use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// カットシーンを再生し、その演出と同時に戦闘処理を実行するクラス
    /// </summary>
    public class BattleSkillCutscene : GameBehaviour
    {
        /// <summary>
        /// 演出の原点タイプ
        /// </summary>
        public enum OriginType
        {
            /// <summary>対象敵の位置</summary>
            Target,
            /// <summary>対象グループの中心位置</summary>
            CenterSquad,
            /// <summary>戦闘フィールドの中心位置</summary>
            CenterOfField,
        }

        /// <summary>
        /// 実行タイプ
        /// </summary>
        public enum ExecutionType
        {
            /// <summary>各対象単位で演出・戦闘を実行</summary>
            EachTarget,
            /// <summary>全対象で同時に演出・戦闘を実行</summary>
            OneShot,
        }

        /// <summary>
        /// Knockback settings copied onto damage records by TakeDamageReactionInfo.Override.
        /// blowFromPoint and blowDirAdd are in the cutscene transform's local frame and are rotated
        /// into world space there.
        /// </summary>
        [System.Serializable]
        public class BlowOffParam
        {
            public bool isBlowOff = false;
            public bool isFromPoint = false;
            public float ImpactPower = 0.0f;
            public Vector3 blowDirAdd = new Vector3(0.0f, 0.0f, 0.0f);
            public Vector3 blowFromPoint;
        }

        /// <summary>
        /// Attack effect override handed to instigator pawns by SetOverrideAttackEffectAndSE and
        /// DoWisAttack, with maxPlayTimes defaulting to -1.
        /// </summary>
        [System.Serializable]
        public class OffenseEffectParam
        {
            public bool isUseThis;
            public string effectPrefabName;
            public bool isAttach;
            public int maxPlayTimes = -1;

            /// <summary>
            /// Field-by-field copy, so each pawn receives its own instance rather than this
            /// serialized one.
            /// </summary>
            public OffenseEffectParam Clone()
            {
                return new OffenseEffectParam()
                {
                    isUseThis = this.isUseThis,
                    effectPrefabName = this.effectPrefabName,
                    isAttach = this.isAttach,
                    maxPlayTimes = this.maxPlayTimes,
                };
            }
        }

        /// <summary>
        /// Background tint settings for subclasses: a near-black default colour and a 0.2 second
        /// transition.
        /// </summary>
        [System.Serializable]
        public class BGColorParam
        {
            public bool isUseThis;
            public Color bgColor = new Color(0.05f, 0.05f, 0.05f);
            public float setTime = 0.2f;
        }

        /// <summary>
        /// Serialized override describing how struck targets react, applied to every damage record
        /// before damage or an attack is issued.
        /// </summary>
        [System.Serializable]
        private class TakeDamageReactionInfo
        {
            /// <summary> ダメージの反応タイプ </summary>
            public enum ReactionType
            {
                /// <summary>戦闘が指示する既定の反応</summary>
                AsDefault,
                /// <summary>カットシーンが上書きした反応</summary>
                Override,
                /// <summary>回復用</summary>
                OverrideCure,
            }

            /// <summary>
            /// AsDefault makes Override a no-op. Override replaces every reaction field.
            /// OverrideCure does the same, then marks a cure and cancels knockback. SetTarget and
            /// SetUntarget also skip all work under OverrideCure.
            /// </summary>
            public TakeDamageReactionInfo.ReactionType Reaction;
            
            // 上書きの内容
            public BattleSkillCutscene.BlowOffParam blowOffParam = new BattleSkillCutscene.BlowOffParam();
            public CameraShakeParam CamShakeParam = new CameraShakeParam(false);
            public BattleSkillCutscene.HitEffectParam HitEffectParam = new BattleSkillCutscene.HitEffectParam();
            public PointLightParam PointLightParam = new PointLightParam();
            public RadialBlurParam RadialBlurParam = new RadialBlurParam();
            public HitSEParam HitSEParam = new HitSEParam();

            public TakeDamageReactionInfo() {}

            /// <summary>
            /// 指定のダメージ情報を上書きする
            /// </summary>
            /// <param name="overridden">上書き対象</param>
            /// <param name="baseTransform">上書きする際のローカル座標系基準</param>
            /// <param name="skillInfo">ダメージ情報</param>
            public void Override(BattleDamageInfo overridden, Transform baseTransform, BattleSkill skillInfo)
            {
                // With any non-default reaction, every reaction field below is replaced, so the
                // battle's default reaction is discarded rather than merged.
                if (this.Reaction != ReactionType.AsDefault)
                {
                    overridden.BlowOff = this.blowOffParam.isBlowOff;
                    overridden.IsImpulse = this.blowOffParam.isFromPoint;
                    overridden.ImpactPower = this.blowOffParam.ImpactPower;

                    // Local offsets become world positions as position + rotation * offset.
                    // Example: base at (10,0,0) turned 90 degrees about Y, blowFromPoint (0,0,1)
                    // rotates to (1,0,0), giving Pos (11,0,0). Dir is rotated only, because it is
                    // a direction.
                    overridden.Pos = baseTransform.position + baseTransform.rotation * this.blowOffParam.blowFromPoint;
                    overridden.Dir = baseTransform.rotation * this.blowOffParam.blowDirAdd;

                    overridden.CamShakeParam = this.CamShakeParam.Clone();

                    // worldPos is computed from this template's stored local offset and written
                    // onto the value returned by Clone.
                    overridden.pointLightParam = this.PointLightParam.Clone();
                    overridden.pointLightParam.worldPos = baseTransform.position + baseTransform.rotation * this.PointLightParam.worldPos;

                    overridden.radialBlurParam = this.RadialBlurParam.Clone();
                    overridden.radialBlurParam.worldPos = baseTransform.position + baseTransform.rotation * this.RadialBlurParam.worldPos;

                    overridden.HitEffectParam = this.HitEffectParam.CloneToGlobalHitEffectParam();

                    overridden.HitSEParam = this.HitSEParam.Clone();

                    // Cleared for plain Override so the flag reflects only this Reaction.
                    // OverrideCure then sets it and forces BlowOff off, so a heal never knocks
                    // back even if blowOffParam.isBlowOff is set.
                    overridden.IsCureReaction = false;

                    if (this.Reaction == ReactionType.OverrideCure)
                    {
                        overridden.IsCureReaction = true;
                        overridden.BlowOff = false;
                    }
                }
            }
        }

        /// <summary>
        /// Inspector-side hit effect settings that CloneToGlobalHitEffectParam maps onto the
        /// battle-wide HitEffectParam type.
        /// </summary>
        [System.Serializable]
        public class HitEffectParam
        {
            /// <summary>
            /// falseの場合は通常のヒットエフェクトを再生しない
            /// </summary>
            public bool IsEnableNormalHitEffect = false;

            /// <summary>
            /// ヒットエフェクトの位置オフセット
            /// </summary>
            public Vector3 offsetPosition;				// position

            /// <summary>
            /// ヒットエフェクトの回転オフセット
            /// </summary>
            public Vector3 offsetRotation;	// rotation

            /// <summary>
            /// 敵が持つ属性で決まるヒットエフェクトから変更したい場合に指定
            /// </summary>
            public string OverrideHitEffectPath = string.Empty;

            /// <summary>
            /// 発動させる最大数（負の値で無制限
            /// </summary>
            public int MaxHitEffectPlayTimes = -1;

            /// <summary> ローカルな型をグローバルな参照に変換します  </summary>
            public Landetix.GameComponent.Battle.HitEffectParam CloneToGlobalHitEffectParam()
            {
                // The enable flag is inverted on the way out. The default IsEnableNormalHitEffect
                // = false becomes IsDisableNormalHitEffect = true, so the normal hit effect is
                // suppressed unless it is ticked.
                return new Landetix.GameComponent.Battle.HitEffectParam()
                {
                    AddHitEffectName = this.OverrideHitEffectPath,
                    MaxAddHitEffectPlayTimes = this.MaxHitEffectPlayTimes,
                    IsDisableNormalHitEffect = !this.IsEnableNormalHitEffect,
                    AddHitEffectLocalPos = this.offsetPosition,
                    AddHitEffectLocalRot = this.offsetRotation,
                };
            }
        }

        /// <summary>
        /// Chooses between single-squad and all-target behaviour in TakeDamage, SetTarget,
        /// SetUntarget and PrepareSquadAttack. It is read at each call, not cached.
        /// </summary>
        [SerializeField]
        private ExecutionType execType;

        /// <summary>
        /// Read only by Play to position this object.
        /// </summary>
        [SerializeField]
        private BattleSkillCutscene.OriginType origType;

        /// <summary>
        /// Prefab passed by DoProjectileAttack. The fast projectile branch of DoNormalAttack passes
        /// an empty string instead.
        /// </summary>
        [SerializeField]
        private string ProjectilePrefabName;
        [SerializeField]
        private BattleSkillCutscene.OffenseEffectParam OverrideOffenseEffectParam = new BattleSkillCutscene.OffenseEffectParam();
        /// <summary>
        /// Cloned onto the instigator's AttackSE, played once per damaged squad in
        /// TakeDamagePerSquad, and its bank is listed by SEBankNames.
        /// </summary>
        [SerializeField]
        protected AttackSEParam OffenseSEParam = new AttackSEParam();	// 攻撃開始時の音

        [SerializeField]
        protected BattleSkillCutscene.BGColorParam BGColorSetting = new BattleSkillCutscene.BGColorParam();

        /// <summary>
        /// Applied to every damage record in PrepareSquadAttack, TakeDamagePerSquad and
        /// TakeDamageRearAll.
        /// </summary>
        [SerializeField]
        private BattleSkillCutscene.TakeDamageReactionInfo DamageReactionInfo = new BattleSkillCutscene.TakeDamageReactionInfo();

        /// <summary>
        /// Exposed read-only through IntervalTime; defaults to one second.
        /// </summary>
        [SerializeField]
        private float intervalTime = 1.0f; // 各タゲの演出再生間隔

        /// <summary>
        /// Extra sound bank reported by SEBankNames in addition to the offense and hit banks.
        /// </summary>
        [SerializeField]
        private string AdditionalPreLoadSeBankName;
        /// <summary>
        /// Optional object that PlayAnimationGameObject0 activates and plays; it needs an Animation
        /// component.
        /// </summary>
        [SerializeField]
        private GameObject AnimationGameObject0;
        /// <summary>
        /// UI particle objects for the PlayBattleUIParticlePlayer helpers, which can move them over
        /// the target on screen.
        /// </summary>
        [SerializeField]
        private GameObject BattleUIParticlePlayerGameObject0;
        [SerializeField]
        private GameObject BattleUIParticlePlayerGameObject1;

        /// <summary>
        /// Set by Play when the coroutine starts. The base Cutscene clears it at once; an override
        /// that ends without clearing it leaves IsPlaying true.
        /// </summary>
        protected bool isPlaying = false;
        /// <summary>
        /// Reset by Play and set only by GoNext.
        /// </summary>
        protected bool isCalledGoNext = false;						// 一定範囲だけ再生したい場合に使用
        /// <summary>
        /// Set by PrepareSquadAttack, cleared by Play, and writable through IsSquadAttacking.
        /// </summary>
        protected bool isSquadAttacking = false;
        /// <summary>
        /// Set when Play is called on an inactive object; Start consumes it. IsPlaying reports true
        /// while it is pending.
        /// </summary>
        protected bool bPlayOnStart = false;
        /// <summary>
        /// Guard that makes SetTarget and SetUntarget idempotent. Play does not reset it.
        /// </summary>
        private bool isSetTarget = false;

        /// <summary> 親から与えられるダメージ情報 </summary>
        [HideInInspector]
        public BattleSkill SkillInfo;

        /// <summary> 対象となるインデックス指定します </summary>
        [HideInInspector]
        public int TargetSquadIndex = -1;



        #region Propaties

        /// <summary>
        /// The setter lets a caller change the mode; the new value applies from the next call that
        /// branches on it.
        /// </summary>
        public BattleSkillCutscene.ExecutionType ExecType
        {
            get { return this.execType; }
            set { this.execType = value; }
        }

        public BattleSkillCutscene.OriginType OrigType
        {
            get { return this.origType; }
        }
        public float IntervalTime
        {
            get { return this.intervalTime; }
        }

        /// <summary> 継続再生中判定 </summary>
        public bool IsPlaying
        {
            // Includes the deferred case, so a poller does not treat a cutscene waiting for Start
            // as finished.
            get { return this.bPlayOnStart || this.isPlaying; }
        }

        /// <summary>
        /// 呼び出し済み判定
        /// </summary>
        public bool IsCalledGoNext
        {
            get { return this.isCalledGoNext; }
        }

        /// <summary>
        /// ヒットまで待つべきか
        /// </summary>
        public bool IsNeedWaitEachTarget
        {
            // True only in EachTarget mode after PrepareSquadAttack has launched an attack, and
            // before Play resets it.
            get { return (this.ExecType == ExecutionType.EachTarget) && this.isSquadAttacking; }
        }

        /// <summary>
        /// 全員が攻撃動作中か
        /// </summary>
        public bool IsSquadAttacking
        {
            get
            {
                // Also requires the instigator to still be attacking. It turns false when the
                // attack motion ends, even though the flag stays set.
                return (this.isSquadAttacking) && (this.SkillInfo.Instigator.IsAttacking());
            }
            set
            {
                this.isSquadAttacking = value;
            }
        }

        public List<string> SEBankNames
        {
            get
            {
                // A new list is built on every access, with entries in the order offense, hit,
                // additional, skipping null or empty names and duplicates. Example: offense "A",
                // hit "A", additional "B" gives ["A", "B"].
                var bankNames = new List<string>();
                if (string.IsNullOrEmpty(this.OffenseSEParam.skillSEParam.bankName) == false &&
                    bankNames.Contains(this.OffenseSEParam.skillSEParam.bankName) == false)
                {
                    bankNames.Add(this.OffenseSEParam.skillSEParam.bankName);
                }
                if (string.IsNullOrEmpty(this.DamageReactionInfo.HitSEParam.skillSEParam.bankName) == false &&
                    bankNames.Contains(this.DamageReactionInfo.HitSEParam.skillSEParam.bankName) == false)
                {
                    bankNames.Add(this.DamageReactionInfo.HitSEParam.skillSEParam.bankName);
                }
                if (string.IsNullOrEmpty(this.AdditionalPreLoadSeBankName) == false &&
                    bankNames.Contains(this.AdditionalPreLoadSeBankName) == false)
                {
                    bankNames.Add(this.AdditionalPreLoadSeBankName);
                }
                return bankNames;
            }
        }
        /// <summary>
        /// 演出のターゲットとなっているグループのインスタンスを返す
        /// </summary>
        public BattleSquad TargetSquad
        {
            // Null, with a warning, whenever TargetSquadIndex is rejected, including the default
            // -1.
            get { return this.GetSquad(this.TargetSquadIndex); }
        }
        #endregion

        /// <summary>
        /// A negative index falls back to TargetSquadIndex. An index that
        /// SkillInfo.IsValidTargetIndex rejects yields null after a warning, so callers get null,
        /// not an exception, for a bad index.
        /// </summary>
        private BattleDamageInfo GetDamageInfo(int index = -1)
        {
            if (index < 0)
            {
                index = this.TargetSquadIndex;
            }
            if (this.SkillInfo.IsValidTargetIndex(index) == false)
            {
                Debug.LogWarning("failed to get damageInfo index of " + index);
                return null;
            }
            // BattleSkill.GetDamageInfo stamps the composer and its squad as attacker on every call.
            return this.SkillInfo.GetDamageInfo(index);
        }

        /// <summary>
        /// Same fallback and validation as GetDamageInfo, but returns the squad stored in the
        /// target's damage record.
        /// </summary>
        private BattleSquad GetSquad(int index)
        {
            if (index < 0)
            {
                index = this.TargetSquadIndex;
            }
            if (this.SkillInfo.IsValidTargetIndex(index) == false)
            {
                Debug.LogWarning("failed to get squad instance index of " + index);
                return null;
            }
            return this.SkillInfo.TargetDamageInfos[index].TargetSquad;
        }

        /// <summary>
        /// bInstigator selects the attacking squad and ignores index; otherwise index resolves as
        /// in GetSquad.
        /// </summary>
        private BattlePawn GetGeneralPawn(int index, bool bInstigator)
        {
            var squad = bInstigator ? this.SkillInfo.Instigator : GetSquad(index);
            if (squad == null)
            {
                return null;
            }
            return squad.GeneralPawn;
        }
        private BattlePawn GetPawn(int index, bool bInstigator, int pawnIndex)
        {
            var squad = bInstigator ? this.SkillInfo.Instigator : GetSquad(index);
            if (squad == null)
            {
                return null;
            }

            BattlePawn pawn = null;
            // A negative pawnIndex picks a random pawn; integer Random.Range excludes the upper
            // bound, so the result is 0 to Count-1. A pawnIndex at or beyond Count yields null.
            if (pawnIndex < 0)
            {
                pawn = squad.Pawns[UnityEngine.Random.Range(0, squad.Pawns.Count)];
            }
            else if (pawnIndex < squad.Pawns.Count)
            {
                pawn = squad.Pawns[pawnIndex];
            }
            return pawn;
        }

        /// <summary>
        /// Coroutines cannot start on an inactive object, so Play defers by flag. Start runs once
        /// in a component's lifetime, so only a deferral made before the first activation is picked
        /// up here.
        /// </summary>
        private void Start()
        {
            if (this.bPlayOnStart)
            {
                this.bPlayOnStart = false;
                this.Play();	// OnEnable にならないので Start で処理
            }
        }

        /// <summary>
        /// カットシーンのコルーチン
        /// </summary>
        protected virtual IEnumerator Cutscene()
        {
            this.isPlaying = false;
            yield break;
        }

        /// <summary>
        /// カットシーンを再生する
        /// </summary>
        public virtual void Play()
        {
            // Without SkillInfo nothing is positioned or started, and IsPlaying keeps its previous
            // value.
            if (this.SkillInfo == null)
            {
                Debug.Log("SkillInfo is null. Can't play this.");
                return;
            }

            // Clears status from any earlier run before the new one can report progress.
            this.isSquadAttacking = false;
            this.isCalledGoNext = false;

            switch (this.origType)
            {
                case OriginType.Target:
                    // With a valid index the origin is that squad's barycentre, using the squad's
                    // facing. Otherwise, for example in OneShot with index -1, it falls back to
                    // the centre of the surviving targets.
                    if (this.SkillInfo.IsValidTargetIndex(this.TargetSquadIndex))
                    {
                        this.transform.position = this.TargetSquad.BaryCenter;
                        this.transform.rotation = this.TargetSquad.transform.rotation;
                    }
                    else
                    {
                        this.GetCenterTargetSquads();
                    }
                    break;

                case OriginType.CenterSquad:
                    this.GetCenterTargetSquads();
                    break;

                case OriginType.CenterOfField:
                    this.GetCenterOfField();
                    break;
            }

            // activeSelf checks only this object's own flag; an inactive object defers to Start
            // instead of starting the coroutine.
            if (this.gameObject.activeSelf)
            {
                this.isPlaying = true;
                this.StartCoroutine("Cutscene");
            }
            else
            {
                this.bPlayOnStart = true;
            }
        }

        /// <summary>
        /// Installs the effect override on every instigator pawn only when isUseThis is set, but
        /// always replaces AttackSE. Pair it with ClearOverriseAttackEffectAndSE.
        /// </summary>
        protected void SetOverrideAttackEffectAndSE()
        {
            if (this.OverrideOffenseEffectParam.isUseThis)
            {
                foreach (var pawn in this.SkillInfo.Instigator.Pawns)
                {
                    pawn.OverrideEffectParam = this.OverrideOffenseEffectParam.Clone();
                }
            }
            this.SkillInfo.Instigator.AttackSE = this.OffenseSEParam.Clone();
        }
        /// <summary>
        /// Clears both unconditionally, even for pawns that never received an override.
        /// </summary>
        protected void ClearOverriseAttackEffectAndSE()
        {
            foreach (var pawn in this.SkillInfo.Instigator.Pawns)
            {
                pawn.OverrideEffectParam = null;
            }
            this.SkillInfo.Instigator.AttackSE = null;
        }

        /// <summary>
        /// 全滅していないターゲットグループの重心位置にスキルカットシーンを出す
        /// </summary>
        private void GetCenterTargetSquads()
        {
            // Averages the barycentres of target squads that are not completely destroyed.
            // Example: survivors at (0,0,0) and (4,0,2) give (2,0,1).
            int survivingSquadCount = 0;
            var center = new Vector3(0f, 0f, 0f);
            var angle = new Quaternion();

            foreach (var damageInfo in this.SkillInfo.TargetDamageInfos)
            {
                var targetSquad = damageInfo.TargetSquad;
                if (targetSquad.IsCompletelyDestroyed()) continue;
                center += targetSquad.BaryCenter;
                ++survivingSquadCount;
            }

            // If no target survives, the division is skipped and the origin stays at the world
            // origin.
            if (survivingSquadCount > 0)
            {
                center /= (float)survivingSquadCount;
            }

            this.transform.position = center;
            this.transform.rotation = angle;
        }

        /// <summary>
        /// フィールドの中心位置にスキルカットシーンを出す
        /// 向きは適当
        /// </summary>
        private void GetCenterOfField()
        {
            // Uses the midpoint of the friend and enemy units when both exist, the single unit's
            // position when only one does, and the world origin when BattleGameInfo is absent.
            int unitCount = 0;
            var center = new Vector3(0, 0, 0);
            var angle = new Quaternion(0, 0, 0, 0);

            if (BattleGameInfo.Instance != null)
            {
                if (BattleGameInfo.Instance.FriendUnit != null)
                {
                    center += BattleGameInfo.Instance.FriendUnit.transform.position;
                    ++unitCount;
                }
                if (BattleGameInfo.Instance.EnemyUnit != null)
                {
                    center += BattleGameInfo.Instance.EnemyUnit.transform.position;
                    ++unitCount;
                }
                if (unitCount > 0)
                {
                    center /= (float)unitCount;
                }
            }

            // 向き計算
            // 一方のユニットから他方のユニットに向かう角度で直方体を傾けると向きによっては逆方向を向いて大惨事になることがある
            // 隠したいのはユニットから見て左右の方向(横幅
            // つまりスキルカットシーンの縦に伸ばした方向(奥行きを向くと回避できる
            // 現状の簡単のため適当に値を入れている
            angle = Quaternion.identity;

            this.transform.position = center;
            this.transform.rotation = angle;
        }

        /// <summary>
        /// 敵を狙うモーションを指定します
        /// </summary>
        protected void Target(int index, bool enableCallEvent)
        {
            // Notifies every pawn in the squad that the composer is targeting it. A missing squad
            // only logs a warning.
            var squad = this.GetSquad(index);
            if (squad == null)
            {
                Debug.LogWarning("target is not found. index: " + index);
                return;
            }
            foreach (var pawn in squad.Pawns)
            {
                pawn.NotifyTargetted(this.SkillInfo.Composer, enableCallEvent);
            }
        }

        /// <summary>
        /// 敵を狙い終えた
        /// </summary>
        protected void Untarget(int index, bool enableCallEvent)
        {
            var squad = this.GetSquad(index);
            if (squad == null)
            {
                Debug.LogWarning("target is not found. index: " + index);
                return;
            }
            foreach (var pawn in squad.Pawns)
            {
                pawn.NotifyFinishTargetted(this.SkillInfo.Composer, enableCallEvent);
            }
        }

        /// <summary> 照準を合わせた表現がある場合一度全員を対象に合わせる </summary>
        protected void TargetAll(bool enableCallEvent)
        {
            // Covers every target index, including squads that are already destroyed.
            for (int index = 0; index < this.SkillInfo.TargetDamageInfos.Count; index++)
            {
                this.Target(index, enableCallEvent);
            }
        }

        /// <summary> 照準を対象外に向けた表現がある場合一度全員を対象外に合わせる </summary>
        protected void UntargetAll(bool enableCallEvent)
        {
            for (int index = 0; index < this.SkillInfo.TargetDamageInfos.Count; index++)
            {
                this.Untarget(index, enableCallEvent);
            }
        }

        /// <summary> Targetを実行する（冪等性） </summary>
        protected void SetTarget(bool enableCallEvent)
        {
            // Heals never aim, so no targeting notification is sent for cure reactions.
            if (this.DamageReactionInfo.Reaction == TakeDamageReactionInfo.ReactionType.OverrideCure)
            {
                return;
            }
            // Repeated calls do nothing until SetUntarget clears the flag, so the notification
            // fires once per targeting.
            if (this.isSetTarget == false)
            {
                switch (this.ExecType)
                {
                    case ExecutionType.EachTarget:
                        this.Target(this.TargetSquadIndex, enableCallEvent);
                        break;
                    case ExecutionType.OneShot:
                        this.TargetAll(enableCallEvent);
                        break;
                }
                this.isSetTarget = true;
            }
        }

        /// <summary> Targetを解除する（冪等性） </summary>
        protected void SetUntarget(bool enableCallEvent)
        {
            if (this.DamageReactionInfo.Reaction == TakeDamageReactionInfo.ReactionType.OverrideCure)
            {
                return;
            }
            // Only undoes a targeting that SetTarget recorded, then clears the flag so a second
            // call does nothing.
            if (this.isSetTarget)
            {
                switch (this.ExecType)
                {
                    case ExecutionType.EachTarget:
                        this.Untarget(this.TargetSquadIndex, enableCallEvent);
                        break;
                    case ExecutionType.OneShot:
                        this.UntargetAll(enableCallEvent);
                        break;
                }
                this.isSetTarget = false;
            }
        }

        /// <summary>
        /// ダメージを相手に与える 
        /// </summary>
        protected void TakeDamage(int index)
        {
            // In EachTarget the given index is used, and a negative one falls back to
            // TargetSquadIndex. OneShot ignores index and damages every target.
            switch (this.ExecType)
            {
                case ExecutionType.EachTarget:
                    this.TakeDamagePerSquad(index);
                    break;

                case ExecutionType.OneShot:
                    for (int targetIndex = 0; targetIndex < this.SkillInfo.TargetDamageInfos.Count; targetIndex++)
                    {
                        this.TakeDamagePerSquad(targetIndex);
                    }
                    // Rear damage is dispatched only in OneShot mode, after all direct targets.
                    this.TakeDamageRearAll();
                    break;
            }
        }

        private void TakeDamagePerSquad(int index)
        {
            var squad = this.GetSquad(index);
            var dmg = this.GetDamageInfo(index);
            // The reaction override is applied before damage so the squad reacts as the cutscene
            // dictates. The offense sound plays once per squad, so OneShot with three targets
            // plays it three times.
            this.DamageReactionInfo.Override(dmg, this.transform, this.SkillInfo);
            if (this.OffenseSEParam != null)
            {
                BattleSoundUtil.PlaySkillAttackSE(this.SkillInfo.Instigator, this.OffenseSEParam.skillSEParam);
            }
            squad.TakeDamageImmediatly(dmg);
        }

        private void TakeDamageRearAll()
        {
            foreach (var rearInfo in this.SkillInfo.TargetDamageRearInfos)
            {
                // Without an event handler, rear records are neither overridden nor dispatched.
                if (BattleEventHandler.Instance != null)
                {
                    this.DamageReactionInfo.Override(rearInfo.damageInfo, this.transform, this.SkillInfo);
                    BattleEventHandler.Instance.EventTakenDamageRear(rearInfo.victimChara, rearInfo.damageInfo);
                }
            }
        }

        ///
        /// 演出作成支援
        ///

        #region カットシーンヘルパー群

        /// <summary>
        /// エフェクトを再生 ローカル座標で位置と回転を指定
        /// </summary>
        protected GameObject EmitEffect(string resourcePath, Vector3 localPosition, Vector3 localEulerRotation)
        {
            // The local rotation is also applied to the offset. Example: identity transform at the
            // origin, rotation (0,90,0), offset (0,0,1) gives an emit point of (1,0,0).
            var eulerQua = Quaternion.Euler(localEulerRotation);
            return BattleEffect.Instance.EmitEffect(resourcePath, transform.position + transform.rotation * (eulerQua * localPosition), transform.rotation * eulerQua);
        }

        protected void ShotRadialBlur(Vector3 localPosition, float time = 1.0f, float strength = 2.2f, float width = 1.0f)
        {
            // Durations shrink with attack speed. Example: time 1.0 at AttackSpeed 2 becomes 0.5.
            // Unlike EmitEffect, localPosition here is added without rotation.
            if (this.SkillInfo.Instigator.IsAttackSpeedupped)
            {
                time /= this.SkillInfo.Instigator.AttackSpeed;
            }
            BattleCameraDirector.Instance.ActiveCamera.ShotBlur(transform.position + localPosition, time, strength, width);
        }

        /// <summary>
        /// カメラをゆらす
        /// </summary>
        protected void ShakeCamera(float magHorizontal, float magVertical, float freq, float time, float inAttenuationRate = 1f)
        {
            BattleCameraDirector.Instance.ActiveCamera.Shake(magHorizontal, magVertical, freq, time, inAttenuationRate);
        }

        /// <summary>
        /// 相対座標に光源を置く
        /// </summary>
        protected void PutPointLightInScene(Vector3 localPosition, float timeSpan = 1.5f, float intensity = 1.0f)
        {
            // Same attack-speed scaling. The offset is added in world axes, not rotated by this
            // transform.
            if (this.SkillInfo.Instigator.IsAttackSpeedupped)
            {
                timeSpan /= this.SkillInfo.Instigator.AttackSpeed;
            }
            BattleLightDirector.Instance.PutPointLight(transform.position + localPosition, timeSpan, intensity);
        }

        /// <summary>位置と色を指定して光源を置く</summary>
        protected void PutPointLightInSceneWithColor(Vector3 localPosition, Color customLightColor, float timeSpan = 1.5f, float intensity = 1.0f)
        {
            if (this.SkillInfo.Instigator.IsAttackSpeedupped)
            {
                timeSpan /= this.SkillInfo.Instigator.AttackSpeed;
            }
            BattleLightDirector.Instance.PutPointLightWithColor(transform.position + localPosition, customLightColor, timeSpan, intensity);
        }

        /// <summary> EndarkOnce </summary>
        protected void EndarkOnce(float brightness, float time, float delay = 0.0f)
        {
            // Both the fade time and its delay are scaled. brightness becomes a grey colour with
            // equal RGB.
            if (this.SkillInfo.Instigator.IsAttackSpeedupped)
            {
                time /= this.SkillInfo.Instigator.AttackSpeed;
                delay /= this.SkillInfo.Instigator.AttackSpeed;
            }
            BattleLightDirector.Instance.EndarkOnce(new Color(brightness, brightness, brightness), time, delay);
        }

        protected void SetBGColor(Color color, float setTime = 0.2f)
        {
            if (this.SkillInfo.Instigator.IsAttackSpeedupped)
            {
                setTime /= this.SkillInfo.Instigator.AttackSpeed;
            }
            // The alpha is forced to 0.5 whatever the alpha of color is.
            BattleLightDirector.Instance.SetColor(new Color(color.r, color.g, color.b, 0.5f), setTime, 0.0f);
        }

        protected void SetBGColorDefault(float setTime = 0.2f)
        {
            if (this.SkillInfo.Instigator.IsAttackSpeedupped)
            {
                setTime /= this.SkillInfo.Instigator.AttackSpeed;
            }
            BattleLightDirector.Instance.SetDefaultColor(setTime, 0.0f);
        }

        protected void PlayAnimationGameObject0()
        {
            if (this.AnimationGameObject0 != null)
            {
                var animation = this.AnimationGameObject0.GetComponent<Animation>();
                if (animation != null)
                {
                    // The object is activated before playback.
                    this.AnimationGameObject0.SetActive(true);
                    animation.Play();
                }
            }
        }

        protected void PlayBattleUIParticlePlayer0(bool reverseByDiretion = false)
        {
            this.PlayBattleUIParticlePlayerLower(this.BattleUIParticlePlayerGameObject0, false, reverseByDiretion);
        }
        protected void PlayBattleUIParticlePlayer0OnTarget(bool reverseByDiretion = false)
        {
            this.PlayBattleUIParticlePlayerLower(this.BattleUIParticlePlayerGameObject0, true, reverseByDiretion);
        }
        protected void PlayBattleUIParticlePlayer1(bool reverseByDiretion = false)
        {
            this.PlayBattleUIParticlePlayerLower(this.BattleUIParticlePlayerGameObject1, false, reverseByDiretion);
        }
        protected void PlayBattleUIParticlePlayer1OnTarget(bool reverseByDiretion = false)
        {
            this.PlayBattleUIParticlePlayerLower(this.BattleUIParticlePlayerGameObject1, true, reverseByDiretion);
        }
        private void PlayBattleUIParticlePlayerLower(GameObject battleUIParticlePlayerGameObject, bool adjustToTarget = false, bool reverseByDiretion = false)
        {
            if (battleUIParticlePlayerGameObject != null)
            {
                var battleUIParticlePlayer = battleUIParticlePlayerGameObject.GetComponent<BattleUIParticlePlayer>();
                if (battleUIParticlePlayer != null)
                {
                    // Both optional steps below need the main-tagged camera; without one, the
                    // particle object only shows in place.
                    var mainCameraGo = GameObject.FindGameObjectWithTag("MainCamera");
                    var mainCamera = (mainCameraGo != null) ? mainCameraGo.GetComponent<Camera>() : null;

                    if (adjustToTarget)
                    {
                        var targetSquad = this.TargetSquad;
                        var camera = this.GetOwnCamera();
                        // When TargetSquadIndex is invalid but there is only one target, that
                        // target is used.
                        if (targetSquad == null && this.SkillInfo.TargetDamageInfos.Count == 1)
                        {
                            targetSquad = this.GetSquad(0);
                        }
                        if (targetSquad != null &&
                            mainCamera != null &&
                            camera != null)
                        {
                            var targetWorldPos = targetSquad.BaryCenter;
                            // Viewport coordinates in the range 0 to 1 are centred to -0.5 to 0.5,
                            // then scaled by 2 * orthographicSize, and horizontally also by
                            // aspect. Example: orthographicSize 5, aspect 16/9, target at viewport
                            // (0.75, 0.5) gives x of about 4.44 and y of 0.
                            var screenPos = mainCamera.WorldToViewportPoint(targetWorldPos);
                            var uiPos = battleUIParticlePlayerGameObject.transform.position;
                            var halfCoord = 0.5f;
                            var orthoScaling = (camera.orthographicSize / halfCoord);
                            uiPos.x = (screenPos.x - halfCoord) * orthoScaling * camera.aspect;
                            uiPos.y = (screenPos.y - halfCoord) * orthoScaling;
                            uiPos.z = 0.0f;
                            battleUIParticlePlayerGameObject.transform.localPosition = uiPos;
                            battleUIParticlePlayerGameObject.transform.eulerAngles = Vector3.zero;
                        }
                    }

                    if (reverseByDiretion && mainCamera != null)
                    {
                        // Compares horizontal facings only. A negative dot product, for example
                        // camera (0,0,1) against instigator (0,0,-1) with a result of -1, means
                        // the instigator faces the camera, so the effect is flipped 180 degrees
                        // about Z. This runs after the target alignment and replaces its zero
                        // rotation.
                        var v1 = mainCamera.transform.forward;
                        var v2 = this.SkillInfo.Instigator.transform.forward;
                        v1.y = 0.0f;
                        v1.Normalize();
                        v2.y = 0.0f;
                        v2.Normalize();
                        var d = Vector3.Dot(v1, v2);
                        if (d < 0.0f)
                        {
                            battleUIParticlePlayerGameObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
                        }
                    }

                    battleUIParticlePlayer.Show(false);
                }
            }
        }

        protected void SetActiveOwnCamera(bool isActive)
        {
            var cam = this.GetOwnCamera();
            if (cam != null)
            {
                cam.gameObject.SetActive(isActive);
            }
        }

        private Camera GetOwnCamera()
        {
            // Passing true searches inactive children too, so SetActiveOwnCamera can switch on a
            // disabled camera; the first camera found is used.
            var ret = this.transform.GetComponentInChildren<Camera>(true);
            return ret;
        }

        protected void PlaySE(string bankName, string eventName)
        {
            BattleSoundUtil.PlaySE(bankName, eventName);
        }

        protected void Slomo(float speed, float time)
        {
            // The slow-motion duration is shortened by attack speed like the other timing helpers.
            if (this.SkillInfo.Instigator.IsAttackSpeedupped)
            {
                time /= this.SkillInfo.Instigator.AttackSpeed;
            }
            BattleMainSceneRoot.Instance.Slomo(speed, time);
        }

        protected void ShowInstigator()
        {
            this.SkillInfo.Instigator.SetVisible(true);
        }
        protected void HideInstigator()
        {
            this.SkillInfo.Instigator.SetVisible(false);
        }

        /// <summary>
        /// index picks the target squad, and a negative index falls back to TargetSquadIndex; index
        /// is ignored when bInstigator is true. pawnIndex follows GetPawn's rules.
        /// </summary>
        protected void DoPawnAction(int index, bool bInstigator, int pawnIndex, string actionName)
        {
            var pawn = this.GetPawn(index, bInstigator, pawnIndex);
            if (pawn != null)
            {
                pawn.DoAction(actionName);
            }
        }

        protected void DoPawnDamageReaction(int index, bool bInstigator, int pawnIndex, int damageType)
        {
            var pawn = this.GetPawn(index, bInstigator, pawnIndex);
            if (pawn != null)
            {
                var action = pawn.DoAction<BattlePawnActionReactHit>();
                if (action != null)
                {
                    // Builds a fresh damage record holding only the attribute and position, not
                    // one taken from SkillInfo. damageType is cast straight to PawnAttribute.
                    action.DamageInfo = new BattleDamageInfo();
                    action.DamageInfo.PawnType = (Model.Battle.PawnAttribute)damageType;
                    action.DamageInfo.Pos = action.transform.position;
                }
            }
        }

        protected void DoPawnThrowAction()
        {
            if (this.SkillInfo.Instigator != null)
            {
                foreach (var pawn in this.SkillInfo.Instigator.Pawns)
                {
                    var squad = this.GetSquad(-1);
                    var action = pawn.DoAction<BattlePawnActionInstantMotion>();
                    // The random playback rate of 0.9 to 1.1 and the random delay of 0 to 0.25
                    // seconds keep pawns from throwing in lockstep. Each throw aims at the current
                    // TargetSquad.
                    action.motionParam.AnimPlaybackSpeedRate = UnityEngine.Random.Range(0.9f, 1.1f);
                    action.motionParam.AnimDelayTime = UnityEngine.Random.Range(0.0f, 0.25f);
                    action.targetSquad = squad;
                }
            }
        }

        protected void DoNormalAttack()
        {
            // Fast attackers with a move-attacking attribute take the projectile path with no
            // prefab name. Both branches call PrepareSquadAttack exactly once.
            if (this.SkillInfo.Instigator.IsFastAttack && this.SkillInfo.Instigator.IsMoveAttackingPawnAttribute)
            {
                this.SkillInfo.Instigator.ProjectileAttack(this.PrepareSquadAttack(), string.Empty);
            }
            else
            {
                this.SkillInfo.Instigator.NormalAttack(this.PrepareSquadAttack());
            }
        }

        protected void DoProjectileAttack()
        {
            this.SkillInfo.Instigator.ProjectileAttack(this.PrepareSquadAttack(), this.ProjectilePrefabName);
        }

        protected void DoWisAttack()
        {
            // Bypasses PrepareSquadAttack, so targeting and isSquadAttacking are left as they are.
            // It casts instantly, emits any effect override, and plays the instigator's current
            // AttackSE.
            this.SkillInfo.Instigator.ResetAttackSpeed();

            var pawn = this.SkillInfo.Instigator.GeneralPawn;
            if (pawn != null)
            {
                var action = pawn.DoAction<BattlePawnActionCastSpecialSkill>();
                if (action != null)
                {
                    action.CastTime = 0.0f;
                }
                if (this.OverrideOffenseEffectParam.isUseThis)
                {
                    pawn.OverrideEffectParam = this.OverrideOffenseEffectParam.Clone();
                    pawn.AnimNotifyEmitAttackEffect(null);
                }
                BattleSoundUtil.PlaySkillAttackSE(this.SkillInfo.Instigator, this.SkillInfo.Instigator.AttackSE.skillSEParam);
            }
        }

        private System.Collections.Generic.List<BattleDamageInfo> PrepareSquadAttack()
        {
            // Untargets before attacking, then flags the attack so IsNeedWaitEachTarget and
            // IsSquadAttacking report it.
            this.SetUntarget(false);
            this.isSquadAttacking = true;

            var damageInfoList = new System.Collections.Generic.List<BattleDamageInfo>();
            switch (this.ExecType)
            {
                case ExecutionType.EachTarget:
                    // EachTarget builds one record for TargetSquadIndex, while OneShot builds one
                    // per target. Every record gets its squad and the reaction override before it
                    // goes into the list.
                    var damageInfoEach = this.GetDamageInfo();
                    damageInfoEach.TargetSquad = this.GetSquad(this.TargetSquadIndex);
                    this.DamageReactionInfo.Override(damageInfoEach, this.transform, this.SkillInfo);
                    damageInfoList.Add(damageInfoEach);
                    break;

                case ExecutionType.OneShot:
                    for (var i = 0; i < this.SkillInfo.TargetDamageInfos.Count; ++i)
                    {
                        var damageInfoFirst = this.GetDamageInfo(i);
                        damageInfoFirst.TargetSquad = this.GetSquad(i); // 直接ダメージ情報作ると中身空だから
                        this.DamageReactionInfo.Override(damageInfoFirst, this.transform, this.SkillInfo);
                        damageInfoList.Add(damageInfoFirst);
                    }
                    break;
            }
            return damageInfoList;
        }

        /// <summary>
        /// 次に進んでよい
        /// ターゲットレスポンスの挙動で使う
        /// </summary>
        protected void GoNext()
        {
            // Lets an overriding Cutscene signal partway through that the caller may continue; it
            // does not stop the coroutine.
            this.isCalledGoNext = true;
        }

        protected void ForceHitProjectile()
        {
            // Delegates to the instigator to resolve its projectiles immediately.
            this.SkillInfo.Instigator.ForceHitProjectile();
        }
        #endregion

    }
}
