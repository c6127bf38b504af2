/*
 * Holds the battle background asset settings as a serialized asset reached through Instance, and
 * builds load paths and names from them. Static accessors expose the stored fields. BGParam
 * combines a stage, weather, location and lightmap index with the per-type AssetTypeParam entries
 * to form directory and file paths. Renderer GameObject names carry tags such as _[material:x],
 * _[mesh:x], _[fbx:x], _[shader:x] and _[tex.prop:file.ext], which the private parsers read to
 * pick materials, meshes, shaders and textures. A path is built from the base directory, then the
 * per-stage or per-weather folder, then an optional Low/ folder, then the file name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
	public class BattleBGAssetSetting : ImporterScriptableObject<BattleBGAssetSetting>
	{
		private const int prefabBundleOffset = 1;

		/// <summary>
		/// Searches assetTypeParams in order and returns the first entry with the given type, so
		/// later duplicates are never seen. When nothing matches it returns null, and logs an error
		/// unless enableErrorLog is false.
		/// </summary>
		public static AssetTypeParam GetAssetTypeParam(AssetType assetType, bool enableErrorLog = true)
		{
			AssetTypeParam param = Instance.assetTypeParams.Find(x => x.assetType == assetType);
			if(enableErrorLog && param == null) {
				Debug.LogError(string.Format("failed to get AssetTypeParam of [{0}]", assetType));
			}
			return param;
		}
		
		/// <summary>
		/// Each static accessor below reads the matching serialized field through Instance on every
		/// call; the private ones serve only the path and name builders of this class.
		/// </summary>
		public static int MinStageID  {  get { return Instance.minStageID;  } }
		public static int MaxStageID  {  get { return Instance.maxStageID;  } }
		public static int LightMapMaxCount  {  get { return Instance.lightMapMaxCount ;  } }
		public static float TextureTotalMaxMegaPixels  {  get { return Instance.textureTotalMaxMegaPixels;  } }
		private static string LightMapFileNameBase  {  get { return Instance.lightMapFileNameBase;  } }
		public static string AssetBundleNamePrefix  {  get { return Instance.assetBundleNamePrefix;  } }
		public static string BGShaderNamePrefix  {  get { return Instance.bgShaderNamePrefix;  } }
		public static List<string> BGPrefabScriptNameList  {  get { return Instance.bgPrefabScriptNameList;  } }
		public static List<string> NoLightMapShaderList  {  get { return Instance.noLightMapShaderList;  } }
		
		public static string AssetBundleOriginalFolder  {  get { return Instance.assetBundleOriginalFolder;  } }
		private static string PrefabSourceBaseFolder  {  get { return Instance.prefabSourceBaseFolder;  } }
		private static string LightmapSourceBaseFolder   {  get { return Instance.lightmapSourceBaseFolder;  } }

		private static List<string> RequireNormalShaderNameList  {  get { return Instance.requireNormalShaderNameList;  } }
		private static List<string> RequireColorShaderNameList  {  get { return Instance.requireColorShaderNameList;  } }
		private static string AnimFbxNamePostfix  {  get { return Instance.animFbxNamePostfix;  } }
		private static int MaxVertexCount  {  get { return Instance.maxVertexCount;  } }
		private static int MaxDrawCallCount  {  get { return Instance.maxDrawCallCount;  } }

		public static int MinWeatherTypeIndex  {  get { return Instance.minWeatherTypeIndex;  } }
		public static int MaxWeatherTypeIndex  {  get { return Instance.maxWeatherTypeIndex;  } }
		public static int MinLocationEffectTypeIndex  {  get { return Instance.minLocationEffectTypeIndex;  } }
		public static int MaxLocationEffectTypeIndex  {  get { return Instance.maxLocationEffectTypeIndex;  } }

		public static float VertexAnimeCost { get { return Instance.vertexAnimeCost; } }

		public enum AssetType
		{
			Prefab,
			Mesh,
			Material,
			Lightmap,
		}

		/// <summary>
		/// Chooses the folder GetDirName appends: the four-digit stage ID alone, or the stage ID
		/// plus the two-digit weather ID.
		/// </summary>
		public enum AssetDirType
		{
			PerStageID,
			PerWetherID,
		}

		[Serializable]
		public class AssetTypeParam
		{
			public AssetType assetType;
			public string baseDir;
			public string extention;
			public AssetDirType dirType;
		}


		/// <summary>
		/// Returns an empty string when the type has no entry, so callers still build a path, just
		/// without the base directory.
		/// </summary>
		public static string GetAssetTypeLoadBaseDir(AssetType assetType)
		{
			AssetTypeParam param = GetAssetTypeParam(assetType);
			if(param == null) {
				return string.Empty;
			}
			return param.baseDir;
		}

		[SerializeField] private int minWeatherTypeIndex;
		[SerializeField] private int maxWeatherTypeIndex;
		[SerializeField] private int minLocationEffectTypeIndex;
		[SerializeField] private int maxLocationEffectTypeIndex;

		/// <summary>
		/// Read by GetAssetTypeParam; every AssetType used by BGParam needs an entry here, or its
		/// directory, folder and extension pieces come back as empty strings.
		/// </summary>
		[SerializeField] private List<AssetTypeParam> assetTypeParams = new List<AssetTypeParam>();
		[SerializeField] private int minStageID = 3;
		[SerializeField] private int maxStageID = 9999;
		/// <summary>
		/// Exclusive upper bound for lightmap indexes: GetLightmapName accepts 0 to
		/// lightMapMaxCount - 1, and the loader tries at most that many lightmaps.
		/// </summary>
		[SerializeField] private int lightMapMaxCount = 2;
		[SerializeField] private float textureTotalMaxMegaPixels = 3f;
		[SerializeField] private string lightMapFileNameBase = "LightmapFar-";
		[SerializeField] private string assetBundleNamePrefix = "BattleBG";
		[SerializeField] private string bgShaderNamePrefix = "Landetix/Battle/BG/";
		[SerializeField] private List<string> bgPrefabScriptNameList = new List<string>();
		[SerializeField] private List<string> noLightMapShaderList = new List<string>();
		[SerializeField] private string assetBundleOriginalFolder =  "Assets/Landetix/AssetBundle/Original/";

		[SerializeField] private string prefabSourceBaseFolder =  "Assets/Landetix/Prefabs/Battle/BG/";
		[SerializeField] private string lightmapSourceBaseFolder =  "Assets/Landetix/Textures/Battle/Lightmap/";
		[SerializeField] private List<string> requireNormalShaderNameList = new List<string>();
		[SerializeField] private List<string> requireColorShaderNameList = new List<string>();
		[SerializeField] private string animFbxNamePostfix = "anim";
		[SerializeField] private int maxVertexCount = 50000;
		[SerializeField] private int maxDrawCallCount = 10;
		[SerializeField] private float vertexAnimeCost = 2.5f;

		/// <summary>
		/// One texture reference parsed from a _[tex.prop:file.ext] tag: the material property to
		/// set, the file name split from its extension, and the directory it loads from.
		/// </summary>
		public class TextureParam
		{
			public string propatyName;
			public string textureFileNameWithoutExt;
			public string textureDirectory;
			public string textureExt;
		
			/// <summary>
			/// The loader places this prefix between textureDirectory and the file name, so low
			/// textures sit in a Low/ folder inside the Textures/ folder.
			/// </summary>
			public string GetDirPrefix(bool isLowTexture)
			{
				return isLowTexture ? "Low/" : string.Empty;
			}

			/// <summary>
			/// Joins directory, name and extension without any Low/ prefix.
			/// </summary>
			public string texturePath
			{
				get { return textureDirectory + textureFileNameWithoutExt + textureExt; }
			}
		}

		/// <summary>
		/// Identifies one background. locationID and lightMapIndex start at -1 and must be set to 0
		/// or more before the prefab or lightmap name is built; otherwise those names come back
		/// empty and an error is logged.
		/// </summary>
		public class BGParam
		{
			public int stageID;
			public int weatherID;
			public int locationID = -1;
			public int lightMapIndex = -1;

			
			/// <summary>
			/// Zero-pads the IDs: stageID 12 and weatherID 3 give "0012/" for PerStageID and
			/// "0012_03/" for PerWetherID. A missing type entry gives an empty string with no
			/// trailing slash.
			/// </summary>
			private string GetDirName(AssetType assetType)
			{
				AssetTypeParam param = GetAssetTypeParam(assetType);
				if(param == null) {
					return string.Empty;
				}
				
				string dir = string.Empty;
				switch(param.dirType )
				{
				case AssetDirType.PerStageID:
					dir = stageID.ToString("D4");
					break;

				case AssetDirType.PerWetherID:
					dir = stageID.ToString("D4") + "_" + weatherID.ToString("D2");
					break;
				}
				return dir + "/";
			}
			
			/// <summary>
			/// Joins the static base directory and the per-ID folder, e.g. PerStageID with stage 12
			/// gives "&lt;baseDir&gt;0012/".
			/// </summary>
			public string GetAssetTypeLoadBaseDir(AssetType assetType)
			{
				string dir = BattleBGAssetSetting.GetAssetTypeLoadBaseDir(assetType);
				dir += GetDirName(assetType);
				return dir;
			}

			public string GetAssetTypeExtention(AssetType assetType)
			{
				AssetTypeParam param = GetAssetTypeParam(assetType);
				if(param == null) {
					return string.Empty;
				}
				return param.extention;
			}
			


			private string GetPrefabFileName()
			{
				if(locationID < 0) {
					Debug.LogError(string.Format("locationID [{0}] is invalid", locationID));
					return string.Empty;
				}
				// stageID 12, weatherID 3 and locationID 5 give "BG_0012_03_05"; the loader adds
				// the extension separately.
				string fp = "BG_" + stageID.ToString("D4") + "_" + weatherID.ToString("D2") + "_" + locationID.ToString("D2");
				return fp;
			}

			/// <summary>
			/// The result has no extension; the loader appends GetAssetTypeExtention(Prefab) as
			/// part of the cache key and load.
			/// </summary>
			public string GetPrefabLoadPath()
			{
				string dir = GetAssetTypeLoadBaseDir(AssetType.Prefab);
				return dir + GetPrefabFileName();
			}

			private string GetLightmapName()
			{
				// With lightMapMaxCount 2, only indexes 0 and 1 pass; index 1 with the field's
				// default base gives "LightmapFar-1".
				if(0 > lightMapIndex || lightMapIndex >= BattleBGAssetSetting.LightMapMaxCount) {
					Debug.LogError(string.Format("light map index[{0}] is out of range [0 ~ {1}]", lightMapIndex, BattleBGAssetSetting.LightMapMaxCount -1));
					return string.Empty;
				}
				string fp = BattleBGAssetSetting.LightMapFileNameBase + lightMapIndex;
				return fp;
			}

			/// <summary>
			/// Here Low/ sits directly under the per-ID folder, e.g.
			/// "&lt;baseDir&gt;0012_03/Low/LightmapFar-0".
			/// </summary>
			public string GetLightmapLoadPath(bool isLowLightmap)
			{
				string dir = GetAssetTypeLoadBaseDir(AssetType.Lightmap);
				string dv = isLowLightmap ? "Low/" : string.Empty;
				return dir + dv + GetLightmapName();
			}


			/// <summary>
			/// The material name comes from the _[material:...] tag. A missing tag logs an error
			/// and leaves only the directory part.
			/// </summary>
			public string GetMaterialLoadPath(string rendererGameObjectName, bool isLowMaterial)
			{
				string dir = GetAssetTypeLoadBaseDir(AssetType.Material);
				string mat = BattleBGAssetSetting.GetMaterialName(rendererGameObjectName);
				string dv = isLowMaterial ? "Low/" : string.Empty;
				return dir + dv + mat;
			}

			/// <summary>
			/// Textures live in a Textures/ folder under the material folder, and every
			/// TextureParam gets that directory.
			/// </summary>
			public List<TextureParam> GetTextureLoadPath(string rendererGameObjectName)
			{
				string texDir = GetAssetTypeLoadBaseDir(AssetType.Material);
				texDir += "Textures/";
				return BattleBGAssetSetting.GetTexParamsFromGameObjectName(rendererGameObjectName, texDir);
			}

			/// <summary>
			/// Low/ comes after the fbx folder here: a name with _[fbx:rock] and _[mesh:rock01]
			/// gives "&lt;meshDir&gt;0012/rock/Low/rock01" when isLowMesh is true.
			/// </summary>
			public string GetMeshLoadPath(string rendererGameObjectName, bool isLowMesh)
			{
				string dir = GetAssetTypeLoadBaseDir(AssetType.Mesh);
				string fbx = BattleBGAssetSetting.GetFbxName(rendererGameObjectName);
				string mesh = BattleBGAssetSetting.GetMeshName(rendererGameObjectName);
				string dv = isLowMesh ? "Low/" : string.Empty;
				return dir + fbx + "/" + dv + mesh;
			}
		}

		/// <summary>
		/// Returns the text between "_[name:" and the next "]". For
		/// "Tree_[mesh:tree01]_[fbx:forest]" and "mesh", the remainder "tree01]_[fbx:forest]" is
		/// cut at its first "]", giving "tree01". Only the first occurrence of the tag is read.
		/// </summary>
		private static string GetPropatyValueFromGameObjectName(string propatyName, string gameObjectName, bool errorLog = true)
		{
			string pre = "_[" + propatyName + ":";
			int index = gameObjectName.IndexOf(pre);
			if(index < 0) {
				if(errorLog) {
					Debug.LogError(string.Format("gameObjectName [{0}] dose not contain [{1}]", gameObjectName, pre));
				}
				return string.Empty;
			}
			string work = gameObjectName.Substring(index + pre.Length);
			string post = "]";
			int index2 = work.IndexOf(post);	
			// Testing for less than 1 also rejects an empty value such as _[mesh:], which takes
			// the same error path as a missing bracket.
			if(index2 < 1) {
				if(errorLog) {
					Debug.LogError(string.Format("gameObjectName [{0}] dose not contain \"{1}...{2}\"", gameObjectName, pre, post));
				}
				return string.Empty;
			}

			string propatyValue = work.Substring(0, index2);
			return propatyValue;

		}

		/// <summary>
		/// Collects every _[tex.prop:file.ext] tag in order. "_[tex._MainTex:rock_d.png]" yields
		/// propatyName "_MainTex", file "rock_d" and extension ".png". Each tag value must contain
		/// ':' and '.', because their positions are used directly as Substring bounds.
		/// </summary>
		private static List<TextureParam> GetTexParamsFromGameObjectName(string gameObjectName, string baseTextureDir)
		{
			List<TextureParam> texParams = new List<TextureParam>();
			string pre = "_[tex.";
			string post = "]";
			string restName = gameObjectName;
			while(true) {
				int index = restName.IndexOf(pre);	
				if(index < 0) {
					break;
				}

				string work = restName.Substring(index + pre.Length);
				int index2 = work.IndexOf(post);	
				if(index2 < 0) {
					break;
				}

				string propatyValue = work.Substring(0, index2);
				TextureParam texParam = new TextureParam();

				int t = propatyValue.IndexOf(':');
				texParam.propatyName = propatyValue.Substring(0, t);
				string s = propatyValue.Substring(t+1);
				// Splits at the first dot, so "a.b.png" gives the name "a" and the extension
				// ".b.png".
				int e = s.IndexOf('.');
				texParam.textureFileNameWithoutExt = s.Substring(0, e);
				texParam.textureExt = s.Substring(e);
				texParam.textureDirectory = baseTextureDir;

				texParams.Add(texParam);

				// Continues from the closing bracket, so the next search starts past the tag just
				// parsed.
				restName = work.Substring(index2);
			}
			return texParams;
		}

		/// <summary>
		/// Reads the _[shader:...] tag without logging; a missing tag returns an empty string, and
		/// the loader then keeps the material's own shader. In low-shader mode the four listed
		/// shaders are swapped for their replacements, e.g. "VertexAnime" becomes "Opaque" before
		/// the prefix is added.
		/// </summary>
		public static string GetShaderName(string rendererGameObjectName, bool isLowShader)
		{
			string shaderName = GetPropatyValueFromGameObjectName("shader", rendererGameObjectName, false);
			
			if(string.IsNullOrEmpty(shaderName)) {
				return string.Empty;
			}
			//名前を解決する処理が、便利なので残しておく。
			if(isLowShader) {
				if(shaderName == "VertexAnime" )
				{
					shaderName = "Opaque";
				}
				else if(shaderName == "Transparent/VertexAnimeTransp_mask" )
				{
					shaderName = "Transparent/Transp_mask";
				}
				else if(shaderName == "Transparent/VertexAnimeCutout_mask" )
				{
					shaderName = "Transparent/Cutout_mask";
				}
				else if(shaderName == "River" )
				{
					shaderName = "RiverLow";
				}
			}
			//UnityEngine.Shader.Find()で引数違うと見つからないので
			return BGShaderNamePrefix + shaderName;
		}

		/// <summary>
		/// The material, mesh and fbx lookups log an error when their tag is missing, then return
		/// an empty string.
		/// </summary>
		public static string GetMaterialName(string rendererGameObjectName)
		{
			return GetPropatyValueFromGameObjectName("material", rendererGameObjectName);
		}

		public static string GetMeshName(string rendererGameObjectName)
		{
			return GetPropatyValueFromGameObjectName("mesh", rendererGameObjectName);
		}

		public static string GetFbxName(string rendererGameObjectName)
		{
			return GetPropatyValueFromGameObjectName("fbx", rendererGameObjectName);
		}
	}

}
