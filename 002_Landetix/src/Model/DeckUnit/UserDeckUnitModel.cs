/*
 * Keeps a deck unit of plain user characters in step with its stored deck entries. Both
 * SetCharacter overloads go through the raw-character one. That overload lets the base class place
 * the character, then records its InstanceID, or 0 for an empty slot, in the entry for that slot.
 */
namespace Landetix.Model.DeckUnit
{
    using System.Collections.Generic;
    using Landetix.Dao.PlayerData;
    using Landetix.Model.Character;
    using Landetix.Model.Character.CharacterType;

    public class UserDeckUnitModel : DeckUnitBase<IOrganizedUserCharacter, IUserCharacter>
    {
        public UserDeckUnitModel(CharacterTypeEffectApplicationModel characterTypeApplicationModel, byte unitID, byte slotNum, IList<IOrganizedUserCharacter> userCharacters, IList<UserDeckCharacterDataEntry> userDeckCharacterDataEntries)
            : base(characterTypeApplicationModel, unitID, slotNum, userCharacters)
        {
            this.UserDeckCharacterDataEntries = userDeckCharacterDataEntries;
        }

        private IList<UserDeckCharacterDataEntry> UserDeckCharacterDataEntries
        {
            get;
            set;
        }

        public override IOrganizedUserCharacter SetCharacter(byte slotID, IUserCharacter userCharacterModel)
        {
            var set = base.SetCharacter(slotID, userCharacterModel);
            // Slot n writes entry n - 1, so the entry list must cover every slot ID used; the base
            // placement has already run if this index is out of range.
            this.UserDeckCharacterDataEntries[slotID - 1].UserCharacterID = userCharacterModel != null ? userCharacterModel.InstanceID : 0;
            return set;
        }

        public override IOrganizedUserCharacter SetCharacter(byte slotID, IOrganizedUserCharacter userCharacterModel)
        {
            return this.SetCharacter(slotID, userCharacterModel == null ? null : userCharacterModel.UserCharacter);
        }

        /// <summary>
        /// Each placed character is wrapped with the unit's shared effect model.
        /// </summary>
        protected override IOrganizedUserCharacter GetOrganizedUserCharacter(IUserCharacter userCharacter)
        {
            return new OrganizedUserCharacterModel(userCharacter, CharacterTypeEffectApplicationModel);
        }
    }
}
