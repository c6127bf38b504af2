using System.Collections;
using System.IO;
using TeldaRel.AssetBundle;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// The movies played full screen from files.
    /// </summary>
    public class MovieFileProvider : DirectAssetFileProvider
    {
        public static string Folder
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "Movie"); }
        }

        public override string AssetBundleIncludedName
        {
            get { return "movie"; }
        }

        protected override string OutputFolder
        {
            get { return Folder; }
        }

        public static IEnumerator RemoveTrashFiles(AssetBundleInfo[] infos)
        {
            return RemoveTrashFiles(Folder, infos);
        }
    }
}
