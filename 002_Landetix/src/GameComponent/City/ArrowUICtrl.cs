/*
 * Invokes an optional click callback and, on every enable, restarts the child "arrow" animation at
 * a phase taken from the clock.
 */
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.City
{
	public class ArrowUICtrl : GameBehaviour
	{

		public System.Action OnClickAction;


		void OnClick()
		{
			if (OnClickAction != null)
			{
				OnClickAction();
			}
		}

		void OnEnable()
		{
			SyncAnimation();
		}
		
		public void SyncAnimation()
		{
			// アニメーションの再生位置を何とかして同期する。
			Animator animRef = GetComponentInChildren<Animator>();
			// Fractional seconds, e.g. 37.42 gives 0.42, used as normalized start time so arrows
			// enabled at different moments stay in step.
			float animOffset = Time.realtimeSinceStartup - (int)Time.realtimeSinceStartup;
			animRef.Play("arrow", -1, animOffset);
		}

	}

}
