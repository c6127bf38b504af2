/*
 * Wraps one Material created from the rank-match 3D object shader, setting its default rim color,
 * tint, alpha, rim power, rim intensity and a render queue chosen by the caller. Write-only
 * properties and the SetColor and SetFloat pass-throughs set named shader properties on that
 * material. Public constants give callers the rim pulse interval, the rim power range, the
 * selected rim intensity and the friend and enemy render queues.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
    public class Rmc3DPawnMaterial
    {
        /// <summary>
        /// Rim timing and power constants for callers; the constructor applies only RimPowerMin.
        /// </summary>
        public const float RimIntervalSec = 1f;
        public const float RimPowerMin = 1.5f;
        public const float RimPowerMax = 3.5f;

        public const float SelectedRimIntensity = 1.5f;

        #region かっこ箱三味
        /// <summary>
        /// Every renderer given this Material sees any change made through this wrapper.
        /// </summary>
        public Material SharedMaterial { get; private set; }

        /* ==========================================================================================
         * ライムの色の宣言けっって～～
         * ========================================================================================== */
        static readonly Color32 DefaultRimColor = new Color32(225, 215, 0, 255);



        /// <summary>
        /// Passes any property name straight to the material, so a misspelled name has no visible
        /// effect.
        /// </summary>
        public void SetColor(string propatyName, Color value)
        {
            SharedMaterial.SetColor(propatyName, value);
        }

        public void SetFloat(string propatyName, float value)
        {
            SharedMaterial.SetFloat(propatyName, value);
        }

        /* ==========================================================================================
         * マテリアルにテクスチャつけるんけーん
         * ========================================================================================== */
        public bool DoseTextureExist
        {
            // Reports whether the material's main texture slot is filled, so callers can set a
            // texture only once.
            get
            {
                return SharedMaterial.mainTexture != null;
            }
        }

        public void SetTexture(Texture texture)
        {
            SharedMaterial.mainTexture = texture;
        }

        /// <summary>
        /// Alpha, RimPower and RimInensity are write-only; their current values can be read only
        /// from the material itself.
        /// </summary>
        public float Alpha
        {
            set
            {
                SetFloat("_Alpha", value);
            }
        }

        public float RimPower
        {
            set
            {
                SetFloat("_RimPower", value);
            }
        }

        public float RimInensity
        {
            set
            {
                SetFloat("_RimIntensity", value);
            }
        }

        #endregion

        #region 描画優先度の話
        /// <summary>
        /// In Unity, queues under 3000 draw before transparent geometry, and the higher enemy value
        /// draws enemy pawns after friend pawns.
        /// </summary>
        public const int FriendRenderQueue = 2900;
        public const int EnemyRenderQueue = 2910;
        /* ==========================================================================================
         * 色つけるタイミングが特別に無かったら指定する
         * ========================================================================================== */
        static readonly Color32 DefaultTintColor = new Color32(169, 169, 169, 128);
        #endregion


        /* ==========================================================================================
         * 指定するシェーダー
         * ========================================================================================== */
        static readonly string ShaderName = "Landetix/RankMatch/Rmc3D/RankMatch3DObject";

        /// <summary>
        /// The render queue is required at construction, so every instance has its draw order fixed
        /// from the start.
        /// </summary>
        public Rmc3DPawnMaterial(int RenderQueue)
        {
            InitMaterial(RenderQueue);
        }

        /* ==========================================================================================
         * matの設定
         * ========================================================================================== */
        private void InitMaterial(int RenderQueue)
        {
            /* ==========================================================================================
             * インスタンスにする
             * ========================================================================================== */
            this.SharedMaterial = new Material(Shader.Find(ShaderName));

            /* ==========================================================================================
             * 色の初期化
             * ========================================================================================== */
            SharedMaterial.SetColor("_RimColor", DefaultRimColor);
            // The tint uses alpha 128 out of 255, and the rim color starts at its default value.
            SharedMaterial.SetColor("_TintColor", DefaultTintColor);
            
            /* ==========================================================================================
             * 各種プロパティのattachみたいなやつ
             * ========================================================================================== */
            Alpha = 1;
            // Rim power starts at the low end of its range, and rim intensity starts at 0.
            RimPower = RimPowerMin;
            RimInensity = 0f;

            /* ==========================================================================================
             * Materialでレイヤー制御するかな
             * ========================================================================================== */
            SharedMaterial.renderQueue = RenderQueue;
        }
    }
}
