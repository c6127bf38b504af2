/*
 * Puts a character's bust-up still and its shadow onto two UITextures. SetTexture builds a fresh
 * material for each from the same shader, fills in character textures from CachedResourceManager,
 * and copies the remaining shader parameters from the widget's current material, so fade and
 * colour settings carry over. The still takes the character's image as _MainTex and its mask as
 * _MaskTex. The shadow keeps its existing _MainTex and takes the character's mask as _MaskTex.
 */
using UnityEngine;
using Landetix.Library;
using Landetix.Library.Resource;
using TeldaRel;
using Landetix.Model.Character;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// キャラクターの影つき立ち絵
	/// </summary>
	public class CharacterBustUpWithShadow : Landetix.GameBehaviour
	{
		#region Inspector

		//立ち絵テクスチャ
		[SerializeField]
		private UITexture characterTexture;

		//影テクスチャ
		[SerializeField]
		private UITexture characterShadowTexture;

		#endregion


		//=========================================================
		#region Method

		/// <summary>
		/// テクスチャを付与
		/// </summary>
		/// <param name="characterID"></param>
		public void SetTexture(uint characterID)
		{
            // Each call creates two new materials, one per widget.
            characterTexture.material = ReplaceCharaBustupStillMaterial(characterTexture.material, characterID);
            characterShadowTexture.material = ReplaceCharaBustupStillShadowMaterial(characterShadowTexture.material, characterID);
        }

        private Material ReplaceCharaBustupStillMaterial(Material mat, uint charaID)
        {
            Material replaced = new Material(Shader.Find("Landetix/CharacterDetail/2MaskedColoredFaded"));
            if(replaced != null)
            {
                // 立ち絵のテクスチャ切り替え
                Texture2D characterBustupStillTexture = null;
                string characterBustupStillTexturePath = Path.Character.BustUpStill(charaID);
                characterBustupStillTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(characterBustupStillTexturePath);

                // かげのテクスチャ変更
                Texture2D characterBustupStillMaskTexture = null;
                string characterBustupStillMaskTexturePath = Path.Character.BustUpStillMask(charaID);
                characterBustupStillMaskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(characterBustupStillMaskTexturePath);
                // Both textures are set only when both loaded; if either is missing, the error is
                // logged and the material keeps the shader's default _MainTex and _MaskTex.
                if (characterBustupStillTexture != null && characterBustupStillMaskTexture != null)
                {
                    replaced.SetTexture("_MainTex", characterBustupStillTexture);
                    replaced.SetTexture("_MaskTex", characterBustupStillMaskTexture);
                }
                else
                {
                    Debug.LogError("failed to load assetbundle textue : " + characterBustupStillTexturePath);
                }

                //必要なパラメータのレプリケート
                //_MainTexと_MaskTexは立ち絵テクスチャを生成した際に上書き済み
                if (mat != null)
                {
                    // _MainTex and _MaskTex are not copied, so the character textures set above
                    // are kept; with no old material, the copied parameters stay at shader
                    // defaults.
                    replaced.SetTexture("_SecondMaskTex", mat.GetTexture("_SecondMaskTex"));
                    replaced.SetTexture("_FadeTex", mat.GetTexture("_FadeTex"));
                    replaced.SetVector("_MainColor", mat.GetVector("_MainColor"));
                    replaced.SetFloat("_Alpha", mat.GetFloat("_Alpha"));
                }
            }

            return replaced;
        }

        private Material ReplaceCharaBustupStillShadowMaterial(Material mat, uint charaID)
        {
            Material replaced = new Material(Shader.Find("Landetix/CharacterDetail/2MaskedColoredFaded"));
            if (replaced != null)
            {
                // かげのテクスチャ変更
                string characterBustupStillMaskTexturePath = Path.Character.BustUpStillMask(charaID);
                Texture2D characterBustupStillMaskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(characterBustupStillMaskTexturePath);
                // A missing mask is not logged here, and the shader's default _MaskTex stays in
                // place.
                if (characterBustupStillMaskTexture != null)
                {
                    replaced.SetTexture("_MaskTex", characterBustupStillMaskTexture);
                }

                //必要なパラメータのレプリケート
                if (mat != null)
                {
                    // Unlike the still, _MainTex is copied from the old shadow material, so the
                    // shadow's own image is kept and only its mask changes per character.
                    replaced.SetTexture("_MainTex", mat.GetTexture("_MainTex"));
                    replaced.SetTexture("_SecondMaskTex", mat.GetTexture("_SecondMaskTex"));
                    replaced.SetTexture("_FadeTex", mat.GetTexture("_FadeTex"));
                    replaced.SetVector("_MainColor", mat.GetVector("_MainColor"));
                    replaced.SetFloat("_Alpha", mat.GetFloat("_Alpha"));
                }
            }
            
            return replaced;
        }

		#endregion
	}
}
