/*
 * Shows and hides one scenario's area on the world map by fading it in and out. Initialize gives
 * it a base texture and a blink texture at their own sizes, places it at the scenario's PosX/PosY
 * and leaves it inactive. Show and Hide then fade it and report completion through an optional
 * callback.
 */
using System;
using System.Collections;
using Landetix.Model.Scenario;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Area
{
    public class WorldMapAreaController : GameBehaviour
    {
        [SerializeField]
        private GameObject blinkGameObject;
        [SerializeField]
        private UITexture baseSprite;
        [SerializeField]
        private UITexture blinkSprite;

        private ScenarioModel scenarioModel;

        public void Initialize(Texture2D baseTexture2D, Texture2D blinkTexture2D, ScenarioModel scenarioModel)
        {
            this.scenarioModel = scenarioModel;

            this.baseSprite.mainTexture = baseTexture2D;
            this.baseSprite.width = baseTexture2D.width;
            this.baseSprite.height = baseTexture2D.height;

            this.blinkSprite.mainTexture = blinkTexture2D;
            this.blinkSprite.width = blinkTexture2D.width;
            this.blinkSprite.height = blinkTexture2D.height;

            this.transform.localPosition = new Vector2(this.scenarioModel.PosX, this.scenarioModel.PosY);
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// The object is activated first because coroutines and tweens do not run on an inactive
        /// object.
        /// </summary>
        public void Show(Action callback = null)
        {
            this.gameObject.SetActive(true);
            StartCoroutine(ShowEnumerator(callback));
        }

        public void Hide(Action callback = null)
        {
            // An area that is already inactive finishes at once, so callers waiting on the
            // callback are never left waiting.
            if (this.gameObject.activeSelf == false)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            StartCoroutine(HideEnumerator(callback));
        }

        /// <summary>
        /// The counters wait for two 0.2 second fades to reach full alpha: one for the whole area
        /// and one for the blink layer. Only then does the callback run. After it, the blink layer
        /// starts pulsing down to zero and back every 0.5 seconds, with no end.
        /// </summary>
        private IEnumerator ShowEnumerator(Action callback)
        {
            var waitCount = 0;
            var waitedCount = 0;

            var tweenAlpha = TweenAlpha.Begin(this.gameObject, 0.2f, 1.0f);
            ++waitCount;
            tweenAlpha.AddOnFinished(() => ++waitedCount);

            var tweenBlink1 = TweenAlpha.Begin(blinkGameObject, 0.2f, 1.0f);
            ++waitCount;
            tweenBlink1.AddOnFinished(() => ++waitedCount);

            while (waitedCount < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            var tweenBlink2 = TweenAlpha.Begin(blinkGameObject, 0.5f, 0.0f);
            tweenBlink2.style = UITweener.Style.PingPong;
        }

        private IEnumerator HideEnumerator(Action callback)
        {
            var isDone = false;
            var tweenAlpha = TweenAlpha.Begin(this.gameObject, 0.2f, 0.0f);
            tweenAlpha.AddOnFinished(() => isDone = true);

            while (isDone == false)
            {
                yield return null;
            }
            // Deactivating only after the fade ends lets the 0.2 second fade be seen, and it makes
            // a later Hide call finish immediately.
            this.gameObject.SetActive(false);

            if (callback != null)
            {
                callback();
            }
        }

        private void Start()
        {

        }

        private void Update()
        {

        }

    }

}
