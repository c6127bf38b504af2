/*
 * Arranges the whole character-detail panel set in a single or multiple layout. Each change is
 * passed down to the three column controllers and, in gacha mode, to the retsuden character and
 * dialogue controllers. Initialize reads a flag mask to choose the layout and whether the
 * evolution button shows. SwitchLayout starts each child's own switch animation and runs the
 * header move here, holding a touch guard until the header finishes. Each controller keeps its own
 * isShrinked, so the Layout methods must have set them all alike before a switch, or parts would
 * move in opposite directions.
 */
using System;
using UnityEngine;
using System.Collections;
using Landetix.Model.Character;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.CharacterDetail
{
	public class PanelGachaLayoutController : GameBehaviour
	{
		const string TouchGuardKey = "CharacterDetail.PanelGachaLayoutController.SwitchLayout";

		[SerializeField]
		bool isGacha;

		[SerializeField]
		GameObject panelsObject;
		[SerializeField]
		GameObject panelsSingleTargetObject;
		[SerializeField]
		GameObject panelsMultipleTargetObject;
		
		[SerializeField]
		GameObject panelRObject;
		[SerializeField]
		GameObject panelRTagetObject;
		[SerializeField]
		GameObject panelRButtonObject;
		[SerializeField]
		GameObject panelRLabelObject;
		
		[SerializeField]
		PanelColumnController panelInnateTraitCtrl;
		[SerializeField]
		PanelColumnController panelResistanceCtrl;
		[SerializeField]
		PanelColumnController panelSkillCtrl;
		
		[SerializeField]
		RetsudenCharacterController retsudenCharactersController;
		[SerializeField]
		RetsudenDialogueController retsudenDialogueController;
		
		ValueController valueController;

		[SerializeField]
		bool isShrinked = true;

		void Awake ()
		{
			valueController = GetComponent<ValueController> ();
		}


		/// <summary>
		/// Turning panelsObject off and on re-runs its enable handlers, and invalidating and
		/// re-enabling the UIWidget makes it recompute once the scene starts.
		/// </summary>
		void Start ()
		{
			panelsObject.SetActive (false);
			panelsObject.SetActive (true);
			
			var w = panelsObject.GetComponent<UIWidget>();
			w.Invalidate(true);
			w.enabled = false;
			w.enabled = true;
		}



		/// <summary>
		/// With only TRAIT_MULTIPLE set, the evolution button is hidden and, in gacha mode, the
		/// multiple layout is applied. With nFlag 0, the button is hidden and gacha mode gets the
		/// single layout.
		/// </summary>
		public void Initialize (uint nFlag = 0)
		{
			// The evolution button is hidden unless the EVOLUTION_BUTTON flag is set.
			if ((nFlag & (uint)CharacterDetailController.ShowType.EVOLUTION_BUTTON) != 0) {
				
			} else {
						//進化NG
				LayoutNoEvoButton ();
			}

			// The TRAIT_MULTIPLE flag selects the layout only in gacha mode; otherwise the layout
			// stays as it is.
			if (isGacha) {
				if ((nFlag & (uint)CharacterDetailController.ShowType.TRAIT_MULTIPLE) != 0) {
							//複数モード
					LayoutToMultiple ();
				} else {
							//通常モード
					LayoutToSingle ();
				}
			}
		}

		/// <summary>
		/// Without a ValueController, isShrinked and the header blend are left as they are, yet
		/// panelsObject is still moved to the multiple target.
		/// </summary>
		public void LayoutToMultiple ()
		{
			
			if (valueController != null) {
				isShrinked = true;
				valueController.value = 0.0f;
				UpdateHeaderLayout ();
			}
			panelsObject.transform.localPosition = panelsMultipleTargetObject.transform.localPosition;
			panelInnateTraitCtrl.LayoutToMultiple ();
			panelResistanceCtrl.LayoutToMultiple ();
			panelSkillCtrl.LayoutToMultiple ();
			
			if (isGacha) {
				retsudenCharactersController.IsShrinked = true;
				retsudenDialogueController.IsShrinked = true;
			}
		}

		public void LayoutToSingle ()
		{
			if (valueController != null) {
				isShrinked = false;
				valueController.value = 1.0f;
				UpdateHeaderLayout ();
			}
			
			panelsObject.transform.localPosition = panelsSingleTargetObject.transform.localPosition;
			panelInnateTraitCtrl.LayoutToSingle ();
			panelResistanceCtrl.LayoutToSingle ();
			panelSkillCtrl.LayoutToSingle ();
			
			if (isGacha) {
				retsudenCharactersController.IsShrinked = false;
				retsudenDialogueController.IsShrinked = false;
			}
		}
		
		/// <summary>
		/// Moves the right-hand panel to its alternate position and shows the label in place of the
		/// evolution button.
		/// </summary>
		void LayoutNoEvoButton ()
		{
			panelRObject.transform.localPosition = panelRTagetObject.transform.localPosition;
			panelRButtonObject.SetActive (false);
			panelRLabelObject.SetActive (true);
		}

		/// <summary>
		/// Outside gacha mode nothing happens and callback is not called.
		/// </summary>
		public void SwitchLayout (Action callback)
		{
			if (isGacha) {
				panelInnateTraitCtrl.SwitchLayout ();
				panelResistanceCtrl.SwitchLayout ();
				panelSkillCtrl.SwitchLayout ();
				retsudenCharactersController.SwitchLayout ();
				retsudenDialogueController.SwitchLayout ();
				// The callback and the touch-guard release follow only this header animation; the
				// child animations started above are not awaited.
				StartCoroutine (SwitchHeaderLayoutAnimation (callback));
			}
		}
		

		IEnumerator SwitchHeaderLayoutAnimation (Action callback)
		{
			TouchGuardManager.Guard(TouchGuardKey);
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
			
			if (callback != null) {
				callback ();
			}
			TouchGuardManager.Unguard(TouchGuardKey);
		}
		
		void UpdateHeaderLayout ()
		{
			if (valueController != null) {
				float p = valueController.value;
				
				Vector3 p0 = panelsMultipleTargetObject.transform.localPosition;
				Vector3 p1 = panelsSingleTargetObject.transform.localPosition;
				
				// A blend of 0 puts panelsObject on the multiple target, and 1 puts it on the
				// single target.
				panelsObject.transform.localPosition = Vector3.Lerp (p0, p1, p);
			}
		}

	}
}
