namespace Landetix.Model.Deck
{
    /// <summary>
    /// View of one special-feature deck, handed to a deck page of the simple special battle's deck
    /// selection (SpecialFeatureUserDeckBaseController.GetInitializer), as
    /// SpecialFeatureUserDeckUnitViewModel is to a unit row.
    /// </summary>
    public class SpecialFeatureUserDeckViewModel
    {
        public SpecialFeatureUserDeckViewModel(SpecialFeatureUserDeckModel deckModel)
        {
            this.DeckModel = deckModel;
        }

        public SpecialFeatureUserDeckModel DeckModel { get; private set; }
    }
}
