/*
 * Gathers the path nodes under this object once, then finds routes over their links with
 * Dijkstra's algorithm, costing each link by the straight-line distance between node positions. A
 * search type limits which nodes may be entered: Normal only, Building only, or all. The position
 * overload snaps both points to their nearest usable node before running the node search, so
 * callers can route between world points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// The city's path node network (the path node prefab's root): finds the shortest route
    /// between nodes, following the links of the nodes a search may use.
    /// </summary>
    public class NavigationPathSystem : GameBehaviour
    {
        public enum SearchNodeType
        {
            All,
            NormalOnly,
            BuildingOnly,
        }

        /// <summary>
        /// Filled on first read and cached; nodes added under the object later are not picked up.
        /// </summary>
        private List<PathNode> allNodeList;

        public List<PathNode> AllNodeList
        {
            get
            {
                if (allNodeList == null)
                {
                    allNodeList = new List<PathNode>(GetComponentsInChildren<PathNode>());
                }
                return allNodeList;
            }
        }

        /// <summary>
        /// The normal nodes where a resident may be placed.
        /// </summary>
        public List<PathNode> NormalPathNodeList
        {
            // Generation nodes are left out even when their type is Normal.
            get { return AllNodeList.FindAll(node => node.Type == PathNode.NodeType.Normal && !node.GenerationNode); }
        }

        public List<PathNode> GenerationNodeList
        {
            get { return AllNodeList.FindAll(node => node.GenerationNode); }
        }

        /// <summary>
        /// The route from the usable node nearest to from to the usable node nearest to to.
        /// </summary>
        public List<PathNode> GetShortestPath(Vector3 from, Vector3 to, SearchNodeType searchType)
        {
            return GetShortestPath(GetNearestNode(from, searchType), GetNearestNode(to, searchType), searchType);
        }

        /// <summary>
        /// The nodes from start to end, both included (Dijkstra over the links), or an empty
        /// list when end cannot be reached.
        /// </summary>
        public List<PathNode> GetShortestPath(PathNode start, PathNode end, SearchNodeType searchType)
        {
            var path = new List<PathNode>();
            // A null end, as when no node passes the search type in the position overload, gives
            // an empty path.
            if (start == null || end == null)
            {
                return path;
            }

            var distance = new Dictionary<PathNode, float> { { start, 0f } };
            var previous = new Dictionary<PathNode, PathNode>();
            var open = new List<PathNode> { start };
            var done = new HashSet<PathNode>();
            while (open.Count > 0)
            {
                // A linear scan finds the open node with the least distance, so each step costs
                // time in proportion to the open list.
                var current = open[0];
                foreach (var node in open)
                {
                    if (distance[node] < distance[current]) current = node;
                }
                // Stopping when end is the cheapest open node means its distance is already final.
                if (current == end) break;
                open.Remove(current);
                done.Add(current);
                foreach (var link in current.LinkedNodes)
                {
                    var next = link.Node;
                    // The end node is entered even when the filter rejects it, so, for example, a
                    // NormalOnly search can still finish on a Building node passed as end.
                    if (next == null || done.Contains(next) || (next != end && !IsUsable(next, searchType))) continue;
                    float cost = distance[current] + Vector3.Distance(current.transform.position, next.transform.position);
                    float known;
                    // Only a strictly shorter cost replaces a known one, so among equal routes the
                    // first one found is kept.
                    if (distance.TryGetValue(next, out known) && known <= cost) continue;
                    distance[next] = cost;
                    previous[next] = current;
                    if (!open.Contains(next)) open.Add(next);
                }
            }

            // End has no distance entry only when no chain of links reached it.
            if (!distance.ContainsKey(end))
            {
                return path;
            }
            // Walks previous back from end, inserting at the front; when start equals end the loop
            // does not run and the path holds start alone.
            for (var node = end; node != start; node = previous[node])
            {
                path.Insert(0, node);
            }
            path.Insert(0, start);
            return path;
        }

        private PathNode GetNearestNode(Vector3 pos, SearchNodeType searchType)
        {
            PathNode nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (var node in AllNodeList)
            {
                if (!IsUsable(node, searchType)) continue;
                // Squared distance is enough for comparing and skips the square root; on a tie the
                // node earlier in child order is kept.
                float d = (node.transform.position - pos).sqrMagnitude;
                if (d < nearestDistance)
                {
                    nearest = node;
                    nearestDistance = d;
                }
            }
            return nearest;
        }

        private static bool IsUsable(PathNode node, SearchNodeType searchType)
        {
            // All, and any value not listed, accepts every node.
            switch (searchType)
            {
                case SearchNodeType.NormalOnly:
                    return node.Type == PathNode.NodeType.Normal;
                case SearchNodeType.BuildingOnly:
                    return node.Type == PathNode.NodeType.Building;
                default:
                    return true;
            }
        }
    }
}
