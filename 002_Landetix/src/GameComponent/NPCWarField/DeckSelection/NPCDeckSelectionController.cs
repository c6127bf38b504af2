/*
 * Drives the deck selection screen for an NPC battle. Initialize must run first: it registers the
 * view for the back key, wires the scrolling deck list's events, and starts loading decks behind a
 * touch guard. Display then fades the screen in. Snapping to a deck updates the view model and
 * enables selection, and a swipe disables it again. Back or the back button unregisters the view,
 * fades it out and then raises BackButtonTapped. Outside listeners learn about taps, deck changes,
 * loading and detail requests only through the public events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Localize = TeldaRel.Localize;
using TeldaRel.Scene;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.GameComponent;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Deck.Controller;
using Landetix.Model.WorldMap;

namespace Landetix.GameComponent.NPCWarField.DeckSelection {
	public class NPCDeckSelectionController : GameBehaviour, IBackKeyAcceptable {
		/// <summary>
		/// Every event starts with an empty delegate, so raising it needs no null check and works
		/// even with no subscriber.
		/// </summary>
		public event Action BackButtonTapped            = delegate{};
		public event Action TapDeckOrganizeButton       = delegate{};
		public event Action<IUserCharacter> CharacterDetailRequested = delegate{};
		public event Action<byte> ChangeCurrentDeckID         = delegate{};
		public event Action InitializeDeckDone                = delegate{};
		public event Action SelectDeck                        = delegate{};

		const float AnimDuration = 0.2f;
		const string SimpleDeckSelectControllerTouchGuardKey = "DeckSelectionController.InitializeDeck";

		[SerializeField] UIWidget backButton;
		[SerializeField] GameObject fadeInObject;
		[SerializeField] UILabel titleLabel;
		[SerializeField] UIButton gotoDeckOrganizeButton;
		[SerializeField] UIButton deckSelectButton;
		[SerializeField] UILabel winConditionLabel;
		[SerializeField] DeckNameController deckNameController;

		SimpleDeckSelectController simpleDeckSelectController;
		DeckSelectionViewModel deckSelectionViewModel;

		public void Initialize(CachedResourceManager cachedResourceManager, SimpleDeckSelectController simpleDeckSelectController, DeckSelectionViewModel deckSelectionViewModel) {
			HistoryManager.PushBackableElem(this);
			this.deckSelectionViewModel = deckSelectionViewModel;

			this.simpleDeckSelectController = simpleDeckSelectController;
			// SnappedToDeck gets two handlers, and they run in the order added: OnSnappedToDeck
			// updates the view model and deck name first, then DeckSnapped raises
			// ChangeCurrentDeckID and enables the select button.
			this.simpleDeckSelectController.SnappedToDeck += OnSnappedToDeck;
			this.simpleDeckSelectController.CharacterDetailRequested += OnCharacterDetailRequested;
			this.simpleDeckSelectController.SnappedToDeck += DeckSnapped;
			this.simpleDeckSelectController.SwipeStarted += DeckSwipeStarted;
			this.simpleDeckSelectController.FlickSnapStarted += DeckFlickSnapStarted;

			backButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBackButtonTapped));

			// The guard stays on until the initializer coroutine completes and OnDeckInitialized
			// releases it under the same key.
			TouchGuardManager.Guard(SimpleDeckSelectControllerTouchGuardKey);
			var deckInitializer = this.simpleDeckSelectController.GetInitializer(cachedResourceManager.ResourceCache, deckSelectionViewModel.DeckMap);
			CoroutineManager.Instance.StartCoroutine(deckInitializer, OnDeckInitialized);

			// Starts transparent so that Display can fade it in.
			fadeInObject.GetComponent<UIWidget>().alpha = 0f;

			titleLabel.text = this.deckSelectionViewModel.Title;
			winConditionLabel.text = Localize.Text.Get("war_field.deck_selection.win_condition", this.deckSelectionViewModel.WinConditionText);
			gotoDeckOrganizeButton.isEnabled = true;
			// Selection stays off until the list first snaps to a deck.
			deckSelectButton.isEnabled = false;
		}

		public void Display(Action callback) {
			StartCoroutine(GetDisplayEnumerator(callback));
		}

		IEnumerator GetDisplayEnumerator(Action callback) {
			TouchGuardManager.Guard("DeckSelectionController.Display");
			var tween = TweenAlpha.Begin(fadeInObject, 0.5f, 1f);
			// Finish callbacks run in the order added, so the caller's callback runs before the
			// touch guard is released.
			tween.AddOnFinished(()=>{
				callback();
			});
			tween.AddOnFinished(()=>{
				TouchGuardManager.Unguard("DeckSelectionController.Display");
			});
			simpleDeckSelectController.Display();
			deckNameController.gameObject.SetActive(true);

			// All the work is done before this single yield; the coroutine ends a frame later
			// while the tween keeps running.
			yield return null;
		}

		public void Back() {
			OnBackButtonTapped();
		}

		public void OnBackButtonTapped() {
			// Removes the history entry pushed in Initialize before hiding, so the back key no
			// longer reaches this view.
			HistoryManager.PopBackableElem();
			StartCoroutine(GetHideEnumerator(()=>{
				BackButtonTapped();
			}));
		}

		IEnumerator GetHideEnumerator(Action callback) {
			TouchGuardManager.Guard("DeckSelectionController.Hide");
			deckNameController.gameObject.SetActive(false);
			// Fades the whole view out over 0.3 seconds (0.2 × 1.5), whereas Display fades in only
			// fadeInObject, over 0.5 seconds.
			var tween = TweenAlpha.Begin(gameObject, AnimDuration * 1.5f, 0f);
			tween.AddOnFinished(()=>{
				callback();
			});
			tween.AddOnFinished(()=>{
				TouchGuardManager.Unguard("DeckSelectionController.Hide");
			});
			simpleDeckSelectController.Hide();
			backButton.gameObject.SetActive(false);

			yield return null;
		}

		public void OnDeckOrganizeButtonTapped() {
			TapDeckOrganizeButton();
		}

		public void OnDeckSelectButtonTapped() {
			SelectDeck();
		}

		public void EnableDeckSelectButton() {
			deckSelectButton.isEnabled = true;
		}

		void OnSnappedToDeck(byte deckNum) {
			Debug.Log(deckNum);
			deckSelectionViewModel.SetCurrentDeck(deckNum);
			deckNameController.DeckName = deckSelectionViewModel.DeckMap[deckNum].Name;
		}

		void OnCharacterDetailRequested(IUserCharacter userCharacter) {
			CharacterDetailRequested(userCharacter);
		}

		void DeckSnapped(byte deckID) {
			ChangeCurrentDeckID(deckID);
			EnableDeckSelectButton();
		}

		void DeckSwipeStarted() {
			// Turned off while the user swipes and turned back on by DeckSnapped when the list
			// lands on a deck.
			deckSelectButton.isEnabled = false;
		}

		void DeckFlickSnapStarted() {
		}

		void OnDeckInitialized() {
			InitializeDeckDone();
			TouchGuardManager.Unguard(SimpleDeckSelectControllerTouchGuardKey);
		}
	}
}
