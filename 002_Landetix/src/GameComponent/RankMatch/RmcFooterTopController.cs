/*
 * Shows and hides the top state of the rank match footer: its own GameObject, the weather icon,
 * and the HUD footer's information bar. Initialize caches and deactivates the GameObject,
 * initializes the children, and puts the HUD footer into rank match mode. It must run before
 * Setup, Show or Hide, because all three use the cached object. Show and Hide run coroutines that
 * start the weather icon clip and the information bar together. Each coroutine then waits frame by
 * frame for the icon's callback before calling onFinish.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.Model.RankMatch;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.InformationBarContents;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// ランクマッチのHUDのトップ画面のアニメーションを制御するクラスです。
    /// </summary>
    public class RmcFooterTopController : GameBehaviour
    {
        [SerializeField] private RmcFooterWeatherIconController weatherIconController = null;
        [SerializeField] private RmcInformationBarController infomationBarCtrl = null;

        private GameObject cachedGO = null;

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public void Initialize()
        {
            cachedGO = gameObject;
            cachedGO.SetActive(false);

            weatherIconController.Initialize();
            infomationBarCtrl.Initialize();

            HudManager.Footer.SetMode(HudMode.RankMatch);
            HudManager.Footer.ResetAllInformationBarContents(false);
            // The information bar contents are reset before GachaAppeal is added, and the bar
            // stays hidden until Show.
            HudManager.Footer.AddInformationBarContent(80, new GachaAppeal());

            HudManager.Footer.HideInformationBar(true);
        }

        /// <summary>
        /// 表示前に初期化を行います。
        /// </summary>
        public void Setup()
        {
            // The object is active only while the children run Setup, then goes back to inactive
            // until Show.
            cachedGO.SetActive(true);

            weatherIconController.Setup();
            infomationBarCtrl.Setup();

            cachedGO.SetActive(false);

            HudManager.Footer.HideInformationBar(true);
        }

        /// <summary>
        /// 画面を表示します。
        /// </summary>
        public void Show(Action onFinish = null)
        {
            cachedGO.SetActive(true);
            StartCoroutine(ShowRoutine(onFinish));
        }

        private IEnumerator ShowRoutine(Action onFinish)
        {
            // Count of pending animations. The weather icon's callback brings it back to zero,
            // which ends the wait loop.
            int waitCount = 0;

            waitCount++;
            weatherIconController.Show(() => { waitCount--; });

            // The information bar is shown without being waited for.
            HudManager.Footer.ShowInformationBar();

            while (waitCount > 0)
            {
                // Yields one frame per check, so onFinish runs on the first frame after the icon's
                // callback.
                yield return null;
            }

            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// 画面を隠します。
        /// </summary>
        public void Hide(Action onFinish = null)
        {
            StartCoroutine(HideRoutine(onFinish));
        }

        private IEnumerator HideRoutine(Action onFinish)
        {
            int waitCount = 0;

            waitCount++;
            weatherIconController.Hide(() => { waitCount--; });

            // The bar is hidden alongside the icon clip. Only the icon clip is waited for.
            HudManager.Footer.HideInformationBar(false);

            while (waitCount > 0)
            {
                yield return null;
            }

            if (onFinish != null)
            {
                onFinish();
            }

            // The object is deactivated after onFinish, so the callback runs while the top state
            // is still active.
            cachedGO.SetActive(false);
        }

        /// <summary>
        /// フィーバー時間の制限時刻をセットします。
        /// </summary>
        public void SetFeverLimitTime(long time)
        {
            weatherIconController.SetFeverLimitTime(time);
        }

        /// <summary>
        /// 天気をセットします。
        /// </summary>
        public void SetWeather(RmcFeverState weather)
        {
            weatherIconController.SetWeather(weather);
        }

        public void ShowDebug()
        {
            Show();
        }
    }
}
