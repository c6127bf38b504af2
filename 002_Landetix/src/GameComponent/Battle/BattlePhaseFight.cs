/*
 * Plays out the fight phase of a battle. It runs the squad actions in the list built earlier, one
 * after another, and waits before each one for a time worked out from the kinds of the previous
 * and next action. When the list is done, it waits for hates to clear and for the last aura
 * gathering before switching to "post_fight". OnBeginState sets up the camera, the aura and item
 * gathering, the event listeners and the timing parameters. Coroutine walks the action list and
 * asks GetDelay and GetHitTiming, which read paramsInFight, for the gaps. While the actions run, a
 * side coroutine updates attack speedup, and the capture-finished handler shrinks the shared
 * toBeCapturedCharaList that Coroutine waits on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
    public class BattlePhaseFight : BattlePhase
    {
        /// <summary>
        /// Wait times in seconds that GetDelay and GetHitTiming read. OnBeginState replaces this
        /// object, so these defaults hold only until the phase begins.
        /// </summary>
        private Params paramsInFight = new Params();

        /// <summary>
        /// Field initialisers are the timing defaults for an ordinary battle. The constructor that
        /// takes a type changes some of them for another-player battle types.
        /// </summary>
        [System.Serializable]
        private class Params
        {
            public float DelayBetweenAttack = 0.8f;
            /// <summary>
            /// Hit timings shift the gap between two normal attacks by attribute: GetDelay adds the
            /// previous attacker's value and subtracts the next attacker's value. Lancer keeps the
            /// float default of 0.
            /// </summary>
            public float HitTiming_Archer = 0.2f;
            public float HitTiming_Rider = -0.2f;
            public float HitTiming_Lancer;
            public float HitTiming_Rifle = 0.1f;

            public float WaitBeforeSkillAfterNormalActionHit = 0.7f;
            public float WaitBeforeSkillAfterSkill = 0.3f;

            public float WaitBeforeSpecialAfterNormalActionHit = 1.2f;

            /// <summary>
            /// Extra wait before an action whose owner is on the other side from the owner of a
            /// previous normal attack.
            /// </summary>
            public float WaitWhenTurningAttackUnits = 1.3f;

            public Params()
            {
                ;
            }

            /// <summary>
            /// Starts from the field defaults. For another-player battle types it makes the gap
            /// between normal attacks 1.2 s and removes the wait when the sides swap.
            /// </summary>
            public Params(BattleType type)
            {
                if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAnotherPlayerBattleType)
                {
                    this.DelayBetweenAttack = 1.20f;
                    this.WaitWhenTurningAttackUnits = 0f;
                    this.WaitBeforeSkillAfterNormalActionHit = 0.7f;
                    this.WaitBeforeSkillAfterSkill = 0.3f;
                }
            }
        }

        public BattlePhaseFight()
        {
            this.stateName = "fight";
        }

        /// <summary>
        /// Tells the base phase that the fight may be skipped.
        /// </summary>
        protected override bool IsSkippableState()
        {
            return true;
        }

        /// <summary>
        /// Tells the base phase that the back key is accepted during the fight.
        /// </summary>
        protected override bool IsBackkeyAcceptable()
        {
            return true;
        }

        protected override void OnBeginState(string previousPhase)
        {
            // The fight camera is set only when the fight is not running in auto mode.
            if (!BattleSceneSingletonBase<BattleGameInfo>.Instance.isAutoModeFight)
            {
                BattlePhaseCommand.SetFightCamera();
            }
            // Aura gathering is restarted with the number of aura drops the whole action list will
            // produce. It is then held stopped until Coroutine releases it after the last action
            // and the hates.
            BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.DropAuraDirector.RestartGatherDroppedAura(CountReservedAuraDropCount());
            BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.DropAuraDirector.GatherInfo.SetStopGathering(true);

            // Starts waiting for and gathering the enemy item drops, using the drop count from the
            // battle model.
            BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.DropItemDirector.WaitAndGatherDropItem(BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetEnemyItemDropCount(), null, null);

            // Routes squad damage and squad destruction events to BattlePhaseCommand's handlers
            // for this fight.
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTakenDamageListener += BattlePhaseCommand.OnSquadTakenDamage;
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadCompletelyDestroyedListener += BattlePhaseCommand.OnSquadCompletelyDestroyed;

            // Timing values are rebuilt per battle here, before Coroutine calls GetDelay for the
            // first time.
            paramsInFight = new Params(BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.currentBattleType);

            // Capture events are subscribed here and unsubscribed in OnEndState. The finished
            // handler is what lets Coroutine's capture wait end.
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventCaptureCharaStartedListener += OnCaptureCharaStarted;
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventCaptureCharaFinishedListener += OnCaptureCharaFinished;

            BattleSceneSingletonBase<BattleHUD>.Instance.HideHelperIcon();
            // The helper icon and the attack rate display are hidden; the attack rate hides over
            // 0.2 s.
            BattleSceneSingletonBase<BattleHUD>.Instance.HideAttackRate(0.2f);
        }
        protected override void OnEndState(string nextPhase)
        {
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventCaptureCharaStartedListener -= OnCaptureCharaStarted;
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventCaptureCharaFinishedListener -= OnCaptureCharaFinished;
        }

        protected override IEnumerator Coroutine()
        {
            // Friend and enemy units are read once and checked again at the end for remaining
            // hates.
            BattleUnit friend = BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit;
            BattleUnit enemy = BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit;


            // If either unit is invalid, or below either side is already completely destroyed, the
            // phase goes straight to "result" without playing any action.
            if (!friend.IsValid() || !enemy.IsValid())
            {
                Debug.LogWarning("friendUnit or enemyUnit or both is invalid.");
                yield return SwitchPhaseRoutine("result");
                yield break;
            }

            if (friend.IsCompletelyDestroyed() || enemy.IsCompletelyDestroyed())
            {
                Debug.LogWarning("enemy squads or friend squads or both is completely destroyed. can't start battle");
                yield return SwitchPhaseRoutine("result");
                yield break;
            }

            // 攻撃速度アップ関連
            var updateSquadAttackJob = this.UpdateSquadAttackSpeed();
            // The job is kept so it can be stopped once all actions and hates are finished, since
            // it loops with no end of its own.
            StartCoroutine(updateSquadAttackJob);

            // Actions run strictly in list order. prevSqAction is null for the first action, and
            // GetDelay treats null as "no previous action".
            for (int i = 0; i < BattleSceneSingletonBase<BattleGameInfo>.Instance.squadActionList.Count; i++)
            {
                SquadActionBase sqAction = BattleSceneSingletonBase<BattleGameInfo>.Instance.squadActionList[i];
                SquadActionBase prevSqAction = i >= 1 ? BattleSceneSingletonBase<BattleGameInfo>.Instance.squadActionList[i - 1] : null;

                BattleSquad instigator = sqAction.GetOwnerSquad();
                List<BattleSquad> targets = sqAction.GetTargetSquads();

                // An action is skipped if its instigator is completely destroyed (an error is
                // logged) or if any one of its targets is completely destroyed.
                if (instigator.IsCompletelyDestroyed())
                {
                    Debug.LogError("instigator (" + instigator.name + "), which is destroyed completely, is going to attack.");
                    continue;
                }
                bool bInvalidTargetFound = false;
                foreach (var target in targets)
                {
                    if (target.IsCompletelyDestroyed())
                    {
                        bInvalidTargetFound = true;
                        break;
                    }
                }
                if (bInvalidTargetFound)
                {
                    continue;
                }

                // 行動開始
                instigator.ResetAttackSpeed();

                // Stored in a field so that OnCaptureCharaFinished can remove entries while this
                // coroutine waits further down.
                toBeCapturedCharaList = sqAction.GetCaptureCharaList();

                // The delay counts in scaled seconds. Once the screen has been pressed during the
                // wait, the rest of it runs 1.75 times faster, so a 1.3 s wait pressed from the
                // start ends after about 0.74 s of real time.
                float waitTimeBeforeTransit = GetDelay(sqAction, prevSqAction);
                float elapsedTime = 0f;
                bool waitSpeedUpped = false;
                while (elapsedTime < waitTimeBeforeTransit)
                {
                    if (!waitSpeedUpped && BattleTapSpeedupUtil.IsScreenPressed)
                    {
                        waitSpeedUpped = true;
                    }
                    // Unless the instigator currently has attack speedup, its attack speed is
                    // reset on every frame of the wait.
                    if (!instigator.IsAttackSpeedupped)
                    {
                        instigator.ResetAttackSpeed();
                    }

                    const float waitSpeedupRatio = 1.75f; // 移動延長を何倍早く見せるか
                    elapsedTime += Time.deltaTime * (waitSpeedUpped ? waitSpeedupRatio : 1f);
                    yield return null;
                }

                // After the delay, the action also waits for the instigator squad to finish
                // whatever it is still doing, with the same per-frame speed reset.
                while (instigator.IsSquadDoingSomething())
                {
                    if (!instigator.IsAttackSpeedupped)
                    {
                        instigator.ResetAttackSpeed();
                    }
                    yield return null;
                }

                if (!instigator.IsAttackSpeedupped)
                {
                    instigator.ResetAttackSpeed();
                }

                // Each action coroutine runs to its end before the loop moves on to the next
                // action.
                yield return StartCoroutine(sqAction.ActionCoroutine());


                // When this action captures characters, the loop holds until
                // OnCaptureCharaFinished has removed every one of them. The field is then set back
                // to null.
                if (toBeCapturedCharaList != null && toBeCapturedCharaList.Count > 0)
                {
                    while (toBeCapturedCharaList.Count > 0)
                    {
                        yield return null;
                    }
                    toBeCapturedCharaList = null;
                }

            }

            // 終了タイミングごとに全Squadを終わらせるので、ここで待っていると大半のsquadに対して無駄な時間を要する
            // [Coroutine] 一定以上ヘイトが動いていたら待ちといった処理をしてもよいかもしれないが、
            // どうせここでしか使わない処理な予感がするので、いったんべたいち処理で
            while (friend.HasHates() || enemy.HasHates())
            {
                yield return null;
            }
            // The speedup job is stopped only after both units have no hates left.
            if (updateSquadAttackJob != null)
            {
                StopCoroutine(updateSquadAttackJob);
            }

            // Releases the aura gathering that has been held since OnBeginState. The phase then
            // waits for it to complete before switching to post_fight.
            BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.DropAuraDirector.GatherInfo.SetStopGathering(false);
            // wait for the last gathering aura
            while (!BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.DropAuraDirector.GatherInfo.IsCompletedGathering)
            {
                yield return null;
            }

            yield return SwitchPhaseRoutine("post_fight");
        }

        /// <summary>
        /// 攻撃速度アップを反映させる処理
        /// なぜここでやるのか
        /// Coroutineを同時に上げる瞬間があるため
        /// </summary>
        /// <returns></returns>
        private IEnumerator UpdateSquadAttackSpeed()
        {
            // On every frame, each squad in AllSquad that is currently attacking gets
            // UpdateAttackSpeedup. The loop never ends by itself; Coroutine stops it.
            List<BattleSquad> squads = BattleSceneSingletonBase<BattleGameInfo>.Instance.AllSquad;
            while (true)
            {

                foreach (BattleSquad squad in squads)
                {
                    if (!squad.IsAttacking())
                        continue;
                    squad.UpdateAttackSpeedup();
                }
                
                yield return null;
            }
        }

        /// <summary>
        /// Characters the current action will capture. OnCaptureCharaFinished removes entries, and
        /// Coroutine waits until the list is empty. Null or empty when the action captures nothing.
        /// </summary>
        List<IBattleChara> toBeCapturedCharaList;

        /// <summary>
        /// Counts, across every action, the damage entries that drop a positive skill aura amount
        /// onto a non-friend squad that is not in the rear. For example, two actions that each hit
        /// one such front enemy give 2. OnBeginState passes this count to RestartGatherDroppedAura.
        /// </summary>
        private int CountReservedAuraDropCount()
        {
            int result = 0;
            foreach (var act in BattleSceneSingletonBase<BattleGameInfo>.Instance.squadActionList)
            {
                foreach (var damageInfo in act.GetBattleDamageInfos())
                {
                    // 次のスキルゲージドロップがあるかどうか
                    if (!damageInfo.TargetSquad.IsFriend && !damageInfo.TargetSquad.Rear && 0 < damageInfo.DropSkillAuraAmount)
                    { // スキルオーラを落とす
                        result++;
                    }
                }
            }
            return result;
        }

        private void OnCaptureCharaStarted(IBattleChara chara)
        {
;
        }
        /// <summary>
        /// Removes a character from the waiting list once its capture finishes. Characters not in
        /// the list, or a null list, are ignored.
        /// </summary>
        private void OnCaptureCharaFinished(IBattleChara chara)
        {
            if (toBeCapturedCharaList != null && toBeCapturedCharaList.Contains(chara))
            {
                toBeCapturedCharaList.Remove(chara);
            }
        }

        private static System.Predicate<BattleDamageInfo> epc;

        /// <summary>
        /// True when any damage entry of the action changes an abnormal state or applies a buff. A
        /// null action or a null damage list gives false.
        /// </summary>
        private bool IsApplyAbnormalStateOrBuf(SquadActionBase act)
        {
            if (act == null || act.GetBattleDamageInfos() == null)
            {
                return false;
            }

            return act.GetBattleDamageInfos().Find(x =>
                {
                    return BattleSquadDamageDirection.IsAnyAbnormalStateChangeOrBuf(x);
                }) != null;
        }

        /// <summary>
        /// A non-zero value comes only from a normal attack by a squad without fast attack whose
        /// owner is Archer, Rider, Lancer or Rifle. Skills, specials, null actions and other
        /// attributes give 0.
        /// </summary>
        private float GetHitTiming(SquadActionBase act)
        {
            if (act == null)
            {
                return 0f;
            }
            if (act.GetOwnerSquad() != null && act.GetOwnerSquad().IsFastAttack)
            {
                // 速攻武器持ちには適用しない
                return 0f;
            }


            float hitTiming = 0f;
            if (act is SquadActionNormalAttack)
            {
                switch (act.GetOwnerChara().GetAttribute())
                {
                    case PawnAttribute.Archer:
                        hitTiming = paramsInFight.HitTiming_Archer;
                        break;
                    case PawnAttribute.Rider:
                        hitTiming = paramsInFight.HitTiming_Rider;
                        break;
                    case PawnAttribute.Lancer:
                        hitTiming = paramsInFight.HitTiming_Lancer;
                        break;
                    case PawnAttribute.Rifle:
                        hitTiming = paramsInFight.HitTiming_Rifle;
                        break;
                }
            }
            return hitTiming;
        }

        /// <summary>
        /// The wait before nextAction is the largest of the rules that apply, plus 1.5 s if
        /// prevAction applied an abnormal state or buff. Example with the defaults: an Archer
        /// normal attack followed by a Rider normal attack from the other side gives a side-turn
        /// wait of 1.3 and a gap of 0.2 + 0.8 - (-0.2) = 1.2, so the result is 1.3.
        /// </summary>
        private float GetDelay(SquadActionBase nextAction, SquadActionBase prevAction)
        {
            float result = 0f;

            if (null != prevAction)
            {
                // A side change adds the turning wait only when the previous action was a normal
                // attack; a skill before the turn adds nothing here.
                if (nextAction.GetOwnerChara().GetSide() != prevAction.GetOwnerChara().GetSide())
                {
                    // 攻撃の直後に相手側が移動して出て来る攻撃は遅延を追加する
                    if (prevAction is SquadActionNormalAttack)
                    {
                        result = Mathf.Max(result, paramsInFight.WaitWhenTurningAttackUnits);
                    }
                }
            }

            if (nextAction is SquadActionNormalAttack)
            {
                // Between two normal attacks the gap is measured from hit to hit, so the previous
                // hit timing is added and the next one is subtracted.
                if (null != prevAction && prevAction is SquadActionNormalAttack)
                {
                    float prevActionHitTiming = GetHitTiming(prevAction);
                    float waitTime = paramsInFight.DelayBetweenAttack;
                    float nextActionHitTiming = GetHitTiming(nextAction);
                    result = Mathf.Max(result, prevActionHitTiming + waitTime - nextActionHitTiming);
                }
                else
                {
                    // 前がスキルだった時はディレイ無し
                }
            }
            else if (nextAction is SquadActionSkill)
            {
                // A skill that comes first in the list also waits, because GetHitTiming(null) is
                // 0: with the defaults that is 0 + 0.7 = 0.7 s.
                if (prevAction == null || prevAction is SquadActionNormalAttack)
                {
                    float prevActionHitTiming = GetHitTiming(prevAction);
                    result = Mathf.Max(result, prevActionHitTiming + paramsInFight.WaitBeforeSkillAfterNormalActionHit);
                }
                else if (prevAction is SquadActionSkill) // Skill => Skill 
                {
                    result = Mathf.Max(result, paramsInFight.WaitBeforeSkillAfterSkill);
                }
            }
            else if (nextAction is SquadActionSpecial && prevAction != null)
            {
                if (prevAction is SquadActionNormalAttack || prevAction is SquadActionSkill) // Normal/Skill => Special
                {
                    float prevActionHitTiming = GetHitTiming(prevAction);
                    result = Mathf.Max(result, prevActionHitTiming + paramsInFight.WaitBeforeSpecialAfterNormalActionHit);
                }
            }

            // The 1.5 s is added rather than taken as a maximum, so it stacks on top of any delay
            // chosen above.
            if (IsApplyAbnormalStateOrBuf(prevAction))
            {
                result += 1.5f;
            }

            return result;
        }
    }
}
