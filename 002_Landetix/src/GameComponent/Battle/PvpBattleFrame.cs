/*
 * Opens the PvP battle frame by playing the "BattlePvpFrameOpen" clip on the assigned Animation
 * component. IsOpening lets callers wait for the animation to finish.
 */
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class PvpBattleFrame : GameBehaviour
	{
		private const float slideSec = 0.4f;
		private const float slideHeight = 40f;

		[SerializeField] private GameObject topLeft    = null;
		[SerializeField] private GameObject topCenter  = null;
		[SerializeField] private GameObject topRight   = null;
		[SerializeField] private GameObject botLeft    = null;
		[SerializeField] private GameObject botCenter  = null;
		[SerializeField] private GameObject botRight   = null;
		[SerializeField] private GameObject filter     = null;

		[SerializeField] private Animation  animtionCtrl = null;

		public void Initialize()
		{

		}

		public void Open()
		{
			animtionCtrl.Play("BattlePvpFrameOpen");
		}

		public bool IsOpening{
			get{
				// This stays true while any clip on the component is playing, not only the open
				// clip.
				return animtionCtrl.isPlaying;
			}
		}
	}
}
