/*
 * Gives a UITexture a copied material whose main and mask textures are the full-body still and its
 * mask for a character ID. Both textures are loaded from the cached resource manager. The model
 * overload also applies depth and local position from a ScenarioEndingCharacterModel, and an ID of
 * 0 hides the texture instead of loading anything.
 */
using Landetix.Library.Resource;
using UnityEngine;
using Landetix.Model.ScenarioEnding;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.ScenarioEnding
{
	[ExecuteInEditMode]
	public class CharacterLoadController : GameBehaviour
	{
		[SerializeField]
		int							ID;

		[SerializeField]
		UITexture					characterTexture;

		[SerializeField]
		string						characterName;

		[SerializeField]
		int							defaultDepth					= 20;

		/// <summary>
		/// Uses the serialized ID and always this object's own UITexture.
		/// </summary>
		public void Initialize()
		{
			UITexture texture = GetComponent<UITexture>();
			texture.material = ReplaceMaterial( texture.material, (uint)ID );
		}

		public void Initialize( ScenarioEndingCharacterModel charaModel )
		{
			uint charaID = charaModel.ID;
			ID = (int)charaID;
			// The serialized texture wins, and this object's UITexture is used only when none is
			// assigned.
			UITexture texture = characterTexture != null ? characterTexture : GetComponent<UITexture>();
			if( charaID != 0 )
			{
				texture.enabled = true;
				texture.material = ReplaceMaterial( texture.material, charaID );
			}
			else
			{
				texture.enabled = false;
			}
			// Depth is an offset from defaultDepth, so a model depth of 3 gives 20 + 3 = 23.
			texture.depth = defaultDepth + charaModel.Depth;
			transform.localPosition = new Vector3( charaModel.PosX, charaModel.PosY, 0 );
		}

		/// <summary>
		/// Builds a new Material from mat rather than editing it. When both textures load, they are
		/// clamped and assigned, and "_SecondMaskTex" is carried over from the source. When either
		/// is missing, an error naming the main path is logged and the copy keeps the source's
		/// textures.
		/// </summary>
		Material ReplaceMaterial( Material mat, uint charaID )
		{
			Material m = new Material( mat );
			if( m != null )
			{
				uint _charaID = charaID;
				Debug.Log( charaID );
				string path = Path.Character.FullBodyStill( _charaID );
				Texture2D tex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>( path );

				string maskPath = Path.Character.FullBodyStillMask( _charaID );
				Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>( maskPath );

				if( tex != null && maskTex != null )
				{
					tex.wrapMode			= TextureWrapMode.Clamp;
					maskTex.wrapMode		= TextureWrapMode.Clamp;

					m.SetTexture( "_MainTex", tex );
					m.SetTexture( "_MaskTex", maskTex );
					if( mat != null )
					{
						m.SetTexture( "_SecondMaskTex", mat.GetTexture( "_SecondMaskTex" ) );
					}
				}
				else
				{
					Debug.LogError( "failed to load assetbundle textue : " + path );
				}
			}
			return m;
		}

	}
}
