/*
 * Declares an enemy builder used in two steps. PrepareEnemyUnits makes enemy unit data for a chain
 * level from the chain setting, the map data and the player deck's total life. BuildEnemyUnitSet
 * turns such a list into a WarFieldEnemyUnitSet. PrepareEnemyUnitsState reports the preparing
 * step's state, and RareUnitIDs lists byte unit IDs.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Object = System.Object;
using Landetix.Model.WarField;
using Random = UnityEngine.Random;

namespace Landetix.GameComponent.WarField.Model.Chain
{
    public interface IWarFieldChainEnemyUnitBuilder
    {
        PrepareEnemyUnitsStateType PrepareEnemyUnitsState { get; }
        List<byte> RareUnitIDs { get; }
        List<UserWarFieldChainDataEntry.EnemyUnitData> PrepareEnemyUnits(
            IWarFieldChainSetting warFieldChainSetting, 
            IWarFieldChainMapData chainMapData,
            uint chainLevel,
            int playerDeckTotalLife);
        WarFieldEnemyUnitSet BuildEnemyUnitSet(List<UserWarFieldChainDataEntry.EnemyUnitData> enemyUnitDataList);
    }

    /// <summary>
    /// Init is the first member, so a default value of this enum is Init; the other states are
    /// Success and InvalidChainLevel.
    /// </summary>
    public enum PrepareEnemyUnitsStateType
    {
        Init,
        Success,
        InvalidChainLevel,
    }
}
