/*
 * Runs the loot panel of the war field result. It fades in and registers for the back key. It then
 * plays the battle loot reveal, and when that fires EndAnimation, the reward loot reveal. When
 * that one ends, it marks the shared SkipController as ended. The next button, the close button
 * and the back key all lead to OnNextPhase, which raises this panel's EndAnimation only when the
 * skip state is END.
 */
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarFieldResult;
using Landetix.Model.WarFieldResult;
using System;
using System.Collections;
using UnityEngine;


namespace Landetix.GameComponent.WarFieldResult
{
	public class LootsOpenController : GameBehaviour, IBackKeyAcceptable
	{
		[SerializeField]
		private BattleLootsController battleLootsController;

		[SerializeField]
		private RewardLootsController rewardLootsController;

		[SerializeField]
		private GameObject nextButton;

		[SerializeField]
		private float waitStartTime = 0.15f;

		public event Action EndAnimation = delegate
		{
		};

		private void Start()
		{
		}

		public void Initialize(WarFieldResultModel warFieldResultModel)
		{
			// Both child controllers get the same result model and the same SkipController, so one
			// skip speeds up both reveals.
			SkipController skipController = GetComponent<SkipController>();
			battleLootsController.Initialize(warFieldResultModel.LootsResultViewModel, skipController);
			rewardLootsController.Initialize(warFieldResultModel.LootsResultViewModel, skipController);
			nextButton.gameObject.SetActive(false);
			if (battleLootsController.CloseButton != null)
			{
				battleLootsController.CloseButton.onClick.Add(new EventDelegate(delegate
				{
					OnNextPhase();
				}));
			}
		}

		public void Back()
		{
			OnNextPhase();
		}

		public void StartAnimation()
		{
			StartCoroutine(StartAnimationIter());
		}

		public void Fadeout()
		{
			GetComponent<Animation>().Play("Fadeout");
		}

		public bool HasContents()
		{
			if (battleLootsController.HasContents())
			{
				return true;
			}
			if (rewardLootsController.HasContents())
			{
				return true;
			}
			return false;
		}

		private IEnumerator StartAnimationIter()
		{
			Animation anim = GetComponent<Animation>();
			anim.Play("Fadein");
			// Waits for the fade-in to finish before the panel accepts input.
			while (anim.isPlaying)
			{
				yield return 0;
			}
			nextButton.gameObject.SetActive(true);
			// Registered here and removed in OnNextPhase once the phase ends.
			HistoryManager.PushBackableElem(this);
			yield return new WaitForSeconds(waitStartTime);
			OnBattleLootsAnimation();
		}

		private void OnBattleLootsAnimation()
		{
			// Chains the reveals: battle loot ends, then reward loot starts, then the next button
			// activates.
			battleLootsController.EndAnimation += OnRewardLootsAnimation;
			battleLootsController.StartAnimation();
		}

		private void OnRewardLootsAnimation()
		{
			rewardLootsController.EndAnimation += OnActivateNextButton;
			rewardLootsController.StartAnimation();
		}

		private void OnActivateNextButton()
		{
			SkipController skipController = GetComponent<SkipController>();
			skipController.SetEnd();
			// Once both reveals finish, the next button is shown; from here the next button, the
			// close button or the back key ends the phase.
			nextButton.gameObject.SetActive(true);
		}

		public void OnNextPhase()
		{
			SkipController skipController = GetComponent<SkipController>();
			skipController.GoToNext();
			// Only an END state ends the phase. A SKIPPING state just writes a log and leaves the
			// panel as it is.
			if (skipController.GetState() == SkipState.SKIPPING)
			{
				Debug.Log("Skipping@Panel2");
			}
			else if (skipController.GetState() == SkipState.END)
			{
				Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay");
				Debug.Log("OnNextPhase@Panel2");
				nextButton.gameObject.SetActive(false);
				HistoryManager.RemoveBackableElem(this);
				EndAnimation();
			}
		}
	}
}
