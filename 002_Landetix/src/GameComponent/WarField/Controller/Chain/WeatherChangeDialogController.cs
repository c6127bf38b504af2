/*
 * Shows a full-screen modal for a change of weather. Initialize selects the before and after
 * entries from the inspector list by their weather byte and makes the dialog invisible through
 * AnimatedAlpha. Show stores the close handler and hands its callback to the base Show, which runs
 * PlayShow. PlayShow waits half a second, becomes visible, sets all four icons and plays the
 * after-weather's show animation to its end. OK or Back calls Hide with the stored handler, and
 * PlayHide plays the after-weather's hide animation. Initialize must come before Show, because
 * both PlayShow and PlayHide read the selected entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
    /// <summary>天気変化ダイアログ</summary>
    public class WeatherChangeDialogController : FullScreenModalController
    {
        /// <summary>変化前の天気アイコン（On）</summary>
        [SerializeField]
        private UISprite beforeWeatherIconOn;

        /// <summary>変化前の天気アイコン（Off）</summary>
        [SerializeField]
        private UISprite beforeWeatherIconOff;

        /// <summary>変化後の天気アイコン（On）</summary>
        [SerializeField]
        private UISprite afterWeatherIconOn;

        /// <summary>変化後の天気アイコン（Off）</summary>
        [SerializeField]
        private UISprite afterWeatherIconOff;

        /// <summary>トランジションアニメーション</summary>
        [SerializeField]
        private UnityEngine.Animation transitionAnimation;

        /// <summary>天気情報</summary>
        [SerializeField]
        private List<Setting> settings;

        /// <summary>変化前セッティング</summary>
        private Setting beforeSetting;

        /// <summary>変化後セッティング</summary>
        private Setting afterSetting;

        /// <summary>閉じたときに呼び出すハンドラ</summary>
        private System.Action onClosedSelf;

        /// <summary>天気変化ダイアログの初期化。</summary>
        /// <param name="beforeWeather">変化前の天気</param>
        /// <param name="afterWeather">変化後の天気</param>
        public void Initialize(byte beforeWeather, byte afterWeather)
        {
            this.Init();

            // Both entries are cleared first so that no match from an earlier call survives; an
            // entry stays null if no setting has that weather, and PlayShow then reads its fields.
            this.beforeSetting = null;
            this.afterSetting = null;

            // Because of the else-if, an entry matching beforeWeather is never also taken as
            // afterWeather, so equal before and after values leave afterSetting null. When several
            // entries share a weather, the last one wins.
            foreach (Setting setting in this.settings)
            {
                if (setting.Weather == beforeWeather)
                {
                    this.beforeSetting = setting;
                }
                else if (setting.Weather == afterWeather)
                {
                    this.afterSetting = setting;
                }
            }

            AnimatedAlpha animatedAlpha = this.GetComponent<AnimatedAlpha>();
            // Alpha 0 keeps the dialog invisible until PlayShow raises it, after its half-second
            // delay.
            animatedAlpha.alpha = 0.0f;
        }

        /// <summary>「戻る」操作を処理する関数。</summary>
        public override void Back()
        {
            // Back goes through the same path as OK, including the input-lock check.
            this.OnClickOk();
        }

        /// <summary>「OK」ボタンを押したときの処理</summary>
        public void OnClickOk()
        {
            // 入力中はボタンを押せない。
            if (this.UIRootController.IsInputLocked)
            {
                // Presses made while input is locked are ignored rather than queued.
                return;
            }

            // The handler is taken and cleared before Hide, so a second OK press passes null and
            // the handler runs at most once per Show.
            System.Action onClosed = this.onClosedSelf;
            this.onClosedSelf = null;
            this.Hide(onClosed);
        }

        /// <summary>ダイアログを表示する</summary>
        public void Show(System.Action onClosed, System.Action callback)
        {
            // onClosed is kept for OnClickOk, while callback goes straight to the base Show.
            this.onClosedSelf = onClosed;
            this.Show(callback);
        }

        /// <summary>ダイアログの表示処理。</summary>
        protected override IEnumerator PlayShow()
        {
            // The dialog stays invisible for this half second, then appears at full alpha.
            yield return new WaitForSeconds(0.5f);
            
            // 一瞬点滅するのを防ぐために、AnimatedAlpha のアルファを先に 1 に設定しておく。
            AnimatedAlpha animatedAlpha = this.GetComponent<AnimatedAlpha>();
            animatedAlpha.alpha = 1.0f;

            // Both icon pairs are taken from their own entries, but the transition animation below
            // uses only the after-weather's names.
            this.beforeWeatherIconOn.spriteName = this.beforeSetting.IconOnSpriteName;
            this.beforeWeatherIconOff.spriteName = this.beforeSetting.IconOffSpriteName;
            this.afterWeatherIconOn.spriteName = this.afterSetting.IconOnSpriteName;
            this.afterWeatherIconOff.spriteName = this.afterSetting.IconOffSpriteName;

            string animName = this.afterSetting.ShowAnimationName;
            this.transitionAnimation.Play(animName);

            // The wait also ends if the Animation component is disabled, so a disabled component
            // cannot hold the dialog open.
            while (this.transitionAnimation.enabled &&
                this.transitionAnimation.IsPlaying(animName))
            {
                yield return null;
            }
        }

        /// <summary>ダイアログの非表示処理。</summary>
        protected override IEnumerator PlayHide()
        {
            // The hide animation comes from the after-weather entry, the same entry that supplied
            // the show animation.
            string animName = this.afterSetting.HideAnimationName;
            this.transitionAnimation.Play(animName);

            while (this.transitionAnimation.enabled &&
                this.transitionAnimation.IsPlaying(animName))
            {
                yield return null;
            }
        }

        /// <summary>天気別の設定</summary>
        [System.Serializable]
        private class Setting
        {
            /// <summary>天気</summary>
            [SerializeField]
            private byte weather;

            /// <summary>OnアイコンSpriteName</summary>
            [SerializeField]
            private string iconOnSpriteName;
            
            /// <summary>OffアイコンSpriteName</summary>
            [SerializeField]
            private string iconOffSpriteName;

            /// <summary>表示アニメーション名</summary>
            [SerializeField]
            private string showAnimationName;
            
            /// <summary>非表示アニメーション名</summary>
            [SerializeField]
            private string hideAnimationName;

            /// <summary>Weather プロパティ</summary>
            public byte Weather
            {
                // These fields are filled only through serialization, and the getters expose them
                // read-only.
                get { return this.weather; }
            }

            /// <summary>IconOnSpriteName プロパティ</summary>
            public string IconOnSpriteName
            {
                get { return this.iconOnSpriteName; }
            }

            /// <summary>IconOffSpriteName プロパティ</summary>
            public string IconOffSpriteName
            {
                get { return this.iconOffSpriteName; }
            }

            /// <summary>ShowAnimationName プロパティ</summary>
            public string ShowAnimationName
            {
                get { return this.showAnimationName; }
            }

            /// <summary>HideAnimationName プロパティ</summary>
            public string HideAnimationName
            {
                get { return this.hideAnimationName; }
            }
        }
    }
}
