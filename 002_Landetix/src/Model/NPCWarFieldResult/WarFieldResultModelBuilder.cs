/*
 * Builds a WarFieldResultModel by loading the NPCWarFieldModel for the session's WarFieldID and
 * pairing it with that session, which must not be null.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.NPCWarField;

namespace Landetix.Model.NPCWarFieldResult
{
    public class WarFieldResultModelBuilder
    {
        public WarFieldResultModelBuilder()
        {
        }

        public WarFieldResultModel BuildBySession(UserNPCWarFieldSessionDataEntry session)
        {
            NPCWarFieldModel npcWarFieldModel = new NPCWarFieldModelBuilder().BuildByWarFieldID(session.WarFieldID);
            WarFieldResultModel warFieldResultModel = new WarFieldResultModel(session, npcWarFieldModel);
			
			return warFieldResultModel;
        }
    }
}
