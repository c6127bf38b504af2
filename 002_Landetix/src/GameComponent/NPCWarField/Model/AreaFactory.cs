/*
 * Builds the Area components of one war field from master data. Routes are created first and
 * indexed by the node IDs they start and end at, then each area is added as a component to the
 * GameObject of its route node. The areas are linked to their routes and returned sorted by node
 * position, lowest y first and ties by lowest x. Neighbour lists are not built here; that happens
 * in each area's PostInitialize.
 */
#pragma warning disable 0219,0414
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Graph;
using Landetix.Dao.MasterData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// エリアを作るファクトリクラス
	/// </summary>
	public class AreaFactory
	{
		public AreaFactory(GameObject areaPrefab, GameObject routePrefab)
		{
			this.areaPrefab = areaPrefab;
			this.routePrefab = routePrefab;
		}

		public List<Area> CreateAreas(GameObject rootGameObject, uint warFieldID)
		{
			WarFieldAreaMaster warFieldAreaMaster = (WarFieldAreaMaster)HeapManager.Get(typeof(WarFieldAreaMaster).ToString());
			List<WarFieldAreaMasterEntry> warFieldAreaMasters = warFieldAreaMaster.FindAllByWarFieldID(warFieldID);
			warFieldAreaMasters.ForEach((areaMaster) => { Debug.Log(areaMaster.ToString()); });

			// Both prefabs are only handed on to RouteFactory here.
			RouteFactory routeFactory = new RouteFactory(this.areaPrefab, this.routePrefab);
			List<Route> routes = routeFactory.CreateRoutes(rootGameObject, warFieldID, warFieldAreaMasters);

			/* StartNodeのIDをキーにして、Routeのリストを保持しておく */
			Dictionary<uint, List<Route>> routesByStartNodeID = new Dictionary<uint, List<Route>>();
			Dictionary<uint, List<Route>> routesByEndNodeID = new Dictionary<uint, List<Route>>();
			// A node can start or end several routes, so each key maps to a list kept in creation
			// order.
			routes.ForEach(
				(route) =>
				{
					if (!routesByStartNodeID.ContainsKey(route.StartNode.ID))
					{
						routesByStartNodeID.Add(route.StartNode.ID, new List<Route>());
					}
					routesByStartNodeID[route.StartNode.ID].Add(route);

					if (!routesByEndNodeID.ContainsKey(route.EndNode.ID))
					{
						routesByEndNodeID.Add(route.EndNode.ID, new List<Route>());
					}
					routesByEndNodeID[route.EndNode.ID].Add(route);
				}
			);

			/* Areaをインスタンス化する */
			List<Area> areas = new List<Area>();
			Dictionary<uint, Area> areaByRouteNodeID = new Dictionary<uint, Area>();
			warFieldAreaMasters.ForEach(
				(areaMaster) =>
				{
					uint routeNodeID = areaMaster.RouteNodeID;
					Node routeNode = null;

					// When a node both starts and ends routes, the node from the ending route
					// overwrites the one from the starting route; both carry the same node ID.
					List<Route> startingRoutes = null;
					if (routesByStartNodeID.ContainsKey(routeNodeID))
					{
						startingRoutes = routesByStartNodeID[routeNodeID];
						routeNode = startingRoutes[0].StartNode;
					}

					List<Route> endingRoutes = null;
					if (routesByEndNodeID.ContainsKey(routeNodeID))
					{
						endingRoutes = routesByEndNodeID[routeNodeID];
						routeNode = endingRoutes[0].EndNode;
					}

					// The Area component goes on the node's own GameObject, which is renamed Area_
					// plus the master ID; areaByRouteNodeID.Add throws if two area masters name
					// the same node.
					GameObject routenNodeObject = routeNode.gameObject;
					routenNodeObject.name = string.Format("Area_{0}", areaMaster.ID);
					Area area = routenNodeObject.AddComponent<Area>();
					area.Initialize(areaMaster, startingRoutes, endingRoutes);
					areas.Add(area);

					areaByRouteNodeID.Add(areaMaster.RouteNodeID, area);
				}
			);

			/* Areaを相互に繋げる */
			routes.ForEach(delegate(Route route)
			{
				// Both ends of every route must be nodes named by some area master, otherwise this
				// lookup throws KeyNotFoundException.
				Area startArea = areaByRouteNodeID[route.StartNode.ID];
				Area endArea = areaByRouteNodeID[route.EndNode.ID];
				route.PostInitialize(startArea, endArea);
			});

			/* Areaをソートする */
			areas.Sort(
				delegate(Area a, Area b)
				{
					Vector2 aPos = a.Position;
					Vector2 bPos = b.Position;
					// Example: positions (2,1), (0,3) and (1,1) come out as (1,1), (2,1), (0,3).
					if (aPos.y < bPos.y)
					{
						return -1;
					}
					else if (aPos.y > bPos.y)
					{
						return 1;
					}
					else
					{
						if (aPos.x < bPos.x)
						{
							return -1;
						}
						else if (aPos.x > bPos.x)
						{
							return 1;
						}
						else
						{
							return 0;
						}
					}
				}
			);

			return areas;
		}

		/// <summary>
		/// 仮想エリアプレハブ
		/// </summary>
		private GameObject areaPrefab;

		/// <summary>
		/// 経路プレハブ
		/// </summary>
		private GameObject routePrefab;
	}
}
