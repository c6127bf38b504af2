/*
 * Holds one helper character as a component under the user player: its character data, its owner,
 * and the unit and slot it has joined. It is built either from values or from a save dictionary,
 * and ToSaveData writes back the same keys the dictionary Initialize reads.
 * MakeBattleCharacterData turns it into the CharacterData used in battle.
 */
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.Model.Battle;
using Landetix.Model.City;

namespace Landetix.GameComponent.WarField.Model.Player {
    public class UserHelperCharacter : ModelBase {
        public int Index { get; private set; }
        public UserCharacterData UserCharacterData { get; private set; }

        public uint OwnerPlayerID { get; private set; }
        public bool IsOwnerFriend { get; private set; }
        public bool JoinedUnit { get; private set; }
        public byte? UnitID { get; private set; }
        public byte? SlotID { get; private set; }

        public UserHelperCharacter() {
        }

        /// <summary>
        /// Sets the helper as not joined; UnitID and SlotID keep whatever values they already had.
        /// </summary>
        public void Initialize(int index, UserCharacterData userCharacterData, uint ownerPlayerID, bool isOwnerFriend) {
            Index = index;
            UserCharacterData = userCharacterData;
            OwnerPlayerID = ownerPlayerID;
            IsOwnerFriend = isOwnerFriend;
            JoinedUnit = false;
        }

        /// <summary>
        /// Each value is parsed from its ToString form, so boxed numbers and strings both work.
        /// Index, UserCharacterData, OwnerPlayerID, IsOwnerFriend and JoinedUnit must be present,
        /// or the dictionary indexer throws. A missing UnitID or SlotID gives null, which matches
        /// ToSaveData leaving them out.
        /// </summary>
        public void Initialize(Dictionary<string, object> saveData, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap) {
            Index = int.Parse(saveData["Index"].ToString());
            UserCharacterData = new UserCharacterData(saveData["UserCharacterData"] as Dictionary<string, object>, cityPowerUpParamMap);
            OwnerPlayerID = uint.Parse(saveData["OwnerPlayerID"].ToString());
            IsOwnerFriend = bool.Parse(saveData["IsOwnerFriend"].ToString());
            JoinedUnit = bool.Parse(saveData["JoinedUnit"].ToString());
            if (saveData.ContainsKey("UnitID")) {
                UnitID = byte.Parse(saveData["UnitID"].ToString());
            } else {
                UnitID = null;
            }
            if (saveData.ContainsKey("SlotID")) {
                SlotID = byte.Parse(saveData["SlotID"].ToString());
            } else {
                SlotID = null;
            }
        }

        /// <summary>
        /// Records both IDs together with the joined flag, so FindUserHelperCharacterJoinedUnit can
        /// match this helper.
        /// </summary>
        public void JoinUnit(byte unitID, byte slotID) {
            JoinedUnit = true;
            UnitID = unitID;
            SlotID = slotID;
        }

        /// <summary>
        /// Copies the stats from UserCharacterData and passes EffectiveLife for three arguments.
        /// The starting battle-skill gauge is full when the owner is a friend and 0 otherwise.
        /// </summary>
        public CharacterData MakeBattleCharacterData() {
            UserCharacterData userCharacterData = this.UserCharacterData;
            CharacterData characterData = new CharacterData(
                0,
                userCharacterData.CharacterID,
                userCharacterData.Name,
                userCharacterData.AttributeID,
                userCharacterData.Rarity,
                userCharacterData.Lv,
                userCharacterData.MaxLv,
                userCharacterData.ExpForCurrentLv,
                userCharacterData.MaxExpForCurrentLv,
                userCharacterData.BelongingTo,
                userCharacterData.JobID,
                userCharacterData.EffectiveLife,
                userCharacterData.EffectiveLife,
                userCharacterData.EffectiveLife,
                userCharacterData.EffectiveAtk,
                userCharacterData.EffectiveDef,
                userCharacterData.EffectiveWis,
                userCharacterData.BattleAIID,
                (int)(this.IsOwnerFriend ? userCharacterData.MaxBtlSklGauge : 0),
                userCharacterData.MaxBtlSklGauge,
                null,
                userCharacterData.Trait,
                userCharacterData.Resistance,
                userCharacterData.Luck,
                userCharacterData.CurrentCharacterTypeID,
                userCharacterData.CurrentCharacterTypeMaturity,
                null
            );
            return characterData;
        }

        /// <summary>
        /// UnitID and SlotID are written only when set, so a helper that never joined a unit
        /// reloads with both null.
        /// </summary>
        public virtual Dictionary<string, object> ToSaveData() {
            Dictionary<string, object> saveData = new Dictionary<string, object>();
            saveData["Index"] = Index;
            saveData["UserCharacterData"] = UserCharacterData.ToSaveData(false);
            saveData["OwnerPlayerID"] = OwnerPlayerID;
            saveData["IsOwnerFriend"] = IsOwnerFriend;
            saveData["JoinedUnit"] = JoinedUnit;
            if (UnitID != null) {
                saveData["UnitID"] = UnitID.Value;
            }
            if (SlotID != null) {
                saveData["SlotID"] = SlotID.Value;
            }
            return saveData;
        }
    }
}
