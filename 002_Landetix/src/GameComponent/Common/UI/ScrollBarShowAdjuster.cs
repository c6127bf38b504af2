using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(UIScrollBar))]
	public class ScrollBarShowAdjuster : GameBehaviour {

		UIScrollBar scrollBar;
		
		[SerializeField]
		float scrollBarThreshold = 0.95f;
		
		// Use this for initialization
		void Start () {
			this.scrollBar = this.GetComponent<UIScrollBar>();
		}
		
		// Update is called once per frame
		void Update () {
			// Hides the scroll bar once it covers more than the threshold share of the track. It
			// is never shown again by this component.
			if (this.scrollBar.barSize > this.scrollBarThreshold) {
				this.scrollBar.gameObject.SetActive(false);
			}
		}
	}
}
