/*
 * Builds a ReinforcedCharacterStatusViewModel for one character by converting its innate traits,
 * inherited trait slots and resistance model into view-model lists, then passing them with the
 * character and view type to the constructor.
 */
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
    /// <summary>
    /// 強化キャラクターステータスビルダ
    /// </summary>
    public class ReinforcedCharacterStatusViewBuilder
    {
        #region - Constructor - 
        public ReinforcedCharacterStatusViewBuilder() { }
        #endregion

        #region - public method -
        public ReinforcedCharacterStatusViewModel BuildByUserCharacter(IUserCharacter userCharacter, BaseCharacterCharacterTypeViewType characterTypeViewType)
        {
            var innateTraitViewModels = TraitViewModelBuilder.BuildInnateTraitsByTraitModel(userCharacter.TraitModel);
            var inheritedTraitViewModels = TraitViewModelBuilder.BuildInheritedTraitsByTraitModel(userCharacter.InheritedTraitSlots);
            var resistanceViewModels = ResistanceViewModelBuilder.BuildByResistanceModel(userCharacter.ResistanceModel);

            // EnhancedCharacter is left unset, so the result shows current values until a caller
            // assigns it.
            return new ReinforcedCharacterStatusViewModel(userCharacter, innateTraitViewModels, inheritedTraitViewModels, resistanceViewModels, characterTypeViewType);
        }
        #endregion
    }
}
