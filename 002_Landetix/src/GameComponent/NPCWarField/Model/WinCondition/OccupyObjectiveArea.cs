
/*
 * Occupation win condition whose target is the objective area the war field gives the owning
 * player's side, with that area's title placed into the localized texts.
 */
namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public class OccupyObjectiveArea : OccupyAreaBase
	{
		public OccupyObjectiveArea(IPlayer player, IWarField warField) : base(player, warField)
		{
		}

		public override WinConditionType WinConditionType
		{
			get
			{
				return WinConditionType.OccupyObjectiveArea;
			}
		}

		public override string Description
		{
			get
			{
				// The inherited ObjectiveArea must be set before this is read, since its Title
				// fills the text.
				return TeldaRel.Localize.Text.Get("war_field.win_condition.occupy_objective_area", ObjectiveArea.Title);
			}
		}

		public override string DescriptionAsDefeatConditionOfOpponents
		{
			get
			{
				return TeldaRel.Localize.Text.Get("war_field.win_condition.occupy_objective_area.as_defeat_condition", ObjectiveArea.Title);
			}
		}

		protected override IArea GetObjectiveArea(IPlayer player, IWarField warField)
		{
			// Unlike the home-area version, the side is not flipped: the player's own side is
			// passed.
			return WarField.GetObjectiveAreaBySide(player.Side);
		}
	}
}
