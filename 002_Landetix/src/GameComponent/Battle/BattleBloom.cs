/*
 * Full-screen bloom for the battle camera, drawn at quarter resolution through four shader passes
 * and scaled by Intensity. Intensity also drives an optional overlay renderer, whose alpha rises
 * as intensity climbs from DefaultIntensity towards MaxIntensity. StartFade tweens Intensity over
 * time through iTween, which calls FadeUpdate and FadeComplete by name. A counter of running fades
 * keeps the component enabled until the last fade ends, then restores the enabled state saved when
 * the first one began.
 */
using UnityEngine;
using Landetix.GameComponent.Common.ImageEffect;

namespace Landetix.GameComponent.Battle
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class BattleBloom : ImageEffectBase
    {
        [SerializeField]
        private float intensity = 0.5f;

        /// <summary>
        /// Not serialized, so only code in this class sets it; it feeds the x component of the
        /// shader parameter.
        /// </summary>
        private float colorMixBlend = 0.25f;
        private float defaultIntensity = 0.5f;
        public static readonly string _shaderID = "Landetix/Battle/Img/Bloom";
        public const float MaxIntensity = 2.0f;
        /// <summary>
        /// Chosen in OnEnable and used for both quarter-size temporaries.
        /// </summary>
        private RenderTextureFormat rtFormat = RenderTextureFormat.Default;
        /// <summary>
        /// Enabled state saved when the first of several overlapping fades starts, and restored
        /// when the last one finishes.
        /// </summary>
        private bool defaultEnableFlag;
        private Renderer replacementFadeRenderer;
        /// <summary>
        /// Number of fades started but not yet completed.
        /// </summary>
        private int fadeEffectStackCount;

        public float Intensity
        {
            get
            {
                return intensity;
            }

			set
			{
			    intensity = value;
    
				if (replacementFadeRenderer != null)
				{
				    // replacementFadeRendererの透過度を決めていく
					float fadeFactor = 0.0f;
					// Range of intensity above the default over which the overlay fades in; with
					// the defaults 0.5 and 2.0 it is 1.5. If the default is 2.0 or more, t is not
					// positive and the overlay stays hidden.
					float t = MaxIntensity - DefaultIntensity;
					if (t > 0)
					{
						// Example with default 0.5: a value of 1.25 gives 0.75 / 1.5 = 0.5, and
						// the square root below raises it to about 0.71. Values at or below the
						// default give 0.
						fadeFactor = Mathf.Clamp01((value - DefaultIntensity) / t);
						fadeFactor = Mathf.Pow(fadeFactor, 0.5f);     // 0.5乗にすることで、中央付近の明るさを底上げする
					}

					if (fadeFactor > 0)
					{
						replacementFadeRenderer.material.color = new Color(1, 1, 1, fadeFactor);
						replacementFadeRenderer.enabled = true;
					}
					else
					{
					    // fadeFactor が0以下の場合には非表示に
						replacementFadeRenderer.enabled = false;
					}
				}
			}
        }

        public  float DefaultIntensity
        {
            get
            {
                return defaultIntensity;
            }
			set
			{
				defaultIntensity = value;
			}
        }

		/// <summary>
		/// Resets the new renderer to opaque white; whether it is shown is decided by the next
		/// Intensity set.
		/// </summary>
		public void SetReplacementFadeRenderer(Renderer renderer)
		{
			replacementFadeRenderer = renderer;

			if (replacementFadeRenderer != null)
			{
				replacementFadeRenderer.material.color = new Color(1, 1, 1, 1);
			}
		}

		/// <summary>
		/// Captures the inspector value, so the overlay fade is measured from the intensity the
		/// camera starts with.
		/// </summary>
		void Awake()
		{
			defaultIntensity = intensity;
		}

        protected override void OnEnable()
        {
            // RGB565 が使えるかどうかでテンポラリのフォーマットを切り替える. 
            rtFormat = SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565) ? RenderTextureFormat.RGB565 : RenderTextureFormat.Default;
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override string GetShaderID()
        {
            return _shaderID;
        }

        /// <summary>
        /// Outside play mode the config is not consulted and this returns false.
        /// </summary>
        protected override bool IsForceDisable()
        {
            if (Application.isPlaying)
            {
                return BattleGraphicsConfig.Instance.Config.DisableBloom;
            }

            return false;
        }

        public void StartFade(float timeSpan, float startPower, float destPower, float delayTime = 0.0f)
        {
			// A zero or negative length applies the end value at once, without touching the fade
			// counter or the enabled flag.
			if (timeSpan <= 0.0f)
			{
				Intensity = destPower;
				return;
			}

			iTween.ValueTo(gameObject, iTween.Hash("from", startPower, "to", destPower, "time", timeSpan, "delay", delayTime, "easetype", iTween.EaseType.easeOutSine, "onupdate", "FadeUpdate", "oncomplete", "FadeComplete"));

			// Only the first of overlapping fades records the enabled state, so a later fade does
			// not save the forced true as the state to restore.
			++fadeEffectStackCount;
			if (fadeEffectStackCount == 1)
			{
				defaultEnableFlag = enabled;
			}
			enabled = true;
        }

        void FadeUpdate(float value)
        {
			Intensity = value;
        }

		void FadeComplete()
		{
			--fadeEffectStackCount;
			if (fadeEffectStackCount == 0)
			{
				enabled = defaultEnableFlag;
			}
		}

        // Pass に今の絵を Shader に連携して、description に絵を吐く.
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            this.AppyImageEffect(source, destination);
        }

        public override void AppyImageEffect(RenderTexture source, RenderTexture destination)
        {
            // ブラーをかけるために一度、テンポラリに絵を書き込んであげて、それを次のパスに渡したりする.
            RenderTexture step1_color_to_tmp1 = RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0, rtFormat);
            // Both temporaries are a quarter size in each axis, e.g. 1920x1080 becomes 480x270,
            // with integer division rounding down.
            RenderTexture step2_tmp1_to_tmp2 = RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0, rtFormat);
            // x is 0.25 * 0.25 = 0.0625 with the current blend, and w is 1 - intensity, so the
            // default 0.5 gives 0.5.
            _Material.SetVector("_Parameter", new Vector4(colorMixBlend * 0.25f, 0.0f, 0.0f, 1.0f - intensity));

            // Blit(RenderTexture source, RenderTexture dest, Material mat, int passNr = -1)
            // -> Copies source texture into destination render texture with a shader.
            Graphics.Blit(source, step1_color_to_tmp1, _Material, 1);
            Graphics.Blit(step1_color_to_tmp1, step2_tmp1_to_tmp2, _Material, 2);	// ブラー処理.

            step1_color_to_tmp1.DiscardContents();										// 不要になったので, 

            Graphics.Blit(step2_tmp1_to_tmp2, step1_color_to_tmp1, _Material, 3);	// カラーを混ぜる処理.
            // tmp1 now holds the mixed blur and must stay alive until the final pass reads it as
            // _Bloom, which is why both temporaries are released only afterwards.
            _Material.SetTexture("_Bloom", step1_color_to_tmp1);
            // Pass 0 draws the source to the destination with _Bloom bound.
            Graphics.Blit(source, destination, _Material, 0);

            RenderTexture.ReleaseTemporary(step1_color_to_tmp1);
            RenderTexture.ReleaseTemporary(step2_tmp1_to_tmp2);
        }
    }
}
