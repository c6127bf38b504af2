using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
	/// <summary>
	/// A float that a dialog's animation clips drive, such as the alpha of a fading dialog; the
	/// dialog reads Value each frame while its clip plays.
	/// </summary>
	public class FloatAnimationHelper : MonoBehaviour
	{
		public float Value = 1f;
	}
}
