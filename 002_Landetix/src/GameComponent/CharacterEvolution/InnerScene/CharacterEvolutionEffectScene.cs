/*
 * Plays the evolution or limit-break effect between transition animations. GetInitializer
 * instantiates the effect prefab, runs its initializer inside this coroutine, then subscribes so
 * the effect can drive the camera shaker and background takes and report when it is done. One of
 * the SetSceneParams methods must run before GetOpener. GetOpener plays the entering take, waits
 * for OnOpeningAnimationFinished, then steps the effect animator frame by frame using the stored
 * character and material data. The effect's Finished is re-raised as this scene's Finished.
 */
namespace Landetix.GameComponent.CharacterEvolution.InnerScene
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using TeldaRel.Scene;
    using TeldaRel;
    using MateAnimatorExt;
    using Landetix.GameComponent.CharacterEvolution.Controller;
    using Landetix.GameComponent.CharacterReinforce.InnerScene;
    using Landetix.GameComponent.Common;
    using Landetix.Library.Resource;
    using Landetix.Model.Character.Evolution;
    using UnityEngine;
    using Landetix.Model.Character.LimitBreak;
    using Landetix.Model.Character;
    using Landetix.Model.Inventory;

    public class CharacterEvolutionEffectScene : InnerSceneBase, IBackKeyAcceptable
    {
        [SerializeField]
        private AnimatorData transitionAnimation;
        [SerializeField]
        private GameObject evolutionEffectPrefab;
        [SerializeField]
        private GameObjectShaker cameraShaker;
        [SerializeField]
        private AnimatorData backgroundAnimation;
        private EvolutionEffectController evolutionEffectController;

        private enum TransitionAnimationTake
        {
            EnteringForCharacterEvolutionEffect,
            ExittingForCharacterSelect
        }

        /// <summary>
        /// Set by both SetSceneParams methods. For limit break, the before and after character IDs
        /// are the same.
        /// </summary>
        private uint beforeCharacterID;
        private IEvolutionEffectCharacterViewModel afterCharacterViewModel;
        private IList<IRequiredItem> materialItems;
        /// <summary>
        /// Chooses which effect GetAnimator plays: true for limit break, false for evolution.
        /// </summary>
        private bool isLimitBreakEffect;
        private IResourceCache resourceCache;

        /// <summary>
        /// Set by OnOpeningAnimationFinished. GetOpener waits on it before starting the effect.
        /// </summary>
        private bool isOpeningAnimationFinished;

        public event Action Finished = delegate { };

        public IEnumerator GetInitializer(IResourceCache resourceCache)
        {
            this.resourceCache = resourceCache;

            GameObject evolutionEffect = NGUITools.AddChild(this.gameObject, this.evolutionEffectPrefab);
            this.evolutionEffectController = evolutionEffect.GetComponent<EvolutionEffectController>();

            // The nested initializer is stepped by hand and each value is yielded, so it runs
            // inside this coroutine rather than as a separate one.
            IEnumerator initializer = this.evolutionEffectController.GetInitializer();
            while (initializer.MoveNext())
            {
                yield return initializer.Current;
            }

            this.evolutionEffectController.CameraShakeRequested += new EvolutionEffectController.CameraShakeHandler(this.ShakeRequestedOnEffect);
            this.evolutionEffectController.CameraShakeCancelRequested += new Action(this.ShakeCancelledOnEffect);
            this.evolutionEffectController.BackgroundZoomOutRequested += new Action(this.BackgroundZoomOutRequestedOnEffect);
            this.evolutionEffectController.BackgroundBrightenRequested += new Action(this.BackgroundBrightenRequestedOnEffect);
            this.evolutionEffectController.Finished += new Action(this.OnFinished);
        }

        public override IEnumerator GetCloser(IInnerScene nextScene)
        {
            // Only the return to the base-select scene plays an exit take, and the closer does not
            // wait for it to end.
            if (nextScene is CharacterEvolutionBaseSelectScene)
            {
                this.transitionAnimation.Stop();
                this.transitionAnimation.PlayAtTime(TransitionAnimationTake.ExittingForCharacterSelect.ToString(), 0f, false);
            }
            yield break;
        }

        public void SetSceneParamsForEvolution(EvolutionResult evolutionResult)
        {
            this.beforeCharacterID = evolutionResult.BeforeCharacterID;
            this.afterCharacterViewModel = new EvolutionEffectEvolvedCharacterViewModel(evolutionResult.AfterCharacterID, evolutionResult.AfterLuck, evolutionResult.AfterActiveSkillName);
            this.materialItems = CopyMaterialItems(evolutionResult.MaterialItems);
            this.isLimitBreakEffect = false;
        }

        public void SetSceneParamsForLimitBreak(LimitBreakResult limitBreakResult)
        {
            this.beforeCharacterID = limitBreakResult.CharacterID;
            this.afterCharacterViewModel = new EvolutionEffectLimitBrokenCharacterViewModel(
                limitBreakResult.CharacterID,
                limitBreakResult.CharacterLevel,
                limitBreakResult.AfterCharacterMaxLevel,
                limitBreakResult.CharacterLife,
                limitBreakResult.CharacterAttack,
                limitBreakResult.CharacterDefense,
                limitBreakResult.CharacterWisdom,
                limitBreakResult.ActiveSkillName);
            this.materialItems = CopyMaterialItems(limitBreakResult.MaterialItems);
            this.isLimitBreakEffect = true;
        }

        public override IEnumerator GetOpener(IInnerScene formerScene)
        {
            // Cleared first, so a flag left over from an earlier opening cannot skip the wait.
            this.isOpeningAnimationFinished = false;
            this.transitionAnimation.Stop();
            this.transitionAnimation.PlayAtTime(TransitionAnimationTake.EnteringForCharacterEvolutionEffect.ToString(), 0f, false);
            // If OnOpeningAnimationFinished is never called, the effect never starts and the
            // opener keeps yielding.
            while (!this.isOpeningAnimationFinished)
            {
                yield return null;
            }

            IEnumerator effect = this.evolutionEffectController.GetAnimator(this.resourceCache, this.beforeCharacterID, this.afterCharacterViewModel, this.materialItems, this.isLimitBreakEffect);
            while (effect.MoveNext())
            {
                yield return effect.Current;
            }
            yield break;
        }

        public override void EnteringScene()
        {
            this.ShowInnerSceneRoot();
            this.SetPanelsEnabled(true);

            TeldaRel.Scene.HistoryManager.PushBackableElem(this);
        }

        /// <summary>
        /// Ends the effect animation and plays the background "ZoomIn" take to reset the background
        /// before the scene leaves.
        /// </summary>
        public override void ExittingScene()
        {
            evolutionEffectController.FinalizeAnimation();
            this.backgroundAnimation.Stop();
            this.backgroundAnimation.PlayAtTime("ZoomIn", 0f, false);
        }

        public override void ExittedScene()
        {
            // Pops the back-key entry only if this scene is still on top, so other scenes' entries
            // stay in place.
            if (1 <= HistoryManager.BackableElemStack.Count &&
                ReferenceEquals(HistoryManager.PeekBackableElem(), this))
            {
                HistoryManager.PopBackableElem();
            }

            try
            {
                this.HideInnerSceneRoot();
                this.SetPanelsEnabled(false);
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Handling the back key only pushes this scene onto the backable stack again. It raises no
        /// event and starts no transition.
        /// </summary>
        public void Back()
        {
            HistoryManager.PushBackableElem(this);
        }

        public void OnOpeningAnimationFinished()
        {
            this.isOpeningAnimationFinished = true;
        }

        private void OnFinished()
        {
            Finished();
        }

        private void ShakeRequestedOnEffect(float horizontalMagnitude, float verticalMagnitude, float frequency, float duration, float inAttenuationRate)
        {
            this.cameraShaker.Shake(horizontalMagnitude, verticalMagnitude, frequency, duration, inAttenuationRate);
        }

        private void ShakeCancelledOnEffect()
        {
            this.cameraShaker.StopShaking();
        }

        private void BackgroundZoomOutRequestedOnEffect()
        {
            this.backgroundAnimation.Stop();
            this.backgroundAnimation.PlayAtTime("ZoomOut", 0f, false);
        }

        /// <summary>
        /// Brightening uses the same "ZoomIn" take that ExittingScene plays.
        /// </summary>
        private void BackgroundBrightenRequestedOnEffect()
        {
            this.backgroundAnimation.Stop();
            this.backgroundAnimation.PlayAtTime("ZoomIn", 0f, false);
        }

        /// <summary>
        /// Snapshots each item's type, ID, count and name when the params are set, so the effect
        /// uses those values. A null list throws on the Count read.
        /// </summary>
        private IList<IRequiredItem> CopyMaterialItems(IList<IRequiredItem> list)
        {
            IList<IRequiredItem> translatedList = new List<IRequiredItem>(list.Count);
            foreach (IRequiredItem item in list)
            {
                translatedList.Add(new EvolutionEffectRequiredItem(item));
            }
            return translatedList;
        }

        /// <summary>
        /// Read-only value copy of an IRequiredItem. Its properties can only be set in the
        /// constructor.
        /// </summary>
        private class EvolutionEffectRequiredItem : IRequiredItem
        {
            public EvolutionEffectRequiredItem(IRequiredItem item)
            {
                this.InventoryItemType = item.InventoryItemType;
                this.ID = item.ID;
                this.Num = item.Num;
                this.Name = item.Name;
            }

            public InventoryItemType InventoryItemType { get; private set; }

            public uint ID { get; private set; }

            public uint Num { get; private set; }

            public string Name { get; private set; }
        }
    }
}
