/*
 * Moves and zooms the orthographic world map camera, either instantly or over time, and reports
 * completion through callbacks or returned enumerators. Initialize must run first, because it
 * caches the Camera and its current orthographic size. Until then the callback-taking methods
 * return without doing anything, while ChangeScaleEnumerator waits. Position changes go through
 * NGUI TweenPosition and scale changes through a time-based loop with a cubic ease-out.
 * currentScale is the starting point of each scale ease and changes only when a scale change
 * finishes or is set directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Area
{
    [RequireComponent(typeof(Camera))]
    public class WorldMapAreaCameraController : GameBehaviour
    {
        /// <summary>
        /// Default length in seconds of position tweens and scale changes that are given no
        /// explicit duration.
        /// </summary>
        [SerializeField]
        private float Duration = 0.3f;
        private Camera attachedCamera;
        /// <summary>
        /// Start value for the next eased scale change. The ease reads it unchanged on every frame,
        /// so it should change only once a change completes.
        /// </summary>
        private float currentScale;

        private bool isInitialized = false;

        private EasingType cameraEaseType = EasingType.EaseOutCubic;

        public void Initialize()
        {
            this.attachedCamera = this.GetComponent<Camera>();
            this.currentScale = this.attachedCamera.orthographicSize;
            this.isInitialized = true;
        }

        public void MoveAndChangeScale(Action callback, Vector3 position, float scale)
        {
            if (this.isInitialized == false)
            {
                return;
            }

            StartCoroutine(MoveAndChangeScaleEnumerator(callback, position, scale));
        }

        public void MoveAndChangeScaleImmediately(Vector3 position, float scale)
        {
            if (this.isInitialized == false)
            {
                return;
            }

            this.gameObject.transform.localPosition = position;
            this.attachedCamera.orthographicSize = scale;
            this.currentScale = scale;
        }

        public void MoveInAndChangeScale(Action callback, Vector3 position, float scale)
        {
            if (this.isInitialized == false)
            {
                return;
            }

            StartCoroutine(Movein(callback, position, scale));
        }

        /// <summary>
        /// 現在のスケールから、渡されたスケールに変更する
        /// </summary>
        /// <param name="scale">変更後のスケール</param>
        public void ChangeScale(Action callback, float scale)
        {
            if (this.isInitialized == false)
            {
                return;
            }

            StartCoroutine(ChangeScaleWithCallback(callback, scale));
        }

        private IEnumerator ChangeScaleWithCallback(Action callback, float scale)
        {
            yield return StartCoroutine(ChangeScaleTo(scale));
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Unlike the other public entry points, this waits frame by frame for Initialize instead
        /// of returning early, so it can be started before the camera is ready.
        /// </summary>
        public IEnumerator ChangeScaleEnumerator(float scale, float duration)
        {
            while (this.isInitialized == false)
            {
                yield return null;
            }
            yield return StartCoroutine(ChangeScaleTo(scale, duration));
        }

        /// <summary>
        /// Jumps straight to the target scale and position, plays the parent's SlideMoveIn
        /// animation to its end, then tweens to that same position before calling back.
        /// </summary>
        private IEnumerator Movein(Action callback, Vector3 position, float scale)
        {
            this.currentScale = scale;
            this.attachedCamera.orthographicSize = scale;
            this.transform.localPosition = position;

            var anim = GetComponentInParent<Animation>();
            anim.Play("SlideMoveIn");
            while (anim.isPlaying)
            {
                yield return 0;
            }


            var move = MoveTo(position);

            var enumeratorsToMove = new List<IEnumerator>() { move };
            var parallelized = Enumerator.GetParallelized(enumeratorsToMove);

            StartCoroutine(parallelized);

            while (parallelized.MoveNext())
            {
                yield return parallelized.Current;
            }

            if (callback != null)
            {
                callback();
            }

            yield return 0;
        }

        private IEnumerator MoveAndChangeScaleEnumerator(Action callback, Vector3 position, float scale)
        {
            // Waits for an Animation on this object or a parent, such as SlideMoveIn, to stop
            // playing before the camera moves.
            var anim = GetComponentInParent<Animation>();
            while (anim.isPlaying)
            {
                yield return 0;
            }

            var move = MoveTo(position);
            var changeScale = ChangeScaleTo(scale);

            var enumeratorsToMove = new List<IEnumerator>() { move, changeScale };
            // Enumerator.GetSerialized combines the move and the scale change, and this coroutine
            // yields the combined enumerator's steps. The callback runs after those steps end.
            var parallelized = Enumerator.GetSerialized(enumeratorsToMove);

            StartCoroutine(parallelized);

            while (parallelized.MoveNext())
            {
                yield return parallelized.Current;
            }

            if (callback != null)
            {
                callback();
            }
        }

        public IEnumerator MoveTo(Vector3 position)
        {
            return MoveTo(position, this.Duration);
        }

        /// <summary>
        /// Completion comes from the tween's onFinished rather than from elapsed time, so the loop
        /// ends on the frame NGUI reports the tween as done.
        /// </summary>
        public IEnumerator MoveTo(Vector3 position, float duration)
        {
            var isDone = false;
            var tweenPosition = TweenPosition.Begin(this.gameObject, duration, position);
            tweenPosition.method = UITweener.Method.EaseOut;
            tweenPosition.AddOnFinished(() => isDone = true);

            while (isDone == false)
            {
                yield return null;
            }
        }

        private IEnumerator MoveTo(Vector3 position, Action callback)
        {
            var moveToEnumerator = this.MoveTo(position);
            while (moveToEnumerator.MoveNext())
            {
                yield return moveToEnumerator.Current;
            }
            if (callback != null)
            {
                callback();
            }
        }

        private IEnumerator ChangeScaleTo(float scale)
        {
            return ChangeScaleTo(scale, this.Duration);
        }

        /// <summary>
        /// Progress is elapsed seconds divided by duration, capped at 1. With a duration of 0.3 and
        /// 0.15 s elapsed, progress is 0.5, and the easing blends from currentScale to scale at
        /// that point.
        /// </summary>
        private IEnumerator ChangeScaleTo(float scale, float duration)
        {
            var startTime = DateUtil.UnixTime();
            var passedTime = 0.0f;
            var easing = EasingTypeExtension.GetFunction(cameraEaseType);

            while (passedTime < duration)
            {
                // The UnixTime difference is divided by 1000 so that it can be compared with
                // duration in seconds.
                passedTime = (DateUtil.UnixTime() - startTime) / (float)1000; //float
                // If the clock moves backwards, elapsed time turns negative; timing then restarts
                // from now instead of easing backwards.
                if (passedTime < 0)
                {
                    startTime = DateUtil.UnixTime();
                    passedTime = (DateUtil.UnixTime() - startTime) / (float)1000; //float
                }
                var progress = passedTime / duration;
                progress = (progress > 1.0f) ? 1.0f : progress;

                var easedScale = easing(this.currentScale, scale, progress);
                this.attachedCamera.orthographicSize = easedScale;

                yield return null;
            }

            //念のための設定
            this.attachedCamera.orthographicSize = scale;
            this.currentScale = scale;

        }

        private void Start()
        {

        }

        private void Update()
        {

        }

    }
}
