/*
 * Drives a panel's sprite height, mask position and content offset from one 0-to-1 value on this
 * object's ValueController, where 0 is the shrunk shape and 1 the expanded one. It also runs in
 * edit mode. ExpandAnimation and ShrinkAnimation reapply the layout every frame while their clip
 * plays, and IsShrinked jumps straight to either end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Landetix.GameComponent.CharacterDetail
{
	[ExecuteInEditMode]
	public class PanelExpandController : GameBehaviour
	{
		[SerializeField]
		AnimatedSpriteHeight animatedSpriteHeight;
		
		[SerializeField]
		float height0 = 10;
		[SerializeField]
		float height1 = 20;
		
		[SerializeField]
		Vector3 maskPosition0;
		[SerializeField]
		Vector3 maskPosition1;
		[SerializeField]
		Transform maskTransform;
		
		[SerializeField]
		Vector3 position0;
		[SerializeField]
		Vector3 position1;
		[SerializeField]
		Transform offsetTransform;


		Animation anim;
		ValueController valueController;

		bool isShrinked = true;

		public bool IsShrinked {
			get {
				return isShrinked;
			}
			// Needs Awake to have run first, since it writes to valueController.
			set {
				isShrinked = value;
				if (isShrinked) {
					valueController.value = 0.0f;
					UpdateLayout ();
				} else {
					valueController.value = 1.0f;
					UpdateLayout ();
				}
			}
		}

		void Awake ()
		{
			anim = GetComponent<Animation> ();
			valueController = GetComponent<ValueController> ();
		}



		public IEnumerator ExpandAnimation ()
		{
			anim.Play ("Expand");
			while (anim.isPlaying) {
				UpdateLayout ();
				yield return null;
			}
		}


		public IEnumerator ShrinkAnimation ()
		{
			anim.Play ("Shrink");
			while (anim.isPlaying) {
				UpdateLayout ();
				yield return null;
			}
		}
		


		public void UpdateLayout ()
		{

			float p = valueController.value;

			// With the default heights, a value of 0.25 gives a height of 10 + 0.25 × (20 − 10) =
			// 12.5.
			animatedSpriteHeight.height = Mathf.Lerp (height0, height1, p);
			maskTransform.localPosition = Vector3.Lerp (maskPosition0, maskPosition1, p);
			offsetTransform.localPosition = Vector3.Lerp (position0, position1, p);
		
		}


	}
}
