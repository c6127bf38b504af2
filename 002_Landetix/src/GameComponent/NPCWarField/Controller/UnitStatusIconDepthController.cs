/*
 * Sets the NGUI panel depth and local z of each unit status icon from the depth of the unit's
 * current area and the icon's position in that area's aligned row, or places the icon in front of
 * all others. Indices arrive through UpdateDepthOfUnits, which renumbers the controller of every
 * listed unit in list order, and each change recomputes both depth and z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class UnitStatusIconDepthController : GameBehaviour
    {
        /// <summary>
        /// Invoked from OnDestroy; the empty initial handler means the invocation never meets a
        /// null event.
        /// </summary>
        private event Action destroy = () => {};

        GameObject statusIconGameObject;
        UIPanel statusIconUIPanel;
        public int StatusIconIndex { get; private set; }
        bool isStatusIconInFront;
        /// <summary>
        /// Depth used when the icon is in front; every other depth is counted down from this value.
        /// </summary>
        int statusIconMaxDepth = 1000;

        IUnit unit;
        WarFieldController warFieldController;

        void OnDestroy()
        {
            this.destroy();
        }

        public void Initialize(UnitController unitController, WarFieldController warFieldController)
        {
            this.unit = unitController.Unit;
            this.warFieldController = warFieldController;

            this.statusIconGameObject = unitController.StatusIcon;
            this.statusIconUIPanel = statusIconGameObject.GetComponent<UIPanel>();
            this.StatusIconIndex = 0;
        }

        public void UpdateDepthOfUnitsOnCurrentArea()
        {
            UpdateDepthOfUnitsOnArea(unit.CurrentArea);
        }
        public void UpdateDepthOfUnitsOnLastArea()
        {
            UpdateDepthOfUnitsOnArea(unit.LastArea);
        }
        private void UpdateDepthOfUnitsOnArea(IArea area)
        {
            if(area == null) {return;}
        
            List<IUnit> unitsAliveAligned = area.GetAlignedUnitsAlive();
            UpdateDepthOfUnits(unitsAliveAligned);
        }

        public void UpdateDepthOfUnits(List<IUnit> units)
        {
            int unitNum = units.Count;
            for(int index = 0; index < unitNum; index ++) {
                IUnit unit = units[index];
                UnitController uc = warFieldController.GetUnitControllerByUnit(unit);
                if(uc != null) {
                    uc.ChangeStatusIconIndex(index);
                }
            }
        }

        public void ChangeStatusIconIndex(int index)
        {
            this.StatusIconIndex = index;
            // A new index drops any in-front state that ShowStatusIconInFront set.
            this.isStatusIconInFront = false;
            UpdateStatusIconDepth();
        }
        private void UpdateStatusIconDepth()
        {
            int depth = CalcCurrentStatusDepth();
            this.statusIconUIPanel.depth = depth;

            Vector3 localPosition = statusIconGameObject.transform.localPosition;
            localPosition.z = CalcStatusLocalZ(depth);
            statusIconGameObject.transform.localPosition = localPosition;
        }
        public void ShowStatusIconInFront()
        {
            isStatusIconInFront = true;
            UpdateStatusIconDepth();
        }
        public float CalcCurrentStatusLocalZ()
        {
            return CalcStatusLocalZ(CalcCurrentStatusDepth());
        }
        private float CalcStatusLocalZ(int depth)
        {
            return 0.001f * (statusIconMaxDepth - depth);
        }
        /// <summary>
        /// Each area owns a band of ten depths. Area depth 2 and index 1 give 10 * 3 + 1 = 31, so
        /// the depth is 969 and the local z is 0.001 * 31 = 0.031. An icon in front gets depth 1000
        /// and z 0. Indices of ten or more reach into the next area's band.
        /// </summary>
        private int CalcCurrentStatusDepth()
        {
            int currentAreaDepthMultiplied = 0;
            if(!isStatusIconInFront) {
                AreaController unitAreaController = warFieldController.GetAreaControllerByAreaID(unit.CurrentArea.ID);
                int currentAreaDepth = unitAreaController.Depth;
                currentAreaDepthMultiplied = 10 * (currentAreaDepth + 1) + this.StatusIconIndex;
            }
            return statusIconMaxDepth - currentAreaDepthMultiplied;
        }
    }
}
