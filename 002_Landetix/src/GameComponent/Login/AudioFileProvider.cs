using System.Collections;
using System.IO;
using TeldaRel.AssetBundle;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// The sound banks that the audio device loads from files.
    /// </summary>
    public class AudioFileProvider : DirectAssetFileProvider
    {
        public static string Folder
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "Sound"); }
        }

        public override string AssetBundleIncludedName
        {
            get { return "sound"; }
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
