/*
 * Specializes the generic battle object cache for pawns: PawnInstance gives every cache hook an
 * empty body, and BattlePawnCacheManager only forwards its parent object and name to the base
 * constructor.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    public class PawnInstance : IBattleGameObjectCacheBase
    {

        public override void OnInitialize()
        {
        }

        public override void OnLoadFromCache(UnityEngine.Vector3 pos, Quaternion rot)
        {
        }
        public override void OnStoreToCache()
        {
        }
        public override void OnClearCache()
        {
        }
    }

    /// <summary>
    /// ペーンのキャッシュ管理
    /// </summary>
    public class BattlePawnCacheManager : BattleGameObjectCacheManager<PawnInstance>
    {
        public BattlePawnCacheManager(GameObject parent, string name)
            : base(parent, name)
        { }

    }

}
