/*
 * Batches and animates a background instance. Initialize takes the cloud renderers and object root
 * from a reference component and schedules static batching of the root one frame later; after
 * that, Update scrolls both cloud materials' texture offsets every frame.
 */
using UnityEngine;
using System.Collections;

namespace Landetix
{
	namespace GameComponent
	{
		namespace City
		{
			public class TerritoryBackgroundObject : GameBehaviour
			{
				[SerializeField]
				private Vector2 cloudScrollVelocity = new Vector2(0.01f, 0.00f);
		
				private Vector2 cloudScrollUV = Vector2.zero;
		
				private MeshRenderer cloudShadowMesh;
				private MeshRenderer cloudReflectMesh;
		
				private GameObject objectRootGameObject;
		
				public void Initialize(TerritoryBackgroundObjectReference objRef)
				{
					cloudShadowMesh = objRef.CloudShadowMesh;
					cloudReflectMesh = objRef.CloudReflectMesh;
		
					objectRootGameObject = objRef.ObjectRootGameObject;
		
					StartCoroutine(StaticBatching());
		
				}
		
				IEnumerator StaticBatching()
				{
					yield return null;
					StaticBatchingUtility.Combine(objectRootGameObject);
				}
		
				void ScrollCloud()
				{
					// Until Initialize has run, all three references are null and scrolling is
					// skipped.
					if (cloudShadowMesh == null || cloudReflectMesh == null || objectRootGameObject == null)
					{
						return;
					}
		
					// The offset moves against the velocity; with (0.01, 0), the U offset falls by
					// 0.01 per second at any frame rate. Writing to sharedMaterial affects every
					// renderer that uses that material.
					cloudScrollUV -= cloudScrollVelocity * Time.deltaTime;
					cloudShadowMesh.sharedMaterial.SetTextureOffset("_MainTex", cloudScrollUV);
					cloudReflectMesh.sharedMaterial.SetTextureOffset("_MainTex", cloudScrollUV);
				}
		
				void Update()
				{
					ScrollCloud();
				}
			}
		}
	}
}
