/*
 * Holds a list of reward gifts together with a Give method.
 */
using Landetix.Model.Item;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpPointReward
    {
        List<AbstractGiftModel> Gifts { get; }
        void Give();
    }
}
