/*
 * Stretches this object's widget over its UI root and sizes its box collider to match, so the
 * collider covers the screen area.
 */
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class ModalMaskController : GameBehaviour
	{
		private BoxCollider maskCollider;
		
		/// <summary>
		/// Only works after Start, because Start is where maskCollider is assigned.
		/// </summary>
		public bool Enable {
			set {
				maskCollider.enabled = value;
			}
		}
		
		void Start()
		{
			UIRoot uiroot = GetComponentInParent<UIRoot>();
			Camera cam = uiroot.GetComponentInChildren<Camera>();
			// Height is the root's manual height scaled by the camera's orthographic size, and
			// width follows the aspect. For example, 720 × 1 × 16/9 gives a width of 1280.
			float height = uiroot.manualHeight * cam.orthographicSize;
			float width  = height * cam.aspect;
			UIWidget widget = GetComponent<UIWidget>();
			widget.SetRect(0, 0, width, height);
			widget.SetAnchor(uiroot.gameObject);
			widget.leftAnchor.Set(0, 0);
			widget.rightAnchor.Set(1, 0);
			widget.bottomAnchor.Set(0, 0);
			widget.topAnchor.Set(1, 0);
			maskCollider = GetComponent<BoxCollider>();
			maskCollider.size = widget.localSize;
		}
		
		void Update()
		{
		}
	}
}
