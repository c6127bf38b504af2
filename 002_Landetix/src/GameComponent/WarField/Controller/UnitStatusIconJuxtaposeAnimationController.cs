/*
 * Plays the battle-start sound and pulls this unit's status icon and an opposing one together
 * until they sit edge to edge around their midpoint, with a flash on both. Each iTween ValueTo,
 * hosted on this unit's icon, only moves a progress value from 0 to 1; position functions handed
 * to each controller's StopStatusIconFollowingBody blend start and target by that progress. The
 * self icon moves in one stage, while the other icon goes past its mark, comes back as the flashes
 * rise, is then fixed and the flashes fade. The callback fires when the icons settle; the
 * coroutine ends after the fade.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
	public class UnitStatusIconJuxtaposeAnimationController : GameBehaviour
	{
		public void Play(UnitController unitController, UnitStatusCollisionController otherController, Action callback)
		{
			this.StartCoroutine(PlayRoutine(unitController, otherController, callback));
		}
		
		private IEnumerator PlayRoutine(UnitController unitController, UnitStatusCollisionController otherController, Action callback)
		{
			TeldaRel.Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.Play("WarField3DSE", "BattleStartAnimation", null);
			
			GameObject statusIconGameObject = unitController.StatusIcon;
			Vector3 selfBodyScreenPos = unitController.ScreenPosition;
			Vector3 otherBodyScreenPos = otherController.BodyScreenPosition;
			
			float selfRadius = unitController.StatusIconFrameWidth * 0.5f;
			float otherRadius = otherController.StatusIconFrameWidth * 0.5f;
			
			int direction = 1;
			// Direction is -1 when this unit stands left of the other on screen, otherwise 1; it
			// decides which side of the meeting point each icon ends on.
			if (selfBodyScreenPos.x < otherBodyScreenPos.x)
			{
				direction = -1;
			}
			
			Vector3 initialSelfLocalPos = unitController.GetRegularStatusLocalPosition();
			Vector3 initialOtherLocalPos = otherController.GetRegularStatusLocalPosition();
			
			Vector3 midLocalPos = (initialSelfLocalPos + initialOtherLocalPos) * 0.5f;
			// With self at x 100 and other at 0, the midpoint is 50 and offsetX is 50, measured
			// from the other icon.
			float offsetX = midLocalPos.x - initialOtherLocalPos.x;
			
			// Each tween stage lasts 0.4 / 3 / 2 ≈ 0.067 seconds.
			float duration = 0.4f / 3f / 2f;
			
			// first animation
			float selfLocalPosProgress = 0f;
			Action<float> onUpdateSelfPos = (val) =>
			{
				selfLocalPosProgress = val;
			
				unitController.UpdatePosition();
			};
			
			iTween.ValueTo(statusIconGameObject, iTween.Hash(
				 "from", 0.0f
				,"to", 1.0f
				,"easetype",iTween.EaseType.easeOutSine
				,"time", duration
				,"onupdate",onUpdateSelfPos
			));
			
			Func<Vector3> calcSelfLocalPos = () =>
			{
				Vector3 pos = otherController.GetRegularStatusLocalPosition();
				Vector3 newSelfLocalPos = pos;
				// Target is the meeting point plus this icon's half width on its own side: with
				// radius 20 and direction 1, x = 0 + 50 + 20 = 70, so its near edge sits at 50; z
				// keeps its start value.
				newSelfLocalPos.x += offsetX + direction * selfRadius;
				
				newSelfLocalPos.z = initialSelfLocalPos.z;
				
				return initialSelfLocalPos * (1.0f - selfLocalPosProgress) + newSelfLocalPos * selfLocalPosProgress;
			};
			
			Func<Vector3> calcOtherLocalPos = null;
			
			float otherLocalPosProgress = 0f;
			
			Action<float> onUpdateOtherPos = (val) =>
			{
				otherLocalPosProgress = val;
			
				otherController.UpdatePosition();
			};
			
			bool otherCompleted = false;
			
			// Runs when the other icon's first stage ends: the overshoot point becomes the new
			// start, progress restarts at 0, and a second tween carries the icon to its final spot
			// while both flashes rise to alpha 0.4.
			Action onCompleteOtherPos = () =>
			{
				initialOtherLocalPos = otherController.GetRegularStatusLocalPosition();
				// Recomputed from the other icon's current regular position, so the second stage
				// starts where the first one ended.
				initialOtherLocalPos.x += offsetX - direction * otherRadius * 1.4f;
				
				// Both icons need a Content/Flash child.
				GameObject selfGO = unitController.StatusIcon.transform.FindChild("Content/Flash").gameObject;
				GameObject otherGO = otherController.StatusIcon.transform.FindChild("Content/Flash").gameObject;
				
				otherLocalPosProgress = 0f;
			
				// Reassigned before the second tween is built, so that tween gets the
				// flash-raising handler while the first keeps the plain one.
				onUpdateOtherPos = (val) =>
				{
					otherLocalPosProgress = val;
				
					otherController.UpdatePosition();
					
					float value = val * 0.4f;
					TweenAlpha.Begin(selfGO, 0f, value);
					TweenAlpha.Begin(otherGO, 0f, value);
				};
				
				Action onComplete = () =>
				{
					// Final fixed position: 0 + 50 - 20 = 30, so the other icon's edge meets this
					// one's at 50.
					calcOtherLocalPos = () =>
					{
						Vector3 pos = otherController.GetRegularStatusLocalPosition();
						Vector3 newOtherLocalPos = pos;
						newOtherLocalPos.x += offsetX - direction * otherRadius;
						return newOtherLocalPos;
					};
					
					otherController.StopStatusIconFollowingBody(calcOtherLocalPos);
					
					float tweenDuration = 0.2f;
					TweenAlpha selfAlphaTween = TweenAlpha.Begin(selfGO, tweenDuration, 0.0f);
					TweenAlpha.Begin(otherGO, tweenDuration, 0.0f);
					// Only the fade of this unit's flash ends the coroutine.
					EventDelegate.Set(selfAlphaTween.onFinished, () =>
					{
						otherCompleted = true;
					});
					
					// The caller is notified as soon as the icons settle, before the flashes
					// finish fading.
					if (callback != null)
					{
						callback();
					}
				};
				
				iTween.ValueTo(statusIconGameObject, iTween.Hash(
					 "from", 0.0f
					,"to", 1.0f
					,"easetype",iTween.EaseType.easeInSine
					,"time", duration
					,"onupdate",onUpdateOtherPos
					,"oncomplete", onComplete
				));
				
				calcOtherLocalPos = () =>
				{
					Vector3 pos = otherController.GetRegularStatusLocalPosition();
					Vector3 newOtherLocalPos = pos;
					newOtherLocalPos.x += offsetX - direction * otherRadius;
					
					return initialOtherLocalPos * (1.0f - otherLocalPosProgress) + newOtherLocalPos * otherLocalPosProgress;
				};
				
				otherController.StopStatusIconFollowingBody(calcOtherLocalPos);
			};
			
			iTween.ValueTo(statusIconGameObject, iTween.Hash(
				 "from", 0.0f
				,"to", 1.0f
				,"easetype",iTween.EaseType.easeOutSine
				,"time", duration
				,"onupdate",onUpdateOtherPos
				,"oncomplete",onCompleteOtherPos
			));
			
			// The first stage aims 1.4 half widths past the meeting point: 0 + 50 - 20 * 1.4 = 22
			// in the example.
			calcOtherLocalPos = () =>
			{
				Vector3 pos = otherController.GetRegularStatusLocalPosition();
				Vector3 newOtherLocalPos = pos;
				newOtherLocalPos.x += offsetX - direction * otherRadius * 1.4f;
				
				return initialOtherLocalPos * (1.0f - otherLocalPosProgress) + newOtherLocalPos * otherLocalPosProgress;
			};
			
			unitController.StopStatusIconFollowingBody(calcSelfLocalPos);
			otherController.StopStatusIconFollowingBody(calcOtherLocalPos);
			
			while (otherCompleted == false)
			{
				yield return null;
			}
		}
	}
}
