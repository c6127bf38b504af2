/*
 * Builds a playable war field on a root GameObject from master and player data. CreateWarField
 * loads the field's event masters and allows continues. CreateChainedWarField instead reads the
 * current chain state, adds and configures a WarFieldChain component, and gathers chain boosts,
 * enemy units, score settings and carried-over loot, with no event masters and no continues. Both
 * paths end in Create, which creates the user, enemy and optional helper players, the areas, and
 * the score and talk components, and then the WarField itself and its CutSceneQueue.
 * FilterParameterBoostSettings splits the parameter boost settings by side before each player
 * receives them.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Friend;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using User = Landetix.GameComponent.WarField.Model.Player.User;
using Enemy = Landetix.GameComponent.WarField.Model.Player.Enemy;
using UserCharacterData = Landetix.Dao.PlayerData.UserCharacterData;

namespace Landetix.GameComponent.WarField.Model
{
    public class WarFieldFactory
    {
        /// <summary>
        /// War field ID for which Create adds a TutorialStatus component, but only while the user
        /// has not yet cleared that field.
        /// </summary>
        public const uint TutorialWarFieldID = 100101;

        public WarFieldFactory() { }

        /// <summary>
        /// Entry point for a plain war field. Event masters for this ID come from the heap-cached
        /// WarFieldEventMaster, continues are enabled, and every chain-only optional argument of
        /// Create stays null.
        /// </summary>
        public IWarField CreateWarField(GameObject rootGameObject, GameObject stageGameObject, uint id, UserModel userModel, byte deckID, List<Landetix.Model.WarField.Loot.ILootModel> reservedLoots, List<FriendCharacterModel> helperCharacters, List<Dictionary<String, object>> helperCharacterDicts)
        {
            var warFieldEventMasterDao = (WarFieldEventMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldEventMaster).ToString());
            var warFieldEventMasters = warFieldEventMasterDao.FindByWarFieldID(id);
            
            return Create(rootGameObject, stageGameObject, id, userModel, deckID, reservedLoots, helperCharacters, helperCharacterDicts, warFieldEventMasters, true);
        }

        /// <summary>
        /// Entry point for a chained war field. A WarFieldChain is added to rootGameObject before
        /// Create runs, so it sits beside the WarField that Create later adds to the same object.
        /// </summary>
        public IWarField CreateChainedWarField(GameObject rootGameObject, GameObject stageGameObject, uint id, UserModel userModel, byte deckID, List<ILootModel> reservedLoots, List<FriendCharacterModel> helperCharacters, List<Dictionary<String, object>> helperCharacterDicts, Scenes warFieldScene)
        {
            UserWarFieldChainSettingDataEntry chainSettingEntry = DaoExtension.GetFirstEntry<UserWarFieldChainSettingDataEntry>(TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainSettingData>());
            UserWarFieldChainDataEntry chainEntry = DaoExtension.GetFirstEntry<UserWarFieldChainDataEntry>(TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>());
            WarFieldChainLevelMaster levelMaster = TeldaRel.Transaction.Dao.GetInstance<WarFieldChainLevelMaster>();

            IWarFieldChainSetting chainSetting = new WarFieldChainSetting(chainSettingEntry);

            // Every level master entry whose LevelGroup matches the setting overwrites chainLevel.
            // The last matching entry in iteration order wins, and the value stays 0 when none
            // match.
            uint chainLevel = 0;
            levelMaster.ForEachEntry((WarFieldChainLevelMasterEntry entry) =>
            {
                if (chainSetting.LevelGroup == entry.LevelGroup)
                {
                    chainLevel = entry.ChainLevel;
                }
            });

            // The chain gets its scene, map selector and enemy unit builder here. The builder is
            // used below to turn the chain entry's enemy units into the set that is handed to the
            // enemy player.
            WarFieldChain warFieldChain = rootGameObject.AddComponent<WarFieldChain>();
            warFieldChain.Initialize(chainEntry, chainSetting, chainLevel);
            warFieldChain.WarFieldScene = warFieldScene;
            warFieldChain.MapSelector = new WarFieldChainMapSelector();
            warFieldChain.EnemyUnitBuilder = new WarFieldChainEnemyUnitBuilder();
            WarFieldChainData chainData = new WarFieldChainData(chainEntry);
            
            WarFieldChain warFieldChain2 = rootGameObject.GetComponent<WarFieldChain>();
            WarFieldEnemyUnitSet enemyUnitSet = warFieldChain2.EnemyUnitBuilder.BuildEnemyUnitSet(chainEntry.EnemyUnits);
            List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings = chainSetting.ParameterBoostSettings;
            IWarFieldChainScoreSetting scoreSetting = chainSetting.ScoreSetting;
            IWarFieldChainRareUnitSetting rareUnitSetting = chainSetting.RareUnitSetting;
            // Chained fields get an empty event master list, so no field events reach the players
            // or the WarField.
            List<WarFieldEventMasterEntry> warFieldEventMasters = new List<WarFieldEventMasterEntry>();
            UserWarFieldChainLootData lootData = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainLootData>();
            // Each chain loot entry is wrapped as a UserLootDataEntry so the shared
            // LootModelListBuilder can build loot models. These go to Create as carriedOutLoots
            // and end up on the user player.
            List<UserLootDataEntry> userLootDataEntries = new List<UserLootDataEntry>();
            lootData.Entries<UserWarFieldChainLootDataEntry>().ForEach(delegate(UserWarFieldChainLootDataEntry chainLootData)
            {
                userLootDataEntries.Add(new UserLootDataEntry(chainLootData));
            });

            Landetix.Model.WarField.Loot.LootModelListBuilder lootModelListBuilder = new Landetix.Model.WarField.Loot.LootModelListBuilder();
            List<ILootModel> lootModels = lootModelListBuilder.BuildByUserLootDataEntries(userLootDataEntries).LootModels;

            // enableContinue is false here, unlike in CreateWarField.
            return Create(rootGameObject, stageGameObject, id, userModel, deckID, reservedLoots, helperCharacters, helperCharacterDicts, warFieldEventMasters, false, parameterBoostSettings, chainData, enemyUnitSet, scoreSetting, rareUnitSetting, lootModels);
        }

        /// <summary>
        /// Shared assembly step. It returns null when WarFieldMaster has no entry for id, before
        /// any GameObject is created. Only the chained path supplies the optional arguments; a null
        /// scoreSetting skips the score component and a null carriedOutLoots skips the carried-out
        /// loot component.
        /// </summary>
        private IWarField Create(GameObject rootGameObject, GameObject stageGameObject, uint id, UserModel userModel, byte deckID, List<ILootModel> reservedLoots, List<FriendCharacterModel> helperCharacters, List<Dictionary<String, object>> helperCharacterDicts, List<WarFieldEventMasterEntry> warFieldEventMasters, bool enableContinue, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings = null, WarFieldChainData chainData = null, WarFieldEnemyUnitSet enemyUnitSet = null, IWarFieldChainScoreSetting scoreSetting = null, IWarFieldChainRareUnitSetting rareUnitSetting = null, List<ILootModel> carriedOutLoots = null)
        {
            UserWarFieldBuilder userWarFieldBuilder = new UserWarFieldBuilder();
            // Its IsCleared flag decides below whether tutorial status is added.
            UserWarFieldModel userWarFieldModel = userWarFieldBuilder.BuildByWarFieldID(id);

            WarFieldMaster warFieldMaster = (WarFieldMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldMaster).ToString());
            WarFieldMasterEntry warFieldEntry = (WarFieldMasterEntry)warFieldMaster.GetEntry(id.ToString());
            if (warFieldEntry == null)
            {
                return null;
            }

            var preLotDao = (UserWarFieldEventPreLotData)TeldaRel.Transaction.HeapManager.Get(typeof(UserWarFieldEventPreLotData).ToString());
            var preLotEntries = preLotDao.Entries<UserWarFieldEventPreLotDataEntry>();

            var triggerLotDao = (UserWarFieldEventTriggerLotData)TeldaRel.Transaction.HeapManager.Get(typeof(UserWarFieldEventTriggerLotData).ToString());
            var triggerLotEntries = triggerLotDao.Entries<UserWarFieldEventTriggerLotDataEntry>();

            var warFieldAreaDao = (WarFieldAreaMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldAreaMaster).ToString());
            var warFieldAreaMasters = warFieldAreaDao.FindAllByWarFieldID(id);

            // A deckID of 0 loads the characters of deck 1.
            if (deckID == 0)
            {
                deckID = 1;
            }

            var unitDao = (UserDeckCharacterData)TeldaRel.Transaction.HeapManager.Get(typeof(UserDeckCharacterData).ToString());
            // Only slots of the chosen deck that have a character assigned (UserCharacterID not 0)
            // become user units.
            var unitEntries = unitDao.GetAllMatchedEntry<UserDeckCharacterDataEntry>((UserDeckCharacterDataEntry each) => (each.DeckID == deckID && each.UserCharacterID != 0));
            var charaDao = (UserCharacterData)TeldaRel.Transaction.HeapManager.Get(typeof(UserCharacterData).ToString());
            var charaEntries = charaDao.Entries<UserCharacterDataEntry>();

            CityModel cityModel = ModelFacade.Get<CityModel>();
            // The city model is initialized before its params are read. Its spear, horse, bow and
            // gun power-up params, keyed 2 to 5, go to the user player only.
            cityModel.Initialize(null);
            CityModel.CityParams cityParams = cityModel.GetCityParams();

            var powerUpParams = new Dictionary<uint, Landetix.Model.City.CityModel.PowerUpParams>(){
                {2u, cityParams.SpearParams},
                {3u, cityParams.HorseParams},
                {4u, cityParams.BowParams},
                {5u, cityParams.GunParams}
            };

            WarFieldModel warFieldModel = new WarFieldModelBuilder().BuildByWarFieldID(warFieldEntry.ID);
            // The limited theme's boost settings apply only when the field has a limited master
            // and the caller passed none (null or empty), so chain boosts from
            // CreateChainedWarField take precedence. parameterBoostSettings can still be null
            // after this, and each filtered result is then null too.
            if (warFieldModel != null
                && warFieldModel.LimitedWarFieldThemeModel.HasLimitedMaster()
                && parameterBoostSettings.IsNullOrEmpty<IUserWarFieldParameterBoostSettingData>())
            {
                parameterBoostSettings = warFieldModel.LimitedWarFieldThemeModel.CreateParameterBoostSettings();
            }

            GameObject playerPrefab = Resources.Load<GameObject>("Prefabs/WarField/Unit");
            List<IPlayer> players = new List<IPlayer>();
            PlayerFactory playerFactory = new PlayerFactory(playerPrefab);

            // プレイヤー
            uint playerSide = Side.User;
            // Each player gets its own GameObject named Player_{side} under rootGameObject; the
            // enemy and the helper follow the same pattern.
            GameObject playerObj = new GameObject(String.Format("Player_{0}", playerSide));
            playerObj.transform.parent = rootGameObject.transform;
            User player = playerFactory.CreateUser(playerObj, stageGameObject, playerSide, warFieldEntry.UserUnitMax, unitEntries, charaEntries, userModel.Rank, warFieldEntry.WinCondition, warFieldEntry.WinConditionText, reservedLoots, warFieldEventMasters, preLotEntries, triggerLotEntries, helperCharacters, helperCharacterDicts, powerUpParams, enableContinue, FilterParameterBoostSettings(parameterBoostSettings, playerSide));

            players.Add(player);

            // Only the chained path passes carriedOutLoots. They are stored on a CarriedOutLoot
            // component on the user player's object.
            if (carriedOutLoots != null)
            {
                CarriedOutLoot carriedOutLoot = player.GetGameObject().AddComponent<CarriedOutLoot>();
                carriedOutLoot.Initialize(carriedOutLoots);
            }

            // 敵
            uint enemySide = Side.Enemy;
            GameObject enemyObj = new GameObject(String.Format("Player_{0}", enemySide));
            enemyObj.transform.parent = rootGameObject.transform;
            Enemy enemy = playerFactory.CreateEnemy(enemyObj, stageGameObject, warFieldEntry.ID, enemySide, warFieldEventMasters, preLotEntries, triggerLotEntries, warFieldEntry.WinCondition, reservedLoots, enemyUnitSet, FilterParameterBoostSettings(parameterBoostSettings, enemySide));
            players.Add(enemy);

            // ヘルパー
            uint helperSide = Side.Helper;
            Player.Friend helper = null;
            // A helper player exists only when the master's ActionCountPerTurn has an entry for
            // the helper side. It receives playerSide, an empty loot list and null, and its boosts
            // are filtered for the helper side.
            if (warFieldEntry.ActionCountPerTurn.ContainsKey(helperSide))
            {
                GameObject helperObj = new GameObject(String.Format("Player_{0}", helperSide));
                helperObj.transform.parent = rootGameObject.transform;
                helper = playerFactory.CreateFriend(helperObj, stageGameObject, warFieldEntry.ID, helperSide, warFieldEventMasters, preLotEntries, triggerLotEntries, playerSide, warFieldEntry.WinCondition, new List<ILootModel>(), null, FilterParameterBoostSettings(parameterBoostSettings, helperSide));
                players.Add(helper);
            }

            GameObject areaPrefab = Resources.Load<GameObject>("Prefabs/WarField/Area");
            GameObject routePrefab = Resources.Load<GameObject>("Prefabs/WarField/Route");
            AreaFactory areaFactory = new AreaFactory(areaPrefab, routePrefab);

            List<IArea> areas = new List<IArea>();
            // AreaFactory yields Area objects, which are copied into an IArea list that the score
            // and the WarField both use.
            areaFactory.CreateAreas(stageGameObject, id, warFieldAreaMasters).ForEach(delegate(Area area)
            {
                areas.Add(area);
            });

            // Only the chained path supplies scoreSetting. The score lives on the user player's
            // object, treats the enemy side as its only opponent, and gets the areas to set up its
            // targets.
            if (scoreSetting != null)
            {
                UserWarFieldChainScoreData chainScoreDao = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainScoreData>();
                UserWarFieldChainScoreDataEntry chainScoreEntry = DaoExtension.GetFirstEntry<UserWarFieldChainScoreDataEntry>(chainScoreDao);
                WarFieldScore score = player.gameObject.AddComponent<WarFieldScore>();
                score.Initialize(scoreSetting, rareUnitSetting, chainScoreEntry, player.Side, new List<uint>() { enemySide });
                score.SetupTargetArea(areas);
            }

            // CharacterTalk takes the complete player list, so it is set up only after every
            // player, including the optional helper, exists.
            CharacterTalk characterTalk = rootGameObject.AddComponent<CharacterTalk>();
            characterTalk.Initialize(players);

            if (id == TutorialWarFieldID && !userWarFieldModel.IsCleared)
            {
                rootGameObject.AddComponent<TutorialStatus>();
            }

            // The order of these calls matters: Initialize receives the players, areas and
            // masters, then the character type effects are applied, then PostInitialize receives
            // chainData, which is null for plain fields.
            WarField warField = rootGameObject.AddComponent<WarField>();
            warField.Initialize(players, areas, reservedLoots, userModel, userWarFieldModel, warFieldEntry, warFieldEventMasters);
            warField.InitializePlayerCharacterTypeEffects();
            warField.PostInitialize(chainData);

            // The cut scene queue is attached last and bound to the fully initialized WarField.
            CutSceneQueue cutSceneQueue = rootGameObject.AddComponent<CutSceneQueue>();
            cutSceneQueue.Initialize(warField);

            return warField;
        }

        /// <summary>
        /// Returns the settings that apply to one side: a setting without a Side applies to every
        /// side, and a setting with a Side applies only to that side. Example: [A (no side), B
        /// (Side.Enemy)] gives [A] for the user and [A, B] for the enemy. A null input gives null,
        /// and an empty list gives an empty list.
        /// </summary>
        private List<IUserWarFieldParameterBoostSettingData> FilterParameterBoostSettings(List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings, uint side)
        {
            if (parameterBoostSettings == null)
            {
                return null;
            }

            List<IUserWarFieldParameterBoostSettingData> filteredSettings = parameterBoostSettings.Where(setting => (!setting.Side.HasValue) || (setting.Side.Value == side)).ToList();
            return filteredSettings;
        }
    }
}
