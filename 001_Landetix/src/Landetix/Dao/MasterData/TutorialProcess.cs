/*
 * Builds a tutorial step from one row dictionary. The trigger and command strings are parsed into
 * the nested enums by name, a second trigger and a log text are read only when present, and
 * command settings are copied into a new string-keyed dictionary. If two setting keys give the
 * same ToString text, ToDictionary throws. TutorialMasterEntry creates one instance for each
 * element of its processes list, and every property is set only in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// One step of a tutorial: the trigger that starts it, the command it runs and that command's settings.
	/// </summary>
	public class TutorialProcess
	{
		/// <summary>
		/// Enum.Parse matches member names case-sensitively here. Each member must therefore spell
		/// a flow_trigger string exactly, mixed casing and the leading underscore included, and
		/// renaming a member stops rows that use the old name from loading.
		/// </summary>
		public enum TutorialFlowTrigger
		{
			AfterEnterLimitedScenario,
			AutoModeCheckOn,
			AutoOrganizeDone,
			BeginTurn,
			BootEnterCity,
			CHARA_SELECT_ANIMATION_FINISHED,
			ChooseSide,
			CityCastleView,
			ClearTutorial,
			DeckCharacterSelected,
			DeckEditAutomatic,
			DrawGachaStep2,
			END_CHARACTER_SELECT,
			END_FIRST_LOGIN,
			END_INDIVIDUAL_FLOW,
			END_PRESENT_BOX_CONFIRM_MASK,
			END_PRESENT_BOX_GO_TO_CITY,
			END_TUTORIAL_DONE,
			END_UNLOCK_ELEMENT,
			EnableFooterNavigation,
			EventPortalOpen,
			FinishAtuskoTutorial,
			FinishTutorialBattle,
			FinishedDeckOrganize0,
			FirstGachaResultShown,
			FirstGotAbnormalDamageHeavyEnough,
			FirstWarFieldSelect,
			FooterGlobalNaviOpenOption,
			GachTopBannerDisplayDone,
			GachaPortalStart,
			GachaPortalToCity,
			GachaTopBackButton,
			GachaTopBannerTap,
			GachaTopStart,
			INDIRECT_OCCUR_CVAREA_EVENT,
			LandetixCwfEnEnter,
			Notify,
			OnClickBuildConfirm,
			OnCutSceneEnd,
			OnEndBattleSkill,
			OnGachaConfirmClickDrawButton,
			OnGachaConfirmShowDialog,
			OnLockButtonEnd,
			OnOpenSelectionDetail,
			OnOpenSelectionMenu,
			OnStartBattleSkill,
			OpenCharacterEvolutionBaseSelectView,
			OpenFacilityBuildListPopup,
			OpenMailBox,
			OpenedAutoOrganize,
			OptionWindowWillOpen,
			ProgressViewing,
			RankUp,
			RefreshWarFieldSelect,
			SelectHelper,
			SellCharacterFirstTime,
			ShowHelperConfirm,
			ShowHelperList,
			ShowedDeckSelect,
			ShowedScenarioOpening,
			TapFacilityPanel,
			TouchScreenInCity,
			TrainingStageEnter,
			TrainingTeamOrganizeStart,
			WarFieldOptionOpenCompleted,
			WorldMapOpenButtonTaped,
			_5002_START_CHARACTER_TRAIT_INHERITANCE
		}

		/// <summary>
		/// Parsed the same way from the command column. A string that is not a member name makes
		/// the constructor throw ArgumentException.
		/// </summary>
		public enum TutorialCommand
		{
			CLEAR_TUTORIAL,
			CUTSCENE,
			DISABLE_BUTTON,
			DISPLAY_TEXTBALLOON,
			DO_NOTHING,
			ENABLE_BUTTON,
			EXEC_TUTORIAL_ACTION,
			EXIT,
			REGISTER_PLAYER,
			SETUP_INITIAL_PLAYER_DATA,
			SETUP_NEXT_TUTORIAL,
			STAY,
			TOUCH_GUARD
		}

		public TutorialProcess(IDictionary dict)
		{
			No = Convert.ToUInt32(dict["no"]);
			// Calling ToString means a null flow_trigger throws NullReferenceException. Enum.Parse
			// also accepts a numeric string and maps it by declaration position, so inserting
			// members would shift what such a value means.
			FlowTrigger = (TutorialFlowTrigger)Enum.Parse(typeof(TutorialFlowTrigger), dict["flow_trigger"].ToString());
			// The second trigger is optional. Without the key, or with a null value,
			// AnotherFlowTrigger stays null.
			if (dict.Contains("another_flow_trigger") && dict["another_flow_trigger"] != null)
			{
				AnotherFlowTrigger = (TutorialFlowTrigger)Enum.Parse(typeof(TutorialFlowTrigger), dict["another_flow_trigger"].ToString());
			}
			Command = (TutorialCommand)Enum.Parse(typeof(TutorialCommand), dict["command"].ToString());
			// The master's parser gives an object as some IDictionary; the controllers read it by string key.
			CommandSettings = dict["command_settings"] is IDictionary settings ? settings.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => settings[k]) : null;
			// A missing key gives an empty string, but a key that is present with a null value
			// throws on ToString.
			LogDescription = dict.Contains("log_description") ? dict["log_description"].ToString() : string.Empty;
		}

		public uint No { get; private set; }

		public TutorialFlowTrigger FlowTrigger { get; private set; }

		public TutorialFlowTrigger? AnotherFlowTrigger { get; private set; }

		public TutorialCommand Command { get; private set; }

		/// <summary>
		/// Null when command_settings is not a dictionary. Otherwise it is a new copy whose keys
		/// are the original keys' string forms.
		/// </summary>
		public Dictionary<string, object> CommandSettings { get; private set; }

		public string LogDescription { get; private set; }
	}
}
