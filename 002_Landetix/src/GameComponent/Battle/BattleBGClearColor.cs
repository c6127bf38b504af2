/*
 * Hands out an inspector-set camera clear color; the getter returns a copy with alpha forced to
 * zero.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// BG背景に設定されたカメラ描画カラーを他のカメラへ受け渡す
	/// </summary>
	public class BattleBGClearColor : MonoBehaviour
	{
		[SerializeField]
		private Color cameraClearColorRGB;
		
		public Color CameraClearColor {
			get {
				var color = cameraClearColorRGB;
				color.a = 0f;
				return color;
			}
		}
	}
}
