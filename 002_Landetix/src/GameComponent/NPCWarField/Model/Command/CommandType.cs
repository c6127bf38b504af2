/*
 * Names the kinds of command in the NPC war field, each with an explicit number from 0 to 34. A
 * member keeps its number when others are added or reordered.
 */
namespace Landetix.GameComponent.NPCWarField.Model.Command
{
	public enum CommandType
	{
		/// <summary>
		/// FatalError takes 0, which is also the value of an unset CommandType.
		/// </summary>
		FatalError = 0,
		BeginMain = 1,
		Finalize = 2,
		Finalized = 3,
		BeginTurn = 4,
		EndTurn = 5,
		BeginUnitAction = 6,
		EndUnitAction = 7,
		BeginBattle = 8,
		Battle = 9,
		EndBattle = 10,
		UnitMovingStarted = 11,
		UnitMovingStopped = 12,
		SerialBattleChoiceRaised = 13,
		SerialBattleChoiceSelected = 14,
		ChangingCurrentUnit = 15,
		RestartUnitAction = 16,
		AlignUnits = 17,
		RetireBattle = 18,
		EnterIntoBattle = 19,
		ExecuteBattle = 20,
		SaveBattleResult = 21,
		WinOrLoseBattle = 22,
		SpawningReinforcementUnit = 23,
		SelectSkill = 24,
		CancelSkill = 25,
		InvokeSkill = 26,
		StartAuto = 27,
		StopAuto = 28,
		GetLootEvent = 29,
		ArriveArea = 30,
		OccupyArea = 31,
		RecoverLife = 32,
		RecoverEmptyLife = 33,
		SkillEffectExpired = 34,
	}
}
