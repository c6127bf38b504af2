/*
 * Turns a scrollable grid into a paged view kept in step with a Pager control, where page N shows
 * grid index N-1. Input on this object is forwarded to the drag scroll view while a
 * FlickDeterminator measures the drag. On release, a fast flick close to an axis runs the
 * next-page or previous-page action chosen by nextPageDirection. A slower drag ends when
 * UICenterOnChildExtended settles, and OnDragFinished then reports the centered item to the pager.
 * Pager changes come back through OnPageChanged, which scrolls the grid and records currentPage
 * only when that scroll finishes.
 */
using UnityEngine;
using System;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(UICenterOnChildExtended))]
    public class UIScrollableGridPager : Landetix.GameBehaviour
    {
		/// <summary>
		/// Page 0 means no page yet and real pages start at 1, so after Reset the next page update
		/// scrolls the grid without playing the swipe sound.
		/// </summary>
		private const uint InvalidPageNumber = 0;

        [SerializeField]
        private UIScrollableGrid scrollableGrid;

        [SerializeField]
        private Pager pager;

        [SerializeField]
        private UIDragScrollView dragScrollView;

        private UIScrollView ScrollView { get { return dragScrollView != null ? dragScrollView.scrollView : null; } }

        /// <summary>
        /// Distance, in the scroll view's local units, at which Update treats a running SpringPanel
        /// as arrived and ends the drag early.
        /// </summary>
        [SerializeField]
        private float zeroMomentumThreshold = 20.0f;
        private SpringPanel AnimationSpringPanel
        {
            get
            {
                if (springPanelCache == null && ScrollView != null){
					springPanelCache = ScrollView.gameObject.GetComponent<SpringPanel>();
				}
                return springPanelCache;
            }
        }
        private iTween AnimationITween
        {
            get
            {
                if (itweenCache == null && ScrollView != null){
					itweenCache = ScrollView.gameObject.GetComponent<iTween>();
				}
                return itweenCache;
            }
        }
        private bool IsDragging
        {
            get
            {
                if (ScrollView != null && ScrollView.isDragging){
					return true;
				}
                if (AnimationSpringPanel != null && AnimationSpringPanel.enabled){
					return true;
				}
                if (AnimationITween != null && AnimationITween.enabled){
					return true;
				}
                return false;
            }
        }
        /// <summary>
        /// Minimum drag speed for a release to count as a flick; speed is the summed drag divided
        /// by the seconds since the press. A value of 0 turns flicks off, because OnPress then
        /// never creates a FlickDeterminator.
        /// </summary>
        [SerializeField]
        private uint flickDisplacementThreshold;
        /// <summary>
        /// A flick is accepted when its score (the cosine to the dominant axis) is at least 1 minus
        /// this value; for example, 0.1 requires a cosine of 0.9, about 26 degrees off the axis.
        /// </summary>
        [SerializeField]
        private float flickDirectionThreshold;

        /// <summary>
        /// Flick direction that advances one page; the opposite direction goes back one page and
        /// the two perpendicular directions do nothing.
        /// </summary>
        [SerializeField]
        private FlickDirection nextPageDirection;

        /// <summary>
        /// The 1-based page the grid last finished scrolling to; it is set in the ScrollToIndex
        /// completion callback, so it lags behind during the 0.1 s scroll.
        /// </summary>
        private uint currentPage;

        private System.Action<uint>[] actionList;
        private FlickDirection actionListDirection;

        /// <summary>
        /// Each grid content item is one page, so the last page number equals the content count.
        /// </summary>
        private uint MaxPageNumber { get { return (uint) scrollableGrid.Contents.Count; } }

        private FlickDeterminator flickDeterminator;

        private UICenterOnChildExtended centerOnChild = null;
		private bool ignorePageChangedEvent = false;
		private SpringPanel springPanelCache;
		private iTween itweenCache;

        /// <summary>
        /// Wires the event chains once: pager changes drive the grid, and center-on-child
        /// completion drives the pager. The center filter skips items whose widget alpha is 0.01 or
        /// lower, so invisible items are never picked as the centered page.
        /// </summary>
        void Start()
        {
            if (dragScrollView == null) {
                dragScrollView = GetComponentInItsOwnChildren<UIDragScrollView>( scrollableGrid.transform.parent.gameObject );
            }

            pager.ChangePage += OnPageChanged;

            UICenterOnChildExtended centerOnChild = GetComponent<UICenterOnChildExtended>();
            if( centerOnChild != null ) {
                this.centerOnChild = centerOnChild;
                centerOnChild.onFinished += OnDragFinished;
                centerOnChild.TargetFiliter = (obj) =>
                {
                       return obj.GetComponent<UIWidget>().alpha > 0.01f;
                };
            }

            // One slot per FlickDirection value, four in all; CreateActionList fills them.
            actionList = new System.Action<uint>[ (int)FlickDirection.MAX ];
            CreateActionList( nextPageDirection );
        }

        void OnDestroy()
        {
            if( centerOnChild != null ) {
                centerOnChild.onFinished -= OnDragFinished;
            }

            if( pager != null ) {
                pager.ChangePage -= OnPageChanged;
            }
        }

        /// <summary>
        /// Call after the grid contents change. It rebuilds the grid, starts the pager at page 1 of
        /// MaxPageNumber, and sets currentPage to the invalid value.
        /// </summary>
        public void Reset()
        {
            currentPage = InvalidPageNumber;
            scrollableGrid.UpdateContentsImmediately();
            scrollableGrid.ResetPosition();

            pager.Initialize( MaxPageNumber, 1);

            if( centerOnChild != null ) {
                centerOnChild.Recenter();
            }

            // Update DragScrollView
            BoxCollider collider = GetComponent<BoxCollider>();
            // Sizes this object's BoxCollider to cover the scroll view widget so presses over it
            // reach OnPress and OnDrag. With opposite corners (-100,-50) and (100,50), the center
            // is (0,0) and the size is (200,100); the center then shifts by the scroll view's
            // offset from the collider.
            if( collider != null && dragScrollView != null ) {
                GameObject scrollViewGO = dragScrollView.gameObject;
                UIWidget scrollViewWidget = scrollViewGO.gameObject.GetComponent<UIWidget>();
                Vector3 offset = scrollViewGO.transform.localPosition - collider.transform.localPosition;
                if( scrollViewWidget != null ) {
                    Vector3[] corners = scrollViewWidget.localCorners;
                    collider.center = Vector3.Lerp( corners[ 0 ], corners[ 2 ], 0.5f );
                    collider.size = corners[ 2 ] - corners[ 0 ];
                    collider.center += offset;
                }
            }
            // Drops any flick measurement still in progress, so a press made before the reset
            // cannot change the page.
            flickDeterminator = null;
			ignorePageChangedEvent = false;
        }
		
		void Update()
		{
            // When this object's SpringPanel is within zeroMomentumThreshold of its target,
            // momentum is zeroed and the drag-finished callback fires, without waiting for the
            // spring to settle fully.
            SpringPanel spanel = this.gameObject.GetComponent<SpringPanel>();
            if( ScrollView != null && spanel != null && spanel.enabled ) {
                Vector3 localPosition = ScrollView.gameObject.transform.localPosition;
                if( (localPosition - spanel.target).magnitude <= zeroMomentumThreshold ) {
                    ScrollView.currentMomentum = Vector3.zero;
                    ScrollView.onDragFinished();
                }
            }
        }

        public void OnPageChanged( uint page )
        {
            // True only inside UpdatePagerByIndex when the page is unchanged, so the pager echoing
            // a same-page update does not scroll the grid again.
            if( ignorePageChangedEvent ) {
                Debug.Log( string.Format( "Ignore event of PageChanged({0})", page ) );
            } else {
                UpdateScrollableGridByPage( page, false );
            }
        }

        public void OnDragFinished()
        {
            Debug.Log( "OnDragFinished" );
            GameObject target = centerOnChild.centeredObject;
            if( target == null ) { Debug.LogWarning( string.Format( "Illigal case: centeredObject is missing." ) ); return; }
            int index;
            if( scrollableGrid.GetIndexOfGameObject( target, out index ) ) {
                Debug.Log( string.Format( "UpdatePagerByIndex {0} {1}", target, index ) );
                UpdatePagerByIndex( index );
            } else {
                Debug.LogWarning( string.Format( "Illigal case: centeredObject[{0}] is not shown on scrollableGrid.", target ) );
            }
		}

        private void UpdateScrollableGridByPage( uint page, bool bForceUpdate = false )
        {
            // If the page is the same and the call is not forced, there is nothing to scroll.
            // Otherwise the swipe sound plays only for a real change away from a valid page.
            if( !bForceUpdate && currentPage == page ) {
                Debug.Log( string.Format( "Skip update page {0}.", page ) );
                return;
            } else {
				Debug.Log( string.Format( "OnPageChanged {0}", page ) );

                if( currentPage != InvalidPageNumber && currentPage != page ) {
                    TeldaRel.Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.Play( "CommonUISE", "Swipe" );
                }

                // Page N maps to grid index N-1; currentPage changes only after the 0.1 s tween
                // completes.
                scrollableGrid.ScrollToIndex( (int)page - 1, iTween.Hash( "time", 0.1f ), () => { currentPage = page; } );
            }
        }

        private void UpdatePagerByIndex( int index )
        {
            uint page = (uint)index + 1;

            // The flag is raised only around the pager call, so only a ChangePage fired
            // synchronously inside UpdateCurrentPage is ignored.
            ignorePageChangedEvent = (page == currentPage);
            pager.UpdateCurrentPage( (int)page );
            ignorePageChangedEvent = false;
        }

       

        /// <summary>
        /// Opposite directions differ by 2 (Top and Bottom, Left and Right), which CreateActionList
        /// relies on. MAX is the count and is also returned when no flick occurred.
        /// </summary>
        enum FlickDirection
        {
            Top = 0,
            Left = 1,
            Bottom = 2,
            Right = 3,
            MAX,
        }

        /// <summary>
        /// This component receives the input, so each press, drag and scroll is forwarded to the
        /// drag scroll view to keep normal scrolling. A press starts a measurement tagged with the
        /// current page; the release evaluates it and then discards it.
        /// </summary>
        private void OnPress( bool pressd )
        {
            if( dragScrollView != null ) {
                dragScrollView.SendMessage( "OnPress", pressd, SendMessageOptions.DontRequireReceiver );
            }

            if( pressd && flickDisplacementThreshold > 0 ) {
                flickDeterminator = new FlickDeterminator( currentPage, (float)flickDisplacementThreshold );
           
            } else if( flickDeterminator != null ) {
                FlickDirection direction;
                float flickAngleScore = 0.0f;
                if( flickDeterminator.IsFlicked(out direction, out flickAngleScore) ) {
                    // Approximately also admits a score equal to the limit within float error.
                    // Example: a delta of (300,20) over 0.2 s gives a speed of about 1503 and
                    // direction Right with score 0.998, which passes a 0.1 tolerance.
                    if( flickAngleScore > 1.0f - flickDirectionThreshold || Mathf.Approximately( flickAngleScore, 1.0f - flickDirectionThreshold ) ) {
                        Debug.Log( string.Format( "Flick Check {0} {1} ", direction, flickAngleScore ) );
                        PageChange( direction, flickDeterminator.pageNum );
                    }
				}
				
                flickDeterminator = null;
            }
        }
        private void OnDrag( Vector2 delta )
        {
            if( flickDeterminator != null ) { flickDeterminator.AddDragAmount( delta ); }
            if( dragScrollView != null ) {
                dragScrollView.SendMessage( "OnDrag", delta, SendMessageOptions.DontRequireReceiver );
            }
        }
        private void OnScroll( float delta )
        {
            if( dragScrollView != null ) {
                dragScrollView.SendMessage( "OnScroll", delta, SendMessageOptions.DontRequireReceiver );
            }
        }
        /// <summary>
        /// Fills every slot with a no-op, then places next at direction and previous at
        /// (direction+2) mod 4; for Right (3), previous lands at slot 1, Left. Both actions drop
        /// the flick if the page changed since the press, clamp to 1..MaxPageNumber, and hand the
        /// page to the pager rather than scrolling the grid directly.
        /// </summary>
        private void CreateActionList( FlickDirection direction )
        {
            System.Action<uint> btnRightFunc = ( page ) => {
                if (page != currentPage) { Debug.Log( string.Format("Flick is skipped on {0}, required {1}", currentPage, page) ); return; }
                uint pageToChange = page < MaxPageNumber ? page + 1 : MaxPageNumber;
                Debug.Log( "Page Change Next " + pageToChange );
                UpdatePagerByIndex((int)pageToChange - 1);
            };
            System.Action<uint> btnLeftFunc = ( page ) => {
                if (page != currentPage) { Debug.Log(string.Format("Flick is skipped on {0}, required {1}", currentPage, page)); return; }
                uint pageToChange = page > 1 ? page - 1 : 1;
                Debug.Log( "Page Change Prev " + pageToChange );
                UpdatePagerByIndex( (int)pageToChange - 1 );
            };
            for( int i = 0; i < actionList.Length; ++i ) {
                actionList[ i ] = (a) => { };
            }
            actionList[(int)direction] = btnRightFunc;
            actionList[((int)direction + 2) % (int)FlickDirection.MAX] = btnLeftFunc;

            actionListDirection = direction;
        }

        private void PageChange(FlickDirection direction, uint pageNum)
        {
            // Rebuilds the action table if nextPageDirection differs from the direction the table
            // was built for.
            if (nextPageDirection != actionListDirection) {
                CreateActionList(nextPageDirection);
            }

            actionList[(int)direction].Invoke( pageNum );
        }

        /// <summary>
        /// Measures one press: drag deltas are summed from press to release, and the total is
        /// judged against the elapsed time.
        /// </summary>
        private class FlickDeterminator
        {
            public readonly uint pageNum;
            private readonly float startTime;
            private readonly float flickThreshold;

            private Vector2 delta = new Vector2();

            public FlickDeterminator( uint page, float threshold )
            {
                pageNum = page;
                startTime = Time.time;
                flickThreshold = threshold;
            }

            public void AddDragAmount( Vector2 delta )
            {
                this.delta += delta;
            }
            public bool IsFlicked(out FlickDirection direction, out float score)
            {
                float magnitude = (delta * (1f / (Time.time-startTime))).magnitude;
                Debug.Log("Flick magnitude " + magnitude);
                if (flickThreshold <= magnitude) {
                    direction = GetFlickDirection( delta, out score );
                    return true;
                }
                direction = FlickDirection.MAX; score = 0f;
                return false;
            }
            /// <summary>
            /// Picks the dominant axis, with ties going to vertical. The score is the dot product
            /// with that axis, which is the cosine of the angle to it and lies between about 0.707
            /// and 1 for a nonzero delta.
            /// </summary>
            private FlickDirection GetFlickDirection( Vector2 delta, out float score )
            {
                Vector2 n = delta.normalized;
                if( Mathf.Abs( n.x ) > Mathf.Abs( n.y ) ) {
                    if( n.x < 0 ) {
                        score = Vector2.Dot( n, Vector2.left );
                        return FlickDirection.Left;
                    } else {
                        score = Vector2.Dot( n, Vector2.right );
                        return FlickDirection.Right;
                    }
                } else {
                    if( n.y > 0 ) {
                        score = Vector2.Dot( n, Vector2.up );
                        return FlickDirection.Top;
                    } else {
                        score = Vector2.Dot( n, Vector2.down );
                        return FlickDirection.Bottom;
                    }
                }
            }
        }
    }
}
