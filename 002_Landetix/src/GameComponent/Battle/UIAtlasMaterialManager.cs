using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Loads the textures of the battle's cut-ins. In the NORMAL mode a texture is read through the
	/// game's resource cache by its path and extension.
	/// </summary>
	public static class UIAtlasMaterialManager
	{
		public enum LoadMode
		{
			NORMAL,
		}

		public static Object LoadObject(LoadMode loadMode, string path, string extension, string assetBundleName)
		{
			return CachedResourceManager.Instance.ResourceCache.GetResource<Object>(path + extension);
		}
	}
}
