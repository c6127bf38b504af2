/*
 * Builds a WarFieldResultModel for a session. It loads the session's war field and evaluates the
 * session, passing whether the evaluation is at max rank to the first-time rewards builder. A new
 * loot list builder goes to the model.
 */
using Landetix.Model.WarField.Loot;
using Landetix.Model.WarField;

namespace Landetix.Model.WarFieldResult
{
	public class WarFieldResultModelBuilder
	{
		public WarFieldResultModelBuilder()
		{
		}

        public WarFieldResultModel BuildBySession(Dao.PlayerData.UserWarFieldSessionDataEntry session)
		{
            var lootModelListBuilder = new LootModelListBuilder();
            var warFieldModel = new WarFieldModelBuilder().BuildByWarFieldID(session.WarFieldID);

            // Used here only for the max-rank flag; Win builds its own evaluation again.
            var evalModel = new EvalResultViewModel(session);
            var firstTimeRewardsModel = new FirstTimeRewardsModelBuilder().BuildByWarFieldModel(warFieldModel, evalModel.IsMaxRank());

            var model = new WarFieldResultModel(session, lootModelListBuilder, warFieldModel, firstTimeRewardsModel);
			return model;
		}
	}
}
