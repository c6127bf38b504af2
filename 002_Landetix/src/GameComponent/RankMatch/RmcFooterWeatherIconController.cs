/*
 * Displays the weather icon for the fever state and, during Fever, a countdown to the fever limit
 * time. When the object is active in the hierarchy, SetWeather animates the change through
 * ChangeWeatherAnimation; otherwise it applies the change at once through SetWeatherImmediately.
 * The animated path stores the new weather only when it ends. Update refreshes the countdown label
 * each frame while it is visible, using the limit set by SetFeverLimitTime and RmcTime.Now. Show
 * and Hide just play the entry and exit clips.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.Library;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// ランクマッチのHUDの天気を制御するクラスです。
    /// </summary>
    public class RmcFooterWeatherIconController : GameBehaviour
    {
        [SerializeField] private Animation anim = null;

        /// <summary>
        /// Needs at least two sprites. Index 0 is the shown icon, and index 1 carries the new icon
        /// only during a change animation.
        /// </summary>
        [SerializeField] private UISprite[] weatherIconSprites = null;

        [SerializeField] private UILabel timeLabel = null;

        /// <summary>
        /// Serialized, so its inspector value is the starting weather. Only SetWeatherImmediately
        /// assigns it.
        /// </summary>
        [SerializeField] private RmcFeverState weather;

        private long limitTime = 0L;

        /// <summary>
        /// Writes go through SetWeather. While the object is active, a read right after a write
        /// still returns the old weather until the animation ends.
        /// </summary>
        public RmcFeverState currentWeather
        {
            get { return weather; }
            set { SetWeather(value); }
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// 表示前に初期化を行います。
        /// </summary>
        public void Setup()
        {
        }

        /// <summary>
        /// フィーバー時間の制限時刻をセットします。
        /// </summary>
        public void SetFeverLimitTime(long limitTime)
        {
            this.limitTime = limitTime;
        }

        public void SetWeather(RmcFeverState weather)
        {
            // Unity cannot start a coroutine on an inactive GameObject, so an inactive icon
            // switches immediately.
            if (gameObject.activeInHierarchy)
            {
                var before = this.weather;
                var after = weather;
                StartCoroutine(ChangeWeatherAnimation(before, after));
            }
            else
            {
                SetWeatherImmediately(weather);
            }
        }

        /// <summary>
        /// 状態を、アニメーションを使わずに直ちに変えます。
        /// </summary>
        public void SetWeatherImmediately(RmcFeverState weather)
        {
            // The animation also ends by calling this method, so it restores the single-icon
            // layout: sprite 0 visible at alpha 1, and sprite 1 hidden at alpha 0.
            this.weather = weather;

            // 念のため、もし天気変化中だとしても、一旦止める。（しばらく待つと、それが終わるため）
            weatherIconSprites[0].gameObject.SetActive(true);
            weatherIconSprites[1].gameObject.SetActive(false);

            weatherIconSprites[0].GetComponent<AnimatedAlpha>().alpha = 1f;
            weatherIconSprites[1].GetComponent<AnimatedAlpha>().alpha = 0f;

            weatherIconSprites[0].spriteName = GetIconName(weather);

            // The countdown shows only in Fever. Normal and BeforeFever hide it.
            timeLabel.gameObject.SetActive(weather == RmcFeverState.Fever);
        }

        /// <summary>
        /// 画面を表示します。
        /// </summary>
        public void Show(Action onFinish = null)
        {
            StartCoroutine(anim.PlayWithCallback("WeatherIconIn", onFinish));
        }

        /// <summary>
        /// 画面を隠します。
        /// </summary>
        public void Hide(Action onFinish = null)
        {
            StartCoroutine(anim.PlayWithCallback("WeatherIconOut", onFinish));
        }

        private void Update()
        {
            // The text is rebuilt every frame but assigned only when it differs from the current
            // label.
            if (timeLabel.gameObject.activeInHierarchy)
            {
                var timeText = GetFormatTimeString(GetRemainTime());
                if (timeLabel.text != timeText)
                {
                    timeLabel.text = timeText;
                }
            }
        }

        private long GetRemainTime()
        {
            long remain = limitTime - RmcTime.Now;

            // Clamped at zero, so a limit that has already passed shows 00:00.
            return Mathf.Max(0, (int)remain);
        }

        private string GetFormatTimeString(long msec)
        {
            // The first field is the value divided by 60 and the second is the remainder, each
            // padded to two digits. For example, 125 gives 02:05 and 59 gives 00:59.
            long sec = msec / 60;

            long nokori = msec % 60;
            return string.Format("{0}:{1}", sec.ToString("D2"), nokori.ToString("D2"));
        }

        private string GetIconName(RmcFeverState weather)
        {
            // Normal maps to sunny and BeforeFever to cloud. Any other state, Fever included, maps
            // to storm.
            if (weather == RmcFeverState.Normal)
            {
                return "IconWeatherSunny";
            }
            else if (weather == RmcFeverState.BeforeFever)
            {
                return "IconWeatherCloud";
            }

            return "IconWeatherStorm";
        }

        /// <summary>
        /// 天気変化のアニメーション
        /// </summary>
        private IEnumerator ChangeWeatherAnimation(RmcFeverState before, RmcFeverState after)
        {
            // An unchanged weather waits one frame and ends without touching the sprites or the
            // label.
            if (before == after)
            {
                yield return null;
                yield break;
            }

            // The countdown is hidden while both icons are shown for the change clip: sprite 0
            // with the old icon and sprite 1 with the new one.
            timeLabel.gameObject.SetActive(false);

            weatherIconSprites[0].gameObject.SetActive(true);
            weatherIconSprites[1].gameObject.SetActive(true);

            weatherIconSprites[0].spriteName = GetIconName(before);
            weatherIconSprites[1].spriteName = GetIconName(after);

            var animWeather = anim;
            animWeather.Play("WeatherIconChange");
            while (animWeather.isPlaying)
            {
                yield return null;
            }

            // The two sprites' local positions are exchanged after the clip, before
            // SetWeatherImmediately makes sprite 0 the only visible icon, now carrying the new
            // icon name.
            var tmp = weatherIconSprites[0].transform.localPosition;
            weatherIconSprites[0].transform.localPosition = weatherIconSprites[1].transform.localPosition;
            weatherIconSprites[1].transform.localPosition = tmp;

            if (after == RmcFeverState.Fever)
            {
                timeLabel.gameObject.SetActive(true);
                timeLabel.text = GetFormatTimeString(GetRemainTime());
            }

            // ここは必ず即時にする。
            SetWeatherImmediately(after);
        }
    }
}
