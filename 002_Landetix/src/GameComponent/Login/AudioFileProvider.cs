using System.Collections;
using TeldaRel.AssetBundle;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// The sound banks that the audio device loads from files.
    /// </summary>
    public class AudioFileProvider : DirectAssetFileProvider
    {
        private const string FolderName = "Sound";

        public AudioFileProvider() : base("sound", FolderName)
        {
        }

        public static IEnumerator RemoveTrashFiles(AssetBundleInfo[] infos)
        {
            return RemoveTrashFiles(FolderName, infos);
        }
    }
}
