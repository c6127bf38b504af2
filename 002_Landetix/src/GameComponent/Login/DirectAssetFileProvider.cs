using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TeldaRel;
using TeldaRel.AssetBundle;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// Writes out the files that the game reads straight from the device (sound banks, movies):
    /// each downloaded bundle of this kind is one such file, saved in the provider's folder under
    /// the bundle's name.
    /// </summary>
    public abstract class DirectAssetFileProvider : IDirectAssetFileProvider
    {
        private readonly string outputFolder;

        protected DirectAssetFileProvider(string assetBundleIncludedName, string folderName)
        {
            this.AssetBundleIncludedName = assetBundleIncludedName;
            this.outputFolder = FolderOf(folderName);
        }

        public string AssetBundleIncludedName { get; private set; }

        /// <summary>
        /// The folder of the device's data that holds a provider's files.
        /// </summary>
        protected static string FolderOf(string folderName)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, folderName);
        }

        public IEnumerator SaveFilesFromAssetBundle(AssetBundleInfo info, string assetBundlePath, IWaitObject waitObject, Action<AssetBundleError> errorReport)
        {
            try
            {
                Directory.CreateDirectory(outputFolder);
                File.Copy(assetBundlePath, Path.Combine(outputFolder, info.Name), true);
            }
            catch (Exception e)
            {
                errorReport(new AssetBundleError(info.Name, e.Message));
            }
            yield return null;
        }

        /// <summary>
        /// Deletes, one file a frame, the files of the folder that no bundle of infos names any more.
        /// </summary>
        protected static IEnumerator RemoveTrashFiles(string folderName, AssetBundleInfo[] infos)
        {
            string folder = FolderOf(folderName);
            if (!Directory.Exists(folder))
            {
                yield break;
            }
            var names = new HashSet<string>();
            foreach (var info in infos)
            {
                names.Add(info.Name);
            }
            foreach (string path in Directory.GetFiles(folder))
            {
                if (!names.Contains(Path.GetFileName(path)))
                {
                    File.Delete(path);
                    yield return null;
                }
            }
        }
    }
}
