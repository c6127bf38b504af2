/*
 * Builds a SpecialFeatureUserCharacterStatusViewModel from a special-feature user character. It
 * turns the character's trait model, inherited trait slots and resistance model into view-model
 * lists through the static trait and resistance builders. It then passes the character and the
 * three lists to the view model's constructor.
 */
using System.Collections.Generic;















using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
public class SpecialFeatureUserCharacterStatusViewBuilder
{
    public SpecialFeatureUserCharacterStatusViewBuilder()
    {
    }

    public SpecialFeatureUserCharacterStatusViewModel BuildByUserCharacter(ISpecialFeatureUserCharacter userCharacter)
    {
        IList<Landetix.Model.Character.Trait.ITraitViewModel> innateTraitViewModels = TraitViewModelBuilder.BuildInnateTraitsByTraitModel(userCharacter.TraitModel);

        IList<Landetix.Model.Character.Trait.ITraitViewModel> inheritedTraitViewModels
                = TraitViewModelBuilder.BuildInheritedTraitsByTraitModel(userCharacter.InheritedTraitSlots);
        
        IList<Landetix.Model.Character.Trait.IResistanceViewModel> resistanceViewModels
            = ResistanceViewModelBuilder.BuildByResistanceModel(userCharacter.ResistanceModel);

        return new SpecialFeatureUserCharacterStatusViewModel(userCharacter, innateTraitViewModels, inheritedTraitViewModels, resistanceViewModels);
    }

}
}
