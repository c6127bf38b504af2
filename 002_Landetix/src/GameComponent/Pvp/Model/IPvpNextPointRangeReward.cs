/*
 * Describes the gifts and threshold of the next point range. Setup receives the current point, and
 * Point, RemainingPoint and Range are nullable, so each may hold no value.
 */
using Landetix.Model.Item;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpNextPointRangeReward
    {
        List<AbstractGiftModel> Gifts { get; }
        int? Point { get; }
        int? RemainingPoint { get; }
        int? Range { get; }
        string RangeName { get; }
        void Setup(int currentPoint);
    }
}
