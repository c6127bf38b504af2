/*
 * Describes the next single point reward with nullable point values. FinishBattle takes the
 * battle's win flag.
 */
using Landetix.Model.Item;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpNextPointReward
    {
        AbstractGiftModel Gift { get; }
        int? Point { get; }
        int? RemainingPoint { get; }
        void FinishBattle(bool didUserWin);
    }
}
