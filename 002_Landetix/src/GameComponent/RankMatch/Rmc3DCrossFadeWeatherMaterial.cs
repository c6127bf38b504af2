/*
 * Cross-fades a background renderer's texture and tint between weather states. Initialize builds a
 * new material from a fixed shader, copies the renderer's current properties into it, and installs
 * the texture for the normal state at full blend. SetWeather starts a coroutine that puts the old
 * weather's texture into _MainTex and the new one into _SubTex. It then drives _LerpFactor from 0
 * to 1 over the duration while it blends _TintColor toward the color registered for the new
 * weather. lastWeather and crossFadeValue record the target and the progress, and SetWeather reads
 * them to decide whether a new fade is needed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    /* ==========================================================================================
     * 背景の天気
     * ========================================================================================== */
    public class Rmc3DWeatherTexture
    {

        /// <summary>
        /// Pairs one weather state with its background texture; both values are fixed at
        /// construction, and GetTexture looks entries up by weather.
        /// </summary>
        public RmcFeverState weather { get; private set; }
        public Texture2D texture { get; private set; }

        public Rmc3DWeatherTexture(RmcFeverState _weather, Texture2D _texture)
        {
            weather = _weather;
            texture = _texture;
        }
    }

    /* ==========================================================================================
     * 背景のマテリアル
     * ========================================================================================== */
    [RequireComponent(typeof(Renderer))]
    public class Rmc3DCrossFadeWeatherMaterial : GameBehaviour
    {
        /* ==========================================================================================
         * 指定するシェーダー
         * ========================================================================================== */
        static readonly string ShaderName = "Landetix/RankMatch/Rmc3D/RankMatchBackGround";

        /* ==========================================================================================
         * 色つけるタイミングが特別に無かったら指定する
         * ========================================================================================== */
        static readonly Color DefaultMaterialColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        /* ==========================================================================================
         * 天気ごとの情報入れるやつ
         * ========================================================================================== */
        List<Rmc3DWeatherTexture> weatherTextures;        // 天気ごとのテクスチャ

        /* ==========================================================================================
         * レンダラー
         * ========================================================================================== */
        [SerializeField]
        Renderer thisRendererCache;     // レンダラー

        /// <summary>
        /// Uses the serialized renderer when one is assigned in the inspector, and otherwise
        /// fetches it with GetComponent on first access.
        /// </summary>
        Renderer ThisRenderer
        {
            get
            {
                if (thisRendererCache == null)
                {
                    thisRendererCache = GetComponent<Renderer>();
                }
                return thisRendererCache;
            }
        }

        /* ==========================================================================================
         * 天気が移行し始める瞬間の天気情報入るやつ
         * ========================================================================================== */
        public RmcFeverState lastWeather { get; private set; }      

        
        /// <summary>
        /// Fade progress: Initialize sets it to 1, and each coroutine frame writes the unclamped
        /// factor to it, so it can slightly exceed 1 on the last frame; any value below 1 means a
        /// fade was interrupted.
        /// </summary>
        float crossFadeValue;
        /// <summary>
        /// Must run before SetWeather, SetMaterialColor or GetMaterialColor, because it creates
        /// both lookup lists; calling it again discards every color registered with
        /// SetMaterialColor.
        /// </summary>
        public void Initialize(List<Rmc3DWeatherTexture> weatherTextures)
        {
            this.weatherTextures = weatherTextures;

            /* ==========================================================================================
             * 天気を通常に戻して遷移開始地点を初期化
             * ========================================================================================== */
            lastWeather = RmcFeverState.Normal;

            /* ==========================================================================================
             * 天気の洗練をいっぱいに初期化
             * ========================================================================================== */
            crossFadeValue = 1f;

            // Replaces the color list with an empty one, so until SetMaterialColor is called every
            // weather falls back to DefaultMaterialColor.
            CreateMaterialColor();

            /* ==========================================================================================
             * シェーダーの種類を取得して
             * ========================================================================================== */
            var mat = new Material(Shader.Find(ShaderName));

            // Reading ThisRenderer.material makes Unity give this renderer its own material
            // instance, and its textures and values are copied onto the new shader's material.
            mat.CopyPropertiesFromMaterial(ThisRenderer.material);

            /* ==========================================================================================
             * マテリアルのテクスチャをサブ背景として指定
             * ========================================================================================== */
            mat.SetTexture("_SubTex", GetTexture(lastWeather));

            /* ==========================================================================================
             * lerpするパラメーターと、今の色を初期化
             * ========================================================================================== */
            mat.SetFloat("_LerpFactor", crossFadeValue);
            // The tint starts at the default gray rather than at a registered color, so the first
            // SetWeather fades from this gray.
            mat.SetColor("_TintColor", DefaultMaterialColor);

            /* ==========================================================================================
             * できたマテリアルで上書きしてるやつね
             * ========================================================================================== */
            ThisRenderer.material = mat;
        }

        
        /* ==========================================================================================
         * TearDown
         * ========================================================================================== */
        public void OnDestroy()
        {
            /* ==========================================================================================
             * 天気情報を入れてたリスト消すのね
             * ========================================================================================== */
            weatherTextures = null;
        }

        
        /* ==========================================================================================
         * 天気ごとのルールを作るのね
         * ========================================================================================== */
        private class WeatherMaterialColor
        {
            /// <summary>
            /// Weather is fixed at construction, while color stays writable so that
            /// SetMaterialColor can update an existing entry in place.
            /// </summary>
            public RmcFeverState weather { get; private set; }
            public Color color;

            public WeatherMaterialColor(Color _color, RmcFeverState _weather)
            {
                color = _color;
                weather = _weather;
            }
        }

        
        /* ==========================================================================================
         * matの天気ごとの色設計するやつや
         * ========================================================================================== */
        List<WeatherMaterialColor> weatherMaterialColors;
        /// <summary>
        /// The list is built in a local variable and then assigned to the field, so a reader never
        /// sees a half-built list.
        /// </summary>
        void CreateMaterialColor()
        {
            var weatherMaterialColors = new List<WeatherMaterialColor>();
            this.weatherMaterialColors = weatherMaterialColors;
        }

        #region color
        /* ==========================================================================================
         * 色を設定
         * ========================================================================================== */
        public void SetMaterialColor(RmcFeverState weather, Color materialColor)
        {
            // Works as an upsert: the first call for a weather adds an entry, and later calls
            // overwrite its color. A changed color takes effect only at the next SetWeather,
            // because the fade reads the target color once when it starts.
            var weatherMaterialColor = weatherMaterialColors.Find(x => x.weather == weather);
            if (weatherMaterialColor == null)
            {
                weatherMaterialColor = new WeatherMaterialColor(materialColor, weather);
                weatherMaterialColors.Add(weatherMaterialColor);
            }
            else
            {
                weatherMaterialColor.color = materialColor;
            }
        }

        /* ==========================================================================================
         * 色を探して返す
         * ========================================================================================== */
        public Color GetMaterialColor(RmcFeverState weather)
        {
            // Weathers with no registered color return the same gray that Initialize installs.
            var weatherMaterialColor = weatherMaterialColors.Find(x => x.weather == weather);
            if (weatherMaterialColor == null)
            {
                return DefaultMaterialColor;
            }
            return weatherMaterialColor.color;
        }
        #endregion


        #region 天気編集
        /* ==========================================================================================
         * 天気をセットする
         * ========================================================================================== */
        IEnumerator weatherCrossAnime;
        /// <summary>
        /// Any running fade is stopped before the check, so a call that needs no change still halts
        /// a fade in progress.
        /// </summary>
        public void SetWeather(RmcFeverState weather, float duration = 2f)
        {
            /* ==========================================================================================
             * weatherCrossAnimeに何かやること入ってたら初期化しなおす
             * ========================================================================================== */
            if (weatherCrossAnime != null)
            {
                StopCoroutine(weatherCrossAnime);
                weatherCrossAnime = null;
            }

            // A new fade starts only for a different weather or to finish an interrupted one;
            // repeating the current weather once its fade has completed does nothing.
            if (isNeedChange(weather))
            {
                weatherCrossAnime = SetWeatherBody(weather, duration);
                StartCoroutine(weatherCrossAnime);
            }
        }

        /* ==========================================================================================
         * そもそも変わるのかの確認するやつ
         * ========================================================================================== */
        bool isNeedChange(RmcFeverState targetWeather)
        {
            // For example, if a fade toward one weather is stopped at 0.4 and then the same
            // weather is requested again, the first test fails but crossFadeValue is 0.4, so the
            // fade runs again.
            if (lastWeather != targetWeather)
            {
                return true;
            }
            if (crossFadeValue < 1f)
            {
                return true;
            }
            return false;
        }

        /* ==========================================================================================
         * マテリアルに設定するテクスチャを手に入れるやつや
         * ========================================================================================== */
        Texture2D GetTexture(RmcFeverState weather)
        {
            // Returns the first texture whose weather matches; a weather with no entry logs an
            // error and returns null, and that null is then set on the material.
            var weatherTexture = weatherTextures.Find(x => x.weather == weather);

            if (weatherTexture == null)
            {
                Debug.LogError(string.Format("failed to fined weather texture of {0}", weather));
                return null;
            }
            return weatherTexture.texture;
        }

        IEnumerator SetWeatherBody(RmcFeverState weather, float duration)
        {
            // 変わる前の天気を保存する
            var nowWeather = lastWeather;
            // The previous weather is read before lastWeather is overwritten. Because
            // StartCoroutine runs this part at once, lastWeather already holds the new target when
            // SetWeather returns.
            var targetWeather = weather;
            // When this fade resumes an interrupted one toward the same weather, nowWeather and
            // targetWeather are equal, so both texture slots receive the same texture.
            lastWeather = weather;


            /* ==========================================================================================
             * マテリアルの背景をさっき保存した天気の情報から選んで控えておくのや
             * ========================================================================================== */
            ThisRenderer.material.SetTexture("_MainTex", GetTexture(nowWeather));

            /* ==========================================================================================
             * サブ背景をこれから変える天気に設定してドンパチさせるのね
             * ========================================================================================== */
            ThisRenderer.material.SetTexture("_SubTex", GetTexture(targetWeather));

            
            // The start color is read back from the material, so a fade that interrupts another
            // continues from the part-blended tint instead of jumping.
            var currentMatColor = ThisRenderer.material.GetColor("_TintColor");
            var dstMatColor = GetMaterialColor(weather);

            float time = 0;
            while (true)
            {
                float lerpFactor = 1f;
                if (duration > 0)
                {
                    // The factor is linear in time; for example, with the default duration of 2,
                    // at time 0.5 it is 0.25 and the tint is a quarter of the way to its target.
                    lerpFactor = time / duration;
                }

                // The shader value and the tint blend are clamped to 0..1, even though
                // crossFadeValue keeps the raw factor.
                ThisRenderer.material.SetFloat("_LerpFactor", Mathf.Clamp01(lerpFactor));

                /* ==========================================================================================
                 * these materialColorを別途用意して色の遷移をするのね
                 * ========================================================================================== */
                var _tintColor = Color.Lerp(currentMatColor, dstMatColor,
                    Mathf.Clamp01(lerpFactor));

                ThisRenderer.material.SetColor("_TintColor", _tintColor);

                // Storing the progress each frame lets isNeedChange detect a fade that was stopped
                // part-way.
                crossFadeValue = lerpFactor;

                /* ==========================================================================================
                 * もし遷移が終わってたらベッドに戻って寝てくれ
                 * つまり遷移をいっぱいにした時点で処理実行して帰ると
                 * ========================================================================================== */
                if (lerpFactor >= 1f)
                {
                    // With a zero or negative duration the factor is 1 on the first pass, so the
                    // material snaps to the new weather without yielding.
                    break;
                }

                /* ==========================================================================================
                 * lerpする時間の遷移を積み重ねて次のフレーム
                 * ========================================================================================== */
                time += Time.deltaTime;
                // Waiting one frame per step makes the fade length follow Time.deltaTime.
                yield return null;
            }
        }
        #endregion
    }
}
