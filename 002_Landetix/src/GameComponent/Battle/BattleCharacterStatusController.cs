/*
 * Fills a battle character's status panel from an IBattleChara. UpdateDisplay stores the
 * character, hides the skill, experience and luck widgets for AI-driven characters, tints the
 * panel by side, runs the base class initializer to completion in one call and then assigns the
 * character's simple detail view model. The level, trait and luck overrides read the stored
 * character, so before UpdateDisplay has run, level and luck log an error and fall back to an
 * empty label and zero. The trait display state chosen through the base initializer's callback is
 * kept between calls, and Initialize resets it to innate traits.
 */
using TeldaRel;
using Localize = TeldaRel.Localize;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.Model.Battle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    public class BattleCharacterStatusController : CharacterStatusController
    {
        /// <summary>
        /// Objects hidden for AI-driven characters; SetDispOff null-checks each one, so any of them
        /// can be left unassigned in the inspector.
        /// </summary>
        [SerializeField]
        private BattleCharacterStatusController.AICharacterDispOffWidget aiCharaDispOffs = new BattleCharacterStatusController.AICharacterDispOffWidget();
        /// <summary>
        /// Per-side tints that SetColor searches in order; the first entry whose side matches is
        /// used.
        /// </summary>
        [SerializeField]
        private BattleCharacterStatusController.SideColorParam[] sideColorParams = new BattleCharacterStatusController.SideColorParam[0];
        [SerializeField]
        private BattleCharacterStatusController.SideColorWidget sideColorWidget;
        /// <summary>
        /// Set by UpdateDisplay and read by the UpdateLevel, UpdateTraitNames and UpdateLuck
        /// overrides.
        /// </summary>
        private IBattleChara battleChara;
        /// <summary>
        /// Kept across UpdateDisplay calls, so a trait view picked through the callback stays
        /// selected when the next character is shown.
        /// </summary>
        private TraitDisplayState currentTraitDisplayState;

        public BattleCharacterStatusController()
        {
        }

        /// <summary>
        /// Callback given to the base initializer; records the newly chosen trait display state so
        /// the next UpdateDisplay passes it back in.
        /// </summary>
        private void OnChangeTraitDisplayState(TraitDisplayState traitDisplayState)
        {
            this.currentTraitDisplayState = traitDisplayState;
        }

        /// <summary>
        /// Resets the remembered trait view to innate traits; call it before the first
        /// UpdateDisplay if the panel should open on that view.
        /// </summary>
        public void Initialize()
        {
            this.currentTraitDisplayState = TraitDisplayState.InnateTrait;
        }

        public void UpdateDisplay(IBattleChara battleChara)
        {
            // Stored first because the level, trait and luck overrides read this field rather than
            // the argument.
            this.battleChara = battleChara;
            this.SetDispOff(battleChara);
            this.SetColor(battleChara.GetSide());
            // Draining the enumerator in an empty loop runs every step of the initializer
            // synchronously here, instead of spreading them over frames as a coroutine would.
            IEnumerator initializer = base.GetInitializer(CharacterStatusViewType.Red, this.currentTraitDisplayState, new System.Action<TraitDisplayState>(this.OnChangeTraitDisplayState));
            while (initializer.MoveNext())
            {
            }
            // Assigned only after the initializer has fully run.
            this.CharacterStatusViewModel = battleChara.SimpleCharaDetailViewModel;
        }

        /// <summary>
        /// Skill and Luck are shown only for characters that are not AI-driven. Exp is shown only
        /// for non-AI characters whose progress values are non-negative: in the mature phase both
        /// maturity values must be at least 0, otherwise ExpForCurrentLv must be.
        /// </summary>
        private void SetDispOff(IBattleChara battleChara)
        {
            if (this.aiCharaDispOffs.Skill != null)
                this.aiCharaDispOffs.Skill.SetActive(!battleChara.IsAIDriven());
            if (this.aiCharaDispOffs.Exp != null)
            {
                bool active = false;
                if (battleChara.IsAIDriven())
                {
                    active = false;
                }
                else
                {
                    if (battleChara.IsCharacterOnMaturePhase)
                        active = battleChara.CurrentCharacterTypeMaturity >= 0 && battleChara.CurrentCharacterTypeMaxMaturity >= 0;
                    else
                        active = battleChara.ExpForCurrentLv >= 0;
                }
                this.aiCharaDispOffs.Exp.SetActive(active);
            }
            if (!(this.aiCharaDispOffs.Luck != null))
                return;
            this.aiCharaDispOffs.Luck.SetActive(!battleChara.IsAIDriven());
        }

        private void SetColor(Landetix.Model.Battle.Side side)
        {
            BattleCharacterStatusController.SideColorParam sideColorParam = null;
            foreach (BattleCharacterStatusController.SideColorParam colorParam in this.sideColorParams)
            {
                if (colorParam.side == side)
                {
                    sideColorParam = colorParam;
                    break;
                }
            }
            // With no entry for the side, the widgets keep whatever colors they already had and
            // only an error is logged.
            if (sideColorParam == null)
            {
                Debug.LogError(string.Format("failed to find side color param of [{0}]", side));
            }
            else
            {
                this.sideColorWidget.baseWidget.color = sideColorParam.baseColor;
                this.sideColorWidget.handleWidget.color = sideColorParam.handleColor;
                // The header reuses the base color; SideColorParam has no separate header color.
                this.sideColorWidget.headerWidget.color = sideColorParam.baseColor;
            }
        }

        protected override void UpdateLevel()
        {
            if (this.battleChara == null)
            {
                Debug.LogError("battleChara is null");
                this.levelLabel.text = string.Empty;
            }
            else if (this.battleChara.IsAIDriven())
            {
                // AI-driven characters show a localized "unknown" text instead of their level.
                this.levelLabel.text = Localize.Text.Get("battle.simple_chara_detail.unknown", new object[0]);
            }
            else
            {
                uint currentLv = this.battleChara.CurrentLv;
                // With the LevelMax feature active, the current level is shown as the maximum:
                // CurrentLv 12 and MaxLv 50 pass 50 and 50 as the two format arguments.
                if (this.battleChara.IsValidSpecialFeature(SpecialFeatureType.LevelMax))
                    currentLv = this.battleChara.MaxLv;
                this.levelLabel.text = Localize.Text.Get("character_status.level.normal", new object[2]
                {
                    currentLv,
                    this.battleChara.MaxLv
                });
            }
        }

        protected override void UpdateTraitNames()
        {
            // The AI check comes first, so an AI character's traits stay unknown even when a view
            // model is present.
            if (this.battleChara != null && this.battleChara.IsAIDriven())
            {
                this.SetAllTraitNamesUnknown();
            }
            else if (this.characterStatusViewModel != null)
            {
                // The resistance string is fetched only when a character is stored; with a view
                // model but no character, only innate and inherited traits are shown.
                string resistsString = null;
                if (this.battleChara != null)
                    resistsString = this.battleChara.GetResistsString();
                this.characterStatusTraitController.SetTraitNames(this.characterStatusViewModel.InnateTraitViewModels, this.characterStatusViewModel.InheritedTraitViewModels, null);
                if (resistsString == null)
                    return;
                this.characterStatusTraitController.SetResistanceTraitNames(resistsString);
            }
            else
            {
                // No view model means there is nothing to list, so every trait name is removed.
                this.characterStatusTraitController.RemoveAllTraitNames();
            }
        }

        protected override void UpdateLuck()
        {
            if (this.battleChara == null)
            {
                Debug.LogError("battleChara is null");
                // Without a character the luck number falls back to 0.
                this.luckNumber.Number = 0;
            }
            else
            {
                this.luckNumber.Number = this.battleChara.GetLuck();
            }
        }

        /// <summary>
        /// Inspector group of the objects that SetDispOff hides for AI-driven characters.
        /// </summary>
        [System.Serializable]
        private class AICharacterDispOffWidget
        {
            public GameObject Skill;
            public GameObject Exp;
            public GameObject Luck;

            public AICharacterDispOffWidget()
            {
            }
        }

        /// <summary>
        /// One side's tint: baseColor paints the base and header widgets, handleColor the handle
        /// widget.
        /// </summary>
        [System.Serializable]
        private class SideColorParam
        {
            public Landetix.Model.Battle.Side side;
            public Color baseColor;
            public Color handleColor;

            public SideColorParam()
            {
            }
        }

        /// <summary>
        /// The three widgets that SetColor recolors; all three must be assigned.
        /// </summary>
        [System.Serializable]
        private class SideColorWidget
        {
            public UIWidget baseWidget;
            public UIWidget headerWidget;
            public UIWidget handleWidget;

            public SideColorWidget()
            {
            }
        }
    }
}
