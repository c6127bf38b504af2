/*
 * Owns the off-screen 3D torch view scene and is its single shared instance: Initialize wires a
 * torch manager, a weather-driven background, a weather manager, a camera rendering into a 600x450
 * render texture, and sound, and only then publishes the instance. Other code drives the scene
 * through ShowTorch, HideTorch, ZoomIn, ZoomOut and SetWeather, and reads the rendered image from
 * sceneTexture. Update refreshes the torch display each frame once a torch manager exists, and
 * OnDestroy clears the instance and unhooks the camera's render texture. The order in Initialize
 * matters: the weather manager needs the background's material, and zooming needs the camera's
 * base field of view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.RankMatch;
using Landetix.GameComponent.Battle;

namespace Landetix.GameComponent.RankMatch
{
    public class TorchView3DRoot : GameBehaviour
    {
        /* Instance */
        
        private static TorchView3DRoot instance = null;
        /// <summary>
        /// Logs an error but still returns null when no instance exists; check DoseExist first to
        /// avoid the log.
        /// </summary>
        public static TorchView3DRoot Instance
        {
            get
            {
                if (instance == null)
                {
                    Debug.LogError("TorchView3DRoot instance is null");
                }
                return instance;
            }
        }
        
        public static bool DoseExist
        {
            get
            {
                return instance != null;
            }
        }
        
        /* Serialized Variables */
        
        [SerializeField]
        private GameObject torchObject;
        
        [SerializeField]
        private GameObject backGroundObject;
        
        [SerializeField]
        public Camera mainCamera { get; private set; }
        
        [SerializeField]
        public Light mainLight { get; private set; }
        
        /* Non Serialized Variables */
        
        private static readonly string TorchView3DLayerName = "Temporary";
        /// <summary>
        /// Both storm particles are registered with the weather manager and shown together whenever
        /// the weather enters Fever.
        /// </summary>
        private static readonly string TorchView3DStormParticleName = "fx_event_storm01";
        private static readonly string TorchView3DStormSplashParticleName = "fx_event_splash_rain01";
        
        /// <summary>
        /// Running zoom tween, kept so a new zoom can stop it first.
        /// </summary>
        private IEnumerator zoomCameraAnime;
        /// <summary>
        /// Field of view the camera had at setup; ZoomIn returns to it and ZoomOut widens it by
        /// 18%.
        /// </summary>
        private float zoomCameraBaseFov;
        
        private TorchView3DBackGround backGround;
        
        public RenderTexture sceneTexture
        {
            get
            {
                return mainCamera.targetTexture;
            }
        }
        
        public Rmc3DTorchManager torchManager { get; private set; }
        
        private Rmc3DWeatherManager weatherManager;

        public void Initialize(Camera _mainCamera, Light _mainLight, GameObject _torchObject, GameObject _backGroundObject)
        {
            mainCamera = _mainCamera;
            mainLight = _mainLight;
            torchObject = _torchObject;
            backGroundObject = _backGroundObject;
            
            // Torches use the same layer name that is given to the weather effects below.
            torchManager = new Rmc3DTorchManager(torchObject);
            torchManager.SetCameraLayer(TorchView3DLayerName);
            
            // The background is built before the weather manager, which reads its weatherMaterial.
            backGround = InitBG();
            InitCamera(mainCamera);
            
            Rmc3DWeatherManager _weatherManager = gameObject.AddComponent<Rmc3DWeatherManager>();
            _weatherManager.Initialize(gameObject, mainLight, backGround.weatherMaterial);
            // Attaching pushes the current weather to the torch manager straight away.
            _weatherManager.AttachTorchManager(torchManager);
            weatherManager = _weatherManager;
            
            weatherManager.SetLayerName(TorchView3DLayerName);
            weatherManager.AddStormParticleName(TorchView3DStormParticleName);
            weatherManager.AddStormParticleName(TorchView3DStormSplashParticleName);
            
            SetInitialState();
            
            Rmc3DSound.Create();
            
            // Published last, so Instance and DoseExist report nothing until the scene is fully
            // built.
            instance = this;
        }
        
        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            
            if (mainCamera != null)
            {
                // Unhooks the camera from the render texture that InitCamera created.
                mainCamera.targetTexture = null;
            }
        }
        
        
        private void Update()
        {
            if (torchManager != null)
            {
                torchManager.UpdateDisplay();
            }
        }
        
        private void SetInitialState()
        {
            torchManager.Show(0f);
        }
        
        private TorchView3DBackGround InitBG()
        {
            TorchView3DBackGround bg = backGroundObject.AddComponent<TorchView3DBackGround>();
            bg.Initialize();
            
            return bg;
        }
        
        private void InitCamera(Camera _camera)
        {
            // 600x450 with a 24-bit depth buffer; sceneTexture returns this texture through the
            // camera.
            RenderTexture sceneTexture = new RenderTexture(600, 450, 24);
            _camera.targetTexture = sceneTexture;
            
            zoomCameraBaseFov = _camera.fieldOfView;
            // The scene starts zoomed out: ResetZoom is ZoomOut with zero duration, so the wider
            // field of view is applied on the tween's first pass.
            ResetZoom();
            
            BattleBloom bloom = _camera.gameObject.AddComponent<BattleBloom>();
            bloom.Intensity = 0.4f;
        }
        
        private Rmc3DTorchContainer CreateTorchContainer(GameObject go)
        {
            List<GameObject> childObjects = Rmc3DUtil.GetChildObjects(go);
            
            Rmc3DTorchContainer container = go.AddComponent<Rmc3DTorchContainer>();
            container.Initialize(childObjects);
            
            return container;
        }
        
        private void PlayCameraZoom(float targetFov, float duration)
        {
            if (zoomCameraAnime != null)
            {
                StopCoroutine(zoomCameraAnime);
                zoomCameraAnime = null;
            }
            
            zoomCameraAnime = PlayCameraZoomBody(targetFov, duration);
            StartCoroutine(zoomCameraAnime);
        }
        
        private IEnumerator PlayCameraZoomBody(float targetFov, float duration)
        {
            float startFov = mainCamera.fieldOfView;
            
            float time = 0f;
            while(true)
            {
                float lerpFactor = 1f;
                // A zero or negative duration gives factor 1, so the field of view is set and the
                // loop ends on the first pass.
                if (duration > 0f)
                {
                    lerpFactor = time / duration;
                    // Square-root easing makes progress fast at first, then slower. Example:
                    // halfway through the duration the factor is 0.5^0.5 ≈ 0.71, so the field of
                    // view has already covered 71% of the way.
                    lerpFactor = Mathf.Pow(lerpFactor, 0.5f);
                }
                
                float newFov = Mathf.Lerp(startFov, targetFov, lerpFactor);
                mainCamera.fieldOfView = newFov;
                
                if (lerpFactor >= 1f)
                    break;
                
                time += Time.deltaTime;
                yield return null;
            }
        }
        
        public void ShowTorch()
        {
            torchManager.Show(0.25f);
        }
        
        public void HideTorch()
        {
            torchManager.Hide(0.25f);
        }
        
        public void ZoomIn(float duration = 0.15f)
        {
            PlayCameraZoom(zoomCameraBaseFov, duration);
        }
        
        public void ZoomOut(float duration = 0.15f)
        {
            // Example: a base field of view of 40 becomes 47.2 when zoomed out.
            PlayCameraZoom(zoomCameraBaseFov * 1.18f, duration);
        }
        
        public void ResetZoom()
        {
            ZoomOut(0f);
        }
        
        public void SetWeather(RmcFeverState weather)
        {
            // Fades over 2 s; storm particles fade in over 4 s because the weather manager doubles
            // the duration for them.
            weatherManager.SetWeather(weather, 2f);
        }
        
        public void SetWeatherImmediately(RmcFeverState weather)
        {
            // Zero duration sets the material and light at once, and any storm fade also uses
            // zero.
            weatherManager.SetWeather(weather, 0f);
        }
        
        public void MuteLightningSE()
        {
            weatherManager.SetMuteLightningSE(true);
        }
        
        public void SyncLightning(Rmc3DLightning syncParent)
        {
            weatherManager.lightningAnimation.SyncLightning(syncParent);
        }
    }
}
