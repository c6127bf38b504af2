using System;
using System.Collections;
using MiniJSON;
using TeldaRel;
using TeldaRel.AssetBundle;
using TeldaRel.Transaction;
using UnityEngine;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// Makes the login's job that reads the master tables held in the asset bundles.
    /// </summary>
    public static class MasterDataAssetLoadingJobCreator
    {
        private const string AssetFolder = "MasterData/";

        public static IJob Create()
        {
            return new Job(LoadMasters(), "MasterDataAssetLoading");
        }

        /// <summary>
        /// With asset masters on (the title turns them on), each master table that the bundles hold
        /// as "MasterData/TABLE.json" (a JSON list of its rows) is read into its Dao in the heap,
        /// one table a frame; the server's masters are merged into it later (GetAndMergeMasters).
        /// </summary>
        private static IEnumerator LoadMasters()
        {
            if (!TransactionSetting.EnableAssetMaster)
            {
                yield break;
            }
            foreach (string fullName in TransactionSetting.GetMasterClassFullNames())
            {
                string table = fullName.Substring(TransactionSetting.MasterClassPrefix.Length);
                var asset = AssetBundleLoader.Load<TextAsset>(AssetFolder + table + ".json");
                var rows = (asset == null || string.IsNullOrEmpty(asset.text)) ? null : Json.Deserialize(asset.text) as IList;
                if (rows == null)
                {
                    continue;
                }
                var dao = (TeldaRel.Transaction.Dao)Activator.CreateInstance(typeof(TeldaRel.Transaction.Dao).Assembly.GetType(fullName), rows);
                HeapManager.Add(dao.DictionaryKey, dao);
                yield return null;
            }
        }
    }
}
