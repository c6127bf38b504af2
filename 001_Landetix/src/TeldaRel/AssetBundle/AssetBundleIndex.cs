namespace TeldaRel.AssetBundle
{
    /// <summary>
    /// The list of the asset bundles of one asset version.
    /// </summary>
    public class AssetBundleIndex
    {
        public AssetBundleIndex(AssetBundleInfo[] assetBundleInfos)
        {
            this.AssetBundleInfos = assetBundleInfos;
        }

        public AssetBundleInfo[] AssetBundleInfos { get; private set; }
    }
}
