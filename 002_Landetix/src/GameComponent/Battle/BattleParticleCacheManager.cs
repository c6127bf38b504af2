/*
 * Pool of BattleParticleInstance entries, using the generic manager unchanged.
 */
namespace Landetix.GameComponent.Battle {
	public class BattleParticleCacheManager : BattleGameObjectCacheManager<BattleParticleInstance> 
	{
		public BattleParticleCacheManager(UnityEngine.GameObject parentObject, string name) : base(parentObject, name) {
		}
	}
}
