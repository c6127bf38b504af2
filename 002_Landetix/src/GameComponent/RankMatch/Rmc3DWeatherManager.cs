/*
 * Drives the weather presentation of a 3D rank-match scene: it cross-fades a background material,
 * tweens a main light's intensity, and toggles lightning and storm particles when the state enters
 * or leaves Fever. Initialize must run first, since it captures the light's starting intensity as
 * the baseline and builds the storm particle player and lightning object under the given root;
 * SetLayerName, SetMuteLightningSE and SetWeather all use those objects. The current weather is
 * read back from the background material rather than stored here. An optional torch manager is
 * kept in step with Fever transitions while attached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Battle;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    public class Rmc3DWeatherManager : GameBehaviour
    {
        private Rmc3DCrossFadeWeatherMaterial backGroundWeatherMaterial;
        private Rmc3DTorchManager torchManager;
        private BattleUIParticlePlayer stormParticlePlayer;
        private Light mainLight;
        private float defaultMainLightIntensity;
        /// <summary>
        /// Handle of the running light tween, kept so a new SetWeather can stop the previous tween
        /// before starting another.
        /// </summary>
        private IEnumerator mainLightAnimation;
        /// <summary>
        /// Particle names shown on entering Fever; AddStormParticleName keeps this list free of
        /// duplicates.
        /// </summary>
        private List<string> particleNames = new List<string>();
        
        private static readonly string lightningPrefabPath = "Prefabs/RankMatch/Rmc3D/Rmc3DLightning";
        public Rmc3DLightning lightningAnimation { get; private set; }
        
        /// <summary>
        /// Derived from the background material's lastWeather; falls back to Normal with an error
        /// log when Initialize has not supplied a material.
        /// </summary>
        public RmcFeverState currentWeather 
        { 
            get
            {
                if(backGroundWeatherMaterial == null)
                {
                    Debug.LogError("backGroundWeatherMaterial is null");
                    return RmcFeverState.Normal;
                }
                
                return backGroundWeatherMaterial.lastWeather;
            }
        }
        
        public void Initialize(GameObject rootObject, Light _mainLight, Rmc3DCrossFadeWeatherMaterial _backGroundWeatherMaterial)
        {
            backGroundWeatherMaterial = _backGroundWeatherMaterial;
            mainLight = _mainLight;
            // Baseline for every later light target, so each weather scale applies to this
            // original value and does not compound on the current intensity.
            defaultMainLightIntensity = _mainLight.intensity;
            
            CreateStormParticlePlayer(rootObject);
            
            CreateLightning(rootObject);
        }
        
        public void AttachTorchManager(Rmc3DTorchManager _torchManager)
        {
            torchManager = _torchManager;
            // Pushes the current weather at once, so a torch manager attached during Fever starts
            // with matching particles without waiting for the next transition.
            torchManager.SetWeatherParticle(currentWeather);
        }
        
        public void DetachTorchManager()
        {
            torchManager = null;
        }
        
        public void SetLayerName(string layerName)
        {
            lightningAnimation.SetLayerName(layerName);
            stormParticlePlayer.LayerName = layerName;
        }
        
        public void AddStormParticleName(string particleName)
        {
            if (!particleNames.Contains(particleName))
            {
                particleNames.Add(particleName);
            }
        }
        
        public void SetMuteLightningSE(bool isMute)
        {
            lightningAnimation.SetMuteSE(isMute);
        }
        
        private void CreateStormParticlePlayer(GameObject rootObject)
        {
            GameObject particleContainer = new GameObject("Storm");
            particleContainer.transform.parent = rootObject.transform;
            particleContainer.transform.localPosition = Vector3.zero;
            particleContainer.transform.localRotation = Quaternion.identity;
            particleContainer.transform.localScale = Vector3.one;
            
            BattleUIParticlePlayer player = particleContainer.AddComponent<BattleUIParticlePlayer>();
            // Defaults only: SetLayerName overwrites the layer, and SetWeather later calls Show
            // with each name held in particleNames.
            player.LayerName = "Default";
            player.EffectBasePath = "Prefabs/V6.0/Effects/";
            player.ParticleName = "fx_event_storm02";
            
            stormParticlePlayer = player;
        }
        
        private void CreateLightning(GameObject rootObject)
        {
            lightningAnimation = Rmc3DLightning.CreateLightning(lightningPrefabPath, rootObject);
        }
        
        public void SetWeather(RmcFeverState weather, float duration)
        {
            // currentWeather reads from the material, so the previous state has to be sampled
            // before the material is told to change.
            bool lastIsFever = currentWeather == RmcFeverState.Fever;
            bool currentIsFever = weather == RmcFeverState.Fever;
            
            backGroundWeatherMaterial.SetWeather(weather, duration);
            
            // Example: with a baseline of 1.0 and a scale of 0.5, the light tweens from its
            // present intensity to 0.5 over duration seconds.
            float scale = Rmc3DWeatherData.GetMainLightIntensityScale(weather);
            PlayMainLight(defaultMainLightIntensity * scale, duration);
            
            // Only a crossing into or out of Fever touches torches, lightning and particles; a
            // change between two non-Fever states adjusts just the material and the light.
            if (lastIsFever != currentIsFever)
            {
                if (torchManager != null)
                {
                    torchManager.SetWeatherParticle(weather);
                }
                
                if (currentIsFever)
                {
                    lightningAnimation.Play();
                    
                    // Storm particles fade in over twice the weather duration, e.g. 4 s for a 2 s
                    // change, but fade out over the plain duration.
                    stormParticlePlayer.fadeDuration = duration * 2f;
                    foreach (string particleName in particleNames)
                    {
                        stormParticlePlayer.Show(particleName);
                    }
                }
                else
                {
                    lightningAnimation.Stop();
                    
                    stormParticlePlayer.fadeDuration = duration;
                    stormParticlePlayer.Hide(0f);
                }
            }
        }
        
        
        private void PlayMainLight(float dstIntensity, float duration)
        {
            // Stops any tween in flight so two coroutines never write the light at once; the new
            // tween starts from whatever intensity the old one reached.
            if (mainLightAnimation != null)
            {
                StopCoroutine(mainLightAnimation);
                mainLightAnimation = null;
            }
            
            mainLightAnimation = PlayMainLightBody(dstIntensity, duration);
            StartCoroutine(mainLightAnimation);
        }
        
        private IEnumerator PlayMainLightBody(float dstIntensity, float duration)
        {
            // Sampled once, so the lerp runs from the light's actual intensity when the tween
            // began.
            float currentIntensity = mainLight.intensity;
            
            float time = 0f;
            while (true)
            {
                float factor = 1f;
                // A zero or negative duration gives factor 1, so the target is set on the first
                // pass and the coroutine ends without yielding. Example: duration 2 and time 1
                // give factor 0.5, halfway to the target; Lerp clamps the factor, so the last
                // frame lands exactly on the target even when time overshoots.
                if (duration > 0f)
                {
                    factor = time / duration;
                }
                
                mainLight.intensity = Mathf.Lerp(currentIntensity, dstIntensity, factor);
                
                if (factor >= 1f)
                    break;
                
                time += Time.deltaTime;
                yield return null;
            }
        }
    }
}
