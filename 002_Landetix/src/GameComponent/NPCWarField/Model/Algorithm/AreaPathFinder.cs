/*
 * Runs A* over areas by wrapping each area in a node keyed by its ID, linking nodes through each
 * area's connected areas, and converting the resulting node path back into areas.
 */
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Algorithm.AStar;

namespace Landetix.GameComponent.NPCWarField.Model.Algorithm {
	public class AreaPathFinder : AStarPathFinder<AreaNode> {
		Dictionary<uint, AreaNode> nodeMap;
		/// <summary>
		/// Dictionary.Add throws on a duplicate area ID, and the lookup throws when a connected
		/// area is not in the list. All nodes are created before any neighbours are linked, so
		/// links can point to any area.
		/// </summary>
		public AreaPathFinder(List<IArea> areas) {
			var nodeMap = new Dictionary<uint, AreaNode>();
			areas.ForEach(area => {
				nodeMap.Add(area.ID, new AreaNode(area));
			});

			foreach(var nodeEntry in nodeMap) {
				var neighbors = new List<INode>();
				nodeEntry.Value.Area.ConnectedAreas.ForEach(area => {
					neighbors.Add(nodeMap[area.ID]);
				});
				nodeEntry.Value.Neighbors = neighbors;
			}
			this.nodeMap = nodeMap;
		}

		private AreaNode GetNodeByID(uint id) {
			return nodeMap[id];
		}

		/// <summary>
		/// Both areas must be among those given to the constructor, or the ID lookup throws. A null
		/// result from the base search, meaning no path, is passed on as null.
		/// </summary>
		public List<IArea> FindShortestPath(IArea src, IArea dst) {
			var areaNodeList = FindShortestPath(GetNodeByID(src.ID), GetNodeByID(dst.ID));
			if (areaNodeList == null) {
				return null;
			}
			var areaList = new List<IArea>();
			areaNodeList.ForEach(node => {
				areaList.Add(node.Area);
			});
			return areaList;
		}

		List<AreaNode> FindShortestPath(AreaNode src, AreaNode dst) {
			var nodeList = base.FindShortestPath(src, dst);
			if (nodeList == null) {
				return null;
			}
			var areaNodeList = new List<AreaNode>();
			nodeList.ForEach(node => {
				areaNodeList.Add((node as AreaNode));
			});
			return areaNodeList;
		}
	}
}
