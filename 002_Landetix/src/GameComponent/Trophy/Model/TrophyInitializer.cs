/*
 * Grants starting trophies once per user, based on existing ranking scores. Users registered after
 * the configured cutoff are skipped, and a status entry marks the grant as done. For each ranking
 * score key, the highest master threshold the user's score reaches yields one trophy.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.Ranking;

namespace Landetix.GameComponent.Trophy.Model
{
  /// <summary>
  /// トロフィー初期化処理
  /// </summary>
  public class TrophyInitializer
  {
    #region Public Methods

    /// <summary>
    /// 初期化処理を実行
    /// </summary>
    public void Process()
    {
      var userModel = ModelFacade.Get<UserModel>();

      var globalConfigMaster = HeapManager.Get(typeof(GlobalConfigMaster).ToString())
        as GlobalConfigMaster;

      var globalConfigMasterEntry = globalConfigMaster.GetFirstMatchedEntry<GlobalConfigMasterEntry>(entry => true);

      // Users registered after TrophyInitMaxRegistrationAt return here before any status entry is
      // created.
      if (globalConfigMasterEntry.TrophyInitMaxRegistrationAt < userModel.RegisterDateTime)
      {
        return;
      }

      var userTrophyStatusData = HeapManager.Get(typeof(UserTrophyStatusData).ToString())
        as UserTrophyStatusData;

      var userTrophyStatusDataEntry = userTrophyStatusData.GetFirstMatchedEntry<UserTrophyStatusDataEntry>(entry => true);

      // A missing status entry is created unset so the grant runs now; an entry already marked
      // initialized ends the process.
      if (userTrophyStatusDataEntry == null)
      {
        userTrophyStatusDataEntry = new UserTrophyStatusDataEntry();
        userTrophyStatusDataEntry.IsInitialized = false;
        userTrophyStatusData.InsertEntry(userTrophyStatusDataEntry);
      }
      else if (userTrophyStatusDataEntry.IsInitialized)
      {
        return;
      }

      var trophyInitializeMaster = HeapManager.Get(typeof(TrophyInitializeMaster).ToString())
        as TrophyInitializeMaster;

      var trophyInitializeMasterByRankingScoreKey = new Dictionary<string, List<TrophyInitializeMasterEntry>>();

      trophyInitializeMaster.ForEachEntry<TrophyInitializeMasterEntry>(entry =>
      {
        if (!trophyInitializeMasterByRankingScoreKey.ContainsKey(entry.RankingScoreKey))
        {
          trophyInitializeMasterByRankingScoreKey.Add(entry.RankingScoreKey, new List<TrophyInitializeMasterEntry>());
        }

        trophyInitializeMasterByRankingScoreKey[entry.RankingScoreKey].Add(entry);
      });

      foreach(var kvp in trophyInitializeMasterByRankingScoreKey)
      {
        // Sorts each key's entries by Score, highest first, so the loop below picks the first
        // entry at or under the user's score, which is the best threshold reached.
        kvp.Value.Sort((a, b) => b.Score - a.Score);
      }

      var trophyInventory = InventoryModel.GetInventory<TrophyInventory>();

      foreach (var kvp in trophyInitializeMasterByRankingScoreKey)
      {
        var rankingScoreKey = kvp.Key;

        var userRankingScore =  new UserRankingScore(rankingScoreKey, RankingModeType.Normal);

        var score = (int)userRankingScore.Get();

        TrophyInitializeMasterEntry trophyInitializeMasterEntry = null;

        // With thresholds 500, 300 and 100 and a score of 350, the 500 entry is passed over and
        // the 300 entry is picked. A score of 50 picks none and grants nothing for that key.
        foreach(var entry in kvp.Value)
        {
          if (entry.Score <= score)
          {
            trophyInitializeMasterEntry = entry;
            break;
          }
        }

        if (trophyInitializeMasterEntry != null)
        {
          trophyInventory.AddEntry(trophyInitializeMasterEntry.TrophyID, 1);
        }
      }

      // Set even when no trophy was granted, so the grant never repeats; data is written only if
      // some DAO is dirty.
      userTrophyStatusDataEntry.IsInitialized = true;

      if (HeapManager.IsDirtyDaoExists)
      {
        HeapManager.UpdateDirtyDao();
      }
    }

    #endregion
  }
}
