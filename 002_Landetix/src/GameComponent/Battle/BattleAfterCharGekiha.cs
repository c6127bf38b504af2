/*
 * Shows one character image in the post-battle sequence. Awake builds a sprite from the texture at
 * characterImagePath on the child SpriteRenderer. Start plays Fadein and shows the particle once
 * the clip ends. OnCutout plays Fadeout and destroys the object a frame after it ends.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.Common;
using TeldaRel;

namespace Landetix.GameComponent.Battle
{
    public class BattleAfterCharGekiha : GameBehaviour
    {
        [SerializeField]
        private BattleUIParticlePlayer particle;
        [SerializeField]
        private string characterImagePath;

        private Animation anim;
        private SpriteRenderer sr;

		void Awake()
		{
			sr = GetComponentInChildren<SpriteRenderer>();
            Texture2D resource = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(characterImagePath);
            // The rect covers the whole texture, the pivot is its centre, and the scale is 100
            // pixels per unit.
            sr.sprite = Sprite.Create(resource, new Rect(0f, 0f, resource.width, resource.height), new Vector2(0.5f, 0.5f), 100f, 1, SpriteMeshType.FullRect);
		}

		void Start()
		{
		anim = GetComponent<Animation>();

		StartCoroutine(OnFadeinAnimation());
		}

		/// <summary>
		/// Relies on Start having run, because anim is assigned there.
		/// </summary>
		public void OnCutout()
		{
		StartCoroutine(OnFadeoutAnimation());
		}

		IEnumerator OnFadeinAnimation()
		{
			anim.Play("Fadein");

			while (anim.isPlaying)
			{
				// Yielding 0 waits one frame, like yielding null.
				yield return 0;
			}

            SpawnParticle();

            yield return 0;
		}

		IEnumerator OnFadeoutAnimation()
		{
			anim.Play("Fadeout");

			while (anim.isPlaying)
			{
				yield return 0;
			}

            yield return 0;

			Destroy(this.gameObject);
		}

        void SpawnParticle()
        {
			if (particle != null) 
			{
                particle.Show(false);
			}	
        }
    }
}
