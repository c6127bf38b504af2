/*
 * Pools aura pickups and hands them out to friendly squads. CreateDropAura spawns num /
 * PerDropCount auras, capped at 100, taking them from a stack cache or the prefab, blows them off
 * and records them in droppedAuras. RestartGatherDroppedAura replaces gatherInfo and starts a
 * coroutine that waits until the reserved number of drop events has happened and gathering is not
 * paused. StartGather then splits the auras among squads in proportion to their aura counts and
 * flies each one. A shared callback returns each arriving aura to the cache and fires the finish
 * action once every launched aura has arrived.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	public class BattleDropAuraDirector : GameBehaviour
	{
		/// <summary>
		/// Pairs a pooled aura component with whether a friendly unit dropped it.
		/// </summary>
		private class OneDroppedAura
		{
			public BattleDropAura instance;
			public bool isDroppedFromFriend;
		}
		
		private class GatherTargetInfo
		{
			private const float seEffectPlayInterval = 0.1f;

			public GameObject go;
			public int addCount;
			public int gatherCount;
			/// <summary>
			/// A value of -1 marks "never played"; any value at or below zero counts as the first
			/// call. Example: calls at 1.00, 1.05 and 1.12 return true, false, true.
			/// </summary>
			private float lastPlayEffectPlayTime = -1.0f;

			public GatherTargetInfo(GameObject targetGo)
			{
				go = targetGo;
				addCount = 0;
				gatherCount = 0;
				lastPlayEffectPlayTime = -1.0f;
			}

			public bool CheckPlayGetEffectAndSE(float currentTime)
			{
				if (lastPlayEffectPlayTime <= 0.0f) 
				{
					lastPlayEffectPlayTime = currentTime;
					return true;
				}
				var span = currentTime - lastPlayEffectPlayTime;
				if (span < seEffectPlayInterval)
				{
					return false;
				}
				lastPlayEffectPlayTime = currentTime;
				return true;
			}
		}
		
		private const int MaxDropCout = 100;
		private const float DropPosOffset = 0.5f;

		/// <summary>
		/// Stays 5 until SetAuraPrefab reads the config. Example: num 23 gives 4 auras; any num
		/// below PerDropCount gives none.
		/// </summary>
		private int PerDropCount = 5;	// 一撃のダメージと、1つ分のオーラドロップアイテムのHP減少値
		
		[SerializeField]
		private GameObject dropAuraPrefab;

		List<OneDroppedAura> droppedAuras = new List<OneDroppedAura>(); 
		BattleDropAuraGatherInfo gatherInfo = new BattleDropAuraGatherInfo(0);
		
		/// <summary>
		/// Stored objects are inactive and are reactivated when popped.
		/// </summary>
		private Stack<OneDroppedAura> droppedAuraCaches = new Stack<OneDroppedAura>();

		public void SetAuraPrefab(GameObject prefab)
		{
			dropAuraPrefab = prefab;
			DecidePerDropCount();
		}

		private void DecidePerDropCount()
		{
            PerDropCount = BattleGraphicsConfig.Instance.Config.SkillGaugePerDropAura;
		}

		public BattleDropAuraGatherInfo GatherInfo { get { return gatherInfo; } }

		public void PreLoadDropAura()
		{
			PreLoadDropAuraInternal(20);
		}
		
		/// <summary>
		/// All instances are created first and stored afterward; CreateOne pops from this cache, so
		/// storing inside the loop would hand the same object back each time.
		/// </summary>
		private void PreLoadDropAuraInternal(int preLoadCount)
		{
			var createdDroppedAuras = new List<OneDroppedAura>();
			
			for (var i = 0; i < preLoadCount; i++)
			{
				OneDroppedAura oneDroppedAura = CreateOne();
				
				if (oneDroppedAura != null)
				{
					createdDroppedAuras.Add(oneDroppedAura);
				}
			}
			
			foreach (OneDroppedAura da in createdDroppedAuras)
			{
				StoreDroppedAuraToCache(da);
			}
		}
		
		private OneDroppedAura LoadDroppedAuraFromCache()
		{
			if (droppedAuraCaches.Count > 0)
			{
				var dropAura = droppedAuraCaches.Pop();
				dropAura.instance.gameObject.SetActive(true);

				return dropAura;
			}
			
			return null;
		}
		
		private void StoreDroppedAuraToCache(OneDroppedAura droppedAura)
		{
			if (droppedAura != null && droppedAura.instance != null)
			{
				droppedAura.instance.gameObject.SetActive(false);
				droppedAuraCaches.Push(droppedAura);
			}
		}

		public void RestartGatherDroppedAura(int reservedDropTimes)
		{
			// Stopping by name matches the string-started coroutine at the end. Clearing
			// deactivates the auras, which also halts their flight coroutines.
			StopCoroutine("RestartGatherDroppedAuraSub");
			ClearAllDroppedAura();
			
			gatherInfo = new BattleDropAuraGatherInfo(reservedDropTimes);
			
			StartCoroutine("RestartGatherDroppedAuraSub");
		}
		
		private void ClearAllDroppedAura()
		{
			foreach (OneDroppedAura da in droppedAuras)
			{
				StoreDroppedAuraToCache(da);
			}
			
			droppedAuras.Clear();
		}

		private IEnumerator RestartGatherDroppedAuraSub()
		{
			// With a reserved count of 0 there is nothing to wait for, and the round completes at
			// once.
			if (gatherInfo.ReservedCount > 0)
			{
				// 撒かれたオーラが準備中のオーラをこえたら、回収を開始する
				while (!gatherInfo.IsDroppedAll)
				{
					yield return null;
				}
				// While SetStopGathering(true) is in effect, the start of the flight is held back.
				while (gatherInfo.IsStoppedGathering)
				{
					yield return null;
				}
				StartGather(() =>
				{
					gatherInfo.SetGatheringCompleted();
				});
			}
			else
			{
				gatherInfo.SetGatheringCompleted();
			}
		}

		public void CreateDropAura(Vector3 basePos, int num, bool isDroppedFromFriend)
		{
			// The drop event is counted even when num yields zero auras, so IsDroppedAll still
			// advances.
			gatherInfo.IncrementDroppedTimes();

			var count = num / PerDropCount;
			count = Mathf.Min(count, MaxDropCout);
			
			for (var i = 0; i < count; i++)
			{
				var dropped = CreateOne();
				if (dropped != null)
				{
					// The same random offset serves as the start position and the push direction,
					// so auras scatter outward from basePos.
					var pos = new Vector3(UnityEngine.Random.Range(-DropPosOffset, DropPosOffset), 1.0f, UnityEngine.Random.Range(-DropPosOffset, DropPosOffset));
					dropped.isDroppedFromFriend = isDroppedFromFriend;
					dropped.instance.BlowOff(basePos + pos, pos);

					droppedAuras.Add(dropped);
				}
			}
		}
		
		private OneDroppedAura CreateOne()
		{
			OneDroppedAura cachedDroppedAura = LoadDroppedAuraFromCache();
			
			if (cachedDroppedAura != null)
			{
				return cachedDroppedAura;
			}
			
			if (dropAuraPrefab != null)
			{
				var instance = UnityEngine.Object.Instantiate(dropAuraPrefab) as GameObject;
				
				if (instance != null)
				{
					// The render queue is adjusted only on fresh instances and only for
					// MeshRenderers; cached objects keep their earlier materials.
					if (BattleMainSceneRoot.Instance != null)
					{
						var renderers = instance.GetComponentsInChildren<Renderer>(true);
						foreach (var renderer in renderers)
						{
							if (renderer is MeshRenderer)
							{
								renderer.sharedMaterial = BattleMainSceneRoot.Instance.RenderQueueManager.GetSharedMaterialRenderQueue(renderer.sharedMaterial, RenderQueueManager.RenderQueue.GeometryLast);	
							}
						}
					}
					
					var aura = instance.GetComponent<BattleDropAura>();
					if (aura != null)
					{
						instance.transform.parent = gameObject.transform;
						
						return new OneDroppedAura()
						{
							instance = aura
						};
					}
					else
					{
						// A prefab without a BattleDropAura is discarded, and the caller receives
						// null.
						UnityEngine.Object.Destroy(instance);
						return null;
					}
				}
			}
			
			return null;
		}

		private void StartGather(Action finishCallback)
		{
			var gatherTargets = GetGatherTargets();

			// With nothing to move or nowhere to send it, leftovers are pooled and the round is
			// marked complete immediately.
			if (droppedAuras.Count == 0 || gatherTargets.Count == 0)
			{
				ClearAllDroppedAura();
				
				gatherInfo.SetGatheringCompleted();
				
				if (finishCallback != null) finishCallback();
				return;
			}

			// Example: 10 auras and squads holding 3 and 1 give a total of 4 and a scale of 2.5.
			// Truncation yields 7 and 2, and the missing 1 goes to the first target, giving 8 and
			// 2. The zero fallback keeps the division defined.
			int addCountAll = 0;
			gatherTargets.ForEach(x => { addCountAll += x.addCount; });
			if (addCountAll == 0)
			{
				addCountAll = droppedAuras.Count;
			}
			
			int scaledAddCountAll = 0;
			float addScale = (float) droppedAuras.Count / (float)addCountAll;
			gatherTargets.ForEach(x =>
			{
				x.addCount = (int)(x.addCount * addScale);
				scaledAddCountAll += x.addCount;
			});
			gatherTargets[0].addCount += droppedAuras.Count - scaledAddCountAll;
			
			// StartGatherSub passes a null UI camera, so each goal is targetOffset above the
			// squad's pawn.
			Camera gameCamera = BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.GetComponent<Camera>();
			StartGatherSub(gatherTargets, gameCamera, finishCallback);
		}
		
		private List<GatherTargetInfo> GetGatherTargets()
		{
			var gatherTargets = new List<GatherTargetInfo>();

			foreach (var squad in BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit.Squads)
			{
				// Only front-line, living squads with a general pawn and a positive aura count
				// qualify.
				if (!squad.Rear && !squad.IsCompletelyDestroyed() && squad.GeneralPawn != null && squad.UnitLife > 0)
				{			
					IBattleChara unit = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetCharaIF(squad.SquadIndex, Side.A);
		            if (unit != null && unit.GetAuraCount() > 0)
					{
						GatherTargetInfo gatherTargetInfo = new GatherTargetInfo(squad.GeneralPawn.gameObject);
						gatherTargetInfo.addCount = unit.GetAuraCount();
						gatherTargets.Add(gatherTargetInfo);
					}
				}
			}
			
			return gatherTargets;
		}
		
		/// <summary>
		/// Round-robin over targets, skipping those whose quota is used up. Example: quotas [0,2,0]
		/// from index 0 give 1. If every quota is 0, a full cycle returns currentIndex.
		/// </summary>
		private int GetNextTarget(List<GatherTargetInfo> targets, int currentIndex)
		{
			if (targets.Count == 0)
			{
				return currentIndex;
			}
			
			int candidateIndex = currentIndex;
			int checkCompensation = 0;
			while(true)
			{
				candidateIndex = (candidateIndex + 1) % targets.Count;
				if (targets[candidateIndex].addCount > 0)
				{
                    break;
				}
				
				checkCompensation++;
				if (checkCompensation >= targets.Count)
				{
					break;
				}
			}
			
			return candidateIndex;
		}
		
		
		
		private void StartGatherSub(List<GatherTargetInfo> targets, Camera inGameCamera, Action finishCallback)
		{
			int gatheredCount = 0;
			// The count is snapshotted because the callback shrinks droppedAuras as auras arrive.
			int checkDroppedCount = droppedAuras.Count;
			int currentTargetIndex = 0;

			Action<GameObject, BattleDropAura> callback = (GameObject targetGo, BattleDropAura battleAura) => 
			{
				var target = targets.Find(x => x.go == targetGo);
				
				if (target != null)
				{
					target.gatherCount++;

					var pawn = targetGo.GetComponent<BattlePawn>();
					if (pawn != null)
					{
						// The squad event fires only for the first aura a target receives.
						if (target.gatherCount == 1)
						{
							BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTakenSkillAura(pawn.OwnerSquad);
						}
						
						if (target.CheckPlayGetEffectAndSE(Time.time))
						{
							BattleSceneSingletonBase<BattleEffect>.Instance.EmitSkillAuraGetEffect(pawn.gameObject);
							BattleSoundUtil.PlaySE("BattleSkillCommonSE", "AuraGet");
						}
						
					}
				}

				OneDroppedAura oneDroppedAura = droppedAuras.Find(x => x.instance == battleAura);
				if (oneDroppedAura != null)
				{
					StoreDroppedAuraToCache(oneDroppedAura);
					
					droppedAuras.Remove(oneDroppedAura);
				}
				
				gatheredCount++;
				// Once the number of arrivals reaches the number launched, the finish action runs
				// and any remaining entries are pooled.
				if (gatheredCount >= checkDroppedCount)
				{
					if (finishCallback != null)
					{
						finishCallback();
					}
					
					ClearAllDroppedAura();
				}
			};
			
			// The loop runs over a copy because the callback removes entries from droppedAuras.
			List<OneDroppedAura> remainAurasTemp = new List<OneDroppedAura>(droppedAuras);
			foreach (OneDroppedAura oneDroppedAura in remainAurasTemp)
			{
				var destroyOnFinish = false;
				
				// Each aura gets a random 0–0.5 s start delay and is not destroyed, since the
				// callback pools it.
				oneDroppedAura.instance.StartMove(targets[currentTargetIndex].go, inGameCamera, null, callback, UnityEngine.Random.Range(0.0f, 0.5f), destroyOnFinish);
				
				// Example with quotas 8 and 2: targets are visited 0,1,0,1, and once target 1
				// reaches 0 the rest go to target 0.
				targets[currentTargetIndex].addCount -= 1;
				currentTargetIndex = GetNextTarget(targets, currentTargetIndex);
			}
		}
	}
}
