/*
 * Checks a PvP deck against the single unit chosen for battle. Initialize stores that unit ID.
 * IsOrganizedCorrectly looks that unit up in the deck and passes it to the overload that checks
 * one unit, and IsUnitUsed tells whether a given unit is the chosen one.
 */
using Landetix.GameComponent.Pvp.Model;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;

namespace Landetix
{
    namespace GameComponent
    {
        namespace Pvp.Model
        {
            public partial class PvpDeckVerifier : GameBehaviour
            {
                byte usedUnitID;

                public void Initialize( byte usedUnitID )
                {
                    this.usedUnitID = usedUnitID;
                }

                public bool IsOrganizedCorrectly( Landetix.Model.Deck.IDeck<Landetix.Model.DeckUnit.SpecialFeatureUserDeckUnitModel, Landetix.Model.Character.IOrganizedSpecialFeatureUserCharacter, Landetix.Model.Character.ISpecialFeatureUserCharacter> deck )
                {
                    return IsOrganizedCorrectly( deck.GetDeckUnit( usedUnitID ) );
                }

                /// <summary>
                /// Compares unit IDs only. Before Initialize, usedUnitID is 0, so a unit with ID 0
                /// counts as used.
                /// </summary>
                public bool IsUnitUsed( IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnit )
                {
                    return deckUnit.UnitID == usedUnitID;
                }
            }
        }
    }
}
