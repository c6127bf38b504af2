using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
	/// <summary>
	/// The war field's ground: a plane placed and scaled under the stage, showing the map texture
	/// cut to its valid region, with the box collider that the units are set down on.
	/// </summary>
	public class BackgroundMeshController : GameBehaviour
	{
		public BoxCollider TerrainCollider { get; private set; }

		public void Initialize(Vector3 position, Vector3 scale, Texture texture, Vector2 textureSize, Vector2 validTextureSize)
		{
			transform.localPosition = position;
			transform.localScale = scale;
			Renderer meshRenderer = GetComponent<Renderer>();
			if (meshRenderer != null) {
				meshRenderer.material.mainTexture = texture;
				meshRenderer.material.SetTextureScale("_MainTex", new Vector2(validTextureSize.x / textureSize.x, validTextureSize.y / textureSize.y));
			}
			InitializeCollision();
		}

		public void InitializeCollision()
		{
			if (TerrainCollider == null) {
				TerrainCollider = GetComponent<BoxCollider>();
			}
			if (TerrainCollider == null) {
				TerrainCollider = gameObject.AddComponent<BoxCollider>();
			}
		}
	}
}
