using System.Collections.Generic;
using System.Reflection;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Battle;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;
using UnityEngine;
using Xunit;
using ValidType = Landetix.Model.Battle.TraitBattleParamData.ParamTargetValidType;

namespace Landetix.Tests
{
    // The battle's rules in Model/Battle, and the battle scene's pawns and effects.
    [Collection("Engine loop")]
    public class BattleTests
    {
        /// <summary>
        /// A trait parameter counts only on actions of its listed kind: healing power on cures,
        /// enemy GS on attacks.
        /// </summary>
        [Fact]
        public void ATraitsTargetCountsOnItsOwnKindOfActionAndAnUnlistedOneOnAny()
        {
            Assert.Equal(ValidType.ValidOnCure, TraitBattleParamData.GetValidType(BattleParameterTarget.HEAL_POW_UP));
            Assert.Equal(ValidType.ValidOnAttack, TraitBattleParamData.GetValidType(BattleParameterTarget.ENEMY_GS_UP));
            // Not in the table: logged, and taken as always valid.
            Assert.Equal(ValidType.ValidAlways, TraitBattleParamData.GetValidType(BattleParameterTarget.CausedDamage));
        }

        /// <summary>
        /// Both placeholder IDs must fail the validity check, and none must map to an empty name.
        /// </summary>
        [Fact]
        public void TheAilmentPlaceholdersAreNoAilmentsAndHaveNoName()
        {
            // The status icons and logs pass none/InvalidID where no ailment applies.
            Assert.False(AbnormalStateIDUtil.IsValidAbnormalStateID(AbnormalStateID.none));
            Assert.False(AbnormalStateIDUtil.IsValidAbnormalStateID(AbnormalStateID.InvalidID));
            Assert.Equal(string.Empty, AbnormalStateIDUtil.GetAbnormalStateName(AbnormalStateID.none));
        }

        [Fact]
        public void AnInstantMotionTurnsToItsTargetOnlyAfterItsDelay()
        {
            // Reset first, so frames stepped by earlier tests do not count toward the motion's
            // delay.
            PlayerLoop.Reset();
            var squadObject = new GameObject("Target");
            // The squad stays inactive, so it serves only as a positioned target. Its private
            // spawnPoints list is set by reflection to an empty list.
            squadObject.SetActive(false);
            var squad = squadObject.AddComponent<BattleSquad>();
            typeof(BattleSquad).GetField("spawnPoints", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(squad, new List<GameObject>());
            // The target sits at x = 10, so facing it means facing Vector3.right.
            squadObject.transform.position = new Vector3(10f, 0f, 0f);
            var pawn = new GameObject("Pawn");
            pawn.AddComponent<Animation>();
            pawn.AddComponent<BattlePawn>();
            var action = pawn.AddComponent<BattlePawnActionInstantMotion>();
            action.targetSquad = squad;
            action.motionParam.AnimDelayTime = 1f;

            // The first 15 frames must fall inside the 1-second delay, with the pawn still facing
            // its default forward. After 30 more frames it must face the target to within one
            // degree.
            for (int i = 0; i < 15; i++) PlayerLoop.Step();
            Assert.Equal(Vector3.forward, pawn.transform.forward);
            for (int i = 0; i < 30; i++) PlayerLoop.Step();
            Assert.True(Vector3.Angle(pawn.transform.forward, Vector3.right) < 1f);
        }

        [Fact]
        public void AnInstantMotionIsNotFinishedWhileItWaitsOutItsDelay()
        {
            PlayerLoop.Reset();
            var pawn = new GameObject("Pawn");
            pawn.AddComponent<Animation>();
            pawn.AddComponent<BattlePawn>();
            var action = pawn.AddComponent<BattlePawnActionInstantMotion>();
            action.motionParam.AnimDelayTime = 1f;

            // The same 15 frames as above, still inside the delay, so the action must not report
            // finished yet.
            for (int i = 0; i < 15; i++) PlayerLoop.Step();
            Assert.False(action.IsFinished());
        }

        [Fact]
        public void ABattleBankLoadOfNoBanksStillCallsItsFinish()
        {
            bool finished = false;
            // There is no frame stepping here, so the finish callback must run synchronously when
            // the bank list is empty.
            new GameObject("Sound").AddComponent<BattleAudioBankManager>().LoadBank(new List<string>(), () => finished = true);
            Assert.True(finished);
        }

        [Fact]
        public void ACameraClipPlayedBackwardsStartsAtItsEnd()
        {
            var camera = new GameObject("Camera");
            camera.AddComponent<Animation>().AddClip(new AnimationClip { length = 3f }, "Zoom");
            // A negative speed plays the clip backwards, so its time must start at the clip length
            // of 3 seconds.
            camera.AddComponent<BattleCamera>().PlayAnimation("Zoom", -1f);
            Assert.Equal(3f, camera.GetComponent<Animation>()["Zoom"].time);
        }

        [Fact]
        public void AColourTweenShorterThanAFrameStillReachesItsColour()
        {
            PlayerLoop.Reset();
            var effect = new GameObject("Effect");
            // Inactive until the tween is configured, so the tween starts only when it is
            // activated with its final settings.
            effect.SetActive(false);
            var renderer = effect.AddComponent<MeshRenderer>();
            renderer.material = new Material((Shader)null);
            var tween = effect.AddComponent<BattleTweenColor>();
            tween.fromColor = Color.black;
            tween.toColor = Color.red;
            // 0.01 seconds is shorter than any frame, so a single Step must land exactly on
            // toColor and not part way.
            tween.duration = 0.01f;

            effect.SetActive(true);
            PlayerLoop.Step();
            Assert.Equal(Color.red, renderer.material.GetColor(tween.ColorPropertyName));
        }

        [Fact]
        public void AnEffectShownAgainDuringItsFadeOutLeavesNoOldCopyOnScreen()
        {
            PlayerLoop.Reset();
            var prefab = (GameObject)Resources.Load("Prefabs/Battle/Effects/UIEffect/BattleTestsGlow", typeof(GameObject));
            // A particle system and a renderer are added to the loaded prefab, so each copy Show
            // makes can be counted by its renderer.
            prefab.AddComponent<ParticleSystem>();
            prefab.AddComponent<ParticleSystemRenderer>().material = new Material((Shader)null);
            var player = new GameObject("Player").AddComponent<BattleUIParticlePlayer>();
            player.fadeDuration = 0.5f;
            player.Show("BattleTestsGlow");
            player.GetComponentInChildren<ParticleSystem>().Play();

            // Hide starts the 0.5-second fade, and Show comes one frame later. After 30 frames
            // exactly one enabled renderer may remain; the true argument also counts inactive
            // children.
            player.Hide();
            PlayerLoop.Step();
            player.Show("BattleTestsGlow");
            for (int i = 0; i < 30; i++) PlayerLoop.Step();
            Assert.Single(player.GetComponentsInChildren<ParticleSystemRenderer>(true), renderer => renderer.enabled);
        }

        [Fact]
        public void AnEffectFadedInEndsFullyOpaque()
        {
            PlayerLoop.Reset();
            var prefab = (GameObject)Resources.Load("Prefabs/Battle/Effects/UIEffect/BattleTestsFadeIn", typeof(GameObject));
            prefab.AddComponent<ParticleSystem>();
            prefab.AddComponent<ParticleSystemRenderer>().material = new Material((Shader)null);
            var player = new GameObject("Player").AddComponent<BattleUIParticlePlayer>();
            player.fadeDuration = 0.5f;
            player.Show("BattleTestsFadeIn");
            for (int i = 0; i < 30; i++) PlayerLoop.Step();
            // After 30 frames the 0.5-second fade-in must have ended at full alpha.
            Assert.Equal(1f, player.GetComponentInChildren<ParticleSystem>().startColor.a);
        }

        [Fact]
        public void TheDurationOfAPlayerWithNoEffectNameIsZero()
        {
            var player = new GameObject("Player").AddComponent<BattleUIParticlePlayer>();
            // Show is called with no effect name, so there is nothing to time and the duration
            // must be zero.
            player.Show(true);
            Assert.Equal(0f, player.GetDuration());
        }
    }
}
