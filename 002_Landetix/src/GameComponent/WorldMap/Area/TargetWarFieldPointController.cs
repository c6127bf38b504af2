/*
 * Plays a one-shot particle marker at a map position and shows a static marker texture partway
 * through. CreateParticleObject must run before Play, Stop or Hide, since all three use the
 * particle object it creates beside this object. isPlaying lets Stop act only after Play.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Area
{
    public class TargetWarFieldPointController : GameBehaviour
    {
        [SerializeField]
        private String markerPrefabName;
        /// <summary>
        /// CreateParticleObject creates this under this object's parent, from the Effects prefab
        /// path plus markerPrefabName.
        /// </summary>
        private GameObject markerParticle;
        [SerializeField]
        private GameObject markerTexture;

        private bool isPlaying;

        public void Initialize()
        {

        }

        /// <summary>
        /// The particle and the texture get the same local position, so both appear at one point,
        /// for example (120, -40).
        /// </summary>
        public void Play(Action callback, Vector2 position)
        {
            isPlaying = true;
            markerParticle.transform.localPosition = position;
            markerTexture.transform.localPosition = position;
            StartCoroutine(PlayEnumerator(callback));
        }

        /// <summary>
        /// Clears the particles at once and leaves the texture shown, whereas Hide hides it.
        /// </summary>
        public void Stop()
        {
            if (isPlaying == false)
            {
                return;
            }

            var markerParticleSystem = markerParticle.GetComponent<ParticleSystem>();
            markerParticleSystem.Clear();

            markerTexture.SetActive(true);
        }

        public void CreateParticleObject()
        {
            this.markerParticle = ParticlePrefabManager.AddChild(this.gameObject.transform.parent.gameObject, "Prefabs/WorldMap/Effects/" + markerPrefabName);
        }

        public void Dispose()
        {
            GameObject.Destroy(this.markerParticle);
            GameObject.Destroy(this.gameObject);
        }

        public void Hide()
        {
            var markerParticleSystem = markerParticle.GetComponent<ParticleSystem>();
            markerTexture.SetActive(false);
            markerParticleSystem.Clear();
        }

        /// <summary>
        /// The texture appears 0.55 seconds after the particle starts. The callback runs once the
        /// particle system reports that it is no longer playing.
        /// </summary>
        private IEnumerator PlayEnumerator(Action callback)
        {
            var markerParticleSystem = markerParticle.GetComponent<ParticleSystem>();

            markerParticleSystem.Play();
            StartCoroutine(SetMarkerActive());

            while (markerParticleSystem.isPlaying)
            {
                yield return null;
            }

            if (callback != null)
            {
                isPlaying = false;
                callback();
            }
        }

        private IEnumerator SetMarkerActive()
        {
            yield return new WaitForSeconds(0.55f);
            markerTexture.SetActive(true);
        }

        private void Start()
        {

        }

        private void Update()
        {

        }

    }


}
