/*
 * Turns the player's and opponent's PvP units, plus gauge, power and naming data, into a
 * BattleInitParam for the battle scene. A local converter maps each unit's characters to
 * CharacterData, taking stats from a level-max special feature when one is present. The two sides
 * become UnitData with fixed side IDs 1 and 2. The background ID comes from the event background
 * master by event and range. The remaining per-battle values are then set on the built parameter.
 * Skill gauge probabilities are set only for player A, and the listed gauge-max slots only for
 * side B.
 */
using System.Collections.Generic;

using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.City;
using Landetix.Model.SpecialFeature;
using Landetix.Model.SpecialFeature.Character;
using System;

namespace Landetix.GameComponent.Pvp.Model
{
    public class BattleParamBuilder
    {
        /// <summary>
        /// playerSide is used both as the first unit's side ID and as a separate argument to
        /// BattleInitParam.Build.
        /// </summary>
        private readonly uint playerSide = 1;
        private readonly uint opponentSide = 2;

        public BattleInitParam BuildParam(IPvpUnit userUnit, IPvpUserName userName, List<PvpListingDaoEntry.BattleGaugeWeightData> userBattleGaugeWeights, IPvpUnit opponentUnit, IPvpUserName opponentName, List<PvpListingDaoEntry.BattleGaugeWeightData> opponentBattleGaugeWeights, List<byte> skillGaugeMaxSlots, int battlePower, int consecutiveWinCount, int randomSeed, bool isReplay, int eventID, int range)
        {
            // IPvpUnitからCharacterDataへ変換
            Func<IPvpUnit, List<CharacterData>> getCharacterDataListFunc = (unit) =>
                {
                    var cahracterDataList = new List<CharacterData>();
                    unit.Characters.ForEach(character =>
                    {
                        // The explicit cast requires every character in the unit to be a
                        // PvpCharacter; any other IPvpUnit character implementation throws
                        // InvalidCastException here.
                        var specialFeature = ((PvpCharacter)character).gameObject.GetComponent<PvpSpecialFeature>();
                        var specialTypes = new List<Landetix.Model.Battle.SpecialFeatureType>();
                        // These city-power-up stats are the defaults and are kept unless the
                        // LevelMaxModel branch below replaces them.
                        uint atk = character.AtkWithCityPowerUp;
                        uint def = character.DefWithCityPowerUp;
                        uint wis = character.WisWithCityPowerUp;
                        uint maxLife = character.MaxLife;
                        uint effectiveMaxLife = character.EffectiveMaxLife;

                        if (specialFeature != null && specialFeature.SpecialFeatureCharacter.SpecialFeatures.Count > 0)
                        {
                            foreach (var model in specialFeature.SpecialFeatureCharacter.SpecialFeatures)
                            {
                                // Feature type IDs are converted through int, so the model's type
                                // ID values must match the battle enum numerically.
                                specialTypes.Add((Landetix.Model.Battle.SpecialFeatureType)(int)model.TypeID);
                            }

                            // Only when a LevelMaxModel is present are attack, defense, wisdom and
                            // both life values recomputed by the special feature from the
                            // character's city power-up parameters.
                            var levelMaxModel = specialFeature.SpecialFeatureCharacter.GetSpecialFeature<LevelMaxModel>();
                            if (levelMaxModel != null)
                            {
                                var powerUpParams = ((PvpCharacter)character).UserCharacterData.CityPowerUpParams;
                                atk = specialFeature.GetEffectiveAtk(powerUpParams, false);
                                def = specialFeature.GetEffectiveDef(powerUpParams, false);
                                wis = specialFeature.GetEffectiveWis(powerUpParams, false);
                                maxLife = specialFeature.MaxLife;
                                effectiveMaxLife = specialFeature.EffectiveMaxLife;
                            }
                        }

                        // effectiveMaxLife fills two consecutive arguments, and the reserved loot
                        // list always starts empty.
                        var characterData = new CharacterData(character.SlotID, character.CharacterID, character.Name,
                                                              character.AttributeID, character.Rarity, character.Lv,
                                                              character.MaxLv, character.ExpForCurrentLv,
                                                              character.MaxExpForCurrentLv, character.BelongingTo,
                                                              character.JobID, maxLife, effectiveMaxLife, effectiveMaxLife,
                                                              atk, def, wis, 100001, 0, character.MaxBtlSklGauge,
                                                              new List<Landetix.Model.Battle.CharacterReservedLoot>(), character.Trait,
                                                              character.Resistance, character.Luck, character.CurrentCharacterTypeID,
                                                              character.CurrentCharacterTypeMaturity, specialTypes);
                        cahracterDataList.Add(characterData);
                    });
                    return cahracterDataList;
                };

            // unit
            var playerSideUnitData = new BattleInitParam.UnitData(playerSide, userUnit.UnitID, getCharacterDataListFunc(userUnit), userUnit.MainCharacter.SlotID, null, false);
            var opponentSideUnitData = new BattleInitParam.UnitData(opponentSide, opponentUnit.UnitID, getCharacterDataListFunc(opponentUnit), opponentUnit.MainCharacter.SlotID, null, false);

            // bg
            const uint BG_ID = 1;

            // Looks up the background for this event and range, falling back to a default ID when
            // no master or entry is found.
            uint battleBgID = GetBattleBgID(eventID, range);

            var bgParam = new BattleInitParam.BGParam(0, BG_ID, battleBgID);

            // battle param
            var initParam = BattleInitParam.Build("Pvp.BattleInitParam", playerSideUnitData, opponentSideUnitData, playerSide, bgParam, randomSeed, null, null);

            // SkillGauge
            var userSkillGaugeRates = new List<UInt32>();
            // Rates and weights are filled pairwise in the same order, so index i of both lists
            // describes one entry; e.g. entries (Gauge 3, Weight 50) and (Gauge 5, Weight 10) give
            // rates [3,5] and weights [50,10].
            var userSkillGaugeWights = new List<UInt32>();
            userBattleGaugeWeights.ForEach(battleGaugeWeight =>
            {
                userSkillGaugeRates.Add((uint)battleGaugeWeight.Gauge);
                userSkillGaugeWights.Add((uint)battleGaugeWeight.Weight);
            });
            var opponentSkillGaugeRates = new List<UInt32>();
            var opponentSkillGaugeWights = new List<UInt32>();
            opponentBattleGaugeWeights.ForEach(battleGaugeWeight =>
            {
                opponentSkillGaugeRates.Add((uint)battleGaugeWeight.Gauge);
                opponentSkillGaugeWights.Add((uint)battleGaugeWeight.Weight);
            });

            // Stays 0 when no character has a FirstAttackModel. Otherwise Probability is scaled by
            // 100 and truncated, e.g. 0.25 becomes 25. The last character found sets the value,
            // and the opponent's characters are checked after the user's.
            uint specialFeatureFirstAttackProb = 0;
            userUnit.Characters.ForEach(character =>
            {
                var specialFeature = ((PvpCharacter)character).gameObject.GetComponent<PvpSpecialFeature>();
                if (specialFeature == null)
                {
                    // Returning from the lambda skips only this character; the ForEach continues
                    // with the next one.
                    return;
                }
                var firstAttackModel = specialFeature.SpecialFeatureCharacter.GetSpecialFeature<FirstAttackModel>();
                if (firstAttackModel != null)
                {
                    specialFeatureFirstAttackProb = (uint)(firstAttackModel.Probability * 100);
                }
            });
            opponentUnit.Characters.ForEach(character =>
            {
                var specialFeature = ((PvpCharacter)character).gameObject.GetComponent<PvpSpecialFeature>();
                if (specialFeature == null)
                {
                    return;
                }
                var firstAttackModel = specialFeature.SpecialFeatureCharacter.GetSpecialFeature<FirstAttackModel>();
                if (firstAttackModel != null)
                {
                    specialFeatureFirstAttackProb = (uint)(firstAttackModel.Probability * 100);
                }
            });

            // Only player A's gauge rates and weights are passed to the parameter here.
            initParam.SetSkillGaugeProbDataOfPlayerA(userSkillGaugeRates.ToArray(), userSkillGaugeWights.ToArray());

            // BattlePowerNum
            initParam.BattlePowerNum = (uint)battlePower;

            // ConsecutiveWinCount
            initParam.ConsecutiveWinCount = (uint)consecutiveWinCount;

            // IsReplay
            initParam.IsReplay = isReplay;

            // Name
            initParam.SetNameOfPlayerA(userName.Name);
            initParam.SetNameOfPlayerB(opponentName.Name);

            // TransSceneOnBattleFinished
            initParam.TransSceneOnBattleFinished = Scenes.Pvp;

            // SpecailFeatureFirstAttackProb
            initParam.SpecailFeatureFirstAttackProb = specialFeatureFirstAttackProb;

			// setSkillGaugeMax
			foreach (var skillGaugeMaxSlot in skillGaugeMaxSlots)
			{
                // Each listed slot is applied to side B's index. An empty list sets no gauge max,
                // and a repeated slot is simply set again.
                initParam.SetSkillGaugeMax( (uint)Side.B.GetIndex(), skillGaugeMaxSlot );
			}

            return initParam;
        }

        /// <summary>
        /// Reads the background master from the heap manager, keyed by the full type name, then
        /// finds the entry for this event ID and range.
        /// </summary>
        private uint GetBattleBgID(int eventID, int range)
        {
            var key = typeof(PvpEventBgMaster).ToString();
            var pvpEventBgMaster = TeldaRel.Transaction.HeapManager.Get(key) as PvpEventBgMaster;
            if (pvpEventBgMaster == null)
            {
                Debug.LogError("failed to Get PvpEventBgMaster from HeapManager");
                return 3; // default Bg ID
            }

            var pvpEventBgMasterEntry = pvpEventBgMaster.FindByEventIDAndRange(eventID, range);
            if (pvpEventBgMasterEntry != null)
            {
                return (uint)pvpEventBgMasterEntry.BattleBgID;
            }

            return 3; // default Bg ID
        }
    }
}
