/*
 * Spawns and tracks the city's walking residents and carpenters. Initialize stores the navigation
 * system and city model, then spawns as many residents as the model reports, one per frame, at
 * random normal path nodes; AutoSpawnResident later tops the count up. Carpenters spawn at the
 * generation node nearest a building panel and are registered by destination node ID until
 * ReleaseCarpenter sends them home. Every spawned object is parented under this controller and is
 * given the navigation system.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.City;

namespace Landetix
{
	namespace GameComponent
	{
		namespace City
		{
	public class ResidentController : GameBehaviour {
		NavigationPathSystem navigationSystem;
		CityModel cityModel;

		string residentPrefabPath = "Prefabs/City/Residents/";
		string[] residentPrefabName = new string[]{ "Girl", "Merchant", "Traveller" };

		// 母屋建設中の大工リスト
		// <peaceBuildingId, ResidentsAI>
		Dictionary<int, ResidentsAI> carpenterList = new Dictionary<int, ResidentsAI>();

		public void AutoSpawnResident()
		{
			if (cityModel != null)
			{
				ResidentsAI[] residents = gameObject.GetComponentsInChildren<ResidentsAI>();
				// Counts every ResidentsAI under this object, carpenters included; e.g. a model
				// total of 10 with 7 children spawns 3, and a zero or negative difference spawns
				// none.
				int residentsCount = cityModel.GetCurrentResidentNum() - residents.Length;
				SpawnResident(residentsCount);
			}
		}

		public void Initialize(NavigationPathSystem navSystem, CityModel cityModel) {
			this.navigationSystem = navSystem;
			this.cityModel = cityModel;
			// Must run before the spawn methods; without a navigation system, no node is found and
			// nothing spawns.
			SpawnResident(cityModel.GetCurrentResidentNum());
		}

		ResidentsAI SpawnResidentCommon(GameObject prefab, ResidentsAI.Type residentType)
		{
			GameObject aiObject = GameObject.Instantiate(prefab) as GameObject;
			// Parenting under the controller is what lets AutoSpawnResident count existing
			// residents.
			aiObject.transform.parent = gameObject.transform;

			ResidentsAI ai = aiObject.GetComponent<ResidentsAI>();
			ai.NavSystem = navigationSystem;
			return ai;
		}

		void SpawnResident(int number)
		{
			StartCoroutine(SpawnResidentCoroutine(number));
		}

		System.Collections.IEnumerator SpawnResidentCoroutine(int number)
		{
			for (int i = 0; i < number; ++i)
			{
				PathNode startNode = GetRandomNormalNode();
				if (startNode == null)
				{
					// Stops the whole batch, not just this resident, when no node is available.
					yield break;
				}
				GameObject residentPrefab = Resources.Load<GameObject>(residentPrefabPath + residentPrefabName[UnityEngine.Random.Range(0, residentPrefabName.Length)]);
				ResidentsAI ai = SpawnResidentCommon(residentPrefab, ResidentsAI.Type.Resident);
				ai.gameObject.transform.position = startNode.gameObject.transform.position;
				yield return null;
			}
		}

		// 大工さんが作業場所へ移動するシチュ
		public void SpawnCarpenterToMoveForBuilding(int destinationNodeID, Vector3 panelPos) {
			// peaceBuildingがnodeIDを持っていないならば、その母屋は作業対象ではないので何もしない
			if (destinationNodeID != -1) {

				// 大工が生成される場所を検索
				PathNode generationNode = GetGenerationNode(panelPos);
				if (generationNode == null) {
					return;
				}

				GameObject residentPrefab = Resources.Load<GameObject>(residentPrefabPath + "Carpenter");
				ResidentsAI residentAI = SpawnResidentCommon(residentPrefab, ResidentsAI.Type.Carpenter);
				residentAI.gameObject.transform.position = generationNode.gameObject.transform.position;
				// The carpenter walks from the generation node to the node with the given ID; Find
				// returns null when no node has that ID.
				residentAI.ChangeToMoveForBuliding(generationNode, navigationSystem.AllNodeList.Find((PathNode pathNode) => { return pathNode.NodeID == destinationNodeID; }));
				// Dictionary.Add throws if a carpenter is already registered for this node ID, so
				// each node holds at most one until ReleaseCarpenter removes it.
				carpenterList.Add(destinationNodeID, residentAI);
			}
		}

		// 作業現場に大工が出現するシチュ。(移動シチュとは発生タイミングが異なるので関数を分けている)
		public void SpawnCarpenterToBulid(int destinationNodeID, Vector3 panelPos) {
			// peaceBuildingがnodeIDを持っていないならば、その母屋は作業対象ではないので何もしない
			if (destinationNodeID != -1) {

				// 大工が生成される場所を検索
				PathNode generationNode = GetGenerationNode(panelPos);
				if (generationNode == null) {
					return;
				}

				GameObject residentPrefab = Resources.Load<GameObject>(residentPrefabPath + "Carpenter");
				ResidentsAI residentAI = SpawnResidentCommon(residentPrefab, ResidentsAI.Type.Carpenter);
				PathNode node = navigationSystem.AllNodeList.Find((PathNode pathNode) => { return pathNode.NodeID == destinationNodeID; });
				// Unlike the moving variant, the carpenter appears directly at the work node and
				// starts building; the generation node is kept as its way home.
				residentAI.gameObject.transform.position = node.gameObject.transform.position;
				residentAI.ChangeToBuild(generationNode, node);
				carpenterList.Add(destinationNodeID, residentAI);
			}
		}

		PathNode GetRandomNormalNode()
		{
			if (navigationSystem == null)
			{
				return null;
			}

			int nodeCount = navigationSystem.NormalPathNodeList.Count;
			// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
			// Count-1.
			PathNode randomNode = navigationSystem.NormalPathNodeList[UnityEngine.Random.Range(0, nodeCount)];
			return randomNode;
		}

		// パネルの座標から、最も近い生成用Nodeを獲得する。
		PathNode GetGenerationNode(Vector3 pos)
		{
			if (navigationSystem == null)
			{
				return null;
			}

			Vector3 panelPos = pos;

			// route.jsonにて設計された座標と1.5/32 = 約0.047ずれがあるので矯正。
			panelPos.z = CityController.GetFixedPosZ(panelPos.y);

			PathNode generationNode = null;
			// minDistance starts at float.MaxValue, whose square overflows to infinity, so the
			// first node always qualifies; each later node must be strictly closer.
			float minDistance = float.MaxValue;

			List<PathNode> generationNodeList = navigationSystem.GenerationNodeList;
			for (int i = 0; i < generationNodeList.Count; ++i)
			{
				Vector3 diff = panelPos - generationNodeList[i].gameObject.transform.position;
	
				if (diff.sqrMagnitude < minDistance * minDistance)
				{
					generationNode = generationNodeList[i];
					minDistance = diff.magnitude;
				}
			}

			return generationNode;
		}

		// 改築完了時に大工を帰らせる
		public void ReleaseCarpenter(int destinationNodeID) {
			if (!carpenterList.ContainsKey (destinationNodeID)) {
				return;
			}

			carpenterList[destinationNodeID].ChangeToGoHome ();
			// Removing the entry lets the same node ID take a new carpenter.
			carpenterList.Remove (destinationNodeID);
		}
	}
}
}
}
