/*
 * Runs one level of a chained war-field run and decides, once a battle ends, whether the player
 * moves on to the next level or the chain ends. Initialize loads the chain counter, setting and
 * level; FinalizeWarField then starts a coroutine that settles the score, waits on optional
 * handler components found on the same GameObject, and writes the outcome through ProcessResult
 * into the chain, score and loot data entries. ProcessResult also prepares the next level's map
 * and enemies and can flag the last chain level, which the coroutine reads afterwards to choose
 * its branch. The coroutine ends by calling the caller's callback with a scene and a transition
 * name, and Abort clears all persisted chain data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TeldaRel.Transaction;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.GameComponent.WarField.Model.WinCondition;
using Landetix.HadoopLogs;
using Landetix.Library;
using Landetix.Model.Battle;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Preparation;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Chain
{
	public class WarFieldChain : GameBehaviour
	{
		private const string normalBgmBankName = "ChallengeWarFieldBGM";
		private const string feverBgmBankName = "RankMatchFeverBGM";
		private const string bgmSoundEventName = "BGM";

		private IWarFieldChainSetting chainSetting;
		/// <summary>
		/// Set from the battle result in the finalize coroutine; the chain continues only when this
		/// is true and exitChain is false.
		/// </summary>
		private bool canChain = false;
		/// <summary>
		/// Set by ExitChain, which a confirmation handler can call because it receives this
		/// instance, or by the routine itself when the chain must end.
		/// </summary>
		private bool exitChain = false;
		/// <summary>
		/// Set by ProcessResult when the enemy builder reports no further chain level; the first
		/// Initialize overload resets it.
		/// </summary>
		private bool isLastChainLevel = false;

		//
		// properties
		//

		public uint ChainLevel { get; private set; }
		/// <summary>
		/// Number of the level being played; the saved-data Initialize overload derives it as the
		/// saved ChainCount plus one, so a saved count of 2 resumes at level 3.
		/// </summary>
		public uint CurrentChainCount { get; private set; }
		public IWarFieldChainMapSelector MapSelector { get; set; }
		public IWarFieldChainEnemyUnitBuilder EnemyUnitBuilder { get; set; }
		private Scenes warFieldScene = Scenes.WarField;
		public Scenes WarFieldScene { get { return warFieldScene; } set { warFieldScene = value; } }
		/// <summary>
		/// Reads through chainSetting, so Initialize must run before this and the other
		/// setting-based members are used.
		/// </summary>
		public List<uint> HelpItemIDs { get { return chainSetting.HelpItemIDs; } }

		/// <summary>
		/// Set only by the saved-data Initialize overload.
		/// </summary>
		public byte LastWeather { get; private set; }

		//
		// public methods
		//

		public void Initialize(uint currentChainCount, IWarFieldChainSetting chainSetting, uint chainLevel)
		{
			CurrentChainCount = currentChainCount;
			this.chainSetting = chainSetting;
			ChainLevel = chainLevel;
			canChain = false;
			exitChain = false;
			isLastChainLevel = false;
		}
	
		/// <summary>
		/// Resumes from a saved chain entry: the stored count is of cleared levels, so the next
		/// level is that count plus one, and the weather of the last battle is restored.
		/// </summary>
		public void Initialize(UserWarFieldChainDataEntry userWarFieldChainData, IWarFieldChainSetting chainSetting, uint chainLevel)
		{
			CurrentChainCount = userWarFieldChainData.ChainCount + 1;
			this.chainSetting = chainSetting;
			ChainLevel = chainLevel;
			LastWeather = userWarFieldChainData.LastWeather;
		}

		/// <summary>
		/// True while the current Unix time has not passed the setting's ExpiresAt; the boundary
		/// second itself still counts as valid.
		/// </summary>
		public bool ValidateTime()
		{	
			return DateUtil.UnixTime() <= chainSetting.ExpiresAt;
		}

		/// <summary>
		/// The out parameter always receives the BGM sound event; weather value 3 selects the fever
		/// bank and every other value gets the normal challenge bank.
		/// </summary>
		public string GetBgmBankName(byte weather, out string soundEventName)
		{
			soundEventName = bgmSoundEventName;
			if (weather == 3)
			{
				return feverBgmBankName;
			}
			
			return normalBgmBankName;
		}
		
		public void ArrangeBattleInitParam(BattleInitParam battleInitParam)
		{
			// With no special effect list the battle parameters are left as they are.
			if (chainSetting.SpecialEffectIDs != null)
			{
				battleInitParam.SetCWFSpecialEffects(chainSetting.SpecialEffectIDs.ToArray());
			}
		}
		
		/// <summary>
		/// Returns a cut scene only for level 1 of a chain that has an initial cut scene
		/// configured; otherwise null, so resumed or later levels skip it.
		/// </summary>
		public ICutScene GetInitialCutScene()
		{
			if (chainSetting.InitialCutSceneID.HasValue == false)
			{
				return null;
			}

			if (CurrentChainCount != 1)
			{
				return null;
			}
			
			CutSceneBuilder<WarFieldCutSceneShotMaster, Landetix.Model.WarField.CutScene> cutSceneBuilder = new CutSceneBuilder<WarFieldCutSceneShotMaster, Landetix.Model.WarField.CutScene>();
			return cutSceneBuilder.BuildCutSceneByCutSceneID(chainSetting.InitialCutSceneID.Value);
		}

		public void FinalizeWarField(IWarField warField, UserWarFieldSessionDataEntry session, Action<bool, Scenes?, string> callback)
		{
			// Returns at once; the outcome arrives later through the callback, whose first
			// argument is true on both the continue and the end path.
			StartCoroutine(FinalizeWarFieldRoutine(warField, session, callback));
		}

		private IEnumerator FinalizeWarFieldRoutine(IWarField warField, UserWarFieldSessionDataEntry session, Action<bool, Scenes?, string> callback)
		{
			IPlayer userPlayer = warField.GetPlayerBySide(Side.User);
			// The score is read as a component on the user player's GameObject.
			IWarFieldScore score = (userPlayer as Component).GetComponent(typeof(IWarFieldScore)) as IWarFieldScore;

			bool didUserWin = false;
			// A field with no winner counts as a loss for the user here.
			if (warField.WinnerPlayer != null)
			{
				if (warField.GetPlayerBySide(Side.User) == warField.WinnerPlayer)
				{
					didUserWin = true;
				}
			}

			FinalizeScore(score, warField);

			// Each handler below is an optional component on this GameObject: when it is absent
			// its step is skipped, and when present the routine waits for its coroutine to finish.
			IChainUpdateScoreHandler updateScoreHandler = GetComponent(typeof(IChainUpdateScoreHandler)) as IChainUpdateScoreHandler;
			if (updateScoreHandler != null)
			{
				yield return StartCoroutine(updateScoreHandler.Execute(this));
			}

			// Only an unfinished session is moved to finalizing; any other status is kept.
			if (session.FinishStatus == UserWarFieldSessionDataEntry.FinishStatusType.UnFinished)
			{
				session.FinishStatus = UserWarFieldSessionDataEntry.FinishStatusType.Finalizing;
			}

			// Captured before ProcessResult applies the post-victory life recovery, so it holds
			// life exactly as the battle left it.
			Dictionary<byte, uint> lifeBeforeRecoveryBySlotID = GetCurrentLife(userPlayer);

			// The round just played is consumed, with a guard so an unsigned 0 stays 0. For
			// example 5 remaining becomes 4, and on a win ProcessResult adds ExtendRoundCount,
			// giving 7 with an extension of 3.
			uint currentRemainingRound = warField.RemainingRound;
			if (currentRemainingRound > 0)
			{
				currentRemainingRound--;
			}

			IPlayer enmeyPlayer = warField.GetPlayerBySide(Side.Enemy);
			// Must run before the branch below: it writes the persisted entry, heals the user's
			// characters on a win and sets isLastChainLevel, which the win branch reads.
			UserWarFieldChainDataEntry chainData = ProcessResult(userPlayer, warField.GetPlayerBySide(Side.Enemy), didUserWin, currentRemainingRound, warField.Weather);

			uint nextRemainingRound = chainData.RemainingRound;

			canChain = didUserWin;
			// Cleared so that during this routine only a handler calling ExitChain can stop a
			// winning chain.
			exitChain = false;
			// Summed with a uint seed; on a win it is recomputed from the healed values, so the
			// logs then report life after recovery.
			uint totalLife = lifeBeforeRecoveryBySlotID.Values.Aggregate(0u, (uint acc, uint val) => acc + val);
			if (didUserWin)
			{
				// Read again after ProcessResult healed the characters, giving the after-recovery
				// values the confirmation handler receives alongside the earlier snapshot.
				Dictionary<byte, uint> lifeAfterRecoveryBySlotID = GetCurrentLife(userPlayer);
				totalLife = lifeAfterRecoveryBySlotID.Values.Aggregate(0u, (uint acc, uint val) => acc + val);
				
				// No further level exists, so a win ends the chain without asking for
				// confirmation.
				if (isLastChainLevel)
				{
					canChain = false;
					exitChain = true;
				}
				else
				{
					IChainConfirmationHandler chainConfirmationHandler = GetComponent(typeof(IChainConfirmationHandler)) as IChainConfirmationHandler;
					if (chainConfirmationHandler != null)
					{
						yield return StartCoroutine(
								chainConfirmationHandler.Execute(
										this,
										userPlayer,
										score,
										lifeBeforeRecoveryBySlotID,
										lifeAfterRecoveryBySlotID,
										currentRemainingRound,
										nextRemainingRound,
										chainSetting,
										CurrentChainCount,
										isLastChainLevel)
						);
					}
				}
			}
			else
			{
				canChain = false;
				exitChain = true;

				UserWarFieldSessionDataEntry.StatisticData statisticData = session.Statistic;
				// Stays Null when the session statistics hold no accomplished win condition.
				WinConditionType winCondition = WinConditionType.Null;
				if (statisticData.AccomplishedWinConditionType.HasValue)
				{
					winCondition = (WinConditionType)statisticData.AccomplishedWinConditionType.Value;
				}

				IRetireChainHandler retireChainHandler = GetComponent(typeof(IRetireChainHandler)) as IRetireChainHandler;
				if (retireChainHandler != null)
				{
					yield return StartCoroutine(retireChainHandler.Execute(this, score, winCondition, warField.IsExpired));
				}
			}

			Action complete = null;
			

			// Counted once here for the end log on either path.
			int enemiesAlive =  enmeyPlayer.Deck.Units.Where(u => u.IsAlive()).Count();
			// Continue only if the user won, a next level exists and no handler called ExitChain.
			if (canChain && !exitChain)
			{
				ChallengeWarFieldEndLog endLog = ChallengeWarFieldEndLog.Create(chainData, session.Statistic, score.Score, totalLife, nextRemainingRound, enemiesAlive, false);
				endLog.Send();

				// The score so far becomes the starting score of the next level; the start log is
				// created after this assignment so it carries that value.
				chainData.InitialScore = score.Score;

				ChallengeWarFieldStartLog startLog = ChallengeWarFieldStartLog.Create(chainData);
				startLog.Send();

				// Load next level.
				complete = () => { callback(true, warFieldScene, string.Empty); };
			}
			else
			{
				// Drop the round extension ProcessResult granted for a next level that will not be
				// played, keeping only the round consumed by this battle.
				nextRemainingRound = currentRemainingRound;
				chainData.RemainingRound = nextRemainingRound;
				chainData.Status = UserWarFieldChainDataEntry.StatusType.FINISHED;

				// Checked in this order, so a win takes precedence, then expiry, then retirement;
				// anything else is a plain loss.
				if (didUserWin)
				{
					chainData.Result = UserWarFieldChainDataEntry.ResultType.WIN;
				}
				else if (warField.IsExpired)
				{
					chainData.Result = UserWarFieldChainDataEntry.ResultType.RECORD_OVER;
				}
				else if (warField.IsRetired)
				{
					chainData.Result = UserWarFieldChainDataEntry.ResultType.RETIRE;
				}
				else
				{
					chainData.Result = UserWarFieldChainDataEntry.ResultType.LOST;
				}

				Scenes resultScene = chainSetting.ResultScene;

				string resultTransitionPrefab = "FakeAdditionalSceneTransition";

				ChallengeWarFieldEndLog endLog = ChallengeWarFieldEndLog.Create(chainData, session.Statistic, score.Score, totalLife, nextRemainingRound, enemiesAlive, true);
				endLog.Send();

				complete = () => { callback(true, resultScene, resultTransitionPrefab); };
			}

			// complete is assigned on both paths before this call.
			complete();
			yield break;
		}

		public void ExitChain()
		{
			// Only sets the flag; it takes effect when the finalize routine evaluates whether to
			// continue.
			exitChain = true;
		}

		//
		// private methods
		//

		private void FinalizeScore(IWarFieldScore score, IWarField warField)
		{
			// Skipped when there is no score component or no winner.
			if (score != null && warField.WinnerPlayer != null)
			{
				uint winnerSide = warField.WinnerPlayer.Side;
				score.WinWarField(winnerSide, warField.GetOpponentPlayersBySide(winnerSide), warField.Areas);
			}
		}

		/// <summary>
		/// Computes, without changing any character, the life each character of the chosen unit
		/// would have after healing by a fraction of its effective life, capped at that maximum;
		/// downed characters stay at 0. With EffectiveLife 1000 and rate 0.3, a character at 400
		/// goes to 400 + 300 = 700 and one at 900 is capped at 1000.
		/// </summary>
		private Dictionary<byte, uint> GetLifeAfterRecovery(IPlayer userPlayer)
		{
			Dictionary<byte, uint> lifeAfterRecoveryBySlotID = new Dictionary<byte, uint>();

			float lifeRecoverRate = chainSetting.CharacterLifeRecoverRate;

			Dictionary<byte, IUnit> unitByUnitID = new Dictionary<byte, IUnit>();
			// Unit IDs must be unique within the deck, because Dictionary.Add throws on a
			// duplicate key.
			userPlayer.Deck.Units.ForEach(
					delegate(IUnit unit)
					{
						unitByUnitID.Add(unit.UnitID, unit);
					}
			);

			// Uses the unit with ID 1, falling back to ID 2 when 1 is absent.
			IUnit unitA = unitByUnitID.ContainsKey(1) ? unitByUnitID[1] : unitByUnitID[2];
			unitA.Characters.ForEach(
					delegate(ICharacter character)
					{
						uint life = 0;
						if (character.CurrentLife > 0)
						{
							life = System.Math.Min(character.EffectiveLife, character.CurrentLife + (uint)Mathf.FloorToInt((float)character.EffectiveLife * lifeRecoverRate));
						}
						// If two characters share a slot ID, the first one's value is kept.
						if (lifeAfterRecoveryBySlotID.ContainsKey(character.SlotID) == false)
						{
							lifeAfterRecoveryBySlotID.Add(character.SlotID, life);
						}
					}
			);
			
			return lifeAfterRecoveryBySlotID;
		}

		/// <summary>
		/// Same unit selection as GetLifeAfterRecovery, but records each character's current life
		/// unchanged.
		/// </summary>
		private Dictionary<byte, uint> GetCurrentLife(IPlayer userPlayer)
		{
			Dictionary<byte, uint> lifeBySlotID = new Dictionary<byte, uint>();

			Dictionary<byte, IUnit> unitByUnitID = new Dictionary<byte, IUnit>();
			userPlayer.Deck.Units.ForEach(
					delegate(IUnit unit)
					{
						unitByUnitID.Add(unit.UnitID, unit);
					}
			);

			IUnit unitA = unitByUnitID.ContainsKey(1) ? unitByUnitID[1] : unitByUnitID[2];
			unitA.Characters.ForEach(
					delegate(ICharacter character)
					{
						if (lifeBySlotID.ContainsKey(character.SlotID) == false)
						{
							lifeBySlotID.Add(character.SlotID, character.CurrentLife);
						}
					}
			);
			
			return lifeBySlotID;
		}

		/// <summary>
		/// Writes the battle outcome into the persisted chain entry and returns it. On a win it
		/// carries dropped loot into the chain loot table, heals the chosen unit's surviving
		/// characters, records the cleared count, selects the next map, prepares the following
		/// level's enemies and resets the per-level score entry; on every call it snapshots all
		/// characters and skills and adds to the battle count.
		/// </summary>
		private UserWarFieldChainDataEntry ProcessResult(IPlayer userPlayer, IPlayer enemyPlayer, bool didUserWin, uint currentRemainingRound, byte currentWeather)
		{
			// Works on the first entry of the chain data table; the caller and its logs use this
			// same returned object.
			UserWarFieldChainDataEntry userWarFieldChainDataEntry = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>().GetFirstEntry<UserWarFieldChainDataEntry>();
			
			userWarFieldChainDataEntry.LastWeather = currentWeather;

			IDeck playerDeck = userPlayer.Deck;
			if (didUserWin == true)
			{
				// Done before the next level's loot is drawn by LotLoot below.
				CarryOverLoot(CurrentChainCount);

				Dictionary<byte, uint> lifeAfterRecoveryBySlotID = GetLifeAfterRecovery(userPlayer);
				if (lifeAfterRecoveryBySlotID != null)
				{
					Dictionary<byte, IUnit> unitByUnitID = new Dictionary<byte, IUnit>();
					playerDeck.Units.ForEach (
							delegate(IUnit unit) {
						unitByUnitID.Add (unit.UnitID, unit);
					}
					);

					IUnit unitA = unitByUnitID.ContainsKey (1) ? unitByUnitID [1] : unitByUnitID [2];
					unitA.Characters.ForEach(
							delegate(ICharacter character) {
						// Downed characters are not revived; the gap between the computed and
						// current life is applied as a recovery amount.
						if (character.CurrentLife > 0) {
							uint newLife = lifeAfterRecoveryBySlotID [character.SlotID];
							character.RecoverLife ((int)(newLife - character.CurrentLife));
						}
					}
					);
				}

				userWarFieldChainDataEntry.ChainCount = CurrentChainCount;
			}

			List<UserWarFieldChainDataEntry.CharacterData> characterDataList = new List<UserWarFieldChainDataEntry.CharacterData>();
			uint playerDeckTotalLife = 0;
			playerDeck.Units.ForEach(
					delegate(IUnit unit)
					{
						unit.Characters.ForEach(
								delegate(ICharacter character)
								{
									// Recorded after healing, so on a win the saved life values
									// include the recovery.
									UserWarFieldChainDataEntry.CharacterData characterData = new UserWarFieldChainDataEntry.CharacterData(character.UnitID, character.SlotID, character.CurrentLife, character.CurrentBtlSklGauge);
									characterDataList.Add(characterData);
									// This total, taken after recovery, is passed to the enemy
									// builder for the next level.
									playerDeckTotalLife += character.CurrentLife;
								}
						);
					}
			);
			userWarFieldChainDataEntry.Characters = characterDataList;

			List<UserWarFieldChainDataEntry.SkillData> skillDataList = new List<UserWarFieldChainDataEntry.SkillData>();
			if (userPlayer.Skills != null)
			{
				userPlayer.Skills.ForEach(
						delegate(ISkill skill)
						{
							skillDataList.Add(new UserWarFieldChainDataEntry.SkillData(skill.SkillID, skill.RemainingCapacity));
						}
				);
			}
			userWarFieldChainDataEntry.Skills = skillDataList;
	
			uint nextRemainingRound = currentRemainingRound;

			if (didUserWin == true)
			{
				IWarFieldChainMapData mapMasterEntry = MapSelector.SelectMap(userWarFieldChainDataEntry.WarFieldID, chainSetting.WeatherGroup);
				userWarFieldChainDataEntry.WarFieldID = mapMasterEntry.WarFieldID;

				// Enemies are prepared for the next level number, CurrentChainCount + 1.
				List<UserWarFieldChainDataEntry.EnemyUnitData> enemyUnitDataList = EnemyUnitBuilder.PrepareEnemyUnits(chainSetting, mapMasterEntry, CurrentChainCount + 1, (int)playerDeckTotalLife);
				if (EnemyUnitBuilder.PrepareEnemyUnitsState == PrepareEnemyUnitsStateType.Success)
				{
					WarFieldEnemyUnitSet warFieldEnemyUnitSet = EnemyUnitBuilder.BuildEnemyUnitSet(enemyUnitDataList);

					LotLoot(userWarFieldChainDataEntry.WarFieldID, warFieldEnemyUnitSet, chainSetting.MaxLootCount, chainSetting.BonusLootCount);
				}
				else if (EnemyUnitBuilder.PrepareEnemyUnitsState == PrepareEnemyUnitsStateType.InvalidChainLevel) 
				{
					// No level data exists beyond this one: the chain is marked as ending, no loot
					// is drawn and no rounds are added below.
					isLastChainLevel = true;
				}
				else 
				{
					// Any other builder state aborts finalization with an exception.
					throw new Exception ("EnemyUnitBuilder.PrepareEnemyUnitsState failed.");
				}
				// Assigned whatever the builder state was, including on the last level.
				userWarFieldChainDataEntry.EnemyUnits = enemyUnitDataList;
				
				UserWarFieldChainScoreData userWarFieldChainScoreDataDao = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainScoreData>();
				UserWarFieldChainScoreDataEntry userWarFieldChainScoreDataEntry = userWarFieldChainScoreDataDao.GetFirstEntry<UserWarFieldChainScoreDataEntry>();
				// Copied into a new list, or an empty list when the builder has none.
				userWarFieldChainScoreDataEntry.RareUnitIDs = (EnemyUnitBuilder.RareUnitIDs != null) ? new List<byte>(EnemyUnitBuilder.RareUnitIDs) : new List<byte>();

				// Per-level score counters start fresh for the next level.
				userWarFieldChainScoreDataEntry.ClearOccupiedAreaIDs();

				userWarFieldChainScoreDataEntry.DefeatUnitCount = 0;

				if (!isLastChainLevel)
				{
					nextRemainingRound += chainSetting.ExtendRoundCount;
				}
			}

			userWarFieldChainDataEntry.RemainingRound = nextRemainingRound;

			// Counts units no longer alive on both sides of the battle just played and adds them
			// to the running total; with 2 enemy units and 1 user unit down, BattleCount grows by
			// 3.
			int battleCount = 0;
			enemyPlayer.Deck.Units.ForEach(
					delegate(IUnit unit)
					{
						if (unit.IsAlive() == false)
						{
							battleCount++;
						}
					}
			);
			playerDeck.Units.ForEach(
					delegate(IUnit unit)
					{
						if (unit.IsAlive() == false)
						{
							battleCount++;
						}
					}
			);
			userWarFieldChainDataEntry.BattleCount += battleCount;

			return userWarFieldChainDataEntry;
		}

		/// <summary>
		/// Builds a preparation model for the chosen map and enemy set, resets it, then draws
		/// battle loot with the setting's maximum and bonus counts.
		/// </summary>
		private void LotLoot(uint warFieldID, WarFieldEnemyUnitSet enemyUnitSet, int maxLootCount, int bonusLootCount)
		{
			WarFieldPreparationModel warFieldPreparationModel = new WarFieldPreparationModelBuilder().BuildByWarFieldIDAndEnemyUnitSet(warFieldID, enemyUnitSet);
			warFieldPreparationModel.Reset();
			warFieldPreparationModel.LotBattleLootWithBonus(maxLootCount, bonusLootCount);
		}

		/// <summary>
		/// Copies every loot entry marked as dropped into the chain loot table, tagging each with
		/// chainCount; entries are gathered first and inserted in a second pass.
		/// </summary>
		public void CarryOverLoot(uint chainCount)
		{
			UserWarFieldChainLootData userWarFieldChainLootDataDao = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainLootData>();
			UserLootData userLootDataDao = TeldaRel.Transaction.Dao.GetInstance<UserLootData>();
			List<UserWarFieldChainLootDataEntry> droppedUserLootDataList = new List<UserWarFieldChainLootDataEntry>();

			userLootDataDao.Entries<UserLootDataEntry>().ForEach(
					delegate(UserLootDataEntry userLootDataEntry)
					{
						if (userLootDataEntry.Dropped == true)
						{
							UserWarFieldChainLootDataEntry chainLootEntry = new UserWarFieldChainLootDataEntry(chainCount, userLootDataEntry);
							droppedUserLootDataList.Add(chainLootEntry);
						}
					}
			);

			droppedUserLootDataList.ForEach(
					delegate(UserWarFieldChainLootDataEntry chainLootDataEntry)
					{
						userWarFieldChainLootDataDao.InsertEntry(chainLootDataEntry);
					}
			);
		}

		/// <summary>
		/// Removes all entries from the four chain tables: progress, settings, score and loot.
		/// </summary>
		public void Abort()
		{
			TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>().RemoveAllEntries<UserWarFieldChainDataEntry>();
			TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainSettingData>().RemoveAllEntries<UserWarFieldChainSettingDataEntry>();
			TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainScoreData>().RemoveAllEntries<UserWarFieldChainScoreDataEntry>();
			TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainLootData>().RemoveAllEntries<UserWarFieldChainLootDataEntry>();
		}
	}
}
