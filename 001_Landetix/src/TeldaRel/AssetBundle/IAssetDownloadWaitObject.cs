namespace TeldaRel.AssetBundle
{
    /// <summary>
    /// アセットアップデート進捗を確認するクラスのインターフェースです（主にダウンロード進捗）
    /// </summary>
    public interface IAssetDownloadWaitObject : IWaitObject
    {
        /// <summary> ダウンロード進捗状態 </summary>
        AssetProgressStatus AssetProgressStatus { get; }

        /// <summary> 現在ダウンロード中のアセットの優先度最大値  </summary>
        int CurrentDownloadingAssetPriority { get; }

        /// <summary> ダウンロードの進捗（0.0f-1.0f) </summary>
        float DownloadProgress { get; }

        ///  <summary> 合計ダウンロード容量（単位：Byte) </summary>
        ulong TotalBytes { get; }

        /// <summary> ダウンロード済み容量（単位：Byte) </summary>
        ulong DownloadedBytes { get; }

        /// <summary> 端末に保存したファイルの総容量（単位：Byte) </summary>
        ulong SavedBytes { get; }

        /// <summary> ダウンロード中か </summary>
        bool IsProgressing { get; }

        /// <summary> ダウンロード元URL </summary>
        string DownloadUrl { get; }

        /// <summary> アセットのバージョン </summary>
        string AssetVersion { get; }

        /// <summary> 合計アセットバンドル数 </summary>
        int TotalAssetBundleCount { get; }

        /// <summary> ダウンロード済みアセットバンドル数 </summary>
        int DownloadedAssetBundleCount { get; }

        /// <summary> 端末にキャッシュしたアセットバンドル数 </summary>
        int SavedAssetBundleCount { get; }
    }
}
