/*
 * Builds a parameter fluctuation effect by loading its detail entry keyed by the effect master's
 * ID as a string, so both tables must share that ID.
 */
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.Character.CharacterType
{
    public class ParameterFluctuationBuilder : ICharacterTypeEffectBuilder
    {
        public ICharacterTypeEffect  BuildByCharacterTypeEffectMaster (CharacterTypeEffectMasterEntry master)
        {   
            var dao = DaoFacade.GetDao<ParameterFluctuationMaster>();
            var detail = (ParameterFluctuationMasterEntry)dao.GetEntry(master.ID.ToString());
            return new ParameterFluctuationModel(master, detail);
        }

    }
}
