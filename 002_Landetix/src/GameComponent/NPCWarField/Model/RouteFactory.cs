/*
 * Builds the route network of one war field from master data. It loads the node and edge entries
 * and splits the edges into chains that start at an area node and run through non-area nodes. It
 * then creates a GameObject for each node, edge and route under a root object. Area nodes are
 * instantiated from the area prefab and other nodes are empty GameObjects. Nodes are shared
 * between routes through one ID map, while each edge object ends up as a child of its route
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.NPCWarField.Model.Graph;
using TeldaRel.Transaction;
namespace Landetix.GameComponent.NPCWarField.Model
{
	public class RouteFactory
	{
		private GameObject areaPrefab;
		private GameObject routePrefab;
		public RouteFactory(GameObject areaPrefab, GameObject routePrefab)
		{
			this.areaPrefab = areaPrefab;
			this.routePrefab = routePrefab;
		}
		public List<Route> CreateRoutes(GameObject rootGameObject, uint warFieldID, List<WarFieldAreaMasterEntry> warFieldAreaMasters)
		{
			// Master tables are fetched from HeapManager by their type name, and the node entries
			// are indexed by ID for the lookups below.
			WarFieldRouteNodeMaster warFieldRouteNodeMaster = (WarFieldRouteNodeMaster)HeapManager.Get(typeof(WarFieldRouteNodeMaster).ToString());
			List<WarFieldRouteNodeMasterEntry> routeNodeMasters = warFieldRouteNodeMaster.FindAllByWarFieldID(warFieldID);
			Dictionary<uint, WarFieldRouteNodeMasterEntry> warFieldRouteNodeMasterMap = new Dictionary<uint, WarFieldRouteNodeMasterEntry>();
			routeNodeMasters.ForEach(delegate(WarFieldRouteNodeMasterEntry nodeMaster)
			{
				// Dictionary.Add throws if two node entries share an ID.
				warFieldRouteNodeMasterMap.Add(nodeMaster.ID, nodeMaster);
			});
			WarFieldRouteEdgeMaster warFieldRouteEdgeMaster = (WarFieldRouteEdgeMaster)HeapManager.Get(typeof(WarFieldRouteEdgeMaster).ToString());
			List<WarFieldRouteEdgeMasterEntry> routeEdgeMasters = warFieldRouteEdgeMaster.FindAllByWarFieldID(warFieldID);
			// Logs each node and edge entry.
			routeNodeMasters.ForEach(delegate(WarFieldRouteNodeMasterEntry each)
			{
				global::Debug.Log(each.ToString());
			});
			routeEdgeMasters.ForEach(delegate(WarFieldRouteEdgeMasterEntry each)
			{
				global::Debug.Log(each.ToString());
			});
			HashSet<uint> areaNodeIDSet = new HashSet<uint>();
			Dictionary<uint, WarFieldRouteEdgeMasterEntry> successiveEdgeByStartNodeID = new Dictionary<uint, WarFieldRouteEdgeMasterEntry>();
			warFieldAreaMasters.ForEach(delegate(WarFieldAreaMasterEntry warFieldAreaMaster)
			{
				// Nodes referenced by an area are where routes begin and end.
				areaNodeIDSet.Add(warFieldAreaMaster.RouteNodeID);
			});
			routeEdgeMasters.ForEach(delegate(WarFieldRouteEdgeMasterEntry warFieldRouteEdgeMaster)
			{
				// Only edges leaving a non-area node become successors, and when a start node
				// repeats, the first edge in master order is kept.
				if (!areaNodeIDSet.Contains(warFieldRouteEdgeMaster.StartNodeID) && !successiveEdgeByStartNodeID.ContainsKey(warFieldRouteEdgeMaster.StartNodeID))
				{
					successiveEdgeByStartNodeID.Add(warFieldRouteEdgeMaster.StartNodeID, warFieldRouteEdgeMaster);
				}
			});
			// The set holds lists by reference, so every chain found is kept even if two have the
			// same contents.
			HashSet<List<WarFieldRouteEdgeMasterEntry>> routeEdgesSet = new HashSet<List<WarFieldRouteEdgeMasterEntry>>();
			routeEdgeMasters.ForEach(delegate(WarFieldRouteEdgeMasterEntry warFieldRouteEdgeMaster)
			{
				// A route starts at every edge leaving an area node. With area nodes 1 and 4 and
				// edges 1 to 2, 2 to 3 and 3 to 4, the edge 1 to 2 starts a chain that follows the
				// other two, giving one route of three edges.
				if (areaNodeIDSet.Contains(warFieldRouteEdgeMaster.StartNodeID))
				{
					List<WarFieldRouteEdgeMasterEntry> routeEdgeMastersList = this.GetRouteEdgeMasters(warFieldRouteEdgeMaster, successiveEdgeByStartNodeID);
					routeEdgesSet.Add(routeEdgeMastersList);
				}
			});
			List<Route> routes = new List<Route>();
			Dictionary<uint, Node> nodeByID = new Dictionary<uint, Node>();
			using (HashSet<List<WarFieldRouteEdgeMasterEntry>>.Enumerator routeEdgesEnumerator = routeEdgesSet.GetEnumerator())
			{
				while (routeEdgesEnumerator.MoveNext())
				{
					List<WarFieldRouteEdgeMasterEntry> routeEdgeMastersSet = routeEdgesEnumerator.Current;
					List<Edge> edges = new List<Edge>();
					routeEdgeMastersSet.ForEach(delegate(WarFieldRouteEdgeMasterEntry edgeMaster)
					{
						// An edge that points at a node missing from the node master stops the
						// whole build with an exception.
						if (!warFieldRouteNodeMasterMap.ContainsKey(edgeMaster.StartNodeID))
						{
							string message = string.Format("WarFieldRouteNode:{0} at StartNodeID of WarFieldRouteEdgeMasterEntry:{1} not exists", edgeMaster.StartNodeID, edgeMaster.ID);
							throw new Exception(message);
						}
						if (!warFieldRouteNodeMasterMap.ContainsKey(edgeMaster.EndNodeID))
						{
							string message = string.Format("WarFieldRouteNode:{0} at EndNodeID of WarFieldRouteEdgeMasterEntry:{1} not exists", edgeMaster.EndNodeID, edgeMaster.ID);
							throw new Exception(message);
						}
						WarFieldRouteNodeMasterEntry startNodeMaster = warFieldRouteNodeMasterMap[edgeMaster.StartNodeID];
						WarFieldRouteNodeMasterEntry endNodeMaster = warFieldRouteNodeMasterMap[edgeMaster.EndNodeID];
						// A node is created only the first time it is seen, so routes that meet at
						// a node share one Node component.
						if (!nodeByID.ContainsKey(startNodeMaster.ID))
						{
							GameObject startNodeGameObject = null;
							if (areaNodeIDSet.Contains(startNodeMaster.ID))
							{
								startNodeGameObject = UnityEngine.Object.Instantiate<GameObject>(this.areaPrefab);
							}
							else
							{
								startNodeGameObject = new GameObject();
							}
							startNodeGameObject.transform.parent = rootGameObject.transform;
							Node node = startNodeGameObject.AddComponent<Node>();
							node.Initialize(startNodeMaster);
							nodeByID.Add(startNodeMaster.ID, node);
						}
						if (!nodeByID.ContainsKey(endNodeMaster.ID))
						{
							GameObject endNodeGameObject = null;
							if (areaNodeIDSet.Contains(endNodeMaster.ID))
							{
								endNodeGameObject = UnityEngine.Object.Instantiate<GameObject>(this.areaPrefab);
							}
							else
							{
								endNodeGameObject = new GameObject();
							}
							endNodeGameObject.transform.parent = rootGameObject.transform;
							Node node = endNodeGameObject.AddComponent<Node>();
							node.Initialize(endNodeMaster);
							nodeByID.Add(endNodeMaster.ID, node);
						}
						Node startNode = nodeByID[startNodeMaster.ID];
						Node endNode = nodeByID[endNodeMaster.ID];
						// Edges are first placed under the root and are reparented to their route
						// once the route object exists.
						GameObject edgeGameObject = new GameObject(string.Format("Edge_{0}", edgeMaster.ID));
						edgeGameObject.transform.parent = rootGameObject.transform;
						Edge edge = edgeGameObject.AddComponent<Edge>();
						edge.Initialize(edgeMaster, startNode, endNode);
						edges.Add(edge);
					});
					GameObject routeGameObject = UnityEngine.Object.Instantiate<GameObject>(this.routePrefab);
					// The route object is named after its first edge's ID, matching Route.ID.
					routeGameObject.name = string.Format("Route_{0}", edges[0].ID);
					routeGameObject.transform.parent = rootGameObject.transform;
					Route route = routeGameObject.AddComponent<Route>();
					route.Initialize(edges);
					edges.ForEach(delegate(Edge edge)
					{
						edge.gameObject.transform.parent = routeGameObject.transform;
					});
					routes.Add(route);
				}
			}
			return routes;
		}
		private List<WarFieldRouteEdgeMasterEntry> GetRouteEdgeMasters(WarFieldRouteEdgeMasterEntry routeEdgeMaster, Dictionary<uint, WarFieldRouteEdgeMasterEntry> routeEdgeByStartNodeID)
		{
			// Collects the given edge and then, recursively, the edge leaving its end node. Only
			// non-area start nodes are in the map, so the chain stops at the first area node or at
			// a node with no recorded successor.
			List<WarFieldRouteEdgeMasterEntry> routeEdgeMasters = new List<WarFieldRouteEdgeMasterEntry>
			{
				routeEdgeMaster
			};
			if (routeEdgeByStartNodeID.ContainsKey(routeEdgeMaster.EndNodeID))
			{
				WarFieldRouteEdgeMasterEntry nextRouteEdgeMaster = routeEdgeByStartNodeID[routeEdgeMaster.EndNodeID];
				List<WarFieldRouteEdgeMasterEntry> nextRouteEdgeMasters = this.GetRouteEdgeMasters(nextRouteEdgeMaster, routeEdgeByStartNodeID);
				routeEdgeMasters.AddRange(nextRouteEdgeMasters);
			}
			return routeEdgeMasters;
		}
	}
}
