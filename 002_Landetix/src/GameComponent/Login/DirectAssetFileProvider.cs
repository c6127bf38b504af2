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
        public abstract string AssetBundleIncludedName { get; }

        protected abstract string OutputFolder { get; }

        public IEnumerator SaveFilesFromAssetBundle(AssetBundleInfo info, string assetBundlePath, IWaitObject waitObject, Action<AssetBundleError> errorReport)
        {
            try
            {
                Directory.CreateDirectory(OutputFolder);
                File.Copy(assetBundlePath, Path.Combine(OutputFolder, info.Name), true);
            }
            catch (Exception e)
            {
                errorReport(new AssetBundleError(info.Name, e.Message));
            }
            yield return null;
        }

        /// <summary>
        /// Deletes, one file a frame, the files of folder that no bundle of infos names any more.
        /// </summary>
        protected static IEnumerator RemoveTrashFiles(string folder, AssetBundleInfo[] infos)
        {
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
