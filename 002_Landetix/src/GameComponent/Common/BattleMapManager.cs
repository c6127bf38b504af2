using System.Collections;
using TeldaRel;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Keeps a battle's map, with the light maps it was lit with, from the battle scene into the
	/// war field and back, so that the next battle on the same map reuses it.
	/// </summary>
	public class BattleMapManager : Singleton<BattleMapManager>
	{
		/// <summary> The kept map; null while none is kept. </summary>
		public GameObject BattleMap { get; private set; }

		/// <summary> The light maps the kept map was lit with. </summary>
		public LightmapData[] LightMaps { get; private set; }

		/// <summary> Keeps the map under this object, which outlives the scene, with the scene's light maps. </summary>
		public void SetBattleMap(GameObject battleMap)
		{
			BattleMap = battleMap;
			LightMaps = LightmapSettings.lightmaps;
			battleMap.transform.parent = this.transform;
		}

		public void HideBattleMap()
		{
			BattleMap.SetActive(false);
		}

		/// <summary> Destroys the kept map; ends on the frame after, once it is gone. </summary>
		public IEnumerator BattleMapRemover()
		{
			Object.Destroy(BattleMap);
			BattleMap = null;
			LightMaps = null;
			yield return null;
		}
	}
}
