/*
 * Fixed render queues for transparent battle objects, ordered background, shadow, character, aura,
 * particle.
 */
namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルシーンの半透明描画物のレンダーキューを一括で定義する
	/// </summary>
	public class BattleTranparentRenderQueue
	{
		public const int BG = 2000 + 510;
		public const int CharaShadow = 2000 + 600;
		public const int Chara = 2000 + 610;
		public const int DropAura = 2000 + 650;
		public const int Particle = 2000 + 700;
	}
}
