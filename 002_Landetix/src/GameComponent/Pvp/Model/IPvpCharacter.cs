/*
 * Describes a character as the PvP code reads it. It covers identity and placement by unit and
 * slot, level and experience, and base, city-boosted and effective stats with their ranks. It also
 * covers trait, resistance, luck and character-type maturity. Only
 * CharacterTypeEffectApplicationModel has a setter, so it is the one value a caller can replace
 * later. ToSaveData turns the character into a string-keyed dictionary.
 */
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using Landetix.Model.Clan;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpCharacter
    {
        uint ID { get; }
        uint CharacterID { get; }
        string Name { get; }
        byte UnitID { get; }
        byte SlotID { get; }
        uint AttributeID { get; }
        uint BelongingTo { get; }
        ClanModel Clan { get; }
        uint Rarity { get; }
        uint Lv { get; }
        uint MaxLv { get; }
        int ExpForCurrentLv { get; }
        int MaxExpForCurrentLv { get; }
        uint MaxLife { get; }
        uint EffectiveMaxLife { get; }
        uint EffectiveAtk { get; }
        uint EffectiveDef { get; }
        uint EffectiveWis { get; }
        uint Atk { get; }
        uint Def { get; }
        uint Wis { get; }
        uint AtkWithCityPowerUp { get; }
        uint DefWithCityPowerUp { get; }
        uint WisWithCityPowerUp { get; }
        CharacterParameterRankModel AtkRank { get; }
        CharacterParameterRankModel DefRank { get; }
        CharacterParameterRankModel WisRank { get; }
        uint BattleAIID { get; }
        uint JobID { get; }
        uint MaxBtlSklGauge { get; }
        TraitModel Trait { get; }
        IResistance Resistance { get; }
        uint Luck { get; }
        uint LuckLifeBonus { get; }
        uint CurrentCharacterTypeID { get; }
        int CurrentCharacterTypeMaturity { get; }
        IList<uint> MaturedCharacterTypeIDs { get; }
        IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects { get; }
        CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel { get; set; }
        /// <summary>
        /// Takes a CharacterModel.Properties value and returns a uint, so one call reads the
        /// character-type effect for any stat rather than one property per stat.
        /// </summary>
        uint GetCharacterTypeEffect(CharacterModel.Properties property);
        Dictionary<string, object> ToSaveData();
    }
}
