/*
 * Sets up and drives one character shown in an advent calendar area. Initialize copies the UI
 * texture's material, puts per-character main and mask textures from the resource cache into the
 * copy, fills the balloon label and hides the balloon by zeroing its alpha. Callers then show or
 * hide the balloon, scale the character or run the jump coroutine. The copied material is
 * destroyed with this object.
 */
using Landetix.GameComponent.Common;
using System.Collections;
using UnityEngine;
using Landetix.Model.AdventCalendar;

namespace Landetix.GameComponent.AdventCalendar.Map
{
    public class AdventCalendarAreaCharacterController : GameBehaviour
    {
        [SerializeField]
        private GameObject scaleObject;
        
        [SerializeField]
        private UITexture texture;
        
        [SerializeField]
        private GameObject baloonObject;
        
        [SerializeField]
        private UILabel baloonText;
        
        [SerializeField]
        private Animation characterAnimation;

        public AdventAreaModel AreaModel { get; private set; }

        private Material mat;

        public void Initialize(AdventAreaModel areaModel)
        {
            AreaModel = areaModel;
            
            // ReplaceMaterial returns a new Material, so the material the texture started with is
            // left unchanged. Keeping the copy in mat lets OnDestroy free it.
            texture.material = ReplaceMaterial(texture.material, areaModel.CharacterID);
            mat = texture.material;
            
            baloonText.text = ReplaceLineBreak(AreaModel.BaloonText);
            
            // 吹き出しを非表示にしておく
            baloonObject.GetComponent < AnimatedAlpha >().alpha = 0;
        }

        public void ShowBaloon()
        {
            baloonObject.GetComponent<Animation>().Play("Show");
        }

        public void HideBaloon()
        {
            baloonObject.GetComponent<Animation>().Play("Hide");
        }

        public void SetScale(float scale)
        {
            // Z stays 1, so only width and height change; a scale of 0.5 halves both.
            scaleObject.transform.localScale = new Vector3(scale, scale, 1.0f);
        }

        /// <summary>
        /// 文字内の「¥n」も改行コードと扱う
        /// </summary>
        private string ReplaceLineBreak(string str)
        {
            // Turns a literal backslash followed by n into a newline, then does the same for the
            // yen-sign form, so "a\nb" written as text becomes two lines.
            str=str.Replace("\\n", "\n");
            return str.Replace("¥n", "\n");
        }

        public IEnumerator JumpAnimation()
        {
            characterAnimation.Play("Jump");
            // Yields one frame at a time until the Jump clip stops, so a caller that yields on
            // this coroutine resumes only after the jump ends.
            while (characterAnimation.isPlaying)
            {
                yield return null;
            }
        }
        
        private Material ReplaceMaterial(Material mat, uint characterID)
        {
            Material ret = new Material (mat);

            if (ret != null)
            {
                string characterTexturePath = Landetix.Library.Resource.Path.AdventCalendar.CharacterTexturePath(characterID);
                Texture2D characterTexture = CachedResourceManager.Instance.ResourceCache.GetResource < Texture2D > (characterTexturePath);
			
                string characterMaskTexturePath = Landetix.Library.Resource.Path.AdventCalendar.CharacterMaskTexturePath(characterID);
                Texture2D characterMaskTexture = CachedResourceManager.Instance.ResourceCache.GetResource < Texture2D > (characterMaskTexturePath);
			
                // If either texture is missing, the copy keeps the source material's textures, and
                // the logged error names only the main texture path.
                if (characterTexture != null && characterMaskTexture != null) {
                    characterTexture.wrapMode = TextureWrapMode.Clamp;
                    characterMaskTexture.wrapMode = TextureWrapMode.Clamp;
                    ret.SetTexture ("_MainTex", characterTexture);
                    ret.SetTexture ("_MaskTex", characterMaskTexture);
                } else {
                    Debug.LogError ("failed to load assetbundle textue : " + characterTexturePath);
                }
            }

            return ret;
        }

        private void OnDestroy()
        {
            // mat is still null if Initialize never ran.
            if (mat != null)
            {
                Destroy(mat);
            }
        }
    }
}
