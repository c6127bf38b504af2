/*
 * Adapts a TmpSpecialFeatureUserDeckUnitModel to IDeckUnitViewModel and adds a preview side.
 * Current totals, cost and rarity come from the model's slots. The prospected totals show the
 * lineup after the candidate passed to SetReplaceCandidate is placed. Setting a candidate or
 * changing a slot in the model clears its prospected caches, so the next prospected read rebuilds
 * them.
 */
namespace Landetix.Model.DeckUnit
{
    using Landetix.Model.Character;

    public class TmpSpecialFeatureUserDeckUnitViewModel : IDeckUnitViewModel<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter>
    {
        public TmpSpecialFeatureUserDeckUnitViewModel(TmpSpecialFeatureUserDeckUnitModel deckUnitModel)
        {
            this.DeckUnitModel = deckUnitModel;
        }

        public TmpSpecialFeatureUserDeckUnitModel DeckUnitModel { get; private set; }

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
        
        public uint TotalCost
        {
            get
            {
                return DeckUnitModel.TotalCost;
            }
        }

        /// <summary>
        /// Rarity is read from the base deck unit; SpecialFeatureUserDeckUnitViewModel offers no
        /// such total.
        /// </summary>
        public uint TotalRarity
        {
            get
            {
                return DeckUnitModel.TotalRarity;
            }
        }

        /// <summary>
        /// With no candidate recorded, these are computed over the current slots, but still through
        /// the prospected effect model and explicit ApplyParameterEffect calls.
        /// </summary>
        public uint TotalProspectedLife
        {
            get
            {
                return DeckUnitModel.TotalProspectedLifeWithSpecialFeature;
            }
        }

        public uint TotalProspectedAttack
        {
            get
            {
                return DeckUnitModel.TotalProspectedAttackWithSpecialFeature;
            }
        }

        public uint TotalProspectedDefense
        {
            get
            {
                return DeckUnitModel.TotalProspectedDefenseWithSpecialFeature;
            }
        }

        public uint TotalProspectedWisdom
        {
            get
            {
                return DeckUnitModel.TotalProspectedWisdomWithSpecialFeature;
            }
        }

        /// <summary>
        /// Forwards to the model; passing an organized wrapper throws there.
        /// </summary>
        public void SetReplaceCandidate(byte slotID, ISpecialFeatureUserCharacter replaceCandidate)
        {
            DeckUnitModel.SetReplaceCandidate(slotID, replaceCandidate);
        }
    }
}
