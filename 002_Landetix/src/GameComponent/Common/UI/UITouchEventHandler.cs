/*
 * Turns raw press and drag messages on this object into higher-level gestures: touch, release,
 * repeated touch while held, tap, long tap, drag, swipe, and drag over, out and end. A press
 * starts three coroutines that share four flags. One raises repeated touches, one raises a long
 * tap after a delay unless the press already became a drag or swipe, and one opens a short window
 * in which movement counts as a swipe. On release the coroutines stop, and a tap is raised only if
 * none of those flags were set. Each gesture goes to an inspector-set EventDelegate list and then
 * to the matching code-assigned Action.
 */
using UnityEngine;
using System;
using MiniJSON;
using System.Collections.Generic;
using System.Collections;
using Landetix;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// 指やマウスのイベントハンドラ
	/// タッチイベントと長押しの判別は揃ってる
	/// プレハブにスクリプトを貼るだけでOK
	/// </summary>
	public class UITouchEventHandler : GameBehaviour {

		/// <summary>
		/// The first repeat fires at once on press, and this is the wait before the second one;
		/// after that RepeatTouchInterval applies. A held press therefore repeats at 0, 0.4, 0.6,
		/// 0.8 seconds and so on.
		/// </summary>
		public const float RepeatTouchFirstInvenval = 0.4f;	//繰り返しタッチ判定秒(最初)
		public const float RepeatTouchInterval      = 0.2f;	//繰り返しタッチ判定秒(最初以降)
		/// <summary>
		/// Seconds after the press at which LongTap fires once, provided no drag or swipe has
		/// started by then.
		/// </summary>
		public const float LongTapTimeTheshold		= 0.5f;	//長押し判定秒
		/// <summary>
		/// Length of the window after a press during which movement is reported as a swipe instead
		/// of a drag.
		/// </summary>
		public const float SwipeTimeTheshold      	= 0.2f;	//スワイプ判定秒
		
		/// <summary>
		/// Code-side listeners. Each one is called after its matching EventDelegate list has run,
		/// and it gets the same parameter object.
		/// </summary>
		public System.Action<EventParameter>	OnTouchAction				= null;
		public System.Action<EventParameter>	OnReleaseAction				= null;
		public System.Action<EventParameter>	OnRepeatTouchAction			= null;
		public System.Action<EventParameter>	OnTapAction					= null;
		public System.Action<EventParameter>	OnLongTapAction				= null;
		public System.Action<EventParameter>	OnDragAction				= null;
		public System.Action<EventParameter>	OnSwipeAction				= null;
		public System.Action<EventParameter>	OnBeginSwipeAction			= null;
		public System.Action<EventParameter>	OnDragOverAction			= null;
		public System.Action<EventParameter>	OnDragOutAction				= null;
		public System.Action<EventParameter>	OnDragEndAction				= null;


		/// <summary>
		/// Inspector-side listeners. Before a list runs, AddParams gives each delegate's first
		/// parameter its own copy of the event parameter.
		/// </summary>
		public List<EventDelegate>	OnTouchEvent      	= new List<EventDelegate>();
		public List<EventDelegate>	OnReleaseEvent    	= new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate>	OnRepeatTouchEvent  = new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate>	OnTapEvent        	= new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate>	OnLongTapEvent      = new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate>	OnDragEvent         = new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate>	OnSwipeEvent        = new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate>	OnBeginSwipeEvent   = new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate>	OnDragOverEvent     = new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate>	OnDragOutEvent      = new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate>	OnDragEndEvent      = new List<EventDelegate>();
        
        /// <summary>
        /// Payload for every gesture: the object that raised it and, for drag and swipe, the
        /// movement delta passed in. For all other gestures the delta stays zero.
        /// </summary>
        public class EventParameter : UnityEngine.Object
        {
            public GameObject Instance;
            public Vector2 Drag;

            public EventParameter()
            {
                Instance = null;
                Drag = Vector2.zero;
            }
            public EventParameter(GameObject inInst)
            {
                Instance = inInst;
                Drag = Vector2.zero;
            }
            public EventParameter(GameObject inInst, Vector2 inDrag)
            {
                Instance = inInst;
                Drag = inDrag;
            }
			/// <summary>
			/// Gives each delegate in a list its own instance, so no two of them share one.
			/// </summary>
			public EventParameter Clone(){
				return new EventParameter() { Instance=Instance, Drag = Drag };
			}
        }


		/// <summary>
		/// Every raising method below works the same way: it builds a parameter, copies it into the
		/// delegate list, runs the list, and then calls the Action if one is set.
		/// </summary>
		void Touch()
		{
			EventParameter evParam = new EventParameter(gameObject);
			AddParams( OnTouchEvent , evParam );
            EventDelegate.Execute(OnTouchEvent);

			if(OnTouchAction != null){
				OnTouchAction(evParam);
			}
		}

		void Release()
		{
			EventParameter evParam = new EventParameter(gameObject);
			AddParams( OnReleaseEvent , evParam );
            EventDelegate.Execute(OnReleaseEvent);

			if(OnReleaseAction != null){
				OnReleaseAction(evParam);
			}
		}

		void RepeatTouch()
		{
			EventParameter evParam = new EventParameter(gameObject);
			AddParams( OnRepeatTouchEvent , evParam );
            EventDelegate.Execute(OnRepeatTouchEvent);

			if(OnRepeatTouchAction != null){
				OnRepeatTouchAction(evParam);
			}
		}

		void Tap()
		{
			EventParameter evParam = new EventParameter(gameObject);
			AddParams( OnTapEvent , evParam );
            EventDelegate.Execute(OnTapEvent);

			if(OnTapAction != null){
				OnTapAction(evParam);
			}
		}

		void LongTap()
		{
			EventParameter evParam = new EventParameter(gameObject);
			AddParams( OnLongTapEvent , evParam );
            EventDelegate.Execute(OnLongTapEvent);

			if(OnLongTapAction != null){
				OnLongTapAction(evParam);
			}
		}

		/// <summary>
		/// dist is the movement delta that OnDrag received, carried to listeners in
		/// EventParameter.Drag.
		/// </summary>
		void Drag(Vector2 dist)
		{
			EventParameter evParam = new EventParameter(gameObject,dist);
			AddParams( OnDragEvent , evParam );
            EventDelegate.Execute(OnDragEvent);

			if(OnDragAction != null){
				OnDragAction(evParam);
			}
		}

		void Swipe(Vector2 dist)
		{
			EventParameter evParam = new EventParameter(gameObject,dist);
			AddParams( OnSwipeEvent , evParam );
            EventDelegate.Execute(OnSwipeEvent);

			if(OnSwipeAction != null){
				OnSwipeAction(evParam);
			}
		}

		void BeginSwipe()
		{
			EventParameter evParam = new EventParameter( gameObject );
			AddParams( OnBeginSwipeEvent , evParam );
            EventDelegate.Execute(OnBeginSwipeEvent);

			if(OnBeginSwipeAction != null){
				OnBeginSwipeAction(evParam);
			}
			Debug.Log("BeginSwipe");
		}

		void DragOver()
		{
			EventParameter evParam = new EventParameter( gameObject );
			AddParams( OnDragOverEvent , evParam );
            EventDelegate.Execute(OnDragOverEvent);

			if(OnDragOverAction != null){
				OnDragOverAction(evParam);
			}
			Debug.Log("DragOver");
		}

		void DragOut()
		{
			EventParameter evParam = new EventParameter(gameObject);
			AddParams( OnDragOutEvent , evParam );
            EventDelegate.Execute(OnDragOutEvent);

			if(OnDragOutAction != null){
				OnDragOutAction(evParam);
			}
			Debug.Log("DragOut");
		}

		void DragEnd()
		{
			EventParameter evParam = new EventParameter(gameObject);
			AddParams( OnDragEndEvent , evParam );
            EventDelegate.Execute(OnDragEndEvent);

			if(OnDragEndAction != null){
				OnDragEndAction(evParam);
			}
			Debug.Log("DragEnd");
		}


		/// <summary>
		/// Receives true on press and false on release. On press, Touch is raised before the
		/// coroutines start, and RepeatTouchCoroutine raises its first RepeatTouch right away.
		/// Pressing and lifting after 0.3 s without moving gives Touch, RepeatTouch, Release, Tap.
		/// Holding for 0.6 s gives a LongTap at 0.5 s and no Tap.
		/// </summary>
		void OnPress( bool isDown )
		{
			if( isDown ){
				Touch();
				//繰り返しチェック用
				swipe       = false;
				isSwiped    = false;
				isDragged   = false;
				isLongTapped= false;
				
				// The coroutines are started by name so that the by-name StopCoroutine calls on
				// release can stop them.
				StartCoroutine("RepeatTouchCoroutine");
				StartCoroutine("LongTapCoroutine");
				StartCoroutine("SwipeCoroutine");
			}else{
				StopCoroutine("RepeatTouchCoroutine");
				StopCoroutine("LongTapCoroutine");
				StopCoroutine("SwipeCoroutine");
				// Release always comes before Tap, so listeners see the release first.
				Release();
				if(!isSwiped && !isDragged && !isLongTapped){
					Tap();
				}
			}
		}

		/// <summary>
		/// swipe is true only during the SwipeTimeTheshold window after a press. The other three
		/// record what the current press has turned into, and they decide whether Tap or LongTap
		/// may still fire.
		/// </summary>
		private bool 	swipe = false;
		private bool	isSwiped    = false;
		private bool	isDragged   = false;
		private bool	isLongTapped = false;

		/// <summary>
		/// After a long tap, movement is ignored for the rest of the press. Inside the swipe
		/// window, movement raises BeginSwipe once and then Swipe on every call. After the window
		/// closes, movement is reported as Drag even if a swipe has begun. A drag before 0.5 s sets
		/// isDragged, which cancels the pending LongTap.
		/// </summary>
		private void OnDrag( Vector2 dist )
		{
			if(isLongTapped)
				return;
			if( swipe ){
				if(!isSwiped){
					BeginSwipe();
					isSwiped = true;
				}
				Swipe(dist);
			}else{
				isDragged = true;
				Drag(dist);
			}
		}
		
		/// <summary>
		/// The dragged object is not passed on; listeners only receive this object.
		/// </summary>
		private void OnDragOver( GameObject draggedGO )
		{
			DragOver();
		}
		private void OnDragOut( GameObject draggedGO )
		{
			DragOut();
		}
		private void OnDragEnd()
		{
			DragEnd();
		}

		//繰り返しタップ判定メソッド
		private IEnumerator RepeatTouchCoroutine() {

			// Has no exit of its own and repeats until the release stops it.
			RepeatTouch();
			yield return new WaitForSeconds(RepeatTouchFirstInvenval);

			while ( true ) {
				RepeatTouch();
				yield return new WaitForSeconds(RepeatTouchInterval);
			}
		}

		//長押し判定メソッド
		private IEnumerator LongTapCoroutine() {

			// After the threshold it gives up if the press has already become a drag or swipe.
			// isLongTapped is set before LongTap is raised, which blocks later drags and the Tap
			// on release.
			yield return new WaitForSeconds(LongTapTimeTheshold);

			if(isSwiped || isDragged){
				yield break;
			}
			isLongTapped = true;
			LongTap();
		}

		//スワイプ判定
		private IEnumerator SwipeCoroutine() {
			// Opens the swipe window; a release stops this coroutine before 0.2 s passes, and the
			// next press sets the flag again.
			swipe = true;
			yield return new WaitForSeconds(SwipeTimeTheshold);
			swipe = false;
		}

		/// <summary>
		/// Only the first parameter of each delegate is replaced. Delegates with no parameters run
		/// unchanged, and a null list or parameter does nothing.
		/// </summary>
		private void AddParams(List<EventDelegate> evList , EventParameter inParam){
			if( evList == null || inParam == null )
				return;
			foreach(EventDelegate evDelegate in evList){
				if( evDelegate.parameters != null && evDelegate.parameters.Length > 0 ){
					evDelegate.parameters[0].obj = inParam.Clone();
				}
			}
		}
	}
}
