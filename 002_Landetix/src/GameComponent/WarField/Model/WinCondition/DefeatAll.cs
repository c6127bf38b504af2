/*
 * Grants this player the win once no opponent has a unit on any area, checked only after a unit
 * action and never at round end. The first success is latched in IsSatisfied and recorded as
 * DefeatAll in the user-side player's statistic.
 */
using TeldaRel.Localize;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Unit;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
  /// <summary>
  /// 敵プレイヤー全員のユニットが
  /// いずれのエリアにもいなくなった時点で勝利
  /// </summary>
  public class DefeatAll : WinConditionBase
  {
    public DefeatAll(IPlayer player, IWarField warField) 
      : base(player, warField) { }

    public override string Description
    {
      get
      {
        return Text.Get(
          "war_field.win_condition.defeat_all"
          );
      }
    }

    public override string DescriptionAsDefeatConditionOfOpponents
    {
      get
      {
        return Text.Get(
          "war_field.win_condition.defeat_all.as_defeat_condition"
          );
      }
    }

    public override bool ProcessEndingOfRound()
    {
      return false;
    }

    public override bool ProcessEndingOfUnitAction()
    {
      // Returns false once any winner is set or this condition has already fired, so true comes
      // back at most once.
      if (WarField.WinnerPlayer != null) return false;

      if (IsSatisfied) return false;

      var OpponentPlayers = WarField.GetOpponentPlayersBySide(this.Player.Side).FindAll(player => player.Deck.UnitsOnAnyArea().Count > 0);
      // The list is empty when each opponent has zero units on areas; for example, counts 0 and 0
      // leave no one, so the win fires.
      if (OpponentPlayers.Count == 0) {
        (WarField.GetPlayerBySide(Side.User) as Landetix.GameComponent.WarField.Model.Player.User).Statistic.AccomplishedWinConditionType = (uint)WinConditionType.DefeatAll;
        IsSatisfied = true;
        return true;
      }
      return false;
    }

  }
}
