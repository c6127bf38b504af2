/*
 * Each frame fades a widget by its horizontal distance from a world point, measured in BasePoint's
 * local space, unless disabled.
 */
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller
{
	public class DeckUnitFadeController : GameBehaviour
	{
		public float FadeOutThreshold { get; set; }
		public Vector3 CenterWorldPosition { get; set; }
		public Transform BasePoint { get; set; }
		public bool IsDisabled { get; set; }

		private UIWidget uiWidget;

		private void Awake ()
		{
			uiWidget = GetComponent<UIWidget>();
			IsDisabled = false;
		}

		private void Update ()
		{
		    if (BasePoint != null && !IsDisabled)
		    {
		        var basePointRelativePosition = BasePoint.InverseTransformPoint(CenterWorldPosition);
                var contentsPosition = uiWidget.CalculateBounds(BasePoint).center;

		        var distance = Mathf.Abs(basePointRelativePosition.x - contentsPosition.x);

		        // With FadeOutThreshold 100, a distance of 30 gives 1 - 70/100 = 0.3; a distance
		        // of 100 or more gives 1, and 0 gives 0.
		        uiWidget.alpha = 1f - Mathf.Max(FadeOutThreshold - distance, 0) / FadeOutThreshold;
		    } else if (IsDisabled) { //disabled
		        uiWidget.alpha = 1f;
		    }
		}
	}
}
