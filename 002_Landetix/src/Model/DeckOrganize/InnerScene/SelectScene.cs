/*
 * Runs the deck selection screen as an inner scene. The constructor takes the selection controller
 * from the scene root, and GetInitializer passes the UI camera and the deck data to it.
 * SetSceneParams stores the focused deck ID and two optional readiness checks. The opener and
 * closer poll those checks once per frame before they animate. The animation variant depends on
 * whether the scene being left or entered is the swap scene or the auto-organize scene. Entering
 * sets the header and footer, entering has finished registers the back key, and exiting
 * unregisters it and hides the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.DeckOrganize.Controller;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Deck;
using UnityEngine;
using TeldaRel.Scene;

namespace Landetix.Model.DeckOrganize.InnerScene
{
	public class SelectScene : InnerSceneBase, IBackKeyAcceptable
	{
		private IResourceCache resourceCache;

		/// <summary>
		/// Passed to the opening animation; null when no deck is to be focused, and cleared by
		/// ResetSceneParams.
		/// </summary>
		private byte? deckID;

		/// <summary>
		/// When null, the opener does not wait; otherwise the opener runs no further until this
		/// returns true.
		/// </summary>
		private Func<bool> readyToEnter;

		/// <summary>
		/// Same rule as readyToEnter, but applied by the closer before the closing animation.
		/// </summary>
		private Func<bool> readyToExit;

		public event Action BackRequested = delegate
		{
		};

		public SelectScene(GameObject uiRoot, GameObject innerSceneRoot, IResourceCache resourceCache)
			: base(uiRoot, innerSceneRoot)
		{
			this.resourceCache = resourceCache;
			DeckSelectController = this.innerSceneRoot.GetComponent<DeckSelectController>();
		}

		public DeckSelectController DeckSelectController
		{
			get;
			private set;
		}

		/// <summary>
		/// The camera is the first one found on the UI root or under it; the two optional limits
		/// default to null and are forwarded unchanged.
		/// </summary>
		public IEnumerator GetInitializer(IDictionary<byte, SpecialFeatureUserDeckModel> deckMap, UserModel userModel, uint deckCostMax, TimeLine timeLine, bool isSpecialOrganize, IUnitRestrictions unitRestrictions, UIAtlas additiveDeckUIAtlas, uint? rarityTotalMax = null, bool? limitedWarField = null)
		{
			Camera cam = uiRoot.GetComponentInChildren<Camera>();
			return DeckSelectController.GetInitializer(cam, resourceCache, deckMap, userModel, deckCostMax, timeLine, isSpecialOrganize, unitRestrictions, additiveDeckUIAtlas, rarityTotalMax, limitedWarField);
		}

		/// <summary>
		/// Replaces all three values at once, so a null argument clears any check left from an
		/// earlier call.
		/// </summary>
		public void SetSceneParams(byte? deckID, Func<bool> readyToEnter, Func<bool> readyToExit)
		{
			ResetSceneParams();
			this.deckID = deckID;
			this.readyToEnter = readyToEnter;
			this.readyToExit = readyToExit;
		}

		public void UpdateUserCharacter(byte deckID)
		{
			DeckSelectController.UpdateUserCharacter(deckID);
		}

		public override void EnteringScene()
		{
			HudManager.HideHeader(null, false);
			HudManager.ShowFooter(HudMode.DeckOrganize, false);
		}

		public override IEnumerator GetOpener(InnerSceneBase currentScene)
		{
			if (readyToEnter != null)
			{
				// Yielding null waits one frame per check in a Unity coroutine, so a check that
				// never returns true keeps the opener from reaching the animation.
				while (!readyToEnter())
				{
					yield return null;
				}
			}
			ShowInnerSceneRoot();
			DeckSelectController.OpeningAnimationType openingAnimationType = GetOpeningAnimationType(currentScene);
			IEnumerator enteringAnimation = DeckSelectController.GetOpeningAnimation(openingAnimationType, deckID);
			while (enteringAnimation.MoveNext())
			{
				yield return enteringAnimation.Current;
			}
		}

		public override void EnteredScene()
		{
			// Registers for the back key only in EnteredScene, then lets the tutorial act on its
			// footer-navigation trigger.
			HistoryManager.PushBackableElem(this);
			TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.EnableFooterNavigation, null);
		}

		public override IEnumerator GetCloser(InnerSceneBase nextScene)
		{
			if (readyToExit != null)
			{
				while (!readyToExit())
				{
					yield return null;
				}
			}
			DeckSelectController.ClosingAnimationType closingAnimationType = GetClosingAnimationType(nextScene);
			IEnumerator exittingAnimation = DeckSelectController.GetClosingAnimation(closingAnimationType);
			while (exittingAnimation.MoveNext())
			{
				yield return exittingAnimation.Current;
			}
		}

		public override void ExittedScene()
		{
			if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this)
			{
				HistoryManager.PopBackableElem();
			}
			HideInnerSceneRoot();
		}

		public void Back()
		{
			BackRequested();
		}

		public Vector3 GetUnitWorldPosition(byte deckID, byte unitID)
		{
			// Zeroes z so that only the unit's screen-plane coordinates remain; for example, a
			// unit at (1.2, -0.5, -3) yields (1.2, -0.5, 0).
			Vector3 position = DeckSelectController.GetBaseControllerOf(deckID).GetUnitController(unitID).gameObject.transform.position;
			position.z = 0f;
			return position;
		}

		/// <summary>
		/// Example: returning from a SwapScene gives ForSwapScene, returning from an
		/// AutoOrganizeScene gives ForAutoOrganizeScene, and any other scene gives Null, including
		/// a null scene, for which the is checks are false.
		/// </summary>
		private DeckSelectController.OpeningAnimationType GetOpeningAnimationType(InnerSceneBase currentScene)
		{
			DeckSelectController.OpeningAnimationType result = DeckSelectController.OpeningAnimationType.Null;
			if (currentScene is SwapScene)
			{
				result = DeckSelectController.OpeningAnimationType.ForSwapScene;
			}
			else if (currentScene is AutoOrganizeScene)
			{
				result = DeckSelectController.OpeningAnimationType.ForAutoOrganizeScene;
			}
			return result;
		}

		/// <summary>
		/// Same mapping as GetOpeningAnimationType, but keyed on the scene about to be entered.
		/// </summary>
		private DeckSelectController.ClosingAnimationType GetClosingAnimationType(InnerSceneBase nextScene)
		{
			DeckSelectController.ClosingAnimationType result = DeckSelectController.ClosingAnimationType.Null;
			if (nextScene is SwapScene)
			{
				result = DeckSelectController.ClosingAnimationType.ForSwapScene;
			}
			else if (nextScene is AutoOrganizeScene)
			{
				result = DeckSelectController.ClosingAnimationType.ForAutoOrganizeScene;
			}
			return result;
		}

		private void ResetSceneParams()
		{
			deckID = null;
			readyToEnter = null;
			readyToExit = null;
		}
	}
}
