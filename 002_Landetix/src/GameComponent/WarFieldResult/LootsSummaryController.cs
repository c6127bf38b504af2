/*
 * Reveals the loot boxes earned in a battle result one after another, then raises EndAnimation.
 * Initialize takes the clear, evaluation and luck-bonus lists from a LootsResultViewModel, along
 * with the SkipController that the result panels share, and shows or hides the luck panels by list
 * size. StartAnimation runs a coroutine that handles each slot in turn: it adds a copy of
 * preLootPrefab under the slot's offset object, sets the box sprite from the grade, fades it in,
 * plays a pickup sound, attaches a grade-dependent particle and then waits before the next slot.
 * The wait shrinks while the shared SkipController reports skipping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Model.WarFieldResult;

using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common;
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.WarFieldResult
{
	public class LootsSummaryController : GameBehaviour {

		[SerializeField]
		private GameObject clearLootsOffset;
		[SerializeField]
		private GameObject evaluationLootsOffset;
		[SerializeField]
		private GameObject luckLoots1Offset;
		[SerializeField]
		private GameObject luckLoots2Offset;

		[SerializeField]
		private GameObject preLootPrefab;

		/// <summary>
		/// Particle prefab names under Prefabs/Battle/Effects/UIEffect/: index 0 serves Wood and
		/// Iron, 1 serves Silver and 2 serves Gold, so Gold loot needs at least three entries.
		/// </summary>
		[SerializeField]
		private List<string> preLootParticlePrefabNames;

		/// <summary>
		/// Seconds between two revealed boxes; divided by 20 while skipping.
		/// </summary>
		[SerializeField]
		private float deltaTime = 0.2f;

		private IList<ILootResultViewModel> clearLootsViewModel;
		private IList<ILootResultViewModel> evaluationLootsViewModel;
		private IList<ILootResultViewModel> luckBonusLootsViewModel;

		private SkipController skipController;

		/// <summary>
		/// Starts with an empty handler so it can be raised without subscribers.
		/// </summary>
		public event System.Action EndAnimation = () => {;};
		
		public void Initialize(LootsResultViewModel lootsResultViewModel, SkipController skipController)
		{
			this.clearLootsViewModel = lootsResultViewModel.ClearLootsViewModel;
			this.evaluationLootsViewModel = lootsResultViewModel.EvaluationLootsViewModel;
			this.luckBonusLootsViewModel = lootsResultViewModel.LuckBonusLootsViewModel;
			this.skipController = skipController;

			SetValues();
		}

		public void StartAnimation()
		{
			StartCoroutine(ShowAnimationIter());
		}

		/// <summary>
		/// The luck panels are the parents of the two luck offsets; one bonus entry shows only the
		/// first panel, and two or more show both. A null list leaves both panels as they were set
		/// in the scene.
		/// </summary>
		private void SetValues()
		{
			GameObject luckPanel = luckLoots1Offset.transform.parent.gameObject;
			GameObject luckPanel2 = luckLoots2Offset.transform.parent.gameObject;
			if (luckBonusLootsViewModel != null)
			{
				int count = luckBonusLootsViewModel.Count;
				if (count >= 1)
				{
					luckPanel.SetActive(true);
				}
				else
				{
					luckPanel.SetActive(false);
				}
				
				if (count >= 2)
				{
					luckPanel2.SetActive(true);
				}
				else
				{
					luckPanel2.SetActive(false);
				}
			}
		}

		/// <summary>
		/// The clear and evaluation groups each reveal only their first entry, and the luck group
		/// at most its first two; an empty group adds nothing and costs no wait.
		/// </summary>
		private IEnumerator ShowAnimationIter()
		{
			{
				int count = clearLootsViewModel.Count;
				if (count != 0)
				{
					GameObject go = NGUITools.AddChild(clearLootsOffset, preLootPrefab);
					ItemBoxIconController icon = go.GetComponent<ItemBoxIconController>();
					icon.SetGrade(clearLootsViewModel[0].Grade);
					icon.Show();
					OpenSE(clearLootsViewModel[0]);
					ShowEffect(go, clearLootsViewModel[0]);
					yield return new WaitForSeconds(GetDeltaTime());
				}
			}

			{
				int count = evaluationLootsViewModel.Count;
				if (count != 0)
				{
					GameObject go = NGUITools.AddChild(evaluationLootsOffset, preLootPrefab);
					ItemBoxIconController icon = go.GetComponent<ItemBoxIconController>();
					icon.SetGrade(evaluationLootsViewModel[0].Grade);
					icon.Show();
					OpenSE(evaluationLootsViewModel[0]);
					ShowEffect(go, evaluationLootsViewModel[0]);
					yield return new WaitForSeconds(GetDeltaTime());
				}
			}

			{
				int count = luckBonusLootsViewModel.Count;
				if (count >= 1)
				{
					GameObject go = NGUITools.AddChild(luckLoots1Offset, preLootPrefab);
					ItemBoxIconController icon = go.GetComponent<ItemBoxIconController>();
					icon.SetGrade(luckBonusLootsViewModel[0].Grade);
					icon.Show();
					OpenSE(luckBonusLootsViewModel[0]);
					ShowEffect(go, luckBonusLootsViewModel[0]);
					yield return new WaitForSeconds(GetDeltaTime());
				}
				if (count >= 2)
				{
					GameObject go = NGUITools.AddChild(luckLoots2Offset, preLootPrefab);
					ItemBoxIconController icon = go.GetComponent<ItemBoxIconController>();
					icon.SetGrade(luckBonusLootsViewModel[1].Grade);
					icon.Show();
					OpenSE(luckBonusLootsViewModel[1]);
					ShowEffect(go, luckBonusLootsViewModel[1]);
					yield return new WaitForSeconds(GetDeltaTime());
				}
			}
						
			EndAnimation();

			yield return 0;
		}

		/// <summary>
		/// With the default 0.2 s, skipping gives 0.2 / 20 = 0.01 s per box.
		/// </summary>
		float GetDeltaTime()
		{
			if (skipController.IsSkipping())
			{
				return deltaTime / 20f;
			}

			return deltaTime;
		}

		/// <summary>
		/// Money and Material pickups get the normal cue; every other item type gets the important
		/// cue.
		/// </summary>
		private void OpenSE(ILootResultViewModel item) {
			if (item.ItemType == InventoryItemType.Money || item.ItemType == InventoryItemType.Material)
			{
				Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.Play("CommonEffortSE", "GetItem_Normal");
				
			}
			else
			{
				Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.Play("CommonEffortSE", "GetItem_Important");
			}
		}

		private void ShowEffect(GameObject offset, ILootResultViewModel viewModel)
		{
			LootMasterEntry.LootGrade grade = viewModel.Grade;
			if (grade == LootMasterEntry.LootGrade.Wood)
			{
				ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + preLootParticlePrefabNames[0]);
			}
			else if (grade == LootMasterEntry.LootGrade.Iron)
			{
				ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + preLootParticlePrefabNames[0]);		
			}
			else if (grade == LootMasterEntry.LootGrade.Silver)
			{
				ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + preLootParticlePrefabNames[1]);	
			}
			else if (grade == LootMasterEntry.LootGrade.Gold)
			{
				ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + preLootParticlePrefabNames[2]);	
			}
		}

	}
}
