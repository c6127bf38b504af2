/*
 * Shows a character's full-body still on a masked UITexture and positions it. The character-ID
 * overloads load the still and its mask from CachedResourceManager into a new material. They then
 * offset the texture using the face pivot from the character master, so that point lines up with
 * the parent's origin. SetTextureWithoutFacePivot loads the same textures but resets the position
 * to zero instead.
 */
using UnityEngine;
using TeldaRel;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Character;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// キャラクターのフル絵。
	/// </summary>
	public class CharacterFullBodyStill : Landetix.GameBehaviour
	{
		#region Inspector

		//フル絵テクスチャ
		[SerializeField]
		private UITexture characterTexture;

		//顔位置
		[SerializeField]
		private Transform characterFaceTransform;

		#endregion


		//=========================================================
		#region Method

		/// <summary>
		/// テクスチャを付与
		/// </summary>
		/// <param name="characterID"></param>
		public void SetTexture(uint characterID, Vector2 size, Vector2 facePosition)
		{
			// Order matters: SetTexture positions the image using the texture's current localSize,
			// so the size is set first.
			SetTextureSize(size);
			SetTexture(characterID);
			SetFacePosition(facePosition);
		}

		/// <summary>
		/// テクスチャを付与
		/// </summary>
		/// <param name="characterID"></param>
		/// <param name="size"></param>
		public void SetTexture(uint characterID, Vector2 size)
		{
			SetTextureSize(size);
			SetTexture(characterID);
		}

		/// <summary>
		/// テクスチャを付与
		/// </summary>
		/// <param name="characterID"></param>
		public void SetTexture(uint characterID)
		{
            SetTextureInternal(characterID);
            SetTexturePos(characterID);
		}

        /// <summary>
        /// テクスチャを付与
        /// </summary>
        /// <param name="baseTexture"></param>
        /// <param name="maskTexture"></param>
        /// <param name="offset"></param>
        /// <remarks>
        /// これを追加したらSetTexture()を呼んではいけない！
        /// </remarks>
        public void SetTexture(Texture baseTexture, Texture maskTexture, Vector2 offset)
        {
            // Uses caller-supplied textures and an explicit offset instead of the character
            // master; each call makes a new material.
            this.characterTexture.material = new Material(Shader.Find("Custom/Unlit/Transparent Colored With Mask"));
            this.characterTexture.mainTexture = baseTexture;
            this.characterTexture.material.SetTexture("_MaskTex", maskTexture);
            this.characterTexture.transform.localPosition = offset;
        }


        /// <summary>
        /// マスタの顔位置に合わせてテクスチャの位置を調整する
        /// </summary>
        private void SetTexturePos(uint characterID)
        {
            var builder = new CharacterBuilder();
            var character = builder.BuildByCharacterID(characterID);
            Vector2 localPosition = new Vector2();
            // 顔の座標だけ手動で調整
            Vector2 textureSize = characterTexture.localSize;
            // Pivot values are divided by 1024 and scaled by the displayed size. Example:
            // localSize 512x512 with pivot (612, 700) gives x = -(306 - 256) = -50 and y = 350 -
            // 256 = 94. X is negated and Y is not, which puts a pivot measured from the left and
            // top edges at the local origin when the widget is centred on its transform.
            localPosition.x = -(textureSize.x * ((float)character.CharacterMaster.TextureFacePivotX / 1024.0f) - textureSize.x * 0.5f);
            localPosition.y = (textureSize.y * ((float)character.CharacterMaster.TextureFacePivotY / 1024.0f) - textureSize.y * 0.5f);
            characterTexture.transform.localPosition = localPosition;
        }


		/// <summary>
		/// テクスチャサイズをセットする。
		/// </summary>
		/// <param name="size"></param>
		public void SetTextureSize(Vector2 size)
		{
			// Dimensions are rounded to whole units, so 300.6 becomes 301.
			characterTexture.SetDimensions(Mathf.RoundToInt(size.x), Mathf.RoundToInt(size.y));
		}

		/// <summary>
		/// 顔位置をセットする。
		/// </summary>
		/// <param name="position"></param>
		public void SetFacePosition(Vector2 position)
		{
			characterFaceTransform.localPosition = position;
		}

		/// <summary>
		/// テクスチャを外す
		/// </summary>
		public void RemoveTexture()
		{
			// Only the main texture is cleared; the material and its mask stay assigned.
			characterTexture.mainTexture = null;
		}

		public void SetTextureWithoutFacePivot(uint characterID)
		{
            SetTextureInternal(characterID);

            characterTexture.transform.localPosition = Vector3.zero;
		}

        private void SetTextureInternal(uint characterID)
        {
            // A new material per call gives each widget its own _MaskTex.
            characterTexture.material = new Material(Shader.Find("Custom/Unlit/Transparent Colored With Mask"));
            Texture fullBodyStillTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Character.FullBodyStill(characterID));
            characterTexture.mainTexture = fullBodyStillTexture;
            Texture fullBodyStillMaskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Character.FullBodyStillMask(characterID));
            characterTexture.material.SetTexture("_MaskTex", fullBodyStillMaskTexture);
        }

		#endregion
	}
}
