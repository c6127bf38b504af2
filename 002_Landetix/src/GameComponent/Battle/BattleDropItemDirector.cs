/*
 * Spawns loot pickups for a battle turn and later gathers them all, reporting per-grade counts to
 * the HUD. DropItemList keeps only item-type loot and starts a coroutine that places pickups one
 * at a time in a diagonal row; each placement raises TurnInfo's drop count and refills its display
 * wait time. WaitAndGatherDropItem must be given how many drops were reserved: its coroutine waits
 * until that many have been placed, the last wait time has run out and any capture cut scene has
 * ended, then fires the start callback and gathers. Gathering waits for every pickup to be ready,
 * closes and clears them, waits out the longest pick-up time, then fires the finish callback.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Battle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle {

/// <summary>
/// ドロップアイテムの管理を行うクラス
/// </summary>
public class BattleDropItemDirector : GameBehaviour
{
    /// <summary>ドロップアイテムのプレハブ</summary>
	[SerializeField]
	private List<BattleDropItem> prefabs;

    /// <summary>発生したドロップアイテムのリスト</summary>
    private List<BattleDropItem> dropItems = new List<BattleDropItem>();
	/// <summary>
	/// Per-turn state shared by the drop and gather coroutines: the drop count and wait time the
	/// gather waits on, and the started and finished flags it sets.
	/// </summary>
	public BattleDropItemInfo TurnInfo = new BattleDropItemInfo();
		
	/// <summary>
    /// アイテムのプレハブリストをセットする
    /// </summary>
    /// <param name="prefabs">アイテムのプレハブリスト</param>
	public void SetItemPrefabs(List<BattleDropItem> prefabs)
	{
		// Copies the list so later changes to the caller's list do not alter the prefab lookup.
		this.prefabs = new List<BattleDropItem>(prefabs);
	}

	/// <summary>
    /// ドロップしたアイテムを全て回収するまで待つ
    /// </summary>
    /// <param name="reservedItemCount">演出のために予約したアイテムの総数</param>
    /// <param name="startCallback">回収開始時に呼ばれるコールバック</param>
    /// <param name="finishCallback">演出終了時に呼ばれるコールバック</param>
	public void WaitAndGatherDropItem(int reservedItemCount, System.Action startCallback = null, System.Action finishCallback = null)
    {
        // TurnInfo is reset before the coroutine reads its drop count, wait time and flags.
        TurnInfo.Reset();
        StartCoroutine(GatherDropItem(reservedItemCount, startCallback, finishCallback));
	}
	private IEnumerator GatherDropItem(int reservedItemCount, System.Action startCallback = null, System.Action finishCallback = null)
    {
		// With nothing on the field and nothing reserved, both callbacks run straight away; since
		// no yield comes before them, they run inside StartCoroutine, before WaitAndGatherDropItem
		// returns.
		if (GetDroppedItemCount() > 0 || reservedItemCount > 0)
        {
			// Ends only after DropItemOne has been called reservedItemCount times; the wait time
			// keeps counting down meanwhile, so display time already spent is not waited again.
			while (TurnInfo.lootDroppedCount < reservedItemCount)
            {
				if (TurnInfo.lootDroppedWaitTime > 0.0f)
                {
                    TurnInfo.lootDroppedWaitTime -= Time.deltaTime;
				}
				yield return null;
			}

			// Each drop refills the wait time, so this waits out the display time of the last drop
			// placed.
			while (TurnInfo.lootDroppedWaitTime > 0.0f)
            {
                TurnInfo.lootDroppedWaitTime -= Time.deltaTime;
				yield return null;
			}

			// Gathering is held back while the cut scene shows a captured character, if a cut
			// scene exists.
			if (BattleCutScene.Instance != null)
            {
				while (BattleCutScene.Instance.IsShowingCaptureChara)
				{
					yield return null;
				}
			}

            TurnInfo.isStarted = true;
            if (null != startCallback)
            {
                startCallback();
            }

			GatherDroppedItemsAll(delegate()
            {
                TurnInfo.isFinished = true;
                if (null != finishCallback)
                {
                    finishCallback();
                }
			});
        }
        else
        {
            TurnInfo.isStarted = true;
            if (null != startCallback)
            {
                startCallback();
            }

            TurnInfo.isFinished = true;
            if (null != finishCallback)
            {
                finishCallback();
            }
        }

		yield break;
	}

	/// <summary>
    /// ドロップアイテムをリストで発生させる
    /// </summary>
    /// <param name="basePos">座標</param>
    /// <param name="dropList">ドロップアイテムのリスト</param>
    /// <param name="delay">ドロップを発生させる間に少しの待ち時間を設けたい場合に指定するディレイタイム</param>
	public void DropItemList(Vector3 basePos, List<BattleDropItemData> dropList, float delay = 0.0f)
    {
        // Only item-type loot gets a pickup; other loot types in dropList are skipped.
        List<BattleDropItemData> lootDropItemList = new List<BattleDropItemData>();

        foreach (BattleDropItemData dropItem in dropList)
        {
            if (dropItem.lootType == LootMasterEntry.LootType.Item)
            {
                lootDropItemList.Add(dropItem);
            }
        }

        StartCoroutine(DropItemListSub(basePos, lootDropItemList, delay));
	}

    /// <summary>ドロップアイテムを全て回収する</summary>
    private void GatherDroppedItemsAll(System.Action finishCallback = null)
    {
        StartCoroutine(GatherDropItemsAllSub(finishCallback));
    }
	
	private IEnumerator DropItemListSub(Vector3 basePos, List<BattleDropItemData> dropList, float delay = 0.0f)
    {
		dropList.Sort((BattleDropItemData a, BattleDropItemData b) => { return a.Comparer(b); });

		// Starting offsets centre the row on basePos: with 3 drops and an offset of 1, X starts at
		// -0.5 and Z at 1.0, and the steps below give X -0.5, 0, 0.5 and Z 1, 0, -1.
		float currentX = (dropList.Count - 1) * TurnInfo.LootDropWidthOffset * 0.5f * 0.5f * -1.0f;
		float currentZ = (dropList.Count - 1) * TurnInfo.LootDropWidthOffset * 0.5f;

		foreach(BattleDropItemData loot in dropList)
        {
			DropItemOne(basePos + new Vector3(currentX, 0.5f, currentZ), loot.lootGrade, delay);
			TurnInfo.lootDroppedWaitTime = TurnInfo.LootDroppedDispTime;

            currentZ -= TurnInfo.LootDropWidthOffset;
            currentX += TurnInfo.LootDropWidthOffset * 0.5f;
            // Drops are spread over time by LootDropInterval, waited through BattleTapSpeedupUtil.
            yield return BattleTapSpeedupUtil.WaitTime( TurnInfo.LootDropInterval );
		}
		
		yield break;
	}

    /// <summary>
    /// ドロップアイテムの数を取得
    /// </summary>
    /// <returns>ドロップアイテムの数</returns>
    private int GetDroppedItemCount()
    {
        return this.dropItems.Count;
    }
	
    /// <summary>1つアイテムを発生させる</summary>
	private void DropItemOne(Vector3 pos, LootMasterEntry.LootGrade lootGrade, float delay = 0.0f)
    {
		// The count is raised before the prefab lookup, so a drop with no matching prefab still
		// counts toward the total GatherDropItem waits for.
		TurnInfo.lootDroppedCount++;

		BattleDropItem usePrefab = prefabs.Find(x => x.lootGrade == lootGrade);

		if (usePrefab == null)
        {
            Debug.LogError (string.Format ("there is no drop item prefab [lootGrade:{0}]", lootGrade));
			return;
		}

		GameObject itemObject = GameObject.Instantiate (usePrefab.gameObject) as GameObject;
		if (itemObject == null) {
			Debug.LogError(string.Format("failed to instantiate [prefab:{0}] [lootGrade:{1}]", usePrefab, lootGrade));
		}
		
		if ( itemObject != null )
        {
            // Pickups are parented under the director and tracked in dropItems until gathered.
            itemObject.transform.parent = this.gameObject.transform;
			itemObject.transform.position = pos;
			
			BattleDropItem item = itemObject.GetComponent<BattleDropItem>();
			item.Initialize();
            item.appearDelay = delay;
			item.lootGrade = lootGrade;

			this.dropItems.Add(item);
		}
	}

    /// <summary>
    /// ドロップアイテムを全て吸い上げる
    /// </summary>
    /// <param name="finishCallback">終了時に呼ばれるコールバック</param>
	private IEnumerator GatherDropItemsAllSub(System.Action finishCallback)
    {
        bool closeEnd = false;
        // Polls once a frame until every tracked pickup reports IsReadyToClose; an empty list
        // passes at once, giving zero wait time and no HUD entries.
        while (closeEnd == false)
        {
            closeEnd = true;
            foreach (BattleDropItem item in this.dropItems)
            {
                if (false == item.IsReadyToClose)
                {
                    closeEnd = false;
                    break;
                }
            }

            if (closeEnd == false)
            {
                yield return null;
            }
        }

        float time = 0;
        int maxCount = 0;

        List<ItemDropCount> dropCountList = new List<ItemDropCount>();

		// Tallies pickups per grade, e.g. grades A, A, B give A:2 and B:1 with maxCount 2, and
		// keeps the longest PickUptime while closing each pickup.
		foreach(var x in this.dropItems)
        {
			ItemDropCount itemDropCount = dropCountList.Find(_x => (x.lootGrade == _x.lootGrade));
			if (itemDropCount != null)
            {
				++itemDropCount.dropCount;
			}
            else
            {
                itemDropCount = new ItemDropCount();
				itemDropCount.lootGrade = x.lootGrade;
				itemDropCount.dropCount = 1;
				dropCountList.Add(itemDropCount);
			}
			
            maxCount = Mathf.Max(itemDropCount.dropCount, maxCount);
			time = Mathf.Max(time, x.PickUptime);
			x.Close();
		}

		this.dropItems.Clear();
			

		// Waits the longest pick-up time before the HUD count-up is shown.
		yield return BattleTapSpeedupUtil.WaitTime(time);
		if (BattleHUD.Instance != null)
        {
			foreach(ItemDropCount x in dropCountList)
            {
				// Each grade's count is passed together with the largest count of any grade.
				BattleHUD.Instance.ShowDropCountUp(x.dropCount, maxCount, null);
            }
		}

        if (null != finishCallback)
        {
            finishCallback();
        }
	}
		
    /// <summary>
    /// Running tally of gathered pickups for one loot grade.
    /// </summary>
    private class ItemDropCount
    {
        public LootMasterEntry.LootGrade lootGrade;
        public int dropCount;
    }
};



}
