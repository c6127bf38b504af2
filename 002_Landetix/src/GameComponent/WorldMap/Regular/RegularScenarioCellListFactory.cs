/*
 * Builds the regular-scenario cells for a world map. Initialize takes the WorldViewModel and
 * starts a fresh tracking list. Create instantiates one cell prefab under the given parent for
 * each scenario view model and returns the controllers in the view model list's order. Each
 * controller is initialized with its view model before it is returned, and Dispose destroys every
 * GameObject recorded since Initialize.
 */
using Landetix.Model.WorldMap;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Regular
{
    /// <summary>
    /// 通常シナリオのセル(GameObject)を作る
    /// </summary>
    public class RegularScenarioCellListFactory : GameBehaviour
    {
        [SerializeField]
        private GameObject regularScenarioCellPrefab;

        private WorldViewModel listViewModel;

        /// <summary>
        /// Every instantiated cell is recorded here so Dispose can destroy it. Initialize must run
        /// first, or this list is null.
        /// </summary>
        private List<GameObject> goList;

        public void Initialize(WorldViewModel listViewModel)
        {
            this.listViewModel = listViewModel;
            goList = new List<GameObject>();
        }

        public List<RegularScenarioCellController> Create(GameObject parent)
        {
            var cells = new List<RegularScenarioCellController>();
            listViewModel.ScenarioViewModels.ForEach(viewModel =>
            {
                var regularScenarioCellController = CreateCell(parent, viewModel);
                cells.Add(regularScenarioCellController);
            });
            return cells;
        }

        public void Dispose()
        {
            goList.ForEach(obj => Destroy(obj));
        }

        /// <summary>
        /// 通常シナリオのセルを作る（GameObject、ViewModel、Controller）
        /// </summary>
        /// <param name="parent">親</param>
        /// <param name="viewModel">ViewModel</param>
        /// <returns></returns>
        private RegularScenarioCellController CreateCell(GameObject parent, RegularScenarioViewModel viewModel)
        {
            // NGUITools.AddChild instantiates the prefab as a child of parent. The prefab must
            // carry a RegularScenarioCellController, or the GetComponent lookup below returns
            // null.
            var go = NGUITools.AddChild(parent, regularScenarioCellPrefab);
            goList.Add(go);

            var concreteRegularScenarioCellController = go.GetComponent<RegularScenarioCellController>();
            concreteRegularScenarioCellController.Initialize(viewModel);
            return concreteRegularScenarioCellController;
        }

        void Start()
        {
        }

        void Update()
        {
        }
    }
}
