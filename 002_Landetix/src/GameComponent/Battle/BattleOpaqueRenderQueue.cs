/*
 * Holds the fixed render queue given to opaque battle character models.
 */
namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルシーンの不透明モデルに対して与えるレンダーキュー
	/// </summary>
	public class BattleOpaqueRenderQueue {

		public const int Chara = 2000;

	}
}
