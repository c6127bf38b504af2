/*
 * Builds quest analytics log records: four ComboLogBase subclasses each pair a fixed log ID and an
 * ordered list of field names with properties whose setters copy every value into the inherited
 * LogEntry under its field name. QuestStartLog.Send and QuestEndLog.Send gather data from the
 * war-field session, its statistics, the player's deck and master tables fetched from HeapManager.
 * They flatten that data into numbers and delimited strings and build the record through the full
 * constructor so every setter fires. They then print it with Debug.Log and call the instance Send.
 * QuestGetItemLog and QuestPursuadeLog are only constructed here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.HadoopLogs {

    /// <summary>
    /// Record of a quest being started, with label QUEST_START and log ID 010101. Character data is
    /// kept as comma-separated strings whose positions line up: the n-th entry of character_id,
    /// character_life, character_rarity and character_level all describe the same character.
    /// </summary>
    public class QuestStartLog : ComboLogBase
    {
        /// <summary>
        /// Assigns through the properties rather than the backing fields, because the setters are
        /// what write each value into LogEntry; assigning the fields directly would leave LogEntry
        /// without these keys. The string arguments must be non-null, since their setters call
        /// ToString on them.
        /// </summary>
        public QuestStartLog(long sessionId,
                             uint scenarioId,
                             uint questId,
                             string questName,
                             int isClrd,
                             uint useStamina,
                             string characterId,
                             string characterLife,
                             string characterRarity,
                             string characterLevel,
                             uint remainingLife) {

            this.SessionId = sessionId;
            this.ScenarioId = scenarioId;
            this.QuestId = questId;
            this.QuestName = questName;
            this.IsClrd = isClrd;
            this.UseStamina = useStamina;
            this.CharacterId = characterId;
            this.CharacterLife = characterLife;
            this.CharacterRarity = characterRarity;
            this.CharacterLevel = characterLevel;
            this.RemainingLife = remainingLife;
        }

        /// <summary>
        /// Leaves every property at its default and writes nothing to LogEntry; a key is recorded
        /// only once its property setter is called.
        /// </summary>
        public QuestStartLog() {
        }

        public QuestStartLog(Dictionary<string, object> logDict) {
            this.InitializeByDict(logDict);
        }

        public QuestStartLog(Hashtable logHash) {
            this.InitializeByHash(logHash);
        }

        /// <summary>
        /// Builds, prints and sends the start record, then returns it. sessionId is the session's
        /// CreatedAt value, the quest ID is its WarFieldID, and is_clrd is 1 or 0 from
        /// isAlreadyCleared. Stamina cost, scenario ID and quest name come from warFieldMaster.
        /// </summary>
        public static QuestStartLog Send(IWarField warField, UserWarFieldSessionDataEntry userWarFieldSessionData, WarFieldMasterEntry warFieldMaster, bool isAlreadyCleared) {
            var sessionId = userWarFieldSessionData.CreatedAt;
            var questId = userWarFieldSessionData.WarFieldID;
            var isClrd = isAlreadyCleared ? 1 : 0;
            var useStamina = warFieldMaster.Energy;

            // Sum of MaxLife over every deck character, logged as remaining_life for the start
            // record.
            uint totalLife = 0;
            var characterIDStrs = new List<string>();
            var characterLifeStrs = new List<string>();
            var characterRarityStrs = new List<string>();
            var characterLevelStrs = new List<string>();
            // Walks side 1's deck unit by unit and, within each unit, character by character,
            // appending to all four lists in the same step so their indexes stay aligned. For
            // example, two characters with MaxLife 100 and 80 give character_life "100,80" and
            // totalLife 180. An empty deck leaves every list empty, which gives empty strings and
            // a total of 0.
            warField.GetPlayerBySide(1u)
                    .Deck.Units.ForEach(unit => {
                        unit.Characters.ForEach(character => {
                            characterIDStrs.Add(character.CharacterID.ToString());
                            characterLifeStrs.Add(character.MaxLife.ToString());
                            characterRarityStrs.Add(character.Rarity.ToString());
                            characterLevelStrs.Add(character.Lv.ToString());
                            totalLife += character.MaxLife;
                        });
                    });
            // Each list is joined with commas into one field, keeping the deck traversal order
            // from above.
            var questStart = new QuestStartLog(sessionId,
                                               warFieldMaster.ScenarioID,
                                               questId,
                                               warFieldMaster.Title,
                                               isClrd,
                                               useStamina,
                                               string.Join(",", characterIDStrs.ToArray()),
                                               string.Join(",", characterLifeStrs.ToArray()),
                                               string.Join(",", characterRarityStrs.ToArray()),
                                               string.Join(",", characterLevelStrs.ToArray()),
                                               totalLife);
            Debug.Log("HadoopLog: " + questStart);
            // The parameterless Send called on the instance is a different method from this static
            // four-argument Send; overload resolution picks it by its empty argument list.
            questStart.Send();
            return questStart;
        }

        /// <summary>
        /// Fixed identifier of this record kind, returned through LogId.
        /// </summary>
        private string logId = "010101";

        /// <summary>
        /// Field names in output order, returned through LogFields. Each of the eleven keys written
        /// by a setter below appears here once, so keep the two in step when adding a property.
        /// </summary>
        private List<string> logFields = new List<string> {
            "session_id",
                "scenario_id",
                "quest_id",
                "quest_name",
                "is_clrd",
                "use_stamina",
                "character_id",
                "character_life",
                "character_rarity",
                "character_level",
                "remaining_life"
        };

        private long sessionId;
        /// <summary>
        /// Each setter stores the value in its backing field and then writes its string form into
        /// LogEntry under the matching field name, so the getter returns the typed value while
        /// LogEntry holds text. The other properties of this class follow the same pattern.
        /// </summary>
        public long SessionId {
            set {
                sessionId = value;
                LogEntry[ "session_id" ] = sessionId.ToString();
            }
            get {
                return sessionId;
            }
        }

        private uint scenarioId;
        public uint ScenarioId {
            set {
                scenarioId = value;
                LogEntry[ "scenario_id" ] = scenarioId.ToString();
            }
            get {
                return scenarioId;
            }
        }

        private uint questId;
        public uint QuestId {
            set {
                questId = value;
                LogEntry[ "quest_id" ] = questId.ToString();
            }
            get {
                return questId;
            }
        }

        private string questName;
        /// <summary>
        /// Requires a non-null name: ToString is called on it, so null throws
        /// NullReferenceException.
        /// </summary>
        public string QuestName {
            set { 
                questName = value;
                LogEntry[ "quest_name" ] = questName.ToString();
            }
            get {
                return questName;
            }
        }

        private int isClrd;
        /// <summary>
        /// Holds 1 when the quest was already cleared and 0 otherwise, stored in LogEntry as text.
        /// </summary>
        public int IsClrd {
            set {
                isClrd = value;
                LogEntry[ "is_clrd" ] = isClrd.ToString();
            }
            get {
                return isClrd;
            }
        }

        private uint useStamina;
        public uint UseStamina {
            set {
                useStamina = value;
                LogEntry[ "use_stamina" ] = useStamina.ToString();
            }
            get {
                return useStamina;
            }
        }

        private string characterId;
        public string CharacterId {
            set {
                characterId = value;
                LogEntry[ "character_id" ] = characterId.ToString();
            }
            get {
                return characterId;
            }
        }

        private string characterLife;
        public string CharacterLife {
            set {
                characterLife = value;
                LogEntry[ "character_life" ] = characterLife.ToString();
            }
            get {
                return characterLife;
            }
        }

        private string characterRarity;
        public string CharacterRarity {
            set {
                characterRarity = value;
                LogEntry[ "character_rarity" ] = characterRarity.ToString();
            }
            get {
                return characterRarity;
            }
        }

        private string characterLevel;
        public string CharacterLevel {
            set {
                characterLevel = value;
                LogEntry[ "character_level" ] = characterLevel.ToString();
            }
            get {
                return characterLevel;
            }
        }

        private uint remainingLife;
        /// <summary>
        /// For this record it carries the summed MaxLife of the deck computed in Send.
        /// </summary>
        public uint RemainingLife {
            set {
                remainingLife = value;
                LogEntry[ "remaining_life" ] = remainingLife.ToString();
            }
            get {
                return remainingLife;
            }
        }
        

        /// <summary>
        /// Label returned to the base class alongside LogId, LogFields and NeedCheck, which each
        /// subclass here supplies.
        /// </summary>
        public override string SakashoLogLabel {
            get { return "QUEST_START"; }
        }

        public override string LogId {
            get { return logId; }
        }

        public override List<string> LogFields {
            get { return logFields; }
        }

        /// <summary>
        /// Returns true for this record kind, as each of the four classes in this file does.
        /// </summary>
        public override bool NeedCheck {
            get { return true; }
        }

    }


    /// <summary>
    /// Record of how a quest ended, with label QUEST_END and log ID 010102. Besides scalar counts
    /// it carries several packed strings: comma-separated unit IDs, a comma-separated list of trap
    /// flags, a space-separated list of area visit counts and a comma-separated helper description.
    /// </summary>
    public class QuestEndLog : ComboLogBase {

        /// <summary>
        /// Codes logged in the result field: 1001 to 1004 are wins, and 2001 to 2005 are losses or
        /// quitting outcomes. Send chooses one of them from the session result and its statistics.
        /// </summary>
        public enum ResultType {
            WinC = 1001,
            WinB = 1002,
            WinA = 1003,
            WinS = 1004,
            LoseOccupyArea = 2001,
            LoseRoundLimit = 2002,
            LoseDefeatAll = 2003,
            Retire = 2004,
            Exit = 2005,
        }

        /// <summary>
        /// Assigns every value through its property so each one reaches LogEntry. The string
        /// arguments other than trap, mapCoordinate and usedHelperCharacter must be non-null,
        /// because their setters call ToString on them.
        /// </summary>
        public QuestEndLog(long sessionId,
                           uint scenarioId,
                           uint questId,
                           string questName,
                           int isClrd,
                           int result,
                           uint continueTurn,
                           uint continueRetry,
                           uint getHonor,
                           uint remainingTurn,
                           uint remainingEnemy,
                           uint reinforceNum,
                           uint thirdPartyNum,
                           string reinforceId,
                           string thirdPartyId,
                           uint totalLuck,
                           uint remainingLife,
                           int autoFlag,
                           string trap,
                           string mapCoordinate,
                           int helperRarityDiff,
                           int helperInvoked,
                           string usedHelperCharacter,
                           int isFriendsHelp,
                           int isSkipBattle) {
            this.SessionId = sessionId;
            this.ScenarioId = scenarioId;
            this.QuestId = questId;
            this.QuestName = questName;
            this.IsClrd = isClrd;
            this.Result = result;
            this.ContinueTurn = continueTurn;
            this.ContinueRetry = continueRetry;
            this.GetHonor = getHonor;
            this.RemainingTurn = remainingTurn;
            this.RemainingEnemy = remainingEnemy;
            this.ReinforceNum = reinforceNum;
            this.ThirdPartyNum = thirdPartyNum;
            this.ReinforceId = reinforceId;
            this.ThirdPartyId = thirdPartyId;
            this.TotalLuck = totalLuck;
            this.RemainingLife = remainingLife;
            this.AutoFlag = autoFlag;
            this.Trap = trap;
            this.MapCoordinate = mapCoordinate;
            this.HelperRarityDiff = helperRarityDiff;
            this.HelperInvoked = helperInvoked;
            this.UsedHelperCharacter = usedHelperCharacter;
            this.IsFriendsHelp = isFriendsHelp;
            this.IsSkipBattle = isSkipBattle;
        }

        /// <summary>
        /// Sets nothing; LogEntry receives a key only when a property setter runs.
        /// </summary>
        public QuestEndLog() {
        }

        public QuestEndLog(Dictionary<string, object> logDict) {
            this.InitializeByDict(logDict);
        }

        public QuestEndLog(Hashtable logHash) {
            this.InitializeByHash(logHash);
        }

        /// <summary>
        /// Builds the end record from the finished session, prints and sends it, and returns a list
        /// holding that single record. Most nullable statistics fall back to 0, an empty string or
        /// -1 as each step shows. WarFieldMaster is looked up by quest ID only to fill the scenario
        /// ID and quest name.
        /// </summary>
        public static List<QuestEndLog> Send(UserWarFieldSessionDataEntry userWarFieldSessionData) {
            var logList = new List<QuestEndLog>();

            var sessionId = userWarFieldSessionData.CreatedAt;
            var questId = userWarFieldSessionData.WarFieldID;

            // HeapManager is keyed by the type's full name as a string; the as cast gives null if
            // the stored object is not a WarFieldMaster. GetEntry takes the quest ID as a string,
            // and a null entry is handled further down, where the scenario ID and name default to
            // 0 and empty.
            var warFieldMasterModel = HeapManager.Get( typeof(WarFieldMaster).ToString ()) as WarFieldMaster;
            var warFieldMaster = warFieldMasterModel.GetEntry(questId.ToString()) as WarFieldMasterEntry;

            var statistic = userWarFieldSessionData.Statistic;

            // 1 when IsAlreadyCleared is true, else 0.
            var isClrd = statistic.IsAlreadyCleared ? 1 : 0;
            var statistic1 = userWarFieldSessionData.Statistic;

            // result
            var result = (int)ResultType.Retire;
            // Starts from Retire (2004). An abandoned session becomes Exit (2005) and skips the
            // rest, because the next block runs only while result is still Retire.
            if ( userWarFieldSessionData.Result == UserWarFieldSessionDataEntry.ResultType.RESULT_ABANDON ) {
                result = (int)ResultType.Exit;
            }
            if ( result == (int)ResultType.Retire ) {
                // With a winner recorded, side 1 winning gives WinC, raised to WinA for an
                // evaluation of 3 or more and to WinB for exactly 2. An evaluation of 0, 1 or null
                // stays WinC. For example, winner 1 with evaluation 2 logs 1002. A null WinnerSide
                // leaves Retire.
                if ( statistic1.WinnerSide != null ) {
                    if (statistic1.WinnerSide.Value == 1u ) {
                        result = (int)ResultType.WinC;
                        if (statistic1.Evaluation != null ) {
                            var evaluation = statistic1.Evaluation.Value;
                            if (evaluation >= 3u) {
                                result = (int)ResultType.WinA;
                            } else if (evaluation >= 2u) {
                                result = (int)ResultType.WinB;
                            }
                        }
                    } else {
                        // Any other winning side maps its win-condition type to a loss code: 2 to
                        // LoseDefeatAll, 3 to LoseRoundLimit, and 4 or 5 to LoseOccupyArea. A null
                        // type or any other value keeps Retire. For example, type 3 logs 2002.
                        if (statistic1.AccomplishedWinConditionType != null) {
                            switch (statistic1.AccomplishedWinConditionType.Value) {
                            case 2u:
                                result = (int)ResultType.LoseDefeatAll;
                                break;
                            case 3u:
                                result = (int)ResultType.LoseRoundLimit;
                                break;
                            case 4u:
                            case 5u:
                                result = (int)ResultType.LoseOccupyArea;
                                break;
                            }
                        }
                    }
                }
            }

            // continueTurn
            var continueTurn = statistic.ExtendRound;

            // continueRetry
            var continueRetry = statistic.RecoverEmptyLifeWithoutUnitsAlive + statistic.RecoverEmptyLifeWithUnitsAlive;

            uint getHonor = 0;
            if (statistic.HonorBeforeResult != null && statistic.HonorAfterResult != null ) {
                getHonor = (uint)statistic.HonorAfterResult;
                // Honour is the gain only when the after value is larger than the before value.
                // When the after value is equal or smaller, getHonor is 0 rather than a negative
                // number. For example, 120 before and 150 after gives 30, but 150 before and 120
                // after gives 0. If either value is null, the field is 0.
                if ( getHonor > (uint)statistic.HonorBeforeResult ) {
                    getHonor = getHonor - (uint)statistic.HonorBeforeResult;
                } else {
                    getHonor = 0;
                }
            }

            // RemainingRound and Luck are nullable; a null value is logged as 0 rather than left
            // out.
            uint remainingTurn = 0;
            if (statistic.RemainingRound != null ) {
               remainingTurn = (uint)statistic.RemainingRound;
            }
            uint remainingEnemy = 0;
            // The map is keyed by string, and only the "2" entry is read. Its value is parsed
            // through ToString, so a non-numeric or negative value makes uint.Parse throw.
            if (statistic.RemainingUnitCountMap != null ) {
                if (statistic.RemainingUnitCountMap.ContainsKey("2")) {
                    remainingEnemy = uint.Parse(statistic.RemainingUnitCountMap["2"].ToString ());
                }
            }

            // Counts and IDs come from the same ReinforcementsMap list, so each count always
            // equals the number of IDs joined for it. Key "2" feeds reinforce_num and
            // reinforce_id, and key "3" feeds third_party_num and third_party_id. A missing key
            // leaves a count of 0 and an empty ID string. For example, a "2" list of 7 and 9 gives
            // reinforce_num 2 and reinforce_id "7,9".
            uint reinforceNum = 0;
            var reinforceUnitIDs = new List<string>();
            uint thirdPartyNum = 0;
            var thirdPartyUnitIDs = new List<string>();
            if (statistic.ReinforcementsMap != null ) {
                if (statistic.ReinforcementsMap.ContainsKey("2")) {
                    var reinforceList = statistic.ReinforcementsMap["2"];
                    reinforceNum = (uint)reinforceList.Count;
                    reinforceList.ForEach( (object idObj) => {
                        reinforceUnitIDs.Add(idObj.ToString());
                    });
                }
                if (statistic.ReinforcementsMap.ContainsKey("3")) {
                    var thirdPartyList = statistic.ReinforcementsMap["3"];
                    thirdPartyNum = (uint)thirdPartyList.Count;
                    thirdPartyList.ForEach( (object idObj) => {
                        thirdPartyUnitIDs.Add(idObj.ToString());
                    });
                }
            }

            // totalLuck
            uint totalLuck = 0;
            if (statistic.Luck != null ) {
                totalLuck = (uint)statistic.Luck;
            }

            // remainingLife
            uint remainingLife = 0;
            // Only the "1" entry is read, the same number this file uses for the player side in
            // GetPlayerBySide and in the WinnerSide check. A missing map or key logs 0.
            if (statistic.RemainingLifeMap != null ) {
                if (statistic.RemainingLifeMap.ContainsKey("1")) {
                    remainingLife = uint.Parse(statistic.RemainingLifeMap["1"].ToString ());
                }
            }

            // The booleans become 1 or 0, the same encoding as the other flag fields.
            var autoFlag = statistic.IsAutoUsed ? 1 : 0;
            var isSkipBattle = statistic.IsSkipBattleUsed ? 1 : 0;
            // The trap flags are built by MakeTrapLog, which reads WarFieldSkillMaster only when
            // invocation data exists.
            var trap = MakeTrapLog(statistic);

            // Maps each column number to an inclusive first and last row. The loop below expands
            // every pair into one entry per row, so a column with {4, 5} yields rows 4 and 5.
            var AreaIdMap = new Dictionary<byte, byte[]> {
                {1, new byte [] {4, 5}},
                {2, new byte [] {3, 6}},
                {3, new byte [] {2, 7}},
                {4, new byte [] {1, 8}},
                {5, new byte [] {1, 9}},
                {6, new byte [] {2, 10}},
                {7, new byte [] {3, 11}},
                {8, new byte [] {4, 12}},
                {9, new byte [] {5, 12}},
                {10,new byte [] {6, 11}},
                {11,new byte [] {7, 10}},
                {12,new byte [] {8, 9}},
            };
            // A null visit map is replaced with an empty one so the loop still runs. Every cell is
            // then logged with count -1.
            var areaVisitCountMap = statistic.AreaVisitCountMap;
            if (areaVisitCountMap == null ) {
                areaVisitCountMap = new Dictionary<string, Dictionary<string, object>>();
            }
            var mapCoordinates = new List<string>();
            foreach (var keyCol in AreaIdMap) {
                var colKey = keyCol.Key.ToString();
                var rowRange = keyCol.Value;
                // Both bounds are inclusive, so each column yields last minus first plus one rows.
                for (byte rowKey = rowRange[0]; rowKey <= rowRange[1]; rowKey++) {
                    var rowID = rowKey.ToString();
                    // -1 marks a cell absent from the visit map, which keeps it apart from a
                    // recorded count of 0. The nested lookup uses the column and row numbers as
                    // strings.
                    var areaVisitCount = -1;
                    if (areaVisitCountMap.ContainsKey(colKey) && areaVisitCountMap[colKey].ContainsKey(rowID)) {
                        areaVisitCount = (int)(uint.Parse(areaVisitCountMap[colKey][rowID].ToString()));
                    }
                    // Each cell becomes "column,row,count". For example, column 1, row 4 visited
                    // twice gives "1,4,2", and an unvisited row 5 gives "1,5,-1".
                    var coordinate = string.Format("{0},{1},{2}", keyCol.Key, rowKey, areaVisitCount);
                    mapCoordinates.Add(coordinate);
                }
            }
            // Spaces separate the cells while commas separate the parts within a cell, so the two
            // delimiters do not clash.
            var mapCoordinateLog = string.Join(" ", mapCoordinates.ToArray ());

            // helper
            var helperRarityDiff = -1;
            // Defaults used when no helper is recorded: rarity difference -1, not invoked, not a
            // friend, and an empty description.
            var helperInvoked = 0;
            var isFriendsHelp = 0;
            var usedHelperCharacter = string.Empty;
            // Only the first entry of Helpers is logged; any further helpers are not read.
            if (statistic.Helpers != null && statistic.Helpers.Count > 0) {
                var userHelper = statistic.Helpers[0];
                var characterMasterModel = HeapManager.Get( typeof(CharacterMaster).ToString ()) as CharacterMaster;
                var characterMaster =
                    characterMasterModel.GetEntry(userHelper.CharacterID.ToString ()) as CharacterMasterEntry;
                // If the helper's character is absent from CharacterMaster, the rarity difference,
                // invoked flag and description keep their defaults, but is_friends_help is still
                // set from the helper below.
                if (characterMaster != null) {
                    // Both values are cast to int before subtracting so the result can go
                    // negative. For example, rarity 3 against a MaxRarity of 5 gives -2.
                    var helperDiff = statistic.MaxRarity;
                    var helperRarity = characterMaster.Rarity;
                    // The helper's rarity minus the session's MaxRarity; negative when the helper
                    // is lower.
                    helperRarityDiff = (int)helperRarity - (int)helperDiff;
                    // The helper counts as invoked when its SlotID is non-null.
                    helperInvoked = (userHelper.SlotID != null) ? 1 : 0;
                    // The description has the form "id,rarity,level,life". For example, character
                    // 305 with rarity 4, level 40 and life 1200 gives "305,4,40,1200".
                    usedHelperCharacter = string.Format("{0},{1},{2},{3}",
                                                        userHelper.CharacterID,
                                                        helperRarity,
                                                        userHelper.Lv,
                                                        userHelper.Life);
                }
                isFriendsHelp = userHelper.IsOwnerFriend ? 1 : 0;
            }
            var scenarioId = 0u;
            var questName = string.Empty;
            // A missing master entry leaves scenario ID 0 and an empty quest name, which keeps
            // QuestName non-null for its setter that calls ToString.
            if (warFieldMaster != null) {
                scenarioId = warFieldMaster.ScenarioID;
                questName = warFieldMaster.Title;
            }
            // The unit ID lists are joined with commas here, next to the counts taken from the
            // same lists.
            var questEnd = new QuestEndLog(sessionId,
                                           scenarioId,
                                           questId,
                                           questName,
                                           isClrd,
                                           result,
                                           continueTurn,
                                           continueRetry,
                                           getHonor,
                                           remainingTurn,
                                           remainingEnemy,
                                           reinforceNum,
                                           thirdPartyNum,
                                           string.Join(",", reinforceUnitIDs.ToArray()),
                                           string.Join(",", thirdPartyUnitIDs.ToArray()),
                                           totalLuck,
                                           remainingLife,
                                           autoFlag,
                                           trap,
                                           mapCoordinateLog,
                                           helperRarityDiff,
                                           helperInvoked,
                                           usedHelperCharacter,
                                           isFriendsHelp,
                                           isSkipBattle);

            logList.Add (questEnd);
            // Each record is printed and then sent; the list holds only the record built above.
            logList.ForEach( (QuestEndLog log) => {
                Debug.Log("HadoopLog: " + log);
                log.Send ();
            } );
            
            return logList;
        }

        /// <summary>
        /// Produces one 0/1 flag per war-field skill, sorted by RequiredRank in ascending order and
        /// joined with commas. A null SkillInvocationCountMap gives an empty string instead of all
        /// zeros. A flag is 1 when the skill's ID appears as a key in the map, whatever count is
        /// stored. For example, skills with IDs 30, 10 and 20 at ranks 3, 1 and 2, with only "20"
        /// in the map, give "0,1,0".
        /// </summary>
        public static string MakeTrapLog(UserWarFieldSessionDataEntry.StatisticData statistic) {
            string trap;
            if (statistic.SkillInvocationCountMap == null) {
                trap = string.Empty;
            } else {
                var warFieldSkillMaster = HeapManager.Get( typeof(WarFieldSkillMaster).ToString ()) as WarFieldSkillMaster;
                
                var warFieldSkills = warFieldSkillMaster.Entries<WarFieldSkillMasterEntry>();
                // Subtracting the ranks sorts them in ascending order. List.Sort is not stable, so
                // skills that share a rank have no guaranteed relative order.
                warFieldSkills.Sort(delegate(WarFieldSkillMasterEntry a, WarFieldSkillMasterEntry b) {
                    return (a.RequiredRank - b.RequiredRank);
                });
                
                var trapArray = new List<string>();
                var trapFlgMap = statistic.SkillInvocationCountMap;
                if (trapFlgMap != null) {
                    foreach ( var warFieldSkill in warFieldSkills ) {
                        var warFieldSkillId = warFieldSkill.ID.ToString ();
                        // Every skill in the master adds one position, so the output length equals
                        // the number of skill entries rather than the number of skills invoked.
                        trapArray.Add( (trapFlgMap.ContainsKey(warFieldSkillId)) ? 1.ToString () : 0.ToString ());
                    }
                }
                trap = string.Join(",", trapArray.ToArray());
            }

            return trap;
        }

        /// <summary>
        /// Label for end records; LogId, LogFields and NeedCheck below follow the same scheme as
        /// the start record.
        /// </summary>
        public override string SakashoLogLabel {
            get { return "QUEST_END"; }
        }

        public override string LogId {
            get { return logId; }
        }

        public override List<string> LogFields {
            get { return logFields; }
        }

        public override bool NeedCheck {
            get { return true; }
        }

        private string logId = "010102";

        /// <summary>
        /// Output order of the 25 field names; each one matches the key written by one setter
        /// below.
        /// </summary>
        private List<string> logFields = new List<string> {
            "session_id",
                "scenario_id",
                "quest_id",
                "quest_name",
                "is_clrd",
                "result",
                "continue_turn",
                "continue_retry",
                "get_honor",
                "remaining_turn",
                "remaining_enemy",
                "reinforce_num",
                "third_party_num",
                "reinforce_id",
                "third_party_id",
                "total_luck",
                "remaining_life",
                "auto_flag",
                "trap",
                "map_coordinate",
                "helper_rarity_diff",
                "helper_invoked",
                "used_helper_character",
                "is_friends_help",
                "is_skip_battle"
        };

        private long sessionId;
        /// <summary>
        /// Same pattern as in QuestStartLog: the setter stores the value and writes its string form
        /// under the field name.
        /// </summary>
        public long SessionId {
            set {
                sessionId = value;
                LogEntry[ "session_id" ] = sessionId.ToString();
            }
            get {
                return sessionId;
            }
        }

        private uint scenarioId;
        public uint ScenarioId {
            set {
                scenarioId = value;
                LogEntry[ "scenario_id" ] = scenarioId.ToString();
            }
            get {
                return scenarioId;
            }
        }

        private uint questId;
        public uint QuestId {
            set {
                questId = value;
                LogEntry[ "quest_id" ] = questId.ToString();
            }
            get {
                return questId;
            }
        }

        private string questName;
        public string QuestName {
            set { 
                questName = value;
                LogEntry[ "quest_name" ] = questName.ToString();
            }
            get {
                return questName;
            }
        }

        private int isClrd;
        public int IsClrd {
            set {
                isClrd = value;
                LogEntry[ "is_clrd" ] = isClrd.ToString();
            }
            get {
                return isClrd;
            }
        }

        private int result;
        /// <summary>
        /// Holds one of the ResultType codes as an int, chosen in Send.
        /// </summary>
        public int Result {
            set {
                result = value;
                LogEntry[ "result" ] = result.ToString();
            }
            get {
                return result;
            }
        }

        private uint continueTurn;
        /// <summary>
        /// Set from the session's ExtendRound count.
        /// </summary>
        public uint ContinueTurn {
            set {
                continueTurn = value;
                LogEntry[ "continue_turn" ] = continueTurn.ToString();
            }
            get {
                return continueTurn;
            }
        }

        private uint continueRetry;
        /// <summary>
        /// Set to the sum of the two RecoverEmptyLife counters from the statistics.
        /// </summary>
        public uint ContinueRetry {
            set {
                continueRetry = value;
                LogEntry[ "continue_retry" ] = continueRetry.ToString();
            }
            get {
                return continueRetry;
            }
        }

        private uint getHonor;
        /// <summary>
        /// Honour gained, never negative; Send gives 0 when the after value does not exceed the
        /// before value.
        /// </summary>
        public uint GetHonor {
            set {
                getHonor = value;
                LogEntry[ "get_honor" ] = getHonor.ToString();
            }
            get {
                return getHonor;
            }
        }

        private uint remainingTurn;
        public uint RemainingTurn {
            set {
                remainingTurn = value;
                LogEntry[ "remaining_turn" ] = remainingTurn.ToString();
            }
            get {
                return remainingTurn;
            }
        }

        private uint remainingEnemy;
        /// <summary>
        /// Count read from the "2" entry of RemainingUnitCountMap, or 0.
        /// </summary>
        public uint RemainingEnemy {
            set {
                remainingEnemy = value;
                LogEntry[ "remaining_enemy" ] = remainingEnemy.ToString();
            }
            get {
                return remainingEnemy;
            }
        }

        private uint reinforceNum;
        public uint ReinforceNum {
            set {
                reinforceNum = value;
                LogEntry[ "reinforce_num" ] = reinforceNum.ToString();
            }
            get {
                return reinforceNum;
            }
        }

        private uint thirdPartyNum;
        public uint ThirdPartyNum {
            set {
                thirdPartyNum = value;
                LogEntry[ "third_party_num" ] = thirdPartyNum.ToString();
            }
            get {
                return thirdPartyNum;
            }
        }

        private string reinforceId;
        public string ReinforceId {
            set {
                reinforceId = value;
                LogEntry[ "reinforce_id" ] = reinforceId.ToString();
            }
            get {
                return reinforceId;
            }
        }

        private string thirdPartyId;
        public string ThirdPartyId {
            set {
                thirdPartyId = value;
                LogEntry[ "third_party_id" ] = thirdPartyId.ToString();
            }
            get {
                return thirdPartyId;
            }
        }

        private uint totalLuck;
        public uint TotalLuck {
            set {
                totalLuck = value;
                LogEntry[ "total_luck" ] = totalLuck.ToString();
            }
            get {
                return totalLuck;
            }
        }

        private uint remainingLife;
        public uint RemainingLife {
            set {
                remainingLife = value;
                LogEntry[ "remaining_life" ] = remainingLife.ToString();
            }
            get {
                return remainingLife;
            }
        }
        
        private int autoFlag;
        public int AutoFlag {
            set {
                autoFlag = value;
                LogEntry[ "auto_flag" ] = autoFlag.ToString();
            }
            get {
                return autoFlag;
            }
        }

        private string trap;
        /// <summary>
        /// From here on, the setters store their values directly: strings as they are and ints as
        /// ints rather than text. These string setters therefore accept null without throwing.
        /// </summary>
        public string Trap {
            set {
                trap = value;
                LogEntry[ "trap" ] = trap;
            }
            get {
                return trap;
            }
        }

        private string mapCoordinate;
        public string MapCoordinate {
            set {
                mapCoordinate = value;
                LogEntry[ "map_coordinate" ] = mapCoordinate;
            }
            get {
                return mapCoordinate;
            }
        }

        private int helperRarityDiff;
        /// <summary>
        /// -1 is both the default when there is no helper and a real difference of -1, so a
        /// consumer cannot tell the two cases apart from this field alone.
        /// </summary>
        public int HelperRarityDiff {
            set {
                helperRarityDiff = value;
                LogEntry[ "helper_rarity_diff" ] = helperRarityDiff;
            }
            get {
                return helperRarityDiff;
            }
        }

        private int helperInvoked;
        public int HelperInvoked {
            set {
                helperInvoked = value;
                LogEntry[ "helper_invoked" ] = helperInvoked;
            }
            get {
                return helperInvoked;
            }
        }

        private string usedHelperCharacter;
        public string UsedHelperCharacter {
            set {
                usedHelperCharacter = value;
                LogEntry[ "used_helper_character" ] = usedHelperCharacter;
            }
            get {
                return usedHelperCharacter;
            }
        }

        private int isFriendsHelp;
        public int IsFriendsHelp {
            set {
                isFriendsHelp = value;
                LogEntry[ "is_friends_help" ] = isFriendsHelp;
            }
            get {
                return isFriendsHelp;
            }
        }

        private int isSkipBattle;
        public int IsSkipBattle {
            set {
                isSkipBattle = value;
                LogEntry[ "is_skip_battle" ] = isSkipBattle;
            }
            get {
                return isSkipBattle;
            }
        }

    }

    /// <summary>
    /// Record of an item obtained in a quest, with label QUEST_GET_ITEM and log ID 010103. It has
    /// no static Send, so the caller supplies all eight values through the constructor.
    /// </summary>
    public class QuestGetItemLog : ComboLogBase {

        /// <summary>
        /// The item arguments arrive as itemType, itemId and itemNum and are stored under
        /// get_item_type, get_item_id and get_item_num.
        /// </summary>
        public QuestGetItemLog(long sessionId,
                               uint scenarioId,
                               uint questId,
                               string questName,
                               int isClrd,
                               int itemType,
                               int itemId,
                               int itemNum ) {
            this.SessionId = sessionId;
            this.ScenarioId = scenarioId;
            this.QuestId = questId;
            this.QuestName = questName;
            this.IsClrd = isClrd;
            this.GetItemType = itemType;
            this.GetItemId = itemId;
            this.GetItemNum = itemNum;
        }

        public QuestGetItemLog() {
        }

        public QuestGetItemLog(Dictionary<string, object> logDict) {
            this.InitializeByDict(logDict);
        }

        public QuestGetItemLog(Hashtable logHash) {
            this.InitializeByHash(logHash);
        }

        private string logId = "010103";

        /// <summary>
        /// This list puts get_item_id and get_item_num before get_item_type, which differs from the
        /// constructor's parameter order; LogFields returns it as it stands.
        /// </summary>
        private List<string> logFields = new List<string> {
            "session_id",
                "scenario_id",
                "quest_id",
                "quest_name",
                "is_clrd",
                "get_item_id",
                "get_item_num",
                "get_item_type"
        };

        private long sessionId;
        public long SessionId {
            set {
                sessionId = value;
                LogEntry[ "session_id" ] = sessionId.ToString();
            }
            get {
                return sessionId;
            }
        }

        private uint scenarioId;
        public uint ScenarioId {
            set {
                scenarioId = value;
                LogEntry[ "scenario_id" ] = scenarioId.ToString();
            }
            get {
                return scenarioId;
            }
        }

        private uint questId;
        public uint QuestId {
            set {
                questId = value;
                LogEntry[ "quest_id" ] = questId.ToString();
            }
            get {
                return questId;
            }
        }

        private string questName;
        public string QuestName {
            set { 
                questName = value;
                LogEntry[ "quest_name" ] = questName.ToString();
            }
            get {
                return questName;
            }
        }

        private int isClrd;
        /// <summary>
        /// From is_clrd onward, the setters store ints directly instead of their string form,
        /// unlike the first four properties.
        /// </summary>
        public int IsClrd {
            set {
                isClrd = value;
                LogEntry[ "is_clrd" ] = isClrd;
            }
            get {
                return isClrd;
            }
        }

        private int getItemType;
        public int GetItemType {
            set {
                getItemType = value;
                LogEntry[ "get_item_type" ] = getItemType;
            }
            get {
                return getItemType;
            }
        }

        private int getItemId;
        public int GetItemId {
            set {
                getItemId = value;
                LogEntry[ "get_item_id" ] = getItemId;
            }
            get {
                return getItemId;
            }
        }

        private int getItemNum;
        public int GetItemNum {
            set {
                getItemNum = value;
                LogEntry[ "get_item_num" ] = getItemNum;
            }
            get {
                return getItemNum;
            }
        }

        /// <summary>
        /// Label for item records; the log ID and field list are the ones defined above.
        /// </summary>
        public override string SakashoLogLabel {
            get { return "QUEST_GET_ITEM"; }
        }

        public override string LogId {
            get { return logId; }
        }

        public override List<string> LogFields {
            get { return logFields; }
        }

        public override bool NeedCheck {
            get { return true; }
        }

    }

    /// <summary>
    /// Record with label QUEST_PURSUADE and log ID 010106, holding only the session, quest, cleared
    /// flag, target character and result. All of its values are int, including the session ID,
    /// which the start and end records hold as long. Every setter stores the int directly.
    /// </summary>
    public class QuestPursuadeLog : ComboLogBase {

        /// <summary>
        /// The values must already fit in int, so a long session ID such as CreatedAt would have to
        /// be narrowed before it is passed in.
        /// </summary>
        public QuestPursuadeLog(int sessionId,
                               int questId,
                               int isClrd,
                               int targetCharacterId,
                               int result ) {
            this.SessionId = sessionId;
            this.QuestId = questId;
            this.IsClrd = isClrd;
            this.TargetCharacterId = targetCharacterId;
            this.Result = result;
        }

        /// <summary>
        /// Sets nothing; LogEntry gains a key only when a setter runs.
        /// </summary>
        public QuestPursuadeLog() {
        }

        public QuestPursuadeLog(Dictionary<string, object> logDict) {
            this.InitializeByDict(logDict);
        }

        public QuestPursuadeLog(Hashtable logHash) {
            this.InitializeByHash(logHash);
        }

        private string logId = "010106";

        /// <summary>
        /// The five field names in output order, one for each property below.
        /// </summary>
        private List<string> logFields = new List<string> {
            "session_id",
            "quest_id",
            "is_clrd",
            "target_character_id",
            "result",
        };

        private int sessionId;
        public int SessionId {
            set {
                sessionId = value;
                LogEntry[ "session_id" ] = sessionId;
            }
            get {
                return sessionId;
            }
        }

        private int questId;
        public int QuestId {
            set {
                questId = value;
                LogEntry[ "quest_id" ] = questId;
            }
            get {
                return questId;
            }
        }

        private int isClrd;
        public int IsClrd {
            set {
                isClrd = value;
                LogEntry[ "is_clrd" ] = isClrd;
            }
            get {
                return isClrd;
            }
        }

        private int targetCharacterId;
        public int TargetCharacterId {
            set {
                targetCharacterId = value;
                LogEntry[ "target_character_id" ] = targetCharacterId;
            }
            get {
                return targetCharacterId;
            }
        }

        private int result;
        /// <summary>
        /// Stored as a plain int; unlike QuestEndLog.Result, no code here limits it to ResultType
        /// values.
        /// </summary>
        public int Result {
            set {
                result = value;
                LogEntry[ "result" ] = result;
            }
            get {
                return result;
            }
        }

        /// <summary>
        /// Label for this record kind; NeedCheck below returns true, as in the other three classes.
        /// </summary>
        public override string SakashoLogLabel {
            get { return "QUEST_PURSUADE"; }
        }

        public override string LogId {
            get { return logId; }
        }

        public override List<string> LogFields {
            get { return logFields; }
        }

        public override bool NeedCheck {
            get { return true; }
        }

    }

}
