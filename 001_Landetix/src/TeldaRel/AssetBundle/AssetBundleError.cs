namespace TeldaRel.AssetBundle
{
    /// <summary>
    /// A failure with one asset bundle: which one, and what went wrong.
    /// </summary>
    public class AssetBundleError
    {
        public AssetBundleError(string assetBundleName, string message)
        {
            this.AssetBundleName = assetBundleName;
            this.Message = message;
        }

        public string AssetBundleName { get; private set; }

        public string Message { get; private set; }
    }
}
