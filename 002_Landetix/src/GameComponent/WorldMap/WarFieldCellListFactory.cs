/*
 * Creates the world map's war field cells. Initialize stores the view models and the user and
 * ticket data. Create then instantiates one cell per view model under a parent, initializes its
 * WarFieldCellController and returns the controllers in list order. Every instantiated GameObject
 * is tracked so that Dispose can destroy them all.
 */
using TeldaRel;
using Landetix.GameComponent.Tutorial;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.WorldMap;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap {
    /// <summary>
    /// 戦場選択セルコントローラー List Factory クラス
    /// </summary>
    public class WarFieldCellListFactory : GameBehaviour {

        [SerializeField]
        GameObject limitedWarFieldCellPrefab;

        List<GameObject> goList;

        List<AbstractWarFieldViewModel> listViewModel;
        UserModel userModel;
        InventoryItemWarFieldTicket inventoryItemWarFieldTicket;

        /// <summary>
        /// Must precede Create, since goList is created here. Calling it again starts a new
        /// tracking list, so Dispose no longer reaches cells built earlier.
        /// </summary>
        public void Initialize(List<AbstractWarFieldViewModel> listViewModel, UserModel userModel, InventoryItemWarFieldTicket inventoryItemWarFieldTicket) {
            this.listViewModel = listViewModel;

            goList = new List<GameObject>();
            this.userModel = userModel;
            this.inventoryItemWarFieldTicket = inventoryItemWarFieldTicket;
        }

        public List<ICellController> Create(GameObject parent) {
            var cells = new List<ICellController>();

            listViewModel.ForEach((viewModel) => {
                cells.Add(CreateCell(parent, viewModel));
            });

            return cells;
        }

        /// <summary>
        /// Destroys every cell tracked since Initialize and empties the list, so a later Create
        /// starts afresh.
        /// </summary>
        public void Dispose() {
            goList.ForEach((obj) => {
                Destroy(obj);
            });

            goList.Clear();
        }

        WarFieldCellController CreateCell(GameObject parent, AbstractWarFieldViewModel viewModel) {
            GameObject go = null;

            go = NGUITools.AddChild(parent, limitedWarFieldCellPrefab);
            goList.Add(go);

            // The cell whose model ID equals this constant is registered with the tutorial
            // director as the masked target for war field selection.
            if (viewModel.Model.ID == 100101) {
                TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.WorldMapWarFieldSelection, go);
            }

            var comp = go.GetComponent<WarFieldCellController>();

            comp.Initialize(viewModel, userModel, inventoryItemWarFieldTicket);

            return comp;
        }

        void Start() {
        }

        void Update() {
        }
    }
}
