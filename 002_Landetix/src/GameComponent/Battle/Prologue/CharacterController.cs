/*
 * Places and fades in a character portrait for the prologue. Initialize reads the face pivot from
 * the character master and offsets the texture so that pivot sits at the center. It also swaps in
 * a cloned material that carries the character's full-body still and mask. Until Initialize runs,
 * Update, which also runs in edit mode, keeps reapplying the serialized pivot so it can be tuned
 * in the editor. Fadein plays "Fadein" and returns once the animation stops.
 */
using Landetix.GameComponent.Common;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using UnityEngine;
using System.Collections;
using Landetix.Model.Character;

namespace Landetix.GameComponent.Battle.Prologue
{
	[ExecuteInEditMode]
	public class CharacterController : GameBehaviour
	{
		[SerializeField]
		UITexture texture;

		[SerializeField]
		Animation anim;

		const float PivotRange = 1024f;

		[SerializeField, Range(0, PivotRange)]
		float pivotX = 512f;

		[SerializeField, Range(0, PivotRange)]
		float pivotY = 512f;

		[SerializeField]
		bool isInitializeAlpha = true;

		bool is_initialized;

		public float PivotX {
			get { return this.pivotX; }
			set { this.pivotX = value; }
		}

		public float PivotY {
			get { return this.pivotY; }
			set { this.pivotY = value; }
		}

		void Awake()
		{
			// Starts the portrait invisible so it only shows through the fade-in.
			if (isInitializeAlpha) {
				anim.gameObject.GetComponent<AnimatedAlpha>().alpha = 0;
			}
		}

		void Update()
		{
			if (!is_initialized && texture != null) {
				texture.transform.localPosition = GetPivot();
			}
		}

		Vector3 GetPivot()
		{
			float z = texture.transform.localPosition.z;

			var textureWidth = texture.width;
			var textureHeight = texture.height;

			// Example: pivotX 768 with width 512 gives (512 - 768) / 1024 * 512 = -128. That moves
			// the texture left so its three-quarter point sits at the center. Y is negated, so a
			// larger pivotY moves the texture up.
			float offsetX = (PivotRange / 2 - pivotX) / PivotRange * textureWidth;
			float offsetY = -(PivotRange / 2 - pivotY) / PivotRange * textureHeight;

			return new Vector3(offsetX, offsetY, z);
		}

		public IEnumerator Fadein()
		{
			Debug.Log("CharacterController::Fadein");

			anim.Play("Fadein");

			while( anim.isPlaying ) {
				yield return 0;
			}

			yield return 0;
		}
		
		public void Initialize(CharacterModel characterModel)
		{
			uint pivotX = characterModel.CharacterMaster.TextureFacePivotX;
			uint pivotY = characterModel.CharacterMaster.TextureFacePivotY;

			this.pivotX = pivotX;
			this.pivotY = pivotY;
			if( texture != null ) {
				texture.transform.localPosition = GetPivot();
				texture.material = ReplaceMaterial( texture.material, characterModel.CharacterID );
			}

			is_initialized = true;
		}

		Material ReplaceMaterial( Material mat, uint charaID )
		{
			// A clone is used so the shared material on other portraits stays unchanged.
			var newMat = new Material( mat );
			if( newMat != null ) {
				uint characterId = charaID;
				var stillPath = Path.Character.FullBodyStill( characterId );
				var mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>( stillPath );

				//シェーダの変更もできないので、ちゃんと差し替え
				//丁度よい立ち絵があれば差し替える
				var maskTexturePath = Path.Character.FullBodyStillMask( characterId );
				var maskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>( maskTexturePath );

				// Textures are swapped only when both the still and the mask were found; otherwise
				// the clone keeps the original textures and an error is logged.
				if( mainTexture != null && maskTexture != null ) {
					// ループしないように
					mainTexture.wrapMode = TextureWrapMode.Clamp;
					maskTexture.wrapMode = TextureWrapMode.Clamp;

					newMat.SetTexture( "_MainTex", mainTexture );
					newMat.SetTexture( "_MaskTex", maskTexture );
					
					// 2次カラーマスクは差し替えない
					if( mat != null ) {
						// The second mask comes from the original material and is not replaced.
						newMat.SetTexture( "_SecondMaskTex", mat.GetTexture( "_SecondMaskTex" ) );
					}
				} else {
					Debug.LogError( "failed to load assetbundle textue : " + stillPath );
				}
			}

			return newMat;
		}
	}
}
