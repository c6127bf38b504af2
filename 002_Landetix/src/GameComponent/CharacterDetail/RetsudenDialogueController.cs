/*
 * In gacha mode, slides a dialogue object between two target positions, blending by this object's
 * ValueController value; it also runs in edit mode. IsShrinked snaps the dialogue to one end.
 * SwitchLayout plays Expand or Shrink and moves the dialogue each frame while the clip plays.
 */
using UnityEngine;
using System.Collections;


namespace Landetix.GameComponent.CharacterDetail
{
	[ExecuteInEditMode]
	public class RetsudenDialogueController : GameBehaviour
	{
		[SerializeField]
		GameObject dialogueObject;
		[SerializeField]
		GameObject dialogueObjectTarget0;
		[SerializeField]
		GameObject dialogueObjectTarget1;
		
		[SerializeField]
		bool isGacha = true;
		bool isShrinked = true;
		

		public bool IsShrinked {
			get {
				return isShrinked;
			}
			set {
				isShrinked = value;
				if (isGacha) {
					var valueController = GetComponent<ValueController> ();
					// Shrunk maps to target1 and expanded to target0, matching the blends below,
					// where a value of 0 gives target1 and 1 gives target0.
					if (isShrinked) {
						valueController.value = 0.0f;
						dialogueObject.transform.localPosition = dialogueObjectTarget1.transform.localPosition;

					} else {
						valueController.value = 1.0f;
						dialogueObject.transform.localPosition = dialogueObjectTarget0.transform.localPosition;
					}
				}
			}
		}
		

		public void SwitchLayout ()
		{
			if (isGacha) {
				StartCoroutine (SwitchLayoutAnimation ());
			}
		}
		
		/// <summary>
		/// Has no yield, so the direction is chosen when SwitchLayout calls it rather than on the
		/// coroutine's first step.
		/// </summary>
		IEnumerator SwitchLayoutAnimation ()
		{
			if (isShrinked) {
				return ExpandAnimation ();
			} else {
				return ShrinkAnimation ();
			}
		}
		
		IEnumerator ExpandAnimation ()
		{
			var valueController = GetComponent<ValueController> ();

			Animation anim = GetComponent<Animation> ();
			anim.Play ("Expand");
			
			while (anim.isPlaying) {
				float p = valueController.value;
				// Both targets are read again each frame, so moving them during the clip changes
				// the path.
				Vector3 p0 = dialogueObjectTarget0.transform.localPosition;
				Vector3 p1 = dialogueObjectTarget1.transform.localPosition;
				dialogueObject.transform.localPosition = Vector3.Lerp (p1, p0, p);
				yield return null;
			}
			
			isShrinked = false;
		}
		
		IEnumerator ShrinkAnimation ()
		{
			var valueController = GetComponent<ValueController> ();

			Animation anim = GetComponent<Animation> ();
			anim.Play ("Shrink");
			
			while (anim.isPlaying) {
				float p = valueController.value;
				Vector3 p0 = dialogueObjectTarget0.transform.localPosition;
				Vector3 p1 = dialogueObjectTarget1.transform.localPosition;
				dialogueObject.transform.localPosition = Vector3.Lerp (p1, p0, p);
				yield return null;
			}
			
			isShrinked = true;
		}

	}
}
