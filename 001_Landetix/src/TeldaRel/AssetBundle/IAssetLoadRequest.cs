using UnityEngine;

namespace TeldaRel.AssetBundle
{
    /// <summary>
    /// Wait for this request to finish before reading Assets or calling GetAsset.
    /// </summary>
    public interface IAssetLoadRequest<T> : IWaitObject where T : UnityEngine.Object
    {
        /// <summary>
        /// ロードしたアセット
        /// 読み込みが終わっていない間は全てnull
        /// </summary>
        T[] Assets { get; }

        /// <summary>
        /// ロードしたアセットの取得関数
        /// </summary>
        /// <returns>名称nameから取得したアセット</returns>
        T GetAsset(string name);
    }
}
