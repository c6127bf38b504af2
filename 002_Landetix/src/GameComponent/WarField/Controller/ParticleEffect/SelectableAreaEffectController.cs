/*
 * Configures the shared particle-effect base for a selectable area. Its Initialize picks the
 * prefab path from areaType before calling the base Initialize, which loads that path. It uses a
 * loop-part start of 0 and names one loop-particle path.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Controller.ParticleEffect
{
    /// <summary>
    /// 選択可能な地形エフェクトを管理するコンポーネント。
    /// </summary>
    public class SelectableAreaEffectController : ParticleEffectControllerBase
    {
        /// <summary>
        /// 再生開始位置。
        /// </summary>
        protected override float LoopPartStartAt { get { return 0; } }

        /// <summary>
        /// エフェクトのファイル位置
        /// </summary>
        string effectPrefabPath;

        /// <summary>
        /// エフェクトのPrefabファイルパス。
        /// </summary>
        protected override string EffectPrefabPath { get { return effectPrefabPath; } }

        /// <summary>
        /// ループパーティクルパス（エフェクトルートからの相対パス）のリスト。
        /// </summary>
        protected override List<string> LoopParticleRelativePaths
        {
            // A new list with the one path is built each time the property is read.
            get { return new List<string>() { "Ground_Glow01" }; }
        }

        /// <summary>
        /// The path must be set before base.Initialize, which loads EffectPrefabPath. An areaType
        /// of 0 selects the blue01 prefab, and any other value selects blue02.
        /// </summary>
        public void Initialize(uint areaType)
        {
            // 陣営ごとに違う色に表示させる
            if (areaType == 0)
            {
                effectPrefabPath = "Prefabs/WarField/Effects/fx_corps_move_blue01";
            }
            else
            {
                effectPrefabPath = "Prefabs/WarField/Effects/fx_corps_move_blue02"; ;
            }

            // 基底クラスの初期化も行う
            base.Initialize();
        }
    }
}
