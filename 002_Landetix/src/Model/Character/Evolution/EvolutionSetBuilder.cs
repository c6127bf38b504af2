/*
 * Turns evolution-set master entries into EvolutionSetModel objects, either from one entry or from
 * every entry whose source character matches an ID, looked up through the master DAO.
 */
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Evolution
{
    public class EvolutionSetBuilder
    {
        public EvolutionSetBuilder()
        {
        }

        /// <summary>
        /// 進化セットマスターのデータから進化セットモデルのインスタンスを構築する
        /// </summary>
        /// <returns>The by master.</returns>
        /// <param name="evolutionSetMaster">Evolution set master.</param>
        public EvolutionSetModel BuildByMaster(EvolutionSetMasterEntry evolutionSetMaster)
        {
            return new EvolutionSetModel(evolutionSetMaster);
        }

        /// <summary>
        /// 指定したキャラクターIDから、進化先の情報を集計したインスタンスの一覧を作成する
        /// </summary>
        /// <returns>The by from character identifier.</returns>
        /// <param name="characterID">Character I.</param>
        public IList<EvolutionSetModel> BuildByFromCharacterID(uint characterID)
        {
            var evolutionSetModels = new List<EvolutionSetModel>();

            var evolutionSetMasterDao = DaoFacade.GetDao<EvolutionSetMaster>();
            // The DAO filters master rows by source character, so an ID with no evolutions yields
            // an empty list here, not null.
            var evolutionSetMasterList = evolutionSetMasterDao.FindByFromCharacterID(characterID);

            evolutionSetMasterList.ForEach((master) =>
                                           {
                // Entries are wrapped in the DAO's order, and EvolutionModel takes the first.
                evolutionSetModels.Add(BuildByMaster(master));
            });

            return evolutionSetModels;
        }
    }
}
