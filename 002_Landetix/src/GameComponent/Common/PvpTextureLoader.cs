/*
 * Gives the attached renderer its own material, with textures swapped in on Awake. Each
 * MaterialSetting pairs a shader property name with an asset path. Load fetches that path as a
 * Texture from the shared resource cache, and the copy is assigned back once every setting is
 * applied.
 */
using System;
using Debug = UnityEngine.Debug;
using UnityEngine;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Common
{
    public class PvpTextureLoader : GameBehaviour
    {

		// テクスチャ変更設定のリスト
        [SerializeField] public MaterialSetting[] textureSettings ;

        private void Awake()
        {
            Renderer renderWk = this.GetComponent<Renderer>();
            // Without a Renderer the settings are ignored and no texture is loaded.
            if ( renderWk == null )return ;

            // マテリアルを専用に生成
            Material mat = new Material( renderWk.material );

            Array.ForEach( this.textureSettings, materialSetting =>{
                Texture texWk = Load( materialSetting.TextureAssetPath) as Texture;

                // テクスチャを指定プロパティに登録
                mat.SetTexture( materialSetting.PropertyName, texWk );
            } );

            // Assigning after the loop means the renderer receives one replacement material with
            // every configured texture already set.
            renderWk.material = mat;
        }

		/// <summary>
		/// Load the specified asset name
		/// </summary>
		/// <param name='basePathWithExt'>
		/// Asset path.
		/// </param>
		private static UnityEngine.Object Load(string basePathWithExt)
		{
			UnityEngine.Object resource = null;
			IResourceCache cache = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache;
	
			resource = cache.GetResource<Texture>(basePathWithExt);

			return resource;
		}

        [Serializable]
        public class MaterialSetting
        {
            public string PropertyName ;
            public string TextureAssetPath ;
        }
    }
}
