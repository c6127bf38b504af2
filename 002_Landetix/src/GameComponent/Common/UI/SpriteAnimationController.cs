using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// Plays a frame animation on the UISprite beside it: the sprite shows each of spriteNames in
	/// turn, framesPerSecond of them a second, and keeps the last one.
	/// </summary>
	[RequireComponent(typeof(UISprite))]
	public class SpriteAnimationController : GameBehaviour
	{
		[SerializeField]
		private string[] spriteNames = new string[0];

		[SerializeField]
		private float framesPerSecond = 30f;

		public IEnumerator GetPlayEnumerator()
		{
			UISprite sprite = GetComponent<UISprite>();
			foreach (string spriteName in spriteNames)
			{
				sprite.spriteName = spriteName;
				yield return new WaitForSeconds(1f / framesPerSecond);
			}
		}
	}
}
