/*
 * Read-only settings for one war field chain. They cover the deck, the allowed clans, attributes
 * and abnormal states, loot limits, round limits and extensions, and a life recovery rate. They
 * also give an expiry time, the result scene, parameter boosts, special effects and help items,
 * and an optional opening cut scene, plus level and weather groups and nested enemy, rare unit and
 * score settings.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Chain
{
    public interface IWarFieldChainSetting
    {
        byte                                      DeckID                       { get; }
        List<uint>                                ClanIDs                      { get; }
        List<byte>                                AttributeIDs                 { get; }
        List<int>                                 AbnormalStateIDs             { get; }
        int                                       MaxLootCount                 { get; }
        int                                       BonusLootCount               { get; }
        uint                                      InitialMaxRound              { get; }
        /// <summary>
        /// This is a float rate, the same kind of input IUnit.RecoverLife takes, rather than an
        /// absolute life amount.
        /// </summary>
        float                                     CharacterLifeRecoverRate     { get; }
        uint                                      ExtendRoundCount             { get; }
        long                                      ExpiresAt                    { get; }
        Scenes                                    ResultScene                  { get; }
        List<IUserWarFieldParameterBoostSettingData> ParameterBoostSettings       { get; }
        List<uint>                                SpecialEffectIDs             { get; }
        List<uint>                                HelpItemIDs                  { get; }
        /// <summary>
        /// Nullable, so a setting can name no initial cut scene at all.
        /// </summary>
        uint?                                     InitialCutSceneID            { get; }
        
        uint                                      LevelGroup        { get; }
        /// <summary>
        /// Has the same name as the weatherGroup argument of IWarFieldChainMapSelector.SelectMap.
        /// </summary>
        uint                                      WeatherGroup      { get; }
        IWarFieldChainEnemyParameterSetting       EnemyParameterSetting        { get; }
        IWarFieldChainRareUnitSetting             RareUnitSetting              { get; }
        IWarFieldChainScoreSetting                ScoreSetting                 { get; }
    }
}
