using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterReinforce.Controller;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.TraitTransmission;
using Landetix.Model.Deck;
using MateAnimatorExt;
using TeldaRel.Scene;
using UnityEngine;

namespace Landetix.GameComponent.CharacterTraitTransmission.InnerScene
{
    /// <summary>
    /// Inner scene where the player picks the character whose trait goes into a book: a grid of
    /// the characters the facade finds transmittable, and the chosen one's status. The chosen
    /// character is the facade's base character.
    /// </summary>
    public class CharacterTraitTransmissionBaseSelectScene : InnerSceneBase, IBackKeyAcceptable
    {
        private enum TransitionAnimationTake
        {
            Opening,
            OpeningForTraitSelectScene,
            ClosingForTraitSelectScene,
        }

        [SerializeField] private AnimatorData transitionAnimation;
        [SerializeField] private UIScrollableGrid charactersGrid;
        [SerializeField] private CharacterStatusController characterStatusController;
        [SerializeField] private UISprite characterStatusCover;
        [SerializeField] private UISprite noCandidateSprite;
        [SerializeField] private UIButton transmissionButton;

        private TraitTransmissionFacade traitTransmissionFacade;
        private List<IScrollableGridContent> listedUserCharacters;
        private IDictionary<uint, ListedBaseCharacter> listedUserCharacterMap;

        private bool transitionAnimationFinished;
        private bool isAbleToTransitToTraitSelectScene;

        public event Action BackButtonTapped = delegate
        {
        };

        public event Action TransmissionButtonTapped = delegate
        {
        };

        public event Action<IUserCharacter> ShowingCharacterDetail = delegate
        {
        };

        /// <summary> Set by the root from the trait select scene: whether it lets this scene open. </summary>
        public Func<bool> isAbleToTransitToBaseSelectScene = () => false;

        public IUserCharacter UserCharacter { get; private set; }

        /// <summary>
        /// Lists every character the facade may take as a base, marking those in a deck, and
        /// selects the first.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, IList<UserCharacterModel> userCharacters,
            TraitTransmissionFacade traitTransmissionFacade, DecksModel decks, TimeLine timeLine)
        {
            this.traitTransmissionFacade = traitTransmissionFacade;
            transitionAnimation.takeCompleteCallback += OnTransitionAnimationFinished;

            IEnumerator statusInitializer = characterStatusController.GetInitializer(CharacterStatusViewType.Regular, TraitDisplayState.InnateTrait);
            while (statusInitializer.MoveNext())
            {
            }
            characterStatusController.BaseCharacterLongTapped += BaseCharacterLongTapped;

            listedUserCharacters = new List<IScrollableGridContent>();
            listedUserCharacterMap = new Dictionary<uint, ListedBaseCharacter>();
            foreach (UserCharacterModel userCharacter in userCharacters)
            {
                if (!traitTransmissionFacade.IsCharacterPotentiallyTransmittable(userCharacter))
                {
                    continue;
                }
                var listedUserCharacter = new ListedBaseCharacter(resourceCache, userCharacter, timeLine, null, null);
                listedUserCharacter.IsOrganizedInDeck = decks.IsOrganized(userCharacter);
                listedUserCharacter.Tapped += CharacterTapped;
                listedUserCharacter.LongTapped += CharacterLongTapped;
                listedUserCharacters.Add(listedUserCharacter);
                listedUserCharacterMap.Add(userCharacter.InstanceID, listedUserCharacter);
            }
            charactersGrid.Contents = listedUserCharacters;

            SelectFirstCharacter();
            UpdateCharacterListAvailability();
            yield break;
        }

        /// <summary>
        /// The first opening plays its own take; coming back from the trait select scene waits
        /// until that scene lets go. Either way the opener ends with the take.
        /// </summary>
        public override IEnumerator GetOpener(IInnerScene formerScene)
        {
            TransitionAnimationTake take = TransitionAnimationTake.Opening;
            if (formerScene is CharacterTraitTransmissionTraitSelectScene)
            {
                while (!isAbleToTransitToBaseSelectScene())
                {
                    yield return null;
                }
                take = TransitionAnimationTake.OpeningForTraitSelectScene;
            }
            yield return PlayTake(take);
        }

        /// <summary>
        /// Going to the trait select scene plays the closing take, during which that scene is let
        /// in through OnAbleToTransitToTraitSelectScene.
        /// </summary>
        public override IEnumerator GetCloser(IInnerScene nextScene)
        {
            if (nextScene is CharacterTraitTransmissionTraitSelectScene)
            {
                isAbleToTransitToTraitSelectScene = false;
                yield return PlayTake(TransitionAnimationTake.ClosingForTraitSelectScene);
            }
        }

        private IEnumerator PlayTake(TransitionAnimationTake take)
        {
            transitionAnimationFinished = false;
            transitionAnimation.Stop();
            transitionAnimation.PlayAtTime(take.ToString(), 0f);
            while (!transitionAnimationFinished)
            {
                yield return null;
            }
        }

        public override void EnteringScene()
        {
            ShowInnerSceneRoot();
            SetPanelsEnabled(true);
            characterStatusController.UpdateCharacterStatus();
            charactersGrid.ResetPosition();
            HistoryManager.PushBackableElem(this);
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

        public void OnBackButtonTapped()
        {
            BackButtonTapped();
        }

        public void OnTransmissionButtonTapped()
        {
            TransmissionButtonTapped();
        }

        public void Back()
        {
            OnBackButtonTapped();
        }

        public bool IsAbleToTransitToTraitSelectScene()
        {
            return isAbleToTransitToTraitSelectScene;
        }

        public void OnAbleToTransitToTraitSelectScene()
        {
            isAbleToTransitToTraitSelectScene = true;
        }

        /// <summary>
        /// Every ID must be listed, or the map's indexer throws.
        /// </summary>
        public void RemoveUserCharactersFromList(IList<uint> userCharacterIDs)
        {
            foreach (uint id in userCharacterIDs)
            {
                listedUserCharacters.Remove(listedUserCharacterMap[id]);
                listedUserCharacterMap.Remove(id);
            }
            charactersGrid.UpdateContentsImmediately();
        }

        /// <summary>
        /// Moves the highlight to the character and shows its status; null clears the status. The
        /// trait select scene makes it the facade's base when it opens.
        /// </summary>
        public void SelectCharacter(IUserCharacter userCharacter)
        {
            if (UserCharacter != null && listedUserCharacterMap.ContainsKey(UserCharacter.InstanceID))
            {
                listedUserCharacterMap[UserCharacter.InstanceID].IsSelected = false;
            }
            UserCharacter = userCharacter;
            characterStatusController.IsLongTapIconEnabled = userCharacter != null;
            if (userCharacter == null)
            {
                characterStatusController.CharacterStatusViewModel = null;
                return;
            }
            listedUserCharacterMap[userCharacter.InstanceID].IsSelected = true;
            characterStatusController.CharacterStatusViewModel = new UserCharacterStatusViewBuilder().BuildByUserCharacter(userCharacter);
        }

        public void SelectFirstCharacter()
        {
            SelectCharacter(0 < listedUserCharacters.Count ? ((ListedBaseCharacter)listedUserCharacters[0]).Character : null);
        }

        /// <summary>
        /// With nobody to list the status is covered and the transmission button is disabled.
        /// </summary>
        public void UpdateCharacterListAvailability()
        {
            bool isEmpty = listedUserCharacters.Count == 0;
            NGUITools.SetActive(characterStatusCover.gameObject, isEmpty);
            NGUITools.SetActive(noCandidateSprite.gameObject, isEmpty);
            transmissionButton.isEnabled = !isEmpty;
            characterStatusController.SetTraitBlinkEnabled(!isEmpty);
        }

        /// <summary>
        /// After the character detail closes: the character's status and its card are drawn
        /// again.
        /// </summary>
        public void CharacterStatusUpdated(IUserCharacter userCharacter)
        {
            ListedBaseCharacter listedUserCharacter;
            if (listedUserCharacterMap.TryGetValue(userCharacter.InstanceID, out listedUserCharacter))
            {
                listedUserCharacter.OnUpdateView();
            }
            if (UserCharacter != null && UserCharacter.InstanceID == userCharacter.InstanceID)
            {
                characterStatusController.CharacterStatusViewModel = new UserCharacterStatusViewBuilder().BuildByUserCharacter(userCharacter);
            }
        }

        private void OnTransitionAnimationFinished(AnimatorData anim, AMTakeData take)
        {
            transitionAnimationFinished = true;
        }

        private void CharacterTapped(ListUserCharacterController listCharacterController)
        {
            SelectCharacter(listCharacterController.UserCharacter);
        }

        private void CharacterLongTapped(ListUserCharacterController listCharacterController)
        {
            ShowingCharacterDetail(listCharacterController.UserCharacter);
        }

        private void BaseCharacterLongTapped(BaseCharacterController baseCharacterController)
        {
            ShowingCharacterDetail(UserCharacter);
        }
    }
}
