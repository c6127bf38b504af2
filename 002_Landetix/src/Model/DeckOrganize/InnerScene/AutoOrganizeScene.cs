/*
 * Wraps the auto-organize panel's controller as one inner scene of the deck-organize flow.
 * GetInitializer finds the controller on the scene root, builds a working deck and hands it to the
 * controller with the characters and cost cap, so it must run before SetSceneParams fills that
 * deck. Entering resets the controller and registers the scene for the back key, and exiting
 * unregisters it only when it is on top. The opener shows the root before the controller's opening
 * animation, and the closer hides it after the closing animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Scene;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.DeckOrganize.Controller;
using Landetix.GameComponent.Tutorial;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using UnityEngine;

namespace Landetix.Model.DeckOrganize.InnerScene
{
	public class AutoOrganizeScene : InnerSceneBase, IBackKeyAcceptable
	{
		private IResourceCache resourceCache;

		private IList<ISpecialFeatureUserCharacter> userCharacters;

		private uint deckCostMax;

		private TimeLine timeLine;

		private UIAtlas additiveDeckUIAtlas;

		/// <summary>
		/// Starts with an empty delegate so that Back can raise the event with no subscribers and
		/// without a null check.
		/// </summary>
		public event Action BackRequested = delegate
		{
		};

		public AutoOrganizeScene(GameObject uiRoot, GameObject innerSceneRoot, IResourceCache resourceCache, IList<ISpecialFeatureUserCharacter> userCharacters, uint deckCostMax, TimeLine timeLine, UIAtlas additiveDeckUIAtlas)
			: base(uiRoot, innerSceneRoot)
		{
			this.resourceCache = resourceCache;
			this.userCharacters = userCharacters;
			this.deckCostMax = deckCostMax;
			this.timeLine = timeLine;
			this.additiveDeckUIAtlas = additiveDeckUIAtlas;
		}

		/// <summary>
		/// Built once in GetInitializer and never reassigned, so the controller that received this
		/// instance there sees whatever SetSceneParams later copies into it.
		/// </summary>
		public IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> DeckModel
		{
			get;
			private set;
		}

		public byte DeckID
		{
			get;
			private set;
		}

		public DeckAutoOrganizeController DeckAutoOrganizeController
		{
			get;
			private set;
		}

		/// <summary>
		/// DeckAutoOrganizeController and DeckModel stay null until this runs, and SetSceneParams,
		/// EnteringScene, GetOpener and GetCloser all dereference the controller.
		/// </summary>
		public IEnumerator GetInitializer()
		{
			DeckAutoOrganizeController = innerSceneRoot.GetComponent<DeckAutoOrganizeController>();
			DeckModel = new TmpSpecialFeatureUserDeckBuilder().Build(1, 2, 5);
			IEnumerator initializer = DeckAutoOrganizeController.GetInitializer(resourceCache, DeckModel, userCharacters, deckCostMax, timeLine, additiveDeckUIAtlas);
			// Re-yields each value of the controller's initializer so that a caller driving this
			// enumerator runs the inner one to completion inside the same coroutine.
			while (initializer.MoveNext())
			{
				yield return initializer.Current;
			}
		}

		/// <summary>
		/// Takes a copy of the deck to organize, with its ID for handing the result back, and puts
		/// the deck view where the deck stood on the select screen.
		/// </summary>
		public void SetSceneParams(byte deckID, IDeck<SpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckModel, Vector3 worldDeckPosition)
		{
			ResetSceneParams();
			DeckID = deckID;
			// Copies into the working deck that the controller already holds, so the controller's
			// character data is refreshed afterwards against the new contents.
			deckModel.CopyTo(DeckModel);
			DeckAutoOrganizeController.UpdateUserCharacter();
			DeckAutoOrganizeController.SetDeckWorldPosition(worldDeckPosition);
		}

		public override void EnteringScene()
		{
			DeckAutoOrganizeController.Reset();
			// Pairs with the guarded pop in ExittedScene, and the tutorial is then offered its
			// automatic-edit trigger.
			HistoryManager.PushBackableElem(this);
			TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.DeckEditAutomatic, null);
		}

		public override void ExittedScene()
		{
			// Pops only when this scene is the top entry, so an element pushed later is left in
			// place; the count check keeps Peek from running on an empty stack.
			if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this)
			{
				HistoryManager.PopBackableElem();
			}
		}

		public override IEnumerator GetOpener(InnerSceneBase currentScene)
		{
			// Uses the same show and hide depths as InnerSceneBase's helpers.
			innerSceneRoot.ShowByZ(0f);
			IEnumerator enteringAnimation = DeckAutoOrganizeController.GetOpeningAnimation();
			while (enteringAnimation.MoveNext())
			{
				yield return enteringAnimation.Current;
			}
		}

		public override IEnumerator GetCloser(InnerSceneBase nextScene)
		{
			IEnumerator exittingAnimation = DeckAutoOrganizeController.GetClosingAnimation();
			while (exittingAnimation.MoveNext())
			{
				yield return exittingAnimation.Current;
			}
			innerSceneRoot.HideByZ(-10000f);
		}

		public void Back()
		{
			BackRequested();
		}

		/// <summary>
		/// No precondition here: the scene can always be entered once it has been initialized.
		/// </summary>
		public bool IsReadyToEnter()
		{
			return true;
		}

		private void ResetSceneParams()
		{
		}
	}
}
