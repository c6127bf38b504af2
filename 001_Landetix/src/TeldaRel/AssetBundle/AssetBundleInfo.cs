namespace TeldaRel.AssetBundle
{
    /// <summary>
    /// One asset bundle as the index lists it: its name, its content hash (a changed hash means a
    /// new version), its size and its download priority (lower first).
    /// </summary>
    public class AssetBundleInfo
    {
        public AssetBundleInfo(string name, string hash, ulong size, int priority)
        {
            this.Name = name;
            this.Hash = hash;
            this.Size = size;
            this.Priority = priority;
        }

        public string Name { get; private set; }

        public string Hash { get; private set; }

        public ulong Size { get; private set; }

        public int Priority { get; private set; }
    }
}
