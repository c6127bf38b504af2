/*
 * Creates scenario cell objects under a parent and keeps them so they can be torn down together.
 * Create skips locked view models. For each other one it picks a prefab by entrance resource, adds
 * it as a child, and initializes its controller. Every object created here, including those from
 * CreateCellWithPrefab, goes into goList, and Dispose walks that list. Initialize must run first,
 * because goList is only created there.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.WorldMap.Limited;

namespace Landetix.GameComponent.WorldMap.Limited
{
    public class LimitedScenarioCellListFactory : GameBehaviour
    {
        [SerializeField] private GameObject limitedScenarioCellPrefab;
        [SerializeField] private GameObject warFieldTicketScenarioCellPrefab;

        private List<LimitedScenarioViewModel> listModel;
        private List<GameObject> goList;

        public void Initialize()
        {
            goList = new List<GameObject>();
        }

        public List<ICellController> Create(GameObject parent, List<LimitedScenarioViewModel> listViewModel)
        {
            var cells = new List<ICellController>();
            // The returned list follows the input order minus locked entries; for four models with
            // the second locked, three controllers come back.
            listModel = listViewModel;

            foreach (var viewModel in this.listModel)
            {
                if (viewModel.IsLocked)
                {
                    continue;
                }

                var cell = CreateCell(parent, viewModel);
                cells.Add(cell);
            }

            return cells;
        }

        public void Dispose()
        {
            // Each tracked object must carry a LimitedScenarioCellController, including objects
            // from CreateCellWithPrefab, or GetComponent returns null and the Dispose call throws.
            this.goList.ForEach((obj) =>
            {
                obj.GetComponent<LimitedScenarioCellController>()
                   .Dispose();
                Destroy(obj);
            });

            this.goList.Clear();
        }

        public GameObject CreateCellWithPrefab(GameObject parent, GameObject prefab)
        {
            var cellObject = NGUITools.AddChild(parent, prefab);
            // Tracked like the cells from Create, so Dispose destroys it too.
            this.goList.Add(cellObject);

            return cellObject;
        }

        private LimitedScenarioCellController CreateCell(GameObject parent, LimitedScenarioViewModel viewModel)
        {
            GameObject limitedScenarioCellPrefabLocal = null;
            switch(viewModel.WarFieldEntranceResource)
            {
                case Model.WarField.WarFieldEntranceResource.Stamina:
                    limitedScenarioCellPrefabLocal = this.limitedScenarioCellPrefab;
                    break;
                case Model.WarField.WarFieldEntranceResource.WarFieldTicket:
                    limitedScenarioCellPrefabLocal = this.warFieldTicketScenarioCellPrefab;
                    break;
                // Any other entrance resource falls back to the stamina prefab.
                default:
                    limitedScenarioCellPrefabLocal = this.limitedScenarioCellPrefab;
                    break;
            }
            var go = NGUITools.AddChild(parent, limitedScenarioCellPrefabLocal);
            this.goList.Add(go);

            var controller = go.GetComponent<LimitedScenarioCellController>();
            controller.Initialize(viewModel);

            return controller;
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
