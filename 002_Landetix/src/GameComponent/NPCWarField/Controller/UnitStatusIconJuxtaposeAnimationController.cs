/*
 * Plays a short clash between the status icons of two units. After a sound effect, both icons stop
 * following their bodies and take positions from functions that blend start and target positions
 * by tween progress. In a first step of 1/15 second, the own icon moves to the midpoint of the two
 * regular positions, offset by its radius toward its own side. In the same step the other icon
 * moves to 1.4 of its radii from the midpoint on the far side. A second step brings the other icon
 * to one radius from the midpoint and raises the alpha of both Flash children to 0.4, after which
 * the flashes fade over 0.2 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class UnitStatusIconJuxtaposeAnimationController : GameBehaviour
    {
        public void Play(UnitController unitController, UnitStatusCollisionController otherController, Action callback)
        {
            StartCoroutine(PlayRoutine(unitController, otherController, callback));
        }

        private IEnumerator PlayRoutine(UnitController unitController, UnitStatusCollisionController otherController, Action callback)
        {
            DeALAudio.Instance.Play("WarField3DSE", "BattleStartAnimation", null);

            GameObject statusIconGameObject = unitController.StatusIcon;
            Vector3 selfBodyScreenPos = unitController.ScreenPosition;
            Vector3 otherBodyScreenPos = otherController.BodyScreenPosition;
            float selfRadius = unitController.StatusIconFrameWidth * 0.5f;
            float otherRadius = otherController.StatusIconFrameWidth * 0.5f;

            // direction is +1 when the own body is at or to the right of the other on screen, and
            // -1 when it is to the left; it picks which side of the midpoint each icon ends on.
            int direction = 1;
            if(selfBodyScreenPos.x < otherBodyScreenPos.x) {
                direction = -1;
            }

            Vector3 initialSelfLocalPos = unitController.GetRegularStatusLocalPosition();
            Vector3 initialOtherLocalPos = otherController.GetRegularStatusLocalPosition();
            Vector3 midLocalPos = (initialSelfLocalPos + initialOtherLocalPos) * 0.5f;
            // Half the gap between the two regular positions; adding it to the other's current
            // regular position gives the midpoint even while the other keeps moving.
            float offsetX = midLocalPos.x - initialOtherLocalPos.x;

            float duration = 1f / 15f;

            // Animation 1 ->
            // Do on Self
            float selfLocalPosProgress = 0f;
            Action<float> onUpdateSelfPos = val => {
                selfLocalPosProgress = val;
                unitController.UpdatePosition();
            };
            iTween.ValueTo(statusIconGameObject, iTween.Hash(
                "from", 0f,
                "to", 1f,
                "easetype", iTween.EaseType.easeOutSine,
                "time", duration,
                "onupdate", onUpdateSelfPos
                ));
            // Blends from the starting position to the target by selfLocalPosProgress, keeping the
            // starting z. After the tween ends the progress stays at 1, so the icon keeps tracking
            // the other's regular position.
            Func<Vector3> calcSelfLocalPos = () => {
                Vector3 pos = otherController.GetRegularStatusLocalPosition();
                Vector3 nextLocalPos = pos;
                nextLocalPos.x += offsetX + direction * selfRadius;
                nextLocalPos.z = initialSelfLocalPos.z;
                return initialSelfLocalPos * (1 - selfLocalPosProgress) + nextLocalPos * selfLocalPosProgress;
            };

            // Do on Other
            Func<Vector3> calcOtherLocalPos = null;
            float otherLocalPosProgress = 0f;
            bool otherCompleted = false;
            Action<float> onUpdateOtherPos = val => {
                otherLocalPosProgress = val;
                otherController.UpdatePosition();
            };
            // Rebases the other icon's start on where the first step left it, so the second step
            // continues from there.
            Action onCompleteOtherPos = () => {
                initialOtherLocalPos = otherController.GetRegularStatusLocalPosition();
                initialOtherLocalPos.x += offsetX - direction * otherRadius * 1.4f;

                GameObject selfFlashGO = unitController.StatusIcon.transform.FindChild("Content/Flash").gameObject;
                GameObject otherFlashGO = otherController.StatusIcon.transform.FindChild("Content/Flash").gameObject;
                // Animation 2 ->
                // Do on Self + Other
                otherLocalPosProgress = 0f;
                // Replacing the delegate here only affects the second tween below; the first tween
                // already holds the earlier one.
                onUpdateOtherPos = val => {
                    otherLocalPosProgress = val;
                    otherController.UpdatePosition();

                    float alpha = val * 0.4f;
                    TweenAlpha.Begin(selfFlashGO, 0, alpha);
                    TweenAlpha.Begin(otherFlashGO, 0, alpha);
                };
                // Pins the other icon at one radius from the midpoint and starts both fades, then
                // hands control back through the callback without waiting for the fade to end.
                Action onCompleteCollide = () => {
                    // After Animation 2 ->
                    calcOtherLocalPos = () => {
                        Vector3 pos = otherController.GetRegularStatusLocalPosition();
                        Vector3 nextLocalPos = pos;
                        nextLocalPos.x += offsetX - direction * otherRadius;
                        return nextLocalPos;
                    };
                    otherController.StopStatusIconFollowingBody(calcOtherLocalPos);

                    // After Animation 2 + Wait
                    float colorDuration = 0.2f;
                    TweenAlpha selfColor = TweenAlpha.Begin(selfFlashGO, colorDuration, 0);
                    TweenAlpha.Begin(otherFlashGO, colorDuration, 0);
                    EventDelegate.Set(selfColor.onFinished, () => {
                        otherCompleted = true;
                    });

                    if(callback != null) {
                        callback();
                    }
                };
                iTween.ValueTo(statusIconGameObject, iTween.Hash(
                    "from", 0f,
                    "to", 1f,
                    "easetype", iTween.EaseType.easeInSine,
                    "time", duration,
                    "onupdate", onUpdateOtherPos,
                    "oncomplete", onCompleteCollide
                ));

                // Swaps in a function that blends from the rebased start toward one radius from
                // the midpoint, driven by the progress value reset above.
                calcOtherLocalPos = () => {
                    Vector3 pos = otherController.GetRegularStatusLocalPosition();
                    Vector3 nextLocalPos = pos;
                    nextLocalPos.x += offsetX - direction * otherRadius;
                    return initialOtherLocalPos * (1 - otherLocalPosProgress) + nextLocalPos * otherLocalPosProgress;
                };
                otherController.StopStatusIconFollowingBody(calcOtherLocalPos);
            };
            iTween.ValueTo(statusIconGameObject, iTween.Hash(
                "from", 0f,
                "to", 1f,
                "easetype", iTween.EaseType.easeOutSine,
                "time", duration,
                "onupdate", onUpdateOtherPos,
                "oncomplete", onCompleteOtherPos
                ));

            calcOtherLocalPos = () => {
                Vector3 pos = otherController.GetRegularStatusLocalPosition();
                Vector3 nextLocalPos = pos;
                nextLocalPos.x += offsetX - direction * otherRadius * 1.4f;
                return initialOtherLocalPos * (1 - otherLocalPosProgress) + nextLocalPos * otherLocalPosProgress;
            };

            unitController.StopStatusIconFollowingBody(calcSelfLocalPos);
            otherController.StopStatusIconFollowingBody(calcOtherLocalPos);

            // otherCompleted is set only when the own flash fade finishes, so the coroutine ends
            // after the callback has already run.
            while(!otherCompleted) {
                yield return null;
            }
            yield break;
        }
    }
}
