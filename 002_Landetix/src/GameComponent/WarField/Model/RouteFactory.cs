/*
 * Builds the scene objects for a war field's route graph from master data. Node and edge entries
 * are loaded by war field ID, and the edges are chained into routes that each begin at an area
 * node. Each route becomes a Route object whose Edge children link Node objects that are shared
 * between routes. CreateRoutes does all the work and calls the recursive GetRouteEdgeMasters to
 * walk each chain. The two prefabs from the constructor are the only state kept between calls, so
 * a second call for the same field builds a second, separate graph.
 */
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.NPCWarField.Model.Graph;

namespace Landetix.GameComponent.WarField.Model
{
	public class RouteFactory
	{
		public RouteFactory(GameObject areaPrefab, GameObject routePrefab)
		{
			this.areaPrefab = areaPrefab;
			this.routePrefab = routePrefab;
		}
		
		public List<Route> CreateRoutes(GameObject rootGameObject, uint warFieldID, List<WarFieldAreaMasterEntry> warFieldAreaMasters)
		{
			// 指定した戦場のルートノードを取得
			var warFieldRouteNodeMaster = (WarFieldRouteNodeMaster)HeapManager.Get(typeof(WarFieldRouteNodeMaster).ToString());
			// Both masters are read from HeapManager by their type name and cast at once, so this
			// method relies on both already being registered there.
			var warFieldRouteNodeMasters = warFieldRouteNodeMaster.FindAllByWarFieldID(warFieldID);
		
			// IDを基準としたルートノードのマップ、後の処理で展開
			var warFieldRouteNodeMasterMap = new Dictionary<uint, WarFieldRouteNodeMasterEntry>();
			warFieldRouteNodeMasters.ForEach((nodeMaster) =>
			{
				// Dictionary.Add throws on a repeated key, so node IDs must be unique within one
				// war field.
				warFieldRouteNodeMasterMap.Add(nodeMaster.ID, nodeMaster);
			});
		
			// 指定した戦場のルートエッジを取得
			var warFieldRouteEdgeMaster = (WarFieldRouteEdgeMaster)HeapManager.Get(typeof(WarFieldRouteEdgeMaster).ToString());
			var warFieldRouteEdgeMasters = warFieldRouteEdgeMaster.FindAllByWarFieldID(warFieldID);
		
			warFieldRouteNodeMasters.ForEach((each) => Debug.Log(each.ToString()));
			warFieldRouteEdgeMasters.ForEach((each) => Debug.Log(each.ToString()));
		
			// エリアIDを集める、あとの処理でケア
			var areaNodeIDSet = new HashSet<uint>();
		
			// IDを基準に連続しているエッジを展開
			var successiveEdgeByStartNodeID = new Dictionary<uint, WarFieldRouteEdgeMasterEntry>();
		
			warFieldAreaMasters.ForEach((WarFieldAreaMasterEntry warFieldAreaMaster) => 
			{
				// エリアIDを集める
				areaNodeIDSet.Add(warFieldAreaMaster.RouteNodeID);
			});
		
			// Only edges leaving a non-area node are indexed, keyed by start node. If several
			// edges leave the same such node, only the first in master order is kept, so a route
			// never branches. Area nodes get no entry, which is what stops a chain when it reaches
			// an area.
			warFieldRouteEdgeMasters.ForEach((WarFieldRouteEdgeMasterEntry warFieldRouteEdgeMaster) => 
			{
				// エリア以外は連続しているもの
				if (!areaNodeIDSet.Contains(warFieldRouteEdgeMaster.StartNodeID) && 
					!successiveEdgeByStartNodeID.ContainsKey(warFieldRouteEdgeMaster.StartNodeID))
				{
					successiveEdgeByStartNodeID.Add(warFieldRouteEdgeMaster.StartNodeID, warFieldRouteEdgeMaster);
				}
			});
		
			// エリアIDから始まるエッジかすべてのエリアが走査され終わるまで、それをエリアから始まるルートとして走査
			var routeEdgesSet = new HashSet<List<WarFieldRouteEdgeMasterEntry>>();
			// Every edge leaving an area node starts its own route. With areas on nodes 1 and 4
			// and edges A(1→2), B(2→3), C(3→4), the index holds {2:B, 3:C}. Walking from A gives
			// [A, B, C] and stops because node 4 is an area with no entry.
			warFieldRouteEdgeMasters.ForEach((WarFieldRouteEdgeMasterEntry warFieldRouteEdgeMaster) =>
			{
				if (areaNodeIDSet.Contains(warFieldRouteEdgeMaster.StartNodeID))
				{
					var routeEdgeMasters = GetRouteEdgeMasters(warFieldRouteEdgeMaster, successiveEdgeByStartNodeID);
					// Each chain is a new list, and the set compares lists by reference, so two
					// chains holding the same edges are both kept.
					routeEdgesSet.Add(routeEdgeMasters);
				}
			});
		
			// 実際のルート構成要素作成開始
			var routes = new List< Route>();
			// Nodes are cached by ID across all routes, so an area node reached by several routes
			// gets a single GameObject and Node.
			var nodeByID = new Dictionary<uint, Node>();
		
			// ルートエッジの配列を走査
			foreach (var routeEdgeEntries in routeEdgesSet)
			{
				var edges = new List<Edge>();
				routeEdgeEntries.ForEach((WarFieldRouteEdgeMasterEntry edgeMaster) =>
				{
					// キーが記録されていない場合例外を投げる
					if (!warFieldRouteNodeMasterMap.ContainsKey(edgeMaster.StartNodeID))
					{
						var message = string.Format(
							"WarFieldRouteNode:{0} at StartNodeID of WarFieldRouteEdgeMasterEntry:{1} not exists",
							edgeMaster.StartNodeID, edgeMaster.ID);
						throw new System.Exception(message);
					}
		
					// キーが記録されていない場合例外を投げる
					if (!warFieldRouteNodeMasterMap.ContainsKey(edgeMaster.EndNodeID))
					{
						var message = string.Format(
							"WarFieldRouteNode:{0} at EndNodeID of WarFieldRouteEdgeMasterEntry:{1} not exists", 
							edgeMaster.EndNodeID, edgeMaster.ID);
						throw new System.Exception(message);
					}
							
					// 通常のノードアクセス設定
					var startNodeMaster = warFieldRouteNodeMasterMap[edgeMaster.StartNodeID];
					var endNodeMaster = warFieldRouteNodeMasterMap[edgeMaster.EndNodeID];	
				
					// 開始ノードの作成
					if (!nodeByID.ContainsKey(startNodeMaster.ID))
					{
						// エリアノードはエリア用のゲームオブジェクトを生成
						GameObject startNodeGameObject = null;
						// Area nodes get a copy of the area prefab; other nodes get an empty
						// GameObject that carries only the Node component.
						if (areaNodeIDSet.Contains(startNodeMaster.ID))
						{
							startNodeGameObject = Object.Instantiate(areaPrefab) as GameObject;
						}
						else
						{
							startNodeGameObject = new GameObject();
						}
				
						startNodeGameObject.transform.parent = rootGameObject.transform;
						var startNode = startNodeGameObject.AddComponent<Node>();
						startNode.Initialize(startNodeMaster);
					
						nodeByID.Add(startNodeMaster.ID, startNode);
					}
				
					// 終了ノードの作成
					if (!nodeByID.ContainsKey(endNodeMaster.ID))
					{
						// エリアノードはエリア用のゲームオブジェクトを生成
						GameObject endNodeGameObject = null;
						if (areaNodeIDSet.Contains(endNodeMaster.ID))
						{
							endNodeGameObject = Object.Instantiate(areaPrefab) as GameObject;
						}
						else
						{
							endNodeGameObject = new GameObject();
						}
				
						endNodeGameObject.transform.parent = rootGameObject.transform;
						var endNode = endNodeGameObject.AddComponent<Node>();
						endNode.Initialize(endNodeMaster);
					
						nodeByID.Add(endNodeMaster.ID, endNode);
					}
				
					var startNodeOfEdge = nodeByID[startNodeMaster.ID];
					var endNodeOfEdge = nodeByID[endNodeMaster.ID];
				
					var edgeGameObject = new GameObject(string.Format("Edge_{0}", edgeMaster.ID));
					// Edges are parented to the root first and are moved under their route once
					// the route object exists.
					edgeGameObject.transform.parent = rootGameObject.transform;
				
					var edge = edgeGameObject.AddComponent<Edge>();
					edge.Initialize(edgeMaster, startNodeOfEdge, endNodeOfEdge);
				
					edges.Add(edge);
				});
			
				var routeGameObject = Object.Instantiate(routePrefab) as GameObject;
				// edges cannot be empty here because every chain starts with its area edge, so the
				// route is named after the first edge's ID.
				routeGameObject.name = string.Format("Route_{0}", edges[0].ID);
				routeGameObject.transform.parent = rootGameObject.transform;
			
				var route = routeGameObject.AddComponent<Route>();
				// The edges arrive in chain order, starting from the edge that leaves the area.
				route.Initialize(edges);
			
				// ルートゲームオブジェクトを親として再定義
				edges.ForEach((Edge edge) =>
				{
					edge.gameObject.transform.parent = routeGameObject.transform;
				});			
			
				routes.Add(route);				
			}
		
			return routes;
		}
		
		// ルートを構成するエッジを抽出する
		private List<WarFieldRouteEdgeMasterEntry> GetRouteEdgeMasters(WarFieldRouteEdgeMasterEntry routeEdgeMaster, Dictionary<uint, WarFieldRouteEdgeMasterEntry> routeEdgeByStartNodeID)
		{	
			// 指定のルートから
			var entries = new List<WarFieldRouteEdgeMasterEntry>(){ routeEdgeMaster };
			
			// Returns the given edge followed, recursively, by the edge indexed under its end
			// node. It stops when the end node has no entry, either because it is an area node or
			// because no further edge leaves it. The recursion depth equals the route length.
			if (routeEdgeByStartNodeID.ContainsKey(routeEdgeMaster.EndNodeID))
			{
				// Nextルート
				var nextRouteEdgeMaster = routeEdgeByStartNodeID[routeEdgeMaster.EndNodeID];
			
				// 再起的に取得
				var nextEntries = GetRouteEdgeMasters(nextRouteEdgeMaster, routeEdgeByStartNodeID);
				
				entries.AddRange(nextEntries);
			}
			
			return entries;
		}
		
		private GameObject areaPrefab;
		private GameObject routePrefab;
	}	
}
