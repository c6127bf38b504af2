/*
 * Static helpers for battle background assets. Load fetches an object by base path from Resources,
 * or through AssetBundleLoader with the extension appended. It can also open each background
 * bundle file in the temporary cache's AssetBundle folder in turn until one contains the asset.
 * The asset database mode only logs an error. AreaTypeToLocationType maps an area type value to a
 * location effect type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TeldaRel.AssetBundle;
using Landetix.Model.WarField;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    public static class BattleBGAssetLoader
    {
        public enum LoadMode
        {
            FromResources,
            FromAssetBundleLoader,
            FromAssetBundleDirect,
            FromAssetDatabase,
        }

        /// <summary>
        /// Lists the .unity3d files whose name, with trailing digits removed, equals
        /// AssetBundleNamePrefix, and returns each name without its extension. For example, the
        /// prefix followed by 12 and .unity3d yields the prefix followed by 12. The order is
        /// whatever Directory.GetFiles returns.
        /// </summary>
        private static List<string> GetBGBundleNamesFromBundlesCacheDirectory(string baseDir)
        {
            List<string> ret = new List<string>();

            string[] files = System.IO.Directory.GetFiles(baseDir);
            foreach (var file in files)
            {
                var extName = System.IO.Path.GetExtension(file);
                if (extName == ".unity3d")
                {
                    var basePath = System.IO.Path.GetFileNameWithoutExtension(file);

                    // バンドル名+ゲーム開始時のカウントになっているので
                    var bundleName = Regex.Replace(basePath, "[0-9]+$", string.Empty);
                    if (bundleName == BattleBGAssetSetting.AssetBundleNamePrefix)
                    {
                        ret.Add(basePath);
                    }
                }
            }

            return ret;
        }

        public static LocationEffectType AreaTypeToLocationType(uint _areaType)
        {
            LocationEffectType type = LocationEffectType.Normal;
            // Both castle types map to Castle and Fort maps to Fort; Plain and any unlisted value
            // give Normal.
            switch ((AreaType)(int)_areaType)
            {
                case AreaType.EnemyCastle:
                    type = LocationEffectType.Castle;
                    break;
                case AreaType.UserCastle:
                    type = LocationEffectType.Castle;
                    break;
                case AreaType.Fort:
                    type = LocationEffectType.Fort;
                    break;
                case AreaType.Plain:
                    type = LocationEffectType.Normal;
                    break;
            }
            return type;
        }

        public static Object Load(LoadMode loadMode, string basePath, string ext)
        {
            Object ret = null;
            switch (loadMode)
            {
                case LoadMode.FromResources:
                    // Resources paths take no extension, so ext is ignored in this mode.
                    ret = Resources.Load(basePath);
                    break;

                case LoadMode.FromAssetBundleLoader:
                    ret = AssetBundleLoader.Load<Object>(basePath + ext);
                    break;

                case LoadMode.FromAssetBundleDirect:
                    string baseDir = System.IO.Path.Combine(Application.temporaryCachePath, "AssetBundle") + "/";
                    List<string> bgBundleNames = GetBGBundleNamesFromBundlesCacheDirectory(baseDir);
                    foreach (string bundleName in bgBundleNames)
                    {
                        string _path = baseDir + bundleName + ".unity3d";
                        AssetBundle asb = AssetBundle.LoadFromFile(_path);
                        if (asb == null)
                        {
                            Debug.LogError("failed to CreateFromFile : " + _path);
                            continue;
                        }
                        // The asset name is basePath plus ext, and the first bundle that contains
                        // it wins.
                        ret = asb.LoadAsset(basePath + ext);
                        // Unload(false) releases the bundle but keeps the objects already loaded
                        // from it, so ret stays usable.
                        asb.Unload(false);
                        if (ret != null)
                        {
                            break;
                        }
                    }
                    break; 

                case LoadMode.FromAssetDatabase:
                    Debug.LogError(string.Format("load from asset data base is not supported out of UNITY Editor"));
                    break;
            }
            // Null when no source yields the asset or the mode is FromAssetDatabase.
            return ret;
        }
    }
}
