/*
 * Drives the notice panel shown at the end of a scenario: Awake hides every faded element,
 * Initialize fills characters, icon, text texture and splash colour from the model, and
 * StartAnimation runs a timed fade-in sequence. The sequence fades the panel and header, staggers
 * the characters, fades the icon, text and hope elements with a drum effect, then shows the tap
 * prompt and enables the next button. OnNextPhase blocks touches, plays the press animation and
 * raises EndAnimation once it finishes. Initialize must run before StartAnimation so the textures
 * and characters are set when they become visible.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.Model.ScenarioEnding;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;

namespace Landetix
{
	namespace GameComponent
	{
		namespace ScenarioEnding
		{
			public class NoticePanelController : GameBehaviour
			{
				/// <summary>
				/// Starts with an empty handler so it can be raised with no subscribers; raised
				/// only at the end of OnCloseIter.
				/// </summary>
				public event Action EndAnimation = () => {};

				[SerializeField]
				List<GameObject> characterObjects;
				[SerializeField]
				List<Animation> characterAnimations;

				[SerializeField]
				GameObject nextObject;

				[SerializeField]
				GameObject splashObject;
				[SerializeField]
				GameObject denBackObject;
				[SerializeField]
				GameObject denTextObject;
				[SerializeField]
				GameObject denText1Object;

				[SerializeField]
				GameObject tapObject;
				[SerializeField]
				GameObject hopeObject;

				[SerializeField]
				GameObject nextButtonObject;

				/// <summary>
				/// Seconds between the header fade-in finishing and the splash and characters
				/// starting.
				/// </summary>
				[SerializeField]
				float waitChara = 0.33333334f;
				/// <summary>
				/// Stagger between character fade-ins; the first character waits twice this value.
				/// </summary>
				[SerializeField]
				float deltaCharaFadein = 0.05f;
				/// <summary>
				/// Pause after the last character stagger before the icon, text and hope elements
				/// fade in.
				/// </summary>
				[SerializeField]
				float waitDenTime = 0.1f;

				void Awake()
				{
					// Everything that fades in later starts fully transparent so nothing flashes
					// before StartAnimation runs.
					nextObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;

					splashObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
					denBackObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
					denTextObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
					hopeObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;

					foreach(var anim in characterAnimations)
					{
						var color = anim.GetComponent<AnimatedColor>();
						// White with zero alpha keeps the tint neutral while hiding the character
						// until its Fadein clip raises the alpha.
						color.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
					}

					// The next button stays off until the sequence ends, so it cannot be pressed
					// mid-animation.
					nextButtonObject.SetActive(false);
					tapObject.SetActive(false);

				}

				public void Initialize(ScenarioEndingModel model)
				{
					var i = 0;
					// Characters are matched to model.CharacterList by position, so the list needs
					// at least as many entries as characterObjects or indexing throws.
					foreach(var characterObject in characterObjects)
					{
						var controller = characterObject.GetComponent<CharacterLoadController>();
						controller.Initialize(model.CharacterList[i]);
						++i;
					}

					// Icon and text textures are both chosen by NoticeWorldID, so one world ID
					// selects the pair.
					denBackObject.GetComponent<TextureLoadController>().Initialize(Path.ScenarioEnding.NoticeFamilyIconPath(model.NoticeWorldID));
					denText1Object.GetComponent<TextureLoadController>().Initialize(Path.ScenarioEnding.NoticeTextPath(model.NoticeWorldID));
					splashObject.GetComponent<UISprite>().color = model.NoticeColor;

					// Repeats the Awake reset so a panel reused after an earlier run starts with
					// the button hidden.
					nextButtonObject.SetActive(false);
				}

				public void StartAnimation()
				{
					StartCoroutine(StartAnimationIter());
				}

				IEnumerator StartAnimationIter()
				{
					var anim = GetComponent<Animation>();
					var animNext = nextObject.GetComponent<Animation>();

					var animSplash = splashObject.GetComponent<Animation>();
					var animDenBack = denBackObject.GetComponent<Animation>();
					var animDenText = denTextObject.GetComponent<Animation>();
					var animHope = hopeObject.GetComponent<Animation>();

					// Each Play is followed by a poll of isPlaying, so the next step waits a whole
					// frame loop until the clip is done.
					anim.Play("Fadein");
					while(anim.isPlaying)
					{ yield return 0; }

					animNext.Play("Fadein");
					while(animNext.isPlaying)
					{ yield return 0; }

					yield return new WaitForSeconds(waitChara);

					// The splash fade is not awaited; it runs alongside the character staggering
					// below.
					animSplash.Play("Fadein");

					var i = 0;
					// With the default 0.05 and three characters the waits are 0.1, 0.05 and 0.05,
					// so the last starts 0.15 s after the first and the loop ends after 0.2 s.
					foreach(var animChara in characterAnimations)
					{
						animChara.Play("Fadein");
						if(i==0)
						{ yield return new WaitForSeconds(deltaCharaFadein*2); }
						else
						{ yield return new WaitForSeconds(deltaCharaFadein); }
						++i;
					}
					yield return new WaitForSeconds(waitDenTime);

					animDenBack.Play("Fadein");
					animDenText.Play("Fadein");
					animHope.Play("Fadein");
					// Runs as its own coroutine so the drum sounds 0.1 s after the fade-ins start
					// without delaying this sequence.
					StartCoroutine(PlaySE("Common3DSE", "Drum2", 0.1f));

					foreach(var animChara in characterAnimations)
					{
						// Switches every character to its coloured clip at the same moment the
						// notice text appears.
						animChara.Play("Colored");
					}

					// Only the three notice elements are awaited; character clips may still be
					// running when the tap prompt appears.
					while(animDenBack.isPlaying || animDenText.isPlaying || animHope.isPlaying)
					{ yield return 0; }

					tapObject.SetActive(true);

					var tapAnim = tapObject.GetComponent<Animation>();
					tapAnim.Play("Fadein");
					while(tapAnim.isPlaying)
					{ yield return 0; }

					// Grow replaces Fadein once it finishes, and the next button becomes usable
					// only from this point.
					tapAnim.Play("Grow");
					nextButtonObject.SetActive(true);

					yield return 0;
				}

				IEnumerator OnCloseIter()
				{
					// The key identifies this guard so the matching Unguard below releases exactly
					// it.
					var TouchGuardKey = "ScenarioEnding.NoticePanelController.OnClose";
					TouchGuardManager.Guard(TouchGuardKey);

					var tapAnim = tapObject.GetComponent<Animation>();
					// Stops the looping Grow clip so PressButton starts from a clean state.
					tapAnim.Stop();

					DeALAudio.Instance.Play("CommonUISE", "Okay");
					tapAnim.Play("PressButton");

					// Hiding the button right away keeps a second press from starting another
					// close.
					nextButtonObject.SetActive(false);

					while(tapAnim.isPlaying)
					{ yield return 0; }

					// Touches stay blocked until the press animation ends, then listeners get
					// EndAnimation.
					TouchGuardManager.Unguard(TouchGuardKey);

					EndAnimation();

					yield return 0;
				}

				public void OnNextPhase()
				{
					// Entry point for the next button; starts the close sequence.
					StartCoroutine(OnCloseIter());
				}

				/// <summary>
				/// Delays a one-shot sound by delayTime seconds without blocking the caller's
				/// coroutine.
				/// </summary>
				IEnumerator PlaySE(string bankName, string eventName, float delayTime)
				{
					yield return new WaitForSeconds(delayTime);
					DeALAudio.Instance.Play(bankName, eventName);
					yield return 0;
				}

			}
		}
	}
}
