/*
 * Creates temporary deck units that can be edited in memory. One starts with all slots empty; the
 * other copies an existing unit's lineup into new wrappers.
 */
namespace Landetix.Model.DeckUnit
{
    using System.Collections.Generic;
    using Landetix.Model.Character;
    using Landetix.Model.Character.CharacterType;

    public class TmpSpecialFeatureUserDeckUnitBuilder
    {
        public TmpSpecialFeatureUserDeckUnitBuilder()
        {
        }

        public TmpSpecialFeatureUserDeckUnitModel BuildByUnitIDAndSlotNum(byte unitID, byte slotNum)
        {
            IList<IOrganizedSpecialFeatureUserCharacter> userCharacters = new List<IOrganizedSpecialFeatureUserCharacter>();
            // One null per slot marks every slot empty; a slotNum of 0 yields a unit with no
            // slots.
            for (byte i = 0; i < slotNum; i++)
            {
                userCharacters.Add(null);
            }

            CharacterTypeEffectApplicationModel characterTypeApplicationModel = new CharacterTypeEffectApplicationModel();

            return new TmpSpecialFeatureUserDeckUnitModel(characterTypeApplicationModel, unitID, slotNum, userCharacters);
        }

        public TmpSpecialFeatureUserDeckUnitModel BuildBySpecialFeatureDeckUnitModel(IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnit)
        {
            var characterTypeApplicationModel = new CharacterTypeEffectApplicationModel();
            IList<IOrganizedSpecialFeatureUserCharacter> userCharacters = new List<IOrganizedSpecialFeatureUserCharacter>();
            // Each filled slot is rewrapped in a new organized model bound to the fresh effect
            // model, so the copy shares no wrappers with the source. Nulls are kept so that slot
            // positions line up.
            foreach (IOrganizedSpecialFeatureUserCharacter userCharacter in deckUnit.Characters)
            {
                if (userCharacter == null)
                {
                    userCharacters.Add(null);
                    continue;
                }

                userCharacters.Add(new OrganizedSpecialFeatureUserCharacterModel(userCharacter.SpecialFeatureUserCharacter, characterTypeApplicationModel));
            }

            // The same effect model instance goes to the unit and to every wrapper built above.
            return new TmpSpecialFeatureUserDeckUnitModel(characterTypeApplicationModel, deckUnit.UnitID, deckUnit.SlotNum, userCharacters);
        }
    }
}
