/*
 * Plays a cut scene one step at a time. PlayCutScene stores the scene and its callback and starts
 * Play. Play takes each step's action list from the scene's iterator and starts one PlayAction
 * coroutine per distinct action ID. It then waits until every started action is marked complete,
 * including follow-up actions that OnFinishPlayAction chains in. PlayAction creates or reuses one
 * object per ComponentID and drives an action controller attached to it. A touch release makes the
 * current step's running actions skip. FinishPlay runs at the end, or at once for a null scene; it
 * destroys the spawned objects and invokes the callback. Initialize must run first, because Play
 * and FinishPlay use the collider it fetches.
 */
using Landetix.GameComponent.CutScene.Controller.CutSceneAction;
using Landetix.GameComponent.Common;
using Landetix.Model.CutScene;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using TeldaRel;

namespace Landetix.GameComponent.CutScene.Controller {

    //演出コントローラ
    public class CutSceneController : GameBehaviour {
        [SerializeField]
        private UIWidget fullScreenColliderWidget;
        [SerializeField]
        private GameObject backObject;

        /// <summary>
        /// Fetched in Initialize, and enabled only while a cut scene is playing.
        /// </summary>
        private Collider fullScreenCollider;
        /// <summary>
        /// Spawned objects keyed by ComponentID, so actions with the same ComponentID drive one
        /// shared object. Play recreates this map, and FinishPlay destroys its objects and sets it
        /// to null.
        /// </summary>
        private Dictionary<uint, GameObject> componentGameObjectMap;
        /// <summary>
        /// Prefabs keyed by controller name, so each one is loaded from Resources once per play.
        /// </summary>
        private Dictionary<string, GameObject> componentPrefabMap;
        /// <summary>
        /// Set by OnRelease and cleared when a step ends, so one release skips only the step that
        /// is playing.
        /// </summary>
        private bool isSkippingPart;
        /// <summary>
        /// Set by FinishPlay; the loops in Play and PlayAction exit on their next frame once it is
        /// true.
        /// </summary>
        private bool isFinished;

        private ICutScene CurrentCutScene { get; set; }

        private event Action destroy = () => { };

        /// <summary>
        /// The callback OnSkip invokes; PlayCutScene replaces it.
        /// </summary>
        private event Action callback = () => { };

        public event Action TouchReleased = () => { };

        public bool IsFinished {
            get {
                return isFinished;
            }
        }

        void Start() {

        }

        void Update() {

        }

        void OnDestroy() {
            destroy();
        }

        /// <summary>
        /// A non-null layer moves this object onto that layer and limits the UI camera's event and
        /// culling masks to it; layer 8, for example, gives mask 1 &lt;&lt; 8 = 256. The collider
        /// widget is then anchored to span the whole transform, and it stays disabled until play
        /// starts.
        /// </summary>
        public void Initialize(int? layer) {
            if (layer != null) {
                NGUITools.SetLayer(base.gameObject, layer.Value);
                var uiCamera = GetComponentInChildren<UICamera>();
                var layerMask = 1 << layer.Value;
                uiCamera.eventReceiverMask = layerMask;
                uiCamera.GetComponent<Camera>().cullingMask = layerMask;
            }
            this.fullScreenColliderWidget.SetAnchor(this.transform);
            this.fullScreenColliderWidget.leftAnchor.Set(0, 0);
            this.fullScreenColliderWidget.rightAnchor.Set(1, 0);
            this.fullScreenColliderWidget.bottomAnchor.Set(0, 0);
            this.fullScreenColliderWidget.topAnchor.Set(1, 0);
            this.fullScreenCollider = this.fullScreenColliderWidget.GetComponent<Collider>();
            this.fullScreenCollider.enabled = false;
        }

        public void Initialize() {
            this.Initialize(null);
        }

        /// <summary>
        /// The callback is stored for OnSkip and is also passed to Play, which invokes it through
        /// FinishPlay.
        /// </summary>
        public void PlayCutScene(ICutScene cutScene, Action callback) {
            this.CurrentCutScene = cutScene;
            this.callback = callback;
            StartCoroutine(this.Play(callback));
        }
        
        private IEnumerator Play(Action callback) {
            this.componentGameObjectMap = new Dictionary<uint, GameObject>();
            this.componentPrefabMap = new Dictionary<string, GameObject>();
            this.isSkippingPart = false;
            this.isFinished = false;

            // A null scene finishes at once, and the callback is still invoked.
            if(this.CurrentCutScene == null) {
                this.FinishPlay(callback);
                yield break;
            }

            this.fullScreenCollider.enabled = true;
            var actionsIterator = CurrentCutScene.GetActionsIterator();
            // Each iterator element is one step: a list of actions that start together.
            while(!this.isFinished && actionsIterator.MoveNext()) {
                var completedByActionID = new Dictionary<uint, bool>();
                var actions = actionsIterator.Current as List<ICutSceneAction>;
                actions.ForEach((ICutSceneAction cutSceneAction) => {
                    // An ID that repeats within a step is started only once.
                    if(!completedByActionID.ContainsKey(cutSceneAction.ID)) {
                        completedByActionID.Add(cutSceneAction.ID, false);
                        StartCoroutine(PlayAction(cutSceneAction, () => {
                            OnFinishPlayAction(cutSceneAction, completedByActionID);
                        }));
                    }
                });

                // A step that starts no actions ends the whole cut scene, not just that step.
                if(this.isFinished || completedByActionID.Count == 0) {
                    break;
                }

                yield return null;

                // Polls each frame until every entry is true. Entries that OnFinishPlayAction adds
                // while waiting are counted too, so chained actions lengthen the step.
                while(true) {
                    int notCompletedCount = 0;
                    foreach(var kv in completedByActionID) {
                        if(!kv.Value) {
                            notCompletedCount++;
                        }
                    }
                    
                    if(this.isFinished || notCompletedCount == 0) {
                        break;
                    }
                    yield return null;
                }
                
                this.isSkippingPart = false;
            }
            this.FinishPlay(callback);
            yield break;
        }

        /// <summary>
        /// Setting isFinished makes the running Play and PlayAction loops stop on their next frame.
        /// The prefab map is kept.
        /// </summary>
        public void FinishPlay(Action callback) {
            this.isFinished = true;
            if(this.CurrentCutScene != null) {
                this.CurrentCutScene.IncrementPlayCount();
            }
            this.fullScreenCollider.enabled = false;
            if(this.componentGameObjectMap != null) {
                foreach(var componentGameObject in this.componentGameObjectMap.Values) {
                    Destroy(componentGameObject);
                }
            }
            this.componentGameObjectMap = null;
            this.fullScreenCollider.enabled = false;
            if(callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Reuses the object already spawned for this ComponentID. Otherwise it instantiates the
        /// prefab from "Prefabs/CutScene/&lt;ComponentController&gt;" as a child on this object's
        /// layer.
        /// </summary>
        private IEnumerator PlayAction(ICutSceneAction cutSceneAction, Action callback) {
            if(this.isFinished) {
                yield break;
            }
            GameObject componentGameObject;
            if(this.componentGameObjectMap.ContainsKey(cutSceneAction.ComponentID)) {
                componentGameObject = componentGameObjectMap[cutSceneAction.ComponentID];
            } else {
                GameObject componentPrefab;
                if(this.componentPrefabMap.ContainsKey(cutSceneAction.ComponentController)) {
                    componentPrefab = componentPrefabMap[cutSceneAction.ComponentController];
                } else {
                    componentPrefab = Resources.Load<GameObject>("Prefabs/CutScene/" + cutSceneAction.ComponentController);
                    this.componentPrefabMap.Add(cutSceneAction.ComponentController, componentPrefab);
                }
                componentGameObject = NGUITools.AddChild(gameObject, componentPrefab);
                NGUITools.SetLayer(componentGameObject, this.gameObject.layer);
                this.componentGameObjectMap.Add(cutSceneAction.ComponentID, componentGameObject);
            }
            // The controller type comes from the action. It is added and initialized once per
            // object, then reused by later actions of the same type on that object.
            var componentType = CutSceneActionControllerType.GetControllerType(cutSceneAction);
            var component = componentGameObject.GetComponent(componentType);
            ICutSceneActionController cutSceneActionController = null;

            if(component == null) {
                cutSceneActionController = componentGameObject.AddComponent(componentType) as ICutSceneActionController;
                cutSceneActionController.Initialize();
            } else {
                cutSceneActionController = component as ICutSceneActionController;
            }
            cutSceneActionController.SetupAction(cutSceneAction);

            (cutSceneActionController as GameBehaviour).StartCoroutine(cutSceneActionController.Play());

            // Ensures Skip starts at most once per action, even though isSkippingPart stays true
            // across frames.
            bool skipCalled = false;

            // Waits until the controller stops playing or the scene finishes; the callback runs in
            // either case.
            while(!this.isFinished && cutSceneActionController.IsPlaying) {
                if(!skipCalled && this.isSkippingPart) {
                    skipCalled = true;
                    (cutSceneActionController as GameBehaviour).StartCoroutine(cutSceneActionController.Skip());
                }
                yield return null;
            }

            if(callback != null) {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// Marks the action complete, then starts each next action whose ID is not yet in this
        /// step's map. Because these follow-ups join the same map, Play keeps waiting until they
        /// finish as well.
        /// </summary>
        private void OnFinishPlayAction(ICutSceneAction cutSceneAction, Dictionary<uint, bool> completedByActionID) {
            completedByActionID[cutSceneAction.ID] = true;

            if(cutSceneAction.HasNextActions) {
                var iterator = cutSceneAction.GetNextActionIterator();
                while(iterator.MoveNext()) {
                    var nextCutSceneAction = iterator.Current as ICutSceneAction;
                    if(!completedByActionID.ContainsKey(nextCutSceneAction.ID)) {
                        completedByActionID.Add(nextCutSceneAction.ID, false);
                        StartCoroutine(PlayAction(nextCutSceneAction, () => {
                            OnFinishPlayAction(nextCutSceneAction, completedByActionID);
                        }));
                    }
                }
            }
        }

        public void SetActiveBack(bool bActive) {
            this.backObject.SetActive(bActive);
        }

        /// <summary>
        /// Skips the actions playing in the current step and raises TouchReleased.
        /// </summary>
        public void OnRelease() {
            this.isSkippingPart = true;
            this.TouchReleased();
        }

        /// <summary>
        /// Invokes the stored callback and replaces it with a no-op, so a second call does nothing;
        /// playback itself continues.
        /// </summary>
        public void OnSkip() {
            this.callback();
            this.callback = () => { };
        }
    }
}
