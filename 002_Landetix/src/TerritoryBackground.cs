/*
 * Builds the city background. SetBackground loads the prefab numbered by backgroundID from the
 * shared resource cache (e.g. ID 3 loads city_background_3.prefab) and places an instance at the
 * local origin under this object. It then hands the instance's TerritoryBackgroundObjectReference
 * to the TerritoryBackgroundObject on this same GameObject, which must be present.
 */
using UnityEngine;
using TeldaRel;
using Landetix.GameComponent.Common;

namespace Landetix
{
	namespace GameComponent
	{
		namespace City
		{
			public class TerritoryBackground : GameBehaviour
			{
				[SerializeField]
				private int backgroundID;
		
				public int BackgroundID
				{
					get { return backgroundID; }
					set { backgroundID = value; }
				}
		
				public void SetBackground()
				{

					// 背景番号でロードするように。
					string prefabPath = string.Format("Prefabs/City/Background/city_background_{0}.prefab", backgroundID);
					GameObject prefab = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<GameObject>(prefabPath);

					GameObject backgroundObj = Instantiate(prefab) as GameObject;
					backgroundObj.transform.parent = gameObject.transform;
					backgroundObj.transform.localPosition = Vector3.zero;
		
					TerritoryBackgroundObject objectManager = GetComponent<TerritoryBackgroundObject>();
					objectManager.Initialize(backgroundObj.GetComponent<TerritoryBackgroundObjectReference>());
				}
			}
		}
	}
}
