using System;
using System.Collections;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.CharacterTraitTransmission.Controller;
using Landetix.Library.Resource;
using Landetix.Model.Character.TraitTransmission;
using TeldaRel.Scene;
using UnityEngine;

namespace Landetix.GameComponent.CharacterTraitTransmission.InnerScene
{
    /// <summary>
    /// Inner scene that shows the trait book the transmission gave. It opens once the save has
    /// succeeded and the trait select scene has closed, plays the book's reveal, and finishes when
    /// the player confirms it.
    /// </summary>
    public class CharacterTraitTransmissionEffectScene : InnerSceneBase, IBackKeyAcceptable
    {
        public event Action Finished = delegate
        {
        };

        [SerializeField] private GameObject transmissionEffectPrefab;

        private TransmissionEffectController transmissionEffectController;
        private TraitTransmissionResult traitTransmissionResult;
        private Func<bool> isQualifiedToGoEffectScene;

        public Func<bool> isAbleToTransitToEffectScene = () => false;

        public IEnumerator GetInitializer(IResourceCache resourceCache)
        {
            GameObject effect = NGUITools.AddChild(gameObject, transmissionEffectPrefab);
            transmissionEffectController = effect.GetComponent<TransmissionEffectController>();
            IEnumerator initializer = transmissionEffectController.GetInitializer();
            while (initializer.MoveNext())
            {
                yield return initializer.Current;
            }
            transmissionEffectController.ConfirmButtonTapped += OnConfirmButtonTapped;
        }

        public void SetSceneParams(TraitTransmissionResult traitTransmissionResult, Func<bool> isQualifiedToGoEffectScene)
        {
            this.traitTransmissionResult = traitTransmissionResult;
            this.isQualifiedToGoEffectScene = isQualifiedToGoEffectScene;
        }

        /// <summary>
        /// SetSceneParams must run before this. Waits for the save and for the trait select scene
        /// to let go, then plays the reveal to its end.
        /// </summary>
        public override IEnumerator GetOpener(IInnerScene formerScene)
        {
            while (!isQualifiedToGoEffectScene() || !isAbleToTransitToEffectScene())
            {
                yield return null;
            }
            IEnumerator animator = transmissionEffectController.GetAnimator(traitTransmissionResult.AfterTraitBookID, traitTransmissionResult.AfterTraitBookName);
            while (animator.MoveNext())
            {
                yield return animator.Current;
            }
        }

        public override void EnteringScene()
        {
            ShowInnerSceneRoot();
            SetPanelsEnabled(true);
            HistoryManager.PushBackableElem(this);
        }

        /// <summary>
        /// The reveal is reset on the way out, so the next transmission plays it from the start.
        /// </summary>
        public override void ExittingScene()
        {
            transmissionEffectController.FinalizeAnimation();
        }

        public override void ExittedScene()
        {
            if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this)
            {
                HistoryManager.PopBackableElem();
            }
            try
            {
                HideInnerSceneRoot();
                SetPanelsEnabled(false);
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// The back key stays in this scene while the reveal plays; only the confirm button leaves.
        /// </summary>
        public void Back()
        {
            HistoryManager.PushBackableElem(this);
        }

        private void OnConfirmButtonTapped()
        {
            Finished();
        }
    }
}
