/*
 * Holds battle graphics quality switches, chosen once from the device tier. The static Instance
 * property builds a new GameObject carrying this component on first access, then runs Setup, which
 * replaces the Configs object with values for a very low, low or other device. Callers read flags
 * through Config, which falls back to an all-default Configs if none exists yet. When the object
 * is destroyed, OnDestroy drops the config and clears the static reference, so the next Instance
 * access creates and sets up a fresh object.
 */
using UnityEngine;
using Landetix.GameComponent.Common.ImageEffect;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.ImageEffect;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// 戦闘内GraphicsConfig
    /// </summary>
    public class BattleGraphicsConfig : GameBehaviour
    {
        /// <summary>
        /// Config
        /// </summary>
        public class Configs
        {
            public bool DisableDropTrail;
            public int SkillGaugePerDropAura;
            public bool IsBGTextureSD;
            public bool IsBGShaderLow;
            public bool DisableBGUVScrollAnime;
            public bool DisableBGEffect;
            public bool DisableAttackEffect;
            public bool DisableMoveEffect;
            public bool DisablePerPawnHitEffect;
            public bool DisablePawnShadow;
            public bool DisableLighting;
            public int PawnTrimCount;
            public bool DisableBloom;
            public bool DisableRadialBlur;
            public bool DisableFeedBackBlur;
            public int TargetFPS;
        }

        /// <summary>
        /// 実体
        /// </summary>
        private Configs config;
        /// <summary>
        /// Config
        /// </summary>
        public Configs Config
        {
            // Lazy fallback: before Setup, or after OnDestroy, this yields a Configs with every
            // flag false and both counts and TargetFPS at zero.
            get {
                if(config == null){
                    config = new Configs();
                }
                return config; 
            }
        }



        /// <summary>
        /// インスタンス
        /// </summary>
        private static BattleGraphicsConfig instance = null;
        /// <summary>
        /// Bloomの現在状況検証用ブール
        /// </summary>
        public bool IsDisableBloomFade
        {
            // True when bloom is off, either through this battle config or through the global
            // image effect setting; either one alone is enough.
            get
            {
                if (Config.DisableBloom || ImageEffectSetting.IsDisableImageEffect())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 初期設定
        /// </summary>
        public void Setup()
        {
            // Setup always starts from a new Configs, so earlier values never carry over. Very low
            // is tested before low, so a device that reports both gets the very low set.
            config = new Configs();
            if (UtilFunc.IsDeviceVeryLow)
            {
                config.DisableDropTrail = true;
                // The very low tier differs from the others here with 10 instead of 7, and it is
                // the only tier that also switches the background to SD textures and turns off UV
                // scrolling and background effects.
                config.SkillGaugePerDropAura = 10;
                config.IsBGTextureSD = true;
                config.IsBGShaderLow = true;
                config.DisableBGUVScrollAnime = true;
                config.DisableBGEffect = true;
                config.DisableAttackEffect = false;
                config.DisableMoveEffect = true;
                config.DisablePerPawnHitEffect = true;
                config.DisablePawnShadow = true;
                config.DisableLighting = true;
                config.PawnTrimCount = 5;
                config.DisableBloom = true;
                config.DisableRadialBlur = true;
                config.DisableFeedBackBlur = true;
                // In every tier the frame target is capped at 30: a GameTargetFps.Value of 60
                // gives 30, and 20 stays 20.
                config.TargetFPS = Mathf.Min(30, GameTargetFps.Value);
            }
            else if (UtilFunc.IsDeviceLow)
            {
                config.DisableDropTrail = true;
                config.SkillGaugePerDropAura = 7;
                config.IsBGTextureSD = false;
                config.IsBGShaderLow = true;
                config.DisableBGUVScrollAnime = false;
                config.DisableBGEffect = false;
                config.DisableAttackEffect = false;
                config.DisableMoveEffect = true;
                config.DisablePerPawnHitEffect = true;
                config.DisablePawnShadow = false;
                config.DisableLighting = false;
                config.PawnTrimCount = 5;
                config.DisableBloom = true;
                config.DisableRadialBlur = true;
                config.DisableFeedBackBlur = true;
                config.TargetFPS = Mathf.Min(30, GameTargetFps.Value);
            }
            else
            {
                // Other devices keep most effects on. They still disable per-pawn hit effects, as
                // the lower tiers do, and use a PawnTrimCount of 3 instead of 5.
                config.DisableDropTrail = false;
                config.SkillGaugePerDropAura = 7;
                config.IsBGTextureSD = false;
                config.IsBGShaderLow = false;
                config.DisableBGUVScrollAnime = false;
                config.DisableBGEffect = false;
                config.DisableAttackEffect = false;
                config.DisableMoveEffect = false;
                config.DisablePerPawnHitEffect = true;
                config.DisablePawnShadow = false;
                config.DisableLighting = false;
                config.PawnTrimCount = 3;
                config.DisableBloom = false;
                config.DisableRadialBlur = false;
                config.DisableFeedBackBlur = false;
                config.TargetFPS = Mathf.Min(30, GameTargetFps.Value);
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        private void OnDestroy()
        {
            // Clearing the static field makes Instance build a new object later instead of
            // returning this destroyed one.
            config = null;
            Delete();
        }

        /// <summary>
        /// 戦闘中のグラフィック情報
        /// </summary>
        public static BattleGraphicsConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    // Setup runs only on an access that finds no cached instance. Later accesses
                    // return the same object without reading the device tier again.
                    instance = Create();
                    if (instance != null)
                    {
                        instance.Setup();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 生誕作業
        /// </summary>
        private static BattleGraphicsConfig Create()
        {
                // The new object has no parent, so it sits at the top of the active scene's
                // hierarchy.
                var go = new GameObject();
                go.name = "BattleGraphicsConfig";
                var instance = go.AddComponent<BattleGraphicsConfig>();
                return instance;
        }

        /// <summary>
        /// 破棄メソッド
        /// </summary>
        private static void Delete()
        {
            // Only the static reference is cleared here; the GameObject itself is not destroyed by
            // this method.
            if (instance != null)
            {
                instance = null;
            }
        }

    }
}
