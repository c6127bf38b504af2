/*
 * Win condition met when every main unit held by the owner's opponents is dead. The targets are
 * collected once, at construction, taking the first unit flagged IsMainUnit in each opponent's
 * deck. The check runs only after unit actions and never at the end of a round.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Player;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
    public class DefeatMainUnit : WinConditionBase
    {
        private List<IUnit> targetUnits;

        public DefeatMainUnit(IPlayer player, IWarField warField)
            : base(player, warField)
        {
            List<IPlayer> opponentPlayers = this.WarField.GetOpponentPlayersBySide(player.Side);
            List<IUnit> targetUnits = new List<IUnit>();
            opponentPlayers.ForEach(delegate(IPlayer opponentPlayer)
            {
                // Find keeps only the first main unit of each opponent, and an opponent without
                // one adds nothing.
                IUnit targetUnit = opponentPlayer.Deck.Units.Find(unit => unit.IsMainUnit);
                if (targetUnit != null)
                {
                    targetUnits.Add(targetUnit);
                }
            });

            this.targetUnits = targetUnits;
        }

        public override String Description
        {
            get
            {
                return TeldaRel.Localize.Text.Get("war_field.win_condition.defeat_main_unit");
            }
        }

        public override String DescriptionAsDefeatConditionOfOpponents
        {
            get
            {
                return TeldaRel.Localize.Text.Get("war_field.win_condition.defeat_main_unit.as_defeat_condition");
            }
        }

        public override bool ProcessEndingOfRound()
        {
            return false;
        }

        public override bool ProcessEndingOfUnitAction()
        {
            if (this.WarField.WinnerPlayer != null)
            {
                return false;
            }

            if (this.IsSatisfied)
            {
                return false;
            }

            // With no targets the condition can never be satisfied, because an empty target list
            // is not read as everyone defeated.
            if (this.targetUnits.Count == 0)
            {
                return false;
            }

            IUnit anyUnitOfTarget = this.targetUnits.Find(unit => unit.IsAlive());

            // The condition is met when no target is alive. The accomplished type is recorded on
            // the user player's statistics, whichever player owns this condition.
            if (anyUnitOfTarget == null)
            {
                User user = this.WarField.GetPlayerBySide(Side.User) as User;
                user.Statistic.AccomplishedWinConditionType = (uint)WinConditionType.DefeatMainUnit;
                this.IsSatisfied = true;
                return true;
            }

            return false;
        }
    }
}
