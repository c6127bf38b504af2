/*
 * Builds and shows the list of time-limited scenarios for a scenario type and entrance resource,
 * and reports which one the player picks. Initialize creates the model builder and the view model
 * list, and initializes the LimitedScenarioSelectionViewBuilder on the same GameObject, so it must
 * run before any create call. The create methods rebuild the view models from current scenario
 * data and have the view builder replace the previous list GameObject. They keep the new
 * LimitedScenarioSelectionController for Hide and Display. A cell selection marks its view model
 * selected and forwards it through ScenarioSelect. LimitedUserDeckModelClear separately resets the
 * user's limited war field ID when that field belongs to an expired reinforcement scenario.
 */
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WorldMap;
using Landetix.GameComponent.WorldMap.Limited;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Scenario;
using Landetix.Model.WarField;
using Landetix.Model.WorldMap.Limited;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// 複数選択できるローカルシナリオを画面に表示する。
// 複数ローカルシナリオを出すことだけが責務

namespace Landetix
{
    public partial class LimitedScenarioSelectionFacade : GameBehaviour
    {
        private LimitedScenarioSelectionViewBuilder limitedScenarioSelectionBuilder;
        private LimitedScenarioSelectionController limitedScenarioSelectionController;

        private ScenarioListModelBuilder scenarioListModelBuilder;
        private ScenarioListModel scenarioListModel;
        private List<LimitedScenarioViewModel> listLimitedScenarioViewModel; // 限定ローカルシナリオリストで必要な分だけ作ればいい

        /// <summary>
        /// Starts as an empty delegate, so OnScenarioSelected can invoke it while nothing has
        /// subscribed.
        /// </summary>
        public Action<LimitedScenarioViewModel> ScenarioSelect = delegate { };


        public LimitedScenarioViewModel SelectedScenario
        {
            get
            {
                // Returns the first view model whose IsSelected is true, or the default value when
                // none is.
                return listLimitedScenarioViewModel.Find(scenario => scenario.IsSelected);
            }
        }

        public bool HasLimitedScenario()
        {
            // True when the last build found at least one scenario inside its time window.
            // Announced entries are never added on their own, so they alone cannot make this true.
            return listLimitedScenarioViewModel.Count != 0;
        }

        void Start()
        {
        }

        void Update()
        {
        }

        /// <summary>
        /// ActionControllerから呼び出す想定
        /// </summary>
        public void Initialize()
        {
            scenarioListModelBuilder = new ScenarioListModelBuilder(new ScenarioModelBuilder());
            listLimitedScenarioViewModel = new List<LimitedScenarioViewModel>();

            limitedScenarioSelectionBuilder = GetComponent<LimitedScenarioSelectionViewBuilder>();
            limitedScenarioSelectionBuilder.Initialize();
        }

        public void Hide(Action callback)
        {
            // Before any list has been built there is nothing to fade, so the callback runs at
            // once and the caller can continue.
            if (limitedScenarioSelectionController == null)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            limitedScenarioSelectionController.Hide(callback);
        }

        public void HideImmediately()
        {
            if (limitedScenarioSelectionController == null)
            {
                return;
            }
            limitedScenarioSelectionController.HideImmediately();
        }

        public void Display()
        {
            if (limitedScenarioSelectionController != null)
            {
                // Shows the previously built list again, with no completion callback. If nothing
                // has been built, this does nothing.
                limitedScenarioSelectionController.Show(null);
            }
        }

        public void CreateAndDisplay(ScenarioTypeName typeName, WarFieldEntranceResource warFieldEntranceResource, Action callback = null)
        {
            var guardID = "LimitedScenarioSelectionFacade.CreateAndDisplay";
            // The guard is taken under this ID for the rebuild. It is released with the same ID
            // right after Display is called, not from the callback.
            TouchGuardManager.Guard(guardID);
            // No scenario is preselected, so every view model starts unselected.
            CreateListLimitedScenarioViewModel(typeName, warFieldEntranceResource: warFieldEntranceResource);
            limitedScenarioSelectionController = BuildLimitedScenario(listLimitedScenarioViewModel);
            limitedScenarioSelectionController.Display(callback);
            TouchGuardManager.Unguard(guardID);
        }

        public void CreateAndDisplayImmediately(ScenarioTypeName typeName, uint? selectedScenarioID, WarFieldEntranceResource warFieldEntranceResource)
        {
            // Passing selectedScenarioID makes the matching scenario come back already selected.
            // The list is then shown without a fade.
            CreateListLimitedScenarioViewModel(typeName, selectedScenarioID, warFieldEntranceResource);
            limitedScenarioSelectionController = BuildLimitedScenario(listLimitedScenarioViewModel);
            limitedScenarioSelectionController.DisplayImmediately();
        }

        /// <summary>
        /// シナリオのCellを作成する
        /// </summary>
        /// <param name="prefab"></param>
        /// <returns></returns>
        public GameObject CreateCell(GameObject prefab)
        {
            // A list must already have been built by one of the create methods, because the view
            // builder attaches the cell under that list's grid.
            return limitedScenarioSelectionBuilder.AddCellToList(prefab);
        }

        /// <summary>
        /// ローカルシナリオのViewModelを作成する
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="selectedScenarioID"></param>
        /// <param name="warFieldEntranceResource"></param>
        private void CreateListLimitedScenarioViewModel(ScenarioTypeName typeName, uint? selectedScenarioID = null, WarFieldEntranceResource warFieldEntranceResource = WarFieldEntranceResource.Stamina)
        {
            // Clearing first makes each build replace the previous result instead of appending to
            // it.
            listLimitedScenarioViewModel.Clear();

            scenarioListModel = scenarioListModelBuilder.BuildByScenarioTypeNameAndWarFieldEntranceResource(typeName, warFieldEntranceResource);

            scenarioListModel.ScenarioModels.ForEach(model =>
            {
                // Only time-limited scenarios whose window contains the current Unix time in
                // seconds are listed here. Scenarios outside their window are considered later for
                // the announced tail.
                if(!model.HasTimeLimitation())
                {
                    return;
                }

                if(!model.IsInTimeLimitation(DateUtil.UnixTimeAsSecs()))
                {
                    return;
                }

                var isSelected = false;
                // With selectedScenarioID 7, only a model with ID 7 gets isSelected true. A null
                // ID leaves every entry unselected.
                if(selectedScenarioID != null)
                {
                    isSelected = selectedScenarioID == model.ID && selectedScenarioID != null;
                }

                listLimitedScenarioViewModel.Add(new LimitedScenarioViewModel(model, DateUtil.UnixTimeAsSecs(), isSelected, warFieldEntranceResource));
            });

            // If no scenario is inside its window, the list stays empty and no announced entries
            // are added either.
            if (listLimitedScenarioViewModel.Count == 0)
            {
                return;
            }

            // Subtracting a from b sorts by DisplayOrder in descending order, so orders 1, 5 and 3
            // end up as 5, 3, 1.
            listLimitedScenarioViewModel.Sort((a, b) => (int)(b.DisplayOrder - a.DisplayOrder));
            // This runs after the sort, so announced entries stay at the end in source order. For
            // example, active B(3) and A(1) are followed by announced C.
            AddAnnouncedScenarioViewModel(typeName, warFieldEntranceResource); // 掲示間近のものを、リストの最後尾に表示させるため
        }

        public IEnumerator LimitedUserDeckModelClear()
        {
            // Builds a fresh reinforcement-scenario list, separate from the stored
            // scenarioListModel, so this works without a prior create call.
            var newScenarioListModel = new ScenarioListModelBuilder(new ScenarioModelBuilder()).BuildByScenarioTypeName(ScenarioTypeName.ReinforcementScenario).ScenarioModels;
            var userModel = ModelFacade.Get<UserModel>();

            // 0 is the value LimitedUserDeckModelClearSlot writes. An ID already at 0, or an empty
            // scenario list, ends the coroutine at once.
            if (userModel.LimitedWarFieldID == 0 || newScenarioListModel.IsNullOrEmpty())
            {
                yield break;
            }

            bool isClearedLimitedUserDeck = true;

            // The yield at the end of each pass checks one scenario per frame. If the bound field
            // is in the second scenario and that scenario has expired, the ID is reset on the
            // second frame and the coroutine stops.
            foreach (var model in newScenarioListModel)
            {
                if (model == null)
                {
                    yield break;
                }

                // Only scenarios outside their time window are searched. A bound field inside a
                // scenario that is still active is left alone.
                if (model.HasTimeLimitation() && !model.IsInTimeLimitation(DateUtil.UnixTimeAsSecs()))
                {
                    for (int i = 0; i < model.WarFieldListModel.WarFieldModels.Count; i++)
                    {
                        if (userModel.LimitedWarFieldID == model.WarFieldListModel.WarFieldModels[i].ID)
                        {
                            LimitedUserDeckModelClearSlot(model.WarFieldListModel.WarFieldModels[i]);

                            isClearedLimitedUserDeck = false;
                            yield break;
                        }
                    }
                }

                if (!isClearedLimitedUserDeck)
                {
                    yield break;
                }

                yield return null;
            }
            yield break;

        }

        /// <summary>
        /// Unbinds the limited deck from the expired war field, so the next limited field the
        /// player enters organises it again.
        /// </summary>
        private void LimitedUserDeckModelClearSlot(WarFieldModel expiredWarField)
        {
            ModelFacade.Get<UserModel>().LimitedWarFieldID = 0;
        }

        /// <summary>
        /// 掲示間近のローカルシナリオのViewModelを作成する
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="warFieldEntranceResource"></param>
        private void AddAnnouncedScenarioViewModel(ScenarioTypeName typeName, WarFieldEntranceResource warFieldEntranceResource)
        {
            // Ticket-based entry never gets announced entries appended.
            if (warFieldEntranceResource == WarFieldEntranceResource.WarFieldTicket)
            {
                return;
            }

            scenarioListModel.ScenarioModels.ForEach(model =>
            {
                // Picks scenarios that are time-limited, outside their window now and flagged
                // WillBeAnnounced. They are added unselected.
                if (model.HasTimeLimitation() && !model.IsInTimeLimitation(DateUtil.UnixTimeAsSecs()) && model.WillBeAnnounced)
                {
                    listLimitedScenarioViewModel.Add(new LimitedScenarioViewModel(model, DateUtil.UnixTimeAsSecs(), false, warFieldEntranceResource));
                }
            });
        }

        /// <summary>
        /// シナリオがユーザーにより選択されると、選択したシナリオを選択状態にする。
        /// 選択したViewModelをScenarioSelectに渡す
        /// </summary>
        /// <param name="cellController"></param>
        private void OnScenarioSelected(LimitedScenarioCellController cellController)
        {
            cellController.ViewModel.SetToBeSelected();
            ScenarioSelect(cellController.ViewModel);
        }

        /// <summary>
        ///  すべてのセルに、ViewModelを渡しLimitedScenarioSelectionControllerを作成する
        /// </summary>
        /// <param name="listLimitedScenarioViewModel"></param>
        /// <returns></returns>
        private LimitedScenarioSelectionController BuildLimitedScenario(List<LimitedScenarioViewModel> listLimitedScenarioViewModel)
        {
            // Destroys the previously built list and its cells first, so repeated builds replace
            // the list on screen instead of stacking copies.
            limitedScenarioSelectionBuilder.Dispose();
            var go = limitedScenarioSelectionBuilder.Build(listLimitedScenarioViewModel);

            var concreteLimitedScenarioSelectionController = go.GetComponent<LimitedScenarioSelectionController>();
            // Each newly built controller gets one subscription to OnScenarioSelected, added
            // before its Initialize call.
            concreteLimitedScenarioSelectionController.ScenarioSelected += OnScenarioSelected;
            concreteLimitedScenarioSelectionController.Initialize();
            return concreteLimitedScenarioSelectionController;
        }
    }
}
