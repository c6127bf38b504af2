/*
 * Settles the continue items a war field session used. After a battle it reads the session
 * statistics and makes sure RecoverEmptyLife and ExtendRound inventory entries exist, buying them
 * from the shop when none are found. It then calls HeapManager.UpdateDirtyDao with those inventory
 * IDs. Control runs as chained coroutines and callbacks: FinalizePurchase → RetrieveOrPurchase →
 * paged RetrieveInventoriesRoutine → optional shop purchases → ClearPurchasedInventories →
 * ClearInventoriesRoutine. RetrieveOrPurchase stores the collected IDs and per-name counts in
 * fields that SendLog reads and ClearPurchasedInventories resets, so retrieval must finish before
 * clearing.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.HadoopLogs;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.Scenario;
using Landetix.Model.Shop;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.WarField.Model
{
  public class Purchase : ModelBase
  {
    private static string recoverEmptyLifeInventoryName = "RecoverEmptyLife";
    /// <summary>
    /// IDs of every entry collected or bought by the last completed RetrieveOrPurchase; null before
    /// it completes and after ClearPurchasedInventories.
    /// </summary>
    private List<int> inventoryIDs;
    /// <summary>
    /// Summed ItemCount per item name from the same run; SendLog builds its usage logs from it.
    /// </summary>
    private Dictionary<string, uint> inventoryCountByName;
    private static string extendRoundInventoryName = "ExtendRound";
    /// <summary>
    /// Copied from the session in FinalizePurchase and used only in the usage logs.
    /// </summary>
    private uint warFieldID;
    /// <summary>
    /// Chooses the log purpose in SendLog; set in FinalizePurchase from the war field's scenario.
    /// </summary>
    private bool scenarioHasTimeLimitation;

    public void Initialize()
    {
    }

    public void FinalizePurchase(UserWarFieldSessionDataEntry userWarFieldSessionData, Action onSuccess, Action onRetrieveShopProductFail)
    {
      this.warFieldID = userWarFieldSessionData.WarFieldID;
      WarFieldMaster warFieldMaster = HeapManager.Get(typeof (WarFieldMaster).ToString()) as WarFieldMaster;
      WarFieldMasterEntry entry = warFieldMaster.GetEntry(this.warFieldID.ToString()) as WarFieldMasterEntry;
      // Reset first so a missing master entry or a zero ScenarioID logs as BATTLE_SCENARIO.
      this.scenarioHasTimeLimitation = false;
      if (entry != null && entry.ScenarioID > 0U)
      {
        ScenarioModel scenarioModel = new ScenarioModelBuilder().BuildByScenarioID(entry.ScenarioID);
        this.scenarioHasTimeLimitation = scenarioModel.HasTimeLimitation();
      }
      UserWarFieldSessionDataEntry.StatisticData statistic = userWarFieldSessionData.Statistic;
      if (statistic == null)
      {
        Debug.Log((object) "No Statistic");
        // With nothing to redeem, clearing with null IDs still sends logs from any counts left in
        // the fields and updates dirty DAOs.
        this.StartCoroutine(this.ClearInventoriesRoutine((List<int>) null, onSuccess));
      }
      else
      {
        Debug.Log((object) ("Statistic: " + statistic.ToString()));
        // The two recover-life counters are merged into one RecoverEmptyLife amount, e.g. 1
        // without units alive plus 2 with units alive requests 3.
        if ((int) statistic.RecoverEmptyLifeWithoutUnitsAlive == 0 && (int) statistic.RecoverEmptyLifeWithUnitsAlive == 0 && (int) statistic.ExtendRound == 0)
        {
          Debug.Log((object) "No Continue");
          this.StartCoroutine(this.ClearInventoriesRoutine((List<int>) null, onSuccess));
        }
        else
          this.RetrieveOrPurchase((int) statistic.RecoverEmptyLifeWithoutUnitsAlive + (int) statistic.RecoverEmptyLifeWithUnitsAlive, (int) statistic.ExtendRound, (Action) (() =>
          {
            Debug.Log((object) "Finalize Continue");
            this.ClearPurchasedInventories((Action) (() =>
            {
              if (onSuccess == null)
                return;
              onSuccess();
            }));
          }), onRetrieveShopProductFail);
      }
    }

    /// <summary>
    /// Keys 6U and 7U mark the recover-life and extend-round requests in the private overload.
    /// Counts of zero or below are left out, and with both left out its filter accepts every
    /// inventory entry.
    /// </summary>
    public void RetrieveOrPurchase(int recoverEmptyLifeCount, int extendRoundCount, Action onSuccess, Action onRetrieveShopProductFail)
    {
      Dictionary<uint, int> amountByProductType = new Dictionary<uint, int>();
      if (recoverEmptyLifeCount > 0)
        amountByProductType.Add(6U, recoverEmptyLifeCount);
      if (extendRoundCount > 0)
        amountByProductType.Add(7U, extendRoundCount);
      this.RetrieveOrPurchase(amountByProductType, onSuccess, onRetrieveShopProductFail);
    }

    private void RetrieveOrPurchase(Dictionary<uint, int> amountByProductType, Action onSuccess, Action onRetrieveShopProductFail)
    {
      // Cleared up front so a run that stops on a shop failure leaves no stale IDs or counts for a
      // later clear or log.
      this.inventoryIDs = (List<int>) null;
      this.inventoryCountByName = (Dictionary<string, uint>) null;
      List<Predicate<UserPresentBoxEntry>> filters = new List<Predicate<UserPresentBoxEntry>>();
      if (amountByProductType.ContainsKey(6U))
        filters.Add((Predicate<UserPresentBoxEntry>) (inventory => inventory.ItemName == Purchase.recoverEmptyLifeInventoryName));
      if (amountByProductType.ContainsKey(7U))
        filters.Add((Predicate<UserPresentBoxEntry>) (inventory => inventory.ItemName == Purchase.extendRoundInventoryName));
      // An empty int? means no maxCount, so every page is read.
      this.StartCoroutine(this.RetrieveInventoriesRoutine(new int?(), (Predicate<UserPresentBoxEntry>) (inventory =>
      {
        // No requested product means no name filter, so all entries pass.
        if (filters.Count == 0)
          return true;
        return filters.Find((Predicate<Predicate<UserPresentBoxEntry>>) (eachFilter => eachFilter(inventory))) != null;
      }), (Action<List<UserPresentBoxEntry>>) (inventories =>
      {
        Action<Action> action;
        Debug.Log((object) ("Retrieved inventory count: " + (object) inventories.Count));
        Dictionary<string, List<int>> inventoryIDsByName = new Dictionary<string, List<int>>();
        Dictionary<string, uint> inventoryCountByName = new Dictionary<string, uint>();
        List<int> inventoryIDs = new List<int>();
        // Groups entries by item name and sums their counts; e.g. two RecoverEmptyLife entries
        // with ItemCount 1 and 2 give one ID list of two IDs and a count of 3.
        Action<UserPresentBoxEntry> processInventory = (Action<UserPresentBoxEntry>) (inventory =>
        {
          if (!inventoryIDsByName.ContainsKey(inventory.ItemName))
            inventoryIDsByName.Add(inventory.ItemName, new List<int>());
          inventoryIDsByName[inventory.ItemName].Add((int) inventory.ID);
          if (!inventoryCountByName.ContainsKey(inventory.ItemName))
            inventoryCountByName.Add(inventory.ItemName, 0U);
          inventoryCountByName[inventory.ItemName] += inventory.ItemCount;
          inventoryIDs.Add((int) inventory.ID);
        });
        inventories.ForEach((Action<UserPresentBoxEntry>) (inventory => processInventory(inventory)));
        // A purchase happens only when no entry with that name was retrieved; an existing entry of
        // any count skips it. Bought entries go through processInventory so they are cleared and
        // logged too.
        if (amountByProductType.ContainsKey(6U) && !inventoryIDsByName.ContainsKey(Purchase.recoverEmptyLifeInventoryName))
          action = (Action<Action>) (next => this.PurchaseRecoverEmptyLife(amountByProductType[6U], (Action<UserPresentBox>) (upb =>
          {
            upb.Entries<UserPresentBoxEntry>().ForEach((Action<UserPresentBoxEntry>) (inventory =>
            {
              Debug.Log((object) inventory.ToString());
              processInventory(inventory);
            }));
            next();
          }), onRetrieveShopProductFail));
        else
          action = (Action<Action>) (next => next());
        Action<Action> purchaseExtendRound;
        if (amountByProductType.ContainsKey(7U) && !inventoryIDsByName.ContainsKey(Purchase.extendRoundInventoryName))
          purchaseExtendRound = (Action<Action>) (next => this.PurchaseExtendRound(amountByProductType[7U], (Action<UserPresentBox>) (upb =>
          {
            upb.Entries<UserPresentBoxEntry>().ForEach((Action<UserPresentBoxEntry>) (inventory =>
            {
              Debug.Log((object) inventory.ToString());
              processInventory(inventory);
            }));
            next();
          }), onRetrieveShopProductFail));
        else
          purchaseExtendRound = (Action<Action>) (next => next());
        Action onPurchase = (Action) (() =>
        {
          this.inventoryIDs = inventoryIDs;
          this.inventoryCountByName = inventoryCountByName;
          if (onSuccess == null)
            return;
          onSuccess();
        });
        // Runs the recover-life step, then extend-round, then onPurchase. Each purchase step calls
        // next only from its purchase callback, so a shop failure stops the chain with the fields
        // still null and onSuccess never called.
        action((Action) (() => purchaseExtendRound((Action) (() => onPurchase()))));
      })));
    }

    /// <summary>
    /// Looks up the RecoverEmptyLife shop product, then queues a purchase transaction for amount
    /// units; onSuccess receives the present box the transaction returns.
    /// </summary>
    public void PurchaseRecoverEmptyLife(int amount, Action<UserPresentBox> onSuccess, Action onRetrieveShopProductFail)
    {
      this.StartCoroutine(this.RetrieveShopProductRoutine(ShopProductType.RecoverEmptyLife, (Action<ShopProductsDaoEntry>) (shopProduct =>
      {
        SakashoPurchaseRecoverEmptyLife recoverEmptyLife = new SakashoPurchaseRecoverEmptyLife(amount, shopProduct, (Action<UserPresentBox>) (upb =>
        {
          if (onSuccess == null)
            return;
          onSuccess(upb);
        }));
        // WaitPurchaseRoutine only yields until the transaction succeeds; the result arrives
        // through the transaction's callback.
        this.StartCoroutine(this.WaitPurchaseRoutine(TransactionManager.EnqueueAndExec((TeldaRel.Transaction.TransactionObject) recoverEmptyLife)));
      }), onRetrieveShopProductFail));
    }

    /// <summary>
    /// Same flow as PurchaseRecoverEmptyLife for the ExtendRound product.
    /// </summary>
    public void PurchaseExtendRound(int amount, Action<UserPresentBox> onSuccess, Action onRetrieveShopProductFail)
    {
      this.StartCoroutine(this.RetrieveShopProductRoutine(ShopProductType.ExtendRound, (Action<ShopProductsDaoEntry>) (shopProduct =>
      {
        SakashoPurchaseExtendRound purchaseExtendRound = new SakashoPurchaseExtendRound(amount, shopProduct, (Action<UserPresentBox>) (upb =>
        {
          if (onSuccess == null)
            return;
          onSuccess(upb);
        }));
        this.StartCoroutine(this.WaitPurchaseRoutine(TransactionManager.EnqueueAndExec((TeldaRel.Transaction.TransactionObject) purchaseExtendRound)));
      }), onRetrieveShopProductFail));
    }

    private IEnumerator RetrieveShopProductRoutine(ShopProductType shopProductType, Action<ShopProductsDaoEntry> onSuccess, Action onRetrieveShopProductFail)
    {
      ShopProductsDao shopProductsDao = (ShopProductsDao) null;
      // Requests products filtered by currency and by a label equal to the product type.
      IWaitObject waitObject = TransactionManager.EnqueueAndExec(new SakashoGetProducts()
      {
        Currency = new int?(100),
        Label = new int?((int) shopProductType)
      });
      // Waits on IsDone rather than IsSuccess, so a failed request still reaches the fail callback
      // below.
      while (!waitObject.IsDone)
        yield return (object) null;
      if (waitObject.IsSuccess)
        shopProductsDao = HeapManager.Get(typeof (ShopProductsDao).ToString()) as ShopProductsDao;
      if (shopProductsDao == null)
      {
        onRetrieveShopProductFail();
      }
      else
      {
        // Takes the first entry whose ProductType matches; any further matches are ignored.
        ShopProductsDaoEntry shopProduct = shopProductsDao.GetFirstMatchedEntry<ShopProductsDaoEntry>((Predicate<ShopProductsDaoEntry>) (eachShopProduct => (int) eachShopProduct.ProductType == (int) shopProductType));
        if (shopProduct == null)
        {
          onRetrieveShopProductFail();
        }
        else
        {
          Debug.Log((object) shopProduct.ToString());
          onSuccess(shopProduct);
        }
      }
    }

    private IEnumerator WaitPurchaseRoutine(IWaitObject waitPurchaseObject)
    {
      // Keeps yielding while the transaction has not succeeded; an unsuccessful one keeps this
      // coroutine running.
      while (!waitPurchaseObject.IsSuccess)
        yield return (object) null;
    }

    /// <summary>
    /// Reads present-box pages from page 1 until the server gives no next page or maxCount entries
    /// pass the filter, then hands the list to onSuccess. A null filter accepts everything, and a
    /// null maxCount means no limit.
    /// </summary>
    public IEnumerator RetrieveInventoriesRoutine(int? maxCount, Predicate<UserPresentBoxEntry> filter, Action<List<UserPresentBoxEntry>> onSuccess)
    {
      List<UserPresentBoxEntry> inventories = new List<UserPresentBoxEntry>();
      int page = 1;
      Action<UserPresentBox, int> onRetrievePageSuccess = (Action<UserPresentBox, int>) ((userPresentBox, nextPage) =>
      {
        // A null box leaves page unchanged, so the loop below requests the same page again.
        if (userPresentBox != null)
        {
          userPresentBox.Entries<UserPresentBoxEntry>().ForEach((Action<UserPresentBoxEntry>) (entry =>
          {
            Debug.Log((object) entry.ToString());
            if (filter != null && !filter(entry))
              return;
            if (maxCount.HasValue)
            {
              int count = inventories.Count;
              int? nullable = maxCount;
              int valueOrDefault = nullable.GetValueOrDefault();
              // Once the list holds maxCount entries, the rest of the page is dropped.
              if (!(count < valueOrDefault & nullable.HasValue))
                return;
            }
            inventories.Add(entry);
          }));
          page = nextPage;
          if (maxCount.HasValue)
          {
            int count = inventories.Count;
            int? nullable = maxCount;
            int valueOrDefault = nullable.GetValueOrDefault();
            // Ends paging early; e.g. maxCount 5 with 8 matches on page 1 keeps 5 and sets page to
            // 0.
            if (count >= valueOrDefault & nullable.HasValue)
              page = 0;
          }
        }
      });
      while (page > 0)
        yield return (object) this.StartCoroutine(this.RetrieveInventoriesOfPageRoutine(page, onRetrievePageSuccess));
      if (onSuccess != null)
        onSuccess(inventories);
    }

    private IEnumerator RetrieveInventoriesOfPageRoutine(int page, Action<UserPresentBox, int> onSuccess)
    {
        // Declared before assignment so the callback lambda can read NextPage from the transaction
        // object.
        SakashoGetInventories getInventories = null;
        getInventories = new SakashoGetInventories(page, 30, true, 108, (SakashoGetInventoriesCallback) ((userPresentBox, previousPage, currentPage, nextPage) =>
      {
        Debug.Log((object) string.Format("UserPresentBox Page:{0} NextPage:{1}", (object) page, (object) getInventories.NextPage));
        // This changes only this routine's copy of page; the caller learns the next page through
        // onSuccess.
        page = getInventories.NextPage;
        if (onSuccess != null)
          onSuccess(userPresentBox, page);
      }));
      IWaitObject waitObject = TransactionManager.EnqueueAndExec((TeldaRel.Transaction.TransactionObject) getInventories);
      while (!waitObject.IsSuccess)
        yield return (object) null;
    }

    /// <summary>
    /// Clears the IDs stored by RetrieveOrPurchase and drops the stored state only after the update
    /// succeeds.
    /// </summary>
    public void ClearPurchasedInventories(Action onSuccess)
    {
      this.StartCoroutine(this.ClearInventoriesRoutine(this.inventoryIDs, (Action) (() =>
      {
        this.inventoryIDs = (List<int>) null;
        this.inventoryCountByName = (Dictionary<string, uint>) null;
        if (onSuccess == null)
          return;
        onSuccess();
      })));
    }

    public IEnumerator ClearInventoriesRoutine(List<int> inventoryIDs, Action onSuccess)
    {
        // Logs are sent before ClearPurchasedInventories nulls the counts, so they reflect the
        // stored run.
        this.SendLog();
      if (!HeapManager.IsDirtyDaoExists)
      {
        UserModel process = ModelFacade.Get<UserModel>();
        // Runs the Money setter with its current value, only when HeapManager reports no dirty
        // DAO, before the dirty-DAO update below.
        process.Money = process.Money;
      }
      // A null or empty ID list is passed as a null array.
      IWaitObject waitObject = inventoryIDs != null && inventoryIDs.Count != 0 ? HeapManager.UpdateDirtyDao(false, inventoryIDs.ToArray(), true) : HeapManager.UpdateDirtyDao(false, (int[]) null, true);
      while (true)
      {
        if (!waitObject.IsSuccess)
          yield return (object) null;
        else
          break;
      }
      if (onSuccess != null)
        onSuccess();
    }

    /// <summary>
    /// Sends one usage log per continue item name present in the stored counts, with the summed
    /// count as quantity; nothing is sent when no counts are stored.
    /// </summary>
    private void SendLog()
    {
      if (this.inventoryCountByName == null)
        return;
      // Time-limited scenarios log as BATTLE_EVENT and all others as BATTLE_SCENARIO.
      UseItemLog.UsePurposeType usePurpose = this.scenarioHasTimeLimitation ? UseItemLog.UsePurposeType.BATTLE_EVENT : UseItemLog.UsePurposeType.BATTLE_SCENARIO;
      if (this.inventoryCountByName.ContainsKey(Purchase.recoverEmptyLifeInventoryName))
      {
        UseItemLog useItemLog = new UseItemLog(InventoryItemType.RecoverEmptyLife.TypeID, InventoryItemType.RecoverEmptyLife.ElementID, usePurpose, this.inventoryCountByName[Purchase.recoverEmptyLifeInventoryName], this.warFieldID, 0, 0, Purchase.recoverEmptyLifeInventoryName, string.Empty, string.Empty, 0U, 0);
        Debug.Log((object) ("HadoopLog: " + (object) useItemLog));
        useItemLog.Send();
      }
      if (!this.inventoryCountByName.ContainsKey(Purchase.extendRoundInventoryName))
        return;
      UseItemLog useItemLog1 = new UseItemLog(InventoryItemType.ExtendRound.TypeID, InventoryItemType.ExtendRound.ElementID, usePurpose, this.inventoryCountByName[Purchase.extendRoundInventoryName], this.warFieldID, 0, 0, Purchase.extendRoundInventoryName, string.Empty, string.Empty, 0U, 0);
      Debug.Log((object) ("HadoopLog: " + (object) useItemLog1));
      useItemLog1.Send();
    }
  }
}
