/*
 * Runs the ending's scrolling text panel: it starts the scenario music, waits for narration, then
 * advances a progress value t from 0 to 1 each frame, mapping it through a curve to scroll the
 * background and text and driving narration with t. Holding the drag button multiplies speed and
 * stops narration; releasing restores both. After the scroll, a short wait, and a finishing
 * animation with a drum, the tap prompt and next button appear, and OnNextPhase fades the music
 * and panel out before raising EndAnimation. Initialize must precede StartAnimation so text,
 * speed, map range and music names are set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;
using Landetix.Model.ScenarioEnding;
using Landetix.GameComponent.Common.UI;

using TeldaRel.DeAL;


namespace Landetix
{
	namespace GameComponent
	{
		namespace ScenarioEnding
		{
			public class ScrollPanelController : GameBehaviour
			{
				public event Action EndAnimation = () => {};

				[SerializeField]
				UILabel textLabel;
				[SerializeField]
				UILabel shadowLabel;
				[SerializeField]
				GameObject fadeObject;
				[SerializeField]
				GameObject kanObject;
				[SerializeField]
				GameObject denObject;
				[SerializeField]
				GameObject tapObject;

				[SerializeField]
				MapController mapController;

				[SerializeField]
				ScrollController backgroundScroll;
				[SerializeField]
				ScrollController textScroll;

				[SerializeField]
				NarrationController narrationController;

				[SerializeField]
				GameObject dragButtonObject;

				[SerializeField]
				GameObject nextButtonObject;

				/// <summary>
				/// Scales scroll speed together with the model's ScrollSpeed in GetScrollSpeed.
				/// </summary>
				[SerializeField]
				public float deltaY = 1.0f;
				[SerializeField]
				float waitFinish = 1.0f;
				/// <summary>
				/// Speed factor while the drag button is held, limited to 1 to 32 in the inspector.
				/// </summary>
				[Range(1.0f, 32.0f)]
				[SerializeField]
				float speedMulOnTouch = 14.0f;
				/// <summary>
				/// Maps linear progress t to scroll rate for both scroll controllers.
				/// </summary>
				[SerializeField]
				AnimationCurve lastCurve = new AnimationCurve();

				[SerializeField]
				float fadeTimeBGM = 0.5f;

				/// <summary>
				/// Set and cleared by the drag button's touch and release callbacks; read every
				/// frame by ScrollAnimationIter.
				/// </summary>
				bool bTouching;
				float scrollSpeed = 1.0f;
				float speedMul = 1.0f;

				/// <summary>
				/// Handle to the playing music so OnCloseIter can fade it; null when no music was
				/// started.
				/// </summary>
				AudioEvent ae;

				string BGMBankName;
				string BGMEventName;

				void Awake()
				{
					var button = dragButtonObject.GetComponent<UITouchEventHandler>();
					// Subscribed once in Awake, so touch tracking works for the panel's whole
					// life.
					button.OnTouchAction += OnTouch;
					button.OnReleaseAction += OnRelease;

					backgroundScroll.rate = 0.0f;
					textScroll.rate = 0.0f;

					textLabel.gameObject.SetActive(false);

					kanObject.SetActive(false);
					tapObject.SetActive(false);
				}

				public void Initialize(ScenarioEndingModel model)
				{
					BGMBankName = model.BGMBankName;
					BGMEventName = model.BGMEventName;

					textLabel.text = model.Description;
					shadowLabel.text = model.Description;

					scrollSpeed = model.ScrollSpeed;

					// Unlock text texture is chosen by WorldID.
					denObject.GetComponent<TextureLoadController>().Initialize(Path.ScenarioEnding.UnlockTextPath(model.WorldID));

					narrationController.Initialize(model.ID);

					// Map start and end become the background scroller's endpoints; the text
					// scroller keeps its own configured endpoints.
					backgroundScroll.Initialize(new Vector3(model.MapStartX, model.MapStartY, 0.0f), new Vector3(model.MapEndX, model.MapEndY, 0.0f));
					mapController.Initialize(model);

					nextButtonObject.SetActive(false);
					dragButtonObject.SetActive(false);
				}

				public void StartAnimation()
				{
					StartCoroutine(StartAnimationIter());
				}

				IEnumerator StartAnimationIter()
				{
					nextButtonObject.SetActive(false);
					dragButtonObject.SetActive(true);

					// Both names are needed to play music; if either is empty ae stays null and
					// closing skips the fade.
					if(!string.IsNullOrEmpty(BGMBankName) && !string.IsNullOrEmpty(BGMEventName))
					{ ae = DeALAudio.Instance.Play(BGMBankName, BGMEventName); }

					// Text and fade start only after narration's bank is ready, so the first
					// Play(t) has audio available.
					yield return StartCoroutine(narrationController.WaitLoadBank());

					textLabel.gameObject.SetActive(true);
					fadeObject.GetComponent<Animation>().Play("Fadein");

					yield return StartCoroutine(ScrollAnimationIter());

					yield return new WaitForSeconds(waitFinish);

					yield return StartCoroutine(FinishAnimationIter());

					yield return 0;
				}

				IEnumerator ScrollAnimationIter()
				{
					var t = 0.0f;

					yield return 0;

					// Progress accumulates per frame; the loop ends on the first frame t reaches 1
					// or more, which may overshoot.
					while(t < 1.0f)
					{
						t += GetScrollSpeed();

						if(!bTouching)
						{
							// Narration receives the current progress so it can follow the scroll;
							// holding the button stops it instead.
							narrationController.Play(t);
						}
						else
						{
							narrationController.Stop();
						}

						var rate = GetRate(t);
						backgroundScroll.rate = rate;
						textScroll.rate = rate;

						yield return 0;
					}

					// Pins both scrollers to the end since the last frame's rate came from an
					// overshot t through the curve.
					backgroundScroll.rate = 1.0f;
					textScroll.rate = 1.0f;

					yield return 0;
				}

				IEnumerator FinishAnimationIter()
				{
					kanObject.SetActive(true);

					var kanAnim = kanObject.GetComponent<Animation>();
					kanAnim.Play("Fadein");

					// Runs beside the awaited Kan fade so the drum sounds 0.1 s in without
					// delaying it.
					StartCoroutine(PlaySE("Common3DSE", "Drum1", 0.1f));

					while(kanAnim.isPlaying)
					{ yield return 0; }

					tapObject.SetActive(true);

					var tapAnim = tapObject.GetComponent<Animation>();
					tapAnim.Play("Fadein");
					while(tapAnim.isPlaying)
					{ yield return 0; }

					// The next button is enabled only when the tap prompt has fully faded in.
					tapAnim.Play("Grow");
					nextButtonObject.SetActive(true);

					yield return 0;
				}

				void OnTouch(UITouchEventHandler.EventParameter param)
				{
					// Speed-up and narration stop take effect on the next ScrollAnimationIter
					// frame.
					speedMul = speedMulOnTouch;
					bTouching = true;
				}

				void OnRelease(UITouchEventHandler.EventParameter param)
				{
					speedMul = 1.0f;
					bTouching = false;
				}

				/// <summary>
				/// Per-frame progress step = speedMul × scrollSpeed × deltaY × fixedDeltaTime ×
				/// deltaTime. Example: ScrollSpeed 2, deltaY 1, fixedDeltaTime 0.02 and a 1/60 s
				/// frame give about 0.00067 per frame, roughly 25 s to finish; holding at ×14 gives
				/// about 0.0093.
				/// </summary>
				float GetScrollSpeed()
				{
					var unityDeltaTime = Time.deltaTime;
					var realDeltaTime = scrollSpeed * deltaY;
					var deltaTime = realDeltaTime * Time.fixedDeltaTime;
					var adjust = deltaTime * unityDeltaTime;

					return speedMul * adjust;
				}

				float GetRate(float t)
				{
					// With no curve, progress maps to rate linearly.
					if(lastCurve == null)
					{ return t; }

					var rate = lastCurve.Evaluate(t);
					return rate;
				}

				IEnumerator OnCloseIter()
				{
					// Key pairs this Guard with the Unguard after the panel fade-out.
					var TouchGuardKey = "CenarioEnding.ScrollPanelController.OnClose";
					TouchGuardManager.Guard(TouchGuardKey);

					var tapAnim = tapObject.GetComponent<Animation>();
					// Stops the looping Grow clip so PressButton plays from the start.
					tapAnim.Stop();

					DeALAudio.Instance.Play("CommonUISE", "Okay");
					tapAnim.Play("PressButton");

					nextButtonObject.SetActive(false);
					// Both buttons are hidden so no further scroll touches or presses happen
					// during the close.
					dragButtonObject.SetActive(false);

					if(ae != null)
					{
						ae.Stop(fadeTimeBGM);
						// Cleared after stopping so a later close does not stop the same event
						// again.
						ae = null;
					}

					while(tapAnim.isPlaying)
					{ yield return 0; }

					// The panel's own fade-out follows the press animation, and listeners are told
					// only after both finish.
					var anim = GetComponent<Animation>();
					anim.Play("Fadeout");
					while(anim.isPlaying)
					{ yield return 0; }

					TouchGuardManager.Unguard(TouchGuardKey);

					EndAnimation();

					yield return 0;
				}

				/// <summary>
				/// Delays a one-shot sound by delayTime seconds without holding up the calling
				/// coroutine.
				/// </summary>
				IEnumerator PlaySE(string bankName, string eventName, float delayTime)
				{
					yield return new WaitForSeconds(delayTime);
					DeALAudio.Instance.Play(bankName, eventName);
					yield return 0;
				}

				public void OnNextPhase()
				{
					StartCoroutine(OnCloseIter());
				}
			}
		}
	}
}
