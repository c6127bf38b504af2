using System;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// A link from a path node to another one.
    /// </summary>
    [Serializable]
    public class PathNodeInfo
    {
        public enum PathType
        {
            Straight,
            Curve,
        }

        public PathNode Node;

        public PathType Type;

        /// <summary>
        /// The control point of a curved link; walkers go straight from node to node.
        /// </summary>
        public Vector3 CurveCtrlPointPos;
    }
}
