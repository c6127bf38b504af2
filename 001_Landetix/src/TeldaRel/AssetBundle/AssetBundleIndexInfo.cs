namespace TeldaRel.AssetBundle
{
    /// <summary>
    /// Where an asset version comes from: its version and the address its bundles are under.
    /// </summary>
    public class AssetBundleIndexInfo
    {
        public AssetBundleIndexInfo(string version, string baseUrl)
        {
            this.Version = version;
            this.BaseUrl = baseUrl;
        }

        public string Version { get; private set; }

        public string BaseUrl { get; private set; }
    }
}
