/*
 * Shows a thumbnail on this object's UITexture by loading a texture and its "_mask" companion from
 * the resource cache into a private copy of a replacement material, and sizes the widget to a
 * preset. Start and every change of ThumbnailPath call Rebuild. Rebuild checks the path, texture
 * and material, ensures the copy exists, fills "_MainTex" and "_MaskTex", and forces a redraw.
 * Textures are read only while playing; in the editor, and whenever a lookup fails, the
 * replacement material's own textures are shown instead.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using TeldaRel;

namespace Landetix.GameComponent.Common.UI{
	[ExecuteInEditMode]
	[RequireComponent(typeof(UITexture))]
	[RequireComponent(typeof(UIWidget))]
	public class UIThumbnail : GameBehaviour
	{
	    /// <summary>
		/// ゲームで使用するサムネイルのサイズ。
		/// </summary>
		public enum SizeType
	    {
	        Size_80x80,
	        Size_100x100,
	        Size_128x128,
	        TextureSize,
	        Custom,
	    }
		
		private const string defaultMaskSuffix = "_mask";
		private const string defaultExtension = ".png";
		
		private UITexture thumbnailTexture;
		
		/// <summary>
		/// サムネイルのUITextureを取得。
		/// </summary>
		public UITexture ThumbnailTexture
	    {
	        get 
	        { 
	            if( thumbnailTexture == null ) thumbnailTexture = GetComponent<UITexture>(); 
	            return thumbnailTexture;
	        }
	    }
		
		private UIWidget widget;
		
		/// <summary>
		/// UIWidgetを取得する。
		/// </summary>
		public UIWidget Widget
		{
			get
			{
				if( widget == null ) widget = GetComponent<UIWidget>();
				return widget;
			}
		}
		
		/// <summary>
		/// マテリアルを変更する際に代わりに使用するマテリアル
		/// </summary>
		/// <remarks>
		/// マテリアルのメインテクスチャのプロパティ名は"_MainTex"
		/// マスクテクスチャのプロパティ名は"_MaskTex"と決めうちで行っているんです。
		/// </remarks>
		[SerializeField]
		private Material replacementMaterial;

		/// <summary>
		/// Created once per component with HideAndDontSave, so it is never saved with the scene;
		/// OnDestroy frees it.
		/// </summary>
		private Material replacementMaterialInstance;
		
		/// <summary>
		/// テクスチャのサイズ。
		/// </summary>
		[SerializeField]
		private SizeType size = SizeType.Size_128x128;
		public SizeType Size{
			get{ return size; }
			set{ SetSize(value); }
		}
		
		/// <summary>
		/// 読み込むパス
		/// </summary>
		[SerializeField]
		private string thumbnailPath = string.Empty;
		
		public string ThumbnailPath
		{
			get
			{
		        return thumbnailPath;
			}
			set
	        {
	            // Only a real change triggers a rebuild; setting the same path again leaves the
	            // material as it is.
	            if( thumbnailPath != value )
	            {
	                thumbnailPath = value;
					Rebuild();
	            }
			}
		}
		
		/// <summary>
		/// 開始処理。
		/// </summary>
		void Start()
		{
			Rebuild();
			// The size is forced because the serialized size already equals the field, which would
			// otherwise make SetSize return without resizing.
			SetSize(size, true);
		}
		
		/// <summary>
		/// 破棄処理。
		/// </summary>
		void OnDestroy()
		{
			if( replacementMaterialInstance != null )
			{
				// Destroy cannot be used outside play mode, so the editor path frees the copy
				// immediately.
				if( Application.isEditor && !Application.isPlaying )
				{
					DestroyImmediate( replacementMaterialInstance );
				}
				else
				{
					Destroy( replacementMaterialInstance );
				}
			}
		}
		
		/// <summary>
		/// 再構築処理。
		/// </summary>
		public void Rebuild()
		{
			if( string.IsNullOrEmpty( thumbnailPath ) )
			{
				if( UnityEngine.Application.isPlaying )
				{
					Debug.LogWarning( "ThumbnailPath string is empty." );
				}
				return;
			}
			// テクスチャが存在しないときには処理しない。
			if( ThumbnailTexture == null )
			{
				if( UnityEngine.Application.isPlaying )
				{
					Debug.LogWarning( "UITexture component isn't found in the gameobject." );
				}
				return;
			}
			// マテリアルが存在しないときには処理しない
			if( replacementMaterial == null ) 
			{
				if( UnityEngine.Application.isPlaying )
				{
					Debug.LogWarning( "Replacement material isn't specified. the replacement material must be set." );
				}
				return;
			}
			// ↓のマテリアルを操作した際に元のマテリアルが書き換わらないようにインスタンスを作って対処する。
			if( replacementMaterialInstance == null ) 
			{
				replacementMaterialInstance = new Material( replacementMaterial );
				replacementMaterialInstance.hideFlags = HideFlags.HideAndDontSave;
			}
			if( ThumbnailTexture.material != replacementMaterialInstance )
			{
				ThumbnailTexture.material = replacementMaterialInstance;
			}
			
			// ファイルパス
			var lastIndexOfExt = thumbnailPath.LastIndexOf( "." );
			// Splits the path at its last dot: "icons/a.png" gives ".png" and "icons/a". A path
			// with no dot gets ".png" appended, so both "icons/a" and "icons/a.png" load
			// "icons/a.png" and the mask "icons/a_mask.png".
			var ext = lastIndexOfExt >= 0 ? thumbnailPath.Substring( lastIndexOfExt, thumbnailPath.Length - lastIndexOfExt ) : defaultExtension;
			var resourcePath = lastIndexOfExt >= 0 ? thumbnailPath.Substring( 0, lastIndexOfExt ) : thumbnailPath;
			
			// 通常テクスチャ設定
			var texturePath = resourcePath + ext;
			Texture2D tex = InternalGetTexture2D( texturePath );
			if( tex != null )
			{
				ThumbnailTexture.material.SetTexture("_MainTex", tex);
			}
			else
			{
				// Falling back to the replacement material's textures keeps a placeholder visible
				// when the cache has nothing for the path.
				ThumbnailTexture.material.SetTexture( "_MainTex", replacementMaterial.GetTexture("_MainTex") );
			}
			
			// マスクテクスチャ設定
			var maskTexturePath = resourcePath + defaultMaskSuffix + ext;
			var maskTex = InternalGetTexture2D( maskTexturePath );
			if( maskTex != null )
			{
				ThumbnailTexture.material.SetTexture("_MaskTex", maskTex);
			}
			else
			{
				ThumbnailTexture.material.SetTexture("_MaskTex", replacementMaterial.GetTexture("_MaskTex") );
			}
			
			// テクスチャとマテリアル、シェーダー以外のプロパティは初期化しておく。
			ThumbnailTexture.mainTexture = null;
			ThumbnailTexture.shader = null;
			
			// 再描画をおこなう。
			Refresh();
		}
		
		/// <summary>
		/// 再描画を行う。
		/// </summary>
		private void Refresh()
		{
			// テクスチャが存在するときだけ実行する。
			if( ThumbnailTexture != null && ThumbnailTexture.enabled )
			{
				// Disabling and then re-enabling the widget makes it redraw with the textures just
				// set. The enabled check keeps a hidden texture from being turned on.
				ThumbnailTexture.enabled = false;
				ThumbnailTexture.enabled = true;
			}
		}
		
		/// <summary>
		/// サイズを変更する。
		/// </summary>
		/// <param name="inType">サイズ</param>
		private void SetSize( SizeType inType, bool bForce = false )
		{
			// The Size setter goes through here, so reassigning the same size does nothing.
			if( size == inType && bForce == false ) return;
			size = inType;

			// Reads the property so the UITexture is fetched and cached even when Rebuild
			// returned before reading it.
			if( ThumbnailTexture != null )
			{
				switch( size )
				{
					case SizeType.Size_80x80: 
						thumbnailTexture.width  = 80;
						thumbnailTexture.height = 80;
						break;
					case SizeType.Size_100x100: 
						thumbnailTexture.width  = 100;
						thumbnailTexture.height = 100;
						break;
					case SizeType.Size_128x128: 
						thumbnailTexture.width  = 128;
						thumbnailTexture.height = 128;
						break;
					case SizeType.TextureSize: 
						// Sizes the widget to its texture's own pixel dimensions instead of a
						// fixed square.
						thumbnailTexture.MakePixelPerfect();
						break;
					case SizeType.Custom:
					default:
						// カスタムなので処理しない
						break;
				}
			}
		}
		
		/// <summary>
		/// キャッシュからTexture2Dを取得する。
		/// </summary>
		/// <param name="resourcePath">リソースパス</param>
		/// <returns>テクスチャ。見つからないときはnull。</returns>
		private Texture2D InternalGetTexture2D(string resourcePath)
		{
			// Returns null outside play mode and on a cache miss; callers then use the replacement
			// material's textures.
			Texture2D tex = null;
			// テクスチャの読み込みはゲーム中のみ行う。
			if(Application.isPlaying){
				// キャッシュあるか?確認
				tex = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(resourcePath);
				if( tex != null) return tex;
			}
			return null;
		}
	}
}
