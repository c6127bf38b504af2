/*
 * Builds and drives the list of war fields for a limited scenario. CreateWarFieldSelectionListView
 * turns the scenario into a war-field list model and wraps each war field in a view model. It
 * hands them to the WarFieldSelectionViewBuilder on the same object and hooks the resulting
 * controller's selection and back events to the public WarFieldSelect and WarFieldBackButtonTap
 * callbacks. The Create methods then display the list normally, immediately, or with a chosen cell
 * selected. HideAndDispose and the back button both release the list model, the view models and
 * the built view. Initialize must run before any Create method.
 */
using System;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.WorldMap.Dialog;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.WarField;
using Landetix.Model.WorldMap;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.WorldMap.Limited;
using TeldaRel.Localize;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap {
	public class WarFieldSelectionFacade : GameBehaviour {

		private WarFieldSelectionViewBuilder limitedWarFieldSelectionBuilder;
		private WarFieldSelectionController limitedWarFieldSelectionController;

		private WarFieldListModelBuilder warFieldListModelBuilder;
		private WarFieldListModel warFieldListModel;
		private List<AbstractWarFieldViewModel> listLimitedWarFieldViewModel;

		private UserModel userModel;
		private InventoryItemWarFieldTicket inventoryItemWarFieldTicket;

		/// <summary>
		/// Public hooks for the owner; they start as no-op lambdas, so raising them with no
		/// subscriber does nothing.
		/// </summary>
		public Action<AbstractWarFieldViewModel> WarFieldSelect = a => {};
		public Action WarFieldBackButtonTap = () => {};

		/// <summary>
		/// Default top position of the list; Initialize overwrites it.
		/// </summary>
		private float warFieldListTopPosition = -320f;

		public AbstractWarFieldViewModel SelectedWarFieldViewModel {
			get {
				// List.Find returns the first view model marked selected, or null when none is.
				return listLimitedWarFieldViewModel.Find(viewModel => viewModel.IsSelected);
			}
		}

		public void Initialize(UserModel userModel, InventoryItemWarFieldTicket inventoryItemWarFieldTicket, float warFieldListTopPosition) {
			this.warFieldListModelBuilder = new WarFieldListModelBuilder();
			this.listLimitedWarFieldViewModel = new List<AbstractWarFieldViewModel>();

			this.userModel = userModel;
			this.inventoryItemWarFieldTicket = inventoryItemWarFieldTicket;
			this.warFieldListTopPosition = warFieldListTopPosition;
		}

		// Use this for initialization
		void Start() {
		}
		
		// Update is called once per frame
		void Update() {
		
		}

		public void CreateAndDisplay(LimitedScenarioViewModel viewModel, Action callback = null) {
			CreateWarFieldSelectionListView(viewModel, null);

			// With a null view model the helper has already opened the update alert, so nothing is
			// displayed.
			if (viewModel != null) limitedWarFieldSelectionController.Display(callback);
		}

		public void CreateAndDisplayImmediately(LimitedScenarioViewModel viewModel) {
			CreateWarFieldSelectionListView(viewModel, null);

			if (viewModel != null) this.limitedWarFieldSelectionController.DisplayImmediately();
		}

		/// <summary>
		/// Runs as a coroutine. The list is shown at once, then after one frame the cell whose war
		/// field ID matched selectedWarFieldID is selected; if none matched,
		/// SelectedWarFieldViewModel is null and that null is passed on.
		/// </summary>
		public IEnumerator CreateAndSelectCellImmediately(LimitedScenarioViewModel viewModel, uint selectedWarFieldID) {
			CreateWarFieldSelectionListView(viewModel, selectedWarFieldID);

			if (limitedWarFieldSelectionController != null) {
				limitedWarFieldSelectionController.DisplayImmediately();

				yield return null;

				limitedWarFieldSelectionController.SelectCellImmediately(SelectedWarFieldViewModel);
			}

		}

		/// <summary>
		/// Display and DisplayFromDeckSelection assume a list was already created; the second one
		/// uses Show rather than Display.
		/// </summary>
		public void Display(Action callback = null) {
			limitedWarFieldSelectionController.Display(callback);
		}

		public void DisplayFromDeckSelection(Action callback = null) {
			limitedWarFieldSelectionController.Show(callback);
		}

		public void HideAndDispose(Action callback = null) {
			// With nothing built the callback still runs, so callers can rely on it being called.
			if (limitedWarFieldSelectionController == null) {
				if (callback != null) {
					callback();
				}
				return;
			}

			// State is released only inside the hide callback, after the controller has finished
			// hiding.
			limitedWarFieldSelectionController.RemoveBackableElemAndHide(() => {
				HudManager.ShowFooter(HudMode.ReinforcementScenario, false);

				warFieldListModel = null;
				listLimitedWarFieldViewModel.Clear();
					
				limitedWarFieldSelectionBuilder.Dispose();

				if (callback != null) {
					callback();
				}
			});
		}

		private void CreateWarFieldSelectionListView(LimitedScenarioViewModel viewModel, uint? selectedWarFieldID) {
			// A null scenario view model opens an alert whose closing switches to the City scene,
			// and no list is built.
			if (viewModel == null) {
				AlertDialogs();
				return;
			}

			this.warFieldListModel = this.warFieldListModelBuilder.BuildByScenarioID(viewModel.ID, viewModel.WarFieldEntranceResource);

			// Example: with selectedWarFieldID 5, only the model whose ID is 5 gets isChosen true;
			// with null, every model gets false.
			this.warFieldListModel.WarFieldModels.ForEach((model) => {
				bool isChosen = false;
				if (selectedWarFieldID!=null) {
					isChosen = (model.ID == selectedWarFieldID& selectedWarFieldID!=null);
				}
					this.listLimitedWarFieldViewModel.Add(new LimitedWarFieldViewModel(model,isChosen));
			});

			// The builder must be a component on this same object.
			this.limitedWarFieldSelectionBuilder = this.GetComponent<WarFieldSelectionViewBuilder>();
			this.limitedWarFieldSelectionBuilder.Initialize(listLimitedWarFieldViewModel, userModel, inventoryItemWarFieldTicket);

			GameObject warFieldListView = this.limitedWarFieldSelectionBuilder.Build(warFieldListTopPosition);
			this.limitedWarFieldSelectionController = warFieldListView.GetComponent<WarFieldSelectionController>();
			this.limitedWarFieldSelectionController.Initialize();
			// Selection goes straight to OnWarFieldSelected; the back button is wrapped in a
			// lambda that calls OnWarFieldBackButtonTapped.
			this.limitedWarFieldSelectionController.WarFieldSelected += OnWarFieldSelected;
			this.limitedWarFieldSelectionController.BackButtonTapped += () => {
				this.OnWarFieldBackButtonTapped();
			};
		}

		/// <summary>
		/// Hides the header and then passes the tapped cell's view model to WarFieldSelect.
		/// </summary>
		private void OnWarFieldSelected(WarFieldCellController warFieldCellController) {
			TouchGuardManager.UnguardAllIfNecessary("WarFieldCellController.SelectWarField");
			
			warFieldCellController.ViewModel.SetToBeSelected();
			
			HudManager.Header.Hide();
			
			this.WarFieldSelect(warFieldCellController.ViewModel);
		}
		
		/// <summary>
		/// Frees the same state as HideAndDispose, but without a hide animation or footer change
		/// before notifying the owner.
		/// </summary>
		private void OnWarFieldBackButtonTapped() {
			this.warFieldListModel = null;
			this.listLimitedWarFieldViewModel.Clear();
			
			this.limitedWarFieldSelectionBuilder.Dispose();
			
			this.WarFieldBackButtonTap();
		}
		
		/// <summary>
		/// The alert opens under tr, or under this object when tr is null.
		/// </summary>
		public void AlertDialogs(Transform tr=null)
		{
			Action onCloseAlert = () => {
				SceneSwitcher.SwitchScene(Scenes.City);
			};

			AlertDialog.OpenRenewal(tr==null?this.transform:tr, Text.Get("limited_scenario.update_title"), Text.Get("limited_scenario.update_description"),onCloseAlert, true);
		}
		
	}
}
