/*
 * Moves this object by however far its widget's rectangle, padded by a margin, extends past the
 * rectangle of its UIPanel, which keeps the widget inside that panel. Four flags choose which
 * Unity callbacks run the check; by default only LateUpdate does. ExecuteInEditMode makes those
 * callbacks run in the editor as well, so the adjustment shows while editing. The widget and panel
 * are looked up once and then cached.
 */
using UnityEngine;
using Landetix;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(UIWidget))]
    [ExecuteInEditMode]
	public class UIWidgetWithinScreen : GameBehaviour
	{
        UIWidget uiWidgetCache = null;
        UIWidget uiWidget {
            get {
                if (uiWidgetCache == null)
                    uiWidgetCache = gameObject.GetComponent<UIWidget>();
                return uiWidgetCache;
            }
        }
        
        UIPanel uiPanelCache = null;
        /// <summary>
        /// Uses the widget's own panel and falls back to searching from this transform. If neither
        /// finds one, the null result is stored and the lookup runs again on the next call.
        /// </summary>
        UIPanel uiPanel {
            get {
                if ( uiPanelCache == null ) {
                    UIPanel panel = uiWidget.panel;
                    if ( panel == null )
                        panel = UIPanel.Find( gameObject.transform, true, gameObject.layer );
                        
                    uiPanelCache = panel;
                }
                
                return uiPanelCache;
            }
        }
        
        [SerializeField]
        public float marginWidth;
        [SerializeField]
        public float marginHeight;
        
        [SerializeField]
        public bool doOnAwake;
        [SerializeField]
        public bool doOnStart;
        [SerializeField]
        public bool doOnUpate;
        [SerializeField]
        public bool doOnLateUpate = true;
        
        public void DoWithin()
        {
            // The margins are in panel units, so they are scaled by the panel's lossy scale to
            // match the world-space corners below.
            float marginX = marginWidth * uiPanel.transform.lossyScale.x;
            float marginY = marginHeight * uiPanel.transform.lossyScale.y;
            
            // worldCorners index 1 is the top-left corner and index 3 the bottom-right.
            Vector3 topLeft = uiPanel.worldCorners[1];
            Vector3 bottomRight = uiPanel.worldCorners[3];
            Vector3 targetTopLeft = uiWidget.worldCorners[1];
            Vector3 targetBottomRight = uiWidget.worldCorners[3];
            
            Vector3 transition = Vector3.zero;
            
            // The left edge is checked first, and the right edge only if the left fits, so a
            // widget wider than the panel lines up with the left edge. Example: panel left at -1,
            // widget left at -1.2, margin 0.1 gives transition.x = -1 - (-1.3) = 0.3.
            if (targetTopLeft.x - marginX < topLeft.x)
                transition.x = topLeft.x - (targetTopLeft.x - marginX);
            else if (targetBottomRight.x + marginX > bottomRight.x)
                transition.x = bottomRight.x - (targetBottomRight.x + marginX);
            
            // World y grows upward, so the top edge has to stay below the panel's top. For a
            // widget taller than the panel, the top edge wins.
            if (targetTopLeft.y + marginY > topLeft.y)
                transition.y = topLeft.y - (targetTopLeft.y + marginY);
            else if (targetBottomRight.y - marginY < bottomRight.y)
                transition.y = bottomRight.y - (targetBottomRight.y - marginY);
                
            gameObject.transform.position += transition;
        }
        
        void Awake()
        {
            if (doOnAwake)
                DoWithin();
        }
        void Start()
        {
            if (doOnStart)
                DoWithin();
        }
        
        void Update()
        {
            if (doOnUpate)
                DoWithin();
        }
        void LateUpdate()
        {
            if (doOnLateUpate)
                DoWithin();
        }
	}
}
