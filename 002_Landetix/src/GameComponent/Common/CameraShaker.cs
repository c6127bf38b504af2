/*
 * Adds a decaying random shake to the camera position during rendering only. Shake replaces any
 * running shake with a ShakeBody coroutine. After an optional delay, the coroutine steps an
 * InternalShaker once per frame and publishes the offset in lastShakeDist. OnPreCull adds that
 * offset to the transform and OnPostRender puts the saved position back, so code running in Update
 * sees the unshaken position.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Common
{
    [RequireComponent(typeof(Camera))]
    public class CameraShaker : Landetix.GameBehaviour
    {
        private Camera thisCameraCache;
        private Camera thisCamera
        {
            get
            {
                if (thisCameraCache == null)
                {
                    thisCameraCache = GetComponent<Camera>();
                }
                return thisCameraCache;
            }
        }

        /// <summary>
        /// Position saved in each OnPreCull so that OnPostRender can undo the offset.
        /// </summary>
        private Vector3 preShakePosition;
        private Vector3 lastShakeDist = Vector3.zero;
        public Vector3 LastShakeDist
        {
            get { return lastShakeDist; }
        }

        /// <summary>
        /// The running shake coroutine, kept so that a new Shake can stop it.
        /// </summary>
        private IEnumerator currentShake;

        [System.Serializable]
        public class ShakeParam
        {
            /// <summary>
            /// The magnitudes are added directly to the world position. freq is a base rate in
            /// cycles per second and time is in seconds, since the shaker advances by
            /// Time.deltaTime.
            /// </summary>
            public float magHorizontal = 2f;
            public float magVertical = 3f;
            public float freq = 5f;
            public float time = 0.5f;

            public ShakeParam()
            { }

            public ShakeParam(float _magHorizontal, float _magVertical, float _freq, float _time)
            {
                magHorizontal = _magHorizontal;
                magVertical = _magVertical;
                freq = _freq;
                time = _time;
            }
        }

        class InternalShaker
        {
            private float magHorizontal;
            private float magVertical;
            private float freq;
            private float freqRandomH;
            private float freqRandomV;
            private float maxTime;
            private float currentTime;

            public InternalShaker(ShakeParam shakeParam)
            {
                magHorizontal = shakeParam.magHorizontal;
                magVertical = shakeParam.magVertical;
                freq = shakeParam.freq;
                // Each axis gets its own multiplier in [1, 2], so the two axes oscillate at
                // different rates between freq and twice freq; with freq 5 that is 5 to 10 cycles
                // per second.
                freqRandomH = Random.Range(1f, 2f);
                freqRandomV = Random.Range(1f, 2f);
                maxTime = shakeParam.time;
                currentTime = 0f;
            }

            /// <summary>
            /// 揺れが終了したかどうか。
            /// </summary>
            public bool IsEnded
            {
                get { return currentTime >= maxTime; }
            }

            /// <summary>
            /// 指定の時間・最大時間における揺れの位置のオフセットを計算する。
            /// </summary>
            /// <param name="time"></param>
            /// <param name="timeMax"></param>
            /// <returns></returns>
            private Vector3 GetShakeDist(float time, float timeMax)
            {
                if (timeMax <= 0f)
                {
                    return Vector3.zero;
                }

                time = Mathf.Clamp(time, 0f, timeMax);

                float freqRate = 2.0f * Mathf.PI * freq * time;
                float timeRate = time / timeMax;

                // (t - 1) * t is 0 at the start and end and -0.25 at t = 0.5, so the envelope
                // peaks at a quarter of the magnitude; magHorizontal 2 gives at most 0.5 sideways.
                float magnitude = (timeRate - 1.0f) * timeRate;

                Vector3 result;
                result.x = magHorizontal * magnitude * Mathf.Sin(freqRate * freqRandomH);
                result.y = magVertical * magnitude * Mathf.Sin(freqRate * freqRandomV);
                result.z = 0.0f;

                return result;
            }

            /// <summary>
            /// 継続する揺れの更新を行う。
            /// </summary>
            public Vector3 UpdateShakeDist(float deltaTime)
            {
                if (IsEnded)
                {
                    return Vector3.zero;
                }
                // The offset is sampled before time advances, so the first frame's offset is zero,
                // and a time of 0 or less ends the shake before any sample.
                Vector3 result = GetShakeDist(currentTime, maxTime);
                currentTime += deltaTime;
                return result;
            }
        }

        public void Shake(ShakeParam shakeParam, float delay = 0f)
        {
            if (currentShake != null)
            {
                // lastShakeDist is not cleared here, so the stopped shake's last offset stays
                // applied until the new coroutine writes its first value, including through any
                // delay.
                StopCoroutine(currentShake);
                currentShake = null;
            }

            currentShake = ShakeBody(shakeParam, delay);
            StartCoroutine(currentShake);
        }

        IEnumerator ShakeBody(ShakeParam shakeParam, float delay)
        {
            if (delay > 0.0f)
            {
                yield return (new WaitForSeconds(delay));
            }

            InternalShaker internalShaker = new InternalShaker(shakeParam);
            // When the loop ends, lastShakeDist is reset to zero so no offset remains.
            while (!internalShaker.IsEnded)
            {
                lastShakeDist = internalShaker.UpdateShakeDist(Time.deltaTime);
                yield return null;
            }
            lastShakeDist = Vector3.zero;
        }

        void OnPreCull()
        {
            preShakePosition = thisCamera.transform.position;
            thisCamera.transform.position += lastShakeDist;
        }

        void OnPostRender()
        {
            thisCamera.transform.position = preShakePosition;
        }
    }
}
