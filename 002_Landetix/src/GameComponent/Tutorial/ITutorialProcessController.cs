using Landetix.Library.Resource;
using Landetix.Model.Tutorial;
using System;

namespace Landetix.GameComponent.Tutorial {
    /// <summary>
    /// チュートリアルプロセスコントローラーインターフェイス
    /// </summary>
    public interface ITutorialProcessController {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="tutorialProcessModel">チュートリアルプロセスモデル</param>
        /// <param name="resourceCache">リソースキャッシュ</param>
        void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache);

        /// <summary>
        /// 再生開始
        /// </summary>
        /// <param name="callback">全てが終わったら呼ばれるコールバック</param>
        void Play(Action callback = null);

        /// <summary>
        /// 再生後処理
        /// </summary>
        void PlayPostProcess();
    }
}
