/*
 * Routes NGUI press and drag events on this object through a small state machine that tells taps,
 * long taps, swipes and drags apart, forwards swipes to a parent UIScrollView and reports the rest
 * to components on the same object by SendMessage. OnPress and OnDrag hand input to the current
 * state, which only records a requested next state. LateUpdate applies that request, so every
 * event and Update in a frame runs against one state. Start must run first: it builds the states
 * from the inspector thresholds and finds the scroll view and snapper among the parents. While a
 * press is held, the back key is guarded under a fixed key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// NGUIのUIDragScrollViewの代替クラス。
	/// </summary>
	[AddComponentMenu("NGUI/Interaction/Multiple Event Drag Scroll View")]
	public class UIMultipleEventDragScrollView : GameBehaviour
	{
		#region PublicMember
		/// <summary>
		/// スクロールさせたいスクロールビュー
		/// </summary>
		public UIScrollView scrollView;

		/// <summary>
		/// スクロールに付けられたスナップスクリプト
		/// </summary>
		public UIScrollViewSnapper uiScrollViewSnapper;

		#endregion

		#region ImportantSetting
		/// <summary>
		/// スワイプ判定のしきい値
		/// </summary>
		[SerializeField]
		public float swipeDisplacementThreshold = 1.0f;

		/// <summary>
		/// 慣性移動させるためのしきい値
		/// </summary>
		[SerializeField]
		public float flickDisplacementThreshold = 250.0f;

		/// <summary>
		/// ドラッグ開始時のしきい値
		/// </summary>
		[SerializeField]
		public float dragDisplacementThreshold = 2.0f;

		#endregion

		#region フィールド
		/// <summary>
		/// mScroll mirrors scrollView after each lookup; mAutoFind is true when scrollView came
		/// from, or matches, the parent search, so it may be looked up again after each release;
		/// mStarted keeps OnEnable from searching before Start.
		/// </summary>
		private UIScrollView mScroll;
		private bool mAutoFind = false;
		private bool mStarted = false;

		/// <summary>
		/// ドラッグの再開を可能にするか
		/// </summary>
		[SerializeField]
		public bool isHoldDragStartEnabled;

		/// <summary>
		/// 長押し押し後のドラッグを可能にするか
		/// </summary>
		[SerializeField]
		public bool isDragAfterLongTapEnabled;
		
		/// <summary>
		/// 現在のステート
		/// </summary>
		private StateBase currentState;

		/// <summary>
		/// ドラッグ中に静止状態判定されるしきい値
		/// </summary>
		[SerializeField]
		public float dragHoldDisplacementThreshold = 2.0f;
		
		/// <summary>
		/// ドラッグ中に静止状態判定される時間のしきい値
		/// </summary>
		[SerializeField]
		public float dragHoldDelta = 0.1f;
		
		/// <summary>
		/// 長押し判定のしきい値
		/// </summary>
		[SerializeField]
		public float longTapThreshold = 1.15f;

		/// <summary>
		/// ドラッグによるイベントを動かすかどうかのフラグ
		/// </summary>
		[SerializeField]
		public bool isDragEnabled = true;
		
		/// <summary>
		/// ステートマップ
		/// </summary>
		private IDictionary<byte, StateBase> stateMap;

		#endregion

		/// <summary>
		/// BackKey無効対象を表すKey
		/// </summary>
		private static readonly string backKeyGuard = "UIMultipleEventDragScrollView.BackKey";

		private void OnEnable ()
		{
			// On re-enable the parent search is repeated only after Start, and only when the
			// reference was auto-found or is gone, so a manually assigned scroll view is kept.
			if (!mStarted) return;
			
			if (mAutoFind || mScroll == null)
			{
				FindScrollView();
			}
		}
		
		private void Start ()
		{
			InitializeState();
			
			mStarted = true;
			FindScrollView();
		}

		private void Update()
		{
			// currentState stays null until Start calls InitializeState, so per-frame state work
			// is skipped until then.
			if (currentState == null)
			{
				return;
			}
			
			currentState.Update();
		}

		private void LateUpdate()
		{
			// Transitions are applied here, once per frame; ChangeState calls ExitState, which
			// clears the request so it is not applied twice.
			if (currentState.GetNextState().HasValue)
			{
				ChangeState(currentState.GetNextState().Value);
			}
		}
		
		/// <summary>
		/// タッチの押下状態をステートに伝達する
		/// </summary>
		/// <param name="pressed"></param>
		private void OnPress(bool pressed)
		{
			// If the auto-found reference was replaced from outside, it is adopted and
			// auto-finding stops, so the lookup after release does not overwrite it.
			if (mAutoFind && mScroll != scrollView)
			{
				mScroll = scrollView;
				mAutoFind = false;
			}
			
			if (!enabled || !NGUITools.GetActive(this.gameObject))
			{
				return;
			}

			var isWithin = false;

			// isWithin is true only when the last raycast hit this object's own collider;
			// Determining uses it to report a tap only for a release over this object.
			if (UICamera.lastHit.collider != null && UICamera.lastHit.collider.gameObject == this.gameObject)
			{
				isWithin = true;
			}
			
			if (pressed)
			{
				// The guard is added on press and removed on release under the same key; the
				// contains check avoids removing a guard that Determining already released after a
				// long tap.
				TouchGuardManager.GuardBackKey(backKeyGuard);
			}
			else
			{
				if (TouchGuardManager.ContainsBackKeyKey(backKeyGuard))
				{
					TouchGuardManager.UnguardBackKey(backKeyGuard);
				}
			}

			// This runs before the flick is read, so on release the state is still Swiping (the
			// change to Idle waits for LateUpdate) and its last flick reaches the snapper; other
			// states give null.
			currentState.OnPress(pressed, isWithin);

			if (uiScrollViewSnapper != null)
			{
				uiScrollViewSnapper.SetFlick(currentState.GetFlick());
			}

			if (scrollView != null)
			{
				scrollView.Press(pressed);
			}

			// After a release, auto-found references are looked up again from the parents, so
			// moving this object under another scroll view takes effect by the next press.
			if (!pressed && mAutoFind)
			{
				scrollView = NGUITools.FindInParents<UIScrollView>(transform);
				mScroll = scrollView;
				uiScrollViewSnapper = NGUITools.FindInParents<UIScrollViewSnapper>(transform);
			}
		}

		/// <summary>
		/// ドラッグ量をステートに伝達する
		/// </summary>
		/// <param name="delta"></param>
		private void OnDrag(Vector2 delta)
		{
			if (!enabled || !NGUITools.GetActive(this.gameObject))
			{
				return;
			}
			
			currentState.OnDrag(delta);
		}

		#region 内部メソッド群

		/// <summary>
		/// スクロールビルを探し、フィールドに設定する
		/// </summary>
		private void FindScrollView ()
		{
			// A manually assigned scrollView that differs from the parent's is kept and mAutoFind
			// is not changed, but the snapper is always replaced by the parent search result,
			// which may be null.
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(transform);

			if (scrollView == null)
			{
				scrollView = sv;
				mAutoFind = true;
			}
			else if (scrollView == sv)
			{
				mAutoFind = true;
			}

			mScroll = scrollView;
			
			uiScrollViewSnapper = NGUITools.FindInParents<UIScrollViewSnapper>(transform);
		}

		/// <summary>
		/// ステートを初期化する
		/// </summary>
		private void InitializeState()
		{
			// Thresholds and flags are copied into the state objects once, here; changing the
			// public fields after Start does not change detection.
			stateMap = new Dictionary<byte, StateBase>();

			stateMap[(byte)State.Idle] = new Idle();

			var determining = new Determining(swipeDisplacementThreshold,
			                                  dragDisplacementThreshold,
			                                  dragHoldDisplacementThreshold,
			                                  dragHoldDelta,
			                                  longTapThreshold,
			                                  isDragEnabled,
			                                  isHoldDragStartEnabled,
			                                  isDragAfterLongTapEnabled);

			determining.Tapped += delegate
			{
				// Tapイベントを発生させる
				gameObject.SendMessage("OnTap", SendMessageOptions.DontRequireReceiver);
			};

			// A long tap is reported only while this object is still NGUI's selected object; the
			// scroll view's press is released first so it stops following the finger.
			determining.LongTapped += () =>
			{
				// 自身が選択中のオブジェクトでない場合、リターン
				if ((UICamera.selectedObject == null) || (UICamera.selectedObject.GetInstanceID() != gameObject.GetInstanceID()))
				{
					return;
				}
				if (scrollView != null)
				{
					scrollView.Press(false);
				}

				gameObject.SendMessage("OnLongTap", SendMessageOptions.DontRequireReceiver);
			};

			stateMap[(byte)State.Determining] = determining;

			var swiping = new Swiping(flickDisplacementThreshold);
			// Swiping raises Drag for every drag event it receives, so OnBeginSwipe is sent on
			// each swipe movement, not only the first.
			swiping.Drag += delegate
			{
				// SwipeBeginイベントを発生させる
				gameObject.SendMessage("OnBeginSwipe", SendMessageOptions.DontRequireReceiver);

				// ドラッグ
				if (scrollView != null)
				{
					scrollView.Drag();
				}
			};
			
			stateMap[(byte)State.Swiping] = swiping;

			var dragging = new Dragging();
			dragging.Drag += delegate (Vector2 delta)
			{
				// Draggingイベントを発生させる
				this.gameObject.SendMessage("OnDragging", delta, SendMessageOptions.DontRequireReceiver);
			};

			dragging.DragStarted += delegate
			{
				// DragStartedイベントを発生させる
				this.gameObject.SendMessage("OnDragStarted", SendMessageOptions.DontRequireReceiver);
			};

			stateMap[(byte)State.Dragging] = dragging;

			// デフォルトステートをアイドルステートとする
			ChangeState(State.Idle);
		}

		/// <summary>
		/// 指定したステートに遷移する
		/// </summary>
		private void ChangeState(State state)
		{
			// Each of the four enum values is registered in InitializeState, so this only throws
			// for a value cast from outside the enum.
			if (!stateMap.ContainsKey((byte)state))
			{
				throw new ArgumentOutOfRangeException("state: " + state + " is not found!" );
			}
			
			if (currentState != null)
			{
				currentState.ExitState();
			}

			currentState = stateMap[(byte)state];
			currentState.EnterState();
		}

		/// <summary>
		/// ステートの基礎となる抽象ステート
		/// </summary>
		private abstract class StateBase
		{
			/// <summary>
			/// Null means stay in this state; set by OnPress, OnDrag or Update and cleared by
			/// ExitState, so a stale request never carries into the next visit of a reused state
			/// instance.
			/// </summary>
			protected State? nextState;

			public abstract void OnPress(bool isPressed, bool isWithin);
			
			public abstract void OnDrag(Vector2 delta);

			public virtual void Update()
			{
			}

			public virtual void EnterState()
			{
			}

			public virtual void ExitState()
			{
				nextState = null;
			}

			public virtual Vector2? GetFlick()
			{
				return null;
			}

			public State? GetNextState()
			{
				return nextState;
			}
		}

		/// <summary>
		/// 待機ステート
		/// </summary>
		private class Idle : StateBase
		{
			public override void OnPress(bool pressed, bool isWithin)
			{
				// Only a press leaves Idle; drags and releases are ignored here.
				if(pressed) {
					// 押下が可能という事で、判定ステートへ遷移させる。
					nextState = State.Determining;
				}
			}

			public override void OnDrag(Vector2 delta)
			{
			}

			public override void EnterState()
			{
			}
		}

		/// <summary>
		/// 判定ステート。スワイプかドラッグか、それ以外かを判定する
		/// </summary>
		private class Determining : StateBase
		{
			/// <summary>
			/// ドラッグ再開を可能にするか
			/// </summary>
			private bool isHoldDragStartEnabled;
			
			/// <summary>
			/// 長押し後のドラッグを可能にするか
			/// </summary>
			private bool isDragAfterLongTapEnabled;

			/// <summary>
			/// ドラッグイベントを発生可能かのフラグ
			/// </summary>
			private bool isDragEnabled;
			
			/// <summary>
			/// タッチ判定が始まった時刻（細かい単位）
			/// </summary>
			private float startTime;

			/// <summary>
			/// 静止状態かどうか判定をとる
			/// </summary>
			private bool dragHeld = false;

			/// <summary>
			/// 静止状態かどうかを判定するための補助ベクトル
			/// </summary>
			private Vector2 touchDisplacement = Vector2.zero;
			
			/// <summary>
			/// スワイプ状態かどうかを判定するためのしきい値
			/// </summary>
			private float swipeDisplacementThreshold = 50.0f;
			
			/// <summary>
			/// ドラッグ状態かどうかを判定するためのしきい値
			/// </summary>
			private float dragDisplacementThreshold = 2.0f;
			
			/// <summary>
			/// 静止状態かどうかを判定するためのしきい値
			/// </summary>
			private float dragHoldDisplacementThreshold = 5.0f;
			
			/// <summary>
			/// 静止状態かどうかを判定するための時間のしきい値
			/// </summary>
			private float dragHoldDelta = 0.1f;
			
			/// <summary>
			/// 長押し判定のしきい値
			/// </summary>
			private float longTapThreshold = 1.0f;
			
			/// <summary>
			/// 長押しイベント処理済かを判定するフラグ
			/// </summary>
			private bool isLongTapFired = false;
			
			/// <summary>
			/// タップイベント処理済かを判定するフラグ
			/// </summary>
			private bool isTapFired = false;
			
			public event Action Tapped = delegate {};
			
			public event Action LongTapped = delegate {};

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public Determining(float swipeDisplacementThreshold,
			                   float dragDisplacementThreshold,
			                   float dragHoldDisplacementThreshold,
			                   float dragHoldDelta,
			                   float longTapThreshold,
			                   bool isDragEnabled,
			                   bool isHoldDragStartEnabled,
			                   bool isDragAfterLongTapEnabled)
			{
				this.swipeDisplacementThreshold = swipeDisplacementThreshold;
				this.dragDisplacementThreshold = dragDisplacementThreshold;
				this.dragHoldDisplacementThreshold = dragHoldDisplacementThreshold;
				this.dragHoldDelta = dragHoldDelta;
				this.longTapThreshold = longTapThreshold;
				this.isDragEnabled = isDragEnabled;
				this.isHoldDragStartEnabled = isHoldDragStartEnabled;
				this.isDragAfterLongTapEnabled = isDragAfterLongTapEnabled;
			}

			public override void OnPress(bool pressed, bool isWithin)
			{
				// A release over this object counts as a tap unless a long tap already fired; any
				// release, inside or outside, returns to Idle.
				if (!pressed &&
				     isWithin && !isLongTapFired) {
					// タップイベントを実行し、次のステートへ
					Tapped();
					isTapFired = true;
				}

				if( !pressed ) {
					nextState = State.Idle;
				}
			}
			
			/// <summary>
			/// Displacement adds up over the whole press since EnterState. With dragging disabled
			/// any movement starts a swipe. Otherwise, after a hold, moving at least
			/// dragDisplacementThreshold starts a drag; failing that, average speed, total
			/// displacement divided by seconds since the press, decides a swipe: with the default
			/// threshold 1.0, 3 units after 0.5 s gives 6 per second, so Swiping.
			/// </summary>
			public override void OnDrag(Vector2 delta)
			{
				// ドラッグ量を補助ベクトルに足す
				touchDisplacement += delta;

				// ドラッグが不可能ならスワイプステートへ
				if (!isDragEnabled)
				{
					nextState = State.Swiping;
					return;
				}


				// 静止状態の後にしきい値以上動いていたならドラッグする
				if (dragHeld && dragDisplacementThreshold <= touchDisplacement.magnitude)
				{
					// ドラッグステートへ
					nextState = State.Dragging;
				}

				else if (swipeDisplacementThreshold <= (touchDisplacement.magnitude * (1 / (Time.realtimeSinceStartup - startTime))))
				{
					// スワイプステートへ
					nextState = State.Swiping;
				}
			}
			
			public override void Update()
			{
				// A second finger cancels detection and returns to Idle.
				if (2 <= UICamera.touchCount)
				{
					nextState = State.Idle;
					return;
				}

				// 入力に無限の時間がかかったり、それによってズレが再現なく補正されていくことはないので、
				// Time.deltaTimeを使わない方針とする（端末によって実行周期がズレるため）

				// 規定時間以上経過、かつ静止状態（累積ドラッグ量がしきい値以下）であった
				if ((dragHoldDelta <= (Time.realtimeSinceStartup - startTime)) && touchDisplacement.magnitude <= dragHoldDisplacementThreshold)
				{
					// 静止状態
					dragHeld = true;
					
					// With hold-start enabled, a held finger enters Dragging at once without
					// further movement; otherwise dragHeld only lets OnDrag pick Dragging later.
					if (isDragEnabled && isHoldDragStartEnabled)
					{
						// ドラッグステートへ
						nextState = State.Dragging;
						return;
					}
				}

				// タップせずに規定時間以上押し続けた場合がLongTapの本当のタイミング
				// Tapが発生した場合はLongTapを終了させる
				if ((longTapThreshold <= (Time.realtimeSinceStartup - startTime))
				    && !isLongTapFired && !isTapFired)
				{
					LongTapped();
					isLongTapFired = true;
					
					// When dragging after a long tap is not allowed, detection returns to Idle and
					// the back-key guard is released now instead of at finger lift.
					if (!isDragEnabled || !isDragAfterLongTapEnabled)
					{
						nextState = State.Idle;
						
						if (TouchGuardManager.ContainsBackKeyKey(backKeyGuard))
						{
							TouchGuardManager.UnguardBackKey(backKeyGuard);
						}
						
						return;
					}
				}
			}

			public override void EnterState()
			{
				// The Determining instance is reused for every press, so all per-press values are
				// reset here; realtimeSinceStartup is not affected by Time.timeScale.
				startTime = Time.realtimeSinceStartup;

				touchDisplacement = Vector2.zero;
				dragHeld = false;
				isTapFired = false;
				isLongTapFired = false;
			}
		}
		
		/// <summary>
		/// スワイプステート
		/// </summary>
		private class Swiping : StateBase
		{
			/// <summary>
			/// 閾値を超えた場合にセットされるドラッグ量ベクトル
			/// </summary>
			private Vector2? flick;
			
			/// <summary>
			/// スワイプとしてイベントを処理するドラッグ量のしきい値
			/// </summary>
			private float flickDisplacementThreshold;
			
			public event Action<Vector2> Drag = delegate {};

			public Swiping(float flickDisplacementThreshold)
			{
				this.flickDisplacementThreshold = flickDisplacementThreshold;
			}
			
			public override void OnPress(bool pressed, bool isWithin)
			{
				if (!pressed) {
					nextState = State.Idle;
				}
			}

			public override void OnDrag(Vector2 delta)
			{
				// ２回以上の同時タッチの場合、アイドルステートに戻る
				if (2 <= UICamera.touchCount)
				{
					nextState = State.Idle;
					return;
				}

				// ドラッグ量が慣性移動が発生するほど大きければフリックと認定
				if (flickDisplacementThreshold <= (delta * (1 / Time.deltaTime)).magnitude)
				{
					// A flick is this frame's delta when its speed, delta divided by
					// Time.deltaTime, reaches the threshold: 5 units in a 0.016 s frame is 312.5
					// per second, above the default 250. Every drag event overwrites it, so only
					// the last one before release counts.
					flick = delta;
				}
				else
				{
					flick = null;
				}

				// 慣性移動を含めてのスクロールを実行
				Drag(delta);
			}
			
			public override Vector2? GetFlick()
			{
				return flick;
			}

			 
			public override void EnterState()
			{
				// Cleared on entry so a flick from an earlier swipe is never reported.
				flick = null;
			}
		}

		/// <summary>
		/// ドラッグステート
		/// </summary>
		private class Dragging : StateBase
		{
			public event Action<Vector2> Drag = delegate {};

			public event Action DragStarted = delegate {};

			public Dragging()
			{
			}
			
			public override void OnPress(bool pressed, bool isWithin)
			{
				if (!pressed) {
					nextState = State.Idle;
				}
			}

			public override void OnDrag(Vector2 delta)
			{
				// ２回以上の同時タッチの場合、アイドルステートに戻る
				if (2 <= UICamera.touchCount)
				{
					nextState = State.Idle;
					return;
				}

				Drag(delta);
			}

			public override void EnterState()
			{
				// DragStarted is sent on every entry to Dragging, whether reached by holding or by
				// holding then moving.
				DragStarted();
			}
		}

		/// <summary>
		/// ステート一覧判定enum
		/// </summary>
		private enum State : byte
		{
			/// <summary>
			/// Values start at 1 and are used as byte keys of stateMap.
			/// </summary>
			Idle = 1,
			Determining = 2,
			Swiping = 3,
			Dragging = 4,
		}

		#endregion
	}
}
