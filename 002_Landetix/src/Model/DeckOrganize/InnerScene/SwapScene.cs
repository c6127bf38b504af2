/*
 * Runs the character swap screen for one deck slot. SetSceneParams supplies the working deck, the
 * unit at that slot, the slot ID and the world point the unit starts from. The opener picks one of
 * three controller animations by the previous scene: a direct start, the confirm scene, or any
 * other scene. Entering shows the footer and the root and registers the back key. Back either
 * leaves the scene or only clears the current character selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Scene;
using Landetix.GameComponent.DeckOrganize.Controller;
using Landetix.GameComponent.Hud;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using UnityEngine;

namespace Landetix.Model.DeckOrganize.InnerScene
{
	public class SwapScene : InnerSceneBase, IBackKeyAcceptable
	{
		private IResourceCache resourceCache;

		private IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckModel;

		private TmpSpecialFeatureUserDeckUnitModel deckUnitModel;

		private byte slotID;

		/// <summary>
		/// Used only by the default opening path, which is the case where the previous scene is
		/// neither null nor the confirm scene.
		/// </summary>
		private Vector3 worldUnitStartPosition;

		private TimeLine timeLine;

		public event Action BackRequested = delegate
		{
		};

		public SwapScene(GameObject uiRoot, GameObject innerSceneRoot, IResourceCache resourceCache, TimeLine timeLine)
			: base(uiRoot, innerSceneRoot)
		{
			this.resourceCache = resourceCache;
			this.timeLine = timeLine;
			DeckCharacterSwapController = this.innerSceneRoot.GetComponent<DeckCharacterSwapController>();
		}

		public DeckCharacterSwapController DeckCharacterSwapController
		{
			get;
			private set;
		}

		/// <summary>
		/// rarityCostMax and extraFeatureParam default to null and are passed through with the
		/// stored cache and timeline.
		/// </summary>
		public IEnumerator GetInitializer(IList<ISpecialFeatureUserCharacter> userCharacterModels, uint deckCostMax, Predicate<IUserCharacter> isCharacterOrganizable, UIAtlas additiveDeckUIAtlas, uint? rarityCostMax = null, IExtraFeatureParam extraFeatureParam = null)
		{
			return DeckCharacterSwapController.GetInitializer(resourceCache, deckCostMax, userCharacterModels, timeLine, isCharacterOrganizable, additiveDeckUIAtlas, rarityCostMax, extraFeatureParam);
		}

		public void SetSceneParams(IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckModel, TmpSpecialFeatureUserDeckUnitModel deckUnitModel, Vector3 worldUnitStartPosition, byte slotID)
		{
			ResetSceneParams();
			this.deckModel = deckModel;
			this.deckUnitModel = deckUnitModel;
			this.slotID = slotID;
			this.worldUnitStartPosition = worldUnitStartPosition;
		}

		public override void EnteringScene()
		{
			HudManager.ShowFooter(HudMode.DeckOrganize, false);
			ShowInnerSceneRoot();
			HistoryManager.PushBackableElem(this);
		}

		public override IEnumerator GetOpener(InnerSceneBase currentScene)
		{
			// A null previous scene means a direct start, so that path gets the deck, unit and
			// slot but no start position.
			if (currentScene == null)
			{
				return DeckCharacterSwapController.GetOpeningAnimationForDirectStartUp(deckModel, deckUnitModel, timeLine, slotID);
			}
			// Coming back from the confirm scene needs none of the stored parameters.
			if (currentScene is SwapConfirmScene)
			{
				return DeckCharacterSwapController.GetOpeningAnimationForSwapConfirmScene();
			}
			return DeckCharacterSwapController.GetOpeningAnimation(deckModel, deckUnitModel, timeLine, worldUnitStartPosition, slotID);
		}

		public override IEnumerator GetCloser(InnerSceneBase nextScene)
		{
			// Example: moving to a SwapConfirmScene uses the confirm-specific closing animation;
			// any other next scene, or null, uses the general one.
			if (nextScene is SwapConfirmScene)
			{
				return DeckCharacterSwapController.GetClosingAnimationForSwapConfirmScene();
			}
			return DeckCharacterSwapController.GetClosingAnimation();
		}

		public override void ExittedScene()
		{
			HideInnerSceneRoot();
			// Pops only when this scene is the top back-key entry, with the count check keeping
			// Peek off an empty stack.
			if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this)
			{
				HistoryManager.PopBackableElem();
			}
		}

		/// <summary>
		/// Forwards the controller's check, so callers can query the swap state through the scene.
		/// </summary>
		public bool IsUnitReachedToOriginalPosition()
		{
			return DeckCharacterSwapController.IsUnitReachedToOriginalPosition();
		}

		public bool IsReadyToOpen()
		{
			return DeckCharacterSwapController.IsReadyToOpen();
		}

		public void Back()
		{
			// Example: with no character selected, a back press raises BackRequested; in any other
			// controller state it only deselects and the scene stays open.
			if (DeckCharacterSwapController.InnerState == DeckCharacterSwapController.State.CharacterNotSelected)
			{
				BackRequested();
			}
			else
			{
				DeckCharacterSwapController.OnDeselectCharacter();
			}
		}

		/// <summary>
		/// Clears the stored parameters, so slot 0 and the origin stand in until SetSceneParams
		/// assigns new values.
		/// </summary>
		private void ResetSceneParams()
		{
			deckModel = null;
			deckUnitModel = null;
			slotID = 0;
			worldUnitStartPosition = Vector3.zero;
		}
	}
}
