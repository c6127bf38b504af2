/*
 * Lists the kinds of command in the war field's command flow. Each member carries a
 * System.ComponentModel Description attribute whose string is the member's own name, so a lookup
 * by description string yields the same text as the enum name. Members have no explicit numbers,
 * so their values follow declaration order from FatalError at zero.
 */
using System.ComponentModel;

namespace Landetix.GameComponent.WarField.Model.Command
{
    public enum CommandType
    {
        [Description("FatalError")]          FatalError,
        /// <summary>
        /// Begin and End pairs bracket the nested phases: main, round, turn, unit action and
        /// battle, with Finalize and Finalized closing the whole run.
        /// </summary>
        [Description("BeginMain")]           BeginMain,
        [Description("Finalize")]            Finalize,
        [Description("Finalized")]           Finalized,
        [Description("BeginRound")]          BeginRound,
        [Description("EndRound")]            EndRound,
        [Description("BeginTurn")]           BeginTurn,
        [Description("EndTurn")]             EndTurn,
        [Description("BeginUnitAction")]     BeginUnitAction,
        [Description("EndUnitAction")]       EndUnitAction,
        [Description("BeginBattle")]         BeginBattle,
        [Description("Battle")]              Battle,
        [Description("EndBattle")]           EndBattle,
        /// <summary>
        /// Movement commands mark a unit starting and stopping; IPlayer.MovingUnitStopped and
        /// IUnit.MovingUnitStopped take a moving-back flag.
        /// </summary>
        [Description("UnitMovingStarted")]   UnitMovingStarted,
        [Description("UnitMovingStopped")]   UnitMovingStopped,
        /// <summary>
        /// Serial battle is split into a raised choice and a selected choice;
        /// IWarField.SelectSerialBattleChoice takes the selection as a bool.
        /// </summary>
        [Description("SerialBattleChoiceRaised")]        SerialBattleChoiceRaised,
        [Description("SerialBattleChoiceSelected")]      SerialBattleChoiceSelected,
        [Description("ChangingCurrentUnit")] ChangingCurrentUnit,
        [Description("RestartUnitAction")]   RestartUnitAction,
        [Description("AlignUnits")]          AlignUnits,
        [Description("WinOrLoseBattle")]     WinOrLoseBattle,
        [Description("SpawningReinforcementUnit")]       SpawningReinforcementUnit,
        /// <summary>
        /// Named like IPlayer's SelectSkill, CancelSkill and InvokeSkill, just as StartAuto and
        /// StopAuto match its auto methods.
        /// </summary>
        [Description("SelectSkill")]         SelectSkill,
        [Description("CancelSkill")]         CancelSkill,
        [Description("InvokeSkill")]         InvokeSkill,
        [Description("StartAuto")]           StartAuto,
        [Description("StopAuto")]            StopAuto,
        /// <summary>
        /// Field event commands cover loot, round extension, area arrival and occupation, life
        /// recovery, effect expiry and disappearing units.
        /// </summary>
        [Description("GetLootEvent")]        GetLootEvent,
        [Description("ExtendRoundEvent")]    ExtendRoundEvent,
        [Description("EndLastRound")]        EndLastRound,
        [Description("ExtendRound")]         ExtendRound,
        [Description("ArriveArea")]          ArriveArea,
        [Description("OccupyArea")]          OccupyArea,
        [Description("RecoverLife")]         RecoverLife,
        [Description("RecoverEmptyLife")]    RecoverEmptyLife,
        [Description("SkillEffectExpired")]  SkillEffectExpired,
        [Description("UnitDisappeared")]     UnitDisappeared,
        /// <summary>
        /// Special area commands switch an area on or off or mark a stay; PlayCutScene comes last.
        /// </summary>
        [Description("TurnOnSpecialArea")]   TurnOnSpecialArea,
        [Description("TurnOffSpecialArea")]  TurnOffSpecialArea,
        [Description("StaySpecialArea")]     StaySpecialArea,
        [Description("PlayCutScene")]        PlayCutScene,
    }
}
