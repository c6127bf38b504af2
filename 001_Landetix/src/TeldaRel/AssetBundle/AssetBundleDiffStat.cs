/*
 * Immutable record naming an asset bundle and whether it was added, updated or removed.
 */
namespace TeldaRel.AssetBundle
{
    public class AssetBundleDiffStat
    {
        public AssetBundleDiffStat(string name, AssetBundleDiffType diffType)
        {
            this.Name = name;
            this.DiffType = diffType;
        }

        public string Name { get; private set; }
        public AssetBundleDiffType DiffType { get; private set; }

        /// <summary>
        /// The three kinds of change a bundle can have.
        /// </summary>
        public enum AssetBundleDiffType
        {
            ADDED,
            UPDATED,
            REMOVED
        }
    }
}
