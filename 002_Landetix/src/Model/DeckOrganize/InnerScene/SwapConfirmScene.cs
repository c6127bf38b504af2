/*
 * Shows the confirmation panel for swapping a deck character. The constructor takes the confirm
 * controller from the scene root and subscribes to its swap button, so a click passes the
 * controller's selected character to the callback from SetSceneParams. The swap request from
 * SetSceneParams feeds the opening animation. Entering hides the footer, entered shows the root
 * and registers the back key, and exited unregisters and hides it.
 */
using System;
using System.Collections;
using TeldaRel.Scene;
using Landetix.GameComponent.DeckOrganize.Controller;
using Landetix.GameComponent.Hud;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.Model.DeckOrganize.InnerScene
{
	public class SwapConfirmScene : InnerSceneBase, IBackKeyAcceptable
	{
		private IResourceCache resourceCache;

		private SwapRequestModel swapRequestModel;

		/// <summary>
		/// Invoked without a null check on each swap click, so SetSceneParams must supply it before
		/// the panel can be clicked.
		/// </summary>
		private Action<ISpecialFeatureUserCharacter> callback;

		public event Action BackRequested = delegate
		{
		};

		public SwapConfirmScene(GameObject uiRoot, GameObject innerSceneRoot, IResourceCache resourceCache)
			: base(uiRoot, innerSceneRoot)
		{
			this.resourceCache = resourceCache;
			DeckCharacterSwapConfirmController = this.innerSceneRoot.GetComponent<DeckCharacterSwapConfirmController>();
			// Subscribed once for the scene's lifetime, so every later click is routed to
			// whichever callback is current at that moment.
			DeckCharacterSwapConfirmController.SwapButtonClicked += OnSwapButtonClicked;
		}

		public DeckCharacterSwapConfirmController DeckCharacterSwapConfirmController
		{
			get;
			private set;
		}

		public IEnumerator GetInitializer()
		{
			return DeckCharacterSwapConfirmController.GetInitializer(resourceCache);
		}

		public void SetSceneParams(SwapRequestModel swapRequestModel, Action<ISpecialFeatureUserCharacter> callback)
		{
			ResetSceneParams();
			this.swapRequestModel = swapRequestModel;
			this.callback = callback;
		}

		public override void EnteringScene()
		{
			HudManager.HideFooter(null, false);
		}

		public override IEnumerator GetOpener(InnerSceneBase currentScene)
		{
			// Returns the controller's enumerator directly instead of re-yielding it, using the
			// swap request stored by the latest SetSceneParams.
			return DeckCharacterSwapConfirmController.GetOpeningAnimation(swapRequestModel);
		}

		public override IEnumerator GetCloser(InnerSceneBase nextScene)
		{
			return DeckCharacterSwapConfirmController.GetClosingAnimation();
		}

		public override void ExittedScene()
		{
			// Pops only when this scene is the top back-key entry, with the count check keeping
			// Peek off an empty stack.
			if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this)
			{
				HistoryManager.PopBackableElem();
			}
			HideInnerSceneRoot();
		}

		public override void EnteredScene()
		{
			ShowInnerSceneRoot();
			HistoryManager.PushBackableElem(this);
		}

		public void Back()
		{
			BackRequested();
		}

		private void ResetSceneParams()
		{
			swapRequestModel = null;
			callback = null;
		}

		private void OnSwapButtonClicked()
		{
			callback(DeckCharacterSwapConfirmController.SelectedUserCharacterModel);
		}
	}
}
