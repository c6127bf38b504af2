/*
 * Places a native web view over the screen area covered by this object's UIWidget and loads a URL
 * into it. It also shows and hides that view as this component is enabled and disabled.
 * InitWebView has to run first; until then the enable and disable hooks have no view to act on.
 */
using UnityEngine;
using BridaFen.WebViewPlus.Ui;

namespace Landetix.GameComponent.Common.UI
{
	public class UIWebView : GameBehaviour
	{
		public WebView WebView { get; private set; }

		private UIWidget background;

		public void InitWebView(string url, bool startVisible = true, bool showSpinner = true){
			background = GetComponent<UIWidget>();
			if(background == null){
				Debug.LogError("background widget not found");
				return;
			}

			Camera cam = background.anchorCamera;
			Vector3[] backgroundCorners = background.worldCorners;
			// worldCorners index 0 is the bottom-left corner and index 2 the top-right; both are
			// converted to whole screen pixels.
			int BoundLeft = Mathf.RoundToInt(cam.WorldToScreenPoint(backgroundCorners[0]).x);
			int BoundBottom = Mathf.RoundToInt(cam.WorldToScreenPoint(backgroundCorners[0]).y);
			int BoundRight = Mathf.RoundToInt(cam.WorldToScreenPoint(backgroundCorners[2]).x);
			int BoundTop = Mathf.RoundToInt(cam.WorldToScreenPoint(backgroundCorners[2]).y);

			WebView = new WebView( "WebView" );
			// Margins are measured inward from the left, top, right and bottom screen edges.
			// Screen y grows upward, so with a height of 1080 and a top edge at 900, the top
			// margin is 180.
			WebView.SetMargins( BoundLeft, Screen.height - BoundTop, Screen.width - BoundRight, BoundBottom );
			WebView.LoadUrl(url, startVisible, showSpinner);
		}

		void OnDisable(){
			if( WebView != null ){ WebView.SetVisible(false); }
		}

		void OnEnable(){
			if( WebView != null ){ WebView.SetVisible(true); }
		}
	}
}
