
/*
 * Occupation win condition whose target is the home area of the side facing the owning player; it
 * supplies only the type, target and localized texts.
 */
namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public class OccupyHomeArea : OccupyAreaBase
	{
		public OccupyHomeArea(IPlayer player, IWarField warField) : base(player, warField)
		{
		}

		public override WinConditionType WinConditionType
		{
			get
			{
				return WinConditionType.OccupyHomeArea;
			}
		}

		public override string Description
		{
			get
			{
				return TeldaRel.Localize.Text.Get("war_field.win_condition.occupy_home_area");
			}
		}

		public override string DescriptionAsDefeatConditionOfOpponents
		{
			get
			{
				return TeldaRel.Localize.Text.Get("war_field.win_condition.occupy_home_area.as_defeat_condition");
			}
		}

		protected override IArea GetObjectiveArea(IPlayer player, IWarField warField)
		{
			// An Enemy player targets the User home area, and any other side targets the Enemy
			// home area; the lookup uses the WarField property, not the warField argument.
			return WarField.NPCAreas.GetHomeAreaBySide(player.Side == WarFieldSide.Enemy ? WarFieldSide.User : WarFieldSide.Enemy);
		}
	}
}
