/*
 * Runs the victory result screen of a rank match. Awake hides every stage; the intro then plays
 * the win letters, the splash mask and one result panel in turn, and button presses move between
 * the result, ask-to-acquire and acquire panels. Initialize hands the model to the four panel
 * controllers and marks the screen so that Open, not Start, begins the intro; without Initialize,
 * Start runs the intro at once using the serialized isGeneral flag. Each transition coroutine
 * holds the shared touch guard key until it ends, so taps can't start a second transition midway.
 * Every exit goes through CloseAnimation, which fades out, reports a code through pushCloseButton
 * and destroys the object.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch.BattleResult
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using TeldaRel;
	using TeldaRel.Scene;
	using TeldaRel.DeAL;
	using Landetix.GameComponent;
	using Landetix.GameComponent.Common;
	using Landetix.GameComponent.Common.Sound;
	using Landetix.GameComponent.Common.UI;
	using Landetix.Library.Resource;
	using Landetix.Model.RankMatch;

	public class BattleResultWinController : GameBehaviour, IBackKeyAcceptable
	{
		/// <summary>
		/// Guard key shared by the intro and panel-switch coroutines; the close path uses its own
		/// key.
		/// </summary>
		private const string TouchGuardKey = "RankMatch.BattleResult.BattleResultWinController.StartAnimation";
		
		/// <summary>
		/// Set by Initialize; decides whether Start or Open begins the intro, so only one of them
		/// plays it.
		/// </summary>
		private bool bInitialize = false;

		[SerializeField] private GameObject backgroundObject;
		[SerializeField] private GameObject contentsObject;
		[SerializeField] private GameObject winObject;

		[SerializeField] private GameObject splashAObject;
		[SerializeField] private GameObject splashBObject;
		[SerializeField] private GameObject panelAObject;
		[SerializeField] private GameObject panelBObject;
		[SerializeField] private GameObject panelCObject;
		[SerializeField] private GameObject panelDObject;

		[SerializeField] private GameObject nextButtonsObject;
		[SerializeField] private GameObject closeButtonsObject;
		[SerializeField] private GameObject backMaskObject;

		[SerializeField] private RmcResultReplayButtonController replayButtonController;
		/// <summary>
		/// Seconds between starting the win-letter offset move and showing the result panel; the
		/// offset move is not awaited, so the two overlap.
		/// </summary>
		[SerializeField] private float waitFaeinPanel = 0.3f;

		[SerializeField]
		private GameObject effectOffsetObject;
		
		/// <summary>
		/// Chooses the general-victory panel (B) over the default panel (A); Init overwrites it
		/// from the model, so the Inspector value only matters when Initialize is never called.
		/// </summary>
		[SerializeField]
		private bool isGeneral;
		
		private BattleResultWinModel winModel;

		/// <summary>
		/// Receives the exit code after the close fade: 0 replay, 1 acquire, 2 next challenge. The
		/// empty default lets the call run with no listener attached.
		/// </summary>
		public Action<int> pushCloseButton = (e) => {};
		
		/// <summary>
		/// Must be called before Start runs for the screen to wait for Open; calling it later
		/// leaves the intro that Start already began.
		/// </summary>
		public void Initialize(BattleResultWinModel winModel, IResourceCache resourceCache, bool replayButtonEnabled)
		{
			this.bInitialize = true;

			this.winModel = winModel;
			this.Init(
				resourceCache
				);

			this.replayButtonController.Initialize(
				replayButtonEnabled
				);
		}
		
		/// <summary>
		/// Hides everything the intro reveals step by step, so nothing shows before the animation
		/// turns it on.
		/// </summary>
		void Awake()
		{
			this.winObject.SetActive(false);
			this.splashAObject.SetActive(false);
			this.splashBObject.SetActive(false);
			this.panelAObject.SetActive(false);
			this.panelBObject.SetActive(false);			
			this.panelCObject.SetActive(false);			
			this.panelDObject.SetActive(false);
			this.nextButtonsObject.SetActive(false);
			this.closeButtonsObject.SetActive(false);			
		}
		
		/// <summary>
		/// Only runs the intro when Initialize was not called before the first frame; otherwise
		/// Open starts it.
		/// </summary>
		void Start()
		{
			if (!bInitialize)
			{
				// Registers for back-key handling; CloseAnimation removes the entry again.
				HistoryManager.PushBackableElem(this);
				
				this.StartCoroutine(StartAnimation());
			}
			
		}

		public void Open()
		{
			// Does nothing unless Initialize ran.
			if (this.bInitialize)
			{
				HistoryManager.PushBackableElem(this);
				
				this.StartCoroutine(StartAnimation());
			}
		}

		/// <summary>
		/// The three callbacks map each exit button to the code passed to pushCloseButton.
		/// </summary>
		private void CallbackReplay()
		{
			this.pushCloseButton(0);
		}

		private void CallbackAcquire()
		{
			this.pushCloseButton(1);
		}

		private void CallbackNextChallenge()
		{
			this.pushCloseButton(2);
		}
		
		public void Replay()
		{			
			this.StartCoroutine(CloseAnimation(CallbackReplay));
		}		
		
		/// <summary>
		/// Copies the model's IsGeneral and hands the model to all four panels, so each has its
		/// data before it is activated; panels A and B also get the replay button they show and
		/// hide.
		/// </summary>
		private void Init(IResourceCache resourceCache)
		{
			this.isGeneral = this.winModel.IsGeneral;

			DefaultPanelController defaultPanelController = this.panelAObject.GetComponent<DefaultPanelController>();
			defaultPanelController.Initialize(
				winModel,
				resourceCache,
				this.replayButtonController
				);

			GeneralPanelController generalPanelController = this.panelBObject.GetComponent<GeneralPanelController>();
			generalPanelController.Initialize(
				winModel,
				this.replayButtonController
				);

			AskAcquirePanelController askAcquirePanelController = this.panelCObject.GetComponent<AskAcquirePanelController>();
			askAcquirePanelController.Initialize(
				winModel
				);

			AcquireOnlyPanelController acquireOnlyPanelController = this.panelDObject.GetComponent<AcquireOnlyPanelController>();
			acquireOnlyPanelController.Initialize(
				winModel
				);
		}

		/// <summary>
		/// Picks the intro for the kind of victory; both variants share the letters, splash and
		/// offset steps and differ only in which panel follows.
		/// </summary>
		private IEnumerator StartAnimation()
		{
			if (!this.isGeneral)
			{
				yield return this.StartCoroutine(this.StartAnimationDefault());
			}
			else
			{
				yield return this.StartCoroutine(this.StartAnimationGeneral());
			}
		}

		public void OnClickReplay()
		{
			Replay();
		}
				
		/// <summary>
		/// "No" on the next-challenge prompt swaps the result panel for the ask-to-acquire panel
		/// instead of closing.
		/// </summary>
		public void OnClickNextChallengeNo()
		{
			Debug.Log("BattleResultWinController::OnClickNextChallengeNo");
			this.StartCoroutine(SwitchToAskMode());
		}
		
		public void OnClickNextChallengeYes()
		{
			Debug.Log("BattleResultWinController::OnClickNextChallengeYes");
			this.StartCoroutine(CloseAnimation(CallbackNextChallenge));
		}
		
		/// <summary>
		/// Declining acquisition returns to the result panel.
		/// </summary>
		public void OnClickAcquireNo()
		{
			Debug.Log("BattleResultWinController::OnClickAcquireNo");
			this.StartCoroutine(SwitchToResultMode());
		}
		
		public void OnClickAcquireYes()
		{
			Debug.Log("BattleResultWinController::OnClickAcquireYes");
			this.StartCoroutine(SwitchAskToAcquire());
		}

		public void OnClickAcquireOnly()
		{
			Debug.Log("BattleResultWinController::OnClickAcquireOnly");
			this.StartCoroutine(CloseAnimation(CallbackAcquire));
		}

		public void OnClickAcquireGeneral()
		{
			Debug.Log("BattleResultWinController::OnClickAcquireGeneral");
			this.StartCoroutine(CloseAnimation(CallbackAcquire));
		}

		/// <summary>
		/// Order matters: letters first, then the splash mask fade-in, then the offset move
		/// alongside the waitFaeinPanel delay, and only then the panel and close buttons. Touch
		/// stays guarded throughout, so no button can be pressed mid-intro.
		/// </summary>
		private IEnumerator StartAnimationDefault()
		{
			TouchGuardManager.Guard(TouchGuardKey);
			Debug.Log ("BattleResultWinController::StartAnimation...Begin");
			
			DefaultPanelController PanelA = this.panelAObject.GetComponent<DefaultPanelController>();
			this.winObject.SetActive(true);

			DeALAudio.Instance.Play("WarField3DSE", "Win");

			yield return StartCoroutine(WinStartAnimation());
			yield return StartCoroutine(OpenSplashAnimation());

			StartCoroutine(WinOffsetAnimation());
			yield return new WaitForSeconds(this.waitFaeinPanel);

			this.panelAObject.SetActive(true);
			// Makes the panel root fully opaque; its score and next sections stay hidden until
			// PanelA.StartAnimation fades them in.
			this.panelAObject.GetComponent<AnimatedAlpha>().alpha = 1.0f;
			yield return StartCoroutine(PanelA.StartAnimation());
			this.closeButtonsObject.SetActive(true);
		
			TouchGuardManager.Unguard(TouchGuardKey);
			Debug.Log ("BattleResultWinController::StartAnimation...End");

			yield return 0;
		}

		private IEnumerator StartAnimationGeneral()
		{
			TouchGuardManager.Guard(TouchGuardKey);
			Debug.Log ("BattleResultWinController::StartAnimationGeneral...Begin");

			this.panelAObject.SetActive(true);
			GeneralPanelController PanelB = this.panelBObject.GetComponent<GeneralPanelController>();
			this.winObject.SetActive(true);

			DeALAudio.Instance.Play("WarField3DSE", "Win");
			
			yield return StartCoroutine(WinStartAnimation());
			yield return StartCoroutine(OpenSplashAnimation());

			StartCoroutine(WinOffsetAnimation());
			yield return new WaitForSeconds(this.waitFaeinPanel);

			this.panelBObject.SetActive(true);
			this.panelBObject.GetComponent<AnimatedAlpha>().alpha = 1.0f;
			yield return StartCoroutine(PanelB.StartAnimation());
			this.closeButtonsObject.SetActive(true);
			
			TouchGuardManager.Unguard(TouchGuardKey);
			Debug.Log ("BattleResultWinController::StartAnimationGeneral...End");

			yield return 0;
		}

		/// <summary>
		/// Waits for the replay button's show callback, checking once per frame; if the callback
		/// never fires, this coroutine never ends.
		/// </summary>
		private IEnumerator FadeinReplay()
		{
			bool isDone = false;
			this.replayButtonController.Show(()=>
			{
				isDone = true;
			});

			while (!isDone)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Same wait as FadeinReplay, for the hide callback.
		/// </summary>
		private IEnumerator FadeoutReplay()
		{
			bool isDone = false;
			this.replayButtonController.Hide(()=>
			{
				isDone = true;
			});
			
			while (!isDone)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Both panels stay active during the switch so A can fade out while C waits to open. A's
		/// fade and the replay hide run alongside the splash close, and all three finish before C
		/// opens; A is turned off only after C is fully shown.
		/// </summary>
		private IEnumerator SwitchToAskMode()
		{
			TouchGuardManager.Guard(TouchGuardKey);
			Debug.Log ("BattleResultWinController::SwitchToAskMode...Begin");

			this.panelAObject.SetActive(true);
			this.panelCObject.SetActive(true);

			DefaultPanelController PanelA = this.panelAObject.GetComponent<DefaultPanelController>();
			Coroutine coA = this.StartCoroutine(PanelA.CloseAnimation());
			Coroutine coReplay = this.StartCoroutine(this.FadeoutReplay());

			yield return StartCoroutine(CloseSplashAnimation());
			yield return coA;
			yield return coReplay;

			AskAcquirePanelController PanelC = this.panelCObject.GetComponent<AskAcquirePanelController>();
			yield return StartCoroutine(PanelC.OpenAnimation());
			
			this.panelAObject.SetActive(false);
			this.panelCObject.SetActive(true);
			
			Debug.Log ("BattleResultWinController::SwitchToAskMode...End");
			TouchGuardManager.Unguard(TouchGuardKey);

			yield return 0;
		}

		/// <summary>
		/// Reverse of SwitchToAskMode: C plays its "no" close first, then A, the replay button and
		/// the splash open together, and C is turned off at the end.
		/// </summary>
		private IEnumerator SwitchToResultMode()
		{
			TouchGuardManager.Guard(TouchGuardKey);
			Debug.Log ("BattleResultWinController::SwitchToResultMode...Begin");

			this.panelAObject.SetActive(true);
			this.panelCObject.SetActive(true);

			AskAcquirePanelController PanelC = this.panelCObject.GetComponent<AskAcquirePanelController>();
			yield return StartCoroutine(PanelC.CloseAnimationNo());

			DefaultPanelController PanelA = this.panelAObject.GetComponent<DefaultPanelController>();
			Coroutine coA = this.StartCoroutine(PanelA.OpenAnimation());
			Coroutine coReplay = this.StartCoroutine(this.FadeinReplay());
			yield return StartCoroutine(OpenSplashAnimation());
			yield return coA;
			yield return coReplay;

			this.panelCObject.SetActive(false);
			this.panelAObject.SetActive(true);
			
			Debug.Log ("BattleResultWinController::SwitchToResultMode...End");
			TouchGuardManager.Unguard(TouchGuardKey);

			yield return 0;
		}

		/// <summary>
		/// C plays its "yes" close, D opens, C is turned off, and D's own StartAnimation runs after
		/// that; the guard is held until D's animation ends.
		/// </summary>
		private IEnumerator SwitchAskToAcquire()
		{
			TouchGuardManager.Guard(TouchGuardKey);
			Debug.Log ("BattleResultWinController::SwitchAskToAcquire...Begin");
			
			this.panelCObject.SetActive(true);
			this.panelDObject.SetActive(true);
			
			AskAcquirePanelController PanelC = this.panelCObject.GetComponent<AskAcquirePanelController>();
			yield return StartCoroutine(PanelC.CloseAnimationYes());

			AcquireOnlyPanelController PanelD = this.panelDObject.GetComponent<AcquireOnlyPanelController>();
			Coroutine coD = this.StartCoroutine(PanelD.OpenAnimation());
			yield return coD;

			this.panelCObject.SetActive(false);
			this.panelDObject.SetActive(true);

			yield return StartCoroutine(PanelD.StartAnimation());

			Debug.Log ("BattleResultWinController::SwitchAskToAcquire...End");
			TouchGuardManager.Unguard(TouchGuardKey);

			yield return 0;
		}

		/// <summary>
		/// Steps the letter iterator by hand, one frame per MoveNext; whatever it yields is
		/// discarded, so a wait object it yields lasts a single frame, not its own duration.
		/// </summary>
		private IEnumerator WinStartAnimation()
		{
			WinLetterController winLetter = winObject.GetComponent<WinLetterController>();
			IEnumerator iter = winLetter.StartAnimation();

			while (iter.MoveNext()) yield return 0;

			yield return 0;
		}
		
		private IEnumerator WinOffsetAnimation()
		{			
			WinLetterController winLetter = winObject.GetComponent<WinLetterController>();
			IEnumerator iter = winLetter.OffsetAnimation();
			
			while (iter.MoveNext()) yield return 0;
			
			yield return 0;
		}

		/// <summary>
		/// Splash B is shown before the mask fades in; CloseSplashAnimation hides it only after the
		/// fade-out ends.
		/// </summary>
		private IEnumerator OpenSplashAnimation()
		{
			this.splashBObject.SetActive(true);
			
			Animation animMask = backMaskObject.GetComponent<Animation>();
			animMask.Play("Fadein");
			while (animMask.isPlaying) yield return 0;
		}

		private IEnumerator CloseSplashAnimation()
		{			
			Animation animMask = backMaskObject.GetComponent<Animation>();
			animMask.Play("Fadeout");
			while (animMask.isPlaying) yield return 0;
			
			this.splashBObject.SetActive(false);
		}
		
		/// <summary>
		/// Shared exit path: fades the contents and hides the replay button at the same time, waits
		/// for both plus one more frame, then reports through callback before releasing the guard
		/// and destroying the object.
		/// </summary>
		private IEnumerator CloseAnimation(Action callback)
		{
			TouchGuardManager.Guard("BattleResultWinController.Close");
			Debug.Log ("BattleResultWinController::CloseAnimation...Begin");
			DeALAudio.Instance.Play("CommonUISE", "Okay");
			// The buttons are hidden first so a second press can't start another close.
			this.closeButtonsObject.SetActive(false);

			Animation anim = this.contentsObject.GetComponent<Animation>();
			anim.Play("Fadeout");

			// Hide
			bool hasHidedReplayButton = false;
			this.replayButtonController.Hide(()=>
			{
				hasHidedReplayButton = true;
			});

			while (anim.isPlaying || !hasHidedReplayButton) yield return 0;
			
			yield return 0;
			
			// The callback runs before Destroy, so the listener gets the code while this screen
			// still exists.
			callback();

			TouchGuardManager.Unguard("BattleResultWinController.Close");
			HistoryManager.RemoveBackableElem(this);

			Debug.Log ("BattleResultWinController::CloseAnimation...End");
			Destroy(this.gameObject);

			yield return 0;
		}

		/// <summary>
		/// Waits delayedFrames frames before playing the sound; a zero or negative count plays it
		/// on the first step.
		/// </summary>
		private IEnumerator PlaySE(string bankName, string key, int delayedFrames)
		{
			int i = 0;
			while (i < delayedFrames)
			{
				yield return null;
				i++;
			}

			TeldaRel.Singleton<DeALAudio>.Instance.Play(
				bankName,
				key
			);
		}

		/// <summary>
		/// The back key on this screen asks whether to quit the application instead of leaving the
		/// result.
		/// </summary>
		public void Back()
		{
			AlertDialog.OpenQuitApplicationDialog();
		}
	}
}
