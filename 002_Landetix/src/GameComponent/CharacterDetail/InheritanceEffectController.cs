/*
 * Plays the trait-inheritance effect for one slot. The slot icon swaps from the old trait to the
 * inherited one, a success text appears with a sound, then the trait backdrop fades out while the
 * close and retsuden objects fade in. Initialize must run first: it picks the target
 * CharacterTraitController and builds the old and new view models that the StartAnimation chain
 * reads. Each step of the chain waits for the one before it. A touch guard under TouchGuardKey is
 * held from sound-bank loading until the banks are unloaded.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.Model.Character.Trait;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;


namespace Landetix.GameComponent.CharacterDetail
{
	public class InheritanceEffectController : GameBehaviour
	{
		readonly string TouchGuardKey = "CharacterDetail.InheritanceEffectController";

		[SerializeField]
		GameObject traitBackObject;
		[SerializeField]
		GameObject closeObject;
		[SerializeField]
		GameObject retsudenObject;
		
		[SerializeField]
		GameObject textEffectOffset;
		
		[SerializeField]
		List<CharacterTraitController> characterTraitControllerList;
				
		GameObject successTextObject;
		
		CharacterTraitController targetCharacterTraitController;
		ITraitViewModel	oldTraitView;
		ITraitViewModel newTraitView;


		public InheritanceEffectController ()
		{
		}


		/// <summary>
		/// Finds the position of slot within slots by SlotID and uses that same position to pick
		/// from characterTraitControllerList, so the serialized list must be ordered like slots.
		/// For slot IDs 5, 8, 9 and a slot ID of 8, the index is 1; if the list holds only one
		/// controller, the range check fails and an exception is thrown. A null oldTrait leaves
		/// oldTraitView null, and the controller is first shown with that null view.
		/// </summary>
		public void Initialize (IList<IInheritedTraitSlot> slots, IInheritedTraitSlot slot, ITrait oldTrait)
		{			
			// FadeoutAnimationIter leaves close and retsuden shown and the backdrop inactive, so a
			// rerun must reset all three here.
			closeObject.SetActive (false);
			retsudenObject.SetActive (false);
			traitBackObject.SetActive (true);
			traitBackObject.GetComponent<AnimatedAlpha>().alpha = 1f;
			targetCharacterTraitController = null;
			oldTraitView = null;
			newTraitView = null;
			int targetSlotIndex = -1;
			int index = 0;
			foreach (var s in slots) {
				if(s.SlotID == slot.SlotID){
					targetSlotIndex = index;
					break;
				}
				index++;
			}
			
			if (0 <= targetSlotIndex && targetSlotIndex < characterTraitControllerList.Count) {
				targetCharacterTraitController = characterTraitControllerList[targetSlotIndex];
				if (oldTrait != null) {
					oldTraitView = new TraitViewModel (oldTrait);
				}
				// The new view is built from the entry now in slots at that index, not from the
				// slot argument.
				newTraitView = new TraitViewModel (slots [targetSlotIndex]);
				targetCharacterTraitController.InitWithTraitViewModel (oldTraitView, true);
				
			} else {
				throw new Exception (string.Format ("SlotID : {0} was not found!", slot.SlotID));
			}
		}


		public void StartAnimation ()
		{
			StartCoroutine(StartAnimationIter());
		}

		/// <summary>
		/// The fixed waits add 0.2 + 0.13333334 + 0.93333334 seconds on top of the bank load and
		/// the clips, and the guard is released only after the last step finishes.
		/// </summary>
		IEnumerator StartAnimationIter ()
		{
			TouchGuardManager.Guard(TouchGuardKey);
			yield return StartCoroutine(LoadBank());

			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(SlotChangeAnimationIter());

			yield return new WaitForSeconds(0.13333334f);
			yield return StartCoroutine (SuccessTextAnimationIter ());

			yield return new WaitForSeconds(0.93333334f);
			yield return StartCoroutine(FadeoutAnimationIter());
			yield return StartCoroutine(UnloadBank());
			TouchGuardManager.Unguard(TouchGuardKey);
		}

		/// <summary>
		/// The icon is rebound to newTraitView only after SlotOutAnimation ends, so the old trait
		/// animates out and the new one animates in.
		/// </summary>
		IEnumerator SlotChangeAnimationIter ()
		{
			CharacterTraitController targetController = targetCharacterTraitController;
			if(targetController != null){
				// icon 消失
				yield return StartCoroutine(targetController.SlotOutAnimation());
				yield return new WaitForSeconds(0.13333334f);
				// 入れ替え
				targetController.InitWithTraitViewModel (newTraitView, true);
				// icon 開始
				yield return StartCoroutine(targetController.SlotInAnimation());
				// 反映
				yield return new WaitForSeconds(0.13333334f);
				yield return StartCoroutine (targetController.ReflectSlotAnimation ());
			}else{
				yield return null;
			}
		}

		/// <summary>
		/// Creates successTextObject, which FadeoutAnimationIter later fades and destroys, so this
		/// step must come before the fade-out.
		/// </summary>
		IEnumerator SuccessTextAnimationIter ()
		{
			successTextObject = SpawnSuccessText();
			Animation anim = successTextObject.GetComponent<Animation> ();
			Singleton<DeALAudio>.Instance.Play ("CharacterReinforceSE", "ReinforceSuccess_Huge");
			
			anim.Play("Fadein");
			while (anim.isPlaying) {
				yield return null;
			}
		}
		
		/// <summary>
		/// All four clips start together, and the loop waits until none is playing, so the step
		/// lasts as long as the longest clip.
		/// </summary>
		IEnumerator FadeoutAnimationIter ()
		{
			closeObject.SetActive(true);
			retsudenObject.SetActive(true);
			Animation animTraitBack = traitBackObject.GetComponent<Animation>();
			Animation animText = successTextObject.GetComponent<Animation>();
			Animation animClose = closeObject.GetComponent<Animation>();
			Animation animRetsuden = retsudenObject.GetComponent<Animation>();
			animTraitBack.Play("TraitBackFadeout");	
			animText.Play("Fadeout");	
			animClose.Play("CloseFadein");	
			animRetsuden.Play("RetsudenFadein");	
			
			while(animTraitBack.isPlaying || animText.isPlaying || animClose.isPlaying || animRetsuden.isPlaying )
			{				
				yield return null;
			}
			animTraitBack.gameObject.SetActive(false);
			Destroy (successTextObject);
		}

		IEnumerator LoadBank ()
		{
			Singleton<DeALAudio>.Instance.LoadBank ("CharacterReinforceSE");
			Singleton<DeALAudio>.Instance.LoadBank ("CommonEffortSE");
			// Polls once per frame until both banks report loaded, because the success sound is
			// later played from CharacterReinforceSE.
			while (!Singleton<DeALAudio>.Instance.IsBankLoaded ("CharacterReinforceSE")
				|| !Singleton<DeALAudio>.Instance.IsBankLoaded ("CommonEffortSE")) {
				yield return null;
			}
		}
		
		IEnumerator UnloadBank ()
		{
			Singleton<DeALAudio>.Instance.UnloadBank ("CharacterReinforceSE");
			Singleton<DeALAudio>.Instance.UnloadBank ("CommonEffortSE");
			yield break;
		}
		
		/// <summary>
		/// Loads the prefab from Resources on each call and hands it to AddChild under
		/// textEffectOffset.
		/// </summary>
		GameObject SpawnSuccessText ()
		{
			const string prefabPath = "Prefabs/CharacterDetail/InheritanceEffect/InheritanceSuccesText";
			GameObject origin = Resources.Load (prefabPath) as GameObject;

			return textEffectOffset.AddChild (origin);
		}
		
	}
}
