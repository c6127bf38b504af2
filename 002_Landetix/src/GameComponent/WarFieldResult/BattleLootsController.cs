/*
 * Builds and plays the reveal of battle loot on the result screen. Initialize stores the capture
 * and drop lists and merges them into one item list, capture items first. StartAnimation then runs
 * a coroutine that first lays out one grade box per item in a grid. It then fills the boxes one at
 * a time with an icon, a name, a sound and a particle effect, waiting between items. For capture
 * items, and for new character items, it also waits for a cut-in or a detail dialog to close.
 * EndAnimation fires once every item has been shown.
 */
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using static Landetix.Dao.MasterData.LootMasterEntry;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WorldMap;
using Landetix.Model.Character;
using Landetix.Model.Inventory;
using Landetix.Model.WarFieldResult;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.WarFieldResult;

namespace Landetix.GameComponent.WarFieldResult
{
	public class BattleLootsController : GameBehaviour
	{
		/// <summary>
		/// Cap for particle effects: ShowEffect counts every item, so only the first 12 revealed
		/// items get particles.
		/// </summary>
		private const int MAX_ITEMCOUNT = 12;

		[SerializeField]
		private GameObject offsetObject;

		[SerializeField]
		private GameObject itemBoxIconPrefab;

		[SerializeField]
		private GameObject itemIconPrefab;

		[SerializeField]
		private GameObject itemNamePrefab;

		[SerializeField]
		private GameObject characterDetailPrefab;

		[SerializeField]
		private GameObject captureCutinPrefab;

		[SerializeField]
		private GameObject itemDialogPrefab;

		[SerializeField]
		private GameObject dialogOffset;

		/// <summary>
		/// ShowEffect reads indexes 0, 1 and 2, so this list needs at least three entries.
		/// </summary>
		[SerializeField]
		private List<string> particlePrefabNames;

		[SerializeField]
		public UIButton CloseButton;

		/// <summary>
		/// Pause in seconds after each revealed item; GetDeltaTime shortens it while skipping.
		/// </summary>
		[SerializeField]
		private float deltaTime = 0.2f;

		/// <summary>
		/// Grid layout: items fill rows left to right, maxColumn per row, with rows going downward.
		/// </summary>
		[SerializeField]
		private int maxColumn = 5;

		[SerializeField]
		private float cellWidth = 135f;

		[SerializeField]
		private float cellHeight = 150f;

		private List<ILootResultViewModel> captureLootsViewModel;

		private List<ILootResultViewModel> dropLootsViewModel;

		private List<LootResultItemModel> totalLootsViewModel;

		private int cc;

		private SkipController skipController;

		private ListViewBaseStructure listViewBaseStructure;

		private int displayCount;

		/// <summary>
		/// Starts with an empty handler, so raising the event never needs a null check.
		/// </summary>
		public event Action EndAnimation = delegate
		{
		};

		public void Initialize(LootsResultViewModel lootsResultViewModel, SkipController skipController)
		{
			// Resetting this restarts the particle cap for a new reveal.
			displayCount = 0;
			// With a null result, both lists keep whatever they held before, and SetInit rebuilds
			// the merged list from them.
			if (lootsResultViewModel != null)
			{
				captureLootsViewModel = lootsResultViewModel.CaptureLootsViewModel;
				dropLootsViewModel = lootsResultViewModel.DropLootsViewModel;
			}
			this.skipController = skipController;
			listViewBaseStructure = GetComponent<ListViewBaseStructure>();
			SetInit();
		}

		public void StartAnimation()
		{
			StartCoroutine(StartAnimationIter());
		}

		public bool HasContents()
		{
			// Either list may be unset; only a set list is counted here.
			if (captureLootsViewModel != null && captureLootsViewModel.Count > 0)
			{
				return true;
			}
			if (dropLootsViewModel != null && dropLootsViewModel.Count > 0)
			{
				return true;
			}
			return false;
		}

		private void SetInit()
		{
			// Rebuilt from scratch on each call. Capture items go in before drop items, which
			// fixes the grid order, and items missing from both lists leave it empty.
			totalLootsViewModel = new List<LootResultItemModel>();
			if (captureLootsViewModel != null || dropLootsViewModel != null)
			{
				if (captureLootsViewModel != null)
				{
					foreach (ILootResultViewModel captureLoot in captureLootsViewModel)
					{
						totalLootsViewModel.Add(new LootResultItemModel(captureLoot));
					}
				}
				if (dropLootsViewModel != null)
				{
					foreach (ILootResultViewModel dropLoot in dropLootsViewModel)
					{
						totalLootsViewModel.Add(new LootResultItemModel(dropLoot));
					}
				}
			}
		}

		private IEnumerator StartAnimationIter()
		{
			if (listViewBaseStructure != null)
			{
				listViewBaseStructure.ResetPosition();
			}
			List<GameObject> iconList = new List<GameObject>();
			int count = 0;
			// Example with the defaults: item 7 gets x = 7 % 5 = 2 and y = 7 / 5 = 1, which places
			// it at (270, -150).
			foreach (LootResultItemModel item in totalLootsViewModel)
			{
				int x = count % maxColumn;
				int y = count / maxColumn;
				GameObject go = NGUITools.AddChild(offsetObject, itemBoxIconPrefab);
				go.transform.localPosition = new Vector3((float)x * cellWidth, (float)(-y) * cellHeight, 0f);
				ItemBoxIconController itemBoxIconController = go.GetComponent<ItemBoxIconController>();
				itemBoxIconController.SetGrade(item.Grade);
				iconList.Add(go);
				count++;
			}
			cc = 0;
			int j = 0;
			// Second pass. Boxes already exist for every item, and each one is now filled in turn.
			foreach (GameObject go in iconList)
			{
				GameObject itemIconObj = NGUITools.AddChild(go, itemIconPrefab);
				ItemIcon itemIcon = itemIconObj.GetComponent<ItemIcon>();
				// j walks totalLootsViewModel in step with iconList, which was built in the same
				// order, so box and item match.
				LootResultItemModel item = totalLootsViewModel[j];
				itemIcon.Initialize(item, ItemIcon.ShowType.Hided);
				itemIcon.SetAmount(item.Amount);
				itemIcon.SetScale(ItemIcon.ScaleType.Size90);
				itemIcon.characterItemIcon.SyncAttributeScale();
				GameObject itemNameObj = NGUITools.AddChild(go, itemNamePrefab);
				ItemNameController itemName = itemNameObj.GetComponent<ItemNameController>();
				itemName.SetName(item.ItemName);
				OpenSE(item);
				ShowEffect(go, item.LootResultViewModel);
				itemIcon.Open();
				itemName.Show();
				cc++;
				// With the defaults this waits 0.2 s per item, or 0.01 s while skipping.
				yield return new WaitForSeconds(GetDeltaTime());
				uint charID = item.CharacterID;
				// A capture item plays a character cut-in, and the reveal does not continue until
				// that object is destroyed.
				if (item.ViewType == LootViewType.Capture)
				{
					GameObject gg = NGUITools.AddChild(dialogOffset, captureCutinPrefab);
					CharacterCaptureCutinController captureController = gg.GetComponent<CharacterCaptureCutinController>();
					CharacterModel charModel = new CharacterBuilder().BuildByCharacterID(charID);
					captureController.Initialize(charModel);
					captureController.StartAnimation();
					// A destroyed Unity object compares equal to null, so this polls once per
					// frame until the cut-in removes itself.
					while (gg != null)
					{
						yield return 0;
					}
					cc = 0;
				}
				else if (item.LootResultViewModel.IsNew() && itemIcon.ItemModel.ItemType == InventoryItemType.Character)
				{
					// A newly obtained character item opens the character detail dialog instead,
					// and the reveal waits for it to close.
					GameObject gg = NGUITools.AddChild(dialogOffset, characterDetailPrefab);
					CharacterDetailController charDetailController = gg.GetComponent<CharacterDetailController>();
					CharacterModel charModel = new CharacterBuilder().BuildByCharacterID(charID);
					uint nFlag = 0u;
					charDetailController.Initialize(charModel, nFlag);
					while (gg != null)
					{
						yield return 0;
					}
					cc = 0;
				}
				j++;
			}
			this.EndAnimation();
			yield return 0;
		}

		private float GetDeltaTime()
		{
			// Example: with deltaTime 0.2, skipping gives 0.2 / 20 = 0.01 seconds.
			if (!skipController.IsSkipping())
			{
				return deltaTime;
			}
			return deltaTime / 20f;
		}

		private void OpenSE(IItem item)
		{
			// Money and Material play the normal pickup sound; every other item type plays the
			// important one.
			if (item.ItemType == InventoryItemType.Money || item.ItemType == InventoryItemType.Material)
			{
				Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "GetItem_Normal");
			}
			else
			{
				Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "GetItem_Important");
			}
		}

		private void ShowEffect(GameObject offset, ILootResultViewModel viewModel)
		{
			// Counted before the check, so the 13th call makes displayCount 13, which exceeds
			// MAX_ITEMCOUNT and shows no particles.
			displayCount++;
			if (CanShowingParticles())
			{
				// Character items get no particles at all.
				if (viewModel.ItemType != InventoryItemType.Character)
				{
					var lootGrade = viewModel.Grade;
					// Every non-character item gets the effect at index 2 first, then a grade
					// effect. Bronze and Silver both use index 0, Gold uses 1 and Platinum uses 2.
					ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[2]);
					if (lootGrade == LootGrade.Bronze)
					{
						ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[0]);
					}
					else if (lootGrade == LootGrade.Silver)
					{
						ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[0]);
					}
					else if (lootGrade == LootGrade.Gold)
					{
						ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[1]);
					}
					else if (lootGrade == LootGrade.Platinum)
					{
						ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[2]);
					}
				}
			}
		}

		private bool CanShowingParticles()
		{
			if (displayCount > MAX_ITEMCOUNT)
			{
				return false;
			}
			return true;
		}
	}
}
