/*
 * Moves one aura pickup in two phases. BlowOff turns on physics and pushes the object outward and
 * upward. StartMove later makes the body kinematic and flies the object along a cubic Bezier curve
 * from its current position to a goal derived from a target object. The UpdatePosition coroutine
 * advances a normalized time with power-curve easing and rescales the trail. It then calls the
 * finish callback, deactivates the object and destroys it if asked. Awake records the trail widths
 * once, and later scaling multiplies those stored values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

using Landetix.Dao;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
	public class BattleDropAura : GameBehaviour
	{
		/// <summary>
		/// Also serves as the upper clamp for both easing exponents in UpdatePosition.
		/// </summary>
		private const float timeSpanLimit = 10.0f;		// 数値に理由はありません

		[SerializeField]
		private float timeSpan = 0.0f;						// 到達までにかける時間（上限以上の場合は、上限値扱い）
		[SerializeField]
		private float dropImpulse = 10.0f;					// 湧出時のインパルスの大きさ
		[SerializeField]
		private float targetOffset = 10.0f;				// ターゲットからのオフセット

		[SerializeField]
		private float pathMoveAccel = 1.0f;				// Pathを辿る業（乗数）
		[SerializeField]
		private float pathCurveWeight = 1.0f;			// 制御点の重み
		[SerializeField]
		private float pathCurveAngleDefalt = 120.0f;	// 制御点の角度の初期値
		[SerializeField]
		private bool pathCurveAngleRandom = false;	// 制御店の角度の方向がランダムか
		[SerializeField]
		private Vector3 scaleTo = new Vector3(1.0f, 1.0f, 1.0f);	// 目標スケール値
		[SerializeField]
		private float scaleAccel = 1.0f;				// 目標スケールへの到達に要する加速度
		[SerializeField]
		private TrailRenderer trailRenderer;

		private BezierCurve bezier = null;
		/// <summary>
		/// Base trail widths from Awake; ScaleTrailRendererWidth multiplies these, so repeated
		/// scaling does not compound.
		/// </summary>
		private float startTrailWidth = 0.0f;
		private float endTrailWidth = 0.0f;

		private void EnableTrailRenderer()
		{
			// When the config disables drop trails, nothing is enabled here; since BlowOff and
			// StartMove switch the trail off first, it stays off for the whole flight.
			if (BattleGraphicsConfig.Instance.Config.DisableDropTrail) return;
			
			if (trailRenderer != null)
			{
				trailRenderer.startWidth = startTrailWidth;
				trailRenderer.endWidth = endTrailWidth;
				trailRenderer.enabled = true;
			}
		}

		private void DisableTrailRenderer()
		{
			if (trailRenderer != null)
			{
				trailRenderer.enabled = false;
			}
		}

		private void ScaleTrailRendererWidth(float scale)
		{
			if (trailRenderer != null && trailRenderer.enabled)
			{
				trailRenderer.startWidth = startTrailWidth * scale;
				trailRenderer.endWidth = endTrailWidth * scale;
			}
		}

		private void StoreTrailWidth()
		{
			if (trailRenderer != null)
			{
				startTrailWidth = trailRenderer.startWidth;
				endTrailWidth = trailRenderer.endWidth;
			}
		}

		private void Awake()
		{
			StoreTrailWidth();
		}

		// 湧き出し
		public void BlowOff(Vector3 pos, Vector3 dir)
		{
			gameObject.transform.position = pos;
			BlowOff(dir);
		}

		public void BlowOff(Vector3 dir)
		{
			var rigidbody = GetComponent<Rigidbody>();

			if (rigidbody != null)
			{
				rigidbody.useGravity = true;
				rigidbody.isKinematic = false;

				// The vertical part is dropped, the rest normalized, and a random lift of 0.5..1
				// added. Example: dir (3,5,4) becomes (0.6,0,0.8), then with lift 0.75 normalizes
				// to (0.48,0.6,0.64), which is then scaled by dropImpulse. The tilt therefore lies
				// between about 27 and 45 degrees. A dir with no horizontal part normalizes to
				// zero, giving a straight-up push.
				dir.y = 0.0f;
				dir.Normalize();
				dir.y = UnityEngine.Random.Range(0.5f, 1.0f);

				rigidbody.AddForce(dir.normalized * dropImpulse);
			}
			
			DisableTrailRenderer();
		}

		/// <summary>
		/// Physics is switched off before the start position is read, so gravity cannot move the
		/// object once the path is fixed. A null inUICamera makes the goal sit targetOffset above
		/// the target.
		/// </summary>
		public void StartMove(GameObject targetGo, Camera inGameCamera, Camera inUICamera, Action<GameObject, BattleDropAura> finishCallBack, float delay = 0.0f, bool destroyOnFinish = false)
		{
			gameObject.SetActive(true);
			DisableTrailRenderer();
			
			DisableGravity();											// 重力を無効化

			var fromPos = gameObject.transform.position;
			var toPos = CalcGoalPosition3D(targetGo, inUICamera, inGameCamera);

			var angle = pathCurveAngleDefalt;
			if (pathCurveAngleRandom)
			{
				// Replaces the default angle, so the curve bends to either side of the path.
				angle = UnityEngine.Random.Range(-90.0f, 90.0f);
			}

			bezier = CalcPath(fromPos, toPos, inGameCamera, angle);

			StartCoroutine(UpdatePosition(targetGo, bezier, finishCallBack, delay, destroyOnFinish));
		}

		private IEnumerator UpdatePosition(GameObject targetGo, BezierCurve path, Action<GameObject, BattleDropAura> finishCallBack, float delay, bool destroyOnFinish)
		{
			// Nothing else happens until the end of the frame; any delay is counted after that.
			yield return new WaitForEndOfFrame();

			if (delay > 0.0f)
			{
				yield return BattleTapSpeedupUtil.WaitTime(delay);
			}

			EnableTrailRenderer();
			BattleSoundUtil.PlaySE("BattleSkillCommonSE", "AuraStartGather");
			
			var limittedTimeSpan = Mathf.Clamp(timeSpan, 0.01f, timeSpanLimit);	// なんとなくそれっぽい感じの上下限値
			var nowTime = 0.0f;

			bool isTapSpeedupped = false;
			
			while (true)
			{
				// Once the screen is pressed, the speedup stays on until this flight ends, even if
				// the press is released.
				if (!isTapSpeedupped && BattleTapSpeedupUtil.IsScreenPressed)
				{
					isTapSpeedupped = true;
				}
				
				var deltaTime = Time.deltaTime * (isTapSpeedupped ? BattleTapSpeedupUtil.TapSpeedupScale : 1.0f);
				nowTime += deltaTime;

				// t can pass 1 on the last frame; clamping posT puts the object at the curve
				// parameter 1 before the loop exits.
				var t = nowTime / limittedTimeSpan;

				// 座標計算
				var posT = Mathf.Pow(t, Mathf.Clamp(pathMoveAccel, 0.1f, timeSpanLimit));//  なんとなくそれっぽい感じの上下限値
				posT = Mathf.Clamp(posT, 0.0f, 1.0f);
				Vector3 pos = path.GetPointAtTime(posT);
				transform.position = pos;


				// スケール
				var scaleT = Mathf.Pow(t, Mathf.Clamp(scaleAccel, 0.1f, timeSpanLimit));
				scaleT = Mathf.Clamp(scaleT, 0.0f, 1.0f);

				// 実際に適用されている行列を使っているので、適用できていないと始まりので不正値と扱われてしまう事もある
				float scale = Mathf.Lerp(transform.localScale.x, scaleTo.x, scaleT);
				ScaleTrailRendererWidth(scale);

				if (t >= 1.0f)
				{
					break;
				}

				yield return null;
			}

			// The callback runs while the object is still active; the director returns the aura to
			// its pool there.
			if (finishCallBack != null)
			{
				finishCallBack(targetGo, this);
			}

			gameObject.SetActive(false);

			if (destroyOnFinish)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		
		/// <summary>
		/// With a UI camera, the target's position at z = targetOffset is mapped to viewport
		/// coordinates. That viewport depth is then reused in front of the game camera.
		/// </summary>
		private Vector3 CalcGoalPosition3D(GameObject targetUI, Camera cameraUI, Camera camera3D)
		{
			var goalUi = targetUI.transform.position;

			if (cameraUI != null)
			{
				goalUi.z = targetOffset;

				goalUi = cameraUI.WorldToViewportPoint(goalUi);
				goalUi = camera3D.ViewportToWorldPoint(goalUi);

				return goalUi;
			}
			else
			{
				goalUi += new Vector3(0.0f, targetOffset, 0.0f);
				return goalUi;	
			}
		}

		// FromからToへ向かって発生している制御点2つ、終点と始点を含めて4つのベジェ曲線を立てる
		private BezierCurve CalcPath(Vector3 fromPos, Vector3 toPos, Camera _inGameCamera, float pathAngle)
		{
			
			// Example: a path of (10,0,0) with camera right (1,0,0) gives camRightDir 10 and
			// weights of 5 × pathCurveWeight. The control points sit at 33% and 66% of the path,
			// pushed sideways along up rotated by -pathAngle around the path. A path pointing
			// straight toward or away from the camera gives zero weight and a straight line.
			Vector3 path = toPos - fromPos;

			// カメラから見て右側に制御点を立てる
			var rotateVec = Quaternion.AngleAxis(-pathAngle, path.normalized) * Vector3.up;

			var camRightDir = Mathf.Abs(Vector3.Dot(path, _inGameCamera.transform.right));

			var ctrl1Weight = camRightDir * 0.5f * pathCurveWeight;
			var ctrl2Weight = camRightDir * 0.5f * pathCurveWeight;

			// ベジェで軌跡を作成
			var ctrl1 = path * 0.33f + rotateVec * ctrl1Weight + fromPos;
			var ctrl2 = path * 0.66f + rotateVec * ctrl2Weight + fromPos;
			var bezier = new BezierCurve(fromPos, ctrl1, ctrl2, toPos);

			return bezier;
		}
		
		private void DisableGravity()
		{
			var rigidbody = GetComponent<Rigidbody>();
			
			if (rigidbody != null)
			{
				rigidbody.useGravity = false;
				rigidbody.isKinematic = true;
			}
		}
	}
}
