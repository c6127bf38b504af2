/*
 * Tweens a named material color toward toColor when the component is enabled and back toward
 * fromColor when it is disabled, or whenever Play is called. Each Play stops the running
 * UpdateColor coroutine and starts a new one from the current color, so reversing midway carries
 * on from where the color is. The renderer is forced on while tweening. If
 * disableRendererOnDisabled is set, the renderer is switched off after a backward run ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    // MaterialのColorPropertyを戦闘内の演出中に色を変えるためのコンポーネント
    [RequireComponent(typeof(Renderer))]
    public class BattleTweenColor : GameBehaviour
    {
        [SerializeField]
        public string ColorPropertyName = "_MainColor";

        [SerializeField]
        public Color fromColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        [SerializeField]
        public Color toColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        [SerializeField]
        public float duration = 1.0f;

        [SerializeField]
        public bool disableRendererOnDisabled = true;

        [SerializeField]
        public bool playOnEnableDisable = true;

        Color nowColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        Color targetColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        /// <summary>
        /// Cleared by the first Play, which seeds the current color from fromColor; later calls
        /// start from wherever the last tween stopped.
        /// </summary>
        bool isInitiail = true;
        bool isForward;

        void OnEnable()
        {
            if (playOnEnableDisable)
            {
                Play(true);
            }
        }

        void OnDisable()
        {
            if (playOnEnableDisable)
            {
                Play(false);
            }
        }

        public void Play(bool forward)
        {
            if(isInitiail)
            {
                nowColor = fromColor;
                isInitiail = false;
            }
            
            // Stopping by name only works because the coroutine is also started by name below.
            this.StopCoroutine("UpdateColor");

            if (forward)
            {
                targetColor = toColor;
            }
            else
            {
                targetColor = fromColor;
            }

            isForward = forward;
            // On an inactive object no coroutine starts, but the new target and direction are
            // still stored for the next Play.
            if (gameObject.activeInHierarchy)
            {
                this.StartCoroutine("UpdateColor");
            }
        }

        IEnumerator UpdateColor()
        {
            float elapsedTime = 0.0f;

            while (true)
            {
                elapsedTime += Time.deltaTime;

                // The colour lerps from the current colour rather than a fixed start, so the
                // motion eases out. With a duration of 1, t is 0.5 at half time, and the colour is
                // already most of the way there; the last frame, at t 1, reaches the target.
                nowColor = Color.Lerp(nowColor, targetColor, elapsedTime / duration);
                // The renderer is re-enabled every frame, so one that a backward tween switched
                // off comes back as soon as a new tween runs.
                if (!GetComponent<Renderer>().enabled)
                {
                    GetComponent<Renderer>().enabled = true;
                }
                GetComponent<Renderer>().material.SetColor(ColorPropertyName, nowColor);

                if (elapsedTime >= duration)
                {
                    break;
                }

                yield return null;
            }

            if (!isForward && disableRendererOnDisabled)
            {
                GetComponent<Renderer>().enabled = false;
            }

            yield break;
        }



    }
}
