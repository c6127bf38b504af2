namespace TeldaRel.AssetBundle
{
    /// <summary>
    /// ダウンロードしたアセットバンドルを解凍して出力するファイルプロバイダーのインターフェースです
    /// </summary>
    public interface IDirectAssetFileProvider
    {
        /// <summary>
        /// ビルドデータに組み込まれたアセットバンドルファイルの名称
        /// </summary>
        string AssetBundleIncludedName { get; }

        /// <summary>
        /// ステップ2: 出力先にアセットファイルを生成します。<para />
        /// WinRTやAndroidには独自APIを使わないと通常パス（システムフォントやそのほかのアプリケーションフォルダ）にファイルを作成できないプラットフォームが存在するため、そのフレームワークを挟むために必要。
        /// </summary>
        /// <param name="info">ダウンロード元アセットバンドル情報</param>
        /// <param name="assetBundlePath">ダウンロードしたアセットバンドルのローカルパス</param>
        /// <param name="waitObject">処理待ち情報</param>
        /// <param name="errorReport">発生したエラーの報告用</param>
        /// <returns>コルーチン用 IEnumerator</returns>
        System.Collections.IEnumerator SaveFilesFromAssetBundle(AssetBundleInfo info, string assetBundlePath, IWaitObject waitObject, System.Action<AssetBundleError> errorReport);
    }
}
