/*
 * Builds the world map's area view from a scenario list and returns the objects that drive it.
 * Initialize must run first, because it creates the texture cache and area list that LoadResources
 * and Build fill. LoadResources caches a base texture and a blink texture for each scenario ID,
 * plus two background materials. Build then creates the base object, one area per scenario, the
 * marker and the camera, and connects them to a WorldMapAreaViewManipulator through a shared
 * WorldMapAreaControllerMap. ReplaceAreas swaps only the area objects and keeps that map wrapper
 * and manipulator, and Dispose destroys the base and marker objects.
 */
using Landetix.Model.Scenario;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Area
{
    public class AreaBuilder : GameBehaviour
    {
        private GameObject markerRoot;

        private GameObject areaPrefab;
        private GameObject worldMapAreaBasePrefab;
        private GameObject markerPrefab;

        private GameObject baseGO;
        private GameObject markerGO;
        private List<GameObject> areaGOList;
        /// <summary>
        /// Keyed by scenario ID: index 0 holds the base texture and index 1 the blink texture,
        /// which is the order Build and ReplaceAreas read them in.
        /// </summary>
        private Dictionary<uint, List<Texture2D>> loadedAreaTextures;

        /// <summary>
        /// Maps scenario ID to area controller. ReplaceAreas clears and refills this same
        /// dictionary instance, so the WorldMapAreaControllerMap built from it keeps seeing the
        /// current areas.
        /// </summary>
        private Dictionary<uint, WorldMapAreaController> map;

        private Material backgroundMaterial;
        private Material backgroundNameMaterial;

        private WorldMapAreaCameraController cameraController;
        private TargetWarFieldPointController markerController;
        private WorldMapAreaViewManipulator manipulator;
        private WorldMapAreaControllerMap worldMapAreaControllerMap;

        public void Initialize(GameObject markerRoot)
        {
            this.markerRoot = markerRoot;

            this.loadedAreaTextures = new Dictionary<uint, List<Texture2D>>();
            this.areaGOList = new List<GameObject>();
        }

        /// <summary>
        /// All the work happens before the immediate yield break, so the first MoveNext or
        /// StartCoroutine finishes it in a single step.
        /// </summary>
        public IEnumerator LoadResources(ScenarioListModel scenarioListModel)
        {
            this.areaPrefab = Resources.Load("Prefabs/WorldMap/Area") as GameObject;
            this.worldMapAreaBasePrefab = Resources.Load("Prefabs/WorldMap/WorldMapAreaBase") as GameObject;
            this.markerPrefab = Resources.Load("Prefabs/WorldMap/TargetWarFieldPoint") as GameObject;

            scenarioListModel.ScenarioModels.ForEach(model =>
            {
                // IDs that are already cached are skipped, whether they came from an earlier call
                // or repeat within this list, so a duplicate never reaches Dictionary.Add.
                if (this.loadedAreaTextures.ContainsKey(model.ID) == false)
                {
                    var areaTextures = new List<Texture2D>();
                    var baseTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(Path.Scenario.AreaPath(model.ID));
                    var blinkTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(Path.Scenario.AreaBlinkPath(model.ID));
                    areaTextures.Add(baseTexture);
                    areaTextures.Add(blinkTexture);
                    this.loadedAreaTextures.Add(model.ID, areaTextures);
                }
            });

            this.backgroundMaterial = CachedResourceManager.Instance.ResourceCache.GetResource<Material>("Textures/WorldMap/BG/ScenarioMapBG.mat");
            this.backgroundNameMaterial = CachedResourceManager.Instance.ResourceCache.GetResource<Material>("Textures/WorldMap/BG/ScenarioMapNameBG.mat");

            this.backgroundMaterial.shader = Shader.Find("Custom/Unlit/Transparent Colored With Mask");
            this.backgroundNameMaterial.shader = Shader.Find("Custom/Unlit/Transparent Colored With Mask");

            yield break;
        }

        public GameObject Build(ScenarioListModel scenarioListModel)
        {
            this.baseGO = GameObject.Instantiate(this.worldMapAreaBasePrefab) as GameObject;

            // Only the children named BackgroundTexture and BackgroundNameTexture change. Each one
            // is sized to its material's main texture, so a 2048x1024 texture gives a 2048x1024
            // widget.
            UITexture[] uITextures = this.baseGO.GetComponentsInChildren<UITexture>();
            foreach (var texture in uITextures)
            {
                if (texture.gameObject.name == "BackgroundTexture")
                {
                    texture.material = this.backgroundMaterial;
                    texture.width = this.backgroundMaterial.mainTexture.width;
                    texture.height = this.backgroundMaterial.mainTexture.height;
                }
                else if (texture.gameObject.name == "BackgroundNameTexture")
                {
                    texture.material = this.backgroundNameMaterial;
                    texture.width = this.backgroundNameMaterial.mainTexture.width;
                    texture.height = this.backgroundNameMaterial.mainTexture.height;
                }
            }

            this.map = new Dictionary<uint, WorldMapAreaController>();
            // Every scenario ID must already be in loadedAreaTextures from LoadResources, or the
            // indexer throws KeyNotFoundException. An ID that repeats in the list makes map.Add
            // throw.
            scenarioListModel.ScenarioModels.ForEach(model =>
            {
                var go = NGUITools.AddChild(this.baseGO, this.areaPrefab) as GameObject;
                var controller = go.GetComponent<WorldMapAreaController>();
                controller.Initialize(this.loadedAreaTextures[model.ID][0], this.loadedAreaTextures[model.ID][1], model);
                this.areaGOList.Add(go);
                this.map.Add(model.ID, controller);
            });
            this.worldMapAreaControllerMap = new WorldMapAreaControllerMap(this.map);

            // The marker goes under markerRoot rather than the base object, so Dispose has to
            // destroy it separately. CreateParticleObject then adds its particle beside it under
            // the same parent.
            this.markerGO = NGUITools.AddChild(this.markerRoot, this.markerPrefab) as GameObject;
            this.markerController = this.markerGO.GetComponent<TargetWarFieldPointController>();
            this.markerController.CreateParticleObject();


            var camera = this.baseGO.GetComponentInChildren<Camera>();
            this.cameraController = camera.GetComponent<WorldMapAreaCameraController>();
            this.cameraController.Initialize();

            this.manipulator = this.baseGO.AddComponent<WorldMapAreaViewManipulator>();
            this.manipulator.Initialize(this.worldMapAreaControllerMap, this.cameraController, this.markerController);

            return this.baseGO;
        }

        /// <summary>
        /// Build must have run first, because this method reuses baseGO, map, the map wrapper and
        /// the manipulator. Old area objects are destroyed, and Unity completes that at the end of
        /// the frame. New areas follow the same texture and duplicate rules as Build.
        /// </summary>
        public WorldMapAreaViewManipulator ReplaceAreas(ScenarioListModel scenarioListModel)
        {
            foreach (var go in this.areaGOList)
            {
                GameObject.Destroy(go);
            }
            this.areaGOList.Clear();
            this.map.Clear();

            scenarioListModel.ScenarioModels.ForEach(model =>
            {
                var go = NGUITools.AddChild(this.baseGO, this.areaPrefab) as GameObject;
                var controller = go.GetComponent<WorldMapAreaController>();
                controller.Initialize(this.loadedAreaTextures[model.ID][0], this.loadedAreaTextures[model.ID][1], model);
                this.areaGOList.Add(go);
                this.map.Add(model.ID, controller);
            });
            this.worldMapAreaControllerMap.Map = this.map;

            this.manipulator.Map = this.worldMapAreaControllerMap;
            return this.manipulator;
        }

        public void Dispose()
        {
            GameObject.Destroy(this.baseGO);
            GameObject.Destroy(this.markerGO);
        }

        private void Start()
        {

        }

        private void Update()
        {

        }

    }


}
