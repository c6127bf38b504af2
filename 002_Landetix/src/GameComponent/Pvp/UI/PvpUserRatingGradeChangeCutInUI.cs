/*
 * Plays the grade, grade-up and grade-down clips of one legacy Animation for a rating grade
 * cut-in. Each routine waits until its clip ends or the Animation is disabled, then calls back.
 * Two particle effects can be spawned by PlayGradeUpFirstParticle and PlayGradeUpSecondParticle,
 * and PvpGradeUpRoutine destroys whichever of them exist once its clip finishes. Because cleanup
 * happens only at the end of that routine, the effects are tied to the grade-up clip.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common.Particle;

namespace Landetix.GameComponent.Pvp.UI
{
    public class PvpUserRatingGradeChangeCutInUI : GameBehaviour
    {
        [SerializeField]
        private Animation pvpAnimation = null;
        [SerializeField]
        private UISprite[] upperEffectSprites = null;
        [SerializeField]
        private string firstParticlePrefabName = null;
        [SerializeField]
        private string secondParticlePrefabName = null;
        [SerializeField]
        private GameObject firstParticleParentGameObject = null;
        [SerializeField]
        private GameObject secondParticleParentGameObject = null;
        /// <summary>
        /// Effects spawned by the particle methods, kept so PvpGradeUpRoutine can destroy them;
        /// each field holds only the latest spawn.
        /// </summary>
        private GameObject firstParticle;
        private GameObject secondParticle;

        [SerializeField]
        private int particleSortingOrder = 3;
        
        protected void Start()
        {
        }

        public void PvpGrade(Action callback)
        {
            StartCoroutine(PvpGradeRoutine(callback));
        }

        private IEnumerator PvpGradeRoutine(Action callback)
        {
            var animationName = "PvpGrade";
            pvpAnimation.Play(animationName);
            while (pvpAnimation.enabled == true
                && pvpAnimation.IsPlaying(animationName) == true)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void PvpGradeUp(Action callback)
        {
            StartCoroutine(PvpGradeUpRoutine(callback));
        }

        private IEnumerator PvpGradeUpRoutine(Action callback)
        {
            var animationName = "PvpGradeUp";
            pvpAnimation.Play(animationName);
            while (pvpAnimation.enabled == true
                && pvpAnimation.IsPlaying(animationName) == true)
            {
                yield return null;
            }

            // The spawned effects are destroyed only after the clip has finished. Null fields, for
            // example when a prefab name is empty, are skipped.
            if (firstParticle != null)
            {
                Destroy(firstParticle);
            }

            if (secondParticle != null)
            {
                Destroy(secondParticle);
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void PlayGradeUpFirstParticle()
        {
            // An empty or unset prefab name disables this effect and leaves firstParticle as it
            // was.
            if (string.IsNullOrEmpty(firstParticlePrefabName))
            {
                return;
            }

            var particle = ParticlePrefabManager.AddChild(firstParticleParentGameObject, "Prefabs/Battle/Effects/UIEffect/" + firstParticlePrefabName);
            // Every renderer in the spawned effect is moved to the parent's layer and given
            // particleSortingOrder, so layer-based camera culling and draw ordering treat it like
            // its parent.
            Array.ForEach(particle.GetComponentsInChildren<Renderer>(), renderer =>
            {
                renderer.gameObject.layer = firstParticleParentGameObject.layer;
                renderer.sortingOrder = particleSortingOrder;
            });
            // Play(true) also starts child particle systems, but only the first ParticleSystem
            // found in the hierarchy is called.
            particle.GetComponentInChildren<ParticleSystem>().Play(true);
            firstParticle = particle;
        }

        public void PlayGradeUpSecondParticle()
        {
            if (string.IsNullOrEmpty(secondParticlePrefabName))
            {
                return;
            }

            // Same steps as the first effect, using the second prefab name and the second parent.
            var particle = ParticlePrefabManager.AddChild(secondParticleParentGameObject, "Prefabs/Battle/Effects/UIEffect/" + secondParticlePrefabName);
            Array.ForEach(particle.GetComponentsInChildren<Renderer>(), renderer =>
            {
                renderer.gameObject.layer = secondParticleParentGameObject.layer;
                renderer.sortingOrder = particleSortingOrder;
            });
            particle.GetComponentInChildren<ParticleSystem>().Play(true);
            secondParticle = particle;
        }

        public void PvpGradeDown(Action callback)
        {
            StartCoroutine(PvpGradeDownRoutine(callback));
        }

        private IEnumerator PvpGradeDownRoutine(Action callback)
        {
            var animationName = "PvpGradeDown";
            pvpAnimation.Play(animationName);
            while (pvpAnimation.enabled == true
                && pvpAnimation.IsPlaying(animationName) == true)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
