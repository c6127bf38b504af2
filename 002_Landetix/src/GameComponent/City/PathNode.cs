using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// One node of the city's walking paths (a child of the path node prefab); residents walk
    /// along the links between nodes.
    /// </summary>
    public class PathNode : GameBehaviour
    {
        /// <summary>
        /// Normal nodes are the streets residents wander; building nodes are the carpenters' sites.
        /// </summary>
        public enum NodeType
        {
            Normal,
            Building,
        }

        [SerializeField] private int nodeID;
        [SerializeField] private NodeType type;
        [SerializeField] private bool generationNode;
        [SerializeField] private List<PathNodeInfo> linkedNodes = new List<PathNodeInfo>();

        public int NodeID { get { return nodeID; } set { nodeID = value; } }

        public NodeType Type { get { return type; } set { type = value; } }

        /// <summary>
        /// A node where carpenters appear (and go home to).
        /// </summary>
        public bool GenerationNode { get { return generationNode; } set { generationNode = value; } }

        public List<PathNodeInfo> LinkedNodes { get { return linkedNodes; } }
    }
}
