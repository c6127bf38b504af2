/*
 * Builds a copy of a UITexture's material with a main texture and a matching mask texture loaded
 * from the resource cache. A path set in the inspector is applied on Awake; Initialize applies a
 * runtime path after stripping its extension. Both textures are found from one base path, the
 * mask's name ending in _mask before the extension.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using TeldaRel;

namespace Landetix
{
	namespace GameComponent
	{
		namespace ScenarioEnding
		{
			public class TextureLoadController : GameBehaviour
			{
				[SerializeField]
				string path = null;
				[SerializeField]
				string ext = ".png";

				void Awake()
				{
					var widget = GetComponent<UITexture>();
					if(widget != null && !string.IsNullOrEmpty(path))
					{
						widget.material = ReplaceMaterial(widget.material, path);
					}
				}

				public void Initialize(string path)
				{
					this.path = path;
					var widget = GetComponent<UITexture>();
					if(widget != null)
					{
						widget.material = ReplaceMaterial(widget.material, RemoveExt(path));
					}
				}

				public string RemoveExt(string thumbnailPath)
				{
					var lastIndex = thumbnailPath.LastIndexOf(".");
					// Cuts at the last dot: "notice/text_01.png" becomes "notice/text_01"; a path
					// without a dot is returned unchanged.
					return lastIndex >= 0 ? thumbnailPath.Substring(0, lastIndex) : thumbnailPath;
				}

				Material ReplaceMaterial(Material mat, string path)
				{
					// Works on a copy so other widgets sharing the original material are left
					// unchanged.
					var newMaterial = new Material(mat);
					if(newMaterial != null)
					{
						var mainTexturePath = path + ext;
						var mainTex = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(mainTexturePath);
						// Example: base "notice/text_01" with ext ".png" looks up
						// "notice/text_01.png" and "notice/text_01_mask.png".
						var maskTexturePath = path + "_mask" + ext;
						var maskTex = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskTexturePath);

						Debug.Log(mainTexturePath);
						Debug.Log(maskTexturePath);

						// Textures are applied only when both load; otherwise an error is logged
						// and the copy keeps the original material's textures.
						if(mainTex != null && maskTex != null)
						{
							// Clamp keeps edge pixels from repeating across the opposite side when
							// sampled at the borders.
							mainTex.wrapMode = TextureWrapMode.Clamp;
							maskTex.wrapMode = TextureWrapMode.Clamp;

							newMaterial.SetTexture("_MainTex", mainTex);
							newMaterial.SetTexture("_MaskTex", maskTex);
						}
						else
						{ Debug.LogError("failed to load assetbundle textue : " + path); }
					}

					return newMaterial;
				}
			}
		}
	}
}
