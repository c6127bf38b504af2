using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Landetix.GameComponent.WarField.Model.Algorithm;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Graph;

using IRoute = Landetix.GameComponent.NPCWarField.Model.IRoute;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// Controller of Route
	/// </summary>
	public class RouteController : MonoBehaviour
	{
		#region for Animation
		
		private GameObject bodyObject;
		private Animation bodyContentAnim;
		
		// Object of the active route
		private SpriteRenderer currentBodyRenderer;
		private SpriteRenderer currentUpperRenderer;
		// Object of the previous route which is under outline effect
		private SpriteRenderer transitionBodyRenderer;
		private SpriteRenderer transitionUpperRenderer;
		
		private Dictionary<uint, Sprite> bodySpriteBySide;
		private Dictionary<uint, Material> bodyMaterialBySide;
		private Dictionary<uint, Sprite> upperSpriteBySide;
		private Dictionary<uint, Material> upperMaterialBySide;
		
		private Sprite activeBodySprite;
		private Material activeBodyMaterial;
		private Sprite activeUpperSprite;
		private Material activeUpperMaterial;
		private WarFieldController warFieldController;
		private RouteBodyController routeBodyController;
		
		// ボディのテクスチャの元絵ID
		private uint currentBodySpriteKey;
		
		// ステージの時間経過による色変化の際の合成色
		private Color currentBodyColorMult;
		private Color transitionBodyColorMult;
		private Color currentUpperColorMult;
		private Color transitionUpperColorMult;
		private AnimationState currentAnimationState;
		/// <summary>
		/// ドラッグ時設置予定ルートのラインレンダラ生成のために利用
		/// </summary>
		private List<Vector3> groundPoints;
		
		#endregion
		
		/// <summary>
		/// Gets the starting point of selected route
		/// </summary>
		public AreaController SourceAreaController { get; private set; }
		
		/// <summary>
		/// Gets the destination of selected route
		/// </summary>
		public AreaController DestinationAreaController { get; private set; }
		
		/// <summary>
		/// Gets the reference of IRoute on the Logic server
		/// </summary>
		public IRoute Route { get; private set; }
		
		/// <summary>
		/// Gets approximation of the route length
		/// </summary>
		/// <value>
		/// The length of the approx.
		/// </value>
		public float ApproxLength { get; private set; }
		
		#region MonoBehaviour member methods
		
		void Start ()
		{
		}
		
		void Update ()
		{
		}
		
		/// <summary>
		/// OnDestroy is called when the MonoBehaviour will be destroyed.
		/// </summary>
		void OnDestroy()
		{
			// bodyObject is a separate object handed in by Initialize, so it is destroyed along
			// with this controller. The check covers a controller that was never initialized.
			if (bodyObject != null) {
				// unbind reference
				routeBodyController = null;
				
				// destroy plane object for curved body
				Destroy(bodyObject);
			}
		}
		
		#endregion
		
		
		#region Basic initialize method
		
		/// <summary>
		/// Initialize RouteController.
		/// </summary>
		/// <param name="route">
		/// Reference of the Route on the logic server
		/// </param>
		public void Initialize(AreaController sourceAreaController, AreaController destinationAreaController, IRoute route, GameObject bodyObject, WarFieldController warFieldController)
		{
			this.Route = route;
			this.bodyObject = bodyObject;
			this.warFieldController = warFieldController;
			this.SourceAreaController = sourceAreaController;
			this.DestinationAreaController = destinationAreaController;
			
			// 子のインスタンスを保持
			currentBodyRenderer = bodyObject.transform.FindChild("Current/Body").GetComponent<SpriteRenderer>();
			currentUpperRenderer = bodyObject.transform.FindChild("Current/Upper").GetComponent<SpriteRenderer>();
			transitionBodyRenderer = bodyObject.transform.FindChild("Transition/Body").GetComponent<SpriteRenderer>();
			transitionUpperRenderer = bodyObject.transform.FindChild("Transition/Upper").GetComponent<SpriteRenderer>();
			
			// All four renderers stay hidden until Appear or one of the selectable or capture
			// effects turns them on.
			currentBodyRenderer.enabled = false;
			currentUpperRenderer.enabled = false;
			transitionBodyRenderer.enabled = false;
			transitionUpperRenderer.enabled = false;
			
			// 幕によらず共通の設定(色変化などにより動的に変形する可能性がある)
			bodySpriteBySide = new Dictionary<uint, Sprite>();
			bodyMaterialBySide = new Dictionary<uint, Material>();
			upperSpriteBySide = new Dictionary<uint, Sprite>();
			upperMaterialBySide = new Dictionary<uint, Material>();
			
			// Masked shader について Unity Editor 上でのインポートミスを回避するためにコードから直接インポートすることにした
			Shader shader = Shader.Find ("Landetix/WarField/MaskedSprite");
			// Keys 0 to 2 each get their own Material instance. Setting textures or colours on one
			// key's material then does not reach the others.
			for (uint i = 0; i <= 2; i++) {
				// 注意: Unity's material across multiple objects
				// 今は使わないけど type が Sliced になった時のために AreaType 毎にテクスチャを分割しておく
				Material material = new Material (shader);
				Texture2D texture = Resources.Load<Texture2D>("Textures/WarField/Graph/Route0");
				Texture2D mask = Resources.Load<Texture2D>("Textures/WarField/Graph/Route0_mask");
				Rect rect = new Rect(0.0f, 0.0f, texture.width, texture.height);
				Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100.0f);
				material.SetTexture("_MainTex", texture);
				material.SetTexture("_MaskTex", mask);
				bodySpriteBySide.Add(i, sprite);
				bodyMaterialBySide.Add(i, material);
			}
			for (uint i = 0; i <= 2; i++) {
				// もし、 RouteUpper が Sliced ならば、 Material は Body と別で良い (输送路取扱い区域によって変わるため)
				Material material = new Material (shader);
				Texture2D texture = Resources.Load<Texture2D>("Textures/WarField/Graph/RouteUpper0");
				Texture2D mask = Resources.Load<Texture2D>("Textures/WarField/Graph/RouteUpper0_mask");
				Rect rect = new Rect(0.0f, 0.0f, texture.width, texture.height);
				Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100.0f);
				material.SetTexture("_MainTex", texture);
				material.SetTexture("_MaskTex", mask);
				upperSpriteBySide.Add (i, sprite);
				upperMaterialBySide.Add (i, material);
			}
			// The active pair uses key 1. UpdateBodySprite always uses key 0 from
			// GetCurrentBodySpriteKey, so the highlighted and normal looks stay separate material
			// objects.
			activeBodySprite = bodySpriteBySide[(uint)1];
			activeBodyMaterial = bodyMaterialBySide[(uint)1];
			activeUpperSprite = upperSpriteBySide[(uint)1];
			activeUpperMaterial = upperMaterialBySide[(uint)1];
			UpdateBodySprite(currentBodyRenderer, currentUpperRenderer);
			
			routeBodyController = bodyObject.GetComponent<RouteBodyController>();
			
			bodyContentAnim = bodyObject.GetComponent<Animation>();
			// With WrapMode.Once, isPlaying turns false at the end of each clip. The while loops
			// in the coroutines depend on this to finish.
			bodyContentAnim.wrapMode = WrapMode.Once;
			
			currentBodyColorMult = new Color(1, 1, 1, 1);
			transitionBodyColorMult = new Color(1, 1, 1, 1);
			
			currentUpperColorMult = new Color(1, 1, 1, 1);
			transitionUpperColorMult = new Color(1, 1, 1, 1);
			
			// Starts as NotSelectable so the first ShowSelectable call runs the full activate
			// animation, and a HideSelectable before any ShowSelectable returns at once.
			currentAnimationState = AnimationState.NotSelectable;
			
			// 曲線位置情報を計算する
			UpdatePosition();
			
			// 輸送路の色依存処理 (タイプで切り分けても良いが面倒なので区域確保の有無によるものとする)
			if (DestinationAreaController.Area.CurrentOwnerSide == WarFieldSide.User && SourceAreaController.Area.CurrentOwnerSide == WarFieldSide.Enemy &&
				DestinationAreaController.Area.AreaType == 1) {
				currentBodyColorMult = new Color(1, 0, 0, 1);
				transitionBodyColorMult = new Color(1, 0, 0, 1);
			} else if (SourceAreaController.Area.CurrentOwnerSide == WarFieldSide.User  && DestinationAreaController.Area.CurrentOwnerSide == WarFieldSide.Enemy) {
				currentBodyColorMult = new Color(1, 0, 0, 1);
				transitionBodyColorMult = new Color(1, 0, 0, 1);
			} else if (SourceAreaController.Area.CurrentOwnerSide == WarFieldSide.Enemy  && DestinationAreaController.Area.CurrentOwnerSide == WarFieldSide.Enemy) {
				currentBodyColorMult = new Color(1, 0, 0, 1);
				transitionBodyColorMult = new Color(1, 0, 0, 1);
			} else if (SourceAreaController.Area.CurrentOwnerSide == WarFieldSide.User  && DestinationAreaController.Area.CurrentOwnerSide == WarFieldSide.User) {
				currentBodyColorMult = new Color(1, 1, 1, 1);
				transitionBodyColorMult = new Color(1, 1, 1, 1);
			}
			
		} // End of Initialize
		
		public void UpdatePosition()
		{
			// 作成した IRoute(Logic server 側 replica) から rendering cache を作成する
			IRoute worldRoute = Route;
			WarFieldController warFieldController = this.warFieldController;
			GameObject bodyObject = this.bodyObject;
			
			float y = bodyObject.transform.parent.position.y;
			
			int edgeNum = worldRoute.Edges.Count;
			
			// unity server で利用する座標(レンダリング用)のキャッシュを行うやつ
			Dictionary<Node, Vector3> nodePositions = new Dictionary<Node, Vector3>();
			Dictionary<Edge, Vector3> controlPoints = new Dictionary<Edge, Vector3>();
			List<Vector3> groundPoints = new List<Vector3>();
			
			// 曲線区分の総計で利用する
			float totalLength = 0;
			bool isFixedCurving = false;
			
			// Each edge adds its start node and, if curved, its interior curve samples. The edge's
			// end node is added as the next edge's start, or after the loop for the last edge. So
			// groundPoints runs from the route's first node to its EndNode with no repeated
			// corners.
			for (int i = 0; i < edgeNum; i++) {
				
				Edge edge = worldRoute.Edges[i];
				
				Vector3 startPos = warFieldController.GetWorldPositionOfStageUV(
					                        new Vector2(edge.StartNode.Position.x, edge.StartNode.Position.y));
				startPos.y = y;
				// Dictionary.Add throws if the same node starts two edges, so a route may visit
				// each node only once.
				nodePositions.Add(edge.StartNode, startPos);
				
				// A straight edge is measured from the previous ground point to its start, so
				// the length of the edge before it is counted here rather than where that edge
				// was read, whichever kind this edge is; a curve before it has already counted
				// its own length.
				if (!isFixedCurving && groundPoints.Count > 0) {
					totalLength += Vector3.Distance(groundPoints[groundPoints.Count - 1], startPos);
				}
				
				if (edge.ControlPoint == null) {
					// Records whether the edge seen last was curved. After the loop this tells
					// whether the final leg to EndNode still has to be measured as a straight
					// line.
					isFixedCurving = false;
					groundPoints.Add(startPos);
				} else {
					isFixedCurving = true;
					Vector3 endPos = warFieldController.GetWorldPositionOfStageUV(
						                        new Vector2(edge.EndNode.Position.x, edge.EndNode.Position.y));
					endPos.y = y;
					// Curve
					Vector3 ctTemp = warFieldController.GetWorldPositionOfStageUV(
						                        new Vector2(edge.ControlPoint.X, edge.ControlPoint.Z));
					ctTemp.y = y;
					controlPoints.Add(edge, ctTemp);
					
					// 大まかな長さ計算
					float cordLength = Vector3.Distance(startPos, endPos);
					// 0.1 は rough に弦の長さ 10cm 毎を(10等分と等価)表す
					int divNum = Mathf.CeilToInt(cordLength / 0.1f);
					QuadraticBezierCurve qbc =
											new QuadraticBezierCurve(startPos, endPos, ctTemp, divNum);
					
					// Adds curve indices 0 to divNum - 2, that is divNum - 1 points. With divNum 4
					// that is points 0, 1, 2. The end point is left to the following node so it is
					// not added twice. With divNum 1 no point is added.
					for (int p = 0, psize = divNum - 1; p < psize; p++) {
						Vector3 point = qbc.GetPointOfIndex(p);
						groundPoints.Add(point);
					}
					
					// 詳細な長さ計算
					float length = qbc.GetLength(0.25f); // 25cm 毎分割
					totalLength += length;
				}

			} // End of edge loop
			
			
			Vector3 startBoardPos = warFieldController.GetWorldPositionOfStageUV(
					                        new Vector2(worldRoute.EndNode.Position.x, worldRoute.EndNode.Position.y));
			startBoardPos.y = y;
			nodePositions.Add(worldRoute.EndNode, startBoardPos);
			
			groundPoints.Add(startBoardPos);
			
			// If the last edge was curved, its length already covers the way to EndNode. Only a
			// straight last edge needs the gap between the last two ground points. That needs at
			// least two points, which holds when the route has at least one edge.
			if (!isFixedCurving) {
				totalLength += Vector3.Distance(groundPoints[groundPoints.Count - 2], groundPoints[groundPoints.Count - 1]);
			}
			
			// Sum of straight distances between corners plus each curve's sampled length. It is
			// approximate because of the 0.25 sampling.
			this.ApproxLength = totalLength;
			
			// unity のみで利用するデータ
			List<Vector3> drawGroundPoints = new List<Vector3>();
			// Point is a struct copy, so zeroing y changes only the copy stored for drawing and
			// unit waypoints. groundPoints keeps the stage height used just below.
			groundPoints.ForEach(delegate (Vector3 point) {
				point.y = 0;
				drawGroundPoints.Add(point);
			});
			this.groundPoints = drawGroundPoints;
			
			Vector3 routeStartPos = groundPoints[0];
			Vector3 routeEndPos = startBoardPos;
			
			// plane object の rotation は y 見上げ前提のため
			// load route
			Vector3 routeFrom2To1 = routeEndPos - routeStartPos;
			routeFrom2To1.y = 0;
			routeFrom2To1.Normalize();
			// calc rotation of unity's z axis to edge vector
			Quaternion q1 = Quaternion.FromToRotation (Vector3.right, routeFrom2To1);
			Quaternion q2 = q1 * Quaternion.FromToRotation (currentBodyRenderer.transform.forward, Vector3.up);
			// 更に z 軸が真上向き状態のオブジェクトに鉛直下方向からの陰かける形
			float eulerY = q2.eulerAngles.y;
				
			float frontScale1x = 0.85f;
			float frontScale2x = 0.75f;
			float backScale1x = 0.9f;
			float backScale2x = 0.9f;
			
			// 正式リリース盤では円領域な上に形状位置にマージンを設定する予定があるので length は固定で設定してよい
			// length2 は頂点 -> 側面中央のベクトルの長さだが、これは正方 enclosure な時の 45 度での側面中点になっている
			// losange で無い場合を想定して(回転が 45 の整数倍であれば良いと思うので)、ここで eulerY のみ使う
			float length1 = warFieldController.DiagonalSizeOfArea * Mathf.Cos(45f * Mathf.Deg2Rad) * 0.5f;
			float edgeLength1x = frontScale1x;
			float edgeLength2x = frontScale2x;
			float length2 = length1;
			float edgeLength3x = frontScale1x;
			float edgeLength4x = frontScale2x;
			float length3 = length1;
			
			// For an area whose type is not 0, the route is cut back to the edge of a square
			// rotated by the route angle. Dividing by cos((eulerY mod 90) − 45) gives the full
			// length1 at 45 degrees. At 0 or 90 degrees it gives length1 / 0.7071, so 0.707
			// becomes 1.0.
			if (SourceAreaController.Area.AreaType != 0) {
				edgeLength1x = backScale1x;
				edgeLength2x = backScale2x;
				length2 = length1 / Mathf.Cos(Mathf.Deg2Rad * ((eulerY % 90) - 45));
			}
			if (DestinationAreaController.Area.AreaType != 0) {
				edgeLength3x = backScale1x;
				edgeLength4x = backScale2x;
				length3 = length1 / Mathf.Cos(Mathf.Deg2Rad * ((eulerY % 90) - 45));
			}
			
			// load 座標を作成する
			Vector3 loadStart1 = routeStartPos + edgeLength1x * length2 * routeFrom2To1;
			Vector3 loadStart2 = routeStartPos + edgeLength2x * length2 * routeFrom2To1;
			Vector3 loadEnd1 = routeEndPos - edgeLength3x * length3 * routeFrom2To1;
			Vector3 loadEnd2 = routeEndPos - edgeLength4x * length3 * routeFrom2To1;
			
			Vector3 midPos1 = (loadStart1 + loadEnd1) / 2;
			Vector3 midPos2 = (loadStart2 + loadEnd2) / 2;
			
			// このままだと、 body の中点に Object の transform が存在しない(左端から始まっている)上、 plane の box collider で正しく判定する事が出来ない
			// なので、 trasform の位置を中点に移動し、 vertex 頂点位置の修正を行う
			// mid vector を追加するついでに、レンダリング時に scale を変更し、長さを調整する
			float scaleX1 = (loadEnd1 - loadStart1).magnitude / currentBodyRenderer.bounds.size.x;
			float scaleX2 = (loadEnd2 - loadStart2).magnitude / currentUpperRenderer.bounds.size.x;
			
			// Moving the transform to the span's midpoint centres the sprite there, since the
			// sprites pivot at (0.5, 0.5). That keeps the body's collider over the drawn route.
			bodyObject.transform.position = midPos1;
			currentBodyRenderer.gameObject.transform.position = midPos1;
			currentBodyRenderer.gameObject.transform.localScale = new Vector3(scaleX1, 1, 0.1f);
			currentBodyRenderer.gameObject.transform.rotation = q2;
			transitionBodyRenderer.gameObject.transform.position = midPos1;
			transitionBodyRenderer.gameObject.transform.localScale = new Vector3(scaleX1, 1, 0.1f);
			transitionBodyRenderer.gameObject.transform.rotation = q2;
			
			currentUpperRenderer.gameObject.transform.position = midPos2;
			currentUpperRenderer.gameObject.transform.localScale = new Vector3(scaleX2, 1, 0.1f);
			currentUpperRenderer.gameObject.transform.rotation = q2;
			transitionUpperRenderer.gameObject.transform.position = midPos2;
			transitionUpperRenderer.gameObject.transform.localScale = new Vector3(scaleX2, 1, 0.1f);
			transitionUpperRenderer.gameObject.transform.rotation = q2;
			
		}
		
		#endregion
		
		#region Animation
		
		/// <summary>
		/// 経路が出現する時のアニメーション
		/// </summary>
		/// <param name='callback'>Callback.</param>
		public IEnumerator Appear(Action callback)
		{
			// PositionAnanimation Bodyの再生範囲だと、アクティブなレンダラが生成時から存在してしまうので無効化しておく
			currentBodyRenderer.enabled = false;
			currentUpperRenderer.enabled = false;
			UpdateBodySprite(transitionBodyRenderer, transitionUpperRenderer);
			transitionBodyRenderer.enabled = true;
			transitionUpperRenderer.enabled = true;
			UpdateColor(0.0f);
			bodyContentAnim.Play("RouteBodyActivate");
			
			// Waits one frame so the animation has sampled once before ActiveRatio is read.
			// Reading it in the same frame as Play could give the value left from the previous
			// run.
			yield return null; // ensure routeBodyController.ActiveRatio is initialized
			
			float transitionRate = 0;
			while (bodyContentAnim.isPlaying) {
				// [0 ~ 1] 始点で 0, 終点で 1
				transitionRate = routeBodyController.ActiveRatio;
				
				UpdateColor(transitionRate);
					
				yield return null;
			} // End of while
			
			// outline material の update も行うかもしれないので、 transition active を明示的に切り替えるに変更
			currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
			currentBodyRenderer.material = transitionBodyRenderer.material;
			currentBodyRenderer.enabled = true;
			currentUpperRenderer.sprite = transitionUpperRenderer.sprite;
			currentUpperRenderer.material = transitionUpperRenderer.material;
			currentUpperRenderer.enabled = true;
			transitionBodyRenderer.enabled = false;
			transitionUpperRenderer.enabled = false;
			
			// 明示的に一応
			UpdateColor(0.0f);
			
			bodyContentAnim.Stop();
			
			if (callback != null) {
				callback();
			}
			
		} // End of Appear
		
		/// <summary>
		/// 選択可能状態の表示を行う
		/// </summary>
		public void ShowSelectable()
		{
			// outline だけ流れる animation を無限に行う
			StartCoroutine(PlaySelectableLoop());
		}
		
		public void HideSelectable()
		{
			// Body だけ反転状爆の animation　を 1 回行った後に currentBody 状態に戻す
			StartCoroutine(PlayStopSelectable());
		}
		
		private IEnumerator PlaySelectableLoop()
		{
			// This loop runs until HideSelectable moves the state away from Selectable. Each pass
			// replays the activate animation, or, if already Selectable, waits for the running
			// clip first.
			while (true) {
				AnimationState lastState = currentAnimationState;
				switch (lastState)
				{
				case AnimationState.NotSelectable:
					break;
				case AnimationState.Selectable:
					while (bodyContentAnim.isPlaying) {
						yield return null;
					}
					break;
				case AnimationState.StoppingSelectable:
					break;
				}
				
				// 上でこれらの listen の listen が終わらないと外に出てこれない: 外に出たら lastState を基に分岐
				if (lastState != AnimationState.Selectable) {
					// transition 側の更新のみ行うため、メッシュレンダラが隠れないように先に表示しておく
					currentBodyRenderer.enabled = true;
					currentUpperRenderer.enabled = true;
					
					// overlaying 側の renderer の状態を交点での状態に状態変更する
					transitionBodyRenderer.sprite = activeBodySprite;
					transitionBodyRenderer.material = activeBodyMaterial;
					transitionBodyRenderer.enabled = true;
					transitionUpperRenderer.sprite = activeUpperSprite;
					transitionUpperRenderer.material = activeUpperMaterial;
					transitionUpperRenderer.enabled = true;
					
					
					UpdateColor(0.0f);
					
					bodyContentAnim.Play("RouteBodyActivate");
				}
				
				// この状態にして、上で抜けなかったならば二重に再生された場合と判断できる
				currentAnimationState = AnimationState.Selectable;
				
				yield return null; // ensure routeBodyController.ActiveRatio is initialized
				
				while (bodyContentAnim.isPlaying && currentAnimationState == AnimationState.Selectable) {
					// [0 ~ 1] 始点で 0, 終点で 1
					float transitionRate = routeBodyController.ActiveRatio;
					
					UpdateColor(transitionRate);
					
					yield return null;
				} // End of while playing loop
				
				// outside of while playing loop
				// outline material の update も行うかもしれないので、 transition active を明示的に切り替えるに変更
				if (currentAnimationState != AnimationState.Selectable) {
					yield break; // rendering 中に状態が変更されて至るケース
				}
				
				// last state が Selectable でなければ、 transition 側の状態を current 側に反映する
				if (lastState != AnimationState.Selectable) {
					currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
					currentBodyRenderer.material = transitionBodyRenderer.material;
					transitionBodyRenderer.enabled = false;
					currentUpperRenderer.sprite = transitionUpperRenderer.sprite;
					currentUpperRenderer.material = transitionUpperRenderer.material;
					transitionUpperRenderer.enabled = false;
					
					// 明示的に一応
					UpdateColor(0.0f);
				}
				
			} // End of while main loop
		} // End of PlaySelectableLoop
		
		private IEnumerator PlayStopSelectable()
		{
			switch (currentAnimationState)
			{
			case AnimationState.NotSelectable:
				// You shouldn't call this method again
				yield break;
			case AnimationState.Selectable:
				// 通常の状態から、 outline material の update を行うサイクル(コルーチン)を呼び出す
				
				// 先に一旦 state 種別を切り替え、 loop を集結させる
				currentAnimationState = AnimationState.StoppingSelectable;
				
				// overlaying 側の renderer の状態を交点での状態に状態変更する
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
				
				yield return null; // ensure routeBodyController.ActiveRatio is initialized
				
				break;
			case AnimationState.StoppingSelectable:
				// 既にコルーチンで状態 outline の update が行われているからもう呼び出さない
				yield break;
			}
			
			while (bodyContentAnim.isPlaying) {
				
				// Any state change during the fade, such as a new ShowSelectable, abandons this
				// fade without the final swap.
				if (currentAnimationState != AnimationState.StoppingSelectable) {
					yield break; // rendering 中に状態が変更されて至るケース
				}
				
				// [0 ~ 1] 始点で 0, 終点で 1
				float transitionRate = routeBodyController.ActiveRatio;
				
				UpdateColor(transitionRate);
					
				yield return null;
			} // End of while
			
			// outline material の update も行うかもしれないので、 transition active を明示的に切り替えるに変更
			bodyContentAnim.Stop();
			
			currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
			currentBodyRenderer.material = transitionBodyRenderer.material;
			transitionBodyRenderer.enabled = false;
			currentUpperRenderer.sprite = transitionUpperRenderer.sprite;
			currentUpperRenderer.material = transitionUpperRenderer.material;
			transitionUpperRenderer.enabled = false;
			
			// 明示的に一応
			UpdateColor(0.0f);
			
			// ここでようやく通常状態になる
			currentAnimationState = AnimationState.NotSelectable;
			
			
		} // End of coroutine PlayStopSelectable
		
		/// <summary>
		/// 経路の出現と消滅の transition rate に基づく色の計算と反映を行う
		/// </summary>
		/// <param name='transitionRate'>
		/// Transition rate.
		/// </param>
		public void UpdateColor(float transitionRate)
		{
			// Cross-fade between the two layers. For example, a rate of 0.3 gives current alpha
			// 0.7 and transition alpha 0.3. A rate of 0 shows only the current layer, and 1 shows
			// only the transition layer.
			currentBodyColorMult.a = 1 - transitionRate;
			transitionBodyColorMult.a = transitionRate;
			currentUpperColorMult.a = 1 - transitionRate;
			transitionUpperColorMult.a = transitionRate;
			
			// 概ね片方のレンダラのみの透明度を更新するが、 animation 的に両方同じ値にも成りうるため、個別に分岐を行っておく
			// (期待しない)再生状態時のパフォーマンスアップ対策も兼ねて期待値の分岐と一緒にしない
			if (currentBodyRenderer.enabled) {
				currentBodyRenderer.color = currentBodyColorMult;
				currentUpperRenderer.color = currentUpperColorMult;
			}
			
			if (transitionBodyRenderer.enabled) {
				transitionBodyRenderer.color = transitionBodyColorMult;
				transitionUpperRenderer.color = transitionUpperColorMult;
			}
		} // End of UpdateColor
		
		private uint GetCurrentBodySpriteKey()
		{
			return 0;
		}
		
		private void UpdateBodySprite(SpriteRenderer bodyRenderer, SpriteRenderer upperRenderer)
		{
			uint displaySpriteKey = GetCurrentBodySpriteKey();
			bodyRenderer.sprite = bodySpriteBySide[displaySpriteKey];
			bodyRenderer.material = bodyMaterialBySide[displaySpriteKey];
			upperRenderer.sprite = upperSpriteBySide[displaySpriteKey];
			upperRenderer.material = upperMaterialBySide[displaySpriteKey];
		} // End of UpdateBodySprite
		
		#endregion
		
		/// <summary>
		/// Plays the effect shown when the route is occupied
		/// </summary>
		public void OccupationRoutine(Action callback)
		{
			StartCoroutine(PlayOccupationEffect(callback));
		}
		
		private IEnumerator PlayOccupationEffect(Action callback)
		{
			// Only the body multipliers are reset to white. The upper multipliers keep their
			// earlier RGB.
			currentBodyColorMult = Color.white;
			transitionBodyColorMult = Color.white;
			
			// overlaying 側の renderer の状態を交点での状態に状態変更する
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
			
			yield return null; // ensure routeBodyController.ActiveRatio is initialized
			
			while (bodyContentAnim.isPlaying) {
				// [0 ~ 1] 始点で 0, 終点で 1
				float transitionRate = routeBodyController.ActiveRatio;
				
				UpdateColor(transitionRate);
					
				yield return null;
			} // End of while
			
			// outline material の update も行うかもしれないので、 transition active を明示的に切り替えるに変更
			bodyContentAnim.Stop();
			
			currentBodyRenderer.sprite = transitionBodyRenderer.sprite;
			currentBodyRenderer.material = transitionBodyRenderer.material;
			transitionBodyRenderer.enabled = false;
			currentUpperRenderer.sprite = transitionUpperRenderer.sprite;
			currentUpperRenderer.material = transitionUpperRenderer.material;
			transitionUpperRenderer.enabled = false;
			
			// 明示的に一応
			UpdateColor(0.0f);
			
			if (callback != null) {
				callback();
			}
			
		} // End of PlayOccupationEffect
		
		/// <summary>
		/// Gets the last node positions which include first route source and last corner
		/// </summary>
		/// <returns>
		/// The node positions.
		/// </returns>
		/// <param name='destinationAreaController'>
		/// Destination area controller.
		/// </param>
		public List<Vector3> GetNodePositions(AreaController destinationAreaController) {
			// Returns a new list, so reversing it or having a caller trim it leaves the stored
			// waypoints unchanged. Any destination other than DestinationAreaController is treated
			// as the source end and gets the reversed order.
			List<Vector3> points = new List<Vector3> (this.groundPoints);
			if (destinationAreaController != this.DestinationAreaController) {
				points.Reverse();
			}
			return points;
		}
		
		/// <summary>
		/// Gets the remained node positions.
		/// </summary>
		/// <returns>
		/// The node positions from current position.
		/// </returns>
		/// <param name='destinationAreaController'>
		/// Destination area controller.
		/// </param>
		public List<Vector3> GetNodePositionsFromCurrentPosition(AreaController destinationAreaController, Vector3 currentPosition) {
			float minDistance = float.MaxValue;
			int minIndex = 0;
			List<Vector3> nodePositions = GetNodePositions(destinationAreaController);
			// Walks from the start while the distance keeps falling and stops at the first point
			// that is not nearer. For example, distances 5, 3, 4 stop with minIndex 2.
			foreach(Vector3 position in nodePositions) {
				float distance = Vector3.Distance (currentPosition, position);
				if (distance < minDistance) {
					minDistance = distance;
				} else {
					break;
				}
				minIndex++;
			}
			// Deleting nearest node already passed
			if (nodePositions.Count <= minIndex) {
				minIndex--;
			}
			// Spliting nodes before nearest point
			nodePositions.RemoveRange(0, minIndex);
			return nodePositions;
		}
		
		/// <summary>指定の経路で繋がっている区域名を文字列化する</summary>
		/// <returns>連結する区域名を文字列化したもの</returns>
		public string StringifyConnectingAreas()
		{
			return string.Format("{0} : {1}", SourceAreaController.Area.ID, DestinationAreaController.Area.ID);
		}
		
		#region Utility Type
		
		private enum AnimationState {
			NotSelectable,
			Selectable,
			StoppingSelectable
		}
		#endregion
	} // End of RouteController
}
