/*
 * Sets the NGUI panel depth and local z of one unit's status icon from its area's depth and its
 * place among that area's aligned units. UpdateDepthOfUnits renumbers a whole row through each
 * unit's controller, ChangeStatusIconIndex stores a place and drops any front override, and
 * ShowStatusIconInFront lifts this icon to the maximum depth. Initialize must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Controller
{
	public class UnitStatusIconDepthController : GameBehaviour
	{
		public int StatusIconIndex { get; private set; }
		
		private GameObject statusIconGameObject;
		private UIPanel statusIconUIPanel;
		
		private bool isStatusIconInFront = false;
		
		private event Action destroy = () => {};

		private Landetix.GameComponent.WarField.Model.IUnit unit;
		private WarFieldController warFieldController;
		
		public void Initialize(UnitController unitController, WarFieldController warFieldController)
		{
			this.unit = unitController.Unit;
			this.warFieldController = warFieldController;
			
			this.statusIconGameObject = unitController.StatusIcon;
			this.statusIconUIPanel = this.statusIconGameObject.GetComponent<UIPanel>();
			
			this.StatusIconIndex = 0;
		}
		
		void OnDestroy ()
		{
			this.destroy();
		}
		
		public void UpdateDepthOfUnitsOnCurrentArea()
		{
			this.UpdateDepthOfUnitsOnArea(this.unit.CurrentArea);
		}
		
		public void UpdateDepthOfUnitsOnLastArea()
		{
			this.UpdateDepthOfUnitsOnArea(this.unit.LastArea);
		}
		
		private void UpdateDepthOfUnitsOnArea(Landetix.GameComponent.WarField.Model.IArea area)
		{
			if (area == null)
			{
				return;
			}
			
			List<Landetix.GameComponent.WarField.Model.IUnit> units = area.GetAlignedUnitsAlive();
			
			this.UpdateDepthOfUnits(units);
		}
		
		/// <summary>
		/// Gives each unit its index in the list; a unit without a controller is skipped but still
		/// uses up its index.
		/// </summary>
		public void UpdateDepthOfUnits(List<Landetix.GameComponent.WarField.Model.IUnit> units)
		{
			int count = units.Count;
			for (int i = 0; i < count; ++i)
			{
				Landetix.GameComponent.WarField.Model.IUnit unit = units[i];
				UnitController unitController = warFieldController.GetUnitControllerByUnit(unit);

				if (unitController != null)
				{
					unitController.ChangeStatusIconIndex(i);
				}
			}
		}
		
		public void ChangeStatusIconIndex(int index)
		{
			this.StatusIconIndex = index;

			// A new index cancels an earlier ShowStatusIconInFront.
			this.isStatusIconInFront = false;
			this.UpdateStatusIconDepth();
		}
		
		private void UpdateStatusIconDepth()
		{
			int depth = this.CalcCurrentStatusDepth();
			this.statusIconUIPanel.depth = depth;
			
			Vector3 p = this.statusIconGameObject.transform.localPosition;
			p.z = this.CalcStatusLocalZ(depth);
			this.statusIconGameObject.transform.localPosition = p;
		}
		
		public void ShowStatusIconInFront()
		{
			this.isStatusIconInFront = true;
			this.UpdateStatusIconDepth();
		}
		
		public float CalcCurrentStatusLocalZ()
		{
			return this.CalcStatusLocalZ(CalcCurrentStatusDepth());
		}
		
		/// <summary>
		/// Higher depth gives smaller z: depth 967 gives (1000 - 967) * 0.001 = 0.033, and the
		/// front depth 1000 gives 0.
		/// </summary>
		private float CalcStatusLocalZ(int depth)
		{
			return (this.statusIconMaxDepth - depth) * 0.001f;
		}
		
		/// <summary>
		/// Area depth 2 and index 3 give (2 + 1) * 10 + 3 = 33 and a panel depth of 1000 - 33 =
		/// 967, so higher area depths and later places get lower panel depths. In front, depth
		/// stays 0 and the result is the maximum, 1000.
		/// </summary>
		private int CalcCurrentStatusDepth()
		{
			int depth = 0;
			
			if (this.isStatusIconInFront == false)
			{
				// Needs the unit to have a current area with a registered area controller.
				int areaDepth = warFieldController.GetAreaControllerByAreaID(this.unit.CurrentArea.ID).Depth;
				depth = (areaDepth + 1) * 10 + this.StatusIconIndex;
			}
			
			return this.statusIconMaxDepth - depth;
		}
		
		private int statusIconMaxDepth = 1000;
	}
}
