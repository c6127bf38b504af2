/*
 * Draws one route between two areas as a pair of stretched sprites, a body strip and an upper
 * strip, and cross-fades between looks for that pair. Initialize loads three body and three upper
 * sprite/material pairs. UpdatePosition then turns the route's edges into a point list, an
 * approximate length, and the size, place and rotation of the sprites. Each strip exists twice, as
 * Current and Transition: the coroutines put the new look on Transition, play the
 * RouteBodyActivate animation and fade by RouteBodyController.ActiveRatio through UpdateColor,
 * then copy Transition into Current and hide it. The selectable coroutines share
 * currentAnimationState and leave when another one changes it, while GetNodePositions hands
 * ground-level points to callers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Algorithm;
using Landetix.GameComponent.NPCWarField.Model.Graph;

/// <summary>
/// ルートの表示
/// </summary>
namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>
    /// Initialize must run before any other member is used, because every renderer, dictionary, the
    /// animation and the area controllers are assigned there.
    /// </summary>
    public class RouteController : MonoBehaviour
    {
        /// <summary>移動経路の管理情報</summary>
        public IRoute Route { get; private set; }
        /// <summary>出発領域</summary>
        public AreaController SourceAreaController { get; private set; }
        /// <summary>到達領域</summary>
        public AreaController DestinationAreaController { get; private set; }
        /// <summary>ルートの概算距離</summary>
        public float ApproxLength {get;private set;}
        /// <summary>ルート本体配置用オブジェクト</summary>
        private GameObject bodyObject;
        /// <summary>ルートの出現用モーション</summary>
        private Animation bodyContentAnim;
        /// <summary>現在の一番下の 1px 賦型スプライト</summary>
        private SpriteRenderer currentBodyRenderer;
        /// <summary>現在の一番上の 1px 賦型スプライト</summary>
        private SpriteRenderer currentUpperRenderer;
        /// <summary>変更後の一番下の 1px 賦型スプライト</summary>
        private SpriteRenderer transitionBodyRenderer;
        /// <summary>変更後の一番上の 1px 賦型スプライト</summary>
        private SpriteRenderer transitionUpperRenderer;
        /// <summary>1px 賦型用のボディ部分のスプライト</summary>
        private Dictionary<uint, Sprite> bodySpriteBySide;
        /// <summary>1px 賦型用のボディ部分のマテリアル</summary>
        private Dictionary<uint, Material> bodyMaterialBySide;
        /// <summary>1px 賦型用の挟み部分のスプライト</summary>
        private Dictionary<uint, Sprite> upperSpriteBySide;
        /// <summary>1px 賦型用の挟み部分のマテリアル</summary>
        private Dictionary<uint, Material> upperMaterialBySide;
        /// <summary>現在アクティブなボディ部分のスプライト</summary>
        private Sprite activeBodySprite;
        /// <summary>現在アクティブなボディ部分のマテリアル</summary>
        private Material activeBodyMaterial;
        /// <summary>現在アクティブな挟み部分のスプライト</summary>
        private Sprite activeUpperSprite;
        /// <summary>現在アクティブな挟み部分のマテリアル</summary>
        private Material activeUpperMaterial;
        /// <summary>戦場コントローラ</summary>
        private WarFieldController warFieldController;
        /// <summary>ルート本体のコントローラ</summary>
        private RouteBodyController routeBodyController;
        /// <summary>現在の ボディのスプライトの配列位置（上下一緒の想定）</summary>
        private uint currentBodySpriteKey;
        /// <summary>現在の色情報</summary>
        private Color currentBodyColorMult;
        /// <summary>切り替え後の色情報</summary>
        private Color transitionBodyColorMult;
        /// <summary>現在の選択可能アニメーションの状態</summary>
        private AnimationState currentAnimationState;
        /// <summary>ルートの配置に活用している点集合</summary>
        private List<Vector3> groundPoints;

        void Start()
        {

        }

        void Update()
        {

        }

        /// <summary>
        /// オブジェクト削除時に呼び出されるメソッド
        /// </summary>
        void OnDestroy()
        {
            // bodyObject comes in through Initialize and is destroyed together with this
            // component; it is still null if Initialize never ran.
            if (bodyObject != null)
            {
                routeBodyController = null;
                Destroy(bodyObject);
            }
        }

        /// <summary>
        /// コントローラ初期化
        /// </summary>
        /// <param name="route">移動経路に対応するモデル</param>
        public void Initialize(AreaController sourceAreaController, AreaController destinationAreaController, IRoute route, GameObject bodyObject, WarFieldController warFieldController)
        {
            // 移動経路の指定
            this.Route = route;

            this.bodyObject = bodyObject;

            this.warFieldController = warFieldController;

            this.SourceAreaController = sourceAreaController;

            this.DestinationAreaController = destinationAreaController;

            // The body object needs children Current/Body, Current/Upper, Transition/Body and
            // Transition/Upper, each with a SpriteRenderer; all four start hidden.
            currentBodyRenderer = bodyObject.transform.FindChild("Current/Body").GetComponent<SpriteRenderer>();
            currentUpperRenderer = bodyObject.transform.FindChild("Current/Upper").GetComponent<SpriteRenderer>();

            transitionBodyRenderer = bodyObject.transform.FindChild("Transition/Body").GetComponent<SpriteRenderer>();
            transitionUpperRenderer = bodyObject.transform.FindChild("Transition/Upper").GetComponent<SpriteRenderer>();

            currentBodyRenderer.enabled = false;
            currentUpperRenderer.enabled = false;

            transitionBodyRenderer.enabled = false;
            transitionUpperRenderer.enabled = false;

            // Keys 0 to 2 map to the textures Route0..Route2 and RouteUpper0..RouteUpper2; each
            // key gets its own material from the masked sprite shader, holding the colour texture
            // and its _mask texture.
            bodySpriteBySide = new Dictionary<uint, Sprite>();
            bodyMaterialBySide = new Dictionary<uint, Material>();
            upperSpriteBySide = new Dictionary<uint, Sprite>();
            upperMaterialBySide = new Dictionary<uint, Material>();

            var shader = Shader.Find("Landetix/WarField/MaskedSprite");

            for (uint i = 0; i <= 2; ++i)
            {
                var material = new Material(shader);

                var texture = Resources.Load<Texture2D>("Textures/WarField/Graph/Route" + i);
                var maskTexture = Resources.Load<Texture2D>("Textures/WarField/Graph/Route" + i + "_mask");
                var textureSize = new Rect(0, 0, texture.width, texture.height);
                // The pivot is at the centre with 100 pixels per unit, so a 200-pixel-wide texture
                // is 2 units wide before UpdatePosition scales it.
                var sprite = Sprite.Create(texture, textureSize, new Vector2(0.5f, 0.5f), 100);

                material.SetTexture("_MainTex", texture);
                material.SetTexture("_MaskTex", maskTexture);

                bodySpriteBySide.Add(i, sprite);
                bodyMaterialBySide.Add(i, material);
            }

            for (uint i = 0; i <= 2; ++i)
            {
                var material = new Material(shader);

                var texture = Resources.Load<Texture2D>("Textures/WarField/Graph/RouteUpper" + i);
                var maskTexture = Resources.Load<Texture2D>("Textures/WarField/Graph/RouteUpper" + i + "_mask");
                var textureSize = new Rect(0, 0, texture.width, texture.height);
                var sprite = Sprite.Create(texture, textureSize, new Vector2(0.5f, 0.5f), 100);

                material.SetTexture("_MainTex", texture);
                material.SetTexture("_MaskTex", maskTexture);

                upperSpriteBySide.Add(i, sprite);
                upperMaterialBySide.Add(i, material);
            }

            // Key 1 is the active look used while the route is selectable; the normal look is the
            // key from GetCurrentBodySpriteKey.
            this.activeBodySprite = bodySpriteBySide[1];
            this.activeBodyMaterial = bodyMaterialBySide[1];
            this.activeUpperSprite = upperSpriteBySide[1];
            this.activeUpperMaterial = upperMaterialBySide[1];

            // Puts the normal look on the Current renderers while they are still hidden.
            UpdateBodySprite(currentBodyRenderer, currentUpperRenderer);

            routeBodyController = bodyObject.GetComponent<RouteBodyController>();
            bodyContentAnim = bodyObject.GetComponent<Animation>();
            // With Once the clip stops after one play, which is what ends the isPlaying loops in
            // every coroutine below.
            bodyContentAnim.wrapMode = WrapMode.Once;

            currentBodyColorMult = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            transitionBodyColorMult = new Color(1.0f, 1.0f, 1.0f, 1.0f);

            // Routes start not selectable; ShowSelectable moves them to Selectable.
            currentAnimationState = AnimationState.NotSelectable;

            // Runs last because it needs the route, the war field, both area controllers and the
            // renderers assigned above.
            UpdatePosition();
        }

        /// <summary>
        /// 配置位置を更新する
        /// </summary>
        public void UpdatePosition()
        {
            IRoute route = this.Route;
            WarFieldController warFieldController = this.warFieldController;
            GameObject bodyObject = this.bodyObject;

            // Every point is mapped from stage UV to world space and set to the height of the body
            // object's parent, so all route geometry lies in one horizontal plane.
            var constY = bodyObject.transform.parent.position.y;

            var edgesCount = route.Edges.Count;

            // Dictionary.Add throws on a repeated key, so a node (counting the final end node) or
            // a curved edge may appear only once in the route.
            var inputNodePositions = new Dictionary<Node, Vector3>();
            var inputEdgePositions = new Dictionary<Edge, Vector3>();

            var pointList = new List<Vector3>();

            float approxLength = 0.0f;
            bool isPreviousQuadraticBezierCurve = false;

            // A straight edge adds only its start node, and a curved edge adds all its curve
            // samples but the last; the next edge's start node or the final end node closes each
            // piece.
            for (int i = 0; i < edgesCount; ++i)
            {
                var edge = route.Edges[i];
                var startNode = edge.StartNode;
                var endNode = edge.EndNode;
                var controlPoint = edge.ControlPoint;

                // ノード双方の位置の取得

                var worldStartNodePosition = warFieldController.GetWorldPositionOfStageUV(new Vector2(startNode.Position.x, startNode.Position.y));
                worldStartNodePosition.y = constY;
                inputNodePositions.Add(startNode, worldStartNodePosition);

                // After a straight edge, the segment from the last stored point to this start node
                // is added to the length, whether this edge is straight or curved.
                if (pointList.Count > 0 && !isPreviousQuadraticBezierCurve)
                {
                    approxLength += Vector3.Distance(pointList[pointList.Count - 1], worldStartNodePosition);
                }

                if (controlPoint == null)
                {
                    // 制御点がない場合は線分描画
                    isPreviousQuadraticBezierCurve = false;
                    pointList.Add(worldStartNodePosition);
                }
                else
                {
                    isPreviousQuadraticBezierCurve = true;

                    // 制御点がある場合は曲線描画
                    var worldEndNodePosition = warFieldController.GetWorldPositionOfStageUV(new Vector2(endNode.Position.x, endNode.Position.y));
                    worldEndNodePosition.y = constY;
                    // Control points are read from X and Z, while node positions use x and y of
                    // Position.
                    var worldControlPointPosition = warFieldController.GetWorldPositionOfStageUV(new Vector2(controlPoint.X, controlPoint.Z));
                    worldControlPointPosition.y = constY;
                    inputEdgePositions.Add(edge, worldControlPointPosition);
                    var nodeLength = Vector3.Distance(worldStartNodePosition, worldEndNodePosition);

                    const float segmentLength = 0.1f;
                    // One segment per 0.1 world units of chord: a chord of 1.05 gives
                    // CeilToInt(10.5) = 11 segments, and indices 0 to 9 are stored.
                    int segmentCount = Mathf.CeilToInt(nodeLength / segmentLength);
                    QuadraticBezierCurve curve = new QuadraticBezierCurve(worldStartNodePosition, worldEndNodePosition, worldControlPointPosition, segmentCount);

                    // 終端以外をすべて格納
                    int loopCount = segmentCount - 1;
                    for (int index = 0; index < loopCount; ++index)
                    {
                        var point = curve.GetPointOfIndex(index);
                        pointList.Add(point);
                    }

                    // The curve's own length is added; the flag now set to true keeps the next
                    // start node from adding a straight gap on top of it.
                    float length = curve.GetLength(0.25f);
                    approxLength += length;
                }
            }

            // 終端ノード
            var worldEndRoutePosition = warFieldController.GetWorldPositionOfStageUV(new Vector2(route.EndNode.Position.x, route.EndNode.Position.y));
            worldEndRoutePosition.y = constY;
            // The route's end node is always the last point, so pointList holds at least one point
            // even when there are no edges.
            inputNodePositions.Add(route.EndNode, worldEndRoutePosition);
            pointList.Add(worldEndRoutePosition);

            // A straight last edge is closed with the distance from its start node to the end
            // node; a curved last edge has already counted its length.
            if (!isPreviousQuadraticBezierCurve)
            {
                approxLength += Vector3.Distance(pointList[pointList.Count - 2], pointList[pointList.Count - 1]);
            }

            this.ApproxLength = approxLength;

            //　接地している点の集合を求める
            List<Vector3> groundPoints = new List<Vector3>();
            // Vector3 is a struct, so setting y on the lambda's copy leaves pointList unchanged;
            // groundPoints is the same path at y = 0.
            pointList.ForEach((point) =>
            {
                point.y = 0.0f;
                groundPoints.Add(point);
            });
            this.groundPoints = groundPoints;

            #region シルエットの大きさと位置を決定
            // The sprites follow only the straight chord from the first point to the end, so curve
            // samples in between do not bend them.
            var a = pointList[0];
            var b = worldEndRoutePosition;
            var diffAB = b - a;
            diffAB.y = 0.0f;
            diffAB.Normalize();

            // The first rotation turns local right onto the chord. The second reads the body
            // renderer's forward before this method sets that renderer's rotation below, so the
            // result depends on the orientation left by the prefab or by an earlier call.
            var QF = Quaternion.FromToRotation(Vector3.right, diffAB) * Quaternion.FromToRotation(currentBodyRenderer.transform.forward, Vector3.up);
            var thetaPQE = QF.eulerAngles.y;

            // 余りには絶対に重ならない縮小率
            const float SAFE_ZOOM_OUT = 0.85f;
            // 余りそうなときの縮小率
            const float ZOOM_OUT_WITH_NUMBER = 0.75f;
            // 補正済みの縮小率
            const float FIXED_ZOOM_OUT = 0.9f;
            // 補正済みの縮小率
            const float FIXED_PRECISION_OUT = 0.9f;

            // Half the area diagonal times cos 45°: a diagonal of 2 gives 2 × 0.7071 × 0.5 ≈ 0.707
            // as the base inset at each end.
            float sizeSqrt2pPer4 = warFieldController.DiagonalSizeOfArea * Mathf.Cos(45.0f * Mathf.Deg2Rad) * 0.5f;

            float va = SAFE_ZOOM_OUT;
            float vb = ZOOM_OUT_WITH_NUMBER;
            float fixedSizeSqrt2pPer4 = sizeSqrt2pPer4;

            float vd = SAFE_ZOOM_OUT;
            float ve = ZOOM_OUT_WITH_NUMBER;
            float fixedSizeSqrt2pPer4e = sizeSqrt2pPer4;

            // When an area's AreaType is not 0, its factors become 0.9 and its inset grows by 1 /
            // cos((yaw mod 90) − 45°). A yaw of 45 keeps the inset, while a yaw of 0 or 90
            // multiplies it by about 1.414.
            if (SourceAreaController.Area.AreaType != 0)
            {
                va = FIXED_ZOOM_OUT;
                vb = FIXED_PRECISION_OUT;
                fixedSizeSqrt2pPer4 /= Mathf.Cos(Mathf.Deg2Rad * ((thetaPQE % 90.0f) - 45.0f));
            }

            if (DestinationAreaController.Area.AreaType != 0)
            {
                vd = FIXED_ZOOM_OUT;
                ve = FIXED_PRECISION_OUT;
                fixedSizeSqrt2pPer4e /= Mathf.Cos(Mathf.Deg2Rad * ((thetaPQE % 90.0f) - 45.0f));
            }

            // Body ends are inset by va/vd times the base and upper ends by vb/ve. With both
            // AreaType 0 and a base of 0.707, the body ends sit 0.60 in from each point and the
            // upper ends 0.53, so the upper strip is slightly longer.
            var movedA1 = a + va * fixedSizeSqrt2pPer4 * diffAB;
            var movedA2 = a + vb * fixedSizeSqrt2pPer4 * diffAB;

            var movedB1 = b - vd * fixedSizeSqrt2pPer4e * diffAB;
            var movedB2 = b - ve * fixedSizeSqrt2pPer4e * diffAB;

            var centerBodyPosition = (movedA1 + movedB1) * 0.5f;
            var centerUpperPosition = (movedA2 + movedB2) * 0.5f;

            // The scale is the wanted length over the renderer's current world bounds width on x;
            // a wanted 3.0 over a width of 2.0 gives an x scale of 1.5.
            var scaleFactorBody = (movedB1 - movedA1).magnitude / currentBodyRenderer.bounds.size.x;
            var scaleFactorUpper = (movedB2 - movedA2).magnitude / currentUpperRenderer.bounds.size.x;
            #endregion

            bodyObject.transform.position = centerBodyPosition;

            #region オブジェクトを操作
            // Current
            currentBodyRenderer.gameObject.transform.position = centerBodyPosition;
            // Current and Transition get identical placement so that the cross-fade lines up.
            currentBodyRenderer.gameObject.transform.localScale = new Vector3(scaleFactorBody, 1.0f, 0.1f);
            currentBodyRenderer.gameObject.transform.rotation = QF;
            // Transition
            transitionBodyRenderer.gameObject.transform.position = centerBodyPosition;
            transitionBodyRenderer.gameObject.transform.localScale = new Vector3(scaleFactorBody, 1.0f, 0.1f);
            transitionBodyRenderer.gameObject.transform.rotation = QF;

            // Current
            currentUpperRenderer.gameObject.transform.position = centerUpperPosition;
            currentUpperRenderer.gameObject.transform.localScale = new Vector3(scaleFactorUpper, 1.0f, 0.1f);
            currentUpperRenderer.gameObject.transform.rotation = QF;
            // Transition
            transitionUpperRenderer.gameObject.transform.position = centerUpperPosition;
            transitionUpperRenderer.gameObject.transform.localScale = new Vector3(scaleFactorUpper, 1.0f, 0.1f);
            transitionUpperRenderer.gameObject.transform.rotation = QF;
            #endregion
        }

        /// <summary>
        /// Reveals the route: the normal look fades in on Transition while Current stays hidden,
        /// then that look moves to Current at full alpha and callback runs.
        /// </summary>
        public IEnumerator Appear(System.Action callback)
        {
            currentBodyRenderer.enabled = false;
            currentUpperRenderer.enabled = false;

            UpdateBodySprite(transitionBodyRenderer, transitionUpperRenderer);

            transitionBodyRenderer.enabled = true;
            transitionUpperRenderer.enabled = true;

            // Transition is set to alpha 0 before the first frame so the look does not flash in.
            UpdateColor(0.0f);

            bodyContentAnim.Play("RouteBodyActivate");

            // アニメーション中は塗り具合に応じて色を塗る
            yield return null;
            // After one yielded frame, each frame sets Transition's alpha to ActiveRatio and
            // Current's alpha to one minus it.
            while (bodyContentAnim.isPlaying)
            {
                var transitionRate = routeBodyController.ActiveRatio;
                UpdateColor(transitionRate);
                yield return null;
            }

            // Current を通常の色の 1px にする
            currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
            currentBodyRenderer.material = transitionBodyRenderer.material;
            currentBodyRenderer.enabled = true;
            currentUpperRenderer.sprite = transitionUpperRenderer.sprite;
            currentUpperRenderer.material = transitionUpperRenderer.material;
            currentUpperRenderer.enabled = true;

            // Transition を非表示にする
            transitionBodyRenderer.enabled = false;
            transitionUpperRenderer.enabled = false;

            // Current goes back to alpha 1 now that it is the only enabled pair.
            UpdateColor(0.0f);

            bodyContentAnim.Stop();

            // コールバックの呼び出し
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// 選択可能ステートにする
        /// </summary>
        public void ShowSelectable()
        {
            // Each call starts a separate coroutine; the coroutines coordinate only through
            // currentAnimationState.
            StartCoroutine(PlaySelectableLoop());
        }

        /// <summary>
        /// 選択不可ステートにする
        /// </summary>
        public void HideSelectable()
        {
            StartCoroutine(PlayStopSelectable());
        }

        /// <summary>
        /// Fades the key-1 active look in on Transition over Current, commits it to Current, and
        /// then loops one frame at a time while the state stays Selectable. It ends as soon as
        /// another coroutine changes the state, even mid-fade.
        /// </summary>
        IEnumerator PlaySelectableLoop()
        {
            while (true)
            {
                // Starting from NotSelectable or StoppingSelectable runs the fade; starting while
                // already Selectable only waits for any running animation.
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
                    currentUpperRenderer.enabled = true;

                    transitionBodyRenderer.sprite = activeBodySprite;
                    transitionBodyRenderer.material = activeBodyMaterial;
                    transitionBodyRenderer.enabled = true;
                    transitionUpperRenderer.sprite = activeUpperSprite;
                    transitionUpperRenderer.material = activeUpperMaterial;
                    transitionUpperRenderer.enabled = true;

                    UpdateColor(0.0f);

                    bodyContentAnim.Play("RouteBodyActivate");
                }

                // Setting Selectable here also cancels a running PlayStopSelectable, which exits
                // once the state is no longer StoppingSelectable.
                currentAnimationState = AnimationState.Selectable;

                // アニメーション中は塗り具合に応じて色を塗る
                yield return null;
                // The loop stops early when HideSelectable has set StoppingSelectable, leaving the
                // renderers for PlayStopSelectable to take over.
                while (bodyContentAnim.isPlaying && this.currentAnimationState == AnimationState.Selectable)
                {
                    var transitionRate = routeBodyController.ActiveRatio;
                    UpdateColor(transitionRate);
                    yield return null;
                }

                if (this.currentAnimationState != AnimationState.Selectable)
                {
                    yield break;
                }

                // Current を通常の色の 1px にする
                if (lastState != AnimationState.Selectable)
                {
                    // Only the first pass commits the look; later passes leave Current as it is
                    // and just poll the state each frame.
                    currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
                    currentBodyRenderer.material = transitionBodyRenderer.material;
                    transitionBodyRenderer.enabled = false;
                    currentUpperRenderer.sprite = transitionUpperRenderer.sprite;
                    currentUpperRenderer.material = transitionUpperRenderer.material;
                    transitionUpperRenderer.enabled = false;

                    UpdateColor(0.0f);
                }
            }
        }

        /// <summary>
        /// Reverses the selectable look: Current gets the active look at full alpha, the normal
        /// look fades in on Transition and is committed, and the state becomes NotSelectable.
        /// Nothing happens unless the state is Selectable.
        /// </summary>
        IEnumerator PlayStopSelectable()
        {
            switch (currentAnimationState)
            {
                case AnimationState.NotSelectable:
                    yield break;
                case AnimationState.Selectable:
                    currentAnimationState = AnimationState.StoppingSelectable;

                    currentBodyRenderer.sprite = activeBodySprite;
                    currentBodyRenderer.material = activeBodyMaterial;
                    currentBodyRenderer.enabled = true;
                    currentUpperRenderer.sprite = activeUpperSprite;
                    currentUpperRenderer.material = activeUpperMaterial;
                    currentUpperRenderer.enabled = true;

                    UpdateBodySprite(transitionBodyRenderer, transitionUpperRenderer);

                    transitionBodyRenderer.enabled = true;
                    transitionUpperRenderer.enabled = true;

                    UpdateColor(0.0f);

                    bodyContentAnim.Play("RouteBodyActivate");

                    // アニメーション中は塗り具合に応じて色を塗る
                    yield return null;
                    break;
                case AnimationState.StoppingSelectable:

                    yield break;
            }

            while (bodyContentAnim.isPlaying)
            {
                // Exits without committing when ShowSelectable has switched the state back during
                // the fade.
                if (this.currentAnimationState != AnimationState.StoppingSelectable)
                {
                    yield break;
                }
                var transitionTime = routeBodyController.ActiveRatio;
                UpdateColor(transitionTime);
                yield return null;
            }

            bodyContentAnim.Stop();

            // Current を通常の色の 1px にする
            currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
            currentBodyRenderer.material = transitionBodyRenderer.material;
            transitionBodyRenderer.enabled = false;
            currentUpperRenderer.sprite = transitionUpperRenderer.sprite;
            currentUpperRenderer.material = transitionUpperRenderer.material;
            transitionUpperRenderer.enabled = false;

            UpdateColor(0.0f);

            this.currentAnimationState = AnimationState.NotSelectable;
        }

        /// <summary>
        /// 色情報を更新する
        /// </summary>
        public void UpdateColor(float transitionRate)
        {
            // The two alphas always sum to 1: a rate of 0.3 gives Current 0.7 and Transition 0.3.
            // RGB stays white, so only alpha changes.
            currentBodyColorMult.a = 1.0f - transitionRate;
            transitionBodyColorMult.a = transitionRate;

            // Only enabled renderers are coloured, so callers enable a renderer first and then
            // call UpdateColor; each upper renderer follows its body renderer's enabled flag.
            if (currentBodyRenderer.enabled)
            {
                currentBodyRenderer.color = currentBodyColorMult;
                currentUpperRenderer.color = currentBodyColorMult;
            }

            if (transitionBodyRenderer.enabled)
            {
                transitionBodyRenderer.color = transitionBodyColorMult;
                transitionUpperRenderer.color = transitionBodyColorMult;
            }
        }

        private uint GetCurrentBodySpriteKey()
        {
            // Always returns 0, so UpdateBodySprite and PlayOccupationEffect always pick the
            // Route0 and RouteUpper0 entries.
            return 0;
        }

        /// <summary>
        /// 現在の 1px 賦型用スプライトを更新する
        /// </summary>
        private void UpdateBodySprite(SpriteRenderer bodyRenderer, SpriteRenderer upperRenderer)
        {
            var key = GetCurrentBodySpriteKey();

            bodyRenderer.sprite = bodySpriteBySide[key];
            bodyRenderer.material = bodyMaterialBySide[key];
            upperRenderer.sprite = upperSpriteBySide[key];
            upperRenderer.material = upperMaterialBySide[key];
        }

        /// <summary>
        /// 選択時に属領路線を変えるための処理
        /// </summary>
        public IEnumerator OccupationRoutine(System.Action callback)
        {
            // Runs callback at once and ends without animating.
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// ルートの参加陣営を再チェックするためのメソッド
        /// </summary>
        IEnumerator PlayOccupationEffect(System.Action callback)
        {
            // Targets the normal look; when Transition already shows that sprite, only callback
            // runs.
            var bodySprite = bodySpriteBySide[GetCurrentBodySpriteKey()];
            var bodyMaterial = bodyMaterialBySide[GetCurrentBodySpriteKey()];
            var upperSprite = upperSpriteBySide[GetCurrentBodySpriteKey()];
            var upperMaterial = upperMaterialBySide[GetCurrentBodySpriteKey()];

            if (transitionBodyRenderer.sprite != bodySprite)
            {
                currentBodyRenderer.enabled = true;
                currentUpperRenderer.enabled = true;

                // アニメーション
                transitionBodyRenderer.sprite = bodySprite;
                transitionBodyRenderer.material = bodyMaterial;
                transitionBodyRenderer.enabled = true;
                transitionUpperRenderer.sprite = upperSprite;
                transitionUpperRenderer.material = upperMaterial;
                transitionUpperRenderer.enabled = true;

                UpdateColor(0.0f);

                bodyContentAnim.Play("RouteBodyActivate");
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            // アニメーション中は塗り具合に応じて色を塗る
            yield return null;
            while (bodyContentAnim.isPlaying)
            {
                var transitionTime = routeBodyController.ActiveRatio;
                UpdateColor(transitionTime);
                yield return null;
            }

            bodyContentAnim.Stop();

            currentBodyRenderer.sprite = bodySprite;
            currentBodyRenderer.material = bodyMaterial;
            transitionBodyRenderer.enabled = false;
            currentUpperRenderer.sprite = upperSprite;
            currentUpperRenderer.material = upperMaterial;
            transitionUpperRenderer.enabled = false;

            UpdateColor(0.0f);

            // コールバックの呼び出し
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// 始点領域から終点領域までのノード位置リストを取得する
        /// </summary>
        public List<Vector3> GetNodePositions(AreaController destinationAreaController)
        {
            // The list is a copy, so callers may change it without touching groundPoints.
            var retval = new List<Vector3>(groundPoints);

            // Any controller other than DestinationAreaController, including the source, gets the
            // points in reversed order.
            if (destinationAreaController != this.DestinationAreaController)
            {
                retval.Reverse();
            }

            return retval;
        }

        /// <summary>
        /// 現在位置から終点領域までのノード位置リストを取得する
        /// </summary>
        public List<Vector3> GetNodePositionsFromCurrentPosition(AreaController destinationAreaController, Vector3 currentPosition)
        {
            // Walks the points while each one is strictly closer to currentPosition than the
            // previous, then drops the closest point and all before it. Distances 5, 3, 4 give an
            // index of 2, so the list starts at the third point. If the distances keep falling to
            // the end, the index is pulled back so only the last point stays.
            var closestDistance = float.MaxValue;
            var closestIndex = 0;

            var positions = GetNodePositions(destinationAreaController);

            foreach (var position in positions)
            {
                var distance = Vector3.Distance(currentPosition, position);

                if (distance < closestDistance)
                {
                    closestDistance = distance;
                }
                else
                {
                    break;
                }

                ++closestIndex;
            }

            if (positions.Count <= closestIndex)
            {
                --closestIndex;
            }

            positions.RemoveRange(0, closestIndex);
            return positions;
        }

        public string StringifyConnectingAreas()
        {
            // Formats as "sourceID : destinationID" from the two areas' IDs.
            return string.Format("{0} : {1}", this.SourceAreaController.Area.ID, this.DestinationAreaController.Area.ID);
        }

        /// <summary>
        /// This nested enum hides UnityEngine.AnimationState inside the class;
        /// currentAnimationState uses the nested one.
        /// </summary>
        enum AnimationState
        {
            NotSelectable, // 選択不能
            Selectable, // 選択可能
            StoppingSelectable, // 選択可能状態を解除中
        }
    }
}
