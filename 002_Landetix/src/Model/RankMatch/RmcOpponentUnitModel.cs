/*
 * Holds a ranked-match opponent's characters by slot and totals their life. The unit is always on
 * side B and always reports unit ID 1. The character dictionary and the shared type effect model
 * are kept as given by the constructor, and every life query sums over the dictionary again on
 * each call.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.Model.Character.CharacterType;

namespace Landetix.Model.RankMatch
{
    public class RmcOpponentUnitModel : IRmcUnitModel
    {
        private Side side;

        public RmcOpponentUnitModel(Dictionary<byte, IRmcCharacterModel> characters, CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel)
        {
            Characters = characters;
            // Fixed to side B, since this class only models the opponent.
            side = Side.B;
            CharacterTypeEffectApplicationModel = characterTypeEffectApplicationModel;
        }

        public byte UnitID
        {
            get {
                return 1;
            }
        }
        public Dictionary<byte, IRmcCharacterModel> Characters {
            get;
            private set;
        }
        /// <summary>
        /// Slot 1 is the main character. It throws when the slot is absent or holds null instead of
        /// returning null.
        /// </summary>
        public IRmcCharacterModel MainCharacter {
            get {
                byte mainCharacterSlotID = 1;
                if (!Characters.ContainsKey(mainCharacterSlotID)) {
                    throw new System.Exception(string.Format("UserUnit does not contain a character in MainCharacterSlotID:{0}.", mainCharacterSlotID));
                }
                
                if (Characters[mainCharacterSlotID] == null) {
                    throw new System.Exception(string.Format("RmcUserCharacterModel in MainCharacterSlotID:{0} is null.", mainCharacterSlotID));
                }
                
                return Characters[mainCharacterSlotID];
            }
        }
        public uint TotalMaxLife {
            get {
                // Sums EffectiveLife over all slots on each read, so an empty unit gives 0.
                uint totalMaxLife = 0;
                foreach (IRmcCharacterModel characterModel in Characters.Values) {
                    totalMaxLife += characterModel.EffectiveLife;
                }
                return totalMaxLife;
            }
        }
        public uint TotalCurrentLife {
            get {
                uint totalCurrentLife = 0;
                foreach (IRmcCharacterModel characterModel in Characters.Values) {
                    totalCurrentLife += characterModel.CurrentLife;
                }
                return totalCurrentLife;
            }
        }
        public bool IsLifeMax {
            get {
                // With no characters both totals are 0, so an empty unit counts as full life.
                return TotalCurrentLife >= TotalMaxLife;
            }
        }
        public Side Side {
            get{
                return side;
            }
        }
        public CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel{
            get;
            private set;
        }

        public override string ToString ()
        {
            // Reading MainCharacter here means ToString throws when slot 1 is missing.
            return string.Format ("[RmcOpponentUnitModel: UnitID={0}, Characters={1}, MainCharacter={2}, TotalMaxLife={3}, TotalCurrentLife={4}, Side={5}]", UnitID, Characters, MainCharacter, TotalMaxLife, TotalCurrentLife, Side);
        }

    }
}
