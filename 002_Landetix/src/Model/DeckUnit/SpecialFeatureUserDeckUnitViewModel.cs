/*
 * Exposes a SpecialFeatureUserDeckUnitModel through IDeckUnitViewModel, mapping each stat total to
 * the model's special-feature version so that level-cap features are applied. Nothing is cached
 * here: each getter recomputes by walking the model's slots.
 */
namespace Landetix.Model.DeckUnit
{
    using Landetix.Model.Character;

    public class SpecialFeatureUserDeckUnitViewModel : IDeckUnitViewModel<SpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter>
    {
        public SpecialFeatureUserDeckUnitViewModel(SpecialFeatureUserDeckUnitModel deckUnitModel)
        {
            this.DeckUnitModel = deckUnitModel;
        }

        public SpecialFeatureUserDeckUnitModel DeckUnitModel { get; private set; }

        public uint TotalLife
        {
            get
            {
                return DeckUnitModel.TotalLifeWithSpecialFeature;
            }
        }

        public uint TotalAttack
        {
            get
            {
                return DeckUnitModel.TotalAttackWithSpecialFeature;
            }
        }

        public uint TotalDefense
        {
            get
            {
                return DeckUnitModel.TotalDefenseWithSpecialFeature;
            }
        }

        public uint TotalWisdom
        {
            get
            {
                return DeckUnitModel.TotalWisdomWithSpecialFeature;
            }
        }

        /// <summary>
        /// Cost comes straight from the base deck unit, with no special-feature adjustment.
        /// </summary>
        public uint TotalCost
        {
            get
            {
                return DeckUnitModel.TotalCost;
            }
        }
    }
}
