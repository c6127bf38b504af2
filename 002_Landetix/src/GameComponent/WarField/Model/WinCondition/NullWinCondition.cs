/*
 * Placeholder win condition with empty descriptions that returns false at round end and after
 * every unit action, so it never reports a win.
 */
using Landetix.GameComponent.WarField.Model.Player;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
  public class NullWinCondition : WinConditionBase
  {
    public NullWinCondition(IPlayer player, IWarField warField) 
      : base(player, warField) { }

    public override string Description
    {
      get { return string.Empty; }
    }

    public override string DescriptionAsDefeatConditionOfOpponents
    {
      get { return string.Empty; }
    }

    public override bool ProcessEndingOfRound()
    {
      return false;
    }

    public override bool ProcessEndingOfUnitAction()
    {
      return false;
    }
  }
}
