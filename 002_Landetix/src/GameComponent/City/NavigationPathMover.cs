using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// Walks an object along a route of path nodes, node after node.
    /// </summary>
    public class NavigationPathMover
    {
        private readonly List<PathNode> route;

        private int nextIndex;

        public NavigationPathMover(List<PathNode> route)
        {
            this.route = route ?? new List<PathNode>();
        }

        /// <summary>
        /// Moves the object speed units a second towards the next node; true once it stands on the
        /// last node of the route.
        /// </summary>
        public bool Move(GameObject target, float deltaTime, float speed)
        {
            float step = speed * deltaTime;
            while (nextIndex < route.Count)
            {
                Vector3 goal = route[nextIndex].transform.position;
                Vector3 pos = target.transform.position;
                float distance = Vector3.Distance(pos, goal);
                if (distance > step)
                {
                    target.transform.position = Vector3.MoveTowards(pos, goal, step);
                    return false;
                }
                target.transform.position = goal;
                step -= distance;
                nextIndex++;
            }
            return true;
        }
    }
}
