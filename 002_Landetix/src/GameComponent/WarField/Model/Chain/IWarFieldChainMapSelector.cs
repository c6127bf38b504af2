/*
 * Declares chain map selection from the current war field ID and a weather group, returning chain
 * map data.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Object = System.Object;
using Math = System.Math;

namespace Landetix.GameComponent.WarField.Model.Chain
{
    public interface IWarFieldChainMapSelector
    {
        IWarFieldChainMapData SelectMap(uint currentWarFieldID, uint weatherGroup);
    }
}
