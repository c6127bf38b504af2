/*
 * Decides whether the player may enter a war field and, when they may not, shows the matching
 * reaction. CheckIfEnterable asks the gate keeper model for a list of statuses and tests them in a
 * fixed priority order: out of time, lack of max stamina, lack of current stamina, lack of
 * tickets, deck cost over, no character in deck, and finally success. The first failure found
 * opens its dialog or HUD recovery flow and stops there. onSuccess runs only when none of those
 * failures is present and Success is. Initialize must run first, since it supplies the model, the
 * dialog parent and the deck-organize and go-to-city callbacks.
 */
using System;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.WorldMap.Dialog;
using Landetix.Library.Resource;
using Landetix.Model.WorldMap;
using TeldaRel.Localize;
using UnityEngine;
using AssetManager = TeldaRel.Singleton<Landetix.GameComponent.Common.CachedResourceManager>;

namespace Landetix.GameComponent.WorldMap {
	public class WarFieldGateKeeperFacade : GameBehaviour {

		/// <summary>
		/// Object that each dialog instance is added under; set by Initialize.
		/// </summary>
		private GameObject parent;

		[SerializeField] private GameObject simpleCloseDialogPrefab;
		/// <summary>
		/// Holds the live instance so the close handler can destroy it; replaced each time a simple
		/// close dialog is built.
		/// </summary>
		private GameObject simpleCloseDialogGO;

		[SerializeField] private GameObject toDeckOrganizeDialogPrefab;
		private GameObject toDeckOrganizeDialogGO;

		[SerializeField] private GameObject deckCostOverDialogPrefab;
		private GameObject deckCostOverDialogGO;

		private WarFieldGateKeeperModel gateKeeperModel;

		/// <summary>
		/// These start as empty lambdas, so invoking them before Initialize does nothing.
		/// </summary>
		private Action DeckOrganize = () => {};
		private Action gotoCity = () => {};

		public void Initialize(WarFieldGateKeeperModel gateKeeperModel, GameObject parent, Action OnDeckOrganize, Action gotoCity) {
			this.gateKeeperModel = gateKeeperModel;

			this.parent = parent;

			this.DeckOrganize = OnDeckOrganize;

			this.gotoCity = gotoCity;
		}

		/// <summary>
		/// Without a model from Initialize this returns silently and onSuccess never runs; an empty
		/// status list also leads to no action at all.
		/// </summary>
		public void CheckIfEnterable(Action onSuccess, bool enterIfPossible) {
			if (this.gateKeeperModel == null) {
				return;
			}

			// The list can hold several statuses at once. For example, a list with both
			// LackOfCurrentStamina and DeckCostOver only opens the stamina recovery, because each
			// check below returns at its first match.
			List<WarFieldGateKeeperModel.Status> results = this.gateKeeperModel.CheckIfEnterable(enterIfPossible);

			if (results.Contains(WarFieldGateKeeperModel.Status.OutOfTime)) {
				SimpleCloseDialogController dialog = this.BuildSimpleCloseDialog();
				dialog.Initialize(Text.Get("war_field.deck_selection.out_of_time"), Text.Get("war_field.deck_selection.out_of_time_title"));
				// The handler reads the field when the dialog closes and destroys that dialog's
				// whole root object.
				dialog.OnDialogClosed += () => {
					Destroy(this.simpleCloseDialogGO);
				};
				dialog.Open();
				return;
			}

			if (results.Contains(WarFieldGateKeeperModel.Status.LackOfMaxStamina)) {
				SimpleCloseDialogController dialog = this.BuildSimpleCloseDialog();
				dialog.Initialize(Text.Get("war_field.deck_selection.lack_of_max_stamina"), Text.Get("war_field.deck_selection.lack_of_max_stamina_title"));
				dialog.OnDialogClosed += () => {
					Destroy(this.simpleCloseDialogGO);
				};
				dialog.Open();
				return;
			}

			if (results.Contains(WarFieldGateKeeperModel.Status.LackOfCurrentStamina)) {
				// A shortfall in current stamina, unlike max stamina, goes to the header's
				// recovery flow instead of a dialog.
				HudManager.Header.RecoverStamina(RecoverStaminaMessageMode.LackStamina, null, true);
				return;
			}

			if (results.Contains(WarFieldGateKeeperModel.Status.LackOfWarFieldTicket)) {
				HudManager.Header.RecoverWarFieldTicket(null, true);
				return;
			}

			if (results.Contains(WarFieldGateKeeperModel.Status.DeckCostOver)) {
				DeckCostOverDialogController dialog = this.BuildDeckCostOverDialog();
				// This dialog gets both routes: deck organizing through OnDeckOrganize, and the
				// city callback passed directly.
				dialog.Initialize(this.OnDeckOrganize, this.gotoCity, true);
				dialog.OnDialogClosed += () => {
					Destroy(this.deckCostOverDialogGO);
				};
				dialog.Open();
				return;
			}

			if (results.Contains(WarFieldGateKeeperModel.Status.NoCharacterInDeck)) {
				ToDeckOrganizeDialogController dialog = this.BuildToDeckOrganizeDialog();
				dialog.Initialize(Text.Get("war_field.deck_selection.no_unit_available"), Text.Get("war_field.deck_selection.no_unit_available_title"), this.OnDeckOrganize);
				dialog.OnDialogClosed += () => {
					Destroy(this.toDeckOrganizeDialogGO);
				};
				dialog.Open();
				return;
			}

			// Reached only when no failure status above matched.
			if (results.Contains(WarFieldGateKeeperModel.Status.Success)) {
				onSuccess();
			}
		}

		private void OnDeckOrganize() {
			this.DeckOrganize();
		}

		private void OnGotoCity() {
			this.gotoCity();
		}

		private SimpleCloseDialogController BuildSimpleCloseDialog() {
			this.simpleCloseDialogGO = NGUITools.AddChild(this.parent, this.simpleCloseDialogPrefab);
			// The widget is created under parent but anchored to this component's own parent
			// object, which may be a different object.
			this.simpleCloseDialogGO.GetComponent<UIWidget>().SetAnchor(this.gameObject.transform.parent.gameObject);

			// The controller is looked up among the children, so it may sit below the prefab
			// instance's root.
			return this.simpleCloseDialogGO.GetComponentInChildren<SimpleCloseDialogController>();
		}

		private ToDeckOrganizeDialogController BuildToDeckOrganizeDialog() {
			this.toDeckOrganizeDialogGO = NGUITools.AddChild(this.parent, this.toDeckOrganizeDialogPrefab);
			this.toDeckOrganizeDialogGO.GetComponent<UIWidget>().SetAnchor(this.gameObject.transform.parent.gameObject);
			
			return this.toDeckOrganizeDialogGO.GetComponentInChildren<ToDeckOrganizeDialogController>();
			
		}

		private DeckCostOverDialogController BuildDeckCostOverDialog() {
			this.deckCostOverDialogGO = NGUITools.AddChild(this.parent, this.deckCostOverDialogPrefab);
			this.deckCostOverDialogGO.GetComponent<UIWidget>().SetAnchor(this.gameObject.transform.parent.gameObject);
			
			return this.deckCostOverDialogGO.GetComponentInChildren<DeckCostOverDialogController>();
		}
	}
}
