using UnityEngine;
using Landetix.GameComponent.Common.ImageEffect;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// The feedback blur image effect of the battle camera; phase init preloads its shader with
	/// the bloom's and the radial blur's.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class BattleFeedBackBlur : ImageEffectBase
	{
		public static readonly string _shaderID = "Landetix/Battle/Img/FeedBackBlur";

		protected override string GetShaderID()
		{
			return _shaderID;
		}

		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			AppyImageEffect(source, destination);
		}

		public override void AppyImageEffect(RenderTexture source, RenderTexture destination)
		{
			Graphics.Blit(source, destination, _Material, 0);
		}
	}
}
