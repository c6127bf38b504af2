/*
 * Represents the player in PvP with a usable unit ID, battle power and unit. BattlePowerTick
 * passes a BattlePower to each handler, and FinishBattle takes the win flag and the opponent.
 */
using Landetix.Model.Character;
using System;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpUser
    {
        event Action<Landetix.Model.BattlePower> BattlePowerTick;
        byte UsableUnitID { get; }
        Landetix.Model.BattlePower BattlePower { get; }
        IPvpUnit Unit { get; }
        void RefreshUnit();
        void FinishBattle(bool didUserWin, IPvpOpponent opponent);
    }
}
