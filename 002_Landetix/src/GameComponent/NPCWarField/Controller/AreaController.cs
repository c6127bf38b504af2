/*
 * Drives one area of the NPC war field on screen: its body sprites, its tap collider, its route
 * lines, and the UI icon, flag and enemy marker drawn over it. Initialize must run first, because
 * it caches the renderers, dictionaries and prefabs that the other methods read. InitializeRoutes
 * must run after that, and only once every area's controller has been initialized. Visual changes
 * run as coroutines that crossfade two stacked SpriteRenderers, fading the current one out and the
 * transition one in, paced by AreaBodyController.ActiveRatio while a clip plays. A small state
 * machine (currentAnimationState) keeps the selectable loop and its stop sequence from clashing.
 * Update moves the overlay UI again only when the main camera rotates or zooms.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Touch;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.NPCWarField.Controller.ParticleEffect;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.WinCondition;
using Landetix.GameComponent.NPCWarField.Model.Graph;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class AreaController : MonoBehaviour
    {
        #region フィールド変数

        /// <summary>
        /// AreaBodyのContentを制御するアニメーションコンポーネント
        /// </summary>
        private Animation  bodyContentAnim;
        /// <summary>
        /// Animation on the body root. It plays "AreaBodyActivate", and the crossfade loops poll
        /// its isPlaying to know when a sprite transition ends.
        /// </summary>
        private Animation  bodyAnim;
        
        /// <summary>
        /// Loaded once in Initialize and instantiated by InitializeRoute, once per outgoing route,
        /// as the visible line under the route's GameObject.
        /// </summary>
        private GameObject routeBodyPrefab;
        /// <summary>
        /// Optional UI icon handed in by Initialize. When it is null, all icon positioning,
        /// base-sprite changes and tweens are skipped.
        /// </summary>
        private GameObject areaTypeIconObject;
        /// <summary>
        /// The "Base" child sprite of the icon. Its spriteName follows the owner side, and its
        /// alpha is either held at MaxAlpha or pulsed by AreaTypeIconBaseAnimationRoutine.
        /// </summary>
        private UISprite areaTypeIconBaseSprite;
        /// <summary>
        /// Shared parent controller of the icon. Its MaxAlpha and CurrentAlpha are copied onto the
        /// base sprite, so base sprites that are animating at the same time show the same alpha.
        /// </summary>
        private AreaTypeIconSetController areaTypeIconSetController;
        /// <summary>
        /// True while AreaTypeIconBaseAnimationRoutine is running. ChangeAreaTypeIconBaseSprite
        /// checks it so that only one such routine runs at a time, and clearing it ends that
        /// routine after its next frame.
        /// </summary>
        private bool animateAreaTypeIconBase;
        

        /// <summary>
        /// Found under the war field controller. Its lossyScale converts sprite sizes into the
        /// icon's local units in UpdateAreaTypeIconPosition.
        /// </summary>
        private UIRoot uiRoot;

        // エリア本体
        private GameObject bodyObject;

        /// <summary>
        /// エリアの所有者のフラグ
        /// </summary>
        private GameObject areaFlagObject;
        
        /// <summary>
        /// エリアに落ちている敵を知らせるマーク
        /// </summary>
        private GameObject enemyMarkerObject;
        
        /// <summary>
        /// 現在のエリア
        /// </summary>
        private SpriteRenderer currentBodyRenderer;
        /// <summary>
        /// 遷移中のエリア
        /// </summary>
        private SpriteRenderer transitionBodyRenderer;
        
        /// <summary>
        /// 勢力ごとののエリアのスプライト
        /// </summary>
        private Dictionary<uint, Sprite> bodySpriteBySide;
        /// <summary>
        /// エリアの種別ごとののマテリアル
        /// </summary>
        private Dictionary<uint, Material> bodyMaterialBySide;
        
        /// <summary>
        /// 反映させているスプライト
        /// </summary>
        private Sprite activeBodySprite;
        /// <summary>
        /// 反映させているマテリアル
        /// </summary>
        private Material activeBodyMaterial;
        
        /// <summary>
        /// 現在のエリアのスプライトキー
        /// </summary>
        private uint currentBodySpriteKey;


        /// <summary>
        /// UIカメラへの参照
        /// </summary>
        private Camera uiCamera;

        /// <summary>
        /// 勢力別のエリア占領エフェクト
        /// </summary>
        private Dictionary<uint, GameObject> occupationEffectPrefabMap;
        
        /// <summary>
        /// Particle prefab played by GetPutFlagEffectRoutine once the flag drop tween finishes.
        /// </summary>
        private GameObject putFlagEffectPrefab;
        
        /// <summary>
        /// エリアタップ用のコライダ
        /// </summary>
        private BoxCollider areaCollider;
        /// <summary>
        /// エリアタップ用のコライダのレンダラー
        /// </summary>
        private MeshRenderer colliderRenderer;
        /// <summary>
        /// TapSensor added to this GameObject in Initialize. Its Tap event feeds OnTap, with the
        /// region limited to the Collider child's BoxCollider as seen by the main camera.
        /// </summary>
        private ITapSensor tapSensor;

        /// <summary>
        /// バトルフィールドのコントローラ
        /// </summary>
        private WarFieldController warFieldController;

        // エリアの挙動を制御するコンポーネント
        private AreaBodyController areaBodyController;

        /// <summary>
        /// キャッシュ用のカメラのローテーション
        /// </summary>
        private Quaternion cameraRotationCache;

        /// <summary>
        /// エリア種別アイコンのスクリーン上のZ軸オフセット
        /// </summary>
        private float areaTypeIconScreenZOffset = 1.0f;

        /// <summary>
        /// キャッシュ用のカメラのサイズ
        /// </summary>
        private float cameraSize;

        /// <summary>
        /// ベースのオブジェクトのローカルスケール
        /// </summary>
        private Vector3 baseBodyObjectLocalScale;

        /// <summary>
        /// 現在のエリアのカラー
        /// </summary>
        private Color currentBodyColorMult;
        /// <summary>
        /// 遷移中のエリアのカラー
        /// </summary>
        private Color transitionBodyColorMult;
        
        /// <summary>
        /// 自分のエリアとルート線を介して繋がっているエリアのコントローラ
        /// <ConnectedAreaID, AreaController>
        /// </summary>
        private Dictionary<uint, AreaController> connectedAreaControllerByAreaID;

        /// <summary>
        /// 自分のエリアとルート線を介して繋がっているエリアのルート設定
        /// <ConnectedAreaID, RouteController>
        /// </summary>
        private Dictionary<uint, RouteController> routeControllerByConnectedAreaID;
        
        /// <summary>
        /// アニメーションの状態
        /// </summary>
        private enum AnimationState {
            /// <summary>
            /// No selectable animation is running. PlayStopSelectable returns at once in this
            /// state, and PlaySelectableLoop does a full sprite swap from it.
            /// </summary>
            NotSelectable,
            /// <summary>
            /// PlaySelectableLoop is looping. Setting any other state makes that loop exit after
            /// its current frame.
            /// </summary>
            Selectable,
            /// <summary>
            /// PlayStopSelectable is fading the selectable look out. A second stop request made in
            /// this state invokes its callback at once without waiting.
            /// </summary>
            StoppingSelectable,
        }

        /// <summary>
        /// Starts as NotSelectable (set again in Initialize). Both the selectable loop and the stop
        /// coroutine read and write it, so it is the only signal between them.
        /// </summary>
        private AnimationState currentAnimationState;

        /// <summary>
        /// タップしたときのアクション
        /// </summary>
        private Action onTapAction;

        /// <summary>
        /// エリア消滅アクション
        /// </summary>
        private event Action destroy = delegate(){};

        /// <summary>
        /// Set only for areas that Initialize treats as a gateway (fewer than two connected areas
        /// and a known owner side). When it is set, Appear also waits for the gateway's own appear
        /// animation.
        /// </summary>
        private RouteGatewayController routeGatewatController;
        #endregion

        #region プロパティ

        /// <summary>
        /// エリアへの参照
        /// </summary>
        public IArea Area { get; private set; }
        /// <summary>
        /// エリアの深さ
        /// </summary>
        public int Depth { get; private set; }

        /// <summary>
        /// ルート線
        /// </summary>
        public Node RouteNode
        {
            get
            {
                // Throws NullReferenceException if read before Initialize has set Area.
                return this.Area.RouteNode;
            }
        }

        /// <summary>
        /// 中央のGemモデル
        /// </summary>
        public GameObject AreaBody
        {
            get
            {
                return this.bodyObject;
            }
        }

        #endregion

        #region ライフサイクルメソッド

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // Records the camera state that Update compares against, so that the overlay UI is
            // moved only after the camera actually changes.
            this.cameraRotationCache = Camera.main.transform.rotation;
            this.cameraSize = Camera.main.orthographicSize;
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // エリアフラグ表示
            if (this.areaFlagObject != null
                || this.enemyMarkerObject != null) {
                
                // カメラのトランスフォームかサイズが変更されているときのみ実施する
                if (this.cameraRotationCache != Camera.main.transform.rotation
                    || this.cameraSize != Camera.main.orthographicSize) {
                    
                    // The flag and marker are repositioned while either of them is active.
                    if ((this.areaFlagObject != null && this.areaFlagObject.activeInHierarchy)
                        || (this.enemyMarkerObject != null && this.enemyMarkerObject.activeInHierarchy)) {
                        // The flag and marker are projected from the area's world position through
                        // the main camera, so any rotation or zoom of that camera moves them on
                        // screen.
                        this.UpdateOnAreaSpritePosition();
                    
                        // アイコンが生成されていなかったらキャッシュを更新する
                        if (this.areaTypeIconObject == null) {
                            // The cache is updated here only when there is no icon. Otherwise the
                            // icon block below would see no change in this same frame and would
                            // not move the icon. When an icon exists, that block updates the cache
                            // for both.
                            this.cameraRotationCache = Camera.main.transform.rotation;
                            this.cameraSize = Camera.main.orthographicSize;
                        }
                    }
                }
            }
            
            // メッセージアイコン表示
            if (this.areaTypeIconObject != null) {
                
                // カメラのトランスフォームかサイズが変更されているときのみ実施する
                if (this.cameraRotationCache != Camera.main.transform.rotation
                    || this.cameraSize != Camera.main.orthographicSize) {
                    
                    // An inactive icon is not moved, and the cache stays stale, so the icon is
                    // moved on the first camera change after it becomes active. Appear activates
                    // it.
                    if (this.areaTypeIconObject.activeInHierarchy) {
                        // Moving the icon also covers the cache update that the flag block above
                        // skipped.
                        this.UpdateAreaTypeIconPosition();
                    
                        this.cameraRotationCache = Camera.main.transform.rotation;
                        this.cameraSize = Camera.main.orthographicSize;
                    }
                }
            }
        }

        /// <summary>
        /// 消滅
        /// </summary>
        private void OnDestroy()
        {
            // The icon and body objects come in through Initialize rather than being created here,
            // so they are destroyed explicitly together with the area.
            if (this.areaTypeIconObject != null) {
                Destroy(this.areaTypeIconObject);
            }
            
            if (this.bodyObject != null) {
                Destroy(this.bodyObject);
            }
            
            // The event starts as an empty delegate, so it can be invoked without a null check
            // even when nothing is subscribed.
            this.destroy();
        }

        #endregion

        #region 公共メソッド (エリア初期化)


        

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name='area'>
        /// エリアへの参照
        /// </param>
        /// <param name='areaTypeIconObject'>
        /// エリア種類のアイコンのゲームオブジェクト
        /// </param>
        /// <param name='bodyObject'>
        /// エリアの本体オブジェクト
        /// </param>
        /// <param name='areaFlagObject'>
        /// エリアフラグ
        /// </param>
        /// <param name='enemyMarkerObject'>
        /// エリアに落ちている敵を知らせるマーク
        /// </param>
        /// <param name='areaDepth'>
        /// エリアの深さ
        /// </param>
        /// <param name='warFieldController'>
        /// エリアが所属しているフィールドのコントローラー
        /// </param>
        public void Initialize(
            IArea area,
            GameObject areaTypeIconObject,
            GameObject bodyObject, 
            GameObject areaFlagObject,
            GameObject enemyMarkerObject,
            int areaDepth,
            WarFieldController warFieldController)
        {
            // Initialize must run before any other public method. The dictionaries, renderers and
            // prefab references it fills are used without null checks elsewhere.
            this.Area = area;
            this.bodyObject = bodyObject;
            this.areaFlagObject = areaFlagObject;
            this.enemyMarkerObject = enemyMarkerObject;
            this.Depth = areaDepth;
            
            // エリアの画像と色の素材をキャッシュする
            this.currentBodyRenderer = this.bodyObject.transform.FindChild("Content/Current/Body").GetComponent<SpriteRenderer>();
            this.transitionBodyRenderer = this.bodyObject.transform.FindChild("Content/Transition/Body").GetComponent<SpriteRenderer>();
            
            // Both renderers start hidden. Appear later enables the transition renderer and fades
            // it in.
            this.currentBodyRenderer.enabled = false;
            this.transitionBodyRenderer.enabled = false;
            
            // A factor of 1.0 leaves the scale computed below unchanged.
            const float perspectiveScale = 1.0F;
            
            this.bodySpriteBySide = new Dictionary<uint, Sprite>();
            this.bodyMaterialBySide = new Dictionary<uint, Material>();
            
            Shader shader = Shader.Find("Sprites/Default");
            
            // Builds one sprite and one separate Material instance for each side value from
            // WarFieldSide.Neutral through WarFieldSide.Enemy inclusive. The sprite is loaded from
            // "Textures/NPCWarField/Graph/Area" plus the side number. Every key later used on
            // these two dictionaries must fall in this range, or the lookup throws
            // KeyNotFoundException.
            for (uint i = WarFieldSide.Neutral; i <= WarFieldSide.Enemy; ++i) {
                Material material = new Material(shader);
                Sprite  sprite   = Resources.Load<Sprite>("Textures/NPCWarField/Graph/Area" + i);
                
                this.bodySpriteBySide.Add(i, sprite);
                this.bodyMaterialBySide.Add(i, material);
            }
            
            // activeBodySprite and activeBodyMaterial are assigned only here, so the selectable
            // animations always show the User-side sprite and material.
            this.activeBodySprite    = this.bodySpriteBySide[WarFieldSide.User];
            this.activeBodyMaterial = this.bodyMaterialBySide[WarFieldSide.User];
            
            // warFieldController is assigned only on the next line, so on the first call
            // UpdateAreaFlagSprite inside this call takes its null branch and deactivates the
            // flag. Moving this call below the assignment would change the flag's initial
            // visibility.
            this.UpdateBodySprite(this.currentBodyRenderer);

            this.warFieldController = warFieldController;

            // Scales the body so that its sprite width matches the area's diagonal projected at 45
            // degrees. For example, DiagonalSizeOfArea 2.0 gives 2.0 × 0.7071 ≈ 1.414. With a
            // sprite 1.0 unit wide the scale is 1.414; with a sprite 0.5 units wide it is 2.828.
            float diagonal = this.warFieldController.DiagonalSizeOfArea * Mathf.Cos(45.0F * Mathf.Deg2Rad);
            
            float scale = diagonal / this.activeBodySprite.bounds.size.x;
            
            this.bodyObject.transform.localScale = Vector3.one * scale * perspectiveScale;
            
            // The body must carry an AreaBodyController. Its ActiveRatio is the 0-to-1 value that
            // every crossfade loop in this class feeds to UpdateColor.
            this.areaBodyController = this.bodyObject.GetComponent<AreaBodyController>();
            this.areaBodyController.Area = this.Area;
            
            // The UI root and UI camera under the war field controller are used to turn screen
            // positions back into UI-space world positions for the icon, flag and marker.
            this.uiRoot     = warFieldController.GetComponentInChildren<UIRoot>();
            this.uiCamera     = this.uiRoot.GetComponentInChildren<Camera>();

            // エリアアイコン
            this.areaTypeIconObject = areaTypeIconObject;
            // Cleared first, so that when no icon is given, the null checks in ApplySideRoutine
            // and AreaTypeIconBaseAnimationRoutine skip all icon work.
            this.areaTypeIconBaseSprite = null;
            
            this.animateAreaTypeIconBase = false;
            
            if (this.areaTypeIconObject != null) {
                
                // Looks on the icon and its ancestors, so the icon must sit under an
                // AreaTypeIconSetController. ChangeAreaTypeIconBaseSprite, called next, reads its
                // alpha values.
                this.areaTypeIconSetController = areaTypeIconObject.GetComponentInParent<AreaTypeIconSetController>();
                
                this.areaTypeIconBaseSprite = this.areaTypeIconObject.transform.Find("Base").GetComponent<UISprite>();
                // Sets the base sprite for the owner side at load time, which may also start the
                // alpha pulse coroutine.
                this.ChangeAreaTypeIconBaseSprite(this.GetAreaTypeIconBaseSpriteName());
            
            
                UILabel areaTypeIconLabel = areaTypeIconObject.GetComponentInChildren<UILabel>();
            
                if (areaTypeIconLabel != null) {
                    areaTypeIconLabel.text = area.Title;
                }
                // Flag1 stays visible only on the enemy side's objective area and is made
                // transparent on every other area.
                UISprite flag1Sprite = this.areaTypeIconObject.transform.FindChild("Flag1").GetComponent<UISprite>();
                if(area != warFieldController.WarField.GetObjectiveAreaBySide(WarFieldSide.Enemy))
                {
                    flag1Sprite.alpha = 0f;
                }
                // Flag2 is made transparent unless a win-condition case below sets
                // hideObjectiveSuccessFlag. The OccupyObjectiveArea check is reached only when the
                // user's win condition does not contain OccupyHomeArea.
                UISprite flag2Sprite = this.areaTypeIconObject.transform.FindChild("Flag2").GetComponent<UISprite>();
                IPlayer player = warFieldController.WarField.GetPlayerBySide(WarFieldSide.User);
                IWinCondition playerWinCondition = player.WinCondition;
                bool hideObjectiveSuccessFlag = false;
                if(playerWinCondition.ContainsTypeCombination(new HashSet<Type>{typeof(OccupyHomeArea)}))
                {
                    // With an OccupyHomeArea condition, Flag2 stays visible only on the enemy home
                    // area.
                    if(area == warFieldController.WarField.NPCAreas.GetHomeAreaBySide(WarFieldSide.Enemy))
                    {
                        hideObjectiveSuccessFlag = true;
                    }
                }
                else if(playerWinCondition.ContainsTypeCombination(new HashSet<Type>{typeof(OccupyObjectiveArea)}))
                {
                    // With an OccupyObjectiveArea condition, Flag2 stays visible only on the
                    // user's objective area.
                    if(area == warFieldController.WarField.GetObjectiveAreaBySide(WarFieldSide.User))
                    {
                        hideObjectiveSuccessFlag = true;
                    }
                }
                if(!hideObjectiveSuccessFlag)
                {
                    flag2Sprite.alpha = 0f;
                }
                // Places the icon once now. Afterwards Update moves it only when the camera
                // changes.
                this.UpdateAreaTypeIconPosition();

                // エリアタイプアイコンの表示を初期状態に設定する
                this.areaTypeIconObject.SetActive(false);
            }

            // エリアの線
            this.routeBodyPrefab = Resources.Load<GameObject>("Prefabs/NPCWarField/RouteBody");
            // Both route maps are keyed by the ID of the area at the other end. They start empty
            // and are filled by InitializeRoute on this controller and on the controllers of the
            // connecting areas.
            this.connectedAreaControllerByAreaID = new Dictionary<uint, AreaController>();
            this.routeControllerByConnectedAreaID = new Dictionary<uint, RouteController>();

            // The body root and its Content child each need an Animation component. Both are set
            // to play once, so the isPlaying polls in the coroutines end.
            this.bodyAnim = this.bodyObject.GetComponent<Animation>();
            this.bodyAnim.wrapMode = WrapMode.Once;
            
            this.bodyContentAnim = this.bodyObject.transform.FindChild("Content").GetComponent<Animation>();
            this.bodyContentAnim.wrapMode = WrapMode.Once;

            // Animation.Play stops other clips on the same layer. So AreaSelectable and
            // AreaSelectableStop (layer 0) replace each other, while AreaSelected on layer 1 plays
            // alongside them without cutting them off.
            this.bodyContentAnim["AreaSelectable"].layer = 0;
            this.bodyContentAnim["AreaSelectable"].wrapMode = WrapMode.Once;
            this.bodyContentAnim["AreaSelectableStop"].layer = 0;
            this.bodyContentAnim["AreaSelectableStop"].wrapMode = WrapMode.Once;
            this.bodyContentAnim["AreaSelected"].layer = 1;
            this.bodyContentAnim["AreaSelected"].wrapMode = WrapMode.Once;

            // Only the alpha channel of these colors is changed later, by UpdateColor. RGB stays
            // white, so the sprite's own colors show unchanged.
            this.currentBodyColorMult    = new Color(1.0F, 1.0F, 1.0F, 1.0F);
            this.transitionBodyColorMult = new Color(1.0F, 1.0F, 1.0F, 1.0F);

            this.currentAnimationState = AnimationState.NotSelectable;
            
            // エリアの色別の占領エフェクト
            this.occupationEffectPrefabMap = new Dictionary<uint, GameObject>();
            // Only User, Enemy and the key 3U get an occupation effect. GetArrivalEffectRoutine
            // throws KeyNotFoundException for any other non-neutral side value.
            this.occupationEffectPrefabMap.Add(WarFieldSide.User, ParticlePrefabManager.LoadPrefab("Prefabs/WarField/Effects/fx_corps_put_blue01"));
            this.occupationEffectPrefabMap.Add(WarFieldSide.Enemy, ParticlePrefabManager.LoadPrefab("Prefabs/WarField/Effects/fx_corps_put_red01"));
            this.occupationEffectPrefabMap.Add(3U, ParticlePrefabManager.LoadPrefab("Prefabs/WarField/Effects/fx_corps_put_green01"));

            this.putFlagEffectPrefab = ParticlePrefabManager.LoadPrefab("Prefabs/NPCWarField/Effects/fx_event_flag_stand_blue01");
            
            // エリアのタッチ検知の設定

            // コライダ用のオブジェクトを取得する
            Transform colliderTransform = base.transform.FindChild("Collider");
            
            // コライダ用のオブジェクトをカメラに向ける
            colliderTransform.LookAt(Camera.main.transform.position);

            // コライダを保持する
            this.colliderRenderer = colliderTransform.GetComponent<MeshRenderer>();
            // The collider's mesh is hidden, so the tap region is invisible.
            if (this.colliderRenderer != null) {
                this.colliderRenderer.enabled = false;
            }
            
            // タップ検知用のコンポーネントを取得する
            this.tapSensor = base.gameObject.AddComponent<TapSensor>();
            if (this.tapSensor != null) {
                // エリアのタッチ領域を设置する
                this.areaCollider = colliderTransform.GetComponent<BoxCollider>();
                // The same BoxCollider limits the tap region, so a tap counts only inside that box
                // as seen by Camera.main.
                this.areaCollider.enabled = true;
                this.tapSensor.RegionDetection.Collider = this.areaCollider;
                this.tapSensor.RegionDetection.Camera = Camera.main;
                // Taps go to OnTap, which runs an action only after ShowSelectable or
                // ShowSelectableWithAction has set one.
                this.tapSensor.Tap += this.OnTap;
            }
           
                        
            var gateway = Resources.Load<GameObject>( "Prefabs/NPCWarField/RouteGateway" );
            bool isGateway = false;
            // An area with fewer than two connections is an end of the route graph. User or
            // neutral ownership makes it the field's StartArea, enemy ownership makes it the
            // EndArea, and any other owner side value makes it no gateway. When several areas
            // qualify, the last one initialized overwrites the field's value.
            if(Area.ConnectedAreas.Count < 2)
            {
                uint ownerSide = this.warFieldController.GetOwnerSideByArea(area);
                if( ownerSide == WarFieldSide.User
                    || ownerSide == WarFieldSide.Neutral)
                {
                    isGateway = true;
                    this.warFieldController.WarField.StartArea = area;
                }
                else if( ownerSide == WarFieldSide.Enemy )
                {
                    isGateway = true;
                    this.warFieldController.WarField.EndArea = area;
                }
            }
            if(isGateway)
            {
                // The gateway object is instantiated without a parent. Its controller receives
                // this area and the field controller in Initialize.
                var gatewayObject = GameObject.Instantiate(gateway) as GameObject;
                this.routeGatewatController = gatewayObject.GetComponent<RouteGatewayController>();
                this.routeGatewatController.Initialize( this, this.warFieldController );
            }
            if(this.enemyMarkerObject != null)
            {
                // The marker must carry an NPCEnemyMarkerController. It starts hidden until
                // ShowEnemyMarker is called.
                this.enemyMarkerObject.GetComponent<NPCEnemyMarkerController>().Initialize( this.warFieldController, this );
                this.enemyMarkerObject.SetActive(false);
            }
            // Places the flag and marker once now. Update moves them later only on camera changes.
            this.UpdateOnAreaSpritePosition();
        }
        #endregion

        #region 公共メソッド(線初期化)

        /// <summary>
        /// Call this only after every area controller on the field has run Initialize.
        /// InitializeRoute looks up the other area's controller and writes into that controller's
        /// route map.
        /// </summary>
        public void InitializeRoutes(WarFieldController warFieldController) 
        {
            // Builds only the routes that start at this area. The area at the far end receives
            // each route through AddConnectedRouteController, so a route shared by two areas gets
            // one line.
            foreach (IRoute route in this.Area.StartingRoutes) {
                this.InitializeRoute(route);
            }
        }

        /// <summary>
        /// Returns the RouteController it attaches to the route's GameObject, after registering it
        /// on both ends.
        /// </summary>
        public RouteController InitializeRoute(IRoute route) 
        {
            // 接続先のエリア
            IArea connectingArea = route.EndArea;
            
            // 接続先のエリアのコントローラ
            AreaController connectingAreaController = this.warFieldController.GetAreaControllerByAreaID(connectingArea.ID);
            
            // 自分のエリアとルート線を介して繋がっているエリアのコントローラをキャッシュする
            this.connectedAreaControllerByAreaID.Add(connectingArea.ID, connectingAreaController);

            // IRouteオブジェクトにルートを操作するコンポーネントにアタッチする
            GameObject routeObject = route.gameObject;
            // The controller is added to the route's own GameObject, so calling this twice for one
            // route attaches a second RouteController.
            RouteController routeController = routeObject.AddComponent<RouteController>();

            // ルートの線の3Dモデルを取得する
            GameObject routeBodyObject = Instantiate(this.routeBodyPrefab) as GameObject;
            
            // 線のゲームオブジェクトを親オブジェクトに設定する
            routeBodyObject.transform.parent = routeObject.transform;
            
            // Naming the line "Route_{start}_{end}", for example "Route_3_7", makes each line
            // identifiable in the hierarchy.
            routeBodyObject.name = string.Format("Route_{0}_{1}", this.Area.ID.ToString(), route.EndArea.ID.ToString());
            
            // ルート線を初期化する
            routeController.Initialize(this, connectingAreaController, route, routeBodyObject, this.warFieldController);
            
            // 線のコントローラを保持する
            this.AddConnectedRouteController(connectingArea.ID, routeController);
            
            // 接続先のエリアのコントローラに線を設定する
            connectingAreaController.AddConnectedRouteController(this.Area.ID, routeController);
                        
            return routeController;

        }

        #endregion

        #region 公共メソッド (エリアの選択可能状態の設定)
        /// <summary>
        /// エリアをタップしたときに呼び出されるメソッド
        /// </summary>
        /// <param name='sender'>
        /// このメソッドを呼び出したオブジェクト
        /// </param>
        /// <param name='args'>
        /// 引数
        /// </param>
        private void OnTap(object sender, NotifyEventArgs<TouchInformation> args)
        {
            // A tap does something only while an action is set and the war field allows the next
            // battle, so taps during a hidden-selectable state or a blocked battle are ignored.
            if (this.onTapAction != null && this.warFieldController.WarField.CanTapNextBattle()) {
                this.onTapAction();
            }
        }
        
        /// <summary>
        /// エリアを選択する
        /// </summary>
        private void Select()
        {
            Debug.Log ("AreaController:Select");
            // While the footer options or the HUD filter is open, the tap is ignored and the area
            // is not selected.
            if (HudManager.Footer.IsOptionsOpen 
                || HudManager.Filter.IsShown) {
                return;
            }
            this.Area.Select();
        }



        /// <summary>
        /// 接続先のエリアのコントローラから線のコントローラを取得する
        /// </summary>
        /// <param name='connectedAreaController'>
        /// 接続先のエリアのコントローラ
        /// </param>
        public RouteController GetRouteControllerByConnectedAreaController(AreaController connectedAreaController)
        {
            // Throws KeyNotFoundException when the given area is not joined to this one by a route
            // that InitializeRoute has registered.
            return this.routeControllerByConnectedAreaID[connectedAreaController.Area.ID];
        }

        /// <summary>
        /// 出現時のアニメーションを再生する。
        /// </summary>
        /// <param name='callback'>
        /// アニメーション再生完了時のコールバック
        /// </param>
        public IEnumerator Appear(Action callback)
        {
            // Only the transition renderer is shown, starting fully transparent (rate 0.0), so the
            // area fades in from nothing.
            this.currentBodyRenderer.enabled = false;
            
            this.UpdateBodySprite(this.transitionBodyRenderer);
            
            this.transitionBodyRenderer.enabled = true;
            this.UpdateColor(0.0F);
            
            this.bodyAnim.Play("AreaBodyActivate");
            // Waiting one frame after Play lets the animation start, so isPlaying is true when the
            // loop below first checks it.
            yield return null;
            
            while (this.bodyAnim.isPlaying) {
                // The ratio comes from AreaBodyController while AreaBodyActivate plays, for
                // example 0.5 halfway through, which gives each renderer half alpha.
                float transitionRate = this.areaBodyController.ActiveRatio;
                this.UpdateColor(transitionRate);
                
                yield return null;
            }
            
            // Once the fade finishes, the transition sprite moves to the current renderer.
            // UpdateColor(0) then shows it at full alpha, with the transition renderer hidden.
            this.currentBodyRenderer.sprite    = this.transitionBodyRenderer.sprite;
            this.currentBodyRenderer.material = this.transitionBodyRenderer.material;
            
            this.currentBodyRenderer.enabled     = true;
            this.transitionBodyRenderer.enabled  = false;
            
            this.UpdateColor(0.0F);
            
            this.bodyAnim.Stop();
            
            // 種別アイコンを表示する
            if(this.areaTypeIconObject != null)
            {
                // The icon is revealed only after the body has appeared.
                this.areaTypeIconObject.SetActive(true);
            }
            
            if(routeGatewatController != null)
            {
                // The empty callback is passed only to satisfy the signature. Waiting on the
                // nested coroutine is what makes the caller's callback run after the gateway has
                // appeared.
                yield return StartCoroutine( this.routeGatewatController.Appear( delegate()
                {
                    
                }));
            }
            
            if (callback != null) {
                callback();
            }
        }

        #endregion

        #region エリア操作メソッド(表示)
        /// <summary>
        /// エリアの選択中アニメを再生する
        /// </summary>
        private void PlaySelected()
        {
            // Plays on layer 1, so the selectable clip on layer 0 keeps running.
            if (this.bodyContentAnim != null) {
                this.bodyContentAnim.Play("AreaSelected");
            }
        }

        /// <summary>
        /// エリアの選択可能なアニメーションを再生する
        /// </summary>
        public void ShowSelectable()
        {
            // Tapping the area now calls Select. HideSelectable clears this action again.
            this.onTapAction = this.Select;
            this.StartCoroutine(this.PlaySelectableLoop());
        }

        /// <summary>
        /// Same as ShowSelectable, but a tap runs the caller's action instead of Select.
        /// </summary>
        public void ShowSelectableWithAction(Action onTapAction)
        {
            this.onTapAction = onTapAction;
            this.StartCoroutine(this.PlaySelectableLoop());
        }


        /// <summary>
        /// エリアの選択可能なアニメーションを停止させる
        /// </summary>
        /// <param name='callback'>
        /// 停止完了時のコールバック
        /// </param>
        public void HideSelectable(Action callback)
        {
            // The tap action is cleared at once, so taps made during the fade-out do nothing.
            this.onTapAction = null;
            this.StartCoroutine(this.PlayStopSelectable(callback));
        }

        /// <summary>
        /// エリアの選択可能なアニメーションを停止させる
        /// </summary>
        public void HideSelectable()
        {
            this.onTapAction = null;
            this.StartCoroutine(this.PlayStopSelectable(null));
        }

        /// <summary>
        /// エリアの選択可能アニメーションをループさせる
        /// </summary>
        private IEnumerator PlaySelectableLoop()
        {
            // Each pass plays AreaSelectable once. The loop exits only when currentAnimationState
            // leaves Selectable, which PlayStopSelectable does by setting StoppingSelectable.
            while (true) {
                AnimationState lastState = this.currentAnimationState;
                
                switch (lastState) {
                    case AnimationState.NotSelectable:
                        break;
                    case AnimationState.Selectable:
                        // Already Selectable: the loop waits for the clip already playing, so a
                        // second call does not cut it short.
                        while (this.bodyContentAnim.isPlaying) {
                            yield return null;
                        }
                        break;
                    case AnimationState.StoppingSelectable:
                        break;
                }
                // The sprite swap and body fade start only when coming from a non-selectable
                // state; while already Selectable the loop just waits for the current clip to end
                // and plays the next pass with the same sprite.
                if (lastState != AnimationState.Selectable) {
                
                    this.currentBodyRenderer.enabled = true;
                    this.transitionBodyRenderer.sprite = this.activeBodySprite;
                    this.transitionBodyRenderer.material = this.activeBodyMaterial;
                    this.transitionBodyRenderer.enabled = true;
                    
                    this.UpdateColor(0.0F);

                    this.bodyContentAnim.Play("AreaSelectable");
                    this.bodyAnim.Play("AreaBodyActivate");
                }
                else {
                    this.bodyContentAnim.Play("AreaSelectable");
                }

                // Setting Selectable before the frame wait below lets a PlayStopSelectable started
                // during this pass see the loop as running.
                this.currentAnimationState = AnimationState.Selectable;
                
                yield return null;
                
                // The crossfade runs only while the clip plays and nobody has requested a stop. A
                // state change breaks the loop within one frame.
                while (this.bodyContentAnim.isPlaying && this.currentAnimationState == AnimationState.Selectable) {
                    float transitionRate = this.areaBodyController.ActiveRatio;
                    this.UpdateColor(transitionRate);
                    
                    yield return null;
                }
                
                // A stop request exits here without moving the transition sprite into the current
                // renderer. PlayStopSelectable takes over both renderers.
                if (this.currentAnimationState != AnimationState.Selectable) {
                    yield break;
                }

                if (lastState != AnimationState.Selectable) {
                    // Only the first pass swaps sprites. For example, NotSelectable leads to a
                    // swap and Selectable leads to a plain replay.
                    this.currentBodyRenderer.sprite = this.transitionBodyRenderer.sprite;
                    this.currentBodyRenderer.material = this.transitionBodyRenderer.material;

                    this.transitionBodyRenderer.enabled = false;

                    this.UpdateColor(0.0F);
                }
            }
        }
        
        /// <summary>
        /// Fades the selectable look back to the side's body sprite, then runs the callback. The
        /// callback runs exactly once on every path, including when the state is already
        /// NotSelectable or StoppingSelectable.
        /// </summary>
        private IEnumerator PlayStopSelectable(Action callback)
        {
            SelectableAreaEffectController effectController = null;
            
            switch(this.currentAnimationState) {
                
                case AnimationState.NotSelectable:
                {
                    if (callback != null) {
                        callback();
                    }
                    
                    yield break;
                }

                case AnimationState.Selectable:
                {
                    // Setting this state also makes PlaySelectableLoop exit after its current
                    // frame.
                    this.currentAnimationState = AnimationState.StoppingSelectable;
                    
                    // The current renderer shows the selectable (User) sprite, and the transition
                    // renderer gets the sprite for the area's state. The crossfade below then
                    // returns the body to that sprite.
                    this.currentBodyRenderer.sprite = this.activeBodySprite;
                    this.currentBodyRenderer.material = this.activeBodyMaterial;
                    this.currentBodyRenderer.enabled = true;
                    
                    this.UpdateBodySprite(this.transitionBodyRenderer);
                    this.transitionBodyRenderer.enabled = true;
                    this.UpdateColor(0.0F);

                    // An optional SelectableAreaEffectController on this object is told to stop
                    // over 0.3 seconds and is destroyed once this coroutine finishes.
                    effectController = this.GetComponent<SelectableAreaEffectController>();
                    if (effectController != null) {
                        effectController.Stop(0.3f, null);
                    }
                    
                    this.bodyContentAnim.Play("AreaSelectableStop");
                    this.bodyAnim.Play("AreaBodyActivate");
                    
                    // One frame lets the stop clip start, so the isPlaying loop below sees it
                    // playing.
                    yield return null;
                    
                    break;
                }

                case AnimationState.StoppingSelectable:
                {
                    if (effectController != null) {
                        Destroy(effectController);
                    }
                    
                    if (callback != null) {
                        callback();
                    }
                    
                    yield break;
                }
            }

            // If the state leaves StoppingSelectable mid-fade, for example because ShowSelectable
            // restarted the loop, this stop gives up, runs its callback, and leaves the renderers
            // to the loop.
            while (this.bodyContentAnim.isPlaying) {
                if (this.currentAnimationState != AnimationState.StoppingSelectable) {
                    if (effectController != null) {
                        Destroy(effectController);
                    }
                    if (callback != null) {
                        callback();
                    }
                    yield break;
                }

                float transitionRate = this.areaBodyController.ActiveRatio;
                this.UpdateColor(transitionRate);
                
                yield return null;
            }

            // Completes the swap: the transition sprite becomes the current one, and the state
            // returns to NotSelectable before the callback runs.
            this.bodyContentAnim.Stop();

            this.currentBodyRenderer.sprite    = this.transitionBodyRenderer.sprite;
            this.currentBodyRenderer.material = this.transitionBodyRenderer.material;
            
            this.transitionBodyRenderer.enabled = false;
            
            this.UpdateColor(0.0F);
            
            if (effectController != null) {
                Destroy(effectController);
            }
            
            this.currentAnimationState = AnimationState.NotSelectable;
            
            if (callback != null) {
                callback();
            }
        }
        #endregion

        #region エリア操作メソッド(色)

        /// <summary>
        /// 色を更新する
        /// </summary>
        /// <param name='transitionRate'>
        /// 遷移中のアニメーションの割合
        /// </param>
        private void UpdateColor(float transitionRate)
        {
            // Alphas always sum to 1. For example, a rate of 0.25 gives the current renderer alpha
            // 0.75 and the transition renderer 0.25.
            this.currentBodyColorMult.a = 1.0F - transitionRate;
            this.transitionBodyColorMult.a = transitionRate;
            
            // Only enabled renderers are tinted. A disabled renderer keeps its last color until it
            // is enabled and this runs again.
            if (this.currentBodyRenderer.enabled) {
                this.currentBodyRenderer.color = this.currentBodyColorMult;
            }
            if (this.transitionBodyRenderer.enabled) {
                this.transitionBodyRenderer.color = this.transitionBodyColorMult;
            }
        }
        /// <summary>
        /// エリアと繋がっているエリアの線のコントローラを追加する
        /// </summary>
        /// <param name='routeController'>
        /// 追加する線のコントローラ
        /// </param>
        public void AddConnectedRouteController(uint areaID, RouteController routeController)
        {
            // Dictionary.Add throws ArgumentException if a controller is already registered for
            // this area ID.
            this.routeControllerByConnectedAreaID.Add(areaID, routeController);
        }
        
        /// <summary>
        /// エリアと繋がっているエリアの線のコントローラを削除する
        /// </summary>
        /// <param name='areaID'>
        /// 削除するエリア
        /// </param>
        public void RemoveConnectedRouteController(uint areaID)
        {
            // Removes from both maps. An ID missing from either map is skipped, so repeated or
            // unknown IDs are harmless.
            if (this.connectedAreaControllerByAreaID.ContainsKey(areaID)) {
                this.connectedAreaControllerByAreaID.Remove(areaID);
            }
            if (this.routeControllerByConnectedAreaID.ContainsKey(areaID)) {
                this.routeControllerByConnectedAreaID.Remove(areaID);
            }
        }
        
        /// <summary>
        /// エリアと接続しているエリアの線のコントローラを取得する
        /// </summary>
        public List<RouteController> GetConnectedRouteControllers() {
            
            // Returns a new list, so callers can change it without touching the map. Its order
            // follows Dictionary enumeration.
            List<RouteController> result = new List<RouteController>();
            
            foreach (RouteController routeController in this.routeControllerByConnectedAreaID.Values) {
                result.Add(routeController);
            }
            
            return result;
        }

        #endregion

       
        #region ゲームシーケンス操作メソッド (移動、占領)
        
        /// <summary>
        /// エリア領有色別の到達時エフェクトを再生させる
        /// </summary>
        public void PlayArrivalEffect(Action callback)
        {
            // Arrival and occupation share one routine. The false flag only suppresses the
            // "GetArea" sound.
            this.StartCoroutine(this.GetArrivalEffectRoutine(false, callback));
        }
        
        
        public void PlayPutFlagEffect(Action callback)
        {
            this.StartCoroutine(this.GetPutFlagEffectRoutine(callback));
        }

        /// <summary>
        /// エリア領有色別の占領時エフェクトを再生させる
        /// </summary>
        public void PlayOccupationEffect(Action callback)
        {
            this.StartCoroutine(this.GetArrivalEffectRoutine(true, callback));
        }
        
        /// <summary>
        /// Requires areaFlagObject. The flag is shown, raised 200 local units, and dropped back to
        /// its place in 0.1 s. Then the flag effect plays, and the routine waits until that effect
        /// is destroyed before calling back.
        /// </summary>
        private IEnumerator GetPutFlagEffectRoutine(Action callback)
        {
            areaFlagObject.SetActive(true);
            
            var uiPanel = areaFlagObject.GetComponentInChildren<UIPanel>();
            // Depth 2000 draws the flag's panel above other UI during the drop. It returns to 0
            // once the effect is gone.
            uiPanel.depth = 2000;
            // Placing the flag before reading its position makes the drop end at the area's
            // current screen spot.
            UpdateOnAreaSpritePosition();
            
            float duration = 0.1f;
            var toPos = areaFlagObject.gameObject.transform.localPosition;
            areaFlagObject.transform.localPosition = new Vector3( areaFlagObject.transform.localPosition.x
                , areaFlagObject.transform.localPosition.y + 200
                , areaFlagObject.transform.localPosition.z );
            iTween.MoveTo(areaFlagObject, iTween.Hash(
                                    "position", toPos,
                                    "islocal", true,
                                    "easetype", iTween.EaseType.linear,
                                    "time", duration ));
            
            yield return new WaitForSeconds(duration);
            
            GameObject effectGameObject = Instantiate(this.putFlagEffectPrefab, base.transform.position, Quaternion.identity) as GameObject;
            this.StartCoroutine(this.PlayEffectAndDestroy(effectGameObject));

            // PlayEffectAndDestroy destroys the object when its particles end. Unity's overloaded
            // null check then becomes true, which ends this wait.
            while (effectGameObject != null) {
                yield return null;
            }
            uiPanel.depth = 0;
            
            if (callback != null) {
                callback();
            }            
        }
                
        /// <summary>
        /// エリア領有色別の到達時エフェクトを再生する
        /// </summary>
        private IEnumerator GetArrivalEffectRoutine(bool isOccupying, Action callback)
        {
            // The side is taken from the last alive unit, for example the User when the list ends
            // with a user unit. An empty area stays Neutral, so no effect plays and the callback
            // runs at once.
            List<IUnit> units = this.Area.GetUnitsAlive();
            
            uint side = WarFieldSide.Neutral;
            
            if (units.Count > 0) {
                side = units[ units.Count - 1 ].Side;
            }
            
            if (side != WarFieldSide.Neutral) {
               GameObject effectGameObject = Instantiate(this.occupationEffectPrefabMap[side], base.transform.position, Quaternion.identity) as GameObject;
                
                this.StartCoroutine(this.PlayEffectAndDestroy(effectGameObject));
                
                // The sound plays only for occupation, and only for areas whose AreaType is
                // nonzero.
                if (isOccupying && this.Area.AreaType != 0U) {
                    DeALAudio deALAudio = TeldaRel.Singleton<DeALAudio>.Instance;
                    deALAudio.Play("WarField3DSE", "GetArea");
                }
                
                // Waits 0.2 s into the effect before the sprite and icon change to the new side.
                yield return new WaitForSeconds(2.0F / 10.0F);
                // The local flag is cleared by ApplySideRoutine's callback, so this coroutine
                // resumes only after the body crossfade ends.
                bool isUpdatingSide = true;
			 
                this.StartCoroutine(this.ApplySideRoutine( delegate() {
            		isUpdatingSide = false;
                }));
			    
                while (isUpdatingSide) {
                    yield return null;
                }
            }
            
            if (callback != null) {
                callback();
            }
        }
        

        /// <summary>
        /// エフェクトを再生する
        /// </summary>
        /// <param name='effectGameObject'>
        /// エフェクトのゲームオブジェクト
        /// </param>
        private IEnumerator PlayEffectAndDestroy(GameObject effectGameObject)
        {
            // The effect is parented to the area and centered on it, so it follows the area.
            effectGameObject.transform.parent = this.transform;
            effectGameObject.transform.localPosition  = Vector3.zero;

			ParticleSystem[] particles = effectGameObject.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particle in particles) {
				if (particle != null) {
					particle.Play();
				}
			}
            
			// The SetFlag sound plays with every effect passed here, both arrival or occupation
			// and flag placement.
			EventUISEUtils.SetFlag.Play();

            // Waits one frame so the particle systems just started are alive before the first
            // check.
            yield return null;
            while (true) {
				bool isAlive = false;
				foreach (ParticleSystem p in particles) {
					// Destroyed systems are skipped. With no systems at all, the loop ends on its
					// first pass.
					if (p != null && p.IsAlive ()) {
						isAlive = true;
						break;
					}
				}
				if (!isAlive) {
					break;
				}
                yield return null;
            }
            
            if (effectGameObject != null) {
                Destroy(effectGameObject);
            }
        }

        /// <summary>
        /// スプライトを更新を更新する処理
        /// </summary>
        public IEnumerator ApplySideRoutine(Action callback)
        {
            // Starts the body crossfade and the icon-base swap together. Only the body crossfade
            // is awaited, so the 0.4 s icon fade may still run after the callback.
            bool isUpdatingSide = true;
            
            // スプライトを更新する
            this.StartCoroutine(this.UpdateSideRoutine( delegate() {
                isUpdatingSide = false;
            }));
            
            if (this.areaTypeIconBaseSprite != null) {
                
                // エリアタイプベースの画像が違っていたら更新する
                string spriteName = this.GetAreaTypeIconBaseSpriteName();
                
                // The icon changes only when the owner side changed the sprite name. It fades out
                // in 0.2 s, swaps sprite, then fades back in in 0.2 s.
                if (this.areaTypeIconBaseSprite.spriteName != spriteName) {
                    TweenAlpha areaTypeIconTweenAlpha = TweenAlpha.Begin(this.areaTypeIconObject, 0.2f, 0.0f);
                    EventDelegate.Add(areaTypeIconTweenAlpha.onFinished, delegate() {
                        this.ChangeAreaTypeIconBaseSprite(spriteName);
                        TweenAlpha.Begin(this.areaTypeIconObject, 0.2f, 1.0f);
                    });
                }
            }
            
            while (isUpdatingSide) {
                yield return null;
            }
            
            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Updates only the body sprite, without the icon-base change that ApplySideRoutine also
        /// does.
        /// </summary>
        public void UpdateSide(Action callback)
        {
            this.StartCoroutine(this.UpdateSideRoutine(callback));
        }


        /// <summary>
        /// スプライトを更新を更新する処理
        /// </summary>
        private IEnumerator UpdateSideRoutine(Action callback)
        {
            // The key from GetCurrentBodySpriteKey indexes bodySpriteBySide, so every key it
            // returns (WarFieldSide.Neutral, 0, 1, 2) must lie in the range
            // SIDE_NEUTRAL..SIDE_VARESE filled in Initialize, or the lookup throws.
            Sprite bodySprite = this.bodySpriteBySide[this.GetCurrentBodySpriteKey()];
            
            // If the sprite for the current key is already showing, nothing animates and the
            // callback runs at once.
            if (this.currentBodyRenderer.sprite == bodySprite) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }
            
            // The sprite and material use different keys: the sprite comes from
            // GetCurrentBodySpriteKey, the material from the area's CurrentOwnerSide. That owner
            // side must also be a key the Initialize loop created.
            Material bodyMaterial = this.bodyMaterialBySide[this.Area.CurrentOwnerSide];
            
            this.currentBodyRenderer.enabled = true;
            
            this.transitionBodyRenderer.sprite = bodySprite;
            this.transitionBodyRenderer.material = bodyMaterial;
            this.transitionBodyRenderer.enabled = true;
            
            this.UpdateColor(0.0F);
            // The same activate clip drives the crossfade here as in Appear. After it, the new
            // sprite and material are fixed on the current renderer.
            this.bodyAnim.Play("AreaBodyActivate");
            yield return null;
            
            while (this.bodyAnim.isPlaying) {
                float transitionRate = this.areaBodyController.ActiveRatio;
                this.UpdateColor(transitionRate);
                
                yield return null;
            }
            
            this.bodyAnim.Stop();

            this.currentBodyRenderer.sprite    = bodySprite;
            this.currentBodyRenderer.material = bodyMaterial;
            
            this.transitionBodyRenderer.enabled = false;
            
            this.UpdateColor(0.0F);
            
            if (callback != null) {
                callback();
            }
        }
        
        /// <summary>
        /// 現在のボディのスプライトキーを取得する。
        /// </summary>
        private uint GetCurrentBodySpriteKey()
        {
            // Checked in order. For example, no alive units gives Neutral, and one user unit alone
            // gives 0. Otherwise the result is 1 if any connected area is owned by the User, and 2
            // if none is.
            List<IUnit> unitList = this.Area.GetUnitsAlive();

            if (unitList.Count == 0) {
                return WarFieldSide.Neutral; // 所有者なし
            }
            
            if (unitList.Count == 1 && unitList[0].Side == WarFieldSide.User) {
                return 0U; // プレイヤーのみ
            }
            
            // 自軍の陣地に隣接しているか否か
            if (this.Area.ConnectedAreas.FindAll(connectedArea => connectedArea.CurrentOwnerSide == WarFieldSide.User).Count > 0) {
                return 1; // 自軍の陣地に隣接している
            }
            
            return 2; // 自軍の陣地に隣接していない
        }

        /// <summary>
        /// ボディのスプライトを更新する。
        /// </summary>
        private void UpdateBodySprite(SpriteRenderer renderer)
        {
            // Sets both sprite and material from the same key, unlike UpdateSideRoutine.
            uint key = this.GetCurrentBodySpriteKey();
            
            renderer.sprite    = this.bodySpriteBySide[key];
            renderer.material = this.bodyMaterialBySide[key];

            // 勝利条件のエリアで、周りに敵がいない場合
            if(this.Area.ConnectedAreas.Count == 1 )
            {
                renderer.gameObject.SetActive(false);
            }
            // The flag follows the sprite state, so each body-sprite refresh also refreshes the
            // flag.
            this.UpdateAreaFlagSprite();
        }

        private void UpdateAreaFlagSprite()
        {
            if (this.areaFlagObject == null) {
                return;
            }

            // Before Initialize assigns the field controller, the flag is kept hidden.
            if (this.warFieldController == null) {
                this.areaFlagObject.SetActive(false);
                return;
            }
            
            // エリアタイプが勝利条件のエリアまたは移動先エリアかつ、中にエネミーユニットがいなければフラグを表示する
            if (this.Area.AreaType == 1U
                || this.Area.AreaType == 2U) {
                this.areaFlagObject.SetActive(false);
                return;
            }

            // Only alive units of the enemy player count. The flag shows when there are none.
            if (this.Area.GetUnitsAlive(this.warFieldController.WarField.GetPlayerBySide(WarFieldSide.Enemy)).Count == 0) {
                this.areaFlagObject.SetActive(true);
            }
            else {
                this.areaFlagObject.SetActive(false);
            }
            
        }

        /// <summary>
        /// エリアのスクリーン座標を取得する
        /// </summary>
        public Vector3 GetScreenPosition() {
            
            // Returns main-camera screen pixels. The z value is the distance from the camera.
            Vector3 areaPosition = base.transform.position;
            areaPosition = Camera.main.WorldToScreenPoint(areaPosition);
            
            return areaPosition;
        }

        /// <summary>
        /// エリアのスクリーン位置を設定する
        /// </summary>
        private void UpdateAreaTypeIconPosition()
        {
            GameObject iconObject = this.areaTypeIconObject;
            // The icon's scale is reset to one so that the offset below is computed in consistent
            // local units.
            iconObject.transform.localScale = Vector3.one;

            // サイズ取得
            var sprite = iconObject.GetComponentInChildren<UISprite>();
            var scale = sprite.transform.lossyScale; 
            var uiRootScale = this.uiRoot.transform.lossyScale;
            var spriteSize = sprite.localSize;

            // エリアの座標を取得
            Vector3 objPosition = base.transform.position;
            // Projects the area into screen space with the main camera. It then replaces z with
            // the fixed offset and converts back with the UI camera, which places the icon on the
            // UI plane over the area.
            objPosition = Camera.main.WorldToScreenPoint(objPosition);        
            objPosition.z = areaTypeIconScreenZOffset;
            objPosition = this.uiCamera.ScreenToWorldPoint(objPosition);         
            
            // アイコンの位置をGemの少し上に設定する
            iconObject.transform.position = objPosition;
            var localPos = iconObject.transform.localPosition;
            // Lowers the icon by 0.6 of the sprite's height in local units. For example, a height
            // of 40, a sprite lossy scale of 0.004 and a UI root scale of 0.002 give 40 × 2 × 0.6
            // = 48 units.
            localPos.y -= spriteSize.y * scale.y / uiRootScale.y * 0.6f;
            iconObject.transform.localPosition = localPos;
        }
        
        /// <summary>
        /// 領内に味方ユニットがいるかどうかを示すスプライトの位置を更新する。
        /// </summary>
        private void UpdateOnAreaSpritePosition()
        {
            // エリアの座標を取得
            Vector3 objPosition = base.transform.position;
            // Same screen projection as UpdateAreaTypeIconPosition, but without the vertical
            // offset, so the flag and marker sit directly over the area.
            objPosition = Camera.main.WorldToScreenPoint(objPosition);        
            objPosition.z = areaTypeIconScreenZOffset;
            objPosition = this.uiCamera.ScreenToWorldPoint(objPosition);         
            
            if (this.areaFlagObject != null) {
                GameObject flagObject = this.areaFlagObject;
                // Each object's scale is reset to one before it is placed.
                flagObject.transform.localScale = Vector3.one;
                flagObject.transform.position = objPosition;
                
                Vector3 pos = flagObject.transform.localPosition;
                flagObject.transform.localPosition = pos;
            }

            if (this.enemyMarkerObject != null) {
                GameObject markerObject = this.enemyMarkerObject;
                markerObject.transform.localScale = Vector3.one;
                markerObject.transform.position = objPosition;
                
                Vector3 pos = markerObject.transform.localPosition;
                markerObject.transform.localPosition = pos;
            }
        }
        #endregion

        #region エリア種別アイコン操作メソッド


        private string GetAreaTypeIconBaseSpriteName()
        {
            // A neutral area uses "AreaNameBase1". Every other side uses "AreaNameBase" followed
            // by its side number.
            if (this.Area.CurrentOwnerSide == WarFieldSide.Neutral) {
                return "AreaNameBase1";
            }
            return string.Format("AreaNameBase{0}", this.Area.CurrentOwnerSide);
        }

        private void ChangeAreaTypeIconBaseSprite(string spriteName)
        {
            this.areaTypeIconBaseSprite.spriteName = spriteName;

            // 中立だったらアニメしない
            if (spriteName.Equals("AreaNameBase0")) {
                this.animateAreaTypeIconBase = false;

                TweenAlpha.Begin(this.areaTypeIconBaseSprite.gameObject, 0.0f, this.areaTypeIconSetController.MaxAlpha);
            }
            // 現在アニメ中だったら処理しない
            else if (!this.animateAreaTypeIconBase) {
                this.animateAreaTypeIconBase = true;

                // When the pulse later stops, the callback returns alpha to MaxAlpha.
                this.StartCoroutine(this.AreaTypeIconBaseAnimationRoutine( delegate() {
                    TweenAlpha.Begin(this.areaTypeIconBaseSprite.gameObject, 0.0f, this.areaTypeIconSetController.MaxAlpha);
                }));
            }
        }

        private IEnumerator AreaTypeIconBaseAnimationRoutine(Action onComplete)
        {
            // With no base sprite, the routine finishes at once but still calls onComplete.
            if (this.areaTypeIconBaseSprite == null) {
                if (onComplete != null) {
                    onComplete();
                }
                yield break;
            }
           
            while (this.animateAreaTypeIconBase) {
                // A zero-length tween copies the shared CurrentAlpha every frame, so all icons
                // pulsing together stay in step.
                TweenAlpha.Begin(this.areaTypeIconBaseSprite.gameObject, 0.0f, this.areaTypeIconSetController.CurrentAlpha);
                yield return null;
            }

            if (onComplete != null) {
                onComplete();
            }
        }

        /// <summary>
        /// パーティクルを再生する
        /// </summary>
        public IEnumerator PlayParticle(GameObject effectPrefab, Action callback)
        {
           
            // The prefab must have a first child carrying a ParticleSystem. Play(true) and
            // IsAlive(true) include that system's children, so the wait lasts until the whole
            // hierarchy finishes.
            GameObject effectGameObject = Instantiate(effectPrefab, base.gameObject.transform.position, Quaternion.identity) as GameObject;
            effectGameObject.transform.parent = this.gameObject.transform;
            
            ParticleSystem rootParticle = effectGameObject.transform.GetChild(0).GetComponent<ParticleSystem>();
            rootParticle.Play(true);

            // Unity's null check also ends the wait if the system is destroyed elsewhere. The
            // object is then destroyed before the callback runs.
            while (rootParticle != null && rootParticle.IsAlive(true)) {
                yield return null;
            }
            
            if (effectGameObject != null) {
                Destroy(effectGameObject);
            }

            if (callback != null) {
                callback();
            }
        }

        #endregion

        #region エリア操作メソッド(雑魚敵数かんけい)

        public void ShowEnemyMarker()
        {
            // Areas created without a marker ignore this call.
            if(this.enemyMarkerObject == null)
            {
                return;
            }
            this.enemyMarkerObject.SetActive(true);
            // Update moves the marker only on camera changes, so it is placed again here when
            // shown.
            this.UpdateOnAreaSpritePosition();
        }

        public void HideEnemyMarker()
        {
            // Hiding needs no reposition. The next show places the marker again.
            if(this.enemyMarkerObject == null)
            {
                return;
            }
            this.enemyMarkerObject.SetActive(false);
        }

        #endregion
    }
}
