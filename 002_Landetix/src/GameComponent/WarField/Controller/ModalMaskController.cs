/*
 * Makes this object a screen-sized input mask. In Start it sizes its UIWidget from the UIRoot's
 * manual height and camera, anchors all four edges to the UIRoot, and fits the BoxCollider to the
 * widget. The Enable setter switches that collider, so it can be used only after Start has
 * assigned it.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
	/// <summary>
	/// モーダルマスクを管理するコンポーネント。
	/// </summary>
	public class ModalMaskController : GameBehaviour
	{
		/// <summary>
		/// マスクのコライダー。
		/// </summary>
		private BoxCollider maskCollider;
		
		/// <summary>
		/// マスクのコライダーを有効にするかどうか。
		/// 操作を受け付けない場合は真、受け付ける場合は偽。
		/// </summary>
		public bool Enable { set { maskCollider.enabled = value; } }
		
		/// <summary>
		/// このコンポーネントが始めて更新される直前に呼ばれる。
		/// </summary>
		void Start()
		{
			// UIRoot の取得。
			UIRoot uiRoot = GetComponentInParent<UIRoot>();
			
			// The mask's size is taken from the first Camera found under the UIRoot.
			Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
			// サイズの設定。
			float uiRootHeight = uiRoot.manualHeight * uiCamera.orthographicSize;
			// Height is manualHeight times orthographicSize, and width is that height times the
			// camera aspect; e.g. 640 * 1 with aspect 1.5 gives 640 by 960.
			float uiRootWidth = uiRootHeight * uiCamera.aspect;
			 
			UIWidget uiWidget = GetComponent<UIWidget>();
			uiWidget.SetRect(0, 0, uiRootWidth, uiRootHeight);
			uiWidget.SetAnchor(uiRoot.gameObject);
			// Each side's relative value is 0 or 1 with an absolute offset of 0, so the widget
			// stretches to the UIRoot's edges once it is anchored.
			uiWidget.leftAnchor.Set(0, 0);
			uiWidget.rightAnchor.Set(1, 0);
			uiWidget.bottomAnchor.Set(0, 0);
			uiWidget.topAnchor.Set(1, 0);
			
			// コライダーの設定。
			maskCollider = uiWidget.GetComponent<BoxCollider>();
			// The collider is sized to the widget's size after anchoring, so it covers the whole
			// mask area and blocks touches on everything beneath it.
			maskCollider.size = uiWidget.localSize;
		}
		
		/// <summary>
		/// 更新関数。
		/// 毎フレーム呼ばれる。
		/// </summary>
		void Update()
		{
		}
	}
}
