using System;
using UnityEngine;

namespace Landetix.GameComponent.Tutorial {
    /// <summary>
    /// Masks part of the UI in a tutorial.
    /// </summary>
    public interface ITutorialMask {
        /// <summary>
        /// ウィジェットが破壊されたら呼ばれる
        /// </summary>
        event Action WidgetDestroyed;

        /// <summary>
        /// 指定したゲームオブジェクトにマスク効果を与える
        /// </summary>
        /// <param name="rootGameObject">マスク効果を施したい親ゲームオブジェクト</param>
        void Mask(GameObject rootGameObject);

        /// <summary>
        /// マスク効果を開放する
        /// </summary>
        void Unmask();


        /// <summary>
        /// マスクしている矩形の中心を取得する
        /// </summary>
        Vector3 GetMaskedCenter();
    }
}
