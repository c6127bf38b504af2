using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    /// <summary>
    /// Play takes a callback so that callers can wait for the cut-in to finish before they
    /// continue.
    /// </summary>
    public interface ICutInController
    {
        /// <summary>
        /// 初期化.
        /// </summary>
        void Initialize();

        /// <summary>
        /// 画面演出のリクエストをする.
        /// </summary>
        /// <param name="callback">
        /// カットイン終了時に処理終了を知らせるコールバック
        /// </param>
        void Play(System.Action callback);
    }
}
