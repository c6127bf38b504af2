/*
 * Links two route nodes and reads its ID and control point straight from the master entry passed
 * to Initialize, which must run before either is read. The start and end nodes are kept as given,
 * so the edge's direction is whatever the caller passed in.
 */
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.NPCWarField.Model.Graph
{
    public class Edge : ModelBase
    {
        public uint ID
        {
            get
            {
                return warFieldRouteEdgeMaster.ID;
            }
        }
        public Node StartNode { get; private set; }
        public Node EndNode { get; private set; }
        public WarFieldRouteEdgeMasterEntry.ControlPointData ControlPoint
        {
            get
            {
                return warFieldRouteEdgeMaster.ControlPoint;
            }
        }

        private WarFieldRouteEdgeMasterEntry warFieldRouteEdgeMaster;

        public Edge()
        {
        }

        public void Initialize(WarFieldRouteEdgeMasterEntry warFieldRouteEdgeMaster, Node startNode, Node endNode)
        {
            this.warFieldRouteEdgeMaster = warFieldRouteEdgeMaster;
            this.StartNode = startNode;
            this.EndNode = endNode;
        }
    }
}
