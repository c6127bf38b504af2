/*
 * Builds the war field's areas from master data. RouteFactory creates the routes first, and they
 * are indexed by start and end node ID. Each master's route node then becomes an Area when the
 * component is added to that node's GameObject. A second pass hands every route its start and end
 * Area through PostInitialize, so all areas must exist before that pass. The returned list is
 * sorted by position, y ascending and then x ascending.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.NPCWarField.Model.Graph;

namespace Landetix.GameComponent.WarField.Model {
	/// <summary>
	/// Keeps both prefabs only to hand them to RouteFactory inside CreateAreas.
	/// </summary>
	public class AreaFactory {
		
		// 戦場エリアのプレハブ
		private GameObject areaPrefab;
		
		// 移動ルートのプレハブ
		private GameObject routePrefab;
		
		/**
		 * コンストラクタ。
		 */
		public AreaFactory(GameObject areaPrefab, GameObject routePrefab) {
			this.areaPrefab = areaPrefab;
			this.routePrefab = routePrefab;
		}
		
		/**
		 * 戦場エリアを生成する。
		 * @param rootGameObject 生成する戦場エリアのシーン上でのルートオブジェクト
		 * @param warFieldID 戦場のID
		 * @param warFieldAreaMasters 戦場エリアのマスタデータリスト
		 */
		public List<Area> CreateAreas(GameObject rootGameObject, uint warFieldID, List<WarFieldAreaMasterEntry> warFieldAreaMasters) {
			
			// debug
			warFieldAreaMasters.ForEach(
				delegate(WarFieldAreaMasterEntry areaMaster) {
					Debug.Log(areaMaster.ToString());
				}
			);
			
			// まずルートを作成
			List<Route> routes = new RouteFactory(this.areaPrefab, this.routePrefab).CreateRoutes(rootGameObject, warFieldID, warFieldAreaMasters);
			
			// ルート開始ノードでルートリストをグループ化したディクショナリを作成
			Dictionary<uint, List<Route>> routesByStartNodeID = new Dictionary<uint, List<Route>>();
			
			// ルート終了ノードでルートリストをグループ化したディクショナリを作成
			Dictionary<uint, List<Route>> routesByEndNodeID = new Dictionary<uint, List<Route>>();
			
			// 作成したルートを振り分ける
			routes.ForEach(
				delegate (Route route) {
					// 開始ノードでルートをグルーピング
					if (!routesByStartNodeID.ContainsKey(route.StartNode.ID)) {
						routesByStartNodeID.Add(route.StartNode.ID, new List<Route>());
					}
					routesByStartNodeID[route.StartNode.ID].Add(route);

					// 終点ノードでルートをグルーピング
					if (!routesByEndNodeID.ContainsKey(route.EndNode.ID)) {
						routesByEndNodeID.Add(route.EndNode.ID, new List<Route>());
					}
					routesByEndNodeID[route.EndNode.ID].Add(route);
				}
			);
			
			// 戦場エリアリストを作成
			List<Area> areas = new List<Area>();
			
			// ルートノードから戦場エリアのフィールドへの参照マップを作成
			Dictionary<uint, Area> areaByRouteNodeID = new Dictionary<uint, Area>();
			
			// 戦場エリアを生成
			warFieldAreaMasters.ForEach(
				delegate (WarFieldAreaMasterEntry areaMaster) {
					
					// エリアのルートノードを取得
					uint routeNodeID = areaMaster.RouteNodeID;
					
					// エリアをくっつけるノードを取得し、そのノードを開始・終点としているルートも取得しておく
					Node areaNode = null;
					List<Route> nestArea = null;
					// A node that both starts and ends routes takes the end route's node, because
					// the second check overwrites areaNode. A RouteNodeID found in neither map
					// leaves areaNode null, and reading its gameObject then throws.
					if (routesByStartNodeID.ContainsKey(routeNodeID)) {
						nestArea = routesByStartNodeID[routeNodeID];
						areaNode = nestArea[0].StartNode;
					}
					List<Route> prevArea = null;
					if (routesByEndNodeID.ContainsKey(routeNodeID)) {
						prevArea = routesByEndNodeID[routeNodeID];	
						areaNode = prevArea[0].EndNode;
					}
					
					// エリアのノードをルートオブジェクトに修正
					GameObject areaObject = areaNode.gameObject;
					// The route node's object is renamed and becomes the Area itself, so no
					// separate area object is created.
					areaObject.name = string.Format("Area_{0}", areaMaster.ID);
					Area area = areaObject.AddComponent<Area>();
					
					// 戦場エリアを初期化
					area.Initialize(areaMaster, nestArea, prevArea);
					
					// 戦場エリアリストに追加
					areas.Add(area);
					
					// ルートノードから戦場エリアのフィールドへの参照マップに追加
					areaByRouteNodeID.Add(areaMaster.RouteNodeID, area);
				}
			);
			
			// 作成したルートを修正する
			routes.ForEach(
				delegate (Route route) {
					// Areaのインスタンスを取得
					Area startArea = areaByRouteNodeID[route.StartNode.ID];
					// Both lookups throw KeyNotFoundException if a route endpoint matches no
					// master's RouteNodeID.
					Area endArea = areaByRouteNodeID[route.EndNode.ID];
					
					// 後初期化処理を走らせる
					route.PostInitialize(startArea, endArea);
				}
			);
			
			// さらにソートする
			areas.Sort(
				delegate (Area a, Area b) {
					
					// 上で並んでいる子が先
					Vector2 aPos = a.Position;
					Vector2 bPos = b.Position;
					// Example: positions (3,1), (1,1), (0,2) sort to (1,1), (3,1), (0,2).
					// List.Sort is unstable, so areas at equal positions may come out in either
					// order.
					if (aPos.y < bPos.y) {
						return -1;
					} else if (aPos.y > bPos.y) {
						return +1;
					}
					
					// 左で並んでいる子が先
					if (aPos.x < bPos.x) {
						return -1;
					} else if (aPos.x > bPos.x) {
						return +1;
					}
					
					// どちらでもなければ同じ
					return 0;
				}
			);
			
			// 返却
			return areas;
		}
	}
}
