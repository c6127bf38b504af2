/*
 * Replaces the scene's lightmaps with textures taken from the shared resource cache. This happens
 * at Awake, at Start, or only when SetLightMap is called, as settTimming selects. Each
 * LightMapSrcData pairs a cache key with the lightmap slot it fills.
 */
namespace Landetix.GameComponent.Pvp.FlagField
{
	using System.Collections.Generic;
	using Landetix.GameComponent.Common;
	using UnityEngine;
	using Debug = global::Debug;

	/// <summary>
	/// アセットを事前ロードしている前提なので
	/// プロジェクトが異なれば別ノード
	/// </summary>
	public class PvpLightMapper : MonoBehaviour
	{
		[System.Serializable]
		public class LightMapSrcData
		{
			public string TextureAssetPath;
			public int idx;
		}

		[SerializeField] 
		public List<LightMapSrcData> lightMapDataList = new List<LightMapSrcData>();

		public enum Settimming
		{
			OnAwake,

			OnStart,

			None,
		}

		[SerializeField] 
		public Settimming settTimming = Settimming.None;

		private void Awake()
		{
			if (settTimming == Settimming.OnAwake)
			{
				SetLightMap();
			}
		}

		private void Start()
		{
			if (settTimming == Settimming.OnStart)
			{
				SetLightMap();
			}
		}

		public void ClearLightMapAll()
		{
			// LightmapSettings.lightmaps hands out a copy of the array, so the cleared entries
			// take effect only once the array is assigned back.
			var lightmaps = LightmapSettings.lightmaps;
			foreach (var lightmap in lightmaps)
			{
				lightmap.lightmapFar = null;
				lightmap.lightmapNear = null;
			}
			LightmapSettings.lightmaps = lightmaps;
		}

		private Texture2D LoadLightMapTexture(LightMapSrcData mapData)
		{
			// A cached resource that is not a Texture2D also ends up null here.
			var texture2d = Load(mapData.TextureAssetPath) as Texture2D;
			if (texture2d	== null)
			{
				Debug.LogError(string.Format("failed to resourceCache.GetResource<Texture2D>( {0} )", mapData.TextureAssetPath));
			}
			return texture2d;
		}

		public void SetLightMap()
		{
			ClearLightMapAll();

			if (lightMapDataList == null) { return; }

			// The array is sized to the largest idx plus one and always has at least one entry.
			// idx values 0 and 2 give three entries, with the one at 1 left empty; an empty list
			// gives a single empty entry. Negative idx values are logged and skipped.
			var maxIndex = 0;
			foreach (var data in lightMapDataList)
			{
				maxIndex = Mathf.Max(maxIndex, data.idx);
			}


			var lightmaps = new LightmapData[maxIndex + 1];
			for(var i = 0;i < lightmaps.Length;  ++i)
			{
				lightmaps[i] = new LightmapData();
			}

			foreach (var data in lightMapDataList)
			{
				var index = data.idx;
				if(0 > index || index >= lightmaps.Length)
				{
					Debug.LogError(string.Format("failed to set light map idx[{0}], length[{1}]",index, lightmaps.Length));
					continue;
				}
				// Only the far lightmap is set, and a failed load stores null.
				lightmaps[index].lightmapFar = LoadLightMapTexture(data);
			}

			LightmapSettings.lightmaps = lightmaps;
		}

		private static Object Load(string basePathWithExt)
		{
			Object result = null;
			var cache = CachedResourceManager.Instance.ResourceCache;
			result = cache.GetResource<Texture>(basePathWithExt);
			return result;
		}
	}
}
