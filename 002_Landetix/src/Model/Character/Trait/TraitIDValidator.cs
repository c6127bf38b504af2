/*
 * Checks whether a trait ID exists in any of the three trait masters: battle parameters, passive
 * skills or killers. The three DAOs are fetched from the heap manager once, in the constructor, so
 * they must already be registered when a validator is created.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Trait
{
    public class TraitIDValidator
    {
        private TraitBattleParameterMaster traitBattleParameterMasterDao;
        private BattlePassiveSkillMaster battlePassiveSkillMasterDao;
        private KillerMaster killerMasterDao;
        /// <summary>
        /// The DAOs looked up here are kept and reused by every later Validate call.
        /// </summary>
        public TraitIDValidator()
        {
            traitBattleParameterMasterDao = TeldaRel.Transaction.HeapManager.Get(typeof(TraitBattleParameterMaster).ToString()) as TraitBattleParameterMaster;
            battlePassiveSkillMasterDao = TeldaRel.Transaction.HeapManager.Get(typeof(BattlePassiveSkillMaster).ToString()) as BattlePassiveSkillMaster;
            killerMasterDao = TeldaRel.Transaction.HeapManager.Get(typeof(KillerMaster).ToString()) as KillerMaster;
        }


        /// <summary>
        /// 指定されたTraitのIDが有効なIDならtrue, 無効ならfalse
        /// bookキャラ用トレイトかどうかも調べる。
        /// </summary>
        /// <param name="traitID">Trait identifier.</param>
        public bool Validate(uint traitID)
        {
            string traitIDStr = traitID.ToString();
            // An ID found in any one of the three masters is enough to pass; the entry's own
            // validity is not checked.
            if ((traitBattleParameterMasterDao.GetEntry(traitIDStr) == null)
                && (battlePassiveSkillMasterDao.GetEntry(traitIDStr) == null)
                && killerMasterDao.GetEntry(traitIDStr) == null
                ) {
                return false;
            }
            return true;
        }

    }
}
