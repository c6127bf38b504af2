/*
 * Finds a least-cost path from src to dst with A*. Edge costs come from GetCost and the estimate
 * of the remaining cost from GetHeuristicCost. g holds the best known cost from src and f holds g
 * plus the estimate. Open is a plain list that is scanned each step for its lowest f.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Algorithm.AStar
{
	/// <summary>
	/// A* search over INode graphs. Returns the nodes from src to dst (both included), or null
	/// when dst cannot be reached.
	/// </summary>
	public class AStarPathFinder<T> where T : INode
	{
		protected List<INode> FindShortestPath(INode src, INode dst)
		{
			var open = new List<INode> { src };
			var closed = new HashSet<INode>();
			var cameFrom = new Dictionary<INode, INode>();
			var g = new Dictionary<INode, float> { { src, 0f } };
			var f = new Dictionary<INode, float> { { src, src.GetHeuristicCost(dst) } };
			while (open.Count > 0)
			{
				// The linear scan picks the lowest f; on a tie, the node earlier in open wins.
				var current = open[0];
				foreach (var node in open)
				{
					if (f[node] < f[current]) current = node;
				}
				if (current == dst)
				{
					var path = new List<INode> { current };
					while (cameFrom.TryGetValue(current, out current)) path.Insert(0, current);
					return path;
				}
				open.Remove(current);
				closed.Add(current);
				// A node with null Neighbors is a dead end and only gets closed.
				if (current.Neighbors == null) continue;
				foreach (var neighbor in current.Neighbors)
				{
					if (closed.Contains(neighbor)) continue;
					var cost = g[current] + current.GetCost(neighbor);
					float known;
					// A neighbor's known path is replaced only when the new cost is strictly
					// lower, so an equal cost keeps the earlier parent.
					if (g.TryGetValue(neighbor, out known) && cost >= known) continue;
					cameFrom[neighbor] = current;
					g[neighbor] = cost;
					f[neighbor] = cost + neighbor.GetHeuristicCost(dst);
					if (!open.Contains(neighbor)) open.Add(neighbor);
				}
			}
			return null;
		}
	}
}
