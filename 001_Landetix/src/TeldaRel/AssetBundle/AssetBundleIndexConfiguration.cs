/*
 * Holds an asset bundle index and the list of bundles already downloaded, along with the version
 * and base URL passed on to AssetBundleIndexInfo.
 */
using System.Collections.Generic;

namespace TeldaRel.AssetBundle
{
    public class AssetBundleIndexConfiguration : AssetBundleIndexInfo
    {
        public AssetBundleIndexConfiguration(AssetBundleIndex assetBundleIndex, List<AssetBundleInfo> downLoadedAssetBundleInfoList, string version, string baseUrl) :base(version, baseUrl)
        {
            this.DownLoadedAssetBundleInfoList = downLoadedAssetBundleInfoList;
            this.AssetBundleIndex = assetBundleIndex;
        }

        /// <summary>
        /// ToArray builds a new array on each read, but the list is held by reference, so later
        /// changes to the caller's list show up here.
        /// </summary>
        public AssetBundleInfo[] DownLoadedAssetBundleInfos
        {
            get { return DownLoadedAssetBundleInfoList.ToArray(); }
        }
        public AssetBundleIndex AssetBundleIndex { get; private set; }
        private List<AssetBundleInfo> DownLoadedAssetBundleInfoList;
    }
}
