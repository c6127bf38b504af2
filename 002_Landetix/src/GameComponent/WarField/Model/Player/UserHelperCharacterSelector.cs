/*
 * Picks helper characters from the components under the player's game object: the unjoined helper
 * with the lowest Index, or the helper joined to a given unit and slot. Initialize must set the
 * player before either lookup, since both start from player.GetGameObject().
 */
using System;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.Model.Battle;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Player {
    public class UserHelperCharacterSelector : ModelBase {
        IPlayer player;

        public UserHelperCharacterSelector() {
        }

        public void Initialize(IPlayer player) {
            this.player = player;
        }

        /// <summary>
        /// Returns null when there are no helpers or all have joined a unit. The rest are sorted by
        /// Index: indices 2, 0 and 5 give 0.
        /// </summary>
        public UserHelperCharacter SelectUserHelperCharacter() {
            UserHelperCharacter[] userHelperCharacters = player.GetGameObject().GetComponentsInChildren<UserHelperCharacter>();
            if (userHelperCharacters.Length == 0) {
                return null;
            }
            UserHelperCharacter[] notJoinedUnitHelperCharacters = Array.FindAll<UserHelperCharacter>(userHelperCharacters, delegate(UserHelperCharacter helperCharacter) {
                return !helperCharacter.JoinedUnit;
            });

            if (notJoinedUnitHelperCharacters.Length == 0) {
                return null;
            }

            Array.Sort(notJoinedUnitHelperCharacters, delegate(UserHelperCharacter a, UserHelperCharacter b) {
                return a.Index - b.Index;
            });

            UserHelperCharacter selectedHelperCharacter = notJoinedUnitHelperCharacters[0];
            return selectedHelperCharacter;
        }

        /// <summary>
        /// Returns the first helper whose joined flag, UnitID and SlotID all match, or null when
        /// there is none.
        /// </summary>
        public UserHelperCharacter FindUserHelperCharacterJoinedUnit(byte unitID, byte slotID) {
            UserHelperCharacter[] userHelperCharacters = player.GetGameObject().GetComponentsInChildren<UserHelperCharacter>();
            if (userHelperCharacters.Length == 0) {
                return null;
            }
            UserHelperCharacter eachJoinedUnit = Array.Find<UserHelperCharacter>(userHelperCharacters, delegate(UserHelperCharacter helperCharacter) {
                return (helperCharacter.JoinedUnit
                  && helperCharacter.UnitID != null
                  && helperCharacter.UnitID == unitID
                  && helperCharacter.SlotID != null
                  && helperCharacter.SlotID == slotID
                );
            });
            return eachJoinedUnit;
        }
    }
}
