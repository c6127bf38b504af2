/*
 * Route node whose ID, column and row come from its master entry, and whose Position is computed
 * once in Initialize. A higher row lowers both x and y. A higher column raises x and lowers y, so
 * the grid is laid out diagonally.
 */
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.NPCWarField.Model.Graph
{
    public class Node : ModelBase
    {
        public uint ID
        {
            get
            {
                return warFieldRouteNodeMaster.ID;
            }
        }
        public Vector2 Position { get; private set; }
        public byte Column
        {
            get
            {
                return warFieldRouteNodeMaster.Column;
            }
        }

        public byte Row
        {
            get
            {
                return warFieldRouteNodeMaster.Row;
            }
        }

        private WarFieldRouteNodeMasterEntry warFieldRouteNodeMaster;

        public Node()
        {
        }

        public void Initialize(WarFieldRouteNodeMasterEntry warFieldRouteNodeMaster)
        {
            this.warFieldRouteNodeMaster = warFieldRouteNodeMaster;

            const float DISTRIBUTE_X = 0.08f;
            const float DISTRIBUTE_Y = 0.044444446f;

            byte cRowLimit = 5;
            byte cColumnLimit = 4;

            // For example, with Column 3 and Row 2, distX = 5 - 3 + 2 = 4, so x = 0.90 - 0.32 =
            // 0.58. Likewise distY = -4 + 3 + 2 = 1, so y ≈ 0.856.
            byte distX = (byte)(cRowLimit - warFieldRouteNodeMaster.Column + warFieldRouteNodeMaster.Row);

            // The sum is kept signed, so a negative result such as -1 places the node above 0.90.
            int distY = -cColumnLimit + warFieldRouteNodeMaster.Column + warFieldRouteNodeMaster.Row;

            float x = 0.90f - DISTRIBUTE_X * distX;
            float y = 0.90f - DISTRIBUTE_Y * distY;

            Position = new Vector2(x, y);
        }

    }
}
