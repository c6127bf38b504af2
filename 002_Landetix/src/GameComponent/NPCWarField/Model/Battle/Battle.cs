/*
 * Keeps the state of one attack in the war field: the attacking and defending units, the unit that
 * strikes first, two optional positions, a count of battles fought, a snapshot of the latest
 * result and an enemy battle log. Initialzie starts a session and derives a base random seed from
 * the Unix time, and IncrementBattleCount moves the seed that RandomSeed reports. SetBattleResult
 * turns a finished Landetix.Model.Battle.BattleResult into per-character snapshots of slot, life
 * and skill gauge, and copies its enemy log. ToSaveData and LoadSaveData use the same dictionary
 * keys. Units are stored as Side/UnitID pairs and the area as its ID, and both are looked up again
 * through the IWarField on load, so the war field's players, decks and areas must be in place
 * before loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Battle;
using Landetix.GameComponent.NPCWarField.Model.Character;

namespace Landetix.GameComponent.NPCWarField.Model.Battle {
    using BattleResult = Landetix.Model.Battle.BattleResult;
    public class Battle {
        public IUnit AttackingUnit {
            get; private set;
        }
        public IUnit DefendingUnit {
            get; private set;
        }
        /// <summary>
        /// Publicly settable and not reset by Initialzie; it is saved and restored as a Side/UnitID
        /// pair like the other two units.
        /// </summary>
        public IUnit FirstAttackUnit {
            get; set;
        }
        /// <summary>
        /// Only the area's ID is saved, and on load it is looked up in warField.NPCAreas; an ID
        /// with no matching area makes LoadSaveData throw.
        /// </summary>
        public IArea SerialBattleArea {
            get; set;
        }
        public uint BattleCount {
            get; private set;
        }
        /// <summary>
        /// Null after Initialzie or ClearBattleResult. While it is null, ToSaveData writes no
        /// "BattleResult" entry, so WonSide and DefendingUnitIndex are not saved either.
        /// </summary>
        public ResultVelueObject BattleResult {
            get; private set;
        }
        /// <summary>
        /// Both positions are null when not set. ToSaveData leaves out null ones, and LoadSaveData
        /// sets any that are missing back to null.
        /// </summary>
        public Vector3? AttackingUnitStopPosition {
            get; set;
        }
        public Vector3? ContactPosition {
            get; set;
        }
        /// <summary>
        /// Set to 0 by Initialzie and later taken from BattleResult.GetWonSide.
        /// </summary>
        public uint WonSide {
            get; private set;
        }
        public int DefendingUnitIndex {
            get; private set;
        }
        /// <summary>
        /// The effective seed is the base plus the battle count, so each increment gives the next
        /// battle a new seed. For example, a base of 500 gives 500 at count 0 and 501 after one
        /// IncrementBattleCount.
        /// </summary>
        public int RandomSeed {
            get { return randomSeed + (int)BattleCount; }
        }

        /// <summary>
        /// Base seed only. It keeps this starting value until Initialzie runs or a save with
        /// "RandomSeed" is loaded.
        /// </summary>
        private int randomSeed = int.MinValue;

        /// <summary>
        /// SetBattleResult fills this same object through Copy. LoadSaveData replaces it with a new
        /// object only when the save has a "Log" entry.
        /// </summary>
        public BattleResultForEnemeyBattleLog EnemyBattleLog = new BattleResultForEnemeyBattleLog();

        /// <summary>
        /// Resets the units, count, result, WonSide and DefendingUnitIndex. FirstAttackUnit,
        /// SerialBattleArea, the two positions and EnemyBattleLog keep what they held.
        /// </summary>
        public void Initialzie(IUnit attackingUnit, IUnit defendingUnit)
        {
            AttackingUnit = attackingUnit;
            DefendingUnit = defendingUnit;
            BattleCount = 0;
            BattleResult = null;
            WonSide = 0;
            DefendingUnitIndex = 1;
            
            // The remainder lies between 0 and 1073741822, which fits in an int and leaves room to
            // add BattleCount in RandomSeed.
            randomSeed = (int)(DateUtil.UnixTime() % 1073741823L);
        }

        /// <summary>
        /// Swaps only the defender; the count, the result and DefendingUnitIndex are left as they
        /// are.
        /// </summary>
        public void SetDefendingUnit(IUnit defendingUnit) {
            DefendingUnit = defendingUnit;
        }

        /// <summary>
        /// Each call raises RandomSeed by one, because that getter adds BattleCount to the base.
        /// </summary>
        public void IncrementBattleCount() {
            BattleCount += 1;
        }

        /// <summary>
        /// Takes WonSide and DefendingUnitIndex from the engine result, then rebuilds both sides as
        /// value snapshots in the source list order.
        /// </summary>
        public void SetBattleResult(BattleResult battleResult)
        {
            WonSide = battleResult.GetWonSide();
            DefendingUnitIndex = battleResult.defendingUnitIndex;

            // Each snapshot stores the numbers as they are at this call, so later changes to the
            // CharacterData objects do not show in BattleResult.
            var attackingUnitCharacters = new List<ResultCharacterValueObject>();
            battleResult.AttackingUnitCharacters.ForEach(characterData => {
                attackingUnitCharacters.Add(MakeResultCharacter(characterData));
            });
            var defendingUnitCharacters = new List<ResultCharacterValueObject>();
            battleResult.DefendingUnitCharacters.ForEach(characterData => {
                defendingUnitCharacters.Add(MakeResultCharacter(characterData));
            });

            BattleResult = new ResultVelueObject(
                attackingUnitCharacters,
                defendingUnitCharacters,
                battleResult.attackingUnitHelperCharacterSlotID,
                battleResult.defendingUnitHelperCharacterSlotID
                );

            // Passes the result's log to Copy on the existing EnemyBattleLog object instead of
            // assigning a new object.
            EnemyBattleLog.Copy(battleResult.resultForEnemyBattleLog);

        }

        /// <summary>
        /// Only the result is cleared. WonSide and DefendingUnitIndex keep their values but are no
        /// longer written by ToSaveData.
        /// </summary>
        public void ClearBattleResult()
        {
            BattleResult = null;
        }

        private ResultCharacterValueObject MakeResultCharacter(CharacterData characterData) {
            return new ResultCharacterValueObject(
                characterData.SlotID,
                characterData.CurrentLife, 
                characterData.CurrentBtlSklGauge
            );
        }

        /// <summary>
        /// Resolves a saved Side/UnitID pair to a live unit by finding the player for that side and
        /// searching its deck for the UnitID. It throws if either step finds nothing.
        /// </summary>
        private IUnit FindUnitByDict(Dictionary<string, object> unitDict, IWarField warField)
        {
            // Parsing the ToString output accepts values boxed as any numeric type or as strings.
            // UnitID must fit in a byte (0 to 255), or byte.Parse throws.
            var side = uint.Parse(unitDict["Side"].ToString());
            var unitID = byte.Parse(unitDict["UnitID"].ToString());
            var player = warField.GetPlayerBySide(side);

            if (player != null) {
                var foundUnit = player.Deck.Units.Find(
                    (u) => { return u.UnitID == unitID; }
                    );
                if (foundUnit != null) return foundUnit;
            }
            // Reached when there is no player for the side or no unit in that player's deck
            // matches.
            throw new Exception(
                "Invalid session. Unit not exists. Side:"
                + side + " UnitID:" + unitID
            );
        }

        /// <summary>
        /// Restores every field from a ToSaveData dictionary. Optional keys that are absent set
        /// their field to null, but BattleCount is required. Any unit or area that cannot be
        /// resolved throws, which can leave the fields set so far already overwritten.
        /// </summary>
        public void LoadSaveData(Dictionary<string, object> saveData, IWarField warField)
        {

            if (saveData.ContainsKey("AttackingUnit")) {
                var attackingUnitDict = saveData["AttackingUnit"] as Dictionary<string, object>;
                AttackingUnit = FindUnitByDict(attackingUnitDict, warField); 
            }
            else {
                AttackingUnit = null;
            }
            if (saveData.ContainsKey("DefendingUnit"))
            {
                var defendingUnitDict = saveData["DefendingUnit"] as Dictionary<string, object>;
                DefendingUnit = FindUnitByDict(defendingUnitDict, warField);
            }
            else
            {
                DefendingUnit = null;
            }
            if( saveData.ContainsKey("FirstAttackUnit") ){
                var firstAttackUnitDict = saveData["FirstAttackUnit"] as Dictionary<string, object>;
                FirstAttackUnit = FindUnitByDict(firstAttackUnitDict, warField);
            }
            else
            {
                FirstAttackUnit = null;
            }
 
            if (saveData.ContainsKey("AttackingUnitStopPosition"))
            {
                var posDict = saveData["AttackingUnitStopPosition"] as Dictionary<string, object>;
                this.AttackingUnitStopPosition = new Vector3(
                    float.Parse(posDict["x"].ToString()),
                    float.Parse(posDict["y"].ToString()),
                    float.Parse(posDict["z"].ToString())
                );
            }
            else
            {
                this.AttackingUnitStopPosition = null;
            }

            if (saveData.ContainsKey("ContactPosition"))
            {
                var posDict = saveData["ContactPosition"] as Dictionary<string, object>;
                this.ContactPosition = new Vector3(
                    float.Parse(posDict["x"].ToString()),
                    float.Parse(posDict["y"].ToString()),
                    float.Parse(posDict["z"].ToString())
                );
            }
            else
            {
                this.ContactPosition = null;
            }

            if ( saveData.ContainsKey("SerialBattleAreaID") ) {
                var areaId = uint.Parse(saveData["SerialBattleAreaID"].ToString());
                SerialBattleArea = warField.NPCAreas.GetAreaByID(areaId);
                if (SerialBattleArea == null) {
                    throw new Exception(
                         "Invalid session. Area not exists. AreaID:" + areaId
                    );
                }
            } else {
                SerialBattleArea = null;
            }
            
            // Required; the dictionary indexer throws if it is absent. It must be restored before
            // the "RandomSeed" step below, which subtracts it.
            BattleCount = uint.Parse(saveData["BattleCount"].ToString());

            if (saveData.ContainsKey("BattleResult")) {
                // Mirrors makeCharacterDict in ToSaveData, reading the same three keys back into
                // their byte, uint and int types.
                var makeResultCharacter = new Func<Dictionary<string, object>, ResultCharacterValueObject>(
                    (resultCharacterDict) => {
                        return new ResultCharacterValueObject(
                            byte.Parse(resultCharacterDict["SlotID"].ToString()),
                            uint.Parse(resultCharacterDict["CurrentLife"].ToString()),
                            int.Parse(resultCharacterDict["CurrentBtlSklGauge"].ToString())
                        );
                });
                var resultDict = saveData["BattleResult"] as Dictionary<string, object>;
                var attackingUnitCharacters = new List<ResultCharacterValueObject>();
                (resultDict["AttackingUnitCharacters"] as List<object>).ForEach(resultCharacterObject => {
                        attackingUnitCharacters.Add(makeResultCharacter(resultCharacterObject as Dictionary<string, object>));
                });
                var defendingUnitCharacters = new List<ResultCharacterValueObject>();
                (resultDict["DefendingUnitCharacters"] as List<object>).ForEach(resultCharacterObject => {
                    defendingUnitCharacters.Add(makeResultCharacter(resultCharacterObject as Dictionary<string, object>));
                });
                // This depends on DefendingUnit having been restored above. Only the defending
                // side's count is checked against the live unit's character count.
                if (defendingUnitCharacters.Count != DefendingUnit.Characters.Count) {
                    throw new Exception(
                        "Invalid session. Inconsistant charasters in unit. Side:" 
                        + DefendingUnit.Side + " UnitID:"
                        + DefendingUnit.UnitID
                        );
                }


                // A missing key leaves the helper slot null, which matches ToSaveData leaving out
                // null slots.
                byte? attackingUnitHelperCharacterSlot=null;
                if(resultDict.ContainsKey("AttackingUnitHelperCharacterSlot")){
                    attackingUnitHelperCharacterSlot = byte.Parse(resultDict["AttackingUnitHelperCharacterSlot"].ToString());
                    
                }

                byte? defendingUnitHelperCharacterSlot = null;
                if(resultDict.ContainsKey("DefendingUnitHelperCharacterSlot")){
                    defendingUnitHelperCharacterSlot = byte.Parse(resultDict["DefendingUnitHelperCharacterSlot"].ToString());
                }
                BattleResult = new ResultVelueObject(
                    attackingUnitCharacters,
                    defendingUnitCharacters,
                    attackingUnitHelperCharacterSlot,
                    defendingUnitHelperCharacterSlot
                );

                // If either key is missing, WonSide or DefendingUnitIndex keeps its current value
                // and is not reset.
                if (resultDict.ContainsKey("WonSide")) {
                    WonSide = uint.Parse(resultDict["WonSide"].ToString());
                }
                if( resultDict.ContainsKey("DefendingUnitIndex")){
                    DefendingUnitIndex = int.Parse(resultDict["DefendingUnitIndex"].ToString());
                }
            }
            else {
                BattleResult = null;
            }

            // The stored value is the effective seed written by ToSaveData, which already includes
            // BattleCount, so BattleCount is taken off to get the base back.
            if(saveData.ContainsKey("RandomSeed"))
            {
                var parsedRandomSeed = int.Parse(saveData["RandomSeed"].ToString());
                this.randomSeed = parsedRandomSeed - (int)BattleCount;
            }
            else
            {
                // The base goes back to the value the field starts with, so RandomSeed becomes
                // int.MinValue plus BattleCount.
                this.randomSeed = int.MinValue;
            }
            
            // With no "Log" entry, EnemyBattleLog is left as it was before the load.
            if(saveData.ContainsKey("Log")){

                var logDictionary = saveData["Log"] as Dictionary<string, object>;
                EnemyBattleLog = new BattleResultForEnemeyBattleLog();
                // Saves made before the result was kept have no "result".
                if (logDictionary.ContainsKey("result")) {
                    EnemyBattleLog.result = int.Parse(logDictionary["result"].ToString());
                }
                // Apart from "result", every log key is required, and a missing one throws from
                // the indexer.
                EnemyBattleLog.attack_first_flag = int.Parse(logDictionary["attack_first_flag"].ToString());
                EnemyBattleLog.passiveSkillIDNum = int.Parse(logDictionary["passiveSkillIDNum"].ToString());
                EnemyBattleLog.resists1Num = int.Parse(logDictionary["resists1Num"].ToString());
                EnemyBattleLog.resists2Num = int.Parse(logDictionary["resists2Num"].ToString());
                EnemyBattleLog.resists3Num = int.Parse(logDictionary["resists3Num"].ToString());
                EnemyBattleLog.resists4Num = int.Parse(logDictionary["resists4Num"].ToString());
                EnemyBattleLog.resists5Num = int.Parse(logDictionary["resists5Num"].ToString());
                EnemyBattleLog.resists6Num = int.Parse(logDictionary["resists6Num"].ToString());
                EnemyBattleLog.killer1Num = int.Parse(logDictionary["killer1Num"].ToString());
                EnemyBattleLog.killer2Num = int.Parse(logDictionary["killer2Num"].ToString());
                EnemyBattleLog.leaderSkill = int.Parse(logDictionary["leaderSkill"].ToString());
                EnemyBattleLog.specialAttackId = int.Parse(logDictionary["specialAttackId"].ToString());
                EnemyBattleLog.skillId11 = int.Parse(logDictionary["skillId11"].ToString());
                EnemyBattleLog.skillId12 = int.Parse(logDictionary["skillId12"].ToString());
                EnemyBattleLog.skillId13 = int.Parse(logDictionary["skillId13"].ToString());
                EnemyBattleLog.skillId14 = int.Parse(logDictionary["skillId14"].ToString());
                EnemyBattleLog.skillId15 = int.Parse(logDictionary["skillId15"].ToString());
                EnemyBattleLog.skillId21 = int.Parse(logDictionary["skillId21"].ToString());
                EnemyBattleLog.skillId22 = int.Parse(logDictionary["skillId22"].ToString());
                EnemyBattleLog.skillId23 = int.Parse(logDictionary["skillId23"].ToString());
                EnemyBattleLog.skillId24 = int.Parse(logDictionary["skillId24"].ToString());
                EnemyBattleLog.skillId25 = int.Parse(logDictionary["skillId25"].ToString());
                EnemyBattleLog.comboSkill = logDictionary["comboSkill"].ToString();

            }
        }

        /// <summary>
        /// Builds the dictionary that LoadSaveData reads. Units are written as Side/UnitID pairs
        /// for FindUnitByDict, the area as its ID, and null fields are left out.
        /// </summary>
        public Dictionary<string, object> ToSaveData() {
            var data = new Dictionary<string, object>();

            if (AttackingUnit != null) {
                var attackingUnitDict = new Dictionary<string, object>
                    {
                        {"Side", AttackingUnit.Side},
                        {"UnitID", AttackingUnit.UnitID}
                    };
                data.Add("AttackingUnit", attackingUnitDict);    
            }
            if (DefendingUnit != null) {
                var defendingUnitDict = new Dictionary<string, object>
                    {
                        {"Side", DefendingUnit.Side},
                        {"UnitID", DefendingUnit.UnitID}
                    };
                data.Add("DefendingUnit", defendingUnitDict);
            }
            if (FirstAttackUnit != null) {
                var firstAttackUnitDict = new Dictionary<string, object>{
                    {"Side", FirstAttackUnit.Side},
                    {"UnitID", FirstAttackUnit.UnitID}
                };
                data.Add("FirstAttackUnit", firstAttackUnitDict);  
            }

            if (this.AttackingUnitStopPosition != null) {
                var posDict = new Dictionary<string, object>
                {
                    {"x", this.AttackingUnitStopPosition.Value.x},
                    {"y", this.AttackingUnitStopPosition.Value.y},
                    {"z", this.AttackingUnitStopPosition.Value.z}
                };
                data.Add("AttackingUnitStopPosition", posDict);
            }

            if (this.ContactPosition != null)
            {
                var posDict = new Dictionary<string, object>
                {
                    {"x", this.ContactPosition.Value.x},
                    {"y", this.ContactPosition.Value.y},
                    {"z", this.ContactPosition.Value.z}
                };
                data.Add("ContactPosition", posDict);
            }
            

            if (SerialBattleArea != null) {
                data.Add("SerialBattleAreaID", SerialBattleArea.ID);
            }

            // Always written, because LoadSaveData requires this key.
            data.Add("BattleCount", BattleCount);

            if (BattleResult != null) {
                var makeCharacterDict = new Func<ResultCharacterValueObject, Dictionary<string, object>>(
                    (resultCharacter) => {
                        var characterDict = new Dictionary<string, object>();
                        characterDict.Add("SlotID", resultCharacter.SlotID);
                        characterDict.Add("CurrentLife", resultCharacter.CurrentLife);
                        characterDict.Add("CurrentBtlSklGauge", resultCharacter.CurrentBtlSklGauge);
                        return characterDict;
                });

                var attackingCharacterObjects = new List<object>();
                BattleResult.AttackingUnitCharacters.ForEach(resuctCharacter => {
                    attackingCharacterObjects.Add(makeCharacterDict(resuctCharacter));
                });
                var deffendingCharacterObjects = new List<object>();
                BattleResult.DefendingUnitCharacters.ForEach(resuctCharacter => {
                    deffendingCharacterObjects.Add(makeCharacterDict(resuctCharacter));
                });

                var battleResultDict = new Dictionary<string, object>(){
                    {"AttackingUnitCharacters", attackingCharacterObjects },
                    {"DefendingUnitCharacters", deffendingCharacterObjects }
                };
                
                if( BattleResult.AttackingUnitHelperCharacterSlot != null ){
                    battleResultDict["AttackingUnitHelperCharacterSlot"] = BattleResult.AttackingUnitHelperCharacterSlot.Value;
                }
                if( BattleResult.DefendingUnitHelperCharacterSlot != null ){
                    battleResultDict["DefendingUnitHelperCharacterSlot"] = BattleResult.DefendingUnitHelperCharacterSlot.Value;
                }
                
                // WonSide and DefendingUnitIndex are saved only inside the result block, so they
                // are not kept when there is no result.
                battleResultDict["WonSide"] = WonSide;
                
                battleResultDict["DefendingUnitIndex"] = DefendingUnitIndex;
                
                data["BattleResult"] = battleResultDict;
            }

            // Writes the effective seed and not the base. For example, base 1000 with BattleCount
            // 3 writes 1003, and LoadSaveData subtracts 3 to get 1000 back.
            data.Add("RandomSeed", this.RandomSeed);
            
            // The log is saved only when its result is nonzero. A log whose result is 0 is
            // dropped, and a later load keeps whatever EnemyBattleLog already held.
            if(EnemyBattleLog.result != 0 ){
                var logDictionary = new Dictionary<string, object>();
                logDictionary["attack_first_flag"] = EnemyBattleLog.attack_first_flag;
                logDictionary["passiveSkillIDNum"] = EnemyBattleLog.passiveSkillIDNum;
                logDictionary["resists1Num"] = EnemyBattleLog.resists1Num;
                logDictionary["resists2Num"] = EnemyBattleLog.resists2Num;
                logDictionary["resists3Num"] = EnemyBattleLog.resists3Num;
                logDictionary["resists4Num"] = EnemyBattleLog.resists4Num;
                logDictionary["resists5Num"] = EnemyBattleLog.resists5Num;
                logDictionary["resists6Num"] = EnemyBattleLog.resists6Num;
                logDictionary["killer1Num"] = EnemyBattleLog.killer1Num;
                logDictionary["killer2Num"] = EnemyBattleLog.killer2Num;
                logDictionary["result"] = EnemyBattleLog.result;
                logDictionary["leaderSkill"] = EnemyBattleLog.leaderSkill;
                logDictionary["specialAttackId"] = EnemyBattleLog.specialAttackId;
                logDictionary["skillId11"] = EnemyBattleLog.skillId11;
                logDictionary["skillId12"] = EnemyBattleLog.skillId12;
                logDictionary["skillId13"] = EnemyBattleLog.skillId13;
                logDictionary["skillId14"] = EnemyBattleLog.skillId14;
                logDictionary["skillId15"] = EnemyBattleLog.skillId15;
                logDictionary["skillId21"] = EnemyBattleLog.skillId21;
                logDictionary["skillId22"] = EnemyBattleLog.skillId22;
                logDictionary["skillId23"] = EnemyBattleLog.skillId23;
                logDictionary["skillId24"] = EnemyBattleLog.skillId24;
                logDictionary["skillId25"] = EnemyBattleLog.skillId25;
                logDictionary["comboSkill"] = EnemyBattleLog.comboSkill;
                
                data["Log"] = logDictionary;
            }

            return data;
        }

        /// <summary>
        /// Snapshot of both sides' characters plus an optional helper slot for each side. The
        /// setters are private, and the lists are kept as passed; both callers pass newly built
        /// lists.
        /// </summary>
        public class ResultVelueObject {
            public ResultVelueObject(List<ResultCharacterValueObject> attackingUnitCharacters,
                List<ResultCharacterValueObject> defendingUnitCharacters,
                byte? attackingUnitHelperCharacterSlot,
                byte? defendingUnitHelperCharacterSlot
                )
            {
                AttackingUnitCharacters = attackingUnitCharacters;
                DefendingUnitCharacters = defendingUnitCharacters;
                AttackingUnitHelperCharacterSlot = attackingUnitHelperCharacterSlot;
                DefendingUnitHelperCharacterSlot = defendingUnitHelperCharacterSlot;
            }
            public List<ResultCharacterValueObject> AttackingUnitCharacters {
                get; private set;
            }
            public List<ResultCharacterValueObject> DefendingUnitCharacters {
                get; private set;
            }
            public byte? AttackingUnitHelperCharacterSlot {
                get; private set;
            }
            public byte? DefendingUnitHelperCharacterSlot {
                get; private set;
            }
        }

        /// <summary>
        /// Holds one character's slot, life and skill gauge at the moment of the snapshot; the
        /// values cannot be changed after construction.
        /// </summary>
        public class ResultCharacterValueObject {
            public ResultCharacterValueObject(
                byte slotID,
                uint currentLife,
                int currentBtlSklGauge)
            {
                SlotID = slotID;
                CurrentLife = currentLife;
                CurrentBtlSklGauge = currentBtlSklGauge;
            }
            public byte SlotID {
                get; private set;
            }
            public uint CurrentLife {
                get; private set;
            }
            public int CurrentBtlSklGauge {
                get; private set;
            }
        }
    }
}
