/*
 * Moves one detail-panel column between a multiple (shrunk) and a single (expanded) position. In
 * gacha mode it also keeps the column's trait and skill entries in the same state. The Layout
 * methods snap everything at once. SwitchLayout animates away from whichever state isShrinked
 * records, using this object's ValueController as a 0-to-1 blend between multipleTargetObject and
 * singleTargetObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Landetix.GameComponent.CharacterDetail
{
	public class PanelColumnController : GameBehaviour
	{
		[SerializeField]
		bool isGacha;
		[SerializeField]
		bool isShrinked = true;
		[SerializeField]
		GameObject singleTargetObject;
		[SerializeField]
		GameObject multipleTargetObject;
		
		[SerializeField]
		List<GameObject> listTraitObject;
		[SerializeField]
		List<GameObject> listSkillObject;

		ValueController valueController;
		

		void Awake ()
		{
			valueController = GetComponent<ValueController> ();
		}


		/// <summary>
		/// Outside gacha mode only the flag and position change. In gacha mode the blend value is
		/// also reset to 0 and every listed entry is shrunk, so a later switch starts with all
		/// parts agreeing. Each entry in listTraitObject and listSkillObject must carry the
		/// matching controller.
		/// </summary>
		public void LayoutToMultiple ()
		{
			if (!isGacha) {
				isShrinked = true;
				gameObject.transform.localPosition = multipleTargetObject.transform.localPosition;
			} else {
				isShrinked = true;
				if (valueController != null) {
					valueController.value = 0.0f;
				}
				gameObject.transform.localPosition = multipleTargetObject.transform.localPosition;
				foreach (GameObject content in listTraitObject) {
					var c = content.GetComponent<CharacterTraitController> ();
					c.IsShrinked = true;
				}
				foreach (GameObject content in listSkillObject) {
					var c = content.GetComponent<CharacterSkillController> ();
					c.IsShrinked = true;
				}
			}
		}



		public void LayoutToSingle ()
		{
			if (!isGacha) {
				isShrinked = false;
				gameObject.transform.localPosition = singleTargetObject.transform.localPosition;
			} else {
				isShrinked = false;
				if (valueController != null) {
					valueController.value = 1.0f;
				}
				gameObject.transform.localPosition = singleTargetObject.transform.localPosition;
				foreach (GameObject content in listTraitObject) {
					var c = content.GetComponent<CharacterTraitController> ();
					c.IsShrinked = false;
				}
				foreach (GameObject content in listSkillObject) {
					var c = content.GetComponent<CharacterSkillController> ();
					c.IsShrinked = false;
				}
			}
		}

		public void SwitchLayout ()
		{
			// StartCoroutine cannot run on an inactive object, hence the activeInHierarchy check;
			// outside gacha mode nothing animates.
			if (isGacha && gameObject.activeInHierarchy) {
				StartCoroutine (SwitchLayoutAnimation ());
			}
		}
		

		IEnumerator SwitchLayoutAnimation ()
		{
			// Every child coroutine is started before any is awaited, so they run side by side and
			// the loop below ends once the slowest one does.
			List<Coroutine> listIter = new List<Coroutine> ();
			foreach (GameObject content in listTraitObject) {
				var c = content.GetComponent<CharacterTraitController> ();
				listIter.Add(StartCoroutine (c.SwitchLayoutAnimation ()));
			}
			foreach (GameObject content in listSkillObject) {
				var c = content.GetComponent<CharacterSkillController> ();
				listIter.Add(StartCoroutine (c.SwitchLayoutAnimation ()));
			}
			
			listIter.Add (StartCoroutine (SwitchHeaderLayoutAnimation ()));
			foreach(Coroutine co in listIter){
				yield return co;
			}
		}

		/// <summary>
		/// The direction comes from isShrinked, which flips only after the clip ends.
		/// </summary>
		IEnumerator SwitchHeaderLayoutAnimation ()
		{
			Animation anim = GetComponent<Animation> ();
			if (isShrinked) {
				anim.Play ("Expand");
				while (anim.isPlaying) {
					UpdateHeaderLayout ();
					yield return null;
				}
				isShrinked = false;			
				yield return null;
			} else {
				anim.Play ("Shrink");
				while (anim.isPlaying) {
					UpdateHeaderLayout ();
					yield return null;
				}
				isShrinked = true;
				
				yield return null;
			}
		}
		
		void UpdateHeaderLayout ()
		{

			if(valueController != null){
				float p = valueController.value;

				Vector3 p0 = multipleTargetObject.transform.localPosition;
				Vector3 p1 = singleTargetObject.transform.localPosition;
				
				// A value of 0.25, for example, puts the column a quarter of the way from the
				// multiple target to the single target.
				gameObject.transform.localPosition = Vector3.Lerp (p0, p1, p);
			}
		}

	}
}
