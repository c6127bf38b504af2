/*
 * Zooms a list of orthographic cameras from sourceSize toward targetSize while the CameraZoom clip
 * plays on this object. Initialize must run first, since it caches the Animation component and
 * both sizes. PrepareZoom snaps the cameras to the start size ahead of the zoom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller {
    public class IntroductionCameraAnimationController : GameBehaviour {
        #region Fields and Properties

        public float ZoomRate;

        private Animation cameraAnimation;
        private List<Camera> targetCameras;

        private float sourceSize;
        private float targetSize;

        #endregion

        #region Control

        public void Initialize(List<Camera> targetCameras, float sourceSize, float targetSize) {
            this.targetCameras = targetCameras;

            this.cameraAnimation = this.GetComponent<Animation>();

            this.sourceSize = sourceSize;
            this.targetSize = targetSize;
        }

        public void PrepareZoom() {
            this.targetCameras.ForEach(camera => {
                camera.orthographicSize = this.sourceSize;
            });
        }

        public void Zoom(Action callback) {
            this.StartCoroutine(this.ZoomRoutine(callback));
        }

        /// <summary>
        /// The cameras are reset to sourceSize before the loop, so the zoom starts from there even
        /// if PrepareZoom was not called.
        /// </summary>
        public IEnumerator ZoomRoutine(Action callback) {
            this.cameraAnimation.Play("CameraZoom");

            this.targetCameras.ForEach(camera => {
                camera.orthographicSize = this.sourceSize;
            });

            // ズーム中は毎フレーム、カメラのサイズを更新する。
            while (this.cameraAnimation.isPlaying) {
                // ZoomRate is read every frame, so the size follows whatever changes it during the
                // clip. Mathf.Lerp clamps it to 0–1; for example, sizes 10 to 5 at a rate of 0.4
                // give 8.
                float size = Mathf.Lerp(this.sourceSize, this.targetSize, this.ZoomRate);

                this.targetCameras.ForEach(camera => {
                    camera.orthographicSize = size;
                });

                yield return null;
            }

            // The callback runs once the clip stops, and the cameras keep the size from the last
            // loop frame.
            if (callback != null) {
                callback();
            }
        }
        #endregion
    }
}
