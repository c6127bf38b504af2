/*
 * Values are implicit: Normal is 0, SlideLeft 1, SlideRight 2.
 */
namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// ダイアログトランジションタイプ
	/// </summary>
	public enum DialogTransitionMode
	{
		Normal,
		SlideLeft,
		SlideRight
	}
}
