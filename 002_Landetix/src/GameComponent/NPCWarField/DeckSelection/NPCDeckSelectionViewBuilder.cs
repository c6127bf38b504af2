/*
 * Builds the deck selection view by adding the screen prefab as a child of this object, then
 * nesting the scrolling deck list inside it. It then hands both to the screen controller.
 * Initialize must supply the resource manager and view model before BuildEnumerator runs.
 */
using UnityEngine;
using System;
using System.Collections;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.NPCWarField.DeckSelection;
using Landetix.Model.Character;
using Landetix.Model.WorldMap;

namespace Landetix.GameComponent.NPCWarField.DeckSelection {
	public class NPCDeckSelectionViewBuilder : GameBehaviour {
		[SerializeField] GameObject deckSelectionPrefab;
		[SerializeField] GameObject simpleDeckSelectPrefab;
		GameObject baseGameObject;
		CachedResourceManager cachedResourceManager;
		DeckSelectionViewModel deckSelectionViewModel;

		public void Initialize(CachedResourceManager cachedResourceManager, DeckSelectionViewModel deckSelectionViewModel) {
			this.cachedResourceManager = cachedResourceManager;
			this.deckSelectionViewModel = deckSelectionViewModel;
		}

		/// <summary>
		/// Finishes synchronously and calls onComplete with the new root before its only yield
		/// break, so it can also be driven as a coroutine. The deck list is anchored to the root
		/// and its scroll panel depth is set to 6 before the controller's Initialize starts loading
		/// decks.
		/// </summary>
		public IEnumerator BuildEnumerator(Action<GameObject> onComplete) {
			baseGameObject = NGUITools.AddChild(gameObject, deckSelectionPrefab);
			var simpleDeckSelect = NGUITools.AddChild(baseGameObject, simpleDeckSelectPrefab);
			simpleDeckSelect.GetComponent<UIWidget>().SetAnchor(baseGameObject);
			var simpleDeckSelectController = simpleDeckSelect.GetComponent<SimpleDeckSelectController>();
			simpleDeckSelectController.SetScrollViewPanelDepth(6);
			baseGameObject.GetComponent<NPCDeckSelectionController>().Initialize(cachedResourceManager, simpleDeckSelectController, deckSelectionViewModel);
			onComplete(baseGameObject);
			yield break;
		}
	}
}
