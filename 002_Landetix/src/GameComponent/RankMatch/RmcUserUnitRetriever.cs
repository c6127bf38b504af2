/*
 * Reads a deck's organized characters from the datastore and turns them into rank-match unit
 * models. Both methods first map the attribute IDs 2 to 5 to the matching power-up setting from
 * the city params. They then pool the basic effects of each character's current type into a shared
 * effect model. RetrieveUnits groups a whole deck by unit ID and slot ID and pools effects per
 * unit; RetrieveUnit does the same for one unit and returns null if that unit has no characters.
 * Every character model in a unit is built with the same effect model instance that the unit model
 * receives.
 */
using TeldaRel;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using Landetix.Model.RankMatch;
using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// ユーザーのユニットのデータを取得するクラス
    /// </summary>
    public class RmcUserUnitRetriever
    {
        /// <summary>
        /// [Constructor]
        /// </summary>
        public RmcUserUnitRetriever()
        {
        }

        /// <summary>
        /// ユーザーの指定された隊の情報を取得する
        /// </summary>
        /// <param name="deckID">デッキID</param>
        /// <returns>ユニットのデータ</returns>
        public Dictionary<byte, IRmcUnitModel> RetrieveUnits(byte deckID)
        {
            //
            // 天守レベルによる補正値を取得
            //
            CityModel cityModel = ModelFacade.Get<CityModel>();
            {
                // とりあえずここで読込
                cityModel.Initialize(null);
            }
            // Initialize runs on every call before the params are read, and the four per-type
            // settings below come from this result.
            CityModel.CityParams cityParams = cityModel.GetCityParams();

            // 種別ID - パワーアップ設定のマッピング情報
            Dictionary<uint, CityModel.PowerUpParams> originalParamsByCharacterAttributeID =
                new Dictionary<uint, CityModel.PowerUpParams>()
            {
                { 2, cityParams.SpearParams },  // 種別ID 2：槍｜AttackTypeIdで受けれる
                { 3, cityParams.HorseParams },  // 種別ID 3：騎｜AttackTypeIdで受けれる
                { 4, cityParams.BowParams },    // 種別ID 4：弓｜AttackTypeIdで受けれる
                { 5, cityParams.GunParams },    // 種別ID 5：銃｜AttackTypeIdで受けれる
            };

            //
            // datastoreから情報取得
            //
            OrganizedCharacterRetriever retriever = new OrganizedCharacterRetriever();
            // Only entries of the requested deck are fetched; the check at the top of the second
            // loop rejects any that disagree.
            List<OrganizedCharacter> organizedCharacters =
                retriever.RetrieveCharacters((UserDeckCharacterDataEntry entry) => { return entry.DeckID == deckID; });
            // Outer key is UnitID, inner key is SlotID.
            var ret = new Dictionary<byte, Dictionary<byte, IRmcCharacterModel>>();
            // One trait slot strategy and one type builder are shared by every character built in
            // this call.
            IInheritedTraitSlotStrategy traitSlotStrategy = new InheritedTraitSlotStrategyBuilder().Build();
            CharacterTypeBuilder characterTypeBuilder = new CharacterTypeBuilder();
            // 総大将の効果（遺伝）
            Dictionary<byte, CharacterTypeEffectApplicationModel> commanderEffectApplicationModelByUnitID =
                new Dictionary<byte, CharacterTypeEffectApplicationModel>();
            // First pass: every character's basic effects are added to its unit's effect model, so
            // the model is complete before any character is built. For example, unit 1 with A
            // (effects e1, e2) and B (e3) ends with e1, e2, e3. An effect found on two characters
            // is added twice.
            foreach (OrganizedCharacter organizedCharacter in organizedCharacters)
            {
                if (!commanderEffectApplicationModelByUnitID.ContainsKey(organizedCharacter.UnitID))
                {
                    commanderEffectApplicationModelByUnitID[organizedCharacter.UnitID] = new CharacterTypeEffectApplicationModel();
                }
                CharacterTypeEffectApplicationModel inheritanceEffect = commanderEffectApplicationModelByUnitID[organizedCharacter.UnitID];
                foreach (var effect in organizedCharacter.UserCharacterModel.CurrentCharacterTypeModel.BasicEffects)
                {
                    inheritanceEffect.CharacterTypeEffects.Add(effect);
                }
            }
            // Second pass builds the character models; each one receives the finished effect model
            // of its unit.
            foreach (OrganizedCharacter organizedCharacter in organizedCharacters)
            {
                if (organizedCharacter.DeckID != deckID)
                {
                    throw new Exception(string.Format("Inconsistent DeckID:{0} and {1}!", deckID, organizedCharacter.DeckID));
                }
                if (!ret.ContainsKey(organizedCharacter.UnitID))
                {
                    ret.Add(organizedCharacter.UnitID, new Dictionary<byte, IRmcCharacterModel>());
                }
                UserCharacterModel userCharacterModel = organizedCharacter.UserCharacterModel;
                // Stays null for attribute IDs outside 2 to 5. For example, attribute 3 gets
                // HorseParams, while attribute 1 gets no power-up.
                CityModel.PowerUpParams? powerUpParams = null;
                if (originalParamsByCharacterAttributeID != null)
                {
                    // 天守レベル補正
                    if (originalParamsByCharacterAttributeID.ContainsKey(userCharacterModel.AttributeID))
                    {
                        powerUpParams = originalParamsByCharacterAttributeID[userCharacterModel.AttributeID];
                    }
                }
                // TraitModelBuilder.BuildByTraitIDs is passed as a delegate and is not called
                // here.
                IRmcCharacterModel characterModel = new RmcUserCharacterModel(
                      userCharacterModel.CharacterID
                    , userCharacterModel.CharacterExp
                    , userCharacterModel.Luck
                    , userCharacterModel.CharacterLimitBreakLevel
                    , userCharacterModel.CurrentCharacterTypeID
                    , userCharacterModel.CharacterTypeMaturity
                    , userCharacterModel.MaturedCharacterTypeIDs
                    , characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(userCharacterModel.MaturedCharacterTypeIDs)
                    , powerUpParams
                    , organizedCharacter.UnitID
                    , organizedCharacter.SlotID
                    , userCharacterModel.GetInheritedTraits()
                    , traitSlotStrategy
                    , TraitModelBuilder.BuildByTraitIDs
                    , userCharacterModel.CurrentCharacterTypeModel
                    , commanderEffectApplicationModelByUnitID[organizedCharacter.UnitID]
                    );
                // Dictionary.Add throws if two characters in one unit share a SlotID.
                ret[organizedCharacter.UnitID].Add(organizedCharacter.SlotID, characterModel);
            }

            // モデルを組み立てて追加する
            var units = new Dictionary<byte, IRmcUnitModel>();

            // One unit model is made for each unit ID that had at least one character.
            foreach (var pair in ret)
            {
                var unitID = pair.Key;
                // The unit model receives the same effect model instance that its characters hold.
                var unit = new RmcUserUnitModel(unitID, pair.Value, commanderEffectApplicationModelByUnitID[unitID]);
                units.Add(unitID, unit);
            }

            // Units with no characters in the deck are absent, and an empty deck yields an empty
            // dictionary.
            return units;
        }
        
        /// <summary>
        /// ユーザーの指定された隊の情報を取得する
        /// </summary>
        /// <param name="deckID">デッキID</param>
        /// <param name="unitID">ユニットID</param>
        /// <returns>ユニットのデータ</returns>
        public IRmcUnitModel RetrieveUnit(byte deckID, byte unitID)
        {
            //
            // 天守レベルによる補正値を取得
            //
            CityModel cityModel = ModelFacade.Get<CityModel>();
            {
                // とりあえずここで読込
                cityModel.Initialize(null);
            }
            CityModel.CityParams cityParams = cityModel.GetCityParams();

            // 種別ID - パワーアップ設定のマッピング情報
            Dictionary<uint, CityModel.PowerUpParams> originalParamsByCharacterAttributeID =
                new Dictionary<uint, CityModel.PowerUpParams>()
            {
                { 2, cityParams.SpearParams },  // 種別ID 2：槍｜AttackTypeIdで受けれる
                { 3, cityParams.HorseParams },  // 種別ID 3：騎｜AttackTypeIdで受けれる
                { 4, cityParams.BowParams },    // 種別ID 4：弓｜AttackTypeIdで受けれる
                { 5, cityParams.GunParams },    // 種別ID 5：銃｜AttackTypeIdで受けれる
            };

            //
            // datastoreから情報取得
            //
            var retriever = new OrganizedCharacterRetriever();
            // Filters on both deck and unit, so only one unit's characters are returned.
            var organizedCharacters =
                retriever.RetrieveCharacters((UserDeckCharacterDataEntry entry) => { return entry.DeckID == deckID && entry.UnitID == unitID; });
            
            // コマンド構成で取得できなかった(空部隊)場合
            if (organizedCharacters.Count == 0)
            {
                Debug.LogWarning ("the specified unit don't have characters at all. DeckID:" + deckID + ", UnitID:" + unitID);
                // Callers must handle null for an empty unit, whereas RetrieveUnits simply omits
                // such units.
                return null;
            }

            var characters = new Dictionary<byte, IRmcCharacterModel>();
            IInheritedTraitSlotStrategy traitSlotStrategy = new InheritedTraitSlotStrategyBuilder().Build();
            CharacterTypeBuilder characterTypeBuilder = new CharacterTypeBuilder();
            // 全てのキャラクター（職業）から発動する効果
            CharacterTypeEffectApplicationModel allCharacterInheritance = new CharacterTypeEffectApplicationModel();
            // All characters here belong to one unit, so a single effect model pools the basic
            // effects of every character before any character is built.
            foreach (OrganizedCharacter organizedCharacter in organizedCharacters)
            {
                UserCharacterModel userCharacterModel = organizedCharacter.UserCharacterModel;
                foreach (var effect in userCharacterModel.CurrentCharacterTypeModel.BasicEffects)
                {
                    allCharacterInheritance.CharacterTypeEffects.Add(effect);
                }
            }
            // Deck and unit IDs are rechecked; a mismatch throws instead of mixing in characters
            // from another unit.
            foreach (OrganizedCharacter organizedCharacter in organizedCharacters)
            {
                if (organizedCharacter.DeckID != deckID)
                {
                    throw new Exception(string.Format("Inconsistent DeckID:{0} and {1}!", deckID, organizedCharacter.DeckID));
                }
                if (organizedCharacter.UnitID != unitID)
                {
                    throw new Exception(string.Format("Inconsistent UnitID:{0} and {1}!", unitID, organizedCharacter.UnitID));
                }
                UserCharacterModel userCharacterModel = organizedCharacter.UserCharacterModel;
                // Null unless the attribute ID is 2, 3, 4 or 5.
                CityModel.PowerUpParams? powerUpParams = null;
                if (originalParamsByCharacterAttributeID != null)
                {
                    // 天守レベル補正
                    if (originalParamsByCharacterAttributeID.ContainsKey(userCharacterModel.AttributeID))
                    {
                        powerUpParams = originalParamsByCharacterAttributeID[userCharacterModel.AttributeID];
                    }
                }
                // Gets the same arguments as in RetrieveUnits, except that the shared effect model
                // is the single one pooled for this unit.
                IRmcCharacterModel characterModel = new RmcUserCharacterModel(
                      userCharacterModel.CharacterID
                    , userCharacterModel.CharacterExp
                    , userCharacterModel.Luck
                    , userCharacterModel.CharacterLimitBreakLevel
                    , userCharacterModel.CurrentCharacterTypeID
                    , userCharacterModel.CharacterTypeMaturity
                    , userCharacterModel.MaturedCharacterTypeIDs
                    , characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(userCharacterModel.MaturedCharacterTypeIDs)
                    , powerUpParams
                    , organizedCharacter.UnitID
                    , organizedCharacter.SlotID
                    , userCharacterModel.GetInheritedTraits()
                    , traitSlotStrategy
                    , TraitModelBuilder.BuildByTraitIDs
                    , userCharacterModel.CurrentCharacterTypeModel
                    , allCharacterInheritance
                    );
                // Throws on a duplicate SlotID, as in RetrieveUnits.
                characters.Add(organizedCharacter.SlotID, characterModel);
            }

            // モデルを組み立てて追加する
            return new RmcUserUnitModel(unitID, characters, allCharacterInheritance);
        }
    }
}
