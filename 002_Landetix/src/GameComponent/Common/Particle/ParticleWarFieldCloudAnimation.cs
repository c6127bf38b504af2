using System;
using UnityEngine;

namespace Landetix.GameComponent.Common.Particle
{
	/// <summary>
	/// The cloud shadows of a war field's weather: Initialize gives each cloud renderer the texture
	/// at its path, taken through the war field's resource cache, and the clouds then drift by
	/// scrollSpeed (texture units per second).
	/// </summary>
	public class ParticleWarFieldCloudAnimation : GameBehaviour
	{
		[SerializeField]
		private Renderer[] cloudRenderers = new Renderer[0];

		[SerializeField]
		private string[] cloudTexturePaths = new string[0];

		[SerializeField]
		private Vector2 scrollSpeed = new Vector2(0.01f, 0f);

		private bool isInitialized;

		public void Initialize(Func<string, Texture> getTexture)
		{
			for (int i = 0; i < cloudRenderers.Length && i < cloudTexturePaths.Length; i++)
			{
				cloudRenderers[i].material.mainTexture = getTexture(cloudTexturePaths[i]);
			}
			isInitialized = true;
		}

		private void Update()
		{
			if (!isInitialized)
			{
				return;
			}
			foreach (Renderer cloud in cloudRenderers)
			{
				cloud.material.mainTextureOffset += scrollSpeed * Time.deltaTime;
			}
		}
	}
}
