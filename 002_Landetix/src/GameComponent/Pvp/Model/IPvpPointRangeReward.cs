/*
 * Describes the gifts for a point range, with an optional range number and a name. Give hands them
 * out.
 */
using Landetix.Model.Item;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpPointRangeReward
    {
        List<AbstractGiftModel> Gifts { get; }
        int? Range { get; }
        string RangeName { get; }
        void Give();
    }
}
