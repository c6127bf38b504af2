/*
 * Runs the screen where one of a base character's innate traits is picked for transmission.
 * GetInitializer must run first: it stores the facade, cache and user model and builds the
 * candidate slots that SetSceneParams later fills. Picking a candidate sets the facade's trait,
 * the money preview and the transmit button. Opening and closing play an animator take and poll,
 * frame by frame, a flag that the take-complete callback sets. The transmit button raises a
 * confirmation event that is handed Transmit, and Transmit raises TraitTransmitted with the
 * facade's result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MateAnimatorExt;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterReinforce.Controller;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.CharacterTraitTransmission.Controller;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Character.TraitTransmission;
using UnityEngine;
using TeldaRel.Scene;

namespace Landetix.GameComponent.CharacterTraitTransmission.InnerScene
{
  public partial class CharacterTraitTransmissionTraitSelectScene :
      InnerSceneBase,
      IBackKeyAcceptable
  {
    /// <summary>
    /// Number of candidate slots GetInitializer creates, once; candidates beyond this count get no
    /// slot, and leftover slots get a null view model.
    /// </summary>
    [SerializeField] private int traitsNum = 3;
    [SerializeField] private AnimatorData transitionAnimation;
    [SerializeField] private UISprite characterStatusCover;
    [SerializeField] private UIButton transmitButton;
    [SerializeField] private GameObject traitCandidatePrefab;
    [SerializeField] private UIGrid traitsGrid;

    [SerializeField] private RequiredMoneyController requiredMoneyController;
    /// <summary>
    /// Stagger between slot animations when opening from base select; with three slots the delays
    /// are 0, 0.05 and 0.10.
    /// </summary>
    [SerializeField] private float listBeingDisplayedAnimationDelay = 0.05f;

    /// <summary>
    /// Polled every frame by GetOpener when coming from the base select scene; the default returns
    /// false, so the opener waits until the owner assigns a predicate that becomes true.
    /// </summary>
    public Func<bool> isAbleToTransitToTraitSelectScene = (() => false);

    public IUserCharacter UserCharacter { get; private set; }

    /// <summary>
    /// Kept so its SelectedCandidateUpdated handler can be detached when another character is set.
    /// </summary>
    private TraitCandidatesViewModel traitCandidatesViewModel;

    private IList<TraitCandidateController> traitCandidateControllers;

    private TraitTransmissionFacade traitTransmissionFacade;
    private IResourceCache resourceCache;
    private UserModel userModel;

    /// <summary>
    /// Cleared right before each wait and set by OnTransitionAnimationFinished; clearing it drops a
    /// stale true from an earlier take that would end the wait at once.
    /// </summary>
    private bool transitionAnimationFinished = false;
    /// <summary>
    /// This flag and the next are set by the OnAbleTo methods, read through the IsAbleTo methods,
    /// and reset in GetCloser when closing toward that scene, so each transition needs a fresh
    /// signal.
    /// </summary>
    private bool isAbleToTransitToBaseSelectScene = false;
    private bool isAbleToTransitToEffetctScene = false;

/* ====================================================================== */
//#  Event handler
/* -------------------------------------------------------------------- */

    /// <summary>
    /// Occurs when back button tapped.
    /// </summary>
    public event Action BackButtonTapped =
        () => { };

    /// <summary>
    /// Occurs when trait transmitted.
    /// </summary>
    public event Action<TraitTransmissionResult> TraitTransmitted =
        a => { };

    /// <summary>
    /// Occurs when showing character detail.
    /// </summary>
    public event Action<IUserCharacter> ShowingCharacterDetail =
        a => { };

    /// <summary>
    /// Occurs when transmission confirmation requested.
    /// </summary>
    public event Action<UserCharacterModel, Action, Action> TransmissionConfirmationRequested =
        (a, b, c) => { };

/* ====================================================================== */
//#  IEnumerable method
/* -------------------------------------------------------------------- */

    public IEnumerator GetInitializer(IResourceCache resourceCache,
                                      TraitTransmissionFacade traitTransmissionFacade,
                                      UserModel userModel)
    {
      this.resourceCache = resourceCache;
      this.traitTransmissionFacade = traitTransmissionFacade;
      this.userModel = userModel;

      transitionAnimation.takeCompleteCallback += OnTransitionAnimationFinished;

      // Controllers are created in order, so slot i later shows candidate i.
      this.traitCandidateControllers = new List<TraitCandidateController>();
      for (int index = 0; index < traitsNum; index++)
      {
        GameObject traitGO =
            NGUITools.AddChild(traitsGrid.gameObject, traitCandidatePrefab);
        var controller = traitGO.GetComponent<TraitCandidateController>();
        IEnumerator initializer = controller.GetInitializer();
        // Drains each slot's initializer synchronously, so every slot is ready before this
        // iterator finishes.
        while (initializer.MoveNext()) { }
        this.traitCandidateControllers.Add(controller);
      }
      // Lays the grid out again now that the children have been added.
      traitsGrid.repositionNow = true;

      // All work runs on the first MoveNext; the method yields nothing.
      yield break;
    }

    public override IEnumerator GetOpener(IInnerScene formerScene)
    {
      // True only when a take was started, since only then will the completion callback fire.
      var waitTransitionAnimationToEnd = false;

      // Animation.
      if (formerScene == null)
      {
        // It is a pseudo implementation for CHTT-3601.
        waitTransitionAnimationToEnd = true;
        // Stopping first and playing from time 0 restarts the take even if it was mid-play.
        transitionAnimation.Stop();
        transitionAnimation.PlayAtTime(
            TransitionAnimationTake.Opening.ToString(), 0);
      }
      else if (formerScene is CharacterTraitTransmissionBaseSelectScene)
      {
        // The opening take waits for the base select scene's signal; until then it would overlap
        // that scene's closing.
        while (!isAbleToTransitToTraitSelectScene())
        {
          yield return null;
        }
        waitTransitionAnimationToEnd = true;
        transitionAnimation.Stop();
        transitionAnimation.PlayAtTime(
            TransitionAnimationTake.Opening.ToString(), 0);
        
        var delay = 0.0f;
        // For any other former scene nothing plays and the opener ends at once.
        foreach (var controller in traitCandidateControllers)
        {
          controller.BeingDisplayedAnimationDelay = delay;
          controller.OnBeingDisplayed();
          delay += listBeingDisplayedAnimationDelay;
        }
      }

      // Wait animation to end.
      if (waitTransitionAnimationToEnd)
      {
        this.transitionAnimationFinished = false;
        while (!transitionAnimationFinished)
        {
          yield return null;
        }
      }
    }

    public override IEnumerator GetCloser(IInnerScene nextScene)
    {

      var waitTransitionAnimationToEnd = false;

      // Animation.
      if (nextScene is CharacterTraitTransmissionBaseSelectScene)
      {
        // Reset before the take so a later open from this scene waits for a new
        // OnAbleToTransitToBaseSelectScene call.
        this.isAbleToTransitToBaseSelectScene = false;
        waitTransitionAnimationToEnd = true;
        transitionAnimation.Stop();
        transitionAnimation.PlayAtTime(
            TransitionAnimationTake.ClosingForBaseSelectScene.ToString(), 0);
      }
      else if (nextScene is CharacterTraitTransmissionEffectScene)
      {
        this.isAbleToTransitToEffetctScene = false;
        waitTransitionAnimationToEnd = true;
        transitionAnimation.Stop();
        transitionAnimation.PlayAtTime(
            TransitionAnimationTake.ClosingForEffectScene.ToString(), 0);
      }

      // Wait animation to end.
      if (waitTransitionAnimationToEnd)
      {
        this.transitionAnimationFinished = false;
        while (!transitionAnimationFinished)
        {
          yield return null;
        }
      }
    }

    public override void EnteringScene()
    {
      ShowInnerSceneRoot();
      SetPanelsEnabled(true);
      SetAlpha(0.01f);

      // Set required money.
      requiredMoneyController.BeforeMoney =
          (int ?)userModel.Money;

      // Enable / disable transmit button.
      UpdateTransmitButton();

      // InnerScene's common process.
      HistoryManager.PushBackableElem(this);
    }

    public override void EnteredScene()
    {
      base.EnteredScene();
    }

    public override void ExittedScene()
    {
      // Pops only when this scene is the top entry, so another element's entry is left alone; the
      // count check avoids peeking at an empty stack.
      if (0 < HistoryManager.BackableElemStack.Count &&
          HistoryManager.PeekBackableElem() == (IBackKeyAcceptable)this)
        HistoryManager.PopBackableElem();

      try
      {
        HideInnerSceneRoot();
        SetPanelsEnabled(false);
      }
      catch (NullReferenceException) { }
    }

    /// <summary>
    /// Needs GetInitializer to have run, because it uses the facade and the candidate slots.
    /// </summary>
    public void SetSceneParams(IUserCharacter userCharacter)
    {
      SetUserCharacter(userCharacter);
    }

/* ====================================================================== */
//#  void method
/* -------------------------------------------------------------------- */

    public void OnBackButtonTapped()
    {
      // The event starts with an empty handler, so raising it needs no null check.
      BackButtonTapped();
    }

    public void OnTransmitButtonTapped()
    {
      // The subscriber is handed Transmit; the transmission happens only if that callback is
      // invoked.
      TransmissionConfirmationRequested(
          traitTransmissionFacade.BaseCharacter,
          Transmit,
          null);
    }

    public void Back()
    {
      // The back key takes the same path as the on-screen back button.
      OnBackButtonTapped();
    }

    public bool IsAbleToTransitToBaseSelectScene()
    {
      return isAbleToTransitToBaseSelectScene;
    }

    public bool IsAbleToTransitToEffectScene()
    {
      return isAbleToTransitToEffetctScene;
    }

    public void OnAbleToTransitToBaseSelectScene()
    {
      this.isAbleToTransitToBaseSelectScene = true;
    }

    public void OnAbleToTransitToEffectScene()
    {
      this.isAbleToTransitToEffetctScene = true;
    }

    public void CharacterStatusUpdated()
    {
      UpdateTransmitButton();
    }

    private void Transmit()
    {
      // Checked again at call time, because money or selection may have changed since the button
      // was enabled.
      if (traitTransmissionFacade.IsAbleToTransmit)
      {
        TraitTransmissionResult result =
            traitTransmissionFacade.Exec();
        TraitTransmitted(result);
      }
      else
      {
        throw new Exception("Impossible!");
      }
    }

    private void SelectedCandidateUpdated(
        ITraitCandidateViewModel candidate)
    {
      // Update facade.
      if (candidate != null)
      {
        traitTransmissionFacade.TraitID = candidate.TraitID;
        // Shows the balance after paying; with 5000 money and 1200 required it shows 3800.
        requiredMoneyController.AfterMoney =
            (int)(userModel.Money -
                  traitTransmissionFacade.RequiredMoney);
      }
      else
      {
        // A null candidate blanks the preview but leaves the facade's TraitID as it was.
        requiredMoneyController.AfterMoney = null;
      }

      // Enable / disable transmit button.
      UpdateTransmitButton();
    }

    /// <summary>
    /// Makes the character the facade's base, clearing the trait chosen for the one before, and
    /// shows its innate traits as the candidates with the first selectable one selected; a card
    /// beyond its traits shows none.
    /// </summary>
    private void SetUserCharacter(IUserCharacter userCharacter)
    {
      UserCharacter = userCharacter;
      UserCharacterModel baseCharacter = traitTransmissionFacade.SetBaseCharacter(userCharacter.InstanceID);
      // Clears the trait chosen for the previous character so it is not reused.
      traitTransmissionFacade.TraitID = null;

      IList<ITraitCandidateViewModel> candidates = new List<ITraitCandidateViewModel>();
      foreach (var candidate in new TraitCandidateViewBuilder().BuildByTraits(baseCharacter.TraitModel.InnateTraits))
      {
        // Null entries from the builder are dropped, so slot indices stay contiguous.
        if (candidate != null)
        {
          candidates.Add(candidate);
        }
      }
      for (int i = 0; i < traitCandidateControllers.Count; i++)
      {
        traitCandidateControllers[i].ViewModel = i < candidates.Count ? candidates[i] : null;
      }

      if (traitCandidatesViewModel != null)
      {
        // Detaches the old model so that its events no longer reach this scene.
        traitCandidatesViewModel.SelectedCandidateUpdated -= SelectedCandidateUpdated;
      }
      traitCandidatesViewModel = new TraitCandidatesViewModel(candidates);
      traitCandidatesViewModel.SelectedCandidateUpdated += SelectedCandidateUpdated;
      // Blanks the money preview and refreshes the button before the new selection is made.
      SelectedCandidateUpdated(null);
      // The handler is attached above, so any selection change reported here updates the facade.
      traitCandidatesViewModel.SelectFirstSelectable();
    }

    private void UpdateTransmitButton()
    {
      // Called on entering, after every selection change and from CharacterStatusUpdated.
      transmitButton.isEnabled =
          traitTransmissionFacade.IsAbleToTransmit;
    }

    private void OnTransitionAnimationFinished(
        AnimatorData anim,
        AMTakeData take)
    {
      // Called for whichever take completes; it ends the wait in GetOpener or GetCloser.
      transitionAnimationFinished = true;
    }

/* ====================================================================== */
//#  Event callback
/* -------------------------------------------------------------------- */

    private void BaseCharacterLongTapped(
        BaseCharacterController baseCharacterController)
    {
      // Sends the character stored on this scene, not data from the tapped controller.
      ShowingCharacterDetail(UserCharacter);
    }

    /// <summary>
    /// Member names are turned into take names with ToString, so they must match the takes in the
    /// animator data.
    /// </summary>
    private enum TransitionAnimationTake
    {
      Opening,
      ClosingForEffectScene,
      ClosingForBaseSelectScene,
    }
  }
}
