/*
 * Ties the movie asset folder to DirectAssetFileProvider and exposes the folder path and the
 * trash-file cleanup as static members, so callers need no instance.
 */
using System.Collections;
using TeldaRel.AssetBundle;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// The movies played full screen from files.
    /// </summary>
    public class MovieFileProvider : DirectAssetFileProvider
    {
        private const string FolderName = "Movie";

        public MovieFileProvider() : base("movie", FolderName)
        {
        }

        public static string Folder
        {
            get { return FolderOf(FolderName); }
        }

        public static IEnumerator RemoveTrashFiles(AssetBundleInfo[] infos)
        {
            // The infos are passed on with this folder name; the base class decides which files
            // count as trash.
            return RemoveTrashFiles(FolderName, infos);
        }
    }
}
