/*
 * Runs a skill's presentation as a coroutine in a fixed order: an optional combo cut-in, the still
 * cut-in with attack voice, the skill-invoke UI event, then one or more clones of the cutscene
 * template. Once none of the clones is playing, it destroys them. A Play on an inactive object is
 * deferred to Start through bPlayOnStart, and IsPlaying counts that deferred state as playing.
 * IsCalledGoNext turns true once every spawned cutscene reports its own go-next flag, and it is
 * reset on each Play.
 */
using UnityEngine;
using System.Collections;
using Landetix.Model.Battle;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
    public class BattleSkillCutscenePlayer : GameBehaviour
    {
        [HideInInspector] public BattleSkill SkillInfo;
        [HideInInspector] public BattleSkillCutscene cutsceneTemplate;
        protected bool isPlaying = false;
        public bool IsPlaying
        {
            get
            {
                // Counts a deferred start as playing, so callers waiting on this do not see it as
                // finished before it has begun.
                return bPlayOnStart || isPlaying;
            }
        }
        private bool bPlayOnStart;

        // 呼び出しカットシーン制御用
        protected bool isCalledGoNext = false;
        public bool IsCalledGoNext { get { return isCalledGoNext; } }

        List<BattleSkillCutscene> cutsceneInstances = new List<BattleSkillCutscene>();

        /// <summary>
        /// SkillInfo and cutsceneTemplate must be set first; a missing one logs a warning and
        /// leaves isPlaying false.
        /// </summary>
        public void Play()
        {
            isCalledGoNext = false;
            if (gameObject.activeSelf)
            {
                if (SkillInfo == null)
                {
                    Debug.LogWarning("skill info is null");
                    return;
                }
                if (cutsceneTemplate == null)
                {
                    Debug.LogWarning("cutsceneTemplate is null.");
                    return;
                }
                isPlaying = true;
                StartCoroutine("MainLoop");
            }
            else
            {
                bPlayOnStart = true;
            }
        }

        /// <summary>
        /// Unity calls Start once, on the first frame the component is enabled, which is where a
        /// Play requested while inactive is carried out.
        /// </summary>
        void Start()
        {
            if (bPlayOnStart)
            {
                bPlayOnStart = false;
                Play();
            }
        }

        void CheckGoNext()
        {
            if (!isCalledGoNext)
            {
                // With no instances, Find returns null and the flag is set at once; otherwise it
                // is set only when no instance still reports false.
                var bplay = cutsceneInstances.Find(n => !n.IsCalledGoNext);
                if (bplay == null)
                {
                    isCalledGoNext = true;
                }
            }
        }

        IEnumerator MainLoop()
        {
            // attack effect for active skill combo
            if (SkillInfo.TargetDamageInfos.Count > 0)
            {
                // Only the first target's combo info decides the combo cut-in; when there is
                // nothing to show, the callback runs synchronously and the loop below never
                // yields.
                var isFinished = false;
                ShowActiveSkillComboCutin(SkillInfo.TargetDamageInfos[0].activeSkillComboInfo,()=>{
                    isFinished = true;
                });
                while (!isFinished)
                {
                    yield return null;
                }
            }

            // cut in still and attack voice 
            ShowCutinStill(SkillInfo.squadActionInfo.IsSuperSkill);
            
            // Set by the still cut-in's completion callback, or at once when the cut-in cannot be
            // shown.
            while (!DisappearCutinStill)
            {
                yield return null;
            }

            // 必殺技演出（カットイン）が終わったら、スキルを呼ぶUIアクションを呼ぶ
            BattleEventHandler.Instance.EventSquadInvokeSkill(SkillInfo.squadActionInfo);

            switch (cutsceneTemplate.ExecType)
            {
                case BattleSkillCutscene.ExecutionType.EachTarget:
                    // One clone per target, each given its target index; with 3 targets, clones
                    // for indexes 0, 1 and 2 start one after another, each IntervalTime after the
                    // previous. When IsNeedWaitEachTarget is set, a clone must also finish before
                    // the next one starts.
                    for (var i = 0; i < SkillInfo.TargetDamageInfos.Count; ++i)
                    {
                        var cutscene = CreateCutscene(cutsceneTemplate);
                        // A clone that fails to be created is skipped, so that target gets no
                        // cutscene.
                        if (cutscene == null) { continue; }

                        cutscene.SkillInfo = SkillInfo;
                        cutscene.TargetSquadIndex = i;
                        cutscene.Play();
                        cutsceneInstances.Add(cutscene);

                        yield return BattleTapSpeedupUtil.WaitTimeDouble(cutscene.IntervalTime);

                        if (cutscene.IsNeedWaitEachTarget)
                        {
                            while (cutscene.IsPlaying)
                            {
                                // Go-next is only checked while waiting on the last target, when
                                // every clone already exists.
                                if (i == (SkillInfo.TargetDamageInfos.Count - 1))
                                {
                                    CheckGoNext();
                                }
                                yield return null;
                            }
                        }
                    }
                    break;
                case BattleSkillCutscene.ExecutionType.OneShot:
                    {
                        var cutscene = CreateCutscene(cutsceneTemplate);
                        if (cutscene == null) { break; }
                        cutscene.SkillInfo = SkillInfo;
                        cutscene.Play();
                        cutsceneInstances.Add(cutscene);
                    }
                    break;
            }

            // wait
            while (cutsceneInstances.Find(n => n.IsPlaying) != null)
            {
                // Rechecks the go-next condition every frame while any clone still plays.
                CheckGoNext();
                yield return null;
            }

            isPlaying = false;

            // Clones live until all have finished; destroying them and clearing the list lets the
            // next Play start from an empty list.
            for (int i = 0; i < cutsceneInstances.Count; ++i)
            {
                GameObject.Destroy(cutsceneInstances[i].gameObject);
                cutsceneInstances[i] = null;
            }
            cutsceneInstances.Clear();
        }

        bool bDisappearCutinStill;
        protected bool DisappearCutinStill
        {
            get { return bDisappearCutinStill; }
        }

        protected void ShowCutinStill(bool isSuperskill)
        {
            // Skips the cut-in when the cut-scene singleton, the composer or the battle is
            // missing, and marks it finished so MainLoop moves on.
            if (BattleSceneSingletonBase<BattleCutScene>.Instance != null &&
                SkillInfo.Composer != null && 
                BattleSceneSingletonBase<BattleGameInfo>.Instance.battle !=null )
            {
                // Friendly owner squads are looked up on side A, all others on side B.
                var charaIF
                    = BattleSceneSingletonBase<BattleGameInfo>.Instance.
                        battle.GetCharaIF(SkillInfo.squadActionInfo.OwnerSquad.SquadIndex
                            , (SkillInfo.squadActionInfo.OwnerSquad.IsFriend) ? Side.A : Side.B);

                bDisappearCutinStill = false;
                // With no targets, the cut-in gets no combo info and DamageType.Nothing.
                ActiveSkillComboInfo targetActiveSkillCombo = null;
                DamageType dmgType = DamageType.Nothing;
                if (SkillInfo.TargetDamageInfos.Count > 0)
                {
                    targetActiveSkillCombo = SkillInfo.TargetDamageInfos[0].activeSkillComboInfo;
                    dmgType = SkillInfo.TargetDamageInfos[0].damageType;
                }
                BattleSceneSingletonBase<BattleCutScene>.Instance.StartScene(
                    SkillInfo.Composer.gameObject, charaIF, isSuperskill, targetActiveSkillCombo, dmgType, () =>
                    {
                        bDisappearCutinStill = true;
                    });
            }
            else
            {
                bDisappearCutinStill = true;
            }
        }

        void ShowActiveSkillComboCutin(ActiveSkillComboInfo comboInfo, System.Action finishCallback)
        {
            // Plays only on the first hit of a combo of two or more. For example, comboCount 3
            // with comboIndex 0 plays, while comboIndex 1 or comboCount 1 calls back at once.
            if (comboInfo == null || comboInfo.comboCount <= 1
                || comboInfo.comboIndex != 0)
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
                return;
            }
            BattleSceneSingletonBase<BattleCutScene>.Instance.PlayActiveSkillComboCutin(comboInfo, finishCallback);
        }

        BattleSkillCutscene CreateCutscene(BattleSkillCutscene template)
        {
            // Clones the template's whole GameObject, parents it under this player and activates
            // it, so the clone runs even if the template object is inactive.
            var instance = GameObject.Instantiate(cutsceneTemplate.gameObject) as GameObject;
            if (instance == null)
            {
                Debug.LogWarning("couldn't create cutscene gameobject of " + cutsceneTemplate.name);
                return null;
            }

            instance.transform.parent = this.gameObject.transform;
            instance.SetActive(true);
            var script = instance.GetComponent<BattleSkillCutscene>();
            if (script == null)
            {
                Debug.LogWarning("couldn't find BattleSkillCutscene component in " + instance);
                // A clone without the component is destroyed at once, so no stray object is left
                // under the player.
                GameObject.Destroy(instance);
                return null;
            }

            return script;
        }
    }
}
