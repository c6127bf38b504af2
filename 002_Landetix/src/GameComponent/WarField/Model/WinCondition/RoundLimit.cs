/*
 * Marks this win condition satisfied either when the last round ends without a winner, or after a
 * unit action that leaves every opponent with no units on any area. Both checks stop early once a
 * winner exists or the condition is already satisfied, and both record the outcome in the user
 * player's statistic.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
    public class RoundLimit : WinConditionBase
    {
        public RoundLimit(IPlayer player, IWarField warField)
            : base(player, warField)
        {

        }

        public override string Description
        {
            get
            {
                return TeldaRel.Localize.Text.Get("war_field.win_condition.round_limit");
            }
        }
        public override string DescriptionAsDefeatConditionOfOpponents
        {
            get
            {
                return TeldaRel.Localize.Text.Get("war_field.win_condition.round_limit.as_defeat_condition");
            }
        }

        public override bool FinishEndingOfRound()
        {
            if (WarField.WinnerPlayer != null)
            {
                return false;
            }

            if (IsSatisfied)
            {
                return false;
            }

            // A RemainingRound of 1 or less means the round now ending is the last, so surviving
            // it counts as a win.
            if (WarField.RemainingRound <= 1)
            {
                ((WarField.GetPlayerBySide(Side.User) as Player.User).Statistic.AccomplishedWinConditionType) = (uint)WinConditionType.RoundLimit;
                // Setting IsSatisfied keeps both methods from firing again.
                IsSatisfied = true;
                return true;
            }

            return false;
        }

        public override bool ProcessEndingOfUnitAction()
        {
            if (WarField.WinnerPlayer != null)
            {
                return false;
            }

            if (IsSatisfied)
            {
                return false;
            }

            List<IPlayer> opponentPlayers = WarField.GetOpponentPlayersBySide(this.Player.Side).FindAll(delegate(IPlayer player)
            {
                // 配置しているユニットが0ならば敗北
                return player.Deck.UnitsOnAnyArea().Count > 0;
            });

            // An empty list means no opponent still has a unit, so the win is recorded as
            // DefeatAll rather than RoundLimit.
            if (opponentPlayers.Count == 0)
            {
                ((WarField.GetPlayerBySide(Side.User) as Player.User).Statistic.AccomplishedWinConditionType) = (uint)WinConditionType.DefeatAll;
                IsSatisfied = true;
                return true;
            }

            return false;
        }
    }
}
