/*
 * Resolves and loads the torch view background texture for a weather state from the
 * RankMatch3D_TorchViewBG asset bundle. The path joins a fixed directory with a file name
 * formatted from the state's suffix from Rmc3DWeatherData, and the asset is loaded with a .png
 * extension through Rmc3DUtil.
 */
using UnityEngine;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    public static class TorchView3DBackGroundTextureLoader
    {
        private static readonly string textureFileNameFormat = "kagaribi_sougen_{0}";
        private static readonly string assetbundleNameFormat = "RankMatch3D_TorchViewBG";
        private static readonly string textureDirectoryNameFormat = "Textures/RankMatch/Rmc3D/TorchView3D/BackGround";
        private static readonly string textureExtention = ".png";
        
        private static string FileName(RmcFeverState state)
        {
            // Example: a suffix S gives the name kagaribi_sougen_S.
            return string.Format(textureFileNameFormat, Rmc3DWeatherData.Suffix(state));
        }
        
        private static string DirectoryName()
        {
            return textureDirectoryNameFormat;
        }
        
        private static string AssetBundleName()
        {
            return assetbundleNameFormat;
        }

        public static Texture2D Load(RmcFeverState state)
        {
            Rmc3DUtil.LoadMode mode = Rmc3DUtil.LoadMode.FromAssetBundleLoader;
            string assetBundleName = AssetBundleName();
            string filePath = DirectoryName() + "/" + FileName(state);
            // The as cast yields null rather than throwing when the loaded object is not a
            // Texture2D.
            return Rmc3DUtil.Load(mode, filePath, textureExtention, assetBundleName) as Texture2D;
        }
    }
}
