/*
 * Drives a screen that previews either an evolution or a limit break of one chosen character,
 * showing cost and result, and runs that operation when the evolve button is tapped.
 * GetInitializer must run first, because it creates both facades. A caller then picks the mode
 * with SetSceneParamsForEvolution or SetSceneParamsForLimitBreak; each one unsets the base
 * character on the other facade. EnteringScene and OnEvolveButtonTapped then branch on which
 * facade has a base character, checking evolution first. Transitions play named takes on one
 * animator, and the closer waits for a completion callback that sets a shared flag; results and
 * back taps leave through events.
 */
namespace Landetix.GameComponent.CharacterEvolution.InnerScene
{
	using MateAnimatorExt;
	using TeldaRel;
	using TeldaRel.Scene;
	using TeldaRel.Localize;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using Landetix.Library;
	using Landetix.Library.Resource;
	using Landetix.Model;
	using Landetix.Model.Character;
	using Landetix.Model.Character.Evolution;
	using Landetix.Model.Character.LimitBreak;
	using Landetix.Model.Deck;
	using Landetix.Model.Animation;
	using Landetix.GameComponent.Common;
	using Landetix.GameComponent.Character;
	using Landetix.GameComponent.Character.Controller;
	using Landetix.GameComponent.CharacterReinforce.InnerScene;
	using Landetix.GameComponent.CharacterEvolution.InnerScene;
	using Landetix.GameComponent.CharacterEvolution.Controller;
	using Landetix.GameComponent.Common.UI;

	public class CharacterEvolutionScene : Landetix.GameComponent.CharacterReinforce.InnerScene.InnerSceneBase, TeldaRel.Scene.IBackKeyAcceptable
	{
		/// <summary>
		/// Takes are looked up by ToString(), so each member name must match a take defined on
		/// transitionAnimation.
		/// </summary>
		private enum TransitionAnimationTake
		{
			Opening,
			OpeningForOtherScene,
			ClosingForEvolutionBaseSelect,
			ClosingForEvolutionEffect,
		}
		[SerializeField] private AnimatorData transitionAnimation;
		[SerializeField] private ItemRequiredCharacterStatusController baseCharacterEvolutionStatusController;
		[SerializeField] private CharacterStatusController evolvedCharacterStatusController;
		[SerializeField] private UILabel beforeMoneyLabel;
		[SerializeField] private UILabel afterMoneyLabel;
		[SerializeField] private UIPanel dialogPanel;
		[SerializeField] private UIButton evolveButton;
		[SerializeField] private UISprite allowSprite;
		[SerializeField] private AnimatorData moneyAnimatorData;
		[SerializeField] private UILabel limitBreakLabel;
		[SerializeField] private GameObject moneyUIRoot;
		[SerializeField] private GameObject limitBreakUIRoot;
		[SerializeField] private UILabel beforeCharacterTitleLabel;
		[SerializeField] private UILabel afterCharacterTtileLabel;
		/// <summary>
		/// These names are also passed through ToString() and must match takes on
		/// moneyAnimatorData.
		/// </summary>
		private enum MoneyAnimationTake
		{
			Missing,
			HasRequiredMoney,
		}
		private EvolutionFacade evolutionFacade;
		private LimitBreakFacade limitBreakFacade;
		/// <summary>
		/// Set only by the take-complete callback. GetCloser clears it before starting a take and
		/// polls it, so the closer ends only when that take has finished.
		/// </summary>
		private bool transitionAnimationFinished;
		/// <summary>
		/// Cleared when closing toward base selection and set again by
		/// OnAbleToTransitToCharacterBaseSelectScene. Other code reads it through
		/// IsAbleToTransitToCharacterBaseSelectScene.
		/// </summary>
		private bool isAbleToTransitToCharacterBaseSelectScene;
		/// <summary>
		/// Every event starts with an empty handler, so Invoke is never called on a null delegate
		/// even when nobody has subscribed.
		/// </summary>
		public event Action BackButtonTapped = () => {};
		public event Action<EvolutionResult> CharacterEvolved = (result) => {};
		public event Action<LimitBreakResult> CharacterLimitBroken = (result) => {};
		public event Action ShowingDialog = () => {};
		public event Action HidingDialog = () => {};
		/// <summary>
		/// GetOpener polls this each frame when arriving from base selection. It must be assigned
		/// before then, or invoking the null delegate throws.
		/// </summary>
		public Func<bool> isAbleToTransitToCharacterEvolutionScene;
		public CharacterEvolutionScene()
		{
		}

		/// <summary>
		/// Needs GetInitializer to have run, because the facades are created there. Unsetting the
		/// limit-break side makes EnteringScene take the evolution branch.
		/// </summary>
		public void SetSceneParamsForEvolution(IUserCharacter baseCharacter)
		{
			this.evolutionFacade.SetBaseCharacter(baseCharacter.InstanceID);
			this.limitBreakFacade.UnsetBaseCharacter();
		}

		public void SetSceneParamsForLimitBreak(IUserCharacter baseCharacter)
		{
			this.limitBreakFacade.SetBaseCharacter(baseCharacter.InstanceID);
			this.evolutionFacade.UnsetBaseCharacter();
		}

		/// <summary>
		/// Both controller initializers are drained in tight loops, so all setup finishes within
		/// the first MoveNext of this coroutine.
		/// </summary>
		public IEnumerator GetInitializer(IResourceCache resourceCache, IList<UserCharacterModel> userCharacters, DecksModel decks, TimeLine timeLine, Func<SwitchingTimingInfo> detailLabelTimer)
		{
			this.evolutionFacade = new EvolutionFacadeBuilder ().BuildDefault ();
			this.limitBreakFacade = new LimitBreakFacadeBuilder ().BuildDefault ();
			// This subscription is the only thing that sets transitionAnimationFinished.
			this.transitionAnimation.takeCompleteCallback += this.OnTransitionAnimationFinished;
			{
				IEnumerator initializer = this.baseCharacterEvolutionStatusController.GetInitializer (resourceCache);
				while (initializer.MoveNext ()) {
				}
			}
			{
				IEnumerator initializer = this.evolvedCharacterStatusController.GetInitializer (CharacterStatusViewType.Purple, TraitDisplayState.Resistance);
				while (initializer.MoveNext ()) {
				}
			}
			yield break;
		}

		/// <summary>
		/// From base selection it prepares the status controller and waits for the caller's gate
		/// before playing Opening. From any other scene it plays OpeningForOtherScene at once. In
		/// both cases the opener returns without waiting for the take to finish.
		/// </summary>
		public override IEnumerator GetOpener(IInnerScene formerScene)
		{
			Landetix.GameComponent.Hud.HudManager.ShowFooter (Landetix.GameComponent.Hud.HudMode.CharacterEvolution, false);
			if (formerScene is CharacterEvolutionBaseSelectScene) {
				this.baseCharacterEvolutionStatusController.OnPrepareToTransfromCharacterStatus ();

				while (!this.isAbleToTransitToCharacterEvolutionScene()) {
					yield return null;
				}
				// Stopping first makes PlayAtTime restart from time 0 even if another take is
				// still playing.
				this.transitionAnimation.Stop();
				this.transitionAnimation.PlayAtTime(TransitionAnimationTake.Opening.ToString(), 0.0f, false);
			} else {
				this.transitionAnimation.Stop();
				this.transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForOtherScene.ToString(), 0.0f, false);
			}

		}

		/// <summary>
		/// Only base selection and the effect scene get a closing take. Any other next scene
		/// finishes immediately with no animation.
		/// </summary>
		public override IEnumerator GetCloser(IInnerScene nextScene)
		{
			if (nextScene is CharacterEvolutionBaseSelectScene) {
				// Resets the gate so base selection must wait for a fresh
				// OnAbleToTransitToCharacterBaseSelectScene call after this close.
				this.isAbleToTransitToCharacterBaseSelectScene = false;
				// Cleared before playing so a completion left over from an earlier take cannot end
				// this wait early.
				this.transitionAnimationFinished = false;
				this.transitionAnimation.Stop();
				this.transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForEvolutionBaseSelect.ToString(), 0.0f, false);
				while (!this.transitionAnimationFinished) {
					yield return null;
				}
			}
			if (nextScene is CharacterEvolutionEffectScene) {
				this.transitionAnimationFinished = false;
				this.transitionAnimation.Stop();
				this.transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForEvolutionEffect.ToString(), 0.0f, false);
				while (!this.transitionAnimationFinished) {
					yield return null;
				}
			}
		}

		/// <summary>
		/// Registers this scene on the back-key history so Back is routed here; ExittedScene
		/// removes it again. The scene throws if neither SetSceneParams method was called
		/// beforehand.
		/// </summary>
		public override void EnteringScene()
		{
			this.ShowInnerSceneRoot();
			this.SetPanelsEnabled(true);
			this.SetAlpha(0.01f);
			Landetix.Model.Character.Evolution.IItemRequiredCharacterStatusViewModel itemRequiredCharacterStatus = null;
			Landetix.Model.Character.ICharacterStatusViewModel characterStatus = null;
			TeldaRel.Scene.HistoryManager.PushBackableElem(this);
			this.UpdateMoneyStatus();
			this.UpdateLimitBreakMessage();
			// Evolution is checked before limit break, so if both facades held a base character,
			// evolution would win.
			if (evolutionFacade.HasBaseCharacter) {
				itemRequiredCharacterStatus = new ItemRequiredCharacterStatusViewModel (this.evolutionFacade.BaseCharacter, this.evolutionFacade.UserRequiredItem);
				// The evolved preview is built from the expected character ID and luck, and keeps
				// the base character's inherited trait slots.
				characterStatus = new EvolvedCharacterStatusViewBuilder ().BuildByCharacterIDAndLuckAndInheritedTraitSlots (evolutionFacade.EvolutionModel.ExpectedCharacterID, evolutionFacade.EvolutionModel.ExpectedLuck, evolutionFacade.BaseCharacter.InheritedTraitSlots);
				this.evolveButton.isEnabled = this.evolutionFacade.IsAbleToEvolve;
				this.beforeCharacterTitleLabel.text = TeldaRel.Localize.Text.Get ("character_reinforce.ui.before_character_title_evolution");
				this.afterCharacterTtileLabel.text = TeldaRel.Localize.Text.Get ("character_reinforce.ui.after_character_title_evolution");
				this.baseCharacterEvolutionStatusController.IsDisplayItemNameEnabled = false;
			}
			else if (limitBreakFacade.HasBaseCharacter) {
				itemRequiredCharacterStatus = new ItemRequiredCharacterStatusViewModel (this.limitBreakFacade.BaseCharacter, this.limitBreakFacade.UserRequiredItem);
				// The limit-break preview is the same character shown with NextMaxLv as its level
				// cap.
				characterStatus = new LimitBrokenCharacterStatusViewBuilder ().BuildByCharacterWithMaxLv (this.limitBreakFacade.BaseCharacter, this.limitBreakFacade.NextMaxLv);
				this.evolveButton.isEnabled = this.limitBreakFacade.IsAbleToLimitBreak;
				this.beforeCharacterTitleLabel.text = TeldaRel.Localize.Text.Get ("character_reinforce.ui.before_character_title_limit_break");
				this.afterCharacterTtileLabel.text = TeldaRel.Localize.Text.Get ("character_reinforce.ui.after_character_title_limit_break");
				this.baseCharacterEvolutionStatusController.IsDisplayItemNameEnabled = true;
			}
			else {
				throw new System.InvalidOperationException (string.Format ("CharacterEvolutionScene is opened without Evolution/LimitBreak parameters."));
			}
			this.baseCharacterEvolutionStatusController.CharacterStatusViewModel = itemRequiredCharacterStatus;
			this.evolvedCharacterStatusController.gameObject.ShowByZ (0.0f);
			this.evolvedCharacterStatusController.IsDisplayMaturityEnabled = false;
			this.evolvedCharacterStatusController.CharacterStatusViewModel = characterStatus;
			this.evolvedCharacterStatusController.IsLongTapIconEnabled = false;
			// The arrow sprite mirrors the enabled state just chosen by the active facade's IsAble
			// check.
			if (this.evolveButton.isEnabled) {
				this.allowSprite.spriteName = "AllowEnabled";
			} else {
				this.allowSprite.spriteName = "AllowDisabled";
			}
		}

		/// <summary>
		/// Pops the history only when this scene is on top, so another element that was pushed
		/// later is not removed. A NullReferenceException during hiding is swallowed.
		/// </summary>
		public override void ExittedScene()
		{
			if(1 <= TeldaRel.Scene.HistoryManager.BackableElemStack.Count) {
				if(TeldaRel.Scene.HistoryManager.PeekBackableElem() == ((TeldaRel.Scene.IBackKeyAcceptable)this)) {
					TeldaRel.Scene.HistoryManager.PopBackableElem();
				}
			}
			try {
				this.HideInnerSceneRoot();
				this.SetPanelsEnabled(false);
			} catch (System.NullReferenceException) {}
		}

		/// <summary>
		/// Feasibility is checked again here, not trusted from the button state. If neither facade
		/// has a base character, or the active one reports it cannot proceed, control reaches the
		/// throw below. The result event is raised only after Exec returns.
		/// </summary>
		public void OnEvolveButtonTapped()
		{
			if (evolutionFacade.HasBaseCharacter) {
				if (this.evolutionFacade.IsAbleToEvolve) {
					global::Debug.LogWarning ("Execute Evolution");
					EvolutionResult result = this.evolutionFacade.Exec ();
					global::Debug.Log (string.Format ("evolution result: {0}", result.ToString ()));
					this.CharacterEvolved.Invoke (result);
					return;
				}
			}
			else if (limitBreakFacade.HasBaseCharacter) {
				if (this.limitBreakFacade.IsAbleToLimitBreak) {
					global::Debug.LogWarning ("Execute LimitBreak");
					LimitBreakResult result = this.limitBreakFacade.Exec ();
					global::Debug.Log (string.Format ("limitBreak result: {0}", result.ToString ()));
					this.CharacterLimitBroken.Invoke (result);
					return;
				}
			}
			throw new Exception (
				"Detects illigal operation. EvolveButton is tapped when EvolutionFacade and LimitBreakFacade is not available.");
		}

		public void OnBackButtonTapped()
		{
			this.BackButtonTapped.Invoke();
		}
		/// <summary>
		/// Back-key entry point from IBackKeyAcceptable; it takes the same path as the on-screen
		/// back button.
		/// </summary>
		public void Back()
		{
			this.OnBackButtonTapped();
		}
		public bool IsAbleToTransitToCharacterBaseSelectScene()
		{
			return this.isAbleToTransitToCharacterBaseSelectScene;
		}
		public void OnAbleToTransitToCharacterBaseSelectScene()
		{
			this.isAbleToTransitToCharacterBaseSelectScene = true;
		}
		private void OnTransitionAnimationFinished(AnimatorData anim, AMTakeData take)
		{
			this.transitionAnimationFinished = true;
		}
		/// <summary>
		/// The money panel appears only in evolution mode, so it stays hidden during a limit break.
		/// </summary>
		private void UpdateMoneyStatus()
		{
			if (!evolutionFacade.HasBaseCharacter) {
				this.moneyUIRoot.SetActive (false);
				return;
			} else {
				if (!this.moneyUIRoot.activeSelf) {
					this.moneyUIRoot.SetActive (true);
				}
			}

			int beforeMoneyAmount = this.evolutionFacade.User.Money;
			// Example: Money 1000 and RequiredMoney 1500 give an after-value of -500, which is
			// shown in red with the Missing take. Money 2000 gives 500, shown in white with
			// HasRequiredMoney.
			int afterMoneyAmount = this.evolutionFacade.User.Money - (int)this.evolutionFacade.EvolutionModel.RequiredMoney;
			// The bracketed hex and [-] are label colour markup wrapped around the number.
			this.beforeMoneyLabel.text = string.Format ("[ffffff]{0}[-]", beforeMoneyAmount);
			if (afterMoneyAmount < 0) {
				this.afterMoneyLabel.text = string.Format ("[ff0000]{0}[-]", afterMoneyAmount);
				this.moneyAnimatorData.Stop ();
				this.moneyAnimatorData.PlayAtTime (MoneyAnimationTake.Missing.ToString (), 0.0f, true);
			} else {
				this.afterMoneyLabel.text = string.Format ("[ffffff]{0}[-]", afterMoneyAmount);
				this.moneyAnimatorData.Stop ();
				this.moneyAnimatorData.PlayAtTime (MoneyAnimationTake.HasRequiredMoney.ToString (), 0.0f, false);
			}
		}
		private void UpdateLimitBreakMessage()
		{
			if (!limitBreakFacade.HasBaseCharacter) {
				this.limitBreakUIRoot.SetActive (false);
				return;
			} else {
				if (!this.limitBreakUIRoot.activeSelf) {
					this.limitBreakUIRoot.SetActive (true);
				}
			}
			uint nextMaxLv = this.limitBreakFacade.NextMaxLv;
			uint baseMaxLv = this.limitBreakFacade.BaseCharacter.CharacterMaxLevel;
			// Example: base max level 60 and next max level 70 give 10. If the next cap is not
			// higher, the result is 0, which avoids unsigned underflow.
			uint addedMaxLv = (nextMaxLv > baseMaxLv) ? (nextMaxLv - baseMaxLv) : 0;
			this.limitBreakLabel.text = TeldaRel.Localize.Text.Get ("character_reinforce.ui.character_limit_break", addedMaxLv);
		}
	}
}
