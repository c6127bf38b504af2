/*
 * Runs the summary panel of a won battle: it fades in, then plays the honor, evaluation, resource
 * and loot panels one after another, each started from the previous panel's EndAnimation event.
 * All four panels get the SkipController on this GameObject, so pressing the next button or the
 * back key during their animations puts that shared controller into its skipping state. Once the
 * loot panel finishes, the state is set to END, and the next press plays a confirm sound, hides
 * the button, unregisters from back-key handling and raises EndAnimation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.Common.Sound;

using Landetix.Dao.MasterData;
using TeldaRel.Scene;

namespace Landetix.GameComponent.WarFieldResult
{
	public class SummaryController : GameBehaviour, IBackKeyAcceptable {
		
		public event System.Action EndAnimation = () => {;};

		[SerializeField]
		private BackgroundController backController;
		[SerializeField]
		private WinLetterController winController;
		[SerializeField]
		private GameObject titleObject;
		[SerializeField]
		private HonorPanelController honorController;
		[SerializeField]
		private EvalPanelController evalController;
		[SerializeField]
		private ResourcePanelController resourceController;
		[SerializeField]
		private LootsSummaryController lootsController;

		[SerializeField]
		private GameObject nextButton;

		void Start()
		{
		}

		public void Initialize(WarFieldResultModel warFieldResultModel)
		{
			SkipController skipController = GetComponent<SkipController>();
			honorController.Initialize(warFieldResultModel.HonorResultModel, skipController);
			evalController.Initialize(warFieldResultModel.EvalResultModel, skipController);
			resourceController.Initialize(warFieldResultModel.EvalResultModel, warFieldResultModel.MoneyResultModel, warFieldResultModel.MaterialResultModel, skipController);
 			lootsController.Initialize(warFieldResultModel.LootsResultViewModel, skipController);
 			// Hidden until the fade-in finishes in StartAnimationIter.
 			nextButton.gameObject.SetActive(false);
		}

		#region IBackKeyAcceptable

		/// <summary>
		/// The back key behaves exactly like the next button.
		/// </summary>
		public void Back() {
			OnNextPhase();
		}

		#endregion

		public void StartAnimation()
		{
			StartCoroutine(StartAnimationIter());
		}

		public void Fadeout()
		{
			winController.Fadeout();
			titleObject.GetComponent<Animation>().Play("Fadeout");
			Animation anim = GetComponent<Animation>();
			anim.Play("Fadeout");
		}

		public void FadeoutRankup()
		{
			winController.FadeoutRankup();
			titleObject.GetComponent<Animation>().Play("FadeoutRankup");
			Animation anim = GetComponent<Animation>();
			anim.Play("FadeoutRankup");
		}

		public void FadeinRankup()
		{
			winController.FadeinRankup();
			titleObject.SetActive(true);
			titleObject.GetComponent<UIWidget>().alpha = 0.01f;
			titleObject.GetComponent<Animation>().Play("FadeinRankup");

			Animation anim = GetComponent<Animation>();
			anim.Play("FadeinRankup");
		}
		
		private IEnumerator StartAnimationIter()
		{
			Animation anim = GetComponent<Animation>();
			anim.Play("Fadein");
			while (anim.isPlaying)
			{
				yield return null;
			}

			// Pushed to HistoryManager only after the fade-in, and removed again in OnNextPhase
			// once the summary ends.
			nextButton.gameObject.SetActive(true);
			HistoryManager.PushBackableElem(this);

			OnStartHonor();
		}

		#region Honor

		private void OnStartHonor()
		{
			// Each panel's end event starts the next one; the chain ends in OnActivateNextButton.
			honorController.EndAnimation += this.OnStartEval;
			honorController.StartAnimation();
		}

		#endregion

		#region Eval

		private void OnStartEval()
		{
			evalController.EndAnimation += this.OnStartResource;
			evalController.StartAnimation();
		}

		#endregion

		#region Resource

		private void OnStartResource()
		{
			resourceController.EndAnimation += this.OnStartLoots;
			resourceController.StartAnimation();
		}

		#endregion


		#region Loots

		private void OnStartLoots()
		{
			lootsController.EndAnimation += this.OnActivateNextButton;
			lootsController.StartAnimation();
		}

		#endregion

		#region OnEnd

		/// <summary>
		/// Setting END here means the next press of the button leaves the summary instead of
		/// skipping.
		/// </summary>
		private void OnActivateNextButton()
		{
			SkipController skipController = GetComponent<SkipController>();
			skipController.SetEnd();
			nextButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// The first press during the animations only sets SKIPPING and logs; further presses
		/// before the end keep skipping, and a press after SetEnd finishes the summary.
		/// </summary>
		public void OnNextPhase()
		{
			SkipController skipController = GetComponent<SkipController>();
			skipController.GoToNext();
			if (skipController.GetState() == SkipState.SKIPPING)
			{
				Debug.Log("Skipping@Panel1");
			}
			else if (skipController.GetState() == SkipState.END)
			{
				Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay");
				Debug.Log("OnNextPhase@Panel1");
				nextButton.gameObject.SetActive(false);
				
				HistoryManager.RemoveBackableElem(this);
				
				EndAnimation();
			}
		}

		#endregion
	}

}
