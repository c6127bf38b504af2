/*
 * Occupation win condition aimed at the opposing side's home area. OccupyAreaBase does the
 * occupation check; this class supplies only the type, the localized texts and the target area.
 */
using TeldaRel.Localize;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Unit;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
  /// <summary>
  /// プレイヤー自身が指定されたエリアを占領した時点で勝利。
  /// 指定されたエリアは本陣エリア
  /// </summary>
  public class OccupyHomeArea : OccupyAreaBase
  {
    public OccupyHomeArea(IPlayer player, IWarField warField) 
      : base(player, warField) { }

    public override WinConditionType WinConditionType
    {
      get { return WinConditionType.OccupyHomeArea; }
    }

    public override string Description
    {
      get {
        return Text.Get(
          "war_field.win_condition.occupy_home_area"
          );
      }
    }

    public override string DescriptionAsDefeatConditionOfOpponents
    {
      get
      {
        return Text.Get(
          "war_field.win_condition.occupy_home_area.as_defeat_condition"
          );
      }
    }

    protected override IArea GetObjectiveArea(IPlayer player, IWarField warField)
    {
      // Enemy-side players target the user's home area, and every other side targets the enemy's
      // home area; for example, a User-side player gets the Enemy home area.
      return WarField.GetHomeAreaBySide(player.Side == Side.Enemy ? Side.User : Side.Enemy);
    }

  }
}
