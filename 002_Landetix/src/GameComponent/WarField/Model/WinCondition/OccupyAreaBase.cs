/*
 * Base for win conditions that are met by owning a single objective area. Subclasses choose the
 * area and the type that is recorded in the statistics. The ownership check runs only after unit
 * actions.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Player;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
    public abstract class OccupyAreaBase : WinConditionBase
    {
        protected IArea ObjectiveArea;

        public abstract WinConditionType WinConditionType { get; }

        public OccupyAreaBase(IPlayer player, IWarField warField)
            : base(player, warField)
        {
            // GetObjectiveArea is called from this base constructor, so a subclass override runs
            // before that subclass's constructor body and cannot rely on fields set there.
            this.ObjectiveArea = this.GetObjectiveArea(player, warField);
        }

        protected abstract IArea GetObjectiveArea(IPlayer player, IWarField warField);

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

            // A condition owned by the enemy side needs the area owned by the enemy side. A
            // condition owned by any other side, a helper included, needs the area owned by the
            // user side.
            if ((int)this.ObjectiveArea.CurrentOwnerSide == ((this.Player.Side == Side.Enemy) ? Side.Enemy : Side.User))
            {
                User user = this.WarField.GetPlayerBySide(Side.User) as User;
                // The type recorded here comes from the subclass's WinConditionType and goes on
                // the user player's statistics, whichever player owns this condition.
                user.Statistic.AccomplishedWinConditionType = (uint)this.WinConditionType;
                this.IsSatisfied = true;
                return true;
            }

            return false;
        }
    }
}
