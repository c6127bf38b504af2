/*
 * Creates WarFieldRewardDetailViewModel instances, either from a WarFieldModel the caller already
 * has or from a war field ID, by building the model first.
 */
using Landetix.Model.WarField;
using Landetix.Model.Item;

namespace Landetix.Model.WorldMap.RewardDetail
{
    public class WarFieldRewardDetailViewModelBuilder
    {
        public WarFieldRewardDetailViewModelBuilder()
        {
        }

        public WarFieldRewardDetailViewModel BuildByWarFieldID(uint warFieldID)
        {
            // Makes a new WarFieldModelBuilder on each call and does not keep it.
            var warFieldModel = new WarFieldModelBuilder().BuildByWarFieldID(warFieldID);
            return BuildByWarFieldModel(warFieldModel);
        }

        public WarFieldRewardDetailViewModel BuildByWarFieldModel(WarFieldModel warFieldModel)
        {            
            return new WarFieldRewardDetailViewModel(warFieldModel);
        }
    }
}
