/*
 * Runs the scenario ending screen: it loads sound banks, waits for them, then plays the scroll
 * panel and, if the model has a notice, the notice panel, before fading out and raising
 * pushNextButton. Panels are chained through their EndAnimation events, so each one's completion
 * starts the next step. The hardware back key is guarded from the start of ShowIter until
 * OnCloseIter finishes. Initialize is expected before Start; if it was skipped, Start loads the
 * common banks and shows the screen using inspector values.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.ScenarioEnding;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;

namespace Landetix
{
	namespace GameComponent
	{
		namespace ScenarioEnding
		{
			public class ScenarioEndingController : GameBehaviour
			{
				/// <summary>
				/// Shared by GuardBackKey in ShowIter and UnguardBackKey in OnCloseIter, which must
				/// match to release the guard.
				/// </summary>
				const string TouchGuardKey = "ScenarioEnding.ScenarioiEndingController.BackKey";

				/// <summary>
				/// Occurs when invoke pushNextBotton.
				/// </summary>
				public event Action pushNextButton = () => {};

				[SerializeField]
				ScrollPanelController scrollPanel;
				[SerializeField]
				NoticePanelController noticePanel;
				[SerializeField]
				NarrationController narrationController;

				[SerializeField]
				GameObject fadeObject;

				[SerializeField]
				float waitFirstTime = 1.0f;

				/// <summary>
				/// Inspector default, overwritten by model.HasNotice in Initialize.
				/// </summary>
				[SerializeField]
				bool has_notice = true;
				/// <summary>
				/// When set, ShowIter skips the scroll panel and starts on the notice panel.
				/// </summary>
				[SerializeField]
				bool is_goto_notice;

				string BGMBankName;
				bool is_initialized = false;

				void Start()
				{
					// Only runs when Initialize has not been called first, so Start does not show
					// the screen a second time after an external Initialize.
					if(!is_initialized) {
						LoadBank();
						Show();
					}
				}

				public void Initialize(ScenarioEndingModel model)
				{
					BGMBankName = model.BGMBankName;
					// BGMBankName is assigned first so LoadBank includes the scenario's music
					// bank.
					LoadBank();

					scrollPanel.Initialize(model);
					noticePanel.Initialize(model);
					narrationController.Initialize(model.ID);

					has_notice = model.HasNotice;

					// Makes ShowIter wait for banks and narration, and keeps Start from running
					// its fallback path.
					is_initialized = true;
				}

				public void Show()
				{
					StartCoroutine(ShowIter());
				}

				IEnumerator ShowIter()
				{
					TouchGuardManager.GuardBackKey(TouchGuardKey);

					yield return new WaitForSeconds(waitFirstTime);

					// Bank waits only apply after Initialize; the uninitialized path proceeds
					// straight to the panels.
					if(is_initialized)
					{
						while(!DeALAudio.Instance.IsBankLoaded("CommonUISE"))
						{ yield return 0; }
						while(!DeALAudio.Instance.IsBankLoaded("Common3DSE"))
						{ yield return 0; }
						if(!string.IsNullOrEmpty(BGMBankName))
						{
							// An empty or null BGM bank name means no music bank is awaited.
							while(!DeALAudio.Instance.IsBankLoaded(BGMBankName))
							{ yield return 0; }
						}

						yield return StartCoroutine(narrationController.WaitLoadBank());
					}

					if(!is_goto_notice)
					{ ShowScrollPanel(); }
					else
					{ ShowNoticePanel(); }


					yield return 0;

				}

				void ShowScrollPanel()
				{
					// Scroll end goes to the notice panel when there is a notice, otherwise
					// straight to the closing fade.
					if(has_notice)
					{ scrollPanel.EndAnimation += ShowNoticePanel; }
					else
					{ scrollPanel.EndAnimation += GoToNext; }
					scrollPanel.StartAnimation();
				}

				void ShowNoticePanel()
				{
					noticePanel.EndAnimation += GoToNext;
					noticePanel.StartAnimation();
				}

				public void GoToNext()
				{
					StartCoroutine(OnCloseIter());
				}

				IEnumerator OnCloseIter()
				{
					// The fade-out finishes before pushNextButton is raised so listeners take over
					// on a covered screen.
					var animFade = fadeObject.GetComponent<Animation>();
					animFade.Play("Fadeout");
					while(animFade.isPlaying)
					{ yield return 0; }

					pushNextButton();

					// Banks are released only after listeners have run, then the back key is
					// released.
					UnloadBank();
					TouchGuardManager.UnguardBackKey(TouchGuardKey);
				}

				void LoadBank()
				{
					DeALAudio.Instance.LoadBank("CommonUISE");
					DeALAudio.Instance.LoadBank("Common3DSE");
					if(!string.IsNullOrEmpty(BGMBankName))
					{ DeALAudio.Instance.LoadBank(BGMBankName); }
				}

				void UnloadBank()
				{
					narrationController.UnLoadBank();

					DeALAudio.Instance.UnloadBank("CommonUISE");
					DeALAudio.Instance.UnloadBank("CommonNormalBGM");
					if(!string.IsNullOrEmpty(BGMBankName))
					{ DeALAudio.Instance.UnloadBank(BGMBankName); }
				}

			}
		}
	}
}
