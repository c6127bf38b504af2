/*
 * Concrete info panel that adds rarity stars and an arrow animation. After the base class's
 * in-animation ends, it plays the arrow fade-in clip, and once that stops it switches to the
 * looping arrow clip.
 */
using UnityEngine;
using System.Collections;
using Landetix.Model.Character;

namespace Landetix.GameComponent.FeaturedContent
{
    public class GachaContentCharacterInfo : GachaContentCharacterInfoBase
    {
        [SerializeField] private Animation arrowAnimation;
        [SerializeField] private string arrowFadeInAnimName;
        [SerializeField] private string arrowLoopAnimName;

        /// <summary>
        /// Spawns one star per rarity point, laid out by SpawnRarityStar.
        /// </summary>
        protected override void SetContentAdditional(CharacterModel characterModel)
        {
            // 星生成
            SpawnRarityStar(characterModel.Rarity);
        }

        protected override void ObserveInAnimationAdditional()
        {
            // The arrow is optional; without one, the end of the in-animation triggers nothing
            // more.
            if (arrowAnimation != null)
            {
                arrowAnimation.Play(arrowFadeInAnimName);

                StartCoroutine(ObserveArrowFadeInAnimation());
            }
        }

        /// <summary>
        /// 矢印アニメーション監視コルーチン
        /// </summary>
        private IEnumerator ObserveArrowFadeInAnimation()
        {
            while (arrowAnimation.isPlaying)
            {
                yield return null;
            }

            if (arrowAnimation != null)
            {
                arrowAnimation.Play(arrowLoopAnimName);
            }
        }
    
    }
}
