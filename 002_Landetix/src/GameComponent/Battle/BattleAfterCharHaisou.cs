/*
 * Shows one character image with crack and gray shader effects in the post-battle sequence. Awake
 * swaps in a material copy holding the character and crack textures, then builds the sprite. Start
 * makes the sprite fully transparent and plays Fadein. OnCutout plays Fadeout and destroys the
 * object when it ends. While either clip plays, the three public floats are written into the
 * material each frame.
 */
using UnityEngine;
using System.Collections;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using TeldaRel;
 
namespace Landetix.GameComponent.Battle
{
    public class BattleAfterCharHaisou : GameBehaviour
    {
        /// <summary>
        /// Read only by MaterialUpdate, which copies them into _CrackFade, _CrackOffset and
        /// _GrayFade.
        /// </summary>
        public float clackFade = 0.0f;
        public float clackOffset = 0.0f;
        public float grayFade = 0.0f;
        private SpriteRenderer sr;
        private Animation anim;

        [SerializeField]
        private string characterImagePath;
        [SerializeField]
        private string crackImagePath;

        void Awake()
        {
            sr = GetComponentInChildren<SpriteRenderer>();
            // The material is swapped before the sprite is assigned; its _MainTex is loaded from
            // the same characterImagePath.
            sr.material = ReplaceMaterial(sr.material);
            Texture2D resource = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(characterImagePath);
            sr.sprite = Sprite.Create(resource, new Rect(0f, 0f, resource.width, resource.height), new Vector2(0.5f, 0.5f), 100f, 1, SpriteMeshType.FullRect);
        }

        //アセットバンドル化のためここで読み込む
        Material ReplaceMaterial(Material mat)
        {
            // Unlike the notice and title loaders, both textures are set without first checking
            // that they loaded.
            Material ret = new Material(mat);
            if (ret != null)
            {
                Texture mainTex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(characterImagePath);
                Texture crackTex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(crackImagePath);

                ret.SetTexture("_MainTex", mainTex);
                ret.SetTexture("_CrackTex", crackTex);

                return ret;
            }
            return mat;
        }

        void Start()
        {
            // The renderer is fetched again, and its alpha is set to 0 so the sprite starts
            // invisible.
            sr = GetComponentInChildren<SpriteRenderer>();

            if(sr != null)
            {
               Color color = sr.color;
               color.a = 0.0f;
               sr.color = color;
            }

            anim = GetComponent<Animation>();

            StartCoroutine(OnFadeinAnimation());
        }

        public void OnCutout()
        {
            StartCoroutine(OnFadeoutAnimation());
        }

        IEnumerator OnFadeinAnimation()
        {
            anim.Play("Fadein");

            while (anim.isPlaying)
            {
                MaterialUpdate();
                yield return 0;
            }

            yield return 0;
        }

        IEnumerator OnFadeoutAnimation()
        {
            anim.Play("Fadeout");

            while (anim.isPlaying)
            {
                MaterialUpdate();
                yield return 0;
            }

            Destroy(this.gameObject);
        }

        /// <summary>
        /// Called only while a clip is playing, so changes to the floats after the clip ends are
        /// not written to the material.
        /// </summary>
        void MaterialUpdate()
        {
            sr.material.SetFloat("_CrackFade", clackFade);
            sr.material.SetFloat("_CrackOffset", clackOffset);
            sr.material.SetFloat("_GrayFade", grayFade);
        }

    }
}
