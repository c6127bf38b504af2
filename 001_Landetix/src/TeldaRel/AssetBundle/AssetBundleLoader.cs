using System.IO;
using TeldaRel.Transaction;
using UnityEngine;

namespace TeldaRel.AssetBundle
{
    /// <summary>
    /// Loads the game's art by its path from the downloaded asset bundles. No asset server is
    /// reached from this build: a fetch finishes at once with nothing to download, no bundle is
    /// saved, the characters' bust-ups are what is preloaded, and an asset loads as the engine's
    /// blank placeholder (Resources).
    /// </summary>
    public static class AssetBundleLoader
    {
        private static readonly AssetBundleInfo[] savedAssetBundleInfos = new AssetBundleInfo[0];

        /// <summary>
        /// The paths of the assets loaded ahead into memory: the bust-up of each character of the
        /// master data in the heap ("Textures/Character/BustUps/ID.png"), which the loading screen shows.
        /// </summary>
        public static string[] PreloadedPathArray
        {
            get
            {
                var characters = HeapManager.Get(TransactionSetting.MasterClassPrefix + "CharacterMaster") as Dao;
                if (characters == null)
                {
                    return new string[0];
                }
                return characters.Entries<DaoEntry>().ConvertAll(entry => "Textures/Character/BustUps/" + entry.ID + ".png").ToArray();
            }
        }

        /// <summary> The bundles saved on the device. </summary>
        public static AssetBundleInfo[] GetAllAssetBundleInfos()
        {
            return savedAssetBundleInfos;
        }

        /// <summary> The asset at path (its file name with extension). </summary>
        public static T Load<T>(string path) where T : Object
        {
            return Resources.Load<T>(Path.ChangeExtension(path, null));
        }

        /// <summary> Every asset of the file at path, such as the sprites of a sheet. </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return new T[0];
        }

        /// <summary> The asset at path if it was preloaded, else null. </summary>
        public static T LoadFromPreloaded<T>(string path) where T : Object
        {
            return System.Array.IndexOf(PreloadedPathArray, path) >= 0 ? Load<T>(path) : null;
        }

        /// <summary>
        /// Downloads the bundles that changed since the last fetch and hands each to the provider
        /// of its name to write out its files; here there is nothing to download.
        /// </summary>
        public static IAssetDownloadWaitObject FetchAllWithPostProcess(IDirectAssetFileProvider[] providers)
        {
            return new FinishedDownload();
        }

        private class FinishedDownload : IAssetDownloadWaitObject
        {
            public bool IsDone { get { return true; } }

            public bool IsSuccess { get { return true; } }

            public TeldaRel.Transaction.TransactionError ErrorObj { get { return null; } }

            public AssetProgressStatus AssetProgressStatus { get { return AssetProgressStatus.DONE; } }

            public int CurrentDownloadingAssetPriority { get { return 0; } }

            public float DownloadProgress { get { return 1f; } }

            public ulong TotalBytes { get { return 0; } }

            public ulong DownloadedBytes { get { return 0; } }

            public ulong SavedBytes { get { return 0; } }

            public bool IsProgressing { get { return false; } }

            public string DownloadUrl { get { return string.Empty; } }

            public string AssetVersion { get { return string.Empty; } }

            public int TotalAssetBundleCount { get { return 0; } }

            public int DownloadedAssetBundleCount { get { return 0; } }

            public int SavedAssetBundleCount { get { return savedAssetBundleInfos.Length; } }
        }
    }
}
