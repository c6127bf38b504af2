/*
 * Presents one player's chain settings through IWarFieldChainSetting by combining two sources: the
 * user setting data entry passed in, and the chain config master entry it names through
 * ChainConfigID. The config entry is looked up once in the constructor and kept, while every
 * getter reads its source on each call. Loot cap, level group, weather group and the enemy, rare
 * unit and score settings come from the config entry. The deck, filters, rounds, recovery rate,
 * expiry, result scene, boosts, effects, help items and cut scene come from the user data.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WarField.Model;
using Landetix.Library;



namespace Landetix.GameComponent.WarField.Model.Chain
{
    using Dao = TeldaRel.Transaction.Dao;
    public class WarFieldChainSetting : IWarFieldChainSetting
    {
        /// <summary>
        /// Player-side values; every user-data getter reads through to this entry.
        /// </summary>
        private UserWarFieldChainSettingDataEntry chainSettingData;
        /// <summary>
        /// Resolved once from ChainConfigID; later changes to that ID on the user data are not
        /// picked up.
        /// </summary>
        private WarFieldChainConfigMasterEntry chainConfigMasterEntry;


        // ========================================================================
        #region コンストラクタ

        // --------------------------------------------------------------------
        public WarFieldChainSetting(UserWarFieldChainSettingDataEntry chainSettingData)
        {
            this.chainSettingData = chainSettingData;

            var chainConfigID = this.chainSettingData.ChainConfigID;
            // All config-backed getters depend on this lookup having found an entry.
            chainConfigMasterEntry = Dao.GetInstance<WarFieldChainConfigMaster>().GetEntry<WarFieldChainConfigMasterEntry>(chainConfigID);
        }

        #endregion
        // ========================================================================



        // ========================================================================
        #region IWarFieldChainSettingの実装

        // --------------------------------------------------------------------
        public byte DeckID
        {
            get
            {
                return chainSettingData.DeckID;
            }
        }

        // --------------------------------------------------------------------
        public List<uint> ClanIDs
        {
            get
            {
                return chainSettingData.ClanIDs;
            }
        }

        // --------------------------------------------------------------------
        public List<byte> AttributeIDs
        {
            get
            {
                return chainSettingData.AttributeIDs;
            }
        }

        // --------------------------------------------------------------------
        public List<int> AbnormalStateIDs
        {
            get
            {
                return chainSettingData.AbnormalStateIDs;
            }
        }

        // --------------------------------------------------------------------
        public int MaxLootCount
        {
            get
            {
                // The loot cap is fixed by the config master, while BonusLootCount comes from the
                // user data.
                return chainConfigMasterEntry.MaxLootCount;
            }
        }

        // --------------------------------------------------------------------
        public int BonusLootCount
        {
            get
            {
                return chainSettingData.BonusLootCount;
            }
        }

        // --------------------------------------------------------------------
        public uint InitialMaxRound
        {
            get
            {
                return chainSettingData.InitialMaxRound;
            }
        }

        // --------------------------------------------------------------------
        public float CharacterLifeRecoverRate
        {
            get
            {
                // Exposed under a different name from the stored field LifeRecoverRate.
                return chainSettingData.LifeRecoverRate;
            }
        }

        // --------------------------------------------------------------------
        public uint ExtendRoundCount
        {
            get
            {
                return chainSettingData.ExtendRoundCount;
            }
        }

        // --------------------------------------------------------------------
        public long ExpiresAt
        {
            get
            {
                // Passed through as a raw long; no unit or conversion is applied here.
                return chainSettingData.ExpiresAt;
            }
        }

        // --------------------------------------------------------------------
        public Scenes ResultScene
        {
            get
            {
                // Enum.Parse converts the stored name to a Scenes value on each access; a string
                // that names no member and is not numeric throws ArgumentException.
                return (Scenes)System.Enum.Parse(typeof(Scenes), chainSettingData.ResultScene);
            }
        }

        // --------------------------------------------------------------------
        public List<IUserWarFieldParameterBoostSettingData> ParameterBoostSettings
        {
            get
            {
                var boostSettings = chainSettingData.ParameterBoostSettings;
                // ConvertAll builds a new list on each read; the as cast yields null for any
                // element that does not implement IUserWarFieldParameterBoostSettingData.
                return boostSettings.ConvertAll((setting) => { return setting as IUserWarFieldParameterBoostSettingData; });
            }
        }

        // --------------------------------------------------------------------
        public List<uint> SpecialEffectIDs
        {
            get
            {
                return chainSettingData.SpecialEffectIDs;
            }
        }

        // --------------------------------------------------------------------
        public List<uint> HelpItemIDs
        {
            get
            {
                return chainSettingData.HelpItemIDs;
            }
        }

        // --------------------------------------------------------------------
        public uint? InitialCutSceneID
        {
            get
            {
                // Null is passed through as is.
                return chainSettingData.InitialCutSceneID;
            }
        }

        // --------------------------------------------------------------------
        public uint LevelGroup
        {
            get
            {
                return chainConfigMasterEntry.LevelGroup;
            }
        }

        // --------------------------------------------------------------------
        public uint WeatherGroup
        {
            get
            {
                // The group that WarFieldChainWeatherSelector.LotWeather matches, together with a
                // map group and a weather, to find transition weights.
                return chainConfigMasterEntry.WeatherGroup;
            }
        }

        // --------------------------------------------------------------------
        public IWarFieldChainEnemyParameterSetting EnemyParameterSetting
        {
            get
            {
                // The three nested settings below are handed out straight from the config entry's
                // properties.
                return chainConfigMasterEntry.EnemyParameterSetting;
            }
        }

        // --------------------------------------------------------------------
        public IWarFieldChainRareUnitSetting RareUnitSetting
        {
            get
            {
                return chainConfigMasterEntry.RareUnitSetting;
            }
        }

        // --------------------------------------------------------------------
        public IWarFieldChainScoreSetting ScoreSetting
        {
            get
            {
                return chainConfigMasterEntry.ScoreSetting;
            }
        }

        #endregion
        // ========================================================================
    }
}
