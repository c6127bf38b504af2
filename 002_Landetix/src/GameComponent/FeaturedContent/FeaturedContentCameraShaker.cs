/*
 * Shakes one or more cameras for shakeTime seconds. Every frame it offsets them from cameraInitPos
 * by a fresh random amount, then puts them back when the time is up. Shake starts the coroutine
 * unless a shake is already running, and Initialize snaps the cameras to cameraInitPos.
 */
namespace Landetix.GameComponent.FeaturedContent
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class FeaturedContentCameraShaker : FeaturedContentObject
    {
        [SerializeField]
        private Transform[] cameraTransform;
        [SerializeField]
        private Vector3 cameraInitPos;
        [SerializeField]
        private float shakeTime;
        [SerializeField]
        private float shakeAmplitude;
        private float timer;
        private bool isShaking;

        public override void Initialize()
        {
            foreach (Transform cameraTrans in this.cameraTransform) {
                cameraTrans.position = this.cameraInitPos;
            }
            this.isShaking = false;
        }

        public void Shake()
        {
            if (this.isShaking) {
                return;
            }
            base.StartCoroutine(this.ShakeInterval());
        }

        private IEnumerator ShakeInterval()
        {
            this.timer = 0f;
            this.isShaking = true;
            while (this.timer < this.shakeTime) {
                // Each axis offset is drawn from 0 to shakeAmplitude, so the cameras only move
                // toward +x and +y. With amplitude 0.2, one frame's offset might be (0.13, 0.05,
                // 0). All cameras get the same offset.
                Vector3 randomShakeAmplitude = new Vector3(UnityEngine.Random.Range(0f, this.shakeAmplitude), UnityEngine.Random.Range(0f, this.shakeAmplitude), 0f);
                foreach (Transform cameraTrans in this.cameraTransform) {
                    cameraTrans.position = this.cameraInitPos + randomShakeAmplitude;
                }
                this.timer += Time.deltaTime;
                yield return null;
            }
            foreach (Transform cameraTrans in this.cameraTransform) {
                cameraTrans.position = this.cameraInitPos;
            }
            this.isShaking = false;
        }
    }
}
