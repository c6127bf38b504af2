/*
 * Exposes one stored deck-slot record as deck, unit, slot and user-character IDs. Every getter and
 * setter goes straight to the wrapped UserDeckCharacterDataEntry, with no validation, range check
 * or change notification. Holding no state of its own, the model can never disagree with the entry
 * it wraps.
 */
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.Clan;

namespace Landetix.Model.DeckCharacter
{
    public class UserDeckCharacterModel
    {
        private UserDeckCharacterDataEntry userDeckCharacterDataEntry;

        /// <summary>
        /// Keeps the entry passed in; it is not checked for null here.
        /// </summary>
        public UserDeckCharacterModel(UserDeckCharacterDataEntry userDeckCharacterDataEntry)
        {
            this.userDeckCharacterDataEntry = userDeckCharacterDataEntry;
        }

        public byte DeckID {
            get {
                return userDeckCharacterDataEntry.DeckID;
            }
            set {
                // Writes straight into the wrapped entry; the deck ID is not range-checked and no
                // event is raised.
                userDeckCharacterDataEntry.DeckID = value;
            }
        }

        public byte UnitID {
            get {
                return userDeckCharacterDataEntry.UnitID;
            }
            set {
                userDeckCharacterDataEntry.UnitID = value;
            }
        }

        public byte SlotID {
            get {
                return userDeckCharacterDataEntry.SlotID;
            }
            set {
                userDeckCharacterDataEntry.SlotID = value;
            }
        }

        public uint UserCharacterID {
            get {
                return userDeckCharacterDataEntry.UserCharacterID;
            }
            set {
                userDeckCharacterDataEntry.UserCharacterID = value;
            }
        }
    }
}
