/*
 * Plays the character enhancement effect as an inner scene. The initializer spawns the effect
 * prefab as a child and runs its initializer. It then routes the effect's camera shake, background
 * zoom-out and finish events to this scene's camera shaker, background animator and Finished
 * event. SetSceneParams must supply the result and a readiness check before the opener runs. The
 * opener plays the entering take, waits for OnOpeningAnimationFinished, polls the check each
 * frame, then drives the effect animator to its end, while entering and exiting push and pop this
 * scene on the back-key history.
 */
using System;
using System.Collections;
using UnityEngine;
using MateAnimatorExt;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.CharacterEnhancement.Controller;
using TeldaRel.Scene;
using Landetix.Model.Character.Enhancement;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.CharacterEnhancement.InnerScene {
	public class CharacterEnhanceEffectScene : InnerSceneBase, IBackKeyAcceptable {
		/// <summary>
		/// Starts as an empty delegate, so OnFinished can invoke it when nothing has subscribed.
		/// </summary>
		public event Action Finished = () => {};

		[SerializeField] AnimatorData transitionAnimation;
		[SerializeField] GameObject enhancementEffectPrefab;
		[SerializeField] GameObjectShaker cameraShaker;
		[SerializeField] AnimatorData backgroundAnimation;
		EnhancementEffectController enhancementEffectController;
		EnhancementResult enhancementResult;
		Func<bool> isQualifiedToGoEffectScene;
		IResourceCache resourceCache;
		bool isOpeningAnimationFinished;

		public IEnumerator GetInitializer(IResourceCache resourceCache, Func<SwitchingTimingInfo> markSpriteTimer){
			this.resourceCache = resourceCache;

			// The effect's events are subscribed only after its initializer has been fully
			// drained, with each of its steps yielded to the caller.
			var enhancementEffect = NGUITools.AddChild(this.gameObject, enhancementEffectPrefab);
			this.enhancementEffectController = enhancementEffect.GetComponent<EnhancementEffectController>();
			var enhancemetEffectInitializer = this.enhancementEffectController.GetInitializer();
			while(enhancemetEffectInitializer.MoveNext()){
				yield return enhancemetEffectInitializer.Current;
			}
			this.enhancementEffectController.CameraShakeRequested += ShakeRequestedOnEffect;
			this.enhancementEffectController.CameraShakeCancelRequested += ShakeCancelledOnEffect;
			this.enhancementEffectController.BackgroundZoomOutRequested += BackgroundZoomOutRequestedOnEffect;
			this.enhancementEffectController.Finished += OnFinished;
		}

		/// <summary>
		/// Member names become take names through ToString, so renaming a member changes which
		/// animation take is played.
		/// </summary>
		enum TransitionAnimationTake {
			ExittingForCharacterSelect,
			ExittingForCharacterEnhancement,
			EnteringForCharacterEnhancementEffect
		}

		public override IEnumerator GetCloser(IInnerScene nextScene){
			// For any other next scene, no exit take is played.
			if(nextScene is CharacterEnhanceBaseSelectScene){
				this.transitionAnimation.Stop();
				this.transitionAnimation.PlayAtTime( TransitionAnimationTake.ExittingForCharacterSelect.ToString(), 0f, false );
			}else if(nextScene is CharacterEnhanceScene){
				this.transitionAnimation.Stop();
				this.transitionAnimation.PlayAtTime( TransitionAnimationTake.ExittingForCharacterEnhancement.ToString(), 0f, false );
			}
			yield break;
		}

		public void SetSceneParams(EnhancementResult enhancementResult, Func<bool> isQualifiedToGoEffectScene){
			this.enhancementResult = enhancementResult;
			this.isQualifiedToGoEffectScene = isQualifiedToGoEffectScene;
		}

		public override IEnumerator GetOpener(IInnerScene formerScene){
			// Reset so that a reopened scene waits for a fresh signal; only
			// OnOpeningAnimationFinished sets it, and without that call the opener never finishes.
			this.isOpeningAnimationFinished = false;
			this.transitionAnimation.Stop();
			this.transitionAnimation.PlayAtTime(TransitionAnimationTake.EnteringForCharacterEnhancementEffect.ToString(), 0f, false);
			while(!this.isOpeningAnimationFinished){
				yield return null;
			}

			// Calls the delegate from SetSceneParams once per frame, so that method must have run
			// before the opener starts.
			while(!this.isQualifiedToGoEffectScene()){
				yield return null;
			}
			var effect = this.enhancementEffectController.GetAnimator(resourceCache, enhancementResult.BaseCharacterID,
				enhancementResult.MaterialCharacterIDs,
				enhancementResult.BeforeCharacterExp, enhancementResult.AfterCharacterExp,
				enhancementResult.BeforeCharacterLuck, enhancementResult.AfterCharacterLuck, enhancementResult.CharacterMaxLevel,
				enhancementResult.BeforeOpenedInheritedTraitSlotsNum, enhancementResult.AfterOpenedInheritedTraitSlotsNum,
				enhancementResult.BeforeCharacterTypeMaturity, enhancementResult.AfterCharacterTypeMaturity, enhancementResult.MaturityMax, enhancementResult.Efficiency);
			// The opener ends only when the effect animator has no more steps.
			while(effect.MoveNext()){
				yield return effect.Current;
			}
		}

		public override void EnteringScene(){
			ShowInnerSceneRoot();
			SetPanelsEnabled(true);
			HistoryManager.PushBackableElem(this);
		}

		public override void ExittingScene(){
			// The background plays ZoomIn on exit, which returns it from the ZoomOut the effect
			// may have requested.
			this.enhancementEffectController.FinalizeAnimation();
			this.backgroundAnimation.Stop();
			this.backgroundAnimation.PlayAtTime("ZoomIn", 0f, false);
		}

		public override void ExittedScene(){
			// Pops only when this scene is on top of the stack, so an element pushed above it
			// stays in place.
			if(1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this){
				HistoryManager.PopBackableElem();
			}
			// A NullReferenceException from hiding the root or disabling panels is swallowed, so
			// ExittedScene returns normally.
			try{
				HideInnerSceneRoot();
				SetPanelsEnabled(false);
			}catch(NullReferenceException){
			}
		}

		/// <summary>
		/// Pressing back pushes this scene onto the history again, so the back key does not leave
		/// the effect scene.
		/// </summary>
		public void Back(){
			HistoryManager.PushBackableElem(this);
		}

		public void OnOpeningAnimationFinished(){
			this.isOpeningAnimationFinished = true;
		}

		void OnFinished(){
			this.Finished();
		}

		void ShakeRequestedOnEffect(float horizontalMagnitude, float verticalMagnitude, float frequency, float duration, float inAttenuationRate){
			// Forwards the effect's shake parameters unchanged and passes null as the shaker's
			// final argument.
			this.cameraShaker.Shake(horizontalMagnitude, verticalMagnitude, frequency, duration, inAttenuationRate, null);
		}

		void ShakeCancelledOnEffect(){
			this.cameraShaker.StopShaking();
		}

		void BackgroundZoomOutRequestedOnEffect(){
			this.backgroundAnimation.Stop();
			this.backgroundAnimation.PlayAtTime("ZoomOut", 0f, false);
		}

	}
}
