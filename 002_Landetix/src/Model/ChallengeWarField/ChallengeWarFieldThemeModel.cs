/*
 * Builds a challenge war field's theme by resolving the enter-condition, enemy-trend and
 * special-effect master entries that the given war field master references, and storing them in
 * the inherited properties.
 */
namespace Landetix.Model.ChallengeWarField
{
   using Landetix.Dao.MasterData;
   using Landetix.Library;

   public class ChallengeWarFieldThemeModel : WarFieldThemeModelBase
   {
      public ChallengeWarFieldThemeModel(ChallengeWarFieldMasterEntry challengeWarFieldMaster)
      {
         // Each master table is fetched from the transaction heap under its type's full name and
         // cast with as, which yields null if the stored object is not of that type.
         ChallengeWarFieldEnterConditionMaster enterConitionMasterDao = TeldaRel.Transaction.HeapManager.Get(typeof(ChallengeWarFieldEnterConditionMaster).ToString()) as ChallengeWarFieldEnterConditionMaster;
         ChallengeWarFieldEnemyTrendMaster enemyTrendMasterDao = TeldaRel.Transaction.HeapManager.Get(typeof(ChallengeWarFieldEnemyTrendMaster).ToString()) as ChallengeWarFieldEnemyTrendMaster;
         ChallengeWarFieldSpecialEffectMaster specialEffectMasterDao = TeldaRel.Transaction.HeapManager.Get(typeof(ChallengeWarFieldSpecialEffectMaster).ToString()) as ChallengeWarFieldSpecialEffectMaster;

         // The three ids are read as plain values here, and each lookup result is stored as
         // returned.
         EnterConditionMaster = enterConitionMasterDao.GetEntry<ChallengeWarFieldEnterConditionMasterEntry>(challengeWarFieldMaster.Condition);
         EnemyTrendMaster = enemyTrendMasterDao.GetEntry<ChallengeWarFieldEnemyTrendMasterEntry>(challengeWarFieldMaster.EnemyTrend);
         SpecialEffectMaster = specialEffectMasterDao.GetEntry<ChallengeWarFieldSpecialEffectMasterEntry>(challengeWarFieldMaster.SpecialEffect);
      }
   }
}
