/*
 * Base for win conditions that are met by owning one area, which each subclass picks in
 * GetObjectiveArea.
 */
namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public abstract class OccupyAreaBase : WinConditionBase
	{
		protected IArea ObjectiveArea;

		public OccupyAreaBase(IPlayer player, IWarField warField) : base(player, warField)
		{
			// GetObjectiveArea runs from this constructor, before any derived constructor body, so
			// an override cannot rely on fields set there.
			ObjectiveArea = GetObjectiveArea (player, warField);
		}

		public abstract WinConditionType WinConditionType { get; }

		protected abstract IArea GetObjectiveArea(IPlayer player, IWarField warField);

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

			// Any player side other than Enemy is compared as User.
			if ((int)ObjectiveArea.CurrentOwnerSide == (Player.Side == WarFieldSide.Enemy ? WarFieldSide.Enemy : WarFieldSide.User))
			{
				IsSatisfied = true;
				return true;
			}

			return false;
		}
	}
}
