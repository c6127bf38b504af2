/*
 * Starts a chain challenge run. Execute marks the chosen challenge's session as Current and
 * decides whether the opening cut scene plays, which happens only on the first entry of a local
 * calendar day. It replaces the stored chain setting, chain progress, score and chain loot data
 * with fresh entries. It then picks the first map, builds its enemy units using the deck's total
 * life as input, draws the battle loot, and prepares the entry and start logs. CreateWarFieldChain
 * must follow Execute: it waits for the changed data to be saved, then sends both logs and runs
 * the callback. WarFieldChainFinalizer later reads the session marked Current and clears these
 * tables.
 */
namespace Landetix.GameComponent.ChallengeWarField.Model
{
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
    using Landetix.GameComponent.WarField.Model.Chain;
    using Landetix.HadoopLogs;
    using Landetix.Library;
    using Landetix.Model;
    using Landetix.Model.City;
    using Landetix.Model.WarField;
    using Landetix.Model.WarField.Preparation;
    using System;
    using System.Collections.Generic;
    
    public class WarFieldChainInitializer : GameBehaviour
    {
        /// <summary>
        /// チャレンジ戦入場時のログ。
        /// </summary>
        public ChallengeWarFieldEntryLog EntryLog { get; private set; }

        /// <summary>
        /// チャレンジ戦開始時のログ。
        /// </summary>
        public ChallengeWarFieldStartLog StartLog { get; private set; }
        
        /// <summary>
        /// 連鎖戦の初期化処理を実行する。
        /// </summary>
        public void Execute(uint challengeWarFieldID, UserWarFieldChainSettingDataEntry chainSettingData)
        {
            ChallengeWarFieldMasterEntry challengeWarField = Dao.GetInstance<ChallengeWarFieldMaster>().GetEntry<ChallengeWarFieldMasterEntry>(challengeWarFieldID);
            // Starts true, so a challenge never entered before, which gets a new session below,
            // counts as a first play of the day.
            bool isFirstPlayOfTheDay = true;
            long now = DateUtil.UnixTime();
            UserChallengeWarFieldSessionData userChallengeWarFieldSessionData = Dao.GetInstance<UserChallengeWarFieldSessionData>();
            UserChallengeWarFieldSessionDataEntry targetUserChallengeWarFieldSessionEntry = null;
            
            // A single pass over all sessions. Every session for this challenge becomes Current
            // with its entry time refreshed, and every other session still flagged Current is
            // cleared.
            userChallengeWarFieldSessionData.Entries<UserChallengeWarFieldSessionDataEntry>().ForEach(
                delegate(UserChallengeWarFieldSessionDataEntry entry) {
                    if (entry.ChallengeWarFieldID == challengeWarField.ID)
                    {
                        targetUserChallengeWarFieldSessionEntry = entry;
                        long enteredAt = entry.EnteredAt;
                        // Both the stored EnteredAt and now are divided by 1000 before being
                        // converted to local date and time.
                        DateTime prevDateTime = DateUtil.UnixTimeToLocalDateTime(enteredAt / 1000);
                        DateTime nowDateTime = DateUtil.UnixTimeToLocalDateTime(now / 1000);
                        // This compares calendar dates in local time, not a 24-hour window.
                        // Entering at 23:50 and returning at 00:10 the next day counts as a first
                        // play; entering at 00:10 and again at 23:50 the same day does not.
                        if ((prevDateTime.Year == nowDateTime.Year) && (prevDateTime.Month == nowDateTime.Month) && (prevDateTime.Day == nowDateTime.Day))
                        {
                            isFirstPlayOfTheDay = false;
                        }
                        entry.Current = true;
                        // EnteredAt is overwritten only after the date comparison above has used
                        // the old value.
                        entry.EnteredAt = now;
                    }
                    else if (entry.Current)
                    {
                        entry.Current = false;
                    }
                });
            // A first-ever entry gets a new session created as Current, and isFirstPlayOfTheDay
            // stays true for it.
            if (targetUserChallengeWarFieldSessionEntry == null)
            {
                this.CreateUserChallengeWarFieldSessionData(challengeWarField);
            }
            // Cleared first so the incoming setting never keeps a cut scene ID it arrived with.
            // Only a first play of the day gets the challenge's cut scene.
            chainSettingData.InitialCutSceneID = null;
            if (isFirstPlayOfTheDay)
            {
                chainSettingData.InitialCutSceneID = challengeWarField.InitialCutSceneID;
            }
            // The stored setting is replaced by the passed-in entry. chainSetting wraps that same
            // data for the map, enemy and loot steps that follow.
            this.DeleteChainSetting();
            Dao.GetInstance<UserWarFieldChainSettingData>().InsertEntry(chainSettingData);
            WarFieldChainSetting chainSetting = new WarFieldChainSetting(chainSettingData);
            UserWarFieldChainDataEntry chainData = this.InitUserWarFieldChainData();
            chainData.ChainCount = 0;
            // The round budget comes from the setting, and ChainCount stays 0 while the first map
            // is selected with chain index 0.
            chainData.RemainingRound = chainSettingData.InitialMaxRound;
            WarFieldChainMapSelector mapSelector = new WarFieldChainMapSelector();
            IWarFieldChainMapData chainMapData = mapSelector.SelectMap(0, chainSetting.WeatherGroup);
            chainData.WarFieldID = chainMapData.WarFieldID;
            WarFieldChainEnemyUnitBuilder enemyUnitDataBuilder = new WarFieldChainEnemyUnitBuilder();
            // The enemy builder is given ChainCount + 1, which is 1 for the first battle, while
            // the stored count stays 0.
            uint chainCount = chainData.ChainCount + 1;
            List<ChallengeWarFieldEntryLog.CharacterData> characterDataListForLog = null;
            // Total life is computed before the enemy units because PrepareEnemyUnits takes it as
            // input. The same call fills the per-character data for the entry log.
            int totalLife = this.CalcInitialPlayerDeckTotalLife(chainSettingData.DeckID, chainSetting.ParameterBoostSettings, out characterDataListForLog);
            chainData.InitialTotalLife = (uint)totalLife;
            chainData.EnemyUnits = enemyUnitDataBuilder.PrepareEnemyUnits(chainSetting, chainMapData, chainCount, totalLife);
            Debug.Log("UserWarFieldChainData: " + chainData.ToString());
            // Score data is set up after enemy preparation because it copies the builder's
            // RareUnitIDs.
            this.InitChainScoreData(challengeWarField, enemyUnitDataBuilder.RareUnitIDs);
            this.DeleteChainLootData();
            // Loot is drawn from the enemy set on the chosen map, after the previous run's chain
            // loot entries have been removed.
            this.LotLoot(chainData.WarFieldID, enemyUnitDataBuilder.BuildEnemyUnitSet(chainData.EnemyUnits), chainSetting);
            // The logs are only built here. They are sent by CreateWarFieldChain once the save
            // succeeds.
            this.EntryLog = ChallengeWarFieldEntryLog.Create(chainData, chainSettingData, characterDataListForLog);
            this.StartLog = ChallengeWarFieldStartLog.Create(chainData);
        }

        /// <summary>
        /// Saves the chain data that Execute prepared, then sends the entry and start logs and
        /// calls back once the save has gone through.
        /// </summary>
        public void CreateWarFieldChain(Action callback)
        {
            this.StartCoroutine(this.CreateWarFieldChainRoutine(callback));
        }

        private System.Collections.IEnumerator CreateWarFieldChainRoutine(Action callback)
        {
            // Yields until the save reports success. If it never succeeds, neither log is sent and
            // the callback is not run.
            IWaitObject waitObject = HeapManager.UpdateDirtyDao();
            while (!waitObject.IsSuccess)
            {
                yield return null;
            }
            // Execute must have run before this, since it is what sets EntryLog and StartLog.
            this.EntryLog.Send();
            this.StartLog.Send();
            // The callback is optional; a null callback is skipped.
            if (callback != null)
            {
                callback();
            }
        }
        
        /// <summary>
        /// Sets the same three fields that the loop in Execute refreshes for an existing session.
        /// EnteredAt takes a fresh UnixTime, not the now captured in Execute.
        /// </summary>
        private UserChallengeWarFieldSessionDataEntry CreateUserChallengeWarFieldSessionData(ChallengeWarFieldMasterEntry challengeWarField)
        {
            UserChallengeWarFieldSessionDataEntry userChallengeWarFieldSessionDataEntry = new UserChallengeWarFieldSessionDataEntry();
            userChallengeWarFieldSessionDataEntry.ChallengeWarFieldID = challengeWarField.ID;
            userChallengeWarFieldSessionDataEntry.Current = true;
            userChallengeWarFieldSessionDataEntry.EnteredAt = DateUtil.UnixTime();

            Dao.GetInstance<UserChallengeWarFieldSessionData>().InsertEntry(userChallengeWarFieldSessionDataEntry);
            return userChallengeWarFieldSessionDataEntry;
        }

        /// <summary>
        /// 連鎖戦設定データを削除する。
        /// </summary>
        private void DeleteChainSetting()
        {
            Dao.GetInstance<UserWarFieldChainSettingData>().RemoveAllEntries<UserWarFieldChainSettingDataEntry>();
        }
        
        /// <summary>
        /// 目録データを削除し、新しい目録データを登録する。
        /// </summary>
        private UserWarFieldChainDataEntry InitUserWarFieldChainData()
        {
            // Any previous run's chain progress is removed, so the table holds only this new
            // Playing entry. Execute then fills in the map, rounds, life and enemies.
            this.DeleteUserWarFieldChainData();
            UserWarFieldChainData chainData = Dao.GetInstance<UserWarFieldChainData>();
            UserWarFieldChainDataEntry entry = new UserWarFieldChainDataEntry();
            entry.Status = UserWarFieldChainDataEntry.StatusType.Playing;
            entry.Result = UserWarFieldChainDataEntry.ResultType.Unknown;
            entry.WarFieldID = 0;
            entry.ChainCount = 0;
            entry.RemainingRound = 0;
            entry.Characters = null;
            entry.Skills = null;
            entry.LastWeather = 0;
            entry.InitialScore = 0;
            entry.InitialTotalLife = 0;
            entry.BattleCount = 0;
            chainData.InsertEntry(entry);
            return entry;
        }
        
        /// <summary>
        /// 目録データを削除する。
        /// </summary>
        private void DeleteUserWarFieldChainData()
        {
            Dao.GetInstance<UserWarFieldChainData>().RemoveAllEntries<UserWarFieldChainDataEntry>();
        }
        
        /// <summary>
        /// スコアデータを削除し、新しいスコアデータを登録する。
        /// </summary>
        private UserWarFieldChainScoreDataEntry InitChainScoreData(ChallengeWarFieldMasterEntry challengeWarField, List<byte> rareUnitIDs)
        {
            // Reads the ranking high score before the old score entry is deleted. The finalizer's
            // UpdateScore builds the same mapper from the same master entry when comparing the
            // final score.
            ChallengeWarFieldSakashoRankingMapper preChainRankingMapper = new ChallengeWarFieldSakashoRankingMapper(challengeWarField);
            UserChallengeWarFieldRankingScore preChainRankingScore = new UserChallengeWarFieldRankingScore(preChainRankingMapper.RankingKey, preChainRankingMapper.Mode, preChainRankingMapper.OpenedAt);
            uint highScore = (uint)preChainRankingScore.GetDouble();
            this.DeleteChainScoreData();
            UserWarFieldChainScoreData scoreData = Dao.GetInstance<UserWarFieldChainScoreData>();
            UserWarFieldChainScoreDataEntry entry = new UserWarFieldChainScoreDataEntry();
            entry.Score = 0;
            entry.HighScore = highScore;
            entry.DefeatUnitCount = 0;
            // Copies the list so the score entry does not share the builder's list instance; a
            // null list becomes an empty one.
            entry.RareUnitIDs = (rareUnitIDs != null) ? new List<byte>(rareUnitIDs) : new List<byte>();
            scoreData.InsertEntry(entry);
            return entry;
        }
        
        /// <summary>
        /// スコアデータを削除する。
        /// </summary>
        private void DeleteChainScoreData()
        {
            Dao.GetInstance<UserWarFieldChainScoreData>().RemoveAllEntries<UserWarFieldChainScoreDataEntry>();
        }

        /// <summary>
        /// 報酬データを削除する。
        /// </summary>
        private void DeleteChainLootData()
        {
            Dao.GetInstance<UserWarFieldChainLootData>().RemoveAllEntries<UserWarFieldChainLootDataEntry>();
        }
        
        /// <summary>
        /// 戦場の敵ユニットデータ、報酬箱数、ボーナス報酬箱数を元に報酬を抽選する。
        /// </summary>
        private void LotLoot(uint warFieldID, WarFieldEnemyUnitSet enemyUnitSet, IWarFieldChainSetting chainSetting)
        {
            // The preparation model is built for the chosen map and enemy set. It is reset before
            // drawing MaxLootCount loot plus BonusLootCount bonus loot.
            WarFieldPreparationModel preparationModel = new WarFieldPreparationModelBuilder().BuildByWarFieldIDAndEnemyUnitSet(warFieldID, enemyUnitSet);
            preparationModel.Reset();
            preparationModel.LotBattleLootWithBonus(chainSetting.MaxLootCount, chainSetting.BonusLootCount);
        }
        
        private int CalcInitialPlayerDeckTotalLife(byte deckID, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings, out List<ChallengeWarFieldEntryLog.CharacterData> characterDataListForLog)
        {
            // Only unit 1 of the given deck is counted, and slots with UserCharacterID 0 are
            // skipped.
            byte unitID = 1;
            UserDeckCharacterData userDeckCharacterData = Dao.GetInstance<UserDeckCharacterData>();
            List<UserDeckCharacterDataEntry> userDeckCharacterEntries = userDeckCharacterData.GetAllMatchedEntry<UserDeckCharacterDataEntry>(delegate(UserDeckCharacterDataEntry entry) {
                return (entry.DeckID == deckID) && (entry.UnitID == unitID) && (entry.UserCharacterID != 0);
            });
            UserCharacterData userCharacterData = Dao.GetInstance<UserCharacterData>();
            List<UserCharacterDataEntry> userCharacterDataEntries = new List<UserCharacterDataEntry>();
            userDeckCharacterEntries.ForEach(
                delegate(UserDeckCharacterDataEntry userDeckCharacterEntry) {
                    UserCharacterDataEntry userCharacterEntry = userCharacterData.GetEntry<UserCharacterDataEntry>(userDeckCharacterEntry.UserCharacterID);
                    // Character entries that cannot be found are left out of the character list.
                    if (userCharacterEntry != null)
                    {
                        userCharacterDataEntries.Add(userCharacterEntry);
                    }
                });
            CityModel cityModel = ModelFacade.Get<CityModel>();
            // The city parameters feed the units' stats. Keys 2 to 5 map to the spear, horse, bow
            // and gun power-up parameters, as listed below.
            cityModel.Initialize(null);
            CityModel.CityParams cityParams = cityModel.GetCityParams();
            Dictionary<uint, CityModel.PowerUpParams> powerUpParamDict = new Dictionary<uint, CityModel.PowerUpParams> {
                { 2, cityParams.SpearParams },
                { 3, cityParams.HorseParams },
                { 4, cityParams.BowParams },
                { 5, cityParams.GunParams }
            };
            // Character objects are created from the deck entries, city power-ups and boost
            // settings. Each one is read for its effective life and log data and then destroyed
            // within the same pass.
            List<WarField.Model.Character.User> userList = new WarField.Model.Character.CharacterFactory().CreateUsers(userDeckCharacterEntries, userCharacterDataEntries, powerUpParamDict, parameterBoostSettings);
            List<ChallengeWarFieldEntryLog.CharacterData> characterDataList = new List<ChallengeWarFieldEntryLog.CharacterData>();
            uint totalLife = 0;
            userList.ForEach(
                delegate(WarField.Model.Character.User character) {
                    // Example: three characters with EffectiveLife 1200, 950 and 800 give
                    // totalLife 2950, which Execute stores as InitialTotalLife.
                    totalLife += character.UserCharacterData.EffectiveLife;
                    ChallengeWarFieldEntryLog.CharacterData characterData = new ChallengeWarFieldEntryLog.CharacterData();
                    characterData.CharacterID = character.UserCharacterData.CharacterID;
                    characterData.Rarity = character.UserCharacterData.Rarity;
                    characterData.Lv = character.UserCharacterData.Lv;
                    characterData.MaxLife = character.UserCharacterData.EffectiveLife;
                    characterData.Wis = character.UserCharacterData.EffectiveWis;
                    characterData.Luck = character.UserCharacterData.Luck;
                    characterDataList.Add(characterData);
                    Debug.Log("UserCharacterData.EffectiveLife=" + character.UserCharacterData.EffectiveLife);

                    Destroy(character.gameObject);
                });

            Debug.Log("WarFieldChainInitializer.CalcInitialPlayerDeckTotalLife: totalLife=" + totalLife);
            characterDataListForLog = characterDataList;
            // Summed as uint and returned as int. Execute casts it back to uint for
            // InitialTotalLife and passes the int to PrepareEnemyUnits.
            return (int)totalLife;
        }
    }
}
