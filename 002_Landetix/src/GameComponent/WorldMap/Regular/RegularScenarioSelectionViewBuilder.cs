/*
 * Builds the regular scenario selection view from a prefab and wires up its list. Initialize must
 * run first: it prepares the required RegularScenarioCellListFactory with the world model. Build
 * then adds the prefab under this object and anchors it. It has the factory create cells under the
 * prefab's cell base and hands the model and cells to the prefab's RegularScenarioListController.
 * Dispose destroys the built root.
 */
using Landetix.Model.WorldMap;

using System;
using System.Collections.Generic;

using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Regular
{
    [RequireComponent(typeof(RegularScenarioCellListFactory))]
    public class RegularScenarioSelectionViewBuilder : GameBehaviour
    {
        [SerializeField]
        private GameObject regularScenarioSelectionPrefab;

        private GameObject baseGameObject;
        private RegularScenarioCellListFactory cellListFactory;
        
        private WorldViewModel listViewModel;
        private List<RegularScenarioCellController> listCells;


        public List<RegularScenarioCellController> ListCells
        {
            get
            {
                return listCells;
            }
        }
        
    
        public void Initialize(WorldViewModel listViewModel)
        {
            var cellListFactory = this.gameObject.GetComponent<RegularScenarioCellListFactory>();

            cellListFactory.Initialize(listViewModel);
            this.cellListFactory = cellListFactory;
            // Starts empty so ListCells is not null before Build.
            this.listCells = new List<RegularScenarioCellController>();
            this.listViewModel = listViewModel;
        }
        
        
        public GameObject Build()
        {
            this.baseGameObject = NGUITools.AddChild(this.gameObject, this.regularScenarioSelectionPrefab);

            // Anchors the new root widget to this GameObject.
            this.baseGameObject.GetComponent<UIWidget>().SetAnchor(this.gameObject);

            var listGO = this.baseGameObject.GetComponent<ListViewBaseStructure>().GetCellAttachedBase();
            
            this.listCells = this.cellListFactory.Create(listGO);
            this.baseGameObject.GetComponent<RegularScenarioListController>().Initialize(this.listViewModel, this.listCells);

            float width = this.baseGameObject.GetComponent<UIWidget>().width;

            // Shifts the cell base left by half the root widget's width, for example to -320 for a
            // width of 640.
            listGO.transform.localPosition = new Vector3(-width / 2f, 0f, 0f);
                

            return this.baseGameObject;
        }
        
        
        public void Dispose()
        {
            UnityEngine.Object.Destroy(this.baseGameObject);
        }

    }
}
