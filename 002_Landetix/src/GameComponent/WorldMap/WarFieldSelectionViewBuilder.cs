/*
 * Builds the scrolling war-field list view and tears it down again. Initialize passes the view
 * models, user and ticket inventory to the WarFieldCellListFactory on the same object. Build then
 * instantiates the list prefab, has the factory create the cells under the prefab's cell base, and
 * hands those cells to the list controller. Dispose releases the factory's cells and destroys the
 * built root.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model;
using Landetix.Model.WorldMap;

namespace Landetix.GameComponent.WorldMap {
	/// <summary>
	/// RequireComponent makes Unity add the factory whenever this component is added, so the
	/// GetComponent call in Initialize finds one.
	/// </summary>
	[RequireComponent(typeof(WarFieldCellListFactory))]
	public class WarFieldSelectionViewBuilder : GameBehaviour {
		
		[SerializeField] private GameObject limitedWarFieldSelectionPrefab;

		private List<ICellController> listCells;
		
		private WarFieldCellListFactory cellListFactory;
		
		private GameObject baseGameObject;

		public void Initialize(List<AbstractWarFieldViewModel> listViewModel, UserModel userModel, Landetix.Model.Inventory.InventoryItemWarFieldTicket inventoryItemWarFieldTicket) {
			WarFieldCellListFactory warFieldCellListFactory = this.gameObject.GetComponent<WarFieldCellListFactory>();
			warFieldCellListFactory.Initialize(listViewModel, userModel, inventoryItemWarFieldTicket);
			
			this.cellListFactory = warFieldCellListFactory;

			this.listCells = new List<ICellController>();
		}

		// Use this for initialization
		void Start() {
		}
		
		// Update is called once per frame
		void Update() {
		
		}

		/// <summary>
		/// Initialize must run first, since it sets the factory that creates the cells. The
		/// returned object is the prefab instance, on which callers look up
		/// WarFieldSelectionController.
		/// </summary>
		public GameObject Build(float topPosition=-320f) {
			this.baseGameObject = NGUITools.AddChild(this.gameObject, this.limitedWarFieldSelectionPrefab);
			GameObject parent = this.baseGameObject.GetComponent<ListViewBaseStructure>().GetCellAttachedBase();

			this.listCells = this.cellListFactory.Create(parent);
			this.baseGameObject.GetComponent<CellListController>().Initialize(this.listCells);
			// The position is reset only after the cells are attached to the controller.
			this.baseGameObject.GetComponent<ListViewBaseStructure>().ResetPosition();
			
			return this.baseGameObject;			
		}
		
		public void Dispose() {
			this.cellListFactory.Dispose();
			
			Object.Destroy(this.baseGameObject);
		}
		
	}
}
