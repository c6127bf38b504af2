using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Algorithm.AStar;

namespace Landetix.GameComponent.WarField.Model.Algorithm
{
	/// <summary>
	/// Shortest paths between the war field's areas along their connections; every step costs 1.
	/// </summary>
	public class AreaPathFinder : AStarPathFinder<AreaPathFinder.AreaNode>
	{
		private Dictionary<uint, AreaNode> nodeMap = new Dictionary<uint, AreaNode>();

		public AreaPathFinder(List<IArea> areas)
		{
			areas.ForEach(area => nodeMap.Add(area.ID, new AreaNode(area)));
			// Linked once every node exists, since a connected area may come later in the list.
			foreach (AreaNode node in nodeMap.Values)
			{
				node.Neighbors = node.Area.ConnectedAreas.ConvertAll(area => (INode)nodeMap[area.ID]);
			}
		}

		/// <summary>
		/// The areas from src to dst, both included; empty when dst cannot be reached.
		/// </summary>
		public List<IArea> FindShortestPath(IArea src, IArea dst)
		{
			List<INode> path = FindShortestPath(nodeMap[src.ID], nodeMap[dst.ID]);
			if (path == null)
			{
				return new List<IArea>();
			}
			return path.ConvertAll(node => ((AreaNode)node).Area);
		}

		public class AreaNode : INode
		{
			public AreaNode(IArea area)
			{
				Area = area;
			}

			public IArea Area { get; private set; }

			public List<INode> Neighbors { get; set; }

			public float GetCost(INode neighbor)
			{
				return 1f;
			}

			public float GetHeuristicCost(INode dst)
			{
				return dst == this ? 0f : 1f;
			}
		}
	}
}
