/*
 * Wraps an area as a path-finding node, with neighbours filled in by the path finder.
 */
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Algorithm.AStar;

namespace Landetix.GameComponent.NPCWarField.Model.Algorithm {
	public class AreaNode : INode {
		public AreaNode(IArea area) {
			this.Area = area;
		}

		public IArea Area { get; private set; }

		public List<INode> Neighbors { get; set; }

		/// <summary>
		/// Every step costs 1, so path cost equals the number of hops between areas.
		/// </summary>
		public float GetCost(INode neighbor) {
			return 1f;
		}

		public float GetHeuristicCost(INode dst) {
			return 1f;
		}
	}
}
