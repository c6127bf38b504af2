/*
 * Drives the on-screen body, overhead icon, tap input and route links of one war-field area.
 * Initialize has to run first: it builds a sprite and masked material for each side index 0 to 3,
 * scales the body, sets up the icon under the UI root and hooks a tap sensor to the child
 * collider. Every change to the body is a cross-fade. The transition renderer gets the new sprite,
 * "AreaBodyActivate" plays, and UpdateColor splits alpha between the two renderers each frame by
 * AreaBodyController.ActiveRatio. When the fade ends, the current renderer takes over the new
 * sprite. The selectable loop and the stop coroutine share currentAnimationState, so a later call
 * can end a running one.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Touch;

using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField;
using Landetix.GameComponent.WarField.Controller.ParticleEffect;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.WinCondition;
using Landetix.GameComponent.NPCWarField.Model.Graph;
using AreaTypeIconSetController = Landetix.GameComponent.NPCWarField.Controller.AreaTypeIconSetController;

namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>
    /// Sits on the area's own object, whose child named "Collider" takes the taps. The body and
    /// icon objects it drives are passed in and are destroyed together with it.
    /// </summary>
    public class AreaController : MonoBehaviour
    {
        /// <summary>
        /// Serialized, but Initialize replaces it with the Animation on the body's "Content" child,
        /// so an inspector value does not survive.
        /// </summary>
        [SerializeField]
        private Animation bodyContentAnim;

        /// <summary>
        /// Initialize replaces this with the Animation on the body object itself.
        /// </summary>
        [SerializeField]
        private Animation bodyAnim;

        /// <summary>
        /// Initialize reloads this from Resources, so any inspector assignment is overwritten.
        /// </summary>
        [SerializeField]
        private GameObject routeBodyPrefab;

        [SerializeField]
        private GameObject areaTypeIconObject;

        /// <summary>
        /// Initialize resets this field, the flag below it and the icon set controller, then takes
        /// fresh values from the icon object and the UI root.
        /// </summary>
        [SerializeField]
        private UISprite areaTypeIconBaseSprite;

        [SerializeField]
        private AreaTypeIconSetController areaTypeIconSetController;

        [SerializeField]
        private bool animateAreaTypeIconBase;

        /// <summary>
        /// Used as the distance in front of the UI camera when the icon's screen point is turned
        /// back into a world point.
        /// </summary>
        [SerializeField]
        private float areaTypeIconScreenZOffset = 1f;


        private UIRoot uiRoot;

        private GameObject bodyObject;

        /// <summary>
        /// The current renderer shows the settled look. The transition renderer is stacked on it
        /// and fades in during a change, then hands over its sprite and material.
        /// </summary>
        private SpriteRenderer currentBodyRenderer;
        private SpriteRenderer transitionBodyRenderer;
        /// <summary>
        /// Both maps hold four entries keyed by side index 0 to 3. Key 0 is used when no unit is
        /// alive in the area.
        /// </summary>
        private Dictionary<uint, Sprite> bodySpriteBySide;
        private Dictionary<uint, Material> bodyMaterialBySide;

        /// <summary>
        /// The side 1 sprite and material, used as the highlight look while the area is selectable.
        /// </summary>
        private Sprite activeBodySprite;
        private Material activeBodyMaterial;
        private uint currentBodySpriteKey;

        private Camera uiCamera;

        //エリア制圧エフェクト設定ここから
        private Dictionary<uint, GameObject> occupationEffectPrefabMap;
        //エリア制圧エフェクト設定ここまで

        //クリック判定設定ここから
        private BoxCollider areaCollider;
        /// <summary>
        /// Hidden in Initialize, so the collider mesh is only used for hit testing and is never
        /// drawn.
        /// </summary>
        private MeshRenderer colliderRenderer;
        private ITapSensor tapSensor;
        //クリック判定設定ここまで

        private WarFieldController warFieldController;

        private AreaBodyController areaBodyController;

        //y軸の回転を変えても、オブジェクトが回転しないようにするための回転保持
        private Quaternion cameraRotationCache;

        /// <summary>
        /// Cached along with the camera rotation. A change in either one makes Update reposition
        /// the icon.
        /// </summary>
        private float cameraSize;

        private Vector3 baseBodyObjectLocalScale;

        /// <summary>
        /// Only the alpha of these colors is ever changed. RGB stays white, so the sprite colors
        /// show through unchanged.
        /// </summary>
        private Color currentBodyColorMult;
        private Color transitionBodyColorMult;
        /// <summary>
        /// Keyed by the other area's ID. Only InitializeRoute fills the area map, and it does so
        /// only on the starting area's side. The route map is filled on both ends.
        /// </summary>
        private Dictionary<uint, AreaController> connectedAreaControllerByAreaID;
        private Dictionary<uint, RouteController> routeControllerByConnectedAreaID;

        /// <summary>
        /// NotSelectable is idle. Selectable means PlaySelectableLoop is running.
        /// StoppingSelectable means PlayStopSelectable is fading the highlight out.
        /// </summary>
        private enum AnimationState
        {
            NotSelectable,
            Selectable,
            StoppingSelectable,
        }

        private AnimationState currentAnimationState;

        /// <summary>
        /// The action run on a valid tap. When it is null, taps do nothing.
        /// </summary>
        private Action onTapAction;

        public IArea Area
        {
            get;
            private set;
        }

        public int Depth
        {
            get;
            private set;
        }

        public Node RouteNode
        {
            get
            {
                return Area.RouteNode;
            }
        }

        public GameObject AreaBody
        {
            get
            {
                return bodyObject;
            }
        }

        public AreaTypeIconSetController AreaTypeIconSetController
        {
            get
            {
                return areaTypeIconSetController;
            }
        }

        /// <summary>
        /// Starts with an empty handler, so OnDestroy can invoke it without a null check.
        /// </summary>
        private event Action destroy = () => { };

        private void Start()
        {
            // Seeds the cache that Update compares against. Initialize already placed the icon for
            // the camera as it stood then.
            cameraRotationCache = Camera.main.transform.rotation;
            cameraSize = Camera.main.orthographicSize;
        }

        private void Update()
        {
            // The cache is refreshed only while the icon is active. A camera change made while it
            // is hidden is therefore applied in the first frame after the icon is activated.
            if (areaTypeIconObject != null)
            {
                //カメラの回転が変わったらアイコンの位置をアップデート
                if(cameraRotationCache != Camera.main.transform.rotation ||
                    cameraSize != Camera.main.orthographicSize)
                {
                    if(areaTypeIconObject.activeInHierarchy == true)
                    {
                        UpdateAreaTypeIconPosition();
                        cameraRotationCache = Camera.main.transform.rotation;
                        cameraSize = Camera.main.orthographicSize;
                    }
                }
            }
        }

        /// <summary>
        /// Destroys the icon and body objects that were handed in, because they are not children of
        /// this object's transform.
        /// </summary>
        private void OnDestroy()
        {
            if(areaTypeIconObject != null)
            {
                Destroy(areaTypeIconObject);
            }

            if (bodyObject != null)
            {
                Destroy(bodyObject);
            }

            // Invokes any handlers added to the destroy event.
            destroy();
        }

        /// <summary>
        /// Sets up every field the other members rely on. It must run before InitializeRoutes,
        /// Appear, the selectable calls or the side updates.
        /// </summary>
        public void Initialize(IArea area, GameObject areaTypeIconObject, GameObject bodyObject, int areaDepth, WarFieldController warFieldController)
        {
            Area = area;
            this.bodyObject = bodyObject;
            Depth = areaDepth;

            // FindChild returns null for a missing path, so a body prefab without these children
            // fails right here.
            currentBodyRenderer = bodyObject.transform.FindChild("Content/Current/Body").GetComponent<SpriteRenderer>();
            transitionBodyRenderer = bodyObject.transform.FindChild("Content/Transition/Body").GetComponent<SpriteRenderer>();
            currentBodyRenderer.enabled = false;
            transitionBodyRenderer.enabled = false;

            //陣営色に応じたTextureをマテリアルごとロード
            bodySpriteBySide = new Dictionary<uint, Sprite>();
            bodyMaterialBySide = new Dictionary<uint, Material>();

            // For AreaType 0 the loop sets this to 1.3, the same value on every pass. Every other
            // type keeps 1.
            var scaleMult = 1f;
            var maskedSpriteShader = Shader.Find("Landetix/WarField/MaskedSprite");
            // For AreaType 0 and side 2 the loads are "Textures/WarField/Graph/Area2" and
            // "Textures/WarField/Graph/Area2_mask". Other types use the "SquareArea" prefix
            // instead.
            for (uint side = 0; side <= 3; ++side)
            {
                var material = new Material(maskedSpriteShader);

                string magicPropertyName = null;
                if (area.AreaType == 0)
                {
                    magicPropertyName = "Area";
                    scaleMult = 1.3f;
                }
                else
                {
                    magicPropertyName = "SquareArea";
                }

                var texture = Resources.Load<Texture2D>(
                    string.Format("Textures/WarField/Graph/{0}{1}", magicPropertyName, side.ToString()));

                var maskTexture = Resources.Load<Texture2D>(
                    string.Format("Textures/WarField/Graph/{0}{1}_mask", magicPropertyName, side.ToString()));

                // The sprite covers the whole texture, pivots on its center and uses 100 pixels
                // per unit.
                var rect = new Rect(0, 0, texture.width, texture.height);
                var sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100);
                material.SetTexture("_MainTex", texture);
                material.SetTexture("_MaskTex", maskTexture);
                bodySpriteBySide.Add(side, sprite);
                bodyMaterialBySide.Add(side, material);
            }
            activeBodySprite = bodySpriteBySide[1];
            activeBodyMaterial = bodyMaterialBySide[1];

            // Picks the starting look from the first alive unit's side, or from key 0 when the
            // area is empty.
            UpdateBodySprite(currentBodyRenderer);

            this.warFieldController = warFieldController;

            // Multiplying the diagonal by cos 45° gives the edge of a square with that diagonal. A
            // diagonal of 2 gives about 1.414. For a 256 px sprite, 2.56 units wide at 100 px per
            // unit, scale is about 0.552, or about 0.718 after the 1.3 factor for AreaType 0.
            var areaDefaultSize = warFieldController.DiagonalSizeOfArea * Mathf.Cos(Mathf.PI / 180f * 45f);
            float scale = areaDefaultSize / activeBodySprite.bounds.size.x;
            bodyObject.transform.localScale = Vector3.one * scale * scaleMult;

            areaBodyController = bodyObject.GetComponent<AreaBodyController>();
            areaBodyController.Area = Area;

            // The UI root and its camera are found under the war field controller. The icon later
            // uses the camera to turn screen points back into UI space.
            uiRoot = warFieldController.GetComponentInChildren<UIRoot>();
            uiCamera = uiRoot.GetComponentInChildren<Camera>();
            this.areaTypeIconObject = areaTypeIconObject;

            areaTypeIconBaseSprite = null;
            animateAreaTypeIconBase = false;
            areaTypeIconSetController = uiRoot.GetComponentInChildren<AreaTypeIconSetController>();
            if (areaTypeIconObject != null)
            {
                // Sets the base sprite from the owner side at once. For a non-zero side this also
                // starts the alpha pulse.
                areaTypeIconBaseSprite = areaTypeIconObject.transform.Find("Base").GetComponent<UISprite>();
                ChangeAreaTypeIconBaseSprite(GetAreaTypeIconBaseSpriteName());

                var areaNameLabel = areaTypeIconObject.GetComponentInChildren<UILabel>();
                if(areaNameLabel != null)
                {
                    areaNameLabel.text = area.Title;
                }

                // Flag1 stays visible only on the area returned as side 2's objective area.
                var flag1Sprite = areaTypeIconObject.transform.FindChild("Flag1").GetComponent<UISprite>();
                if (area != warFieldController.WarField.GetObjectiveAreaBySide(2))
                {
                    flag1Sprite.alpha = 0f;
                }

                // Flag2 stays visible in two cases. The first is when the user's win condition
                // includes OccupyHomeArea and this is side 2's home area. The second is when the
                // condition includes OccupyObjectiveArea and this is side 1's objective area. The
                // objective check runs only if the home-area check fails.
                var flag2Sprite = areaTypeIconObject.transform.FindChild("Flag2").GetComponent<UISprite>();
                var player1 = warFieldController.WarField.GetPlayerBySide(Side.User);
                var player1WinCondition = player1.WinCondition;
                var isHomeAreaFlag2Display = false;
                if (player1WinCondition.ContainsTypeCombination(new HashSet<Type>() { typeof(OccupyHomeArea) }))
                {
                    if (area == warFieldController.WarField.GetHomeAreaBySide(2))
                    {
                        isHomeAreaFlag2Display = true;
                    }
                }
                else if (player1WinCondition.ContainsTypeCombination(new HashSet<Type>() { typeof(OccupyObjectiveArea) }))
                {
                    if (area == warFieldController.WarField.GetObjectiveAreaBySide(1))
                    {
                        isHomeAreaFlag2Display = true;
                    }
                }
                if(isHomeAreaFlag2Display == false)
                {
                    flag2Sprite.alpha = 0f;
                }

                // Places the icon once and then hides it. Appear activates it again.
                UpdateAreaTypeIconPosition();

                areaTypeIconObject.SetActive(false);
            }

            routeBodyPrefab = Resources.Load<GameObject>("Prefabs/WarField/RouteBody");
            connectedAreaControllerByAreaID = new Dictionary<uint, AreaController>();
            routeControllerByConnectedAreaID = new Dictionary<uint, RouteController>();
           
            bodyAnim = bodyObject.GetComponent<Animation>();
            // ClampForever holds the last frame when a clip ends, so the body keeps its final
            // pose.
            bodyAnim.wrapMode = WrapMode.ClampForever;


            bodyContentAnim = bodyObject.transform.FindChild("Content").GetComponent<Animation>();
            bodyContentAnim.wrapMode = WrapMode.ClampForever;
            // The selectable clips share layer 0, so playing one stops the other. AreaSelected is
            // on layer 1, so Play's default stop-same-layer mode leaves the layer 0 clip running.
            bodyContentAnim["AreaSelectable"].layer = 0;
            bodyContentAnim["AreaSelectable"].wrapMode = WrapMode.ClampForever;
            bodyContentAnim["AreaSelectableStop"].layer = 0;
            bodyContentAnim["AreaSelectableStop"].wrapMode = WrapMode.ClampForever;
            bodyContentAnim["AreaSelected"].layer = 1;
            bodyContentAnim["AreaSelected"].wrapMode = WrapMode.ClampForever;

            currentBodyColorMult = new Color(1f, 1f, 1f, 1f);
            transitionBodyColorMult = new Color(1f, 1f, 1f, 1f);
            currentAnimationState = AnimationState.NotSelectable;

            //エリア制圧エフェクト設定ここから
            occupationEffectPrefabMap = new Dictionary<uint, GameObject>()
            {
                { 1,ParticlePrefabManager.LoadPrefab("Prefabs/WarField/Effects/fx_corps_put_blue01") },
                { 2, ParticlePrefabManager.LoadPrefab("Prefabs/WarField/Effects/fx_corps_put_red01") },
                { 3, ParticlePrefabManager.LoadPrefab("Prefabs/WarField/Effects/fx_corps_put_green01") },
            };
            //エリア制圧エフェクト設定ここまで


            //クリック判定設定ここから
            var colliderObject = base.transform.FindChild("Collider");

            //カメラの方向と一致させないと、当たり判定がカメラからずれます。
            colliderObject.LookAt(Camera.main.transform.position);
            colliderRenderer = colliderObject.GetComponent<MeshRenderer>();
            if(colliderRenderer != null)
            {
                colliderRenderer.enabled = false;
            }

            // TapSensor hit-tests the box collider from the main camera and raises Tap, which goes
            // to OnTap.
            tapSensor = base.gameObject.AddComponent<TapSensor>();
            if (tapSensor != null)
            {
                areaCollider = colliderObject.GetComponent<BoxCollider>();
                areaCollider.enabled = true;
                tapSensor.RegionDetection.Collider = areaCollider;
                tapSensor.RegionDetection.Camera = Camera.main;
                tapSensor.Tap += OnTap;
            }
            //クリック判定設定ここまで
        }

        /// <summary>
        /// Builds only the routes that start at this area. Routes ending here are built by their
        /// start area. Every area controller must already be retrievable from the war field
        /// controller, because InitializeRoute looks up the end area's controller.
        /// </summary>
        public void InitializeRoutes(WarFieldController warFieldController)
        {
            foreach (var route in Area.StartingRoutes)
            {
                InitializeRoute(route);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if a second route to the same end area is added. The route
        /// controller is registered twice: here under the end area's ID, and on the end area under
        /// this area's ID.
        /// </summary>
        public RouteController InitializeRoute(IRoute route)
        {
            var connectedArea = route.EndArea;

            var connectedAreaController = warFieldController.GetAreaControllerByAreaID(connectedArea.ID);
            connectedAreaControllerByAreaID.Add(connectedArea.ID, connectedAreaController);

            var routeGameObject = route.GetGameObject();

            var routeController = routeGameObject.AddComponent<RouteController>();

            // The route body becomes a child of the route's object and is named after both ends.
            // Areas 3 and 7 give "Route_3_7".
            var bodyObject = Instantiate<GameObject>(routeBodyPrefab);
            bodyObject.transform.parent = routeGameObject.transform;
            bodyObject.name = string.Format("Route_{0}_{1}", Area.ID.ToString(), route.EndArea.ID.ToString());

            routeController.Initialize(this, connectedAreaController, route, bodyObject, warFieldController);
            AddConnectedRouteController(connectedArea.ID, routeController);
            connectedAreaController.AddConnectedRouteController(Area.ID, routeController);

            return routeController;
        }

        /// <summary>
        /// Taps are dropped while the UI root controller holds the input lock, or while any
        /// AlertDialog exists in the scene.
        /// </summary>
        private void OnTap(object sender, NotifyEventArgs<TouchInformation> args)
        {
            if (warFieldController.UIRootController.IsInputLocked)
            {
                return;
            }
            var alertDialog = GameObject.FindObjectOfType<AlertDialog>();
            if (alertDialog != null)
            {
                return;
            }
            if (onTapAction != null)
            {
                onTapAction();
            }
        }

        /// <summary>
        /// Locks input only when the area model accepts the selection.
        /// </summary>
        private void Select()
        {
            if (Area.Select())
            {
                warFieldController.UIRootController.LockInput();
            }
        }

        /// <summary>
        /// Throws if no route to that area has been registered on this controller.
        /// </summary>
        public RouteController GetRouteControllerByConnectedAreaController(AreaController connectedAreaController)
        {
            return routeControllerByConnectedAreaID[connectedAreaController.Area.ID];
        }

        /// <summary>
        /// A coroutine the caller must start. It fades the body in from the unit-side sprite, then
        /// activates the icon and runs the callback.
        /// </summary>
        public IEnumerator Appear(Action callback)
        {
            currentBodyRenderer.enabled = false;

            UpdateBodySprite(transitionBodyRenderer);
            transitionBodyRenderer.enabled = true;

            UpdateColor(0f);
            bodyAnim.Play("AreaBodyActivate");
            // Waits one frame before polling isPlaying and reading ActiveRatio.
            yield return null;
            while (bodyAnim.isPlaying == true)
            {
                var transitionRate = areaBodyController.ActiveRatio;
                UpdateColor(transitionRate);
                yield return null;
            }

            // Hands the faded-in look to the current renderer. Alpha is reset to 0, so the current
            // renderer ends fully opaque and the transition renderer is hidden.
            currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
            currentBodyRenderer.material = transitionBodyRenderer.material;
            currentBodyRenderer.enabled = true;
            transitionBodyRenderer.enabled = false;
            UpdateColor(0f);

            bodyAnim.Stop();

            if(areaTypeIconObject != null)
            {
                areaTypeIconObject.SetActive(true);
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Plays on layer 1, so any selectable clip on layer 0 keeps running.
        /// </summary>
        private void PlaySelected()
        {
            if (bodyContentAnim != null)
            {
                bodyContentAnim.Play("AreaSelected");
            }
        }

        /// <summary>
        /// The next valid tap calls Select. Each call starts another loop. A loop started while the
        /// state is already Selectable skips the setup and only polls.
        /// </summary>
        public void ShowSelectable()
        {
            onTapAction = Select;
            StartCoroutine(PlaySelectableLoop());
        }

        public void ShowSelectableWithAction(Action onTapAction)
        {
            this.onTapAction = onTapAction;
            StartCoroutine(PlaySelectableLoop());
        }

        /// <summary>
        /// Clears the tap action first, so taps during the fade-out do nothing. The callback runs
        /// when the stop finishes or is cut short.
        /// </summary>
        public void HideSelectable(Action callback)
        {
            onTapAction = null;
            StartCoroutine(PlayStopSelectable(callback));
        }

        public void HideSelectable()
        {
            onTapAction = null;
            StartCoroutine(PlayStopSelectable(null));
        }

        /// <summary>
        /// The first pass from NotSelectable or StoppingSelectable turns on both renderers and
        /// loads the highlight into the transition renderer. It replaces the effect controller,
        /// starts both clips and then cross-fades. Later passes find the clips finished and just
        /// yield once per frame. The loop ends only when PlayStopSelectable moves the state away
        /// from Selectable.
        /// </summary>
        private IEnumerator PlaySelectableLoop()
        {
            while (true)
            {
                var lastState = currentAnimationState;
                switch (lastState)
                {
                    case AnimationState.NotSelectable:
                        break;
                    case AnimationState.Selectable:
                        while (bodyContentAnim.isPlaying)
                        {
                            yield return null;
                        }
                        break;
                    case AnimationState.StoppingSelectable:
                        break;
                }
                if (lastState != AnimationState.Selectable)
                {
                    currentBodyRenderer.enabled = true;

                    transitionBodyRenderer.sprite = activeBodySprite;
                    transitionBodyRenderer.material = activeBodyMaterial;
                    transitionBodyRenderer.enabled = true;

                    UpdateColor(0f);
                    var effectController = base.GetComponent<SelectableAreaEffectController>();
                    if (effectController != null)
                    {
                        Destroy(effectController);
                    }
                    effectController = base.gameObject.AddComponent<SelectableAreaEffectController>();
                    effectController.Initialize(Area.AreaType);
                    effectController.Play(null);

                    bodyContentAnim.Play("AreaSelectable");
                    bodyAnim.Play("AreaBodyActivate");
                }
                // Setting this while a stop is running makes that stop coroutine see a state other
                // than StoppingSelectable. It then exits early and runs its callback.
                currentAnimationState = AnimationState.Selectable;


                yield return null;
                while (bodyContentAnim.isPlaying && currentAnimationState == AnimationState.Selectable)
                {
                    var transitionRate = areaBodyController.ActiveRatio;
                    UpdateColor(transitionRate);
                    yield return null;
                }
                if (currentAnimationState != AnimationState.Selectable)
                {
                    yield break;
                }
                // Only the pass that started the fade hands the highlight over to the current
                // renderer.
                if (lastState != AnimationState.Selectable)
                {
                    currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
                    currentBodyRenderer.material = transitionBodyRenderer.material;
                    transitionBodyRenderer.enabled = false;

                    UpdateColor(0f);
                }
            }
        }

        /// <summary>
        /// NotSelectable and StoppingSelectable call back at once and do nothing else. From
        /// Selectable, the current renderer takes the highlight and the transition renderer fades
        /// in the unit-side look. The effect fades over 0.3 s while "AreaSelectableStop" plays.
        /// </summary>
        private IEnumerator PlayStopSelectable(Action callback)
        {
            SelectableAreaEffectController effectController = null;

            switch (currentAnimationState)
            {
                case AnimationState.NotSelectable:
                    if (callback != null)
                    {
                        callback();
                    }
                    yield break;
                case AnimationState.Selectable:
                    // Changing the state makes the running selectable loop end after its next
                    // check.
                    currentAnimationState = AnimationState.StoppingSelectable;
                    currentBodyRenderer.sprite = activeBodySprite;
                    currentBodyRenderer.material = activeBodyMaterial;
                    currentBodyRenderer.enabled = true;

                    UpdateBodySprite(transitionBodyRenderer);
                    transitionBodyRenderer.enabled = true;
                    UpdateColor(0f);

                    effectController = base.GetComponent<SelectableAreaEffectController>();
                    if (effectController != null)
                    {
                        effectController.Stop(0.3f, null);
                    }

                    bodyContentAnim.Play("AreaSelectableStop");
                    bodyAnim.Play("AreaBodyActivate");
                    yield return null;
                    break;
                case AnimationState.StoppingSelectable:
                    if (effectController != null)
                    {
                        Destroy(effectController);
                    }
                    if (callback != null)
                    {
                        callback();
                    }
                    yield break;
            }

            // If ShowSelectable restarts the loop during the fade, the state changes away from
            // StoppingSelectable. The stop then gives up, and the loop's setup restores the
            // highlight.
            while (bodyContentAnim.isPlaying)
            {
                if (currentAnimationState != AnimationState.StoppingSelectable)
                {
                    if (effectController != null)
                    {
                        Destroy(effectController);
                    }
                    if (callback != null)
                    {
                        callback();
                    }
                    yield break;
                }

                var transitionRate = areaBodyController.ActiveRatio;
                UpdateColor(transitionRate);
                yield return null;
            }

            // Hands the unit-side look to the current renderer. Only after this does the state
            // return to NotSelectable.
            bodyContentAnim.Stop();
            currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
            currentBodyRenderer.material = transitionBodyRenderer.material;
            transitionBodyRenderer.enabled = false;
            UpdateColor(0f);

            if (effectController != null)
            {
                Destroy(effectController);
            }

            currentAnimationState = AnimationState.NotSelectable;
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// A rate of 0.25 gives the current renderer alpha 0.75 and the transition renderer 0.25.
        /// Disabled renderers keep their old color.
        /// </summary>
        private void UpdateColor(float transitionRate)
        {
            currentBodyColorMult.a = 1f - transitionRate;
            transitionBodyColorMult.a = transitionRate;

            if (currentBodyRenderer.enabled)
            {
                currentBodyRenderer.color = currentBodyColorMult;
            }
            if (transitionBodyRenderer.enabled)
            {
                transitionBodyRenderer.color = transitionBodyColorMult;
            }
        }

        /// <summary>
        /// Throws if a route is already registered for that area ID.
        /// </summary>
        public void AddConnectedRouteController(uint areaID, RouteController routeController)
        {
            routeControllerByConnectedAreaID.Add(areaID, routeController);
        }

        /// <summary>
        /// Each map is checked first, so removing an area that was never connected does nothing.
        /// </summary>
        public void RemoveConnectedRouteController(uint areaID)
        {
            if (connectedAreaControllerByAreaID.ContainsKey(areaID))
            {
                connectedAreaControllerByAreaID.Remove(areaID);
            }
            if (routeControllerByConnectedAreaID.ContainsKey(areaID))
            {
                routeControllerByConnectedAreaID.Remove(areaID);
            }
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching this controller's map.
        /// </summary>
        public List<RouteController> GetConnectedRouteControllers()
        {
            var routeControllers = new List<RouteController>();

            foreach (var value in routeControllerByConnectedAreaID.Values)
            {
                routeControllers.Add(value);
            }

            return routeControllers;
        }

        public void PlayArrivalEffect(Action callback = null)
        {
            StartCoroutine(GetArrivalEffectRoutine(false, callback));
        }

        public void PlayOccupationEffect(Action callback = null)
        {
            StartCoroutine(GetArrivalEffectRoutine(true, callback));
        }

        /// <summary>
        /// The effect color comes from the last alive unit's side. With no units, side is 0, so no
        /// effect, sound or side update happens and the callback runs at once. The "GetArea" sound
        /// plays only when occupying an area whose AreaType is not 0.
        /// </summary>
        private IEnumerator GetArrivalEffectRoutine(bool isOccupying, Action callback)
        {
            var units = Area.GetUnitsAlive();

            uint side = 0;
            if (units.Count > 0)
            {
                side = units[units.Count - 1].Side;
            }

            if (side != 0)
            {
                var effectGameObject = Instantiate(occupationEffectPrefabMap[side], base.transform.position, Quaternion.identity) as GameObject;
                StartCoroutine(PlayEffectAndDestroy(effectGameObject));

                if(isOccupying == true)
                {
                    if (Area.AreaType != 0)
                    {
                        DeALAudio.Instance.Play("WarField3DSE", "GetArea", null);
                    }
                }

                var isUpdatingSide = true;
                // The callback runs only after the body cross-fade in ApplySideRoutine has
                // finished.
                StartCoroutine(ApplySideRoutine(() => isUpdatingSide = false));

                while (isUpdatingSide)
                {
                    yield return null;
                }
            }

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// Keeps the effect on this area's transform, then polls every frame until no particle
        /// system is alive. A destroyed system counts as dead. After that the effect object is
        /// destroyed.
        /// </summary>
        private IEnumerator PlayEffectAndDestroy(GameObject effectGameObject)
        {
            effectGameObject.transform.parent = base.transform;
            effectGameObject.transform.localPosition = Vector3.zero;

            var particles = effectGameObject.GetComponentsInChildren<ParticleSystem>();

            foreach (var particle in particles)
            {
                if (particle != null)
                {
                    particle.Play();
                }
            }

            // Gives the systems one frame to start before IsAlive is checked.
            yield return null;

            while (true)
            {
                var isAlive = false;
                foreach (var particle in particles)
                {
                    if (particle != null)
                    {
                        if (particle.IsAlive())
                        {
                            isAlive = true;
                            break;
                        }
                    }
                }
                if (isAlive == false)
                {
                    break;
                }

                yield return null;
            }

            if (effectGameObject != null)
            {
                Destroy(effectGameObject);
            }
        }

        /// <summary>
        /// Starts the body update with no delay. If the owner side changed the icon base name, it
        /// also fades the icon out over 0.2 s, swaps the sprite and fades it back in. Only the body
        /// update is waited on, so the callback can run while the icon tween is still going.
        /// </summary>
        public IEnumerator ApplySideRoutine(Action callback)
        {
            var isUpdatingSide = true;
            StartCoroutine(UpdateSideRoutine(0f, () => isUpdatingSide = false));

            if (areaTypeIconBaseSprite != null)
            {
                var spriteName = GetAreaTypeIconBaseSpriteName();
                if (areaTypeIconBaseSprite.spriteName != spriteName)
                {
                    var areaTypeIconTweenAlpha = TweenAlpha.Begin(areaTypeIconObject, 0.2f, 0f);
                    EventDelegate.Set(areaTypeIconTweenAlpha.onFinished, () =>
                    {
                        ChangeAreaTypeIconBaseSprite(spriteName);
                        TweenAlpha.Begin(areaTypeIconObject, 0.2f, 1f);
                    });
                }
            }

            while (isUpdatingSide == true)
            {
                yield return null;
            }
            if (callback != null)
            {
                callback();
            }
        }

        public void UpdateSide(float waitBeforeUpdate, Action callback)
        {
            StartCoroutine(UpdateSideRoutine(waitBeforeUpdate, callback));
        }

        /// <summary>
        /// Ends early if the visible sprite already matches. That is the transition renderer's
        /// sprite while a fade is in progress, and the current renderer's otherwise. The sprite
        /// comes from the first alive unit's side, but the material comes from the area's owner
        /// side.
        /// </summary>
        private IEnumerator UpdateSideRoutine(float waitBeforeUpdate, Action callback)
        {
            if (waitBeforeUpdate > 0f)
            {
                yield return new WaitForSeconds(waitBeforeUpdate);
            }

            var key = GetCurrentBodySpriteKey();
            var bodySprite = bodySpriteBySide[key];

            if ((transitionBodyRenderer.enabled == false && currentBodyRenderer.sprite == bodySprite) ||
                (transitionBodyRenderer.enabled == true && transitionBodyRenderer.sprite == bodySprite))
            {
                //変更されていなければここで終了
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            var bodyMaterial = bodyMaterialBySide[Area.CurrentOwnerSide];

            currentBodyRenderer.enabled = true;
            transitionBodyRenderer.sprite = bodySprite;
            transitionBodyRenderer.material = bodyMaterial;
            transitionBodyRenderer.enabled = true;

            UpdateColor(0f);
            bodyAnim.Play("AreaBodyActivate");
            yield return null;
            while (bodyAnim.isPlaying == true)
            {
                var transitionRate = areaBodyController.ActiveRatio;
                UpdateColor(transitionRate);
                yield return null;
            }
            bodyAnim.Stop();


            // Both renderers now show the target look, and the transition renderer is hidden.
            currentBodyRenderer.sprite = bodySprite;
            currentBodyRenderer.material = bodyMaterial;
            transitionBodyRenderer.enabled = false;
            UpdateColor(0f);

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Uses the first alive unit. Units of sides 2 and 1, in that order, give key 2. An empty
        /// area gives 0.
        /// </summary>
        private uint GetCurrentBodySpriteKey()
        {
            var units = Area.GetUnitsAlive();
            if (units.Count == 0)
            {
                return 0;
            }

            return units[0].Side;
        }

        private void UpdateBodySprite(SpriteRenderer renderer)
        {
            var key = GetCurrentBodySpriteKey();
            renderer.sprite = bodySpriteBySide[key];
            renderer.material = bodyMaterialBySide[key];
        }

        /// <summary>
        /// Returns pixel coordinates from the main camera, with z holding the distance in front of
        /// that camera.
        /// </summary>
        public Vector3 GetScreenPosition()
        {
            var worldPosition = base.transform.position;
            worldPosition = Camera.main.WorldToScreenPoint(worldPosition);
            return worldPosition;
        }

        /// <summary>
        /// Projects the area's position to screen space with the main camera. It then maps that
        /// point back into the UI camera's world at the fixed z offset, and drops the icon by 0.6
        /// of its sprite height. A 40 px tall sprite whose scale equals the root's moves down 24
        /// local units.
        /// </summary>
        private void UpdateAreaTypeIconPosition()
        {
            var gameObject = areaTypeIconObject;

            //親が変更されてlocalScaleが1を超えることがあるので、更新開始時に1に戻す
            gameObject.transform.localScale = Vector3.one;

            var iconSprite = gameObject.GetComponentInChildren<UISprite>();
            var iconScale = iconSprite.transform.lossyScale;
            var rootScale = uiRoot.transform.lossyScale;
            var size = iconSprite.localSize;

            var worldPosition = base.transform.position;
            worldPosition = Camera.main.WorldToScreenPoint(worldPosition);
            worldPosition.z = areaTypeIconScreenZOffset;
            worldPosition = uiCamera.ScreenToWorldPoint(worldPosition);

            gameObject.transform.position = worldPosition;

            var localPosition = gameObject.transform.localPosition;
            localPosition.y -= (size.y * iconScale.y / rootScale.y) * 0.6f;
            gameObject.transform.localPosition = localPosition;
        }
        
        /// <summary>
        /// An owner side of 2 gives "AreaNameBase2".
        /// </summary>
        private string GetAreaTypeIconBaseSpriteName()
        {
            return string.Format("AreaNameBase{0}", Area.CurrentOwnerSide);
        }
         
        /// <summary>
        /// Side 0 turns the pulse off and fixes the alpha at MaxAlpha. Any other side starts the
        /// pulse, but only if it is not already running, so repeated calls never stack coroutines.
        /// </summary>
        private void ChangeAreaTypeIconBaseSprite(string spriteName)
        {
            areaTypeIconBaseSprite.spriteName = spriteName;
            if (spriteName == "AreaNameBase0")
            {
                animateAreaTypeIconBase = false;
                TweenAlpha.Begin(areaTypeIconBaseSprite.gameObject, 0f, areaTypeIconSetController.MaxAlpha);
            }
            else if (!animateAreaTypeIconBase)
			{
                animateAreaTypeIconBase = true;
                StartCoroutine(
                    AreaTypeIconBaseAnimationRoutine(
                        () => 
                        {
                            TweenAlpha.Begin(areaTypeIconBaseSprite.gameObject, 0f, areaTypeIconSetController.MaxAlpha);
                        }
                    ));
			}
        }
        
        /// <summary>
        /// Each frame it sets the base alpha at once, using a zero-length tween, to the icon set
        /// controller's CurrentAlpha. It stops when the flag is cleared, then runs onComplete to
        /// restore MaxAlpha.
        /// </summary>
        private IEnumerator AreaTypeIconBaseAnimationRoutine(Action onComplete)
        {
            // BaseのSpriteがなければ、すぐに返す
            if (areaTypeIconBaseSprite == null)
			{
                if (onComplete != null)
                {
                    onComplete();
                }
                yield break;
			}
            
            while(animateAreaTypeIconBase)
            {
                TweenAlpha.Begin(areaTypeIconBaseSprite.gameObject, 0f, areaTypeIconSetController.CurrentAlpha);                
                yield return null;
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }     
        
        /// <summary>
        /// A coroutine the caller must start. It plays the first ParticleSystem found in the
        /// effect, children included, and waits until it and its children are dead or destroyed.
        /// Then it destroys the effect and calls back. The prefab needs a ParticleSystem on itself
        /// or on a child.
        /// </summary>
        public IEnumerator PlayParticle(GameObject effectPrefab, Action callback = null)
        {
            var effectGameObject = Instantiate(effectPrefab, base.gameObject.transform.position, Quaternion.identity) as GameObject;
            effectGameObject.transform.parent = base.gameObject.transform;

            var rootParticle = effectGameObject.transform.GetComponentInChildren<ParticleSystem>();
            rootParticle.Play(true);
            while (rootParticle != null && rootParticle.IsAlive(true))
            {
                yield return null;
            }

            if(effectGameObject != null)
            {
                Destroy(effectGameObject);
            }

            if (callback != null)
            {
                callback();
            }
        }

    }
}
