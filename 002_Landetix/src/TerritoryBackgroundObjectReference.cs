/*
 * Holds the cloud shadow and reflection renderers and the object root assigned in the background
 * prefab, exposing them read-only so TerritoryBackgroundObject.Initialize can take them from a new
 * instance.
 */
using UnityEngine;

namespace Landetix
{
	namespace GameComponent
	{
		namespace City
		{

			public class TerritoryBackgroundObjectReference : GameBehaviour
			{
				[SerializeField]
				private MeshRenderer cloudShadowMesh;
				public MeshRenderer CloudShadowMesh { get { return cloudShadowMesh; } }
		
				[SerializeField]
				private MeshRenderer cloudReflectMesh;
				public MeshRenderer CloudReflectMesh { get { return cloudReflectMesh; } }
		
				[SerializeField]
				private GameObject objectRootGameObject;
				public GameObject ObjectRootGameObject { get { return objectRootGameObject; } }
			}
		}
	}
}
