/*
 * Turns two rank-match units plus session state into a BattleInitParam for the battle scene.
 * Callers fill the public fields and AttackOrder, then call Create. Create converts each unit's
 * characters into CharacterData, builds the background from the fever state and the session event
 * ID, and stamps keys, names, the replay flag and the rival flag onto the result. UserUnit and
 * OpponentUnit must both be set before Create, because their UnitID and MainCharacter are read
 * directly.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.Dao.MasterData;
using TeldaRel;
using TeldaRel.Transaction;

namespace Landetix.Model.RankMatch
{
	public class RmcBattleInitParamBuilder
	{
		public enum AttackOrderType : uint
		{
			UserFirst = 0,
			OpponentFirst,
		}
		
		private const uint userSideID = 1;
		private const uint opponentSideID = 2;
		
		public IRmcUnitModel UserUnit;
		public IRmcUnitModel OpponentUnit;
		public string UserName = string.Empty;
		public string OpponentUserName = string.Empty;
		public bool isFinalBattle = false;
		public uint BattlePower = 0;
		public bool IsReplay = false;
		public string InitialKey = string.Empty;
		public string ResultKey = string.Empty;
		public int RandomSeed = 0;
		public bool IsRival = false;

		public AttackOrderType AttackOrder { get; set; }
		

		/// <summary>
		/// Side 1 is always the user and side 2 is always the opponent. AttackOrder only chooses
		/// which of those two IDs starts, so UserFirst passes 1 and OpponentFirst passes 2.
		/// </summary>
		public BattleInitParam Create()
		{
			uint userSide = userSideID;
			uint opponentSide = opponentSideID;
			BattleInitParam.UnitData userUnitData = new BattleInitParam.UnitData(userSide, UserUnit.UnitID, ConvertFromUnitModel(UserUnit), UserUnit.MainCharacter.SlotID, null, isFinalBattle);
			BattleInitParam.UnitData opponentUnitData = new BattleInitParam.UnitData(opponentSide, OpponentUnit.UnitID, ConvertFromUnitModel(OpponentUnit), OpponentUnit.MainCharacter.SlotID, null, isFinalBattle);
			// The Weather and StageType properties are evaluated here, so they query the fever
			// state and the event background master at the moment Create runs.
			BattleInitParam.BGParam bgParam = new BattleInitParam.BGParam(AreaType, Weather, StageType);
			
			BattleInitParam param = BattleInitParam.Build(InitialKey, userUnitData, opponentUnitData, (AttackOrder == AttackOrderType.UserFirst ? userSide : opponentSide), bgParam, RandomSeed);
			// These values are assigned after Build rather than passed into it. When the battle
			// finishes, the scene switches to the rank-match scene.
			param.ResultKey = ResultKey;
			param.BattlePowerNum = this.BattlePower;
			param.IsReplay = IsReplay;
			param.SetNameOfPlayerA(UserName);
			param.SetNameOfPlayerB(OpponentUserName);
			param.TransSceneOnBattleFinished = GameComponent.Common.Scenes.RankMatch;
			param.IsRankMatchRival = IsRival;
			return param;
		}
		
		private CharacterData Convert(IRmcCharacterModel rmcCharModel)
		{
			Character.Trait.IResistance resistanceModel = rmcCharModel.ResistanceModel;
			// An organized resistance is unwrapped to its inner Resistance, so CharacterData
			// receives the underlying model rather than the wrapper.
			if (resistanceModel is Character.Trait.OrganizedResistanceModel)
			{
				resistanceModel = ((Character.Trait.OrganizedResistanceModel)resistanceModel).Resistance;
			}
			// Experience, required experience and type maturity are passed only for
			// RmcUserCharacterModel. Other characters get uint.MaxValue, which the unchecked cast
			// to int turns into -1. Reserved loot always starts as a new empty list.
			var characterData = new CharacterData(rmcCharModel.SlotID,
			                       rmcCharModel.CharacterID,
			                       rmcCharModel.Name,
			                       rmcCharModel.AttributeID,
			                       rmcCharModel.Rarity,
			                       rmcCharModel.CharacterLevel,
			                       rmcCharModel.CharacterMaxLevel,
			                       unchecked((int)((rmcCharModel is RmcUserCharacterModel) ? rmcCharModel.CharacterExpOfCurrentLevel : uint.MaxValue)),
			                       unchecked((int)((rmcCharModel is RmcUserCharacterModel) ? rmcCharModel.RequiredCharacterExpDiffOfCurrentLevel : uint.MaxValue)),
			                       rmcCharModel.BelongingTo,
			                       rmcCharModel.JobID,
			                       rmcCharModel.Life,
			                       rmcCharModel.CurrentLife,
			                       rmcCharModel.LastLife,
			                       rmcCharModel.Attack,
			                       rmcCharModel.Defense,
			                       rmcCharModel.Wisdom,
			                       100001,
			                       (int)rmcCharModel.CurrentBattleSkillGauge,
			                       rmcCharModel.BattleSkillGaugeMax,
			                       new List<CharacterReservedLoot>(),
			                       rmcCharModel.TraitModel,
			                       resistanceModel,
			                       rmcCharModel.Luck,
			                       rmcCharModel.CurrentCharacterTypeID,
			                       unchecked((int)((rmcCharModel is RmcUserCharacterModel) ? rmcCharModel.CharacterTypeMaturity : uint.MaxValue)));
								   
			return characterData;
		}
		
		/// <summary>
		/// Returns one CharacterData per value in Characters, in the dictionary's enumeration
		/// order. A null unit yields an empty list instead of throwing.
		/// </summary>
		private List<CharacterData> ConvertFromUnitModel(IRmcUnitModel rmcUnitModel)
		{
			var characterDataList = new List<CharacterData>();
			if (rmcUnitModel == null)
			{
				return characterDataList;
			}

			foreach (IRmcCharacterModel rmcCharModel in rmcUnitModel.Characters.Values)
			{
				var characterData = Convert(rmcCharModel);
				characterDataList.Add(characterData);
			}
			return characterDataList;
		}

		private uint AreaType
		{
			get
			{
				return 0;
			}
		}

		private uint Weather
		{
			get	
			{
				var feverState = RmcEventPeriodAPI.FeverState;
				return GetBattleWeatherID(feverState);
			}
		}

		private uint StageType
		{
			get
			{
				int eventID = RmcSessionAPI.EventID;
				return GetBattleBgID(eventID);
			}
		}

		/// <summary>
		/// Normal and BeforeFever both map to weather 1, and Fever maps to 2. Any other state
		/// throws, so a new fever state needs a case here or Create fails.
		/// </summary>
		private uint GetBattleWeatherID(RmcFeverState feverState)
		{
			uint weatherID = 1;
			switch (feverState)
			{
			case RmcFeverState.Normal:
			case RmcFeverState.BeforeFever:
				weatherID = 1;
				break;

			case RmcFeverState.Fever:
				weatherID = 2;
				break;
				
			default:
				throw new Exception(string.Format("Unhandled RmcFeverState : {0}", feverState));
			}

			return weatherID;
		}
		
		/// <summary>
		/// Looks up the event in the rank-match background master, which HeapManager holds under
		/// the master's type name. A missing master, which also logs an error, and an event with no
		/// entry both fall back to 3.
		/// </summary>
		private uint GetBattleBgID(int eventID)
		{
			var bgMaster = HeapManager.Get(typeof(RankMatchEventBgMaster).ToString()) as RankMatchEventBgMaster;
			if (bgMaster == null)
			{
				global::Debug.LogError("failed to Get RankMatchEventBgMaster from HeapManager");
				return 3;
			}
			
			var entry = bgMaster.FindByEventID(eventID);
			if (entry != null)
			{
				return (uint)entry.BattleBgID;
			}
			else
			{
				return 3;
			}
		}
	}
}
