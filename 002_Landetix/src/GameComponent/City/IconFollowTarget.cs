/*
 * Keeps a UI element over a point in the world. Every LateUpdate it maps TargetPosition from the
 * game camera through viewport space into the UI camera's parent space, floors it to whole units
 * and optionally clamps it to Range. It can also rescale the element so it keeps its on-screen
 * size as the game camera zooms. The static helpers repeat that conversion for any point and shift
 * NGUI widgets so they lie fully inside the screen, or a given size, with a border.
 */
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.City
{
	public class IconFollowTarget : GameBehaviour
	{
		private Camera gameCamera;
		private Camera uiCamera;
		private float baseSize;
		[SerializeField]
		private bool scaleEnabled = true;
		public bool ScaleEnabled
		{
			set { this.scaleEnabled = value; }
			get { return this.scaleEnabled; }
		}
		[SerializeField]
		private Vector3 minLocalScale = Vector3.zero;
		public Vector3 MinLocalScale
		{
			set { this.minLocalScale = value; }
			get { return this.minLocalScale; }
		}
		[SerializeField]
		private Vector3 maxLocalScale = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		public Vector3 MaxLocalScale
		{
			set { this.maxLocalScale = value; }
			get { return this.maxLocalScale; }
		}
		public Vector3 TargetPosition { get; set; }
		/// <summary>
		/// Optional clamp area in the same local space: x spans x to x+width and y spans y to
		/// y+height. Null means no clamp.
		/// </summary>
		public Rect? Range { get; set; }

		void Start()
		{
			SetupCamera();
			FollowTarget();
		}
		
		void SetupCamera()
		{
			gameCamera = GetWorldCamera();
			uiCamera = GetNGUICamera();
			
			// The orthographic size at which scale is 1; this needs a CameraController on the
			// world camera.
			baseSize = gameCamera.GetComponent<TeldaRel.CameraController>().BaseOrthoGraphicSize;
		}
		
		/// <summary>
		/// Runs after Update so camera moves made in Update are already applied.
		/// </summary>
		void LateUpdate()
		{
			FollowTarget();
		}
		
		void FollowTarget()
		{
			// Cameras found earlier are looked up again once either one's object has been
			// deactivated.
			if ((gameCamera != null && uiCamera != null) && (gameCamera.gameObject.activeSelf == false || uiCamera.gameObject.activeSelf == false))
			{
				SetupCamera();
			}
			
			// Without both cameras, the element keeps its last position.
			if (gameCamera == null || uiCamera == null)
			{
				Debug.LogWarning("Camera instance is NULL.");
				return;
			}
			
			var pos = gameCamera.WorldToViewportPoint(TargetPosition);
			var tPos = uiCamera.ViewportToWorldPoint(pos);
			
			tPos = uiCamera.transform.parent.InverseTransformPoint(tPos); //変形
			tPos.x = Mathf.FloorToInt(tPos.x);
			tPos.y = Mathf.FloorToInt(tPos.y);

			tPos.z = 0;
			
			if (Range.HasValue)
			{
				var range = Range.Value;
				tPos.x = Mathf.Clamp(tPos.x, range.x, range.xMax);
				tPos.y = Mathf.Clamp(tPos.y, range.y, range.yMax);
			}
			
			transform.localPosition = tPos;

			if (ScaleEnabled)
			{
				// Scale is inverse to zoom: a base size of 5 and an orthographic size of 10 give
				// scale 0.5, which is then clamped per axis to the min and max.
				transform.localScale = Vector3.one * (baseSize / gameCamera.orthographicSize); // 常に画面上の表示サイズを保つようにスケール調整
				transform.localScale = Vector3.Max(transform.localScale, MinLocalScale);
				transform.localScale = Vector3.Min(transform.localScale, MaxLocalScale);
			}
		}

		public static Camera GetWorldCamera()
		{
			return NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Default"));
		}

		public static Camera GetNGUICamera()
		{
			return NGUITools.FindCameraForLayer(LayerMask.NameToLayer("2DUI"));
		}
		
		public static Vector3 Convert3DPosToNGUIPos(Vector3 pos3D, Camera inGameCamera, Camera inUICamera)
		{
			// Returns the zero vector when either camera is missing.
			if (inGameCamera == null || inUICamera == null)
			{
				Debug.LogWarning("Camera instance is NULL.");
				return new Vector3();
			}
			
			var pos = inGameCamera.WorldToViewportPoint(pos3D);
			var tPos = inUICamera.ViewportToWorldPoint(pos);
			
			tPos = inUICamera.transform.parent.InverseTransformPoint(tPos);
			tPos.x = Mathf.FloorToInt(tPos.x);
			tPos.y = Mathf.FloorToInt(tPos.y);
			tPos.z = 0;
			
			return tPos;
		}
		
		public static Vector3 Convert3DPosToNGUIPos(Vector3 pos3D)
		{
			Camera inGameCamera = GetWorldCamera();
			Camera inUICamera = GetNGUICamera();
			
			return Convert3DPosToNGUIPos(pos3D, inGameCamera, inUICamera);
		}
		
		/// <summary>
		/// ウィジェットが画面に完全に収まるように座標を変更
		/// </summary>
		/// <param name="widget"></param>
		/// <param name="blank">ボーダー幅</param>
		public static void ForceEntireWidgetInScreen(UIWidget widget, int blank)
		{
			// Uses the root panel's size as the screen.
			var root = widget.root.GetComponent<UIPanel>();
			ForceEntireWidgetInScreen(widget, blank, root.width, root.height);
		}
		
		/// <summary>
		/// ウィジェットが指定のサイズに完全に収まるように座標を変更
		/// </summary>
		/// <param name="widget"></param>
		/// <param name="blank">ボーダー幅</param>
		/// <param name="scrWidth">横幅</param>
		/// <param name="scrHeight">縦幅</param>
		public static void ForceEntireWidgetInScreen(UIWidget widget, int blank, float scrWidth, float scrHeight)
		{
			Vector2 wSize = widget.localSize;
			// Works on the widget's bottom-left corner (localCorners[0]) and converts back
			// afterwards, so the widget's pivot does not matter.
			Vector3 wPos = widget.transform.localPosition + widget.localCorners[0];

			wPos = ForceEntireWidgetInScreen(wSize, wPos, blank, scrWidth, scrHeight);

			wPos -= widget.localCorners[0];
			widget.transform.localPosition = wPos;
		}
		
		public static Vector3 ForceEntireWidgetInScreen(Vector2 widgetSize, Vector3 widgetLeftBottomPos, int blank, float scrWidth, float scrHeight)
		{
			// The screen is centred on 0, and each axis is pushed inside half the size minus
			// blank. With width 1000 and blank 10, a left edge at -500 moves to -490, and a
			// 100-wide widget at 450 moves to 390. Only one edge is corrected per axis, so a
			// widget larger than the area lines up on one side and overflows the other.
			float w = scrWidth / 2;
			float h = scrHeight / 2;
			
			if (widgetLeftBottomPos.x < -(w - blank)) widgetLeftBottomPos.x -= widgetLeftBottomPos.x + (w - blank);
			else if (widgetLeftBottomPos.x + widgetSize.x > (w - blank)) widgetLeftBottomPos.x -= (widgetLeftBottomPos.x + widgetSize.x) - (w - blank);
			
			if (widgetLeftBottomPos.y < -(h - blank)) widgetLeftBottomPos.y -= widgetLeftBottomPos.y + (h - blank);
			else if (widgetLeftBottomPos.y + widgetSize.y > (h - blank)) widgetLeftBottomPos.y -= (widgetLeftBottomPos.y + widgetSize.y) - (h - blank);
			
			return widgetLeftBottomPos;
		}
	}

}
