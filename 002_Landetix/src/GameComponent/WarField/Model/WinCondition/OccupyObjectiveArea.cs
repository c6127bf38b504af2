/*
 * Occupation win condition aimed at the objective area of the player's own side, with
 * OccupyAreaBase doing the occupation check. Both localized texts insert ObjectiveArea's title
 * into the message.
 */
using TeldaRel;
using TeldaRel.Localize;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Unit;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
  /// <summary>
  /// プレイヤー自身が指定されたエリアを占領した時点で勝利。
  /// 指定されたエリアは目的エリア
  /// </summary>
  public class OccupyObjectiveArea : OccupyAreaBase
  {
    public OccupyObjectiveArea(IPlayer player, IWarField warField) 
      : base(player, warField) { }

    public override WinConditionType WinConditionType
    {
      get { return WinConditionType.OccupyObjectiveArea; }
    }

    public override string Description
    {
      get {
        return Text.Get(
          "war_field.win_condition.occupy_objective_area",
          ObjectiveArea.Title
          );
      }
    }

    public override string DescriptionAsDefeatConditionOfOpponents
    {
      get
      {
        return Text.Get(
          "war_field.win_condition.occupy_objective_area.as_defeat_condition",
          ObjectiveArea.Title
          );
      }
    }

    protected override IArea GetObjectiveArea(IPlayer player, IWarField warField)
    {
      // The side is not flipped here, unlike the home-area variant: the area is looked up by the
      // player's own side.
      return WarField.GetObjectiveAreaBySide(player.Side);
    }
  }
}
