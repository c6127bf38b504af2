/*
 * Loads a battle background prefab and rebuilds its renderers from name-tagged materials, textures
 * and meshes. Every loaded asset is kept in a per-instance dictionary keyed by path plus
 * extension. LoadBackGround instantiates the cached prefab. For each MeshRenderer it either reuses
 * a matching cached material (low-shader mode only) or loads a material copy and sets its shader
 * and textures, and then it swaps the mesh. The three constructor flags choose Low/ texture
 * folders, low shaders and meshes, and whether UV animation components are removed. LoadLightMap
 * clears the scene lightmaps and installs the lightmaps found for a BGParam.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class BattleBGCachedAssetLoader
	{
		private bool isSDTexture;
		private bool isLowShader;
		private bool isDisableUVAnime;

		/// <summary>
		/// Holds prefabs, material copies, textures, meshes and lightmap sources; nothing here
		/// removes entries after construction.
		/// </summary>
		private Dictionary<string, UnityEngine.Object> assetCacheDict = new Dictionary<string, UnityEngine.Object>();

		public BattleBGCachedAssetLoader(bool _isSDTexture, bool _isLowShader, bool _isDisableUVAnime)
		{
			isSDTexture = _isSDTexture;
			isLowShader = _isLowShader;
			isDisableUVAnime = _isDisableUVAnime;

			assetCacheDict.Clear();
		}
		public bool IsSDTexture { get { return isSDTexture; } }
		public bool IsLowShader { get { return isLowShader; } }
		public bool IsDisableUVAnime { get { return isDisableUVAnime; } }

		/// <summary>
		/// Null or empty paths never reach the dictionary. A miss returns null, the same result as
		/// a failed load.
		/// </summary>
		private UnityEngine.Object GetCache(string path)
		{
			if(string.IsNullOrEmpty(path)) {
				return null;
			}
			if(assetCacheDict.ContainsKey(path) ) {
				//アセットはデストロイしない
				return assetCacheDict[path];
			}
			return null;
		}

		/// <summary>
		/// The first asset stored under a key is kept and later ones are dropped. Null assets are
		/// never stored, so a failed load is tried again on the next call.
		/// </summary>
		private void SetCache(string path, UnityEngine.Object asset)
		{
			if(string.IsNullOrEmpty(path) || asset == null) {
				return;
			}

			if(assetCacheDict.ContainsKey(path) ) {
				//アセットもオブジェクトもキャッシュに溜まっていくので溜めない
				return;
			}

			assetCacheDict.Add(path, asset);
		}


		/// <summary>
		/// Checks the cache under basePath + ext, and otherwise loads through
		/// BattleBGAssetLoader.Load. A loaded Material is replaced by a new Material built on the
		/// named shader, or on the source's shader when no name is given, with its properties
		/// copied. What is cached and returned is that copy, so changes made to it reach every
		/// later caller of the same path.
		/// </summary>
		public UnityEngine.Object LoadWithCache(BattleBGAssetLoader.LoadMode loadMode, string basePath, string ext, string shaderName = "")
		{
			UnityEngine.Object cachedAsset = GetCache(basePath + ext);
			if(cachedAsset != null) {
				return cachedAsset;
			}

			UnityEngine.Object asset =  BattleBGAssetLoader.Load(loadMode, basePath, ext);

			//material is instance...
			if(asset is Material ) {
				Material mat = new Material(string.IsNullOrEmpty(shaderName) ? (asset as Material).shader : Shader.Find(shaderName));
				Material sourceMaterial = asset as Material;
				mat.CopyPropertiesFromMaterial(sourceMaterial);
				asset = mat;
			}

			SetCache(basePath + ext, asset);

			return asset;
		}

		/// <summary>
		/// Works only in low-shader mode. It scans cached materials for one whose shader name
		/// equals shaderName and whose every property in texParams holds a texture named
		/// textureFileNameWithoutExt. It returns the first match; with an empty texParams, any
		/// cached material using that shader matches.
		/// </summary>
		public Material GetSharedMaterial(string shaderName, List<BattleBGAssetSetting.TextureParam> texParams)
		{
			if(!IsLowShader) {
				return null;
			}

			//コピーしたマテリアルを使いまわせるリストから探す
			foreach( UnityEngine.Object val in assetCacheDict.Values) {
				Material tmat = val as Material;
				if(tmat == null) {
					continue;
				}

				if(tmat.shader.name != shaderName ) {
					continue;
				}

				bool is_find = true;
				foreach(BattleBGAssetSetting.TextureParam texParam in texParams) {
					if(!tmat.HasProperty(texParam.propatyName)) {
						is_find = false;
						break;
					}

					Texture tex = tmat.GetTexture(texParam.propatyName);
					if(tex == null) {
						is_find = false;
						break;
					}
					if(tex.name != texParam.textureFileNameWithoutExt) {
						is_find = false;
						break;
					}
				}
				if(is_find) {
					return tmat;
				}
			}
			return null;
		}


		/// <summary>
		/// Instantiates the cached prefab, optionally strips BattleUVanime components, then parents
		/// the copy and resets its local transform so it sits at the parent's origin.
		/// </summary>
		GameObject LoadBGPrefabAndInstantiateObject(BattleBGAssetSetting.BGParam bgParam, BattleBGAssetLoader.LoadMode loadMode, GameObject parent)
		{
			
			string prefabPath = bgParam.GetPrefabLoadPath();
			string prefabExt = bgParam.GetAssetTypeExtention(BattleBGAssetSetting.AssetType.Prefab);
			UnityEngine.Object tprefab = LoadWithCache(loadMode, prefabPath, prefabExt);
			if(tprefab == null) {
				Debug.LogWarning("failed to load object : " + prefabPath );
				return null;
			}

			//インスタンス化
			GameObject go = UnityEngine.Object.Instantiate(tprefab) as GameObject;
			if(go == null) {
				Debug.LogError("failed to Instatiate object : " + prefabPath );
			}

			if(IsDisableUVAnime) 
			{
				// Passing true includes inactive children. Each component is disabled at once
				// because Destroy only takes effect at the end of the frame.
				BattleUVanime[] uvAnimes = go.GetComponentsInChildren<BattleUVanime>(true);
				foreach(BattleUVanime uvanime in uvAnimes) {
					uvanime.enabled = false;
					UnityEngine.Object.Destroy(uvanime);
				}
			}


			if(parent != null) {
				go.transform.parent = parent.transform;
			}
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			return go;
		}

		
		/// <summary>
		/// Renderers are handled one at a time. A failed material, mesh or MeshFilter skips only
		/// the rest of that renderer, so a background can finish partly rebuilt.
		/// </summary>
		public void LoadBackGround(BattleBGAssetSetting.BGParam bgParam, string bgLayerName, BattleBGAssetLoader.LoadMode loadMode, GameObject parent)
		{
			//インスタンスを作成
			GameObject go = LoadBGPrefabAndInstantiateObject(bgParam, loadMode, parent);
			if(go == null) {
				return;
			}

			//マテリアル差し替え処理
			float mipmapBias = -2f;
			BattleMipmapBiasAll mipmapBiasAll = go.GetComponent<BattleMipmapBiasAll>();
			if(mipmapBiasAll != null) {
				mipmapBias = mipmapBiasAll.MipMapBias;
				UnityEngine.Object.Destroy(mipmapBiasAll);
			}


			MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>(true);
			foreach( MeshRenderer renderer in renderers) {
				string materialPath = bgParam.GetMaterialLoadPath(renderer.gameObject.name, IsLowShader);
				string shaderName = BattleBGAssetSetting.GetShaderName(renderer.gameObject.name, IsLowShader);
				List<BattleBGAssetSetting.TextureParam> texParams = bgParam.GetTextureLoadPath(renderer.gameObject.name);

				//GameObjectM名の命名規則に従って、共通のマテリアルが入っていれば、i一時イ差し替える
				Material cachedMat = GetSharedMaterial(shaderName, texParams);
				if(cachedMat != null) {
					renderer.sharedMaterial = cachedMat;
				} else {
					// The shader name is passed so the material copy is created on that shader;
					// the same shader is assigned again below when the name is not empty.
					Material tmaterial = LoadWithCache(loadMode, materialPath, bgParam.GetAssetTypeExtention(BattleBGAssetSetting.AssetType.Material), shaderName) as Material;
					
					if(tmaterial == null) {
						Debug.LogError("failed to load Material. path : " + materialPath);
						continue;
					}
					
					//シェーダーを、ゲームオブジェクトの名前のルールを使って差し替える
					if(!string.IsNullOrEmpty(shaderName)) {
						Shader tshader = Shader.Find(shaderName);
						if(tshader == null) {
							Debug.LogError(string.Format("failed to find shader [{0}]", shaderName));
						}
						Debug.Log(string.Format("bg material[{0}] shader name[{1}] ", renderer.material.name , shaderName));
						tmaterial.shader = tshader;
					}
					
					//取得したテクスチャをマテリアルに差し込む
					foreach(BattleBGAssetSetting.TextureParam texParam in texParams) {
						// IsSDTexture selects the Low/ folder, e.g.
						// "<matDir>0012/Textures/Low/rock_d" for the tag
						// _[tex._MainTex:rock_d.png].
						string pathWithoutExt = texParam.textureDirectory + texParam.GetDirPrefix(IsSDTexture) + texParam.textureFileNameWithoutExt;
						Texture ttex = LoadWithCache(loadMode, pathWithoutExt, texParam.textureExt) as Texture;
						if(ttex == null) {
							Debug.LogError(string.Format("failed to load texture [{0}{1}]", pathWithoutExt, texParam.textureExt));
							continue;
						} 
						if(!tmaterial.HasProperty(texParam.propatyName)) {
							Debug.LogError(string.Format("material[{0}] has no tex propaty[{1}]", renderer.material.name, texParam.propatyName));
							continue;
						}
						
						if(ttex != null) {
							// Textures come from the cache, so the bias set here applies to every
							// material that shares the texture.
							ttex.mipMapBias = mipmapBias;
							tmaterial.SetTexture(texParam.propatyName, ttex);
						}
					}
					
					renderer.sharedMaterial = tmaterial;
				}

				//メッシュを差し替える
				string meshPath = bgParam.GetMeshLoadPath(renderer.gameObject.name, IsLowShader);
				Mesh tmesh = LoadWithCache(loadMode, meshPath, bgParam.GetAssetTypeExtention(BattleBGAssetSetting.AssetType.Mesh)) as Mesh;
				if(tmesh == null) {
					Debug.LogError("failed to load Mesh. path : " + meshPath);
					continue;
				}

				MeshFilter mf = renderer.GetComponent<MeshFilter>();
				if(mf == null) {
					Debug.LogError("failed to GetComponent MeshFilter : " + renderer.gameObject.name);
					continue;
				}

				mf.mesh = tmesh;
				
			}

			
			//水紋関連の設定をアタッチ
			{
				BattleBackgroundColorSetting bgcs = go.AddComponent<BattleBackgroundColorSetting>();
				if(bgcs == null) {
					Debug.LogError("failed to AddComponent BattleBackgroundColorSetting to : " + go);
				}

				// weatherID 3 adds the particle player set up in AddRainParticle. The color
				// setting is then initialized with the layer index of bgLayerName.
				if(bgParam.weatherID == 3) {
					AddRainParticle(go);
				}

				if(bgcs != null) {
					bgcs.Initialize(LayerMask.NameToLayer(bgLayerName));
				}
			}

			// The object is activated only after its materials, meshes and components are in
			// place; Restore is then called on the active object.
			go.SetActive(true);

			//アサンブルの処理を実行。
			LightmapParamDumpRestorer restorer = go.GetComponent<LightmapParamDumpRestorer>();
			if(restorer != null) {
				restorer.Restore();
			}

		}

		/// <summary>
		/// Adds a player that shows the fx_bg_rain01 particle on the Background layer when it
		/// starts.
		/// </summary>
		private void AddRainParticle(GameObject bgObject)
		{
			if(bgObject == null) {
				return;
			}

			BattleParticlePlayer player = bgObject.AddComponent<BattleParticlePlayer>();
			if(player == null) {
				Debug.LogError("failed to AddComponent BattleParticlePlayer for Rain");
				return;
			}

			player.LayerName = "Background";
			player.ParticleName = "fx_bg_rain01";
			player.showTimming = BattleParticlePlayer.ShowTimming.OnStart;
		}



		/// <summary>
		/// Clears the light map.
		/// </summary>
		public void ClearLightMapAll()
		{
			//背景オブジェクトを切り替えた時に、すでに表示されているが明日についてはライトマップを外しておく
			var maps = UnityEngine.LightmapSettings.lightmaps;
			// LightmapSettings.lightmaps returns a copy of the array, so the cleared entries must
			// be assigned back below to take effect.
			for(int i = 0; i < maps.Length; ++i)
			{
				maps[i].lightmapFar = null;
				maps[i].lightmapNear = null;
			}
			UnityEngine.LightmapSettings.lightmaps = maps;
		}

		/// <summary>
		/// Loads the light map.
		/// </summary>
		public void LoadLightMap(BattleBGAssetSetting.BGParam bgParam, BattleBGAssetLoader.LoadMode loadMode)
		{
			// Clears existing lightmaps first, then tries indexes 0 to LightMapMaxCount - 1 and
			// stops at the first index that fails to load. bgParam.lightMapIndex is left at the
			// last index tried.
			ClearLightMapAll();
			
			List<UnityEngine.Object> loadTexts = new List<UnityEngine.Object>();
			for(int i = 0 ; i < BattleBGAssetSetting.LightMapMaxCount ; i++)
			{
				bgParam.lightMapIndex = i;
				string lightmapPath = bgParam.GetLightmapLoadPath(IsSDTexture);
				string lightmapExt = bgParam.GetAssetTypeExtention(BattleBGAssetSetting.AssetType.Lightmap);
				UnityEngine.Object txtEntityF	= LoadWithCache(loadMode, lightmapPath, lightmapExt);
				// With LightMapMaxCount 2 and only index 0 present, the loop breaks at i = 1 and
				// one lightmap is installed.
				if(txtEntityF == null)
				{
					Debug.Log("light map count : " + i);
					break;
				}
				loadTexts.Add(txtEntityF);
			}

			if(loadTexts.Count == 0) {
				Debug.LogError("light map count is zero");
				return;
			}

			int lastIndex = loadTexts.Count - 1;
			var maps = new LightmapData[lastIndex +1];

			for (int i = 0; i < maps.Length; ++i)
			{
				maps[i] = new LightmapData();
			}

			int count = 0;
			foreach( UnityEngine.Object ltext in loadTexts)
			{
				// Each source texture is instantiated, so the scene gets copies and the cached
				// originals are not touched. Only lightmapFar is filled.
				Texture2D light				= UnityEngine.Object.Instantiate(ltext) as Texture2D;
				if(light == null) {
					Debug.LogError("failed to Instantiate lightmap : " + ltext);
				}
				Debug.Log("loading light map : " + ltext);
				
				
				maps[count].lightmapFar		= light;
				count++;

			}

			// Replaces the whole array, so the number of installed lightmaps equals
			// loadTexts.Count.
			UnityEngine.LightmapSettings.lightmaps		= maps;
		}

	}

}
