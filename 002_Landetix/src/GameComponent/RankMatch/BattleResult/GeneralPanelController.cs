/*
 * Drives the win-result score panel. Initialize seeds three digit counters and the bonus list from
 * the win model. StartAnimation, run as a coroutine after Initialize, fades the panel in and plays
 * each bonus row while rolling the running total. It then reveals the final score and waits for
 * the replay button before enabling the next button. OpenAnimation and CloseAnimation fade the
 * whole panel in and out, and each wait polls Animation.isPlaying one frame at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;
using TeldaRel;

namespace Landetix.GameComponent.RankMatch.BattleResult {
	public class GeneralPanelController : GameBehaviour {
		[SerializeField] private GameObject ScorePanelObject;
		[SerializeField] private PointLetterController totalScorePointLetterController;
		[SerializeField] private PointLetterController finalScorePointLetterController;
		[SerializeField] private PointLetterController growScorePointLetterController;
		[SerializeField] private BonusListController bonusListController;
		[SerializeField] private GameObject nextButtonObject;

		private RmcResultReplayButtonController replayButtonController;

		[SerializeField] private float diffCountTime = 0.33333334f;

		/// <summary>
		/// Hides the score panel, final score and next button before the first frame, so nothing
		/// shows before StartAnimation runs.
		/// </summary>
		private void Awake() {
			ScorePanelObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			finalScorePointLetterController.GetComponent<AnimatedAlpha>().alpha = 0.0f;

			nextButtonObject.SetActive(false);
		}

		/// <summary>
		/// Must run before StartAnimation, which needs replayButtonController and the seeded
		/// numbers. The running total starts at CurrentPoint, while the final and grow counters
		/// already hold TotalWon.
		/// </summary>
		public void Initialize(BattleResultWinModel winModel, RmcResultReplayButtonController replayButtonController) {
			this.replayButtonController = replayButtonController;

			totalScorePointLetterController.Initialize(winModel.CurrentPoint);
			finalScorePointLetterController.Initialize(winModel.TotalWon);
			growScorePointLetterController.Initialize(winModel.TotalWon);
			bonusListController.Initialize(winModel);
		}

		public IEnumerator StartAnimation() {
			ScorePanelObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			finalScorePointLetterController.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			growScorePointLetterController.GetComponent<AnimatedAlpha>().alpha = 0.0f;

			Animation animScorePanel = ScorePanelObject.GetComponent<Animation>();
			animScorePanel.Play("Fadein");
			while (animScorePanel.isPlaying) {
				yield return 0;
			}

			// Running total, advanced by each bonus except the last. Example: a start of 120 with
			// bonuses 30, 50 and 20 rolls 120 to 150, then 150 to 200. The last bonus reveals the
			// final counter, already set to TotalWon, instead of rolling. With no bonuses the loop
			// is skipped and the final counter stays hidden.
			int nTotalCount = totalScorePointLetterController.Number;

			int nBonusCount = bonusListController.BonusCount;
			for (int i = 0; i < nBonusCount; ++i) {
				int ToCount = nTotalCount + bonusListController.GetBonusPoint(i);

				// Each bonus row animates alongside the counter and is not waited on.
				StartCoroutine(bonusListController.StartAnimation(i));

				if (i != nBonusCount - 1) {
					DeALAudio.Instance.Play("Common3DSE", "Drum1", null);
	
					yield return StartCoroutine(totalScorePointLetterController.AnimateExchange(ToCount));
				}
				else {
					Animation animFinalScore = finalScorePointLetterController.GetComponent<Animation>();
					animFinalScore.Play("ZoomIn");
					while (animFinalScore.isPlaying) {
						yield return 0;
					}

					totalScorePointLetterController.GetComponent<AnimatedAlpha>().alpha = 0.0f;

					Animation animGrowScore = growScorePointLetterController.GetComponent<Animation>();
					animGrowScore.Play("Grow");

					DeALAudio.Instance.Play("Common3DSE", "Drum2", null);

					animScorePanel.Play("Shake");
					while (animScorePanel.isPlaying || animGrowScore.isPlaying) {
						yield return 0;
					}
				}
				
				nTotalCount = ToCount;

				yield return new WaitForSeconds(diffCountTime);
			}

			bool hasShownReplayButton = false;
			// Show calls back at once when the replay button is disabled, so this wait also ends
			// in that case.
			replayButtonController.Show(() => {
				hasShownReplayButton = true;
			});
			while (!hasShownReplayButton) {
				yield return 0;
			}

			nextButtonObject.SetActive(true);
			yield return 0;
		}

		public IEnumerator OpenAnimation() {
			Animation anim = GetComponent<Animation>();

			anim.Play("Fadein");
			while (anim.isPlaying) {
				yield return 0;
			}

			yield return 0;
		}

		public IEnumerator CloseAnimation() {
			Animation anim = GetComponent<Animation>();

			anim.Play("Fadeout");
			while (anim.isPlaying) {
				yield return 0;
			}

			yield return 0;
		}
	}
}
