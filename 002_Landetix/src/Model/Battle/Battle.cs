/*
 * Runs one battle between sides A and B. The two players are stored by Side.GetIndex() and share a
 * single BattleRandom built from the seed. Build passes Clone() results into the private
 * constructor, which checks both players, hands out location skills, random source and AI settings
 * by battle type, and wires the logger and BattleActionOrganizer that turn processing delegates
 * to. InitializeOneTurn treats TurnCount 0 as a first turn and only FinalizeOneTurn advances it,
 * so a turn runs InitializeOneTurn, then ProcessOneTurn, then FinalizeOneTurn. In continuous
 * battles spare enemy units wait in a queue, and SwitchNextEnemyUnit swaps one in after side B's
 * unit falls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Battle
{
    /// <summary>
    /// Implements both IBattle and IBattleOperator; Operator returns this same instance, so calls
    /// made through the operator change the battle that IBattle reads.
    /// </summary>
    public class Battle : IBattle, IBattleOperator
    {
        /// <summary>
        /// Both entries are set in the constructor and every lookup goes through Side.GetIndex(),
        /// so the indexer throws KeyNotFoundException for any index not stored here.
        /// </summary>
        private Dictionary<int, BattlePlayerBase> players = new Dictionary<int, BattlePlayerBase>();
        /// <summary>
        /// The one random source for the whole battle: the constructor gives it to both players and
        /// the action organizer, and turn processing draws from it, so all draws come from the one
        /// sequence seeded by randomSeed.
        /// </summary>
        private BattleRandom Rand;
        public BattleType currentBattleType { get; private set; }
        private Side firstAttackingSide;
        /// <summary>
        /// When true, the side that actually attacks, which gets the helper and is reported as
        /// attacking in GetResult, is the opposite of firstAttackingSide; turn order in
        /// ProcessOneTurn still follows firstAttackingSide.
        /// </summary>
        private bool isReverseAttack;
        private Helper helper;
        private BattleActionOrganizer actionOrganizer;
        private BattleLogger logger;

        public bool IsAnotherPlayerBattleType
        {
            // ProcessOneTurn uses this to let side B form active-skill combos; the constructor
            // also passes its value to the action organizer.
            get { return this.currentBattleType == BattleType.Pvp || this.currentBattleType == BattleType.RankMatch; }
        }

        public uint TurnCount { get; private set; }
        public bool IsAutoMode { get; private set; }

        public CharacterData HelperCharacterData
        {
            get { return this.helper.HelperCharacterData; }
        }

        /// <summary>
        /// Only set for Pvp, where the constructor picks it with Rand; every other battle type
        /// leaves it null.
        /// </summary>
        public WeatherType? overridingWetherType { get; private set; }

        /// <summary>
        /// Starts at 1 and rises by one on each SwitchNextEnemyUnit; GetResult reports it, so a
        /// result tells which enemy unit of a continuous battle it belongs to.
        /// </summary>
        public int EnemyIndex { get; private set; }

        private Battle(BattlePlayerBase playerA, BattlePlayerBase playerB, CharacterData helperCharacterData, Side firstAttackingSide, uint _areaType, bool isReverseAttack, int randomSeed, BattleType battleType, uint battlePowerNum,
                bool isReplay, bool isAutoMode, uint specialFeatureFirstAttackProb)
        {
            // Both players must exist and both units must be alive; otherwise the constructor
            // throws instead of building a battle that is already decided.
            if (playerA == null)
            {
                throw new ArgumentException("playerA can not be null!");
            }
            if (playerB == null)
            {
                throw new ArgumentException("playerB can not be null!");
            }
            if (!playerA.GetUnit().IsAlive() || !playerB.GetUnit().IsAlive())
            {
                throw new Exception("the unit has already been dead!");
            }

            this.players[Side.A.GetIndex()] = playerA;
            this.players[Side.B.GetIndex()] = playerB;

            this.firstAttackingSide = firstAttackingSide;
            this.isReverseAttack = isReverseAttack;

            this.currentBattleType = battleType;

            uint areaType = _areaType;
            TurnCount = 0;
            EnemyIndex = 1;

            // Example: firstAttackingSide A with isReverseAttack true makes B the attacking side
            // and A the defending side, and the helper is created for B.
            Side attackingSide = isReverseAttack ? firstAttackingSide.GetOppositeSide() : firstAttackingSide;
            Side defendingSide = attackingSide.GetOppositeSide();

            helper = new Helper(helperCharacterData, attackingSide);

            Rand = new BattleRandom(randomSeed);

            (GetPlayer(Side.B) as BattleEnemyPlayer).InitializeAI(Rand);

            // Only the defending side gets the location skill built from the area type; the
            // attacking side gets an invalid location skill.
            GetPlayer(defendingSide).SetLocationSkill(BattleLocationSkillBuilder.BuildByAreaType(areaType));
            GetPlayer(defendingSide.GetOppositeSide()).SetLocationSkill(BattleLocationSkillBuilder.BuildInvalidLocationSkill());

            GetPlayer(defendingSide).SetBattleRandom(Rand);
            GetPlayer(defendingSide.GetOppositeSide()).SetBattleRandom(Rand);

            // A replay counts as auto mode; when neither flag is set IsAutoMode keeps its default
            // of false.
            if (isReplay || isAutoMode)
            {
                this.IsAutoMode = true;
            }

            // Side A's AI is switched off in every handled type, and Pvp and RankMatch switch off
            // side B's as well; any other BattleType value throws.
            switch (currentBattleType)
            {
                case BattleType.Default:
                case BattleType.NPCEvent:
                    GetUnit(Side.A).InvalidateAI();
                    break;
                case BattleType.Pvp:
                    GetUnit(Side.A).InvalidateAI();
                    GetUnit(Side.B).InvalidateAI();
                    // In Pvp side A's initial gauge rate is drawn first, then the weather: a draw
                    // below 50 gives Sunny, otherwise Stormy. RankMatch draws the gauge rate for
                    // side B instead and sets no weather.
                    GetPlayer(Side.A).LotInitialialSkillGaugeRate(Rand);
                    overridingWetherType = Rand.Range(0, 100) < 50 ? WeatherType.Sunny : WeatherType.Stormy;
                    break;
                case BattleType.RankMatch:
                    GetUnit(Side.A).InvalidateAI();
                    GetUnit(Side.B).InvalidateAI();
                    GetPlayer(Side.B).LotInitialialSkillGaugeRate(Rand);
                    break;
                default:
                    throw new Exception(string.Format("Unhandled BattleType:{0}!", this.currentBattleType));
            }

            // The logger is built first so the organizer created next can share it; the organizer
            // gets IsThereAnyNotAliveUnit as a method group, so it can query the live state of
            // both units later.
            this.logger = new BattleLogger(this.currentBattleType, GetPlayerAll(), this.firstAttackingSide);
            this.actionOrganizer = new BattleActionOrganizer(currentBattleType, Rand, IsThereAnyNotAliveUnit, IsAnotherPlayerBattleType, specialFeatureFirstAttackProb, battlePowerNum, this.logger);
        }

        /// <summary>
        /// Maps the initial key to a BattleType and builds the battle from Clone() results of the
        /// players, the first attacking side and the optional helper data. It then loads the
        /// continuous-battle queue, and sets a CWF special effect reviser on the organizer only
        /// when effect ids are given.
        /// </summary>
        public static IBattle Build(BattleInitParam initParam)
        {
            BattleType battleType = BattleTypeUtil.InitialKey2BattleType(initParam.InitialKey);

            CharacterData helperCharacterData = initParam.HelperCharacterData != null ? initParam.HelperCharacterData.Clone() : null;

            Battle battle = new Battle(initParam.PlayerA.Clone(), initParam.PlayerB.Clone(), helperCharacterData, initParam.FirstAttackingSide.Clone(),
                    initParam.AreaType, initParam.IsReverseAttack, initParam.RandomSeed,
                    battleType, initParam.BattlePowerNum,
                    initParam.IsReplay, initParam.IsAutoMode, initParam.SpecailFeatureFirstAttackProb);

            // Runs on the finished instance because it fills restOfEnemyUnitQueue, which the
            // constructor never touches.
            battle.InitializeContinuousBattleData(initParam);
            if (initParam.ValidCWFSpecialEffectIds != null)
                battle.actionOrganizer.CWFSpecialEffectReviser = CWFSpecialEffectReviserBuilder.BuildById(initParam.ValidCWFSpecialEffectIds);
            return battle;
        }

        // continuous battle
        private Queue<BattleUnitModel> restOfEnemyUnitQueue;

        /// <summary>
        /// Queues every entry except the one with Index 1, keeping list order (EnemyIndex also
        /// starts at 1); when the init param has no such list, the queue stays null.
        /// </summary>
        private void InitializeContinuousBattleData(BattleInitParam initParam)
        {
            List<BattleInitParam.ThreeContinuousBattleUnit> datas = initParam.GetEnemyThreeUnitDatas();
            if (datas == null)
            {
                return;
            }

            this.restOfEnemyUnitQueue = new Queue<BattleUnitModel>();
            foreach (var data in datas)
            {
                if (data.Index == 1)
                {
                    continue;
                }
                BattleUnitModel battleUnitModel = BattleInitParam.BuildBattleUnit(data.UnitData);
                this.restOfEnemyUnitQueue.Enqueue(battleUnitModel);
            }
        }

        /// <summary>
        /// True only when side B's current unit is dead and at least one enemy unit is still
        /// queued.
        /// </summary>
        public bool IsSwitchableNextEnemyUnit()
        {
            if (this.GetUnit(Side.B).IsAlive())
            {
                return false;
            }

            return IsThereRestOfEnemyUnit();
        }

        public bool IsThereRestOfEnemyUnit()
        {
            return this.restOfEnemyUnitQueue != null && this.restOfEnemyUnitQueue.Count > 0;
        }

        public bool IsDamageBoosted(Side side)
        {
            return actionOrganizer.Damage.IsDamageBoosted(side);
        }

        /// <summary>
        /// Keeps the target side's order entries that BattleActionTargetDecider accepts as targets,
        /// sorts them with TargetOrder relative to posIndex, and returns the first one's position;
        /// -1 means no valid target.
        /// </summary>
        public int GetTargetFacePos(int posIndex, Side targetSide)
        {
            OneTurnCharaOrder battleTargetOrder = players[targetSide.GetIndex()].GetOrder();

            List<DeploymentInfo> attackRangAbleTargetList = battleTargetOrder.FindAll(n =>
            {
                return BattleActionTargetDecider.AbleToBeTarget(n);
            });

            attackRangAbleTargetList.Sort((a, b) =>
            {
                return BattleActionTargetDecider.TargetOrder(a, b, posIndex);
            });

            if (attackRangAbleTargetList.Count > 0)
            {
                return attackRangAbleTargetList[0].PositionIndex;
            }

            return -1;
        }

        public Side GetFirstAttackingSide()
        {
            return this.firstAttackingSide;
        }

        /// <summary>
        /// Given to the action organizer as a callback; true as soon as either side's unit is dead,
        /// even if a helper or a queued enemy unit could still carry on.
        /// </summary>
        public bool IsThereAnyNotAliveUnit()
        {
            if (!GetUnit(Side.A).IsAlive())
            {
                return true;
            }
            if (!GetUnit(Side.B).IsAlive())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike IsThereAnyNotAliveUnit, a dead side A unit ends the battle only when no helper
        /// remains, and a dead side B unit only when no enemy unit is queued. Example: B's unit
        /// dead with two units queued gives false, leaving room for SwitchNextEnemyUnit.
        /// </summary>
        public bool IsAvailableResult()
        {
            if (!GetUnit(Side.A).IsAlive() && !helper.IsRemained)
            {
                return true;
            }
            if (!GetUnit(Side.B).IsAlive() && !IsThereRestOfEnemyUnit())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null while both units live. Side A is checked first, so if both units are dead,
        /// side B is reported as the winner. Character lists come from the attacking and defending
        /// sides as set by isReverseAttack, not from A and B, and each result copies the enemy
        /// battle log and, in Pvp only, the Pvp character logs.
        /// </summary>
        public BattleResult GetResult()
        {
            Side attackingSide = isReverseAttack ? firstAttackingSide.GetOppositeSide() : firstAttackingSide;
            List<BattleChara> attackingCharaAll = this.players[attackingSide.GetIndex()].GetUnit().GetCharas();
            List<BattleChara> defendingCharaAll = this.players[attackingSide.GetOppositeSide().GetIndex()].GetUnit().GetCharas();
            // Converts each character with MakeCharacterData(true), keeping the list order.
            Func<List<BattleChara>, List<CharacterData>> charaAllToData = delegate(List<BattleChara> battleCharas)
            {
                List<CharacterData> characterDataList = new List<CharacterData>();
                battleCharas.ForEach(battleChara => characterDataList.Add(battleChara.MakeCharacterData(true)));
                return characterDataList;
            };
            if (!GetUnit(Side.A).IsAlive())
            {
                //defending side wins
                BattleResult bResult = new BattleResult((uint)Side.B.GetIndex(), charaAllToData(attackingCharaAll), charaAllToData(defendingCharaAll),
                                    helper.AttackingUnitHelperCharacterSlotID, helper.DefendingUnitHelperCharacterSlotID, this.EnemyIndex, this.IsAutoMode);
                logger.EnemyBattleLog.RecordWonSide(Side.B);
                bResult.resultForEnemyBattleLog.Copy(logger.EnemyBattleLog);
                if (this.IsAutoMode)
                {
                    bResult.resultForEnemyBattleLog.isAuto = 1;
                }
                if(this.currentBattleType == BattleType.Pvp)
                {
                    bResult.pvpCharacterLogs = new List<PvpBattleCharacterLog>(this.logger.PvpBattleCharaLogs);
                }
                return bResult;
            }
            if (!GetUnit(Side.B).IsAlive())
            {
                //attacking side wins 
                BattleResult aResult = new BattleResult((uint)Side.A.GetIndex(), charaAllToData(attackingCharaAll), charaAllToData(defendingCharaAll),
                                    helper.AttackingUnitHelperCharacterSlotID, helper.DefendingUnitHelperCharacterSlotID, this.EnemyIndex, this.IsAutoMode);
                logger.EnemyBattleLog.RecordWonSide(Side.A);
                aResult.resultForEnemyBattleLog.Copy(logger.EnemyBattleLog);
                if (this.IsAutoMode)
                {
                    aResult.resultForEnemyBattleLog.isAuto = 1;
                }
                if(this.currentBattleType == BattleType.Pvp)
                {
                    aResult.pvpCharacterLogs = new List<PvpBattleCharacterLog>(this.logger.PvpBattleCharaLogs);
                }
                return aResult;
            }
            return null;
        }
        
        /// <summary>
        /// Returns a new list, so adding to or removing from it leaves the battle's own players
        /// untouched.
        /// </summary>
        public List<BattlePlayerBase> GetPlayerAll()
        {
            List<BattlePlayerBase> players = new List<BattlePlayerBase>();
            
            foreach(BattlePlayerBase player in this.players.Values)
            {
                players.Add(player);
            }
            
            return players;
        }

        public BattlePlayerBase GetPlayer(Side s)
        {
            return this.players[s.GetIndex()];
        }

        public IBattlePlayerBase GetPlayerIF(Side s)
        {
            return this.players[s.GetIndex()];
        }

        /// <summary>
        /// Counts treasure-box loot entries, not characters: a dead front enemy with two such
        /// entries adds 2. The filter already drops characters with empty drop data.
        /// </summary>
        public int GetEnemyItemDropCount()
        {
            IBattleUnit enemyUnit = GetUnit(Side.B);
            List<IBattleChara> deadEnemyCharaAll = enemyUnit.GetCharasIF().FindAll(n => n.IsInFront() && !n.IsAlive() && n.GetDropItemData().Count > 0);
            int count = 0;
            foreach (IBattleChara deadChara in deadEnemyCharaAll)
            {
                foreach (var dropItem in deadChara.GetDropItemData())
                {
                    if (dropItem.lootType == LootMasterEntry.LootType.ITEM_TREASURE_BOX)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        public PawnAttributeMatchType GetAttributeMatchType(PawnAttribute attacker, PawnAttribute defender)
        {
            return actionOrganizer.Damage.GetAttributeMatchType(attacker, defender);
        }

        public List<PawnAttribute> GetAttributesByMatchType(PawnAttribute defender, PawnAttributeMatchType matchType)
        {
            return actionOrganizer.Damage.GetAttributesByMatchType(defender, matchType);
        }

        public BattleLocationSkill GetLocationSkill(Side side)
        {
            return GetPlayer(side).GetLocationSkill();
        }

        /// <summary>
        /// Returns null when no deployment sits at positionIndex, or when the player stored for the
        /// side is null.
        /// </summary>
        public IBattleChara GetChara(int positionIndex, Side side)
        {
            BattlePlayerBase player = GetPlayer(side);
            if (player != null)
            {
                DeploymentInfo deploymentInfo = player.DeploymentInfo.Find(positionIndex);
                if (deploymentInfo != null)
                {
                    return deploymentInfo.Chara;
                }
            }
            return null;
        }

        public IBattleChara GetCharaIF(int positionIndex, Side side)
        {
            return GetChara(positionIndex, side);
        }

        public BattleUnitModel GetUnit(Side side)
        {
            return this.players[side.GetIndex()].GetUnit();
        }

        public IBattleUnit GetUnitIF(Side side)
        {
            return this.players[side.GetIndex()].GetUnit();
        }

        /// <summary>
        /// Collects every character of both units, dead or alive; callers check IsAlive where that
        /// matters.
        /// </summary>
        public List<BattleChara> GetAllChara()
        {
            List<BattleChara> allCharas = new List<BattleChara>();
            foreach (int i in players.Keys)
            {
                allCharas.AddRange(players[i].GetUnit().GetCharas());
            }
            return allCharas;
        }

        public List<IBattleChara> GetAllCharaIF()
        {
            List<IBattleChara> charaList = new List<IBattleChara>();

            foreach (BattleChara chara in GetAllChara())
            {
                charaList.Add(chara);
            }

            return charaList;
        }

        /// <summary>
        /// True only when every player reports IsReadyOneTurn; one side that is not ready makes it
        /// false.
        /// </summary>
        public bool IsSpecifiedAttackOrder()
        {
            bool isSpecifed = true;
            foreach (int index in players.Keys)
            {
                isSpecifed &= players[index].IsReadyOneTurn();
            }

            return isSpecifed;
        }

        public CWFSpecialEffectLogParameter GetCWFSpecialEffectLogParameter()
        {
            return CWFSpecialEffectLogParameter.Build(this.actionOrganizer.CWFSpecialEffectReviser);
        }

        public IBattleOperator Operator
        {
            get { return this; }
        }

        public void SetAutoMode(bool isEnableAutoMode)
        {
            IsAutoMode = isEnableAutoMode;
        }

        /// <summary>
        /// TurnCount 0 tells each character this is a first turn, which holds again after
        /// SwitchNextEnemyUnit resets the count. Recoveries with no invoked trait parameters are
        /// left out, so an empty list means nothing was recovered.
        /// </summary>
        public List<TurnStartTraitRecovery> InitializeOneTurn()
        {
            List<TurnStartTraitRecovery> traitRecoverys = new List<TurnStartTraitRecovery>();
            List<BattleChara> actAbleCharas = GetAllChara();
            foreach (BattleChara chara in actAbleCharas)
            {
                TurnStartTraitRecovery traitRecovery = chara.PreProcessTurn(Rand, TurnCount == 0, this.actionOrganizer.CWFSpecialEffectReviser);
                if (traitRecovery != null && traitRecovery.InvokedTraitLog.traitParams.Count > 0)
                {
                    traitRecoverys.Add(traitRecovery);
                }
            }
            return traitRecoverys;
        }

        public HelperAppearanceInfo TryAddHelper()
        {
            // The helper can only join side A's unit, and any random choice draws from the shared
            // Rand.
            return helper.TryAddHelper(GetUnit(Side.A), Rand);
        }

        /// <summary>
        /// Logs an error and returns null when side B's unit is alive or the queue is empty; on
        /// success returns the unit that was replaced.
        /// </summary>
        public IBattleUnit SwitchNextEnemyUnit()
        {
            if (!IsSwitchableNextEnemyUnit())
            {
                global::Debug.LogError("not switchable next enemy unit");
                return null;
            }

            BattleUnitModel newEnemyUnit = this.restOfEnemyUnitQueue.Dequeue();
            BattleUnitModel oldEnemyUnit = GetPlayer(Side.B).SwitchUnit(newEnemyUnit, Rand, false);

            // EnemyIndex follows the queue position, and resetting TurnCount makes the next
            // InitializeOneTurn run as a first turn for every character.
            EnemyIndex++;
            TurnCount = 0;

            // clear gutes hioty of chara of both side units
            List<BattleChara> allChara = GetAllChara();
            // GetAllChara runs after the switch, so the cleared guts history covers the new enemy
            // unit as well as side A's characters.
            foreach (BattleChara chara in allChara)
            {
                chara.BattleParameterReviser.ClearGutsInvokedHistory();
            }

            return oldEnemyUnit;
        }

        /// <summary>
        /// Only side A reverts an added helper; for side B, addHelperChara stays null when passed
        /// to the unit's RecoverUnitAll. Logs an error and returns null when the side has no unit.
        /// </summary>
        public HelperAppearanceInfo RecoverUnitAll(Side side)
        {
            BattleUnitModel unit = GetUnit(side);
            if (unit == null)
            {
                global::Debug.LogError(string.Format("unit of side {0} is null", side.GetIndex()));
                return null;
            }

            BattleChara addHelperChara = null;
            if (side == Side.A)
            {
                bool stayReviveHistory = false; // stay in unit all recover, revert added helper always
                addHelperChara = helper.TryRevertAddHelper(Rand, stayReviveHistory);
            }

            return unit.RecoverUnitAll(addHelperChara);
        }

        public void UpdateSelectEnemyCharaOrder()
        {
            // Side B's player chooses its character order with this battle as context.
            this.players[Side.B.GetIndex()].SelectChara(this);
        }

        public void SpecifyUserCharaSelect(Side side, List<BattleUserPlayer.CharaSelect> list)
        {
            // Throws when the player on that side is not a BattleUserPlayer.
            var userPlayer = this.players[side.GetIndex()] as BattleUserPlayer;
            if (userPlayer == null)
            {
                throw new Exception(" not user player is specifing chara select");
            }

            List<int> charaIdList = new List<int>();
            foreach (BattleUserPlayer.CharaSelect charaSelect in list)
            {
                charaIdList.Add(charaSelect.chara.GetId());
            }

            // The caller's selections are copied into a new list first; the characters
            // GetCharasNotEqualIDList returns for the unselected ids are then appended with
            // indices counting up from 3, so two leftovers get 3 and 4.
            List<BattleUserPlayer.CharaSelect> selectList = new List<BattleUserPlayer.CharaSelect>(list);

            BattleUnitModel unit = GetUnit(side);

            List<BattleChara> aliveCharas = unit.GetCharasNotEqualIDList(charaIdList, true);

            int battleCharaIndex = 3;
            foreach (BattleChara chara in aliveCharas)
            {
                BattleUserPlayer.CharaSelect bc = new BattleUserPlayer.CharaSelect(chara, false, battleCharaIndex);
                selectList.Add(bc);
                battleCharaIndex++;
            }

            userPlayer.AddOrderChara(selectList);
        }

        /// <summary>
        /// Collects actions from the first attacking side, then the other side, skipping a side
        /// whose order has no living front character. Each loop pass takes the highest-priority
        /// action left, may build an active-skill combo, invokes the action, records it, and
        /// removes it. Gauge drops, character-type cures and damage over time then follow in that
        /// order.
        /// </summary>
        public List<BattleAction> ProcessOneTurn()
        {
            List<PrioritizeAction> prioritizeActionList = new List<PrioritizeAction>();
            List<Side> turnOrderList = new List<Side>() {
                        GetFirstAttackingSide(),
                        GetFirstAttackingSide().GetOppositeSide()
                    };
            foreach (Side side in turnOrderList)
            {
                OneTurnCharaOrder ownOrder = this.players[side.GetIndex()].GetOrder();
                OneTurnCharaOrder opposeOrder = this.players[side.GetOppositeSide().GetIndex()].GetOrder();
                if (ownOrder.IsAlive(DeploymentInfo.IsInFront))
                {
                    prioritizeActionList.AddRange(this.actionOrganizer.CreateActionList(GetFirstAttackingSide() == side, ownOrder, opposeOrder));
                }
            }

            // Subtracting a from b puts higher priority first, so priorities 5, 9, 1 run as 9, 5,
            // 1; List.Sort is unstable, so equal priorities have no fixed order.
            prioritizeActionList.Sort((a, b) => b.priority - a.priority);

            List<BattleAction> performedActions = new List<BattleAction>();
            HashSet<Side> activeSkillUsedSides = new HashSet<Side>();
            // Cleared every turn so RecordComboSkill logs only this turn's combo users.
            this.logger.comboSkillUsedCharaIds.Clear();
            while (prioritizeActionList.Count > 0)
            {
                PrioritizeAction popedAction = prioritizeActionList[0];
                Side side = popedAction.actChara.GetSide();
                // Once a combo has been created for a side it is not tried again this turn; a
                // failed attempt is retried at that side's next action.
                if (!activeSkillUsedSides.Contains(side))
                {
                    // Side B may only form combos in Pvp and RankMatch; side A may in every battle
                    // type.
                    if (side == Side.A || IsAnotherPlayerBattleType)
                    {
                        if (ActiveSkillComboCreator.CreateActiveSkillComboInfo(prioritizeActionList, side))
                        {
                            activeSkillUsedSides.Add(side);
                        }
                    }
                }

                BattleAction performedAction = popedAction.action.Invoke(new ActionOptionParameter(popedAction.comboInfo));
                // A null result is neither recorded nor passed on to the gauge drop step.
                if (performedAction != null)
                {
                    performedActions.Add(performedAction);
                    if (popedAction.comboInfo != null && performedAction.GetOwnerchara().IsSkillUsed())
                    {
                        this.logger.comboSkillUsedCharaIds.Add(performedAction.GetOwnerchara().GetCharaId());
                    }
                    global::Debug.Log("[P:" + popedAction.priority + "]" + performedAction.GetOwnerchara().GetId());
                }

                // The head is removed only after invoking, so ActiveSkillComboCreator still sees
                // it in the list when called for this action.
                prioritizeActionList.Remove(popedAction);
            }

            this.logger.RecordComboSkill(TurnCount);

            ProcessDropSkillGauge(performedActions);
            ProcessCharacterTypeCure();
            ProcessDamageOverTime();

            return performedActions;
        }

        /// <summary>
        /// Stops as soon as either unit is dead, so characters later in the order take no damage
        /// over time that turn; characters already dead are skipped.
        /// </summary>
        private void ProcessDamageOverTime()
        {
            List<BattleChara> damageOverTimeBattleCharaList = GetDamageOverTimeCharaList();

            foreach (var chara in damageOverTimeBattleCharaList)
            {
                if (IsThereAnyNotAliveUnit())
                {
                    break;
                }
                if (!chara.IsAlive())
                {
                    continue;
                }
                chara.UpdateDamageOverTime();
            }
        }

        /// <summary>
        /// Puts the first attacking side's characters before the other side's, each side by
        /// ascending position index; Sort reorders the list GetCharas returns in place.
        /// </summary>
        public List<BattleChara> GetDamageOverTimeCharaList()
        {
            List<BattleChara> charaList = new List<BattleChara>();
            List<Side> turnOrderList = new List<Side>() {
                        GetFirstAttackingSide(),
                        GetFirstAttackingSide().GetOppositeSide()
                    };
            foreach (Side side in turnOrderList)
            {
                List<BattleChara> sideCharas = this.players[side.GetIndex()].GetUnit().GetCharas();
                sideCharas.Sort((a, b) => a.GetPositionIndex() - b.GetPositionIndex());
                foreach (var chara in sideCharas)
                {
                    charaList.Add(chara);
                }
            }

            return charaList;
        }

        public List<IBattleChara> GetDamageOverTimeCharaListIF()
        {
            List<IBattleChara> charaList = new List<IBattleChara>();
            foreach (BattleChara chara in GetDamageOverTimeCharaList())
            {
                charaList.Add(chara);
            }

            return charaList;
        }

        /// <summary>
        /// Splits each action's total drop gauge among its side's living front characters, with the
        /// acting character weighted 2 and the others 1. Example: the owner plus two others gives a
        /// divisor of 4, so a total of 10 yields 5 for the owner and 2.5, truncated to 2, for each
        /// of the others.
        /// </summary>
        private void ProcessDropSkillGauge(List<BattleAction> squadActionList)
        {
            foreach (BattleAction action in squadActionList)
            {
                Side side = action.GetOwnerchara().GetSide();
                OneTurnCharaOrder frontOrder = this.players[side.GetIndex()].GetOrder();
                List<DeploymentInfo> frontAliveCharacterList = frontOrder.FindAll(DeploymentInfo.IsInFront);
                frontAliveCharacterList.RemoveAll(x => !x.Chara.IsAlive());
                int baceDropSkillGaugeValue = action.GetTotalDropSkillGauge();
                // An owner that is no longer alive or in front gets no share, and the divisor
                // counts only the listed characters.
                float divisor = 0;
                foreach (DeploymentInfo info in frontAliveCharacterList)
                {
                    divisor += info.Chara == action.GetOwnerchara() ? 2f : 1f;
                }
                foreach (DeploymentInfo info in frontAliveCharacterList)
                {
                    float rate = 1f;
                    if (divisor > 0)
                    {
                        rate = (info.Chara == action.GetOwnerchara() ? 2f : 1f) / divisor;
                    }
                    int dropGaugeValue = (int)(baceDropSkillGaugeValue * rate);
                    info.Chara.AddSkillGaugeByAttack(dropGaugeValue, actionOrganizer.CWFSpecialEffectReviser);
                }
            }
        }

        private void ProcessCharacterTypeCure()
        {
            List<BattleChara> allCharas = GetAllChara();
            foreach (BattleChara chara in allCharas)
            {
                // Each character applies its type cure with access to the whole battle.
                chara.UpdateCharacterTypeCure(this);
            }
        }

        /// <summary>
        /// Clears both players' per-turn order state, then post-processes every character;
        /// TurnCount advances last, so the next InitializeOneTurn no longer sees a first turn.
        /// </summary>
        public void FinalizeOneTurn()
        {
            foreach (BattlePlayerBase p in players.Values)
            {
                p.ResetOneTurn();
            }

            List<BattleChara> charas = GetAllChara();
            foreach (BattleChara chara in charas)
            {
                chara.PostProcessTurn(20, actionOrganizer.CWFSpecialEffectReviser);
            }
            TurnCount++;
            global::Debug.Log("===== BattleTurnCount: " + TurnCount + " =====");
        }

        /// <summary>
        /// A deployment can attack only while its character is alive and in front.
        /// </summary>
        public static bool AbleToAttack(DeploymentInfo info)
        {
            return info.Chara.IsAlive() && DeploymentInfo.IsInFront(info);
        }

    }
}
